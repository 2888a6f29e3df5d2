/*
 * Lists part-data folders under m_sPartsPath as PartItem objects and keeps that area tidy.
 * GetPartItems drives the flow: it checks each subfolder with CheckIfFolderValid, then either
 * stamps it with the newest time from GetFolderChangeTime or moves it away with
 * MoveInvalidFolder2Waste. Other members delete, move, copy, size and compare part folders by
 * building paths from the part's file name. Several virtual members return fixed defaults that
 * subclasses can override. The allowed special characters are read from configuration once, in the
 * constructor, and only Change2AllowedName uses them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Logging;

using Zenvarel.Milan.Configuration;

namespace ZENVAREL.galnelin.Template.Parts
{
    public class PartsAccessBase : PartsBase
    {
        public enum FileAccessType
        {
            Smb,
            Ftp
        }

        protected CfgExcludeMovingItem.EMachineType m_eMachineType;
        /// <summary>
        /// Starts as Smb and nothing in this class changes it, so GetFileAccessType returns Smb
        /// unless a subclass assigns another value.
        /// </summary>
        protected FileAccessType m_fileAccessType = FileAccessType.Smb;
        /// <summary>
        /// Characters allowed in part names besides ASCII letters and digits; an empty set makes
        /// Change2AllowedName return names unchanged.
        /// </summary>
        protected string m_sAllowedPartdataSpecialChars = "";

        public PartsAccessBase(CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath, string sRoleName, string sPathName, CfgExcludeMovingItem.EMachineType machineType)
        : base(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName)
        {
            m_eMachineType = machineType;
            // The value is read once per instance, so a configuration change only reaches
            // instances built afterwards.
            CfgConfiguration cfgConf = CfgConfiguration.GetSingleton(CfgStartOptions.GetSingleton().EmsPath);
            m_sAllowedPartdataSpecialChars = cfgConf.GetGeneralAttributes().GetItemValue(ECfgItemId.LMIP_AllowedPartdataSpecialChars).GetAsString();
        }

        /// <summary>
        /// Linear scan over the configured set; with an empty set every character gives false.
        /// </summary>
        public bool isOneOfSpecialChars(char c)
        {
            string setOfSpecialChars = m_sAllowedPartdataSpecialChars;
            foreach (char special in setOfSpecialChars)
            {
                if (c == special)
                    return true;
            }
            return false;
        }

        public string Change2AllowedName(string sSourceName)
        {
            string sNewName = "";
            // With no special characters configured, sanitizing is switched off completely, even
            // for spaces or non-ASCII letters.
            if (m_sAllowedPartdataSpecialChars.Length == 0)
                return sSourceName;

            foreach (char c in sSourceName)
            {
                // Only ASCII ranges pass, so letters such as 'ä' become '_'. Example with specials
                // "-.": "Teil ä.1." gives "Teil__.1." here, and the trailing dot is then removed.
                if (   ((c >= 'a') && (c <= 'z'))
                    || ((c >= 'A') && (c <= 'Z'))
                    || ((c >= '0') && (c <= '9'))
                    || (isOneOfSpecialChars(c)) )
                {
                    sNewName += c;
                }
                else
                {
                    sNewName += "_";
                }
            }

            // check if last is '.' -> remove it
            if (sNewName.EndsWith("."))
                sNewName = sNewName.Substring(0, sNewName.Length-1);

            // Only one trailing dot is removed, so "a.." ends as "a.".
            return sNewName;
        }

        public FileAccessType GetFileAccessType()
        {
            return m_fileAccessType;
        }

        public virtual bool IsAccessAvailable()
        {
            return true;
        }

        public virtual List<PartItem> GetPartItems()
        {
            List<PartItem> foundParts = new List<PartItem>();
            // No try here: a missing parts path, or a folder vanishing before GetFolderChangeTime,
            // throws out to the caller.
            string[] allFolders = Directory.GetDirectories(m_sPartsPath);

            foreach (string sFolder in allFolders)
            {
                if (CheckIfFolderValid(sFolder))
                {
                    // MinValue lets any real timestamp replace it; a folder with no files or
                    // subfolders keeps DateTime.MinValue.
                    DateTime dtFolderChangeTime = DateTime.MinValue;
                    GetFolderChangeTime(sFolder, ref dtFolderChangeTime);
                    ECfgMachType machType = (ECfgMachType)m_machineAttributes.GetItemValue(ECfgItemId.GAMM_MachType).GetAsInt();
                    PartItem partItem = new PartItem(sFolder, dtFolderChangeTime, machType, false, "", false, 0u);

                    foundParts.Add(partItem);
                }
                else
                {
                    // Listing has a side effect: invalid folders leave the parts path, so a later
                    // call no longer sees them.
                    MoveInvalidFolder2Waste(sFolder);
                }
            }

            return foundParts;
        }

        /// <summary>
        /// A folder is valid when it holds exactly one file whose lower-cased name is the folder
        /// name plus "." and an extension allowed for the machine type; subfolders are not
        /// examined. Machine types without an extension list accept any folder, and any exception
        /// yields false.
        /// </summary>
        private bool CheckIfFolderValid(string folder)
        {
            try
            {
                string[] allFiles = Directory.GetFiles(folder);

                //F3620
                string[] validExtensions;
                ECfgMachType machType = (ECfgMachType)m_machineAttributes.GetItemValue(ECfgItemId.GAMM_MachType).GetAsInt();
                switch (machType)
                {
                    case ECfgMachType.CcUnitCompactMc:
                    case ECfgMachType.CcUnitDuoMc:
                        validExtensions = new string[] { CfgDefines.CC300_EXTENSION };
                        break;
                    case ECfgMachType.BurntMc:
                    case ECfgMachType.TechnometalMc:
                        validExtensions = new string[] { CfgDefines.CC200_EXTENSION_NEW, CfgDefines.CC200_EXTENSION_OLD };
                        break;
                    case ECfgMachType.LineCompactMc:
                        validExtensions = new string[] { CfgDefines.LC200_EXTENSION };
                        break;
                    default:
                        validExtensions = new string[] { };
                        break;
                }

                // Trimming a trailing separator keeps GetFileName from returning an empty string,
                // e.g. "D:\parts\ABC\" gives "abc".
                string trimmedPath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
                string onlyFolder = Path.GetFileName(trimmedPath).ToLower();

                // The file-count check sits inside this loop, so for machine types with no
                // extensions a folder with zero or many files still passes.
                foreach (string extension in validExtensions)
                {
                    //no or too many files
                    if (allFiles.Length != 1)
                    {
                        if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.Error, "F3620.CheckIfFolderValid failed: no or to much file(s) in folder: " + folder);
                        return false;
                    }

                    //right file extension
                    if (allFiles[0].ToLower().EndsWith("." + extension))
                    {
                        //File has right name
                        string fileOnly = Path.GetFileName(allFiles[0].ToLower());
                        // Strips ".ext" from the end: folder "abc" with file "ABC.ext" gives
                        // "abc.ext" minus 4 characters, "abc", which matches.
                        string fileOnlyWithoutExtension = fileOnly.Substring(0, fileOnly.Length - ("." + extension).Length);
                        if (fileOnlyWithoutExtension == onlyFolder)
                            return true;
                    }
                }
                // Reached only when no extension matched the single file or its name differed;
                // allFiles[0] exists because the count check already passed.
                if (validExtensions.Length > 0)
                {
                    if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.Error, "F3620.CheckIfFolderValid failed: name does not fit in folder: " + folder + "name: " + allFiles[0]);
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.Error, "F3620.CheckIfFolderValid failed: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves the folder to SYNC2_VISIBLE_WASTE under the machine path, using its lower-cased
        /// name. Failures are only logged, so the folder stays in place and is checked again on the
        /// next listing.
        /// </summary>
        private  void MoveInvalidFolder2Waste(string folder)
        {
            if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.Error, "F3620.MoveInvalidFolder2Waste: " + folder);

            try
            {
                string destinationFolder = Path.Combine(m_sMachinePath, CfgDefines.SYNC2_VISIBLE_WASTE);

                string trimmedPath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
                string onlyFolder = Path.GetFileName(trimmedPath).ToLower();
                
                destinationFolder = Path.Combine(destinationFolder, onlyFolder);

                //delete existing invalid folder
                if (Directory.Exists(destinationFolder))
                {
                    // Directory.Move fails if the target exists, so an earlier waste folder of the
                    // same name is deleted first and its content is lost.
                    Directory.Delete(destinationFolder, true);
                }
                //move
                Directory.Move(folder, destinationFolder);

            }
            catch (Exception ex)
            {
                if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.Error, "F3620.MoveInvalidFolder2Waste failed: " + ex.Message);
            }
        }

        public virtual List<PartItem> GetCSVItems()
        {
            return null;
        }

        /// <summary>
        /// The default reports the recorder as Active but still returns null instead of a list.
        /// </summary>
        public virtual List<PartItem> GetCSVItems(out CfgDefines.ECC200DataRecoderActivityStatus eCC200DataRecoderActivityStatus)
        {
            eCC200DataRecoderActivityStatus = CfgDefines.ECC200DataRecoderActivityStatus.Active;
            return null;
        }

        /// <summary>
        /// Adds to lPartSize instead of resetting it, so the caller must start from zero. Errors
        /// are swallowed: bytes counted before an exception stay added and the rest are skipped.
        /// </summary>
        public virtual void GetPartSize(ref long lPartSize, PartItem partItem)
        {
            try
            {
                GetPartSize(ref lPartSize, partItem.GetFolder());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recurses into subfolders first, then adds this folder's files, summing file lengths at
        /// every depth; folder entries add nothing themselves.
        /// </summary>
        private void GetPartSize(ref long lPartSize, string sPartFolder)
        {
            foreach (string sSubFolder in Directory.GetDirectories(sPartFolder))
            {
                GetPartSize(ref lPartSize, sSubFolder);
            }

            foreach (string file in Directory.GetFiles(sPartFolder, "*.*"))
            {
                FileInfo fi = new FileInfo(file);
                lPartSize += fi.Length;
            }
        }

        public virtual void DeletePartItem(PartItem partItem)
        {
            try
            {
                // The path comes from the part's file name under m_sPartsPath, not from
                // partItem.GetFolder(); failures are only logged.
                string sPartFolder = Path.Combine(m_sPartsPath, partItem.GetFileNameWithoutExtension());
                Directory.Delete(sPartFolder, true);
            }
            catch (Exception ex)
            {
                if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.Error, "DeletePartItem(PartItem partItem) failed: " + ex.Message );
            }
        }

        public virtual void DeletePartItem(string sFileName)
        {
            try
            {
                // Only the last extension is removed: "ABC.ext" deletes m_sPartsPath\ABC, while
                // "A.B.ext" targets "A.B".
                string sPartFolder = Path.Combine(m_sPartsPath, Path.GetFileNameWithoutExtension(sFileName));
                Directory.Delete(sPartFolder, true);
            }
            catch (Exception ex)
            {
                if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.Error, "DeletePartItem(string sFileName) failed: " + ex.Message);
            }
        }

        public virtual bool IsDataRecorderActive(out string sReason)
        {
            sReason = "not implemented";
            return false;
        }

        public virtual bool ExistPartItem(PartItem partItem)
        {
            // check existence of directory
            string sPartFolder = Path.Combine(m_sPartsPath, partItem.GetFileNameWithoutExtension());
            // Checks the folder built from the file name, not the item's recorded folder.
            return Directory.Exists(sPartFolder);
        }

        public virtual bool LoadExistingPartItems()
        {
            return true;
        }

        public virtual bool ExistPartItem_InLoadedList(PartItem partItem)
        {
            // The base class keeps no loaded list, so this falls back to the disk check.
            return ExistPartItem(partItem);
        }

        /// <summary>
        /// The target name goes through Change2AllowedName, so it can differ from the source name;
        /// ExistPartItem and DeletePartItem still build paths from the unsanitized name. Exceptions
        /// are not caught.
        /// </summary>
        public virtual void MovePartItem(PartItem partItem, string destinationFolder)
        {
            /* if partdata-folder exist then remove existing */
            /* F2683 allowed names problem */
            string sAllowedFolderName = Change2AllowedName( partItem.GetFileNameWithoutExtension());
            if (Directory.Exists(Path.Combine(destinationFolder, sAllowedFolderName)))
            {
                // Directory.Move needs a non-existent target, so an existing copy is removed
                // first.
                Directory.Delete( Path.Combine(destinationFolder, sAllowedFolderName), true);
            }
            /* now move */
            Directory.Move(partItem.GetFolder(), Path.Combine(destinationFolder, sAllowedFolderName));
        }

        public virtual bool CopyPartItem(PartItem partItem, string destinationFolder)
        {
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "CopyPartItem entered!");
            // Unlike MovePartItem, the destination name is not sanitized.
            string destinationPartDataFolder = Path.Combine(destinationFolder, partItem.GetFileNameWithoutExtension());
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "CopyPartItem source: " + partItem.GetFolder() + " dest: " + destinationPartDataFolder);
            // With overwrite true, an existing destination is merged: same-named files are
            // replaced and other files stay. Any exception propagates, so true means the copy and
            // all timestamp steps finished.
            Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(partItem.GetFolder(),destinationPartDataFolder, true);
            /* change timestamps of new Partdata to timestamps of original Partdata (.NET sets timstamps always to copy-Time) */
            /* low level access: Required in scenarios where the timestamps matter (Clean-Up-Tool does Copy&Paste of PD in order to keep timestamps, since this seem to matter for the old PartdataManager) */
            DateTime myTimestamp = Directory.GetCreationTime(partItem.GetFolder());
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "CopyPartItem set creation time to original: " + myTimestamp.ToString("dd.MM.yyyy HH:mm:ss"));
            // Only the top folder gets the original times; files and subfolders inside keep the
            // times the copy gave them.
            Directory.SetCreationTime(destinationPartDataFolder, myTimestamp);
            myTimestamp = Directory.GetLastAccessTime(partItem.GetFolder());
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "CopyPartItem set last access time to original: " + myTimestamp.ToString("dd.MM.yyyy HH:mm:ss"));
            Directory.SetLastAccessTime(destinationPartDataFolder, myTimestamp);
            myTimestamp = Directory.GetLastWriteTime(partItem.GetFolder());
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "CopyPartItem set last write time to original: " + myTimestamp.ToString("dd.MM.yyyy HH:mm:ss"));
            Directory.SetLastWriteTime(destinationPartDataFolder, myTimestamp);
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "CopyPartItem leaved!");

            return true;
        }

        /// <summary>
        /// Items count as equal when no cached item exists or when their change times match as
        /// strings without the year, so times differing only in the year compare equal.
        /// </summary>
        public virtual bool ComparePartItem(PartItem partItem, PartItem cachedPartItem, PartsRoleDirectoryBase otherRole)
        {
            if (cachedPartItem != null)
            {
                if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "base.ComparePartItem: " + partItem.GetChangeTimeAsStringWithoutYear() + " - " + cachedPartItem.GetChangeTimeAsStringWithoutYear());

                if (partItem.GetChangeTimeAsStringWithoutYear() != cachedPartItem.GetChangeTimeAsStringWithoutYear())
                {
                    if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "F2685 base.ComparePartItem: " + partItem.GetChangeTimeAsStringWithoutYear() + " - " + cachedPartItem.GetChangeTimeAsStringWithoutYear());
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// F3625 (F3827), F3926
        /// Computation of "newest" date of a folder,
        /// we consider CreationTime and LastWriteTime but exclude only the LastAccessTime!
        /// </summary>
        /// <param name="sFolder"></param>
        /// <param name="dtFolderChangeTime"></param>
        public virtual void GetFolderChangeTime(string sFolder, ref DateTime dtFolderChangeTime)
        {
            #region Check if folder exist
            // check if folder exist
            if (!Directory.Exists(sFolder))
            {
                // A plain Exception is thrown; GetPartItems does not catch it.
                throw new Exception("GetFolderChangeTime failed (folder doesnt exist): " + sFolder);
            }
            #endregion

            #region Scan all files
            // Each file counts with the newer of its creation and last-write times, e.g. created
            // 10:00 and written 09:00 counts as 10:00. The result only rises, so the caller's
            // starting value acts as a floor.
            string[] allFiles = Directory.GetFiles(sFolder);
            foreach (string filepath in allFiles)
            {
                FileInfo fileinfo = new FileInfo(filepath);
                DateTime dtFileDate = fileinfo.CreationTime;
                if (dtFileDate < fileinfo.LastWriteTime)
                {
                    dtFileDate = fileinfo.LastWriteTime;
                }
                if (dtFolderChangeTime < dtFileDate)
                {
                    dtFolderChangeTime = dtFileDate;
                }
            }
            #endregion

            #region Scan subfolders
            // Each subfolder's own times count before recursing into it; the times of sFolder
            // itself are never read.
            string[] allFolders = Directory.GetDirectories(sFolder);
            foreach (string folder in allFolders)
            {
                DirectoryInfo dinfo = new DirectoryInfo(folder);
                DateTime dtFileDate = dinfo.CreationTime;
                if (dtFileDate < dinfo.LastWriteTime)
                {
                    dtFileDate = dinfo.LastWriteTime;
                }
                if (dtFolderChangeTime < dtFileDate)
                {
                    dtFolderChangeTime = dtFileDate;
                }

                GetFolderChangeTime(folder, ref dtFolderChangeTime);
            }
            #endregion
        }
    } // class
}
