/*
 * Static factory methods that each create one PartsRoleDirectoryBase subclass per directory role:
 * data recorder source and destination, sync, visible and quarantine. All of them take the same
 * EMI client, machine and port attributes, and machine path.
 */
using Zenvarel.Milan.Configuration;
using Zenvarel.Milan.Tools;


using ZENVAREL.galnelin.Template.Emi;


namespace ZENVAREL.galnelin.Template.Parts
{
    public class PartsRoleDirectoryFactory
    {
        /// <summary>
        /// Only this method takes the role name from the caller and passes it on.
        /// </summary>
        public static PartsRoleDirectoryBase createDataRecorderSource(EmiClient emiClient, CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath, string sRoleName)
        {
            return new PartsRoleDirectoryDataRecorderSource(emiClient, machineAttributes, portAttributes, sMachinePath, sRoleName);
        }

        public static PartsRoleDirectoryBase createDataRecorderDest(EmiClient emiClient, CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath)
        {
            return new PartsRoleDirectoryDataRecorderDest(emiClient, machineAttributes, portAttributes, sMachinePath);
        }

        public static PartsRoleDirectoryBase createSync(EmiClient emiClient, CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath)
        {
            // The sync directory always gets the fixed role name "Sync".
            return new PartsRoleDirectorySync(emiClient, machineAttributes, portAttributes, sMachinePath, "Sync");
        }

        public static PartsRoleDirectoryBase createVisible(EmiClient emiClient, CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath)
        {
            return new PartsRoleDirectoryVisible(emiClient, machineAttributes, portAttributes, sMachinePath);
        }

        public static PartsRoleDirectoryBase createQuarantine(EmiClient emiClient, CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath)
        {
            return new PartsRoleDirectoryQuarantine(emiClient, machineAttributes, portAttributes, sMachinePath);
        }
    }
}
