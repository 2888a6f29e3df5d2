/*
 * Builds an FTP-style part access whose parts object is a Parts_base64 that gets the EMI client;
 * all other settings pass unchanged to PartsAccessFtp. The factory chooses it for CC300 and
 * Gatewave machines when the in-stream option is "1".
 */
using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Emi;
using ZENVAREL.galnelin.Template.ConfigurationApp;

namespace ZENVAREL.galnelin.Template.Parts
{
  internal class PartsAccess_base64 : PartsAccessFtp
  {
    public PartsAccess_base64(EmiClient emiClient,
                              CfgMachineAttributes machineAttributes,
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
             new Parts_base64(emiClient, machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName))
    {
    }
  }
}
