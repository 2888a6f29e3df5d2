using System;
using Zenvarel.Milan.Tools;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// A setting stored in the ini file in the form of Coding.Code; in memory it holds the plain
    /// value. The default is a plain value.
    /// </summary>
    public class CfgItemCodedValue : CfgItemValue
    {
        public CfgItemCodedValue(TooIniFile tooIniFile, String sSection, String sKey, String sDefaultValue, ECfgItemId eItemId)
            : base(tooIniFile, sSection, sKey, sDefaultValue, eItemId)
        {
        }

        internal override void ReadIni()
        {
            String sCoded = m_tooIniFile.ReadString(m_sSection, m_sKey, null);
            m_sValue = sCoded == null ? m_sDefaultValue : Coding.Encode(sCoded);
        }

        internal override void WriteIni()
        {
            m_tooIniFile.WriteString(m_sSection, m_sKey, Coding.Code(m_sValue));
        }
    }
}
