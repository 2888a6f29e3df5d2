using System;
using Zenvarel.Milan.Tools;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// One setting: a key of an ini section with a string default; the leaf of the
    /// configuration tree.
    /// </summary>
    public class CfgItemValue : CfgItemBase
    {
        protected String m_sSection;
        protected String m_sKey;
        protected String m_sDefaultValue;
        protected String m_sValue;
        protected ECfgItemId m_eItemId;

        public CfgItemValue(TooIniFile tooIniFile, String sSection, String sKey, String sDefaultValue, ECfgItemId eItemId)
            : base(tooIniFile)
        {
            m_sSection = sSection;
            m_sKey = sKey;
            m_sDefaultValue = sDefaultValue;
            m_sValue = sDefaultValue;
            m_eItemId = eItemId;
        }

        public ECfgItemId GetItemId()
        {
            return m_eItemId;
        }

        public String GetAsString()
        {
            return m_sValue;
        }

        public int GetAsInt()
        {
            return Int32.Parse(m_sValue);
        }

        /// <summary>
        /// Flags are stored as "0" and "1".
        /// </summary>
        public bool GetAsBool()
        {
            return m_sValue == "1";
        }

        /// <summary>
        /// Changes the value in memory; WriteIni2File saves it.
        /// </summary>
        public void SetAsString(String sValue)
        {
            m_sValue = sValue;
        }

        internal override void ReadIni()
        {
            m_sValue = m_tooIniFile.ReadString(m_sSection, m_sKey, m_sDefaultValue);
        }

        internal override void WriteIni()
        {
            m_tooIniFile.WriteString(m_sSection, m_sKey, m_sValue);
        }
    }
}
