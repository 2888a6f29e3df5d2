/*
 * Picks the part access class for a machine from its configured machine type, the in-stream
 * setting and the requested protocol. Each path also passes on the exclude-moving machine type
 * mapped from the machine type. Only the Ftp protocol leads to the FTP-based classes; Smb and
 * unlisted types fall back to PartsAccessBase.
 */
using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Emi;
using ZENVAREL.galnelin.Template.ConfigurationApp;

namespace ZENVAREL.galnelin.Template.Parts
{
  public class PartsAccessFactory
  {
    public enum PossibleFileAccessProtocol { Ftp, Smb }

    public static PartsAccessBase createPartsAccessAdmin(EmiClient emiClient,
                                                         CfgMachineAttributes machineAttributes,
                                                         CfgPortAttributes portAttributes,
                                                         string sMachinePath,
                                                         string sRoleName,
                                                         string sPathName,
                                                         PossibleFileAccessProtocol possibleFileAccessProtocol)
    {
      // Only the exact string "1" turns the in-stream option on; any other value, including
      // "true", leaves it off.
      bool bIsInStreamPersistend = false;

      string sIsInStreamPersistend = machineAttributes.GetItemValue(ECfgItemId.ftpInStreamAvailable).GetAsString();
      switch (sIsInStreamPersistend)
      {
        case "1": bIsInStreamPersistend = true; break;
        default: bIsInStreamPersistend = false; break;
      }

      // Each listed machine type maps to the enum member of the same name; every other type
      // becomes NotMoving.
      CfgExcludeMovingItem.EMachineType eExcludeMovingMachineType;
      switch ((ECfgMachType)(machineAttributes.GetItemValue(ECfgItemId.MachType).GetAsInt()))
      {
        case ECfgMachType.EE:                              eExcludeMovingMachineType = CfgExcludeMovingItem.EMachineType.EE; break;
        case ECfgMachType.CC200touch:                      eExcludeMovingMachineType = CfgExcludeMovingItem.EMachineType.CC200touch; break;
        case ECfgMachType.CC200touch_Gen2:                 eExcludeMovingMachineType = CfgExcludeMovingItem.EMachineType.CC200touch_Gen2; break;
        case ECfgMachType.LC200:                           eExcludeMovingMachineType = CfgExcludeMovingItem.EMachineType.LC200; break;
        case ECfgMachType.CC300:                           eExcludeMovingMachineType = CfgExcludeMovingItem.EMachineType.CC300; break;
        case ECfgMachType.Gatewave:                        eExcludeMovingMachineType = CfgExcludeMovingItem.EMachineType.Gatewave; break;
        default:                                           eExcludeMovingMachineType = CfgExcludeMovingItem.EMachineType.NotMoving; break;
      }

      if (possibleFileAccessProtocol == PossibleFileAccessProtocol.Ftp)
      {
        switch ((ECfgMachType)(machineAttributes.GetItemValue(ECfgItemId.MachType).GetAsInt()))
        {
          case ECfgMachType.CC300:
          case ECfgMachType.Gatewave:
          // CC300 and Gatewave split on the in-stream option: with it they get the base64 variant,
          // the only one handed the EMI client, and without it the sFTP variant.
          if (bIsInStreamPersistend)
          {
            return new PartsAccess_base64(emiClient, machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName, eExcludeMovingMachineType);
          }
          else
          {
            return new PartsAccess_sFtp(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName, eExcludeMovingMachineType);
          }

          case ECfgMachType.CC200touch:
          case ECfgMachType.CC200touch_Gen2:
          case ECfgMachType.LC200:
            // CC200 and LC200 types use the plain FTP access and pass null for the last argument,
            // where the two subclasses hand in their own parts object.
            return new PartsAccessFtp(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName, eExcludeMovingMachineType, null);

          default:
            return new PartsAccessBase(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName, eExcludeMovingMachineType);
        }
      }
      // Smb requests end here whatever the machine type.
      return new PartsAccessBase(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName, eExcludeMovingMachineType);
    }
  }
}
