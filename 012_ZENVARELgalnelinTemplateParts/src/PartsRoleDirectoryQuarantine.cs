/*
 * Defines the quarantine role: an SMB-accessed folder under the machine path, named by the
 * configured quarantine mapping and created at construction.
 */
using System.IO;

using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Emi;
using ZENVAREL.galnelin.Template.ConfigurationApp;


namespace ZENVAREL.galnelin.Template.Parts
{
    public class PartsRoleDirectoryQuarantine : PartsRoleDirectoryBase
    {
        public PartsRoleDirectoryQuarantine(EmiClient emiClient, CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath) :
               base(machineAttributes,
                    portAttributes,
                    sMachinePath,
                    "Quarantine",
                    "Parts")
        {
            m_sPartsPath = Path.Combine(sMachinePath, ConfigurationApi.GetSingleton().GetMachineConfiguration(machineAttributes.GetMachineId()).DirectoryRolesMapping.Quarantine);
            Directory.CreateDirectory(m_sPartsPath);
            
            // The factory receives the combined folder path as its path argument.
            m_partsAccess = PartsAccessFactory.createPartsAccessAdmin(emiClient, machineAttributes, portAttributes, sMachinePath, m_sRoleName, m_sPartsPath, PartsAccessFactory.PossibleFileAccessProtocol.Smb);
        }

        /// <summary>
        /// The override returns the same empty string as the base version.
        /// </summary>
        public override string GetVersion()
        {
            return "";
        }
    }
}
