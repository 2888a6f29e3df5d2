/*
 * Builds the list of machines this station serves from the CfgConfiguration singleton for the EMS
 * path. Each machine's attributes are paired with the port whose id equals the machine id. A
 * machine is taken only if its DATA_OSC value is not "0" and either equals the station id or the
 * station id is "*"; each skipped machine is logged as a warning. Afterwards the class offers
 * lookups by machine id and a first/next cursor over the list.
 */
using System;
using System.Collections;
using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.Logging;

namespace ZENVAREL.galnelin.Template.Core
{
	/// <summary>CorConfiguration</summary>
	public class CorConfiguration:Basis
	{
		/// <summary>CorConfiguration constructor ...</summary>
        public CorConfiguration(string sEmsPath, string sStationId) : base(LoggingApi.LOG_SYSTEM, "", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL)
		{
            m_configuration = CfgConfiguration.GetSingleton(sEmsPath);
            // An empty machine dictionary is only logged. The list stays empty and no exception is
            // raised.
            if (m_configuration.GetMachineDictionary().GetChilds().Count == 0)
            {
                WriteServiceLogStartup(ESeverity.Error, "There are no machines configured, please check the ems path");
            }

            foreach (CfgMachineAttributes machine in m_configuration.GetMachineDictionary().GetChilds())
			{
                if (machine.GetItemValue(ECfgItemId.DATA_OSC).GetAsString() != "0")
				{
                    if (machine.GetItemValue(ECfgItemId.DATA_OSC).GetAsString() == sStationId || sStationId == "*")
                    {
                        // The port loop does not stop at a match, so with duplicate port ids the
                        // last one wins. With no match, null is passed, and the CorCfgMachine
                        // constructor throws, which ends this constructor too.
                        CfgPortAttributes correspondingPort = null;
                        foreach (CfgPortAttributes port in m_configuration.GetPortDictionary().GetChilds())
                        {
                            if (machine.GetMachineId() == port.GetPortId())
                            {
                                correspondingPort = port;
                            }
                        }
                        m_machines.Add(new CorCfgMachine(machine, correspondingPort));
                        WriteServiceLogStartup(ESeverity.Info, "Machine ini configuration of " + machine.GetMachineId() + " added");
                    }
                    else
                    {
                        WriteServiceLogStartup(ESeverity.Warning, "Machine station id of " + machine.GetMachineId() + " is not \"" + sStationId + "\", machine will not be added to the system!");
                    }
				}
				else
				{
					WriteServiceLogStartup(ESeverity.Warning, "Machine station id of " + machine.GetMachineId() + " is \"0\", machine will not be added to the system!");
				}
			}
		}

		public ArrayList GetMachines()
		{
			// Returns the field itself, so callers iterate the live list rather than a snapshot.
			return m_machines;
		}

		#region retrieve machine configuration ##################################
		/// <summary>GetFirstMachineId ...</summary>
		public string GetFirstMachineId()
		{
			// Resets the cursor shared with GetNextMachineId. With two machines, the calls return
			// their ids in list order and then "" to mark the end.
			m_iMachineIndex = 0;
			if(m_machines.Count > 0)
			{
				return ((CorCfgMachine)m_machines[m_iMachineIndex++]).m_machineAttributes.GetMachineId();
			}
			else
			{
				return "";
			}
		}

		/// <summary>GetNextMachineId ...</summary>
		public string GetNextMachineId()
		{
			if(m_machines.Count > m_iMachineIndex)
			{
				return ((CorCfgMachine)m_machines[m_iMachineIndex++]).m_machineAttributes.GetMachineId();
			}
			else
			{
				return "";
			}
		}
		#endregion

		#region retrieve machine information for runtime state ##################
		/// <summary>GetMachineName ...</summary>
		public string GetMachineName(string sMachineId)
		{
			foreach (CorCfgMachine machine in m_machines)
			{
				if (machine.m_machineAttributes.GetMachineId() == sMachineId)
				{
					return machine.m_machineAttributes.GetItemValue(ECfgItemId.DESCRIPTION).GetAsString();
				}
			}
			// Returns null for an unknown id, unlike CorComponentSystem.GetMachineName, which
			// returns "Unknown".
			return null;
		}
        public string GetStationId(string sMachineId)
        {
            foreach (CorCfgMachine machine in m_machines)
            {
                if (machine.m_machineAttributes.GetMachineId() == sMachineId)
                {
                    return machine.m_machineAttributes.GetItemValue(ECfgItemId.DATA_OSC).GetAsString();
                }
            }
            // Returns null when no machine has this id.
            return null;

        }
		#endregion

		#region protected member variables ######################################
		protected CfgConfiguration m_configuration;
		protected ArrayList m_machines = new ArrayList();
		protected Int32 m_iMachineIndex = 0;

		#endregion
	}
}
