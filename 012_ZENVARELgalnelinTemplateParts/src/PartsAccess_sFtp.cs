/*
 * Builds an FTP-style part access whose parts object is a Parts_sFtp made from the same settings;
 * the factory chooses it for CC300 and Gatewave machines when the in-stream option is off.
 */
using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.ConfigurationApp;

namespace ZENVAREL.galnelin.Template.Parts
{
  internal class PartsAccess_sFtp : PartsAccessFtp
  {
    public PartsAccess_sFtp(CfgMachineAttributes machineAttributes,
                            CfgPortAttributes portAttributes,
                            string sMachinePath,
                            string sRoleName,
                            string sPathName,
                            CfgExcludeMovingItem.EMachineType machineType)
      : base(machineAttributes,
             portAttributes,
             sMachinePath,
             sRoleName,
             sPathName,
             machineType,
             new Parts_sFtp(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName))
    {
    }
  }
}
