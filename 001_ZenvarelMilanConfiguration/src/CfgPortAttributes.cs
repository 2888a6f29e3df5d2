using System;
using Zenvarel.Milan.Tools;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// Representation of attributes of the port of a machine; the port id is the machine id.
    /// </summary>
    public class CfgPortAttributes : CfgItemBase
    {
        protected String m_sPortId;

        internal CfgPortAttributes(String sIniFile, String sPortId)
            : base(TooIniFile.getSingleton(sIniFile))
        {
            m_sPortId = sPortId;

            // The address of the machine controller.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sPortId, "IP_ADDRESS", "", ECfgItemId.Machine_PortIpAddress));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sPortId, "EM_FTP_LOCATION", "", ECfgItemId.EM_FTP_LOCATION));
        }

        public String GetPortId()
        {
            return m_sPortId;
        }

        public override String GetLabel()
        {
            return "Port " + m_sPortId;
        }
    }
}
