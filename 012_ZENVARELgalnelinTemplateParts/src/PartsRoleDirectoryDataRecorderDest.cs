/*
 * Defines the data recorder destination role. Its folder is the machine path combined with the
 * configured data recorder destination path. The folder is created at construction if absent and
 * is accessed over SMB.
 */
using System.IO;

using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Emi;
using ZENVAREL.galnelin.Template.ConfigurationApp;

namespace ZENVAREL.galnelin.Template.Parts
{
    public class PartsRoleDirectoryDataRecorderDest : PartsRoleDirectoryBase
    {
        public PartsRoleDirectoryDataRecorderDest(EmiClient emiClient, CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath) :
               base(machineAttributes,
                    portAttributes,
                    sMachinePath, 
                    CfgDefines.ROLE_NAME_DATA_RECORDER_DEST,
                    ConfigurationApi.GetSingleton().GetMachineConfiguration(machineAttributes.GetMachineId()).DataRecorderProperties.DestinationPath)
        {
            // The configured destination path was also handed to the base as the path name.
            // Path.Combine returns it unchanged if it is rooted.
            m_sPartsPath = Path.Combine(sMachinePath, ConfigurationApi.GetSingleton().GetMachineConfiguration(machineAttributes.GetMachineId()).DataRecorderProperties.DestinationPath);
            Directory.CreateDirectory(m_sPartsPath);

            m_partsAccess = PartsAccessFactory.createPartsAccessAdmin(emiClient, machineAttributes, portAttributes, sMachinePath, m_sRoleName, m_sPathName, PartsAccessFactory.PossibleFileAccessProtocol.Smb);
        }
    }
}
