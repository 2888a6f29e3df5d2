/*
 * Holds the machine and port settings, the parts path and the list of part file extensions for one
 * machine, and strips those extensions from file names. The constructor chooses the extensions
 * from the machine type and, for CC200touch, from the role name. It passes the machine id to Basis
 * along with an empty string and default logging settings.
 */
using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Logging;
using System.IO;

namespace ZENVAREL.galnelin.Template.Parts
{
  public class PartsBase : Basis
  {
    public CfgMachineAttributes m_machineAttributes;
    public CfgPortAttributes m_portAttributes;
    protected string m_sMachinePath;
    protected string m_sPartsPath;
    protected string m_sRoleName;
    protected string m_sPathName;
    protected string[] m_saPartNameExt;

    public PartsBase(CfgMachineAttributes machineAttributes,
                     CfgPortAttributes portAttributes,
                     string sMachinePath,
                     string sRoleName,
                     string sPathName)
      : base(machineAttributes.GetMachineId(), "", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL)
    {
      m_machineAttributes = machineAttributes;
      m_portAttributes = portAttributes;
      m_sMachinePath = sMachinePath;
      m_sRoleName = sRoleName;
      // The parts folder is the machine path joined with the relative path name.
      m_sPartsPath = Path.Combine(m_sMachinePath, sPathName);
      m_sPathName = sPathName;

      ECfgMachType eMachType = (ECfgMachType)machineAttributes.GetItemValue(ECfgItemId.MachType).GetAsInt();
      switch ((ECfgMachType)machineAttributes.GetItemValue(ECfgItemId.MachType).GetAsInt())
      {
        case ECfgMachType.Gatewave:
        case ECfgMachType.CC300:
          m_saPartNameExt = new string[1];
          m_saPartNameExt[0] = CfgDefines.CC300_EXTENSION;
          break;
        case ECfgMachType.CC200touch:
          // On the data recorder source role, a CC200touch uses the single extension the user set
          // in the data recorder properties instead of the two fixed ones.
          if (m_sRoleName == CfgDefines.ROLE_NAME_DATA_RECORDER_SOURCE)
          {
            string sCc200ExtensionFromUser = ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).DataRecorderProperties.ExtensionCC200;
            m_saPartNameExt = new string[1];
            m_saPartNameExt[0] = sCc200ExtensionFromUser;
          }
          else
          {
            m_saPartNameExt = new string[2];
            m_saPartNameExt[0] = CfgDefines.CC200_EXTENSION_NEW;
            m_saPartNameExt[1] = CfgDefines.CC200_EXTENSION_OLD;
          }
          break;
        case ECfgMachType.CC200touch_Gen2:
          m_saPartNameExt = new string[2];
          m_saPartNameExt[0] = CfgDefines.CC200_EXTENSION_NEW;
          m_saPartNameExt[1] = CfgDefines.CC200_EXTENSION_OLD;
          break;

        case ECfgMachType.LC200:
          m_saPartNameExt = new string[1];
          m_saPartNameExt[0] = CfgDefines.LC200_EXTENSION;
          break;

        // Unlisted types get no extensions, so GetFileNameWithoutExtension_Zenvarel always falls
        // back to stripping the last extension.
        default:
          m_saPartNameExt = new string[0];
          break;
      }
    }

    /// <summary>
    /// Cuts "." plus the matched extension off the file name, so "job.tt.zip" with "tt.zip" gives
    /// "job". Only the file name is lowercased before matching.
    /// </summary>
    public string GetFileNameWithoutExtension_Zenvarel(string sFile)
    {
      // The first matching extension in list order wins, so for CC200 the new extension is tried
      // before the old one.
      foreach (string sExt in m_saPartNameExt)
      {
        if (sFile.ToLower().EndsWith("." + sExt))
        {
          string sRet = Path.GetFileName(sFile);
          sRet = sRet.Substring(0, sRet.Length - ("." + sExt).Length);
          return sRet;
        }
      }
      // No part extension matched, so only the last extension is removed: "job.tt.zip" gives
      // "job.tt".
      return Path.GetFileNameWithoutExtension(sFile);
    }
  }
}
