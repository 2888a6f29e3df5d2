/*
 * Tracks one supervised item: its id, an activation flag and a keep-alive timer whose timeout is
 * read from the machine configuration in seconds and multiplied by 1000. Equality and hashing use
 * only the id, so a list can be searched with a new item built from just an id. DoKeepAlive
 * restarts the timer and clears the failure count.
 */
using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.ConfigurationApp;


namespace ZENVAREL.galnelin.Template.Core
{
    public class CorCmpSupersionItem : System.IEquatable<CorCmpSupersionItem>
    {
        protected Timer m_keepAliveTimer = null;        //  MAY NOT BE NULL!!
        protected uint  m_uKeepAliveFailedCount = 0;

        public CorCmpSupersionItem(string sUniqueItemId)
        {
            UniqueItemId = sUniqueItemId;
            m_keepAliveTimer = new Base.Timer(ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).ApplicationTiming.SupervisionItemsKeepAliveTimeout_sec * 1000);
        }

        public string UniqueItemId
        { get; set; } = null;

        public bool Activated
        { get; set; } = false;
 
        public override string ToString()
        {
            return "ID: " + UniqueItemId;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            CorCmpSupersionItem objAsEmsCmpItem = obj as CorCmpSupersionItem;
            if (objAsEmsCmpItem == null)
                return false;
            else
                return Equals(objAsEmsCmpItem);
        }

        public override int GetHashCode()
        {
            return this.UniqueItemId.GetHashCode();
        }

        /// <summary>
        /// Compares the ids with string equality, which is case-sensitive.
        /// </summary>
        public bool Equals(CorCmpSupersionItem other)
        {
            if (other == null)
                return false;

            return (this.UniqueItemId.Equals(other.UniqueItemId));
        }

        public void DoKeepAlive()
        {
            m_keepAliveTimer.Restart();
            m_uKeepAliveFailedCount = 0;
        }

        public bool IsKeepAliveFailed()
        {
            if (m_keepAliveTimer.IsTimeout())
            {
                // Each check that finds the timer expired adds one, so the third such check
                // without a keep-alive returns true. Every later check also returns true until
                // DoKeepAlive resets the count.
                if (++m_uKeepAliveFailedCount >= 3)
                    return true;
            }
            return false;
        }
    }
}
