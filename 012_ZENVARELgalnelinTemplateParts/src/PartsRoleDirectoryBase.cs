/*
 * Represents one role directory of a machine and keeps a cache of part items between polls. The
 * cache matches items only by file name without extension. Most file operations go to
 * m_partsAccess, which each derived constructor creates. A typical poll lists items with
 * GetPartItems and passes them to CachePartItems. It then asks IsPartItemNew, IsPartItemCompleted
 * or IsChangedAgainstCache for each item; the last two also update the cached copy. Move, copy and
 * compare between two roles choose a direction from both roles' access types via
 * GetPartsAccessType.
 */
using System;
using System.Collections.Generic;

using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Emi;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Logging;

namespace ZENVAREL.galnelin.Template.Parts
{
    public class PartsRoleDirectoryBase : PartsBase
    {
        /// <summary>
        /// The base constructor does not assign this, so it stays null until a derived constructor
        /// sets it. Every method that delegates to it depends on that assignment.
        /// </summary>
        protected PartsAccessBase m_partsAccess;
        /// <summary>
        /// Names the transfer direction from this role (left side) to another role (right side). It
        /// is derived from the two access types. There is no member for FTP on both sides, and
        /// GetPartsAccessType throws for that pair.
        /// </summary>
        public enum PartsAccessType
        {
            Smb2Ftp,
            Ftp2Smb,
            Smb2Smb
        };
        /// <summary>
        /// Holds the items passed to the last CachePartItems call, matched to new listings by file
        /// name without extension. Cached objects keep their size, same-size counter and change
        /// time across polls.
        /// </summary>
        protected List<PartItem> m_partItemsCache = new List<PartItem>();  

        public PartsRoleDirectoryBase(CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath, string sRoleName, string sPathName) :
               base(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName)
        {
        }

        public string GetRoleName()
        {
            return m_sRoleName;
        }

        public virtual void MoveAllPartItems2OtherRole(PartsRoleDirectoryBase otherRole)
        {
            // The base version logs at debug level and then always throws.
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "MoveAllPartItems2Quarantine");

            throw new Exception("MoveAllPartItems2OtherRole is not implemented!");
        }

        public virtual bool IsDataRecorderActive(out string sReason)
        {
            return m_partsAccess.IsDataRecorderActive(out sReason);
        }

        /// <summary>
        /// Base roles always report access as available; the sync role overrides this to ask its
        /// access object.
        /// </summary>
        public virtual bool IsAccessAvailable()
        {
            return true;
        }

        public virtual List<PartItem> GetPartItems()
        {
            return m_partsAccess.GetPartItems();
        }

         public virtual List<PartItem> GetCSVItems()
         {
            return m_partsAccess.GetCSVItems();
         }

         /// <summary>
         /// The activity status comes straight from the access object's overload and is passed out
         /// unchanged.
         /// </summary>
         public virtual List<PartItem> GetCSVItems(out CfgDefines.ECC200DataRecoderActivityStatus eCC200DataRecoderActivityStatus)
         {
            return m_partsAccess.GetCSVItems(out eCC200DataRecoderActivityStatus);

         }
          /// <summary>
          /// Rebuilds the cache so it follows the given list. For a name already cached, the old
          /// cached object is kept with its size and counters. A new name gets the passed object,
          /// and names no longer listed are dropped. Example: cache {A, B} and list {B, C} give
          /// cache {old B, new C}. Duplicate names in the list produce duplicate entries.
          /// </summary>
          public virtual void CachePartItems(List<PartItem> partItems)
        {
            List<PartItem> newPartItemsCache = new List<PartItem>();

            foreach (PartItem partItem in partItems)
            {
                PartItem cachedPartItem = GetCachedPartItem(partItem);

                if (cachedPartItem != null)
                {
                    //found a part item with the same name so keep it
                    newPartItemsCache.Add(cachedPartItem);
                }
                else
                {                    
                    //first time that we saw this part so add it
                    newPartItemsCache.Add(partItem);
                }
            }

            // The cache is replaced only after the loop, so every GetCachedPartItem lookup above
            // searched the previous cache.
            m_partItemsCache = newPartItemsCache;
        }

        /// <summary>
        /// Returns a new list with only the items whose IsConsistent is true, in the original
        /// order. The input list is not modified, and an empty input gives an empty list.
        /// </summary>
        public static List<PartItem> RemoveInconsistentPartItems(List<PartItem> partItems)
        {
            List<PartItem> consistentPartItems = new List<PartItem>();

            foreach (PartItem partItem in partItems)
            {
                if (partItem.IsConsistent())
                {
                    consistentPartItems.Add(partItem);
                }
            }

            return consistentPartItems;
        }

        /// <summary>
        /// An item counts as completed only when all of these hold. Its size, read fresh from the
        /// access object, has matched the cached size on enough consecutive calls for
        /// IsSameSizeCounterReachedTarget. That size is also above zero. Uncached items are never
        /// completed, so CachePartItems must have run first. Example: cached 10 and read 10
        /// increments the counter. A later read of 12 resets the counter and stores 12.
        /// </summary>
        public virtual bool IsPartItemCompleted(PartItem partItem)
        {
            PartItem cachedPartItem = GetCachedPartItem(partItem);

            if (cachedPartItem == null)
            {
                return false;
            }

            long partSize = 0;
            m_partsAccess.GetPartSize(ref partSize, partItem);
            // The fresh size is written to the passed item as well as to the cached copy.
            partItem.SetSize(partSize);

            bool bIsSameSize = (cachedPartItem.GetSize() == partSize);
          
            // The size is stored before branching, so the next call compares against this read
            // even when the size just changed.
            cachedPartItem.SetSize(partSize);

            if (bIsSameSize)
            {
                cachedPartItem.IncrSameSizeCounter();
                if (cachedPartItem.IsSameSizeCounterReachedTarget())
                {
                    // A file that stays at 0 bytes can reach the counter target but is still
                    // reported as not completed.
                    if (partSize > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Any size change restarts the count, so completion needs an unbroken run of equal
                // reads.
                cachedPartItem.ResetSameSizeCounter();
                return false;
            }
        }

        /// <summary>
        /// Returns the first cached item whose name without extension no longer appears in
        /// partItems, or null if every cached item is still listed. Repeated calls return the same
        /// item until it leaves the cache, for example through RemoveCachedPartItem or
        /// CachePartItems.
        /// </summary>
        public virtual PartItem GetDeletedPartItem(List<PartItem> partItems)
        {
            foreach (PartItem cachedPartItem in m_partItemsCache)
            {
                bool bFound = false;

                foreach (PartItem actualPartItem in partItems)
                {
                    if (cachedPartItem.GetFileNameWithoutExtension() == actualPartItem.GetFileNameWithoutExtension())
                    {
                        bFound = true;
                        break;
                    }
                }

                if (bFound == false)
                {
                    return cachedPartItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the first entry with the same name and returns at once. Enumeration therefore
        /// never continues after the list has changed. If no entry matches, nothing happens.
        /// </summary>
        public virtual void RemoveCachedPartItem(PartItem partItem)
        {
            foreach (PartItem cachedPartItem in m_partItemsCache)
            {
                if (cachedPartItem.GetFileNameWithoutExtension() == partItem.GetFileNameWithoutExtension())
                {
                    m_partItemsCache.Remove(cachedPartItem);
                    return;
                }
            }
        }

        public virtual bool LoadExistingPartItems()
        {
            return m_partsAccess.LoadExistingPartItems();
        }
        public virtual bool ExistPartItem_InLoadedList(PartItem partItem)
        {
            return m_partsAccess.ExistPartItem_InLoadedList(partItem);
        }


        /// <summary>
        /// Only the file is deleted through the access object; the cache entry for this item is
        /// left as it is.
        /// </summary>
        public virtual void DeletePartItem(PartItem partItem)
        {
            if (LoggingApi.IsCustomerInfoEnabled()) WriteCustomerLog(ESeverity.Info, "DeletePartItem: " + partItem.GetFileNameWithoutExtension());          
            m_partsAccess.DeletePartItem(partItem);
        }

        public virtual bool ExistPartItem(PartItem partItem)
        {
            return m_partsAccess.ExistPartItem(partItem);
        }

        /// <summary>
        /// Compares change times formatted without the year, so two times that differ only in the
        /// year count as unchanged. Uncached items give false. Otherwise the fresh change time is
        /// copied into the cache on both paths, so each change is reported once.
        /// </summary>
        public virtual bool IsChangedAgainstCache(PartItem partItem)
        {
           PartItem cachedPartItem = GetCachedPartItem(partItem);
            
           if (cachedPartItem == null)
            {
                return false;
            }

            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "IsChangedAgainstCache: " + partItem.GetChangeTimeAsStringWithoutYear() + " - " + cachedPartItem.GetChangeTimeAsStringWithoutYear());
            
            if (partItem.GetChangeTimeAsStringWithoutYear() != cachedPartItem.GetChangeTimeAsStringWithoutYear())
            {
                if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "F2685 IsChangedAgainstCache: " + partItem.GetChangeTimeAsStringWithoutYear() + " - " + cachedPartItem.GetChangeTimeAsStringWithoutYear());
  
                cachedPartItem.SetChangeTime(partItem.GetChangeTime());
                return true;
            }
            
            //update date of cached part item to actual date            
            cachedPartItem.SetChangeTime(partItem.GetChangeTime());
            
            return false;
        }

        /// <summary>
        /// An item is new if it is not cached, or if its cached copy's IsCompleted flag is false.
        /// The flag is read from the cached copy, not from the passed item.
        /// </summary>
        public virtual bool IsPartItemNew(PartItem partItem)
        {
            PartItem cachedPartItem = GetCachedPartItem(partItem);

            if (cachedPartItem == null)
            {
                return true;
            }

            if (!cachedPartItem.IsCompleted())
            {
                return true;
            }
            
           return false;
        }

        public virtual void MovePartItem2OtherRole(PartItem partItem, PartsRoleDirectoryBase otherRole, string sReason)
        {
            if (LoggingApi.IsCustomerInfoEnabled()) WriteCustomerLog(ESeverity.Info, "MovePartItem2OtherRole (reason = " + sReason + "): " + partItem.GetDescr() + ", " + otherRole.GetDestinationFolder());

            // Smb2Smb and Ftp2Smb both move the item through this role's access object into the
            // other role's destination folder. A pair with no mapping has already thrown inside
            // GetPartsAccessType.
            switch (GetPartsAccessType(otherRole))
            {
                case PartsAccessType.Smb2Smb:
                    {
                        m_partsAccess.MovePartItem(partItem, otherRole.GetDestinationFolder());
                        break;
                    }
                case PartsAccessType.Ftp2Smb:
                    {
                       m_partsAccess.MovePartItem(partItem, otherRole.GetDestinationFolder());
                        break;
                    }
                case PartsAccessType.Smb2Ftp:
                    {
                        throw new Exception("MovePartItem2OtherRole is for PartsAccessType.Smb2Ftp not implemented!");
                    }
            }
       }

       public virtual bool CopyPartItem2OtherRole(PartItem partItem, PartsRoleDirectoryBase otherRole)
        {
            if (LoggingApi.IsCustomerInfoEnabled()) WriteCustomerLog(ESeverity.Info, "CopyPartItem2OtherRole: " + partItem.GetDescr() + ", " + otherRole.GetDescription());

            // Smb2Smb copies through this role's access object, while Smb2Ftp uses the other
            // role's access object. In both cases the target is the other role's destination
            // folder, and the copy's bool result is returned.
            switch (GetPartsAccessType(otherRole))
            {
                case PartsAccessType.Smb2Smb:
                    {
                        if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "m_partsAccess.CopyPartItem");
                        return m_partsAccess.CopyPartItem(partItem, otherRole.GetDestinationFolder());
                    }
                case PartsAccessType.Ftp2Smb:
                    {
                        throw new Exception("CopyPartItem2OtherRole is for PartsAccessType.Ftp2Smb not implemented!");
                        
                    }
                case PartsAccessType.Smb2Ftp:
                    {
                        return otherRole.m_partsAccess.CopyPartItem(partItem, otherRole.GetDestinationFolder());
                    }
            }

            return true;
        }

       public virtual bool ComparePartItem(PartItem partItem, PartItem cachedPartItem, PartsRoleDirectoryBase otherRole)
        {
            // Follows the same side rule as copying: this role's access object compares for
            // Smb2Smb and Ftp2Smb, and the other role's access object compares for Smb2Ftp.
            switch (GetPartsAccessType(otherRole))
            {
                case PartsAccessType.Smb2Smb:
                    {
                        return m_partsAccess.ComparePartItem(partItem, cachedPartItem, otherRole);
                    }
                case PartsAccessType.Ftp2Smb:
                    {
                        return m_partsAccess.ComparePartItem(partItem, cachedPartItem, otherRole);
                    }
                case PartsAccessType.Smb2Ftp:
                    {
                        return otherRole.m_partsAccess.ComparePartItem(partItem, cachedPartItem, otherRole);
                    }
            }
            return true;
        }

        //methods
        public PartItem GetCachedPartItem(PartItem partItem)
        {
            // Linear search by file name without extension, where the first match wins and null
            // means not cached. GetDeletedPartItem and RemoveCachedPartItem use the same match
            // rule inline.
            foreach (PartItem cachedPartItem in m_partItemsCache)
            {
                if (cachedPartItem.GetFileNameWithoutExtension() == partItem.GetFileNameWithoutExtension())
                {
                    return cachedPartItem;
                }
            }
            
            return null;
        }

        //protected methods

        protected PartsAccessType GetPartsAccessType(PartsRoleDirectoryBase otherRole)
        {
            // Only three pairs are mapped, and FTP on both sides falls through to the throw.
            // Example: this role created with the Ftp protocol and the other with Smb gives
            // Ftp2Smb.
            if (m_partsAccess.GetFileAccessType() == PartsAccessBase.FileAccessType.Smb && otherRole.m_partsAccess.GetFileAccessType() == PartsAccessBase.FileAccessType.Smb)
            {
                return PartsAccessType.Smb2Smb;
            }
            else if (m_partsAccess.GetFileAccessType() == PartsAccessBase.FileAccessType.Smb && otherRole.m_partsAccess.GetFileAccessType() == PartsAccessBase.FileAccessType.Ftp)
            {
                return PartsAccessType.Smb2Ftp;
            }
            else if (m_partsAccess.GetFileAccessType() == PartsAccessBase.FileAccessType.Ftp && otherRole.m_partsAccess.GetFileAccessType() == PartsAccessBase.FileAccessType.Smb)
            {
                return PartsAccessType.Ftp2Smb;
            }

            throw new Exception("GetPartsAccessType failed: found not allowed parts access combination!");
        }

        /// <summary>
        /// Other roles pass this path as the target folder to MovePartItem and CopyPartItem.
        /// </summary>
        public virtual string GetDestinationFolder()
        {
            return m_sPartsPath;
        }

        public virtual string GetDescription()
       {
            // For FTP roles the description shows the configured FTP location from the port
            // attributes instead of the local folder path.
            if (m_partsAccess.GetFileAccessType() == PartsAccessBase.FileAccessType.Ftp)
            {
                string sFtpLocation = m_partsAccess.m_portAttributes.GetItemValue(ECfgItemId.EM_FTP_LOCATION).GetAsString();
                string sRet = "(<ftp_location> " + sFtpLocation + ")";
                return sRet;
            }
            else
            {
                return m_sPartsPath;
            }
        }

        public virtual string GetVersion()
        {
                        // Base roles report an empty version string.
                        return "";
        }

    }
}
