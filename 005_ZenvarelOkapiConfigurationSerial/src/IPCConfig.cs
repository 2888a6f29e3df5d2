/*
 * Holds the list of IPC hosts, empty at first; the setter also accepts null.
 */
using System.Collections.Generic;


namespace Zenvarel.Okapi.Configuration.SerializeModel
{
	public class IPCConfig
	{
		private List<IPC> ipcs = new List<IPC>();
		public List<IPC> IPCs
		{
			get{
				return this.ipcs;
			}
			set{
				this.ipcs = value;
			}
		}
	}
}
