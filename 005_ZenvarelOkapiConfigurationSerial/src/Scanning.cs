/*
 * Two cycle timings, both defaulting to 1000 in whatever unit their consumer applies.
 */
namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    public class Scanning
    {
        /// <summary>
        /// The setters accept any int, including zero or negative values, without a check.
        /// </summary>
        private int m_basisRequestCycle = 1000;
        private int m_sleeptimeBetweenCycle = 1000;

        public int Basis_Request_Cycle
        {
            get
            {
                return m_basisRequestCycle;
            }

            set
            {
                m_basisRequestCycle = value;
            }
        }

        public int Sleeptime_Between_Cycle
        {
            get
            {
                return m_sleeptimeBetweenCycle;
            }

            set
            {
                m_sleeptimeBetweenCycle = value;
            }
        }
    }
}
