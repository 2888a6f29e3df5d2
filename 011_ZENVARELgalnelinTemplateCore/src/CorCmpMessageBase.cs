/*
 * Holds the sender's source id, an integer fixed at construction and shared by all request and
 * response messages.
 */
namespace ZENVAREL.galnelin.Template.Core
{
	public class CorCmpMessageBase
	{
        protected int     m_hcSourceId;

        public CorCmpMessageBase(int hcSourceId)
        {
            this.m_hcSourceId = hcSourceId;
        }

        public int GetSourceId()
        {
            return m_hcSourceId;
        }
    }
}
