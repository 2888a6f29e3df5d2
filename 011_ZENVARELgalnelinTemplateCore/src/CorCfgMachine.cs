/*
 * Wraps one configured machine's attributes together with its port attributes, refusing a null
 * port, and reads the machine's station id from the DATA_OSC item. The base object is named after
 * the machine id.
 */
using System;
using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.Logging;

namespace ZENVAREL.galnelin.Template.Core
{
	/// <summary>CorCfgMachine</summary>
	public class CorCfgMachine:Basis
	{
        /// <summary>
        /// CorCfgMachine constructor ...
        /// </summary>
        public CorCfgMachine(Zenvarel.Milan.Configuration.CfgMachineAttributes machineAttributes, Zenvarel.Milan.Configuration.CfgPortAttributes portAttributes) : base(machineAttributes.GetMachineId(), "",LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL)
        {
            //Attributes
            m_machineAttributes = machineAttributes;
            m_portAttributes = portAttributes;

            if (m_machineAttributes == null)
            {
               throw new Exception("machineAttributes is null");
            }

            // CorConfiguration passes null here when no port id equals the machine id, so such a
            // machine makes its whole configuration build throw.
            if (m_portAttributes == null)
            {
				throw new Exception("portAttributes is null");
            }

            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "Machine info object created");
        }

        public string GetStationId()
        {
            return m_machineAttributes.GetItemValue(Zenvarel.Milan.Configuration.ECfgItemId.DATA_OSC).GetAsString();
        }

        /// <summary>
        /// Both fields are public and are read directly by CorConfiguration and CorComponentSystem.
        /// </summary>
        public Zenvarel.Milan.Configuration.CfgMachineAttributes m_machineAttributes;
        public Zenvarel.Milan.Configuration.CfgPortAttributes m_portAttributes;
	}
}
