/*
 * Plain data holder for one networked host: name, description, IP address, MAC address and key,
 * each a read/write property over a protected field that subclasses such as Gateway and IPC
 * inherit.
 */
namespace Zenvarel.Okapi.Configuration.SerializeModel
{
	public class Computer
	{
		protected string computerName;
		protected string description;
		protected string ip;
		protected string mac;
        protected string key;

		public Computer()
		{
		}

        /// <summary>
        /// Falls back to IpAddress only when ComputerName is null or empty; a name of only spaces
        /// still counts as set, and the result is null if both are unset.
        /// </summary>
        public string GetComputerNameOrIp()
        {
            if (ComputerName != null && ComputerName != string.Empty)
            {
                return ComputerName;
            }
            else
            {
                return IpAddress;
            }
        }




		public string ComputerName
		{
			get { 
				return computerName;
			}
			set {
				computerName = value;
			}
		}

		public string Description
		{
			get { 
				return description;
			}
			set {
				description = value;
			}
		}

		public string IpAddress
		{
			get { 
				return ip;
			}
			set {
				ip = value;
			}
		}

		public string MacAddress
		{
			get { 
				return mac;
			}
			set {
				mac = value;
			}
		}

        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }	
	}
}
