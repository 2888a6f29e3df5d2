/*
 * Master extends Computer with a local master directory, a network share and a time zone id, each
 * kept in a field behind a plain read-write property.
 */
using System;

namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    public class Master : Computer
    {
        String masterDirLocal;
        string timeZoneId;

        /// <summary>
        /// The share starts as an empty NetworkShare, so MasterShare is not null unless a caller
        /// assigns null.
        /// </summary>
        private NetworkShare masterShare = new NetworkShare();

        public String LocalMasterDirectory
        {
            get { return masterDirLocal; }
            set { masterDirLocal = value; }
        }


        public NetworkShare MasterShare
        {
            get { return masterShare; }
            set { masterShare = value; }
        }


        public string TimeZoneId
        {
            get { return timeZoneId; }
            set { timeZoneId = value; }
        }
    }
}
