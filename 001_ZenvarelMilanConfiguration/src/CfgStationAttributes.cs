/*
 * Holds the single setting of a station: XFI_PATH_AND_FILENAME in the section named by the station
 * id. CfgStationDictionary creates one instance per listed id.
 */
using System;
using Zenvarel.Milan.Tools;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// Representation of attributes of a station: the X2Fi program it runs.
    /// </summary>
    public class CfgStationAttributes : CfgItemBase
    {
        protected String m_sStationId;

        internal CfgStationAttributes(String sIniFile, String sStationId)
            : base(TooIniFile.getSingleton(sIniFile))
        {
            m_sStationId = sStationId;

            // A missing or empty key reads as CFG_INHERITED.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sStationId, "XFI_PATH_AND_FILENAME", CFG_INHERITED, ECfgItemId._sXFiPathAndFileName));
        }

        public String GetStationId()
        {
            return m_sStationId;
        }

        public override String GetLabel()
        {
            return "Station " + m_sStationId;
        }
    }
}
