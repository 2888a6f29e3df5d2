using System;
using Zenvarel.Milan.Tools;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// A list section of numbered ids (1=id, 2=id, ...) with one child per id, like the gateway
    /// dictionary: reading stops at the first missing number, writing blanks the number after
    /// the last id.
    /// </summary>
    public abstract class CfgIdDictionary : CfgItemBase
    {
        protected String m_sListSection;

        protected CfgIdDictionary(String sIniFile, String sListSection)
            : base(TooIniFile.getSingleton(sIniFile))
        {
            m_sListSection = sListSection;
        }

        protected abstract CfgItemBase CreateChild(String sId);

        protected abstract String GetChildId(CfgItemBase child);

        internal override void ReadIni()
        {
            m_childs.Clear();
            for (UInt32 uiIndex = 1; ; uiIndex++)
            {
                String sId = m_tooIniFile.ReadString(m_sListSection, uiIndex.ToString(), "0");
                if (sId == "0")
                {
                    break;
                }
                m_childs.Add(CreateChild(sId));
            }
            base.ReadIni();
        }

        internal override void WriteIni()
        {
            int iIndex = 1;
            foreach (CfgItemBase child in m_childs)
            {
                m_tooIniFile.WriteString(m_sListSection, iIndex.ToString(), GetChildId(child));
                iIndex++;
            }
            m_tooIniFile.WriteString(m_sListSection, iIndex.ToString(), "");
            base.WriteIni();
        }
    }
}
