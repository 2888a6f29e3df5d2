/*
 * Host with two network interfaces, LAN1 and LAN2, both null until assigned, so callers must check
 * them before reading their settings.
 */
namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    public class IPC : Computer
    {        
        private NetworkInterface lan1;
        private NetworkInterface lan2;               
        /// <summary>
        /// The IpAddress inherited from Computer is separate from each interface's IpAddress;
        /// nothing here keeps them in step.
        /// </summary>
        public NetworkInterface LAN1
        {
            get
            {
                return lan1;
            }
            set
            {
                lan1 = value;
            }
        }
        public NetworkInterface LAN2
        {
            get
            {
                return lan2;
            }
            set
            {
                lan2 = value;
            }
        }

    }
}
