/*
 * Gateway extends Computer with the gateway's machines, stations, root network share, application
 * services, a Common block and an IPC flag. The lists and the share start as empty instances, so a
 * new gateway can be filled without null checks, but Common starts null and every setter accepts
 * null.
 */
using System.Collections.Generic;

namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    public class Gateway : Computer
	{
		private Common common;
		private bool disableIPCProcedure;


		protected List<Machine> machines = new List<Machine>();
		protected List<Station> stations = new List<Station>();
		private NetworkShare rootShare = new NetworkShare();
		private List<ApplicationService> applicationServices = new List<ApplicationService>();

		public Gateway()
		{
		}


		public Common Common
		{
			get{
				return this.common;
			}
			set {
				this.common = value;
			}
		}

		public List<Machine> Machines
		{
			get{ 
				return this.machines;
			}
			set{
				this.machines = value;
			}
		}

		public List<Station> Stations
		{
			get{ 
				return this.stations;
			}
			set{
				this.stations = value;
			}
		}

		public NetworkShare RootShare
		{
			get{ 
				return this.rootShare;
			}
			set {
				this.rootShare = value;
			}
		}

		public bool DisableIPCProcedure
		{
			get {
				return disableIPCProcedure;
			}
			set{
				disableIPCProcedure = value;
			}
		}
		
		public List<ApplicationService> ApplicationServices
		{
			get{
				return this.applicationServices;
			}
			set{
				this.applicationServices = value;
			}
		}

		/// <summary>
		/// Builds a new list, empty when nothing matches, of services whose AppType_ForUse equals
		/// appType exactly and case-sensitively, in list order.
		/// </summary>
		public List<ApplicationService> GetApplicationServiceByType(string appType)
		{
			List<ApplicationService> apps = new List<ApplicationService>();
			foreach (ApplicationService app in this.applicationServices)
			{
				if (app.AppType_ForUse == appType)
				{
					apps.Add(app);
				}
			}
			return apps;
		}				

	}
}
