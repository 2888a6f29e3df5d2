/*
 * Defines the data recorder source role, a sync role that reads the data recorder destination path
 * over FTP. It decides completeness with its own second cache instead of the base same-size
 * counter. A first call only records an item's size. A later call reports completion when the size
 * is at least the configured minimum and unchanged from the last recorded size. The entry is then
 * dropped, so the item starts over if its name appears again.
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
    public class PartsRoleDirectoryDataRecorderSource : PartsRoleDirectorySync
    {
        /// <summary>
        /// Holds private copies keyed by name without extension, added by AddCachedPartItem2 and
        /// removed once an item is reported completed.
        /// </summary>
        protected List<PartItem> m_partItemsCache2 = new List<PartItem>();  //for CSV storage completed state

        public PartsRoleDirectoryDataRecorderSource(EmiClient emiClient, CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath, string sRoleName) :
               base(emiClient, 
                   machineAttributes,
                   portAttributes,
                   sMachinePath,
                   sRoleName)
        {
            // The sync constructor already set a folder and created an access object, and both are
            // replaced here. This role therefore lists the data recorder destination folder over
            // FTP.
            m_sPartsPath = Path.Combine(sMachinePath, ConfigurationApi.GetSingleton().GetMachineConfiguration(machineAttributes.GetMachineId()).DataRecorderProperties.DestinationPath);
            Directory.CreateDirectory(m_sPartsPath);

            m_partsAccess = PartsAccessFactory.createPartsAccessAdmin(emiClient, machineAttributes, portAttributes, sMachinePath, m_sRoleName, m_sPathName, PartsAccessFactory.PossibleFileAccessProtocol.Ftp);
        }


        public override List<PartItem> GetCSVItems()
        {
            List<PartItem> partItems = m_partsAccess.GetCSVItems();
            //no special items to exclude - so we give back the original items list...
            return partItems;
        }

       /// <summary>
       /// The activity status from the access object is passed through unchanged.
       /// </summary>
       public override List<PartItem> GetCSVItems(out CfgDefines.ECC200DataRecoderActivityStatus eCC200DataRecoderActivityStatus)
         {
           List<PartItem> partItems = m_partsAccess.GetCSVItems(out eCC200DataRecoderActivityStatus);
           return partItems;
         }


             

        /// <summary>
        /// Example with a minimum of 100: a first read of 50 caches 50 and returns false. A read of
        /// 80 is below the minimum, so it returns false and 50 stays cached. A read of 120 differs
        /// from 50, so 120 is stored and the result is false. A second read of 120 matches, so the
        /// entry is removed and the result is true.
        /// </summary>
        public override bool IsPartItemCompleted(PartItem partItem)
        {
            //the cached part items of the base class are not suitable for the data recorder source folder,
            //so a separate cache is used for the completeness logic.
            Int64 actualFileSize = 0;
            m_partsAccess.GetPartSize(ref actualFileSize, partItem);

            PartItem cachedPartItem = GetCachedPartItem2(partItem);

            if (cachedPartItem == null)
            {
                // A first sighting never completes, so at least two calls are needed.
                cachedPartItem = AddCachedPartItem2(partItem);
                cachedPartItem.SetSize(actualFileSize);
                return false;
            }
            else
            {
                // Below MinFileSize the cached size is not updated, so the next comparison uses
                // the last size recorded before.
                if (actualFileSize >= ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).DataRecorderProperties.MinFileSize)
                {
                    Int64 cachedFileSize = cachedPartItem.GetSize();
                    cachedPartItem.SetSize(actualFileSize);

                    //if actual and cached file size is the same then it is possible it is completed
                    if (actualFileSize == cachedFileSize)
                    {
                        if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "IsPartItemCompleted is true: " + partItem.GetFileName());                        
                        // Removal on completion means a later call for the same name begins again
                        // at the first-sighting case.
                        RemoveCachedPartItem2(cachedPartItem);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false; 
                }
            }
        }

        //private methods
        private PartItem GetCachedPartItem2(PartItem partItem)
        {
            foreach (PartItem cachedPartItem in m_partItemsCache2)
            {
                if (cachedPartItem.GetFileNameWithoutExtension() == partItem.GetFileNameWithoutExtension())
                {
                    return cachedPartItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the first entry with a matching name and returns at once, so the loop never
        /// continues over the changed list.
        /// </summary>
        private void RemoveCachedPartItem2(PartItem partItem)
        {
            foreach (PartItem cachedPartItem in m_partItemsCache2)
            {
                if (cachedPartItem.GetFileNameWithoutExtension() == partItem.GetFileNameWithoutExtension())
                {
                    m_partItemsCache2.Remove(cachedPartItem);
                    return;
                }
            }
        }

        /// <summary>
        /// Throws if the name is already present; IsPartItemCompleted calls this only after
        /// GetCachedPartItem2 found nothing. It stores a new PartItem built from the given item's
        /// fields, with false and 0 as the last two arguments. Later SetSize calls therefore change
        /// only this copy, not the caller's item.
        /// </summary>
        private PartItem AddCachedPartItem2(PartItem partItem)
        {
            //check if already exists, should not be possible...
            foreach (PartItem cachedPartItem in m_partItemsCache2)
            {
                if (cachedPartItem.GetFileNameWithoutExtension() == partItem.GetFileNameWithoutExtension())
                {
                    //throw exception because this occurrence should not happen
                    throw new Exception("AddCachePartItem2: part item already in m_partItemsCache2!");
                }
            }

            PartItem _partItem = new PartItem(partItem.GetFileName(), partItem.GetChangeTime(), partItem.GetCfgMachType(), partItem.IsSyncLockFile(), partItem.GetSpecialExtension(), false, 0);
            m_partItemsCache2.Add(_partItem);
            return _partItem;
        }
    }
}
