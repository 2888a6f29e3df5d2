/*
 * Settings of one network adapter: whether its address is obtained automatically, plus a static
 * address and subnet mask kept as strings. Values are stored as given, with no format check.
 */
namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    public class NetworkInterface
    {
        /// <summary>
        /// Starts false, so a new interface reads as static, with a null address and mask until
        /// they are set.
        /// </summary>
        private bool obtainIPAddressAutomatically;
        private string ipAddress;
        private string subnetMask;
        

        public bool ObtainIPAddressAutomatically
        {
            get
            {
                return obtainIPAddressAutomatically;
            }
            set
            {
                obtainIPAddressAutomatically = value;
            }
        }
        public string IpAddress
        {
            get
            {
                return ipAddress;
            }
            set
            {
                ipAddress = value;
            }
        }
        public string SubnetMask
        {
            get
            {
                return subnetMask;
            }
            set
            {
                subnetMask = value;
            }
        }

    }
}
