using System;
using Zenvarel.Milan.Tools;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// Representation of attributes of gateway.
    /// </summary>
	public class CfgGatewayAttributes : CfgItemBase
	{
        protected String m_sGatewayId;

        /// <summary>
        /// Creates a new instance.
        /// If the ini file doesn't exist yet it is created.
        /// </summary>
        /// <param name="sIniFile">fully qualified path and ini-filename of gateway.</param>
        /// <param name="sGatewayId">Id of Gateway.</param>
        internal CfgGatewayAttributes(String sIniFile, String sGatewayId)
            : base(TooIniFile.getSingleton(sIniFile))
        {
            // The gateway id is also the ini section name for all values below, as in the
            // [EmsServer] section of the default gateway.ini.
            m_sGatewayId = sGatewayId;

            // intialize fields with defaults.
            String sEmsPath = sIniFile.Substring(0, sIniFile.LastIndexOf(@"\"));

            // SMB_PATH defaults to the ini folder without trailing backslash: "C:\ems\gateway.ini"
            // gives "C:\ems". A file name without any backslash makes Substring throw.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sGatewayId, "PORT", "80", ECfgItemId.gw_sPort));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sGatewayId, "IPADDRESS", "127.0.0.1", ECfgItemId.gw_sIpAddress));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sGatewayId, "STATIONS", "", ECfgItemId.gw_aStations));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sGatewayId, "SMB_PATH", sEmsPath, ECfgItemId.gw_sSMBPath));

            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sGatewayId, "SMB_USER", "", ECfgItemId.gw_sSMBUser));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sGatewayId, "SMB_PASSWORD", "", ECfgItemId.gw_sSMBPassword));
        }

        public String GetGatewayId()
        {
            return m_sGatewayId;
        }

        /// <summary>
        ///  Read variables from ini file
        /// </summary>
        internal override void ReadIni()
        {
            base.ReadIni();
        }

        /// <summary>
        /// Write variables to ini file.
        /// </summary>
        internal override void WriteIni()
        {
            base.WriteIni();
        }


        public override String GetLabel()
        {
            return "Gateway " + m_sGatewayId;
        }
    }
}
