/*
 * Defines the sync role, which lists its folder over FTP. GetPartItems hides lock items and every
 * item that shares a lock item's name without extension. Each call rebuilds the lock supervision
 * list from the current locks and deletes at most one lock whose supervision has timed out. The
 * folder comes from the machine's EM_FOLDER_SYNC value, or from the general configuration when the
 * machine value is INHERITED.
 */
using System.Collections.Generic;
using System.IO;

using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Emi;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Logging;
using System.Security.Cryptography;

namespace ZENVAREL.galnelin.Template.Parts
{
    public class PartsRoleDirectorySync : PartsRoleDirectoryBase
    {
        /// <summary>
        /// Holds one entry per lock item seen in the latest listing, keyed by name without
        /// extension. Entries are kept across polls so each keeps its own timeout state.
        /// </summary>
        protected List<PartLockSupervisionItem> m_partLockSupervisionItems = new List<PartLockSupervisionItem>();
        protected List<MemLeak> m_MemLeakItems = new List<MemLeak>();




        public PartsRoleDirectorySync(EmiClient emiClient, CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath, string sRoleName) :
             base(machineAttributes,
                  portAttributes,
                  sMachinePath,
                  sRoleName,
                  "Sync")
        {
            // Both values are read before the choice below is made.
            string value1 = m_machineAttributes.GetItemValue(ECfgItemId.EM_FOLDER_SYNC).GetAsString();
            string value2 = ((CfgItemBase)CfgConfiguration.GetSingleton(CfgStartOptions.GetSingleton().EmsPath).GetGeneralAttributes()).GetItemValue(ECfgItemId.EM_FOLDER_SYNC).GetAsString();
            // A machine value of INHERITED selects the general configuration value; any other
            // value is used as it is.
            if (value1 == "INHERITED")
            {
                m_sPartsPath = value2;
            }
            else
            {
                m_sPartsPath = value1;
            }

            // The chosen folder is joined to the machine path; if the configured value is rooted,
            // Path.Combine returns it alone.
            m_sPartsPath = Path.Combine(sMachinePath, m_sPartsPath);
            Directory.CreateDirectory(m_sPartsPath);

          

            m_partsAccess = PartsAccessFactory.createPartsAccessAdmin(emiClient, machineAttributes, portAttributes, sMachinePath, m_sRoleName, m_sPartsPath, PartsAccessFactory.PossibleFileAccessProtocol.Ftp);
        }

        /// <summary>
        /// Unlike the base version, which always returns true, this asks the FTP access object.
        /// </summary>
        public override bool IsAccessAvailable()
        {
            return m_partsAccess.IsAccessAvailable();
        }

        /// <summary>
        /// Example: listing {P1.dat, P1.lck, P2.dat}, where only P1.lck has IsSyncLockFile true.
        /// The lock items are {P1.lck}. The result is {P2.dat}, because P1.dat shares the name P1
        /// and the lock item matches itself.
        /// </summary>
        public override List<PartItem> GetPartItems()
        {
            List<PartItem> allPartItems = m_partsAccess.GetPartItems();
            List<PartItem> lockItems = GetLockItems(allPartItems);
            List<PartItem> partItems = GetUnlockedItems(allPartItems, lockItems);

           
            // The merge must run before the timeout check, so that check only sees locks still
            // present in this listing.
            MergeOldAndNewLockSupervisionItems(lockItems);
            CheckSupervisionTimeout();

            return partItems;
        }

        /// <summary>
        /// All three AlreadyInList overloads use the same rule: a match by file name without
        /// extension, returning true on the first hit.
        /// </summary>
        protected bool AlreadyInList(PartLockSupervisionItem s, List<PartItem> list)
        {
            foreach (PartItem item in list)
            {
                if (item.GetFileNameWithoutExtension() == s.GetFileNameWithoutExtension())
                {
                    return true;
                }
            }
            return false;
        }

        protected bool AlreadyInList(PartItem p, List<PartLockSupervisionItem> list)
        {
            foreach (PartLockSupervisionItem item in list)
            {
                if (p.GetFileNameWithoutExtension() == item.GetFileNameWithoutExtension())
                {
                    return true;
                }
            }
            return false;
        }

        protected bool AlreadyInList(PartItem p, List<PartItem> list)
        {
            foreach (PartItem item in list)
            {
                if (p.GetFileNameWithoutExtension() == item.GetFileNameWithoutExtension())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps existing supervision entries whose lock is still listed, so their state survives,
        /// and drops the rest. Each newly seen lock gets a new entry and a startup log line.
        /// </summary>
        protected  void MergeOldAndNewLockSupervisionItems(List<PartItem> listWithLockItems)
        {
            List<PartLockSupervisionItem> newPartLockSupervisionItems = new List<PartLockSupervisionItem>();
            foreach (PartLockSupervisionItem s in m_partLockSupervisionItems)
            {
                if (AlreadyInList(s, listWithLockItems))
                {
                    newPartLockSupervisionItems.Add(s);
                }
            }

            foreach (PartItem p in listWithLockItems)
            {
                if (!AlreadyInList(p, newPartLockSupervisionItems))
                {
                    newPartLockSupervisionItems.Add(new PartLockSupervisionItem(p.GetFileName()));
                    WriteServiceLogStartup(ESeverity.Info, "ExcludeSync item found: " + p.GetFileName());
                }
            }
            m_partLockSupervisionItems = newPartLockSupervisionItems;
        }

        /// <summary>
        /// Deletes the file of the first timed-out lock and then stops. The break is needed because
        /// the list was just modified inside foreach. Any other timed-out locks are handled on
        /// later calls.
        /// </summary>
        protected void CheckSupervisionTimeout()
        {
            foreach (PartLockSupervisionItem s in m_partLockSupervisionItems)
            {
                if (s.IsTimeout())
                {
                    m_partLockSupervisionItems.Remove(s);
                    m_partsAccess.DeletePartItem(s.GetFileName());
                    WriteServiceLogStartup(ESeverity.Warning, "ExcludeSync item to old! Delete it: " + s.GetFileName());
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps only items whose name without extension matches no lock item.
        /// </summary>
        protected List<PartItem> GetUnlockedItems(List<PartItem> allPartItems, List<PartItem> lockItems)
        {
            List<PartItem> syncItems = new List<PartItem>();

            foreach (PartItem p in allPartItems)
            {
                if (!AlreadyInList(p, lockItems))
                {
                    syncItems.Add(p);
                }
            }

            return syncItems;
        }

        /// <summary>
        /// Selects the items whose IsSyncLockFile is true, in listing order.
        /// </summary>
        protected List<PartItem> GetLockItems(List<PartItem> allPartItems)
        {
            List<PartItem> resultItems = new List<PartItem>();

            foreach (PartItem item in allPartItems)
            {
                if (item.IsSyncLockFile())
                {
                    resultItems.Add(item);
                }
            }

            return resultItems;
        }
    }
}
