/*
 * Root of the configuration: the list of gateways plus the global settings, both created empty on
 * construction. The two lookups walk the gateways in list order and return the first match, or
 * null when none matches.
 */
using System;
using System.Collections.Generic;

namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    public class e_factoryConfiguration
    {
        private List<Gateway> gateways = new List<Gateway>();
        private Global globalSetting = new Global();

        public List<Gateway> Gateways
        {
            get
            {
                return gateways;
            }
            set
            {
                gateways = value;
            }
        }

        /// <summary>
        /// Lowers both sides with the current culture, so "GW1" matches "gw1"; gateways with a null
        /// name are skipped, but a null name argument throws once a named gateway is reached.
        /// </summary>
        public Gateway GetGatewayByName(string name)
        {
            foreach (Gateway gateway in gateways)
            {
                if (gateway.ComputerName != null && gateway.ComputerName.ToLower().Equals(name.ToLower()))
                {
                    return gateway;
                }
            }

            return null;
        }

        public Global GlobalSetting
        {
            get
            {
                return globalSetting;
            }
            set
            {
                globalSetting = value;
            }

        }

		/// <summary>
		/// Checks every machine of every gateway; unlike GetGatewayByName, no case folding is
		/// applied to the id.
		/// </summary>
		public Gateway GetGatewayOfMachine(string machineId)
		{
			foreach (Gateway gateway in this.Gateways)
			{
				foreach (Machine machine in gateway.Machines)
				{
					if (machine.MachineId.Equals(machineId))
					{
						return gateway;
					}
				}
			}

			return null;
		}
    }
}
