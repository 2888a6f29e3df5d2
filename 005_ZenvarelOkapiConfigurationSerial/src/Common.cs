/*
 * Groups a General and a Scanning section into one object; the constructor creates both, so a new
 * instance starts with neither section null, though either setter can replace them.
 */
namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    public class Common
    {
        #region Private
        General general;
        Scanning scanning;
        #endregion

        #region Public
        public Common()
        {
            general = new General();
            scanning = new Scanning();
        }

        public General General
        {
            get { return general; }
            set { general = value; }
        }

        public Scanning Scanning
        {
            get { return scanning; }
            set { scanning = value; }
        }
        #endregion
    }
}
