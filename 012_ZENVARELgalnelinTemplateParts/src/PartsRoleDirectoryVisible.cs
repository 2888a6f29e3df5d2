/*
 * Defines the visible role: an SMB folder under the machine path, taken from the configured
 * Visible mapping and created at construction. Its listing drops items that are not
 * Windows-conform or whose size reads as 0. Each dropped name is recorded once in persistence data
 * with an explanatory text.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Emi;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Logging;

namespace ZENVAREL.galnelin.Template.Parts
{
    public class PartsRoleDirectoryVisible : PartsRoleDirectoryBase
    {

        public PartsRoleDirectoryVisible(EmiClient emiClient, CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath) :
               base(machineAttributes,
                    portAttributes,
                    sMachinePath,
                    "Visible",
                    "Visible")
        {
            m_sPartsPath = Path.Combine(sMachinePath, ConfigurationApi.GetSingleton().GetMachineConfiguration(machineAttributes.GetMachineId()).DirectoryRolesMapping.Visible);
            Directory.CreateDirectory(m_sPartsPath);

            m_partsAccess = PartsAccessFactory.createPartsAccessAdmin(emiClient, machineAttributes, portAttributes, sMachinePath, m_sRoleName, m_sPartsPath, PartsAccessFactory.PossibleFileAccessProtocol.Smb);
        }

        public override List<PartItem> GetPartItems()
        {
            List<PartItem> partItems = m_partsAccess.GetPartItems();
            //prevent Windows system folders e.g. we found a C:\\ZenvarelProduction\\Visible\\Recycler
            List<PartItem> newPartItems = new List<PartItem>();
            
            foreach (PartItem partItem in partItems)
            {
                // Each item's size is read separately through the access object before the filter
                // is applied.
                Int64  _Size = 0;
                m_partsAccess.GetPartSize(ref  _Size, partItem);
                // exclude only Windows restricted folders and files with size 0 
                if (partItem.IsWindowsConform() && _Size > 0)
                {
                    newPartItems.Add(partItem);
                }
                else
                {
                    // The key combines machine id and name without extension, so the same name is
                    // recorded separately for each machine. The check below keeps it from being
                    // written twice.
                    string sItemText = GetMachineId() + "_NonConformWindowsFolder_Visible: " + partItem.GetFileNameWithoutExtension();
                    //when item not exist then add it
                    if (!ConfigurationApi.GetSingleton().GetPersistenceData().ExistItem(sItemText))
                    {                                           
                        // Only the persistence write happens once per name; the item itself is
                        // excluded on every call.
                        ConfigurationApi.GetSingleton().SetPersistenceItemAndWrite(sItemText, "This part item is not conform with windows folder restrictions or file size is 0 and was ignored by synchronizer and will not copied to the sync folder!");                      
                    }
                }

            }

            // Contains only items that passed both checks, in listing order.
            return newPartItems;
        }


    }
}
