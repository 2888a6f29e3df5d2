/*
 * Builds the settings of one machine as child items that all read and write keys of the section
 * named by the machine id, in the one in-memory copy of the ini file that TooIniFile.getSingleton
 * returns for the path. CfgMachineDictionary creates one instance per id listed under [MACHINES].
 * Plain items keep their text as stored, while the coded items go through Coding, so the file
 * holds Base64 of the UTF-8 bytes and memory holds the plain text.
 */
using System;
using Zenvarel.Milan.Tools;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// Representation of attributes of a machine: the section named by the machine id in
    /// machine.ini.
    /// </summary>
    public class CfgMachineAttributes : CfgItemBase
    {
        protected String m_sMachineId;

        internal CfgMachineAttributes(String sIniFile, String sMachineId)
            : base(TooIniFile.getSingleton(sIniFile))
        {
            m_sMachineId = sMachineId;

            // "0" as station means: not assigned to any station.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sMachineId, "STATION", "0", ECfgItemId.DATA_OSC));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sMachineId, "NAME", "", ECfgItemId.DESCRIPTION));
            // A number of ECfgMachType.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sMachineId, "TYPE", "0", ECfgItemId.MachineType));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sMachineId, "ISGOODSINMODEACTIVE", CFG_INHERITED, ECfgItemId.ISGOODSINMODEACTIVE));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sMachineId, "RFS_PARTS_DIR", CFG_INHERITED, ECfgItemId.EM_FOLDER_SYNC));
            // A missing or empty key reads as the default "", because TooIniFile treats an empty
            // value as missing and CfgItemCodedValue then skips decoding.
            m_childs.Add(new CfgItemCodedValue(m_tooIniFile, m_sMachineId, "CC300_UVW1", "", ECfgItemId.MachineControlOperatingUserName));
            m_childs.Add(new CfgItemCodedValue(m_tooIniFile, m_sMachineId, "CC300_PQR2", "", ECfgItemId.MachineControlOperatingUserPassword));
            m_childs.Add(new CfgItemCodedValue(m_tooIniFile, m_sMachineId, "CC300_SFTP_UN", "", ECfgItemId.MachineControlServiceUserName));
            m_childs.Add(new CfgItemCodedValue(m_tooIniFile, m_sMachineId, "CC300_SFTP_PW", "", ECfgItemId.MachineControlServiceUserPassword));
            // A flag read with GetAsBool, where only "1" counts as true.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sMachineId, "MACHINE_CONTROL_ON_LOCALHOST", "0", ECfgItemId.MachineControlOnLocalhost));
            // Read with GetAsInt, which throws on text that is not a number.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sMachineId, "MACHINE_CONTROL_ON_LOCALHOST_PORT", "10050", ECfgItemId.MachineControlOnLocalhostPort));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sMachineId, "CC300_BASE64_ENABLED", "0", ECfgItemId.ftpInStreamAvailable));
            // A number of an FTP channel type of ECfgMachType (M_ACTIVE ...).
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sMachineId, "MACH_CHAN_NO", ((int)ECfgMachType.M_ACTIVE).ToString(), ECfgItemId.mach_chan_no));
        }

        public String GetMachineId()
        {
            return m_sMachineId;
        }

        public override String GetLabel()
        {
            return "Machine " + m_sMachineId;
        }
    }
}
