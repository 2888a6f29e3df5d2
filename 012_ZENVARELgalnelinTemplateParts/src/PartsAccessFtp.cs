/*
 * Presents an FTP-backed part store as a PartsAccessBase by passing listing, size, delete,
 * existence and upload calls to a PartsBaseFtp backend and wrapping the results in PartItem
 * objects. MovePartItem takes one of two paths, chosen by the last folder name of the destination.
 * Data recorder files are copied locally, renamed, deleted on the server, moved, zipped if they
 * are CSVs, and trimmed by a FIFO count. Other parts are staged in a quarantine folder, checked
 * against earlier copies, renamed, deleted on the server and moved as a folder. The FIFO counters
 * keep their values between moves, and LoadExistingPartItems must run before
 * ExistPartItem_InLoadedList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Logging;
namespace ZENVAREL.galnelin.Template.Parts
{
	internal class PartsAccessFtp : PartsAccessBase
	{
		/// <summary>
		/// Backend that every remote operation goes through; the constructor stores the injected
		/// instance or creates its own PartsFtp.
		/// </summary>
		protected PartsBaseFtp m_ftp;
		/// <summary>
		/// Snapshot of remote file names taken by LoadExistingPartItems and replaced on each call;
		/// ExistPartItem_InLoadedList searches only this array.
		/// </summary>
		protected string[] m_loadedListOfPartItems;
		/// <summary>
		/// Highest number of zip files the recorder destination may hold after a FIFO check; read
		/// once in the constructor.
		/// </summary>
		protected int m_iDataRecorderFiFoLength = 0;
		/// <summary>
		/// Number of recorder moves between FIFO checks. With 5, the first move checks and after
		/// that every fifth move does; with 0, every move checks because the incremented counter is
		/// always at least 0.
		/// </summary>
		protected int m_iDataRecorderFiFoCheckIntervalInMoves = 0;
		/// <summary>
		/// Recorder moves since the last FIFO check; the check resets it to 0.
		/// </summary>
		protected int m_iDataRecorderFiFoCurrentMoves = 0;
		/// <summary>
		/// Forces a FIFO check on the first recorder move after construction, so files already in
		/// the folder are trimmed without waiting a full interval.
		/// </summary>
		protected bool m_bDataRecorderFiFoCheckFirstTime = true;
		protected bool m_bDataRecorderFiFoEnabled = false;
		/// <summary>
		/// Reads the three recorder FIFO settings from the machine configuration once, so later
		/// configuration changes do not reach an existing instance. An injected backend is used
		/// when given; otherwise a PartsFtp is built from the same arguments.
		/// </summary>
		public PartsAccessFtp(CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath, string sRoleName, string sPathName, CfgExcludeMovingItem.EMachineType machineType, PartsBaseFtp partsFtp) : base(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName, machineType)
		{
			#region get DataRecorder FIFO data and status
			m_iDataRecorderFiFoLength = ConfigurationApi.GetSingleton().GetMachineConfiguration(machineAttributes.GetMachineId()).DataRecorderProperties.DataRecorderFiFoLength;
			m_iDataRecorderFiFoCheckIntervalInMoves = ConfigurationApi.GetSingleton().GetMachineConfiguration(machineAttributes.GetMachineId()).DataRecorderProperties.DataRecorderFiFoCheckIntervalInMoves;
			m_bDataRecorderFiFoEnabled = ConfigurationApi.GetSingleton().GetMachineConfiguration(machineAttributes.GetMachineId()).DataRecorderProperties.DataRecorderFiFoEnabled;
			#endregion
			m_fileAccessType = FileAccessType.Ftp;
			if (partsFtp == null)
			{
				m_ftp = new PartsFtp(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName);
			}
			else
			{
				m_ftp = partsFtp;
			}
		}
		/// <summary>
		/// Builds the lowercase name that is matched against the exclusion list. For CC300/KM90,
		/// CC200/LC150 (new extension tried before old) and LC200, the known extension is removed
		/// with Replace, which removes every occurrence of it and not only a trailing one. A name
		/// without that extension is returned whole and lowercased. Other machine types cut at the
		/// first dot, so "Part.v2.nc" becomes "part".
		/// </summary>
		private string getPartName4MoveControl(PartDetails partDetails)
		{
			string spartFileToCompare = partDetails.GetPartFile().ToLower();
			switch (m_eMachineType)
			{
				case CfgExcludeMovingItem.EMachineType.CC300:
				case CfgExcludeMovingItem.EMachineType.KM90:
					if (spartFileToCompare.ToLower().EndsWith("." + CfgDefines.CC300_EXTENSION))
					{
						spartFileToCompare = spartFileToCompare.ToLower().Replace("." + CfgDefines.CC300_EXTENSION, "");
						return spartFileToCompare;
					}
					break;
				case CfgExcludeMovingItem.EMachineType.CC200:
				case CfgExcludeMovingItem.EMachineType.LC150:
					if (spartFileToCompare.EndsWith("." + CfgDefines.CC200_EXTENSION_NEW))
					{
						spartFileToCompare = spartFileToCompare.Replace("." + CfgDefines.CC200_EXTENSION_NEW, "");
						return spartFileToCompare;
					}
					else if (spartFileToCompare.EndsWith("." + CfgDefines.CC200_EXTENSION_OLD))
					{
						spartFileToCompare = spartFileToCompare.Replace("." + CfgDefines.CC200_EXTENSION_OLD, "");
						return spartFileToCompare;
					}
					break;
				case CfgExcludeMovingItem.EMachineType.LC200:
					if (spartFileToCompare.ToLower().EndsWith("." + CfgDefines.LC200_EXTENSION))
					{
						spartFileToCompare = spartFileToCompare.ToLower().Replace("." + CfgDefines.LC200_EXTENSION, "");
						return spartFileToCompare;
					}
					break;
				default:
					int iDotIndex = partDetails.GetPartFile().IndexOf(".");
					if (iDotIndex < 0)
					{
						return spartFileToCompare;
					}
					return partDetails.GetPartFile().ToLower().Substring(0, iDotIndex);
			}
			return spartFileToCompare;
		}
		/// <summary>
		/// Returns false at the first exclusion item that lists this machine type and whose
		/// lowercased value matches the stripped name by its compare type. Returns true if no item
		/// matches. For example, StartsWith "tmp" blocks "TMP_7.ext" because the name becomes
		/// "tmp_7". Compare types not handled in the switch never exclude.
		/// </summary>
		private bool movePartItemAllowed(PartDetails partDetails)
		{
			string spartFileToCompare = getPartName4MoveControl(partDetails);
			foreach (CfgExcludeMovingItem item in ConfigurationApi.GetSingleton().GetMachineConfiguration(m_sMachineId).ExcludeMovingItemList.Items)
			{
				foreach (CfgExcludeMovingItem.EMachineType machType in item.MachTypes)
				{
					if (m_eMachineType == machType)
					{
						switch (item.CompareType)
						{
							case CfgExcludeMovingItem.ECompareType.Contains:
								if (spartFileToCompare.Contains(item.Value.ToLower()) == true)
								{
									return false;
								}
								break;
							case CfgExcludeMovingItem.ECompareType.EqualTo:
								if (spartFileToCompare.Equals(item.Value.ToLower()) == true)
								{
									return false;
								}
								break;
							case CfgExcludeMovingItem.ECompareType.StartsWith:
								if (spartFileToCompare.StartsWith(item.Value.ToLower()) == true)
								{
									return false;
								}
								break;
							case CfgExcludeMovingItem.ECompareType.EndsWith:
								if (spartFileToCompare.EndsWith(item.Value.ToLower()) == true)
								{
									return false;
								}
								break;
						}
					}
				}
			}
			return true;
		}
		#region base functions
		/// <summary>
		/// The answer comes entirely from the backend.
		/// </summary>
		public override bool IsAccessAvailable()
		{
			return m_ftp.IsAccessAvailable();
		}
		/// <summary>
		/// Lists files with the configured recorder extension and wraps each one with the machine
		/// type from the attributes. Unlike GetPartItems, it applies no exclusion or erasable
		/// filter, and the activity status from the backend is discarded.
		/// </summary>
		public override List<PartItem> GetCSVItems()
		{
			List<PartItem> parts = new List<PartItem>();
			CfgDefines.ECC200DataRecoderActivityStatus eCC200DataRecoderActivityStatus = new CfgDefines.ECC200DataRecoderActivityStatus();
			PartDetails[] partDetailsArray = m_ftp.GetPartFilesDetails(ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).DataRecorderProperties.Extension, out eCC200DataRecoderActivityStatus);
			foreach (PartDetails partItem in partDetailsArray)
			{
				parts.Add(new PartItem(partItem.GetPartFile(), partItem.GetDateTime(), (ECfgMachType)m_machineAttributes.GetItemValue(ECfgItemId.eMachType).GetAsInt(), partItem.IsSyncLockFile(), ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).DataRecorderProperties.Extension, partItem.IsHasTagChanged(), partItem.GetFileSize()));
			}
			return parts;
		}
		/// <summary>
		/// Queries the backend with the CC200 recorder extension and returns its activity status to
		/// the caller. Each PartItem still gets the general recorder extension.
		/// </summary>
		public override List<PartItem> GetCSVItems(out CfgDefines.ECC200DataRecoderActivityStatus eCC200DataRecoderActivityStatus)
		{
			List<PartItem> parts = new List<PartItem>();
			PartDetails[] partDetailsArray = m_ftp.GetPartFilesDetails(ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).DataRecorderProperties.ExtensionCC200, out eCC200DataRecoderActivityStatus);
			foreach (PartDetails partItem in partDetailsArray)
			{
				parts.Add(new PartItem(partItem.GetPartFile(), partItem.GetDateTime(), (ECfgMachType)m_machineAttributes.GetItemValue(ECfgItemId.eMachType).GetAsInt(), partItem.IsSyncLockFile(), ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).DataRecorderProperties.Extension, partItem.IsHasTagChanged(), partItem.GetFileSize()));
			}
			return parts;
		}
		/// <summary>
		/// Returns only the entries that pass the exclusion list and that the backend marks as
		/// erasable. Each item gets an empty extension string.
		/// </summary>
		public override List<PartItem> GetPartItems()
		{
			List<PartItem> parts = new List<PartItem>();
			CfgDefines.ECC200DataRecoderActivityStatus eCC200DataRecoderActivityStatus = new CfgDefines.ECC200DataRecoderActivityStatus();
			PartDetails[] partDetailsArray = m_ftp.GetPartFilesDetails("", out eCC200DataRecoderActivityStatus);
			foreach (PartDetails partItem in partDetailsArray)
			{
				if (movePartItemAllowed(partItem) == true && partItem.IsErasable() == true)
				{
					parts.Add(new PartItem(partItem.GetPartFile(), partItem.GetDateTime(), (ECfgMachType)m_machineAttributes.GetItemValue(ECfgItemId.eMachType).GetAsInt(), partItem.IsSyncLockFile(), "", partItem.IsHasTagChanged(), partItem.GetFileSize()));
				}
			}
			return parts;
		}
		/// <summary>
		/// Adds to the caller's running total instead of assigning, so one variable can add up
		/// several parts. It costs one backend lookup per call.
		/// </summary>
		public override void GetPartSize(ref long lPartSize, PartItem partItem)
		{
		    lPartSize += m_ftp.GetPartFile(partItem.GetFileName()).GetLength();
		}
		/// <summary>
		/// Any exception becomes false with a fixed reason, so callers see a failed check as an
		/// inactive recorder.
		/// </summary>
		public override bool IsDataRecorderActive(out string sReason)
		{
			try
			{
				return m_ftp.IsDataRecorderActive(out sReason);
			}
			catch (Exception ex)
			{
                WriteServiceLogStartup(ESeverity.eError, "IsDataRecorderActive failed: " + ex.Message);
				sReason = "exception thrown";
				return false;
			}
		}
		/// <summary>
		/// Errors are only logged and not passed on, so the caller cannot tell whether the delete
		/// succeeded; MovePartItem instead rethrows its delete errors.
		/// </summary>
		public override void DeletePartItem(PartItem partItem)
		{
			try
			{
				m_ftp.DeletePartItem(partItem.GetFileName());
			}
			catch (Exception e)
			{
				WriteServiceLogStartup(ESeverity.eError, "deletePartItem failed: " + e.Message);
			}
		}
		/// <summary>
		/// Same logged and swallowed error handling as the PartItem overload.
		/// </summary>
		public override void DeletePartItem(string sFileName)
		{
			try
			{
				m_ftp.DeletePartItem(sFileName);
			}
			catch (Exception e)
			{
				WriteServiceLogStartup(ESeverity.eError, "deletePartItem failed: " + e.Message);
			}
		}
		/// <summary>
		/// Fetches a fresh remote listing on every call and compares names without regard to case;
		/// the path-exists flag is ignored. ExistPartItem_InLoadedList avoids the repeated listing
		/// by using the snapshot.
		/// </summary>
		public override bool ExistPartItem(PartItem partItem)
		{
			bool bPathExists;
			string[] partItems = m_ftp.GetPartFiles(out bPathExists);
			foreach (string partPath in partItems)
			{
				if (partPath.ToLower() == partItem.GetFileName().ToLower())
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Replaces the snapshot and returns whether the remote path existed.
		/// </summary>
		public override bool LoadExistingPartItems()
		{
			bool bPathExists = false;
			m_loadedListOfPartItems = m_ftp.GetPartFiles(out bPathExists);
			return bPathExists;
		}
		/// <summary>
		/// Searches only the snapshot from LoadExistingPartItems, so files added or removed since
		/// then are not seen.
		/// </summary>
		public override bool ExistPartItem_InLoadedList(PartItem partItem)
		{
			foreach (string partPath in m_loadedListOfPartItems)
			{
				if (partPath.ToLower() == partItem.GetFileName().ToLower())
				{
					return true;
				}
			}
			return false;
		}
		#region f3387
		/// <summary>
		/// Moves one remote part to local storage. The recorder path handles a single file and the
		/// quarantine path handles a folder named after the part. In both paths the server copy is
		/// deleted only after the local copy exists, and delete failures are rethrown. Returns on
		/// the guarded paths leave the item in the local staging folder after the server copy is
		/// gone.
		/// </summary>
		public override void MovePartItem(PartItem partItem, string destinationFolder)
		{
			#region move to datalogger
			string sDataRecorderDestination = ConfigurationApi.GetSingleton().GetMachineConfiguration(m_sMachineId).DataRecorderProperties.DestinationPath;
			// The last folder name is compared case-sensitively with the configured recorder
			// destination.
			string sRoleFromPath = Path.GetFileName(destinationFolder);
			// A destination with a trailing separator gives an empty last name from
			// Path.GetFileName, so it takes the quarantine path.
			if (sRoleFromPath == sDataRecorderDestination)
			{
				//F3568 copy from sync to sync\Sync2DataRecorder
				string sAllowedName = Change2AllowedName(partItem.GetFileName());
				// Staging folder under the machine path; CreateDirectory does nothing if the
				// folder already exists.
				string sSync2DataRecorder = Path.Combine(m_sMachinePath, "Sync2DataRecorder");
				Directory.CreateDirectory(sSync2DataRecorder);
				m_ftp.CopyFromFtpServer(partItem.GetFileName(), sSync2DataRecorder);
				string sSyncFileForDataRecorder = Path.Combine(sSync2DataRecorder, partItem.GetFileName());
				string sRenamedFilePath4DataRecorder = Path.Combine(sSync2DataRecorder, sAllowedName);
				//2nd step: rename
				if (sSyncFileForDataRecorder.ToUpper().CompareTo(sRenamedFilePath4DataRecorder.ToUpper()) != 0)
				{
					// File.Move fails when the target exists, so an older file with the allowed
					// name is removed first. The rename is skipped when the two paths differ only
					// in letter case.
					if (File.Exists(sRenamedFilePath4DataRecorder) == true)
					{
						File.Delete(sRenamedFilePath4DataRecorder);
					}
					File.Move(sSyncFileForDataRecorder, sRenamedFilePath4DataRecorder);
				}
                //3rd step: remove from sync
				try
				{
					// Runs after the local copy and rename so the part cannot be lost. If it
					// fails, the exception propagates and the renamed file stays in
					// Sync2DataRecorder.
					m_ftp.DeletePartItem(partItem.GetFileName());
				}
				catch (Exception e)
				{
                    WriteServiceLogStartup(ESeverity.eError, "deletePartItem failed: " + e.Message);
					throw;
				}
				//4th step: move to destination
				string sFinalDestPath = Path.Combine(destinationFolder, sAllowedName);
				try
				{
					// An existing file is replaced only if its path contains the machine path as a
					// substring; otherwise the method logs and returns, and the file stays in
					// staging.
					if (File.Exists(sFinalDestPath) == true)
					{
						if (sFinalDestPath.Contains(m_sMachinePath) == true)
						{
							File.Delete(sFinalDestPath);
						}
						else
						{
                            WriteServiceLogStartup(ESeverity.eError, "Illegal delete path in Directory.Delete(sFinalDest) detected: " + sFinalDestPath);
							return;
						}
					}
				}
				catch (Exception e)
				{
                    WriteServiceLogStartup(ESeverity.eError, "Directory.Delete(sFinalDest) failed: " + sFinalDestPath + " " + e.Message);
					throw;
				}
				File.Move(sRenamedFilePath4DataRecorder, sFinalDestPath);
				//5th step: csv to zip
				if (Path.GetExtension(sFinalDestPath) == ".csv")
				{
					string sCsvFile = sFinalDestPath;
					string sZipFile = sFinalDestPath + ".zip";
					using (FileStream z = new FileStream(sZipFile, FileMode.Create))
					{
						using (ZipArchive zipArchive = new ZipArchive(z, ZipArchiveMode.Create))
						{
							zipArchive.CreateEntryFromFile(sCsvFile, Path.GetFileName(sCsvFile));
						}
					}
					File.Delete(sCsvFile);
				}
				#region delete old entries if fifo exceeded
				if (m_bDataRecorderFiFoEnabled == true)
				{
                    // The pre-increment counts this move before the comparison; the first-time
                    // flag bypasses the interval once.
                    if (++m_iDataRecorderFiFoCurrentMoves >= m_iDataRecorderFiFoCheckIntervalInMoves || m_bDataRecorderFiFoCheckFirstTime == true)
					{
                        if (m_bDataRecorderFiFoCheckFirstTime == true)
                        {
                            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.eDebug, "F3588.m_bDataRecorderFiFoCheckFirstTime is: " + m_bDataRecorderFiFoCheckFirstTime.ToString());
                        }
                        else
                        {
                            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.eDebug, "F3588.m_iDataRecorderFiFoCurrentMoves >= m_iDataRecorderFiFoCheckIntervalInMoves: " + m_iDataRecorderFiFoCurrentMoves.ToString() + " >= " + m_iDataRecorderFiFoCheckIntervalInMoves.ToString());
                        }
                        #region bugfix case moves from extern
                        m_iDataRecorderFiFoCurrentMoves = 0;
                        m_bDataRecorderFiFoCheckFirstTime = false;
                        #endregion
						// Only top-level zip files are counted, and they are sorted by name, so
						// the files deleted are the first ones in name order.
						string[] sFileEntries = Directory.GetFiles(destinationFolder, "*.zip", SearchOption.TopDirectoryOnly);
						Array.Sort(sFileEntries);
						if (sFileEntries.Length >= m_iDataRecorderFiFoLength)
						{
						    if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.eDebug, "F3588.sFileEntries.Length >= m_iDataRecorderFiFoLength: " + sFileEntries.Length.ToString() + " >= " + m_iDataRecorderFiFoLength.ToString());
						    // With a FIFO length of 10 and 13 zips, the first 3 are deleted; with
						    // exactly 10, none are. A failed delete is rethrown, and the files
						    // already deleted stay deleted.
						    int iNumberOfFilesToDelete = sFileEntries.Length - m_iDataRecorderFiFoLength;
							if (iNumberOfFilesToDelete > 0)
							{
							    if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.eDebug, "F3588.iNumberOfFilesToDelete > 0: " + iNumberOfFilesToDelete.ToString() + " > 0");
							    for (int i = 0; i < iNumberOfFilesToDelete; i++)
								{
									try
									{
										File.Delete(sFileEntries[i]);
                                        if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.eDebug, "F3588.File.Delete(sFileEntries[i]) successfully: " + sFileEntries[i]);
                                    }
									catch (Exception e)
									{
                                        WriteServiceLogStartup(ESeverity.eError, "F3588.File.Delete(sFileEntries[i]) failed: " + e.Message);
										throw;
									}
								}
							}
						}
					}
				}
				#endregion
			}
			#endregion
			else
			{
				// In this path the allowed name, without extension, names a per-part folder inside
				// quarantine, and the remote file is copied into that folder.
				string sAllowedName = Change2AllowedName(partItem.GetFileNameWithoutExtension());
				string sQuarantine = Path.Combine(m_sMachinePath, CfgDefines.SYNC2_QUARANTINE);
				string sRenamedSourceFile = Path.Combine(sQuarantine, sAllowedName);
				Directory.CreateDirectory(sQuarantine);
				Directory.CreateDirectory(sRenamedSourceFile);
				m_ftp.CopyFromFtpServer(partItem.GetFileName(), sRenamedSourceFile);
				string sRenamedSourceFilePath = Path.Combine(sRenamedSourceFile, partItem.GetFileName());
				// Target name after the rename: the allowed name plus the original extension.
				string sRenamedFilePath = Path.Combine(sRenamedSourceFile, sAllowedName + "." + partItem.GetExtension());

				#region Off/On Clone detection handling
				// Compares the fresh copy byte by byte with the copy in the visible role folder,
				// stored under the original name and again under the allowed name. A match deletes
				// the staged files and the server copy and ends the move. A compare that throws
				// counts as no match, so the move goes on.
				if (ConfigurationApi.GetSingleton().GetMachineConfiguration(m_sMachineId).General.CloneOffOnStopperActive == true)
				{
					string sVisiblePath = Path.Combine(m_sMachinePath, ConfigurationApi.GetSingleton().GetMachineConfiguration(m_sMachineId).DirectoryRolesMapping.Visible);
					string sVisibleFile1 = Path.Combine(sVisiblePath, partItem.GetFileNameWithoutExtension());
                    sVisibleFile1 = Path.Combine(sVisibleFile1, partItem.GetFileName());
					string sVisibleFile2 = Path.Combine(sVisiblePath, sAllowedName);
					sVisibleFile2 = Path.Combine(sVisibleFile2, sAllowedName + "." + partItem.GetExtension());
					if (File.Exists(sVisibleFile1) == true && File.Exists(sRenamedSourceFilePath) == true)
					{
						bool bBinaryCompareFailed;
						if (BinaryCompare(sVisibleFile1, sRenamedSourceFilePath, out bBinaryCompareFailed) == true)
						{
							WriteServiceLogStartup(ESeverity.eError, "Off/On Clone detected. Stop moving to quarantine: visible: " + sVisibleFile1 + " sync2Quarantine: " + sRenamedSourceFilePath);
							File.Delete(sRenamedSourceFilePath);
							File.Delete(sRenamedFilePath);
							try
							{
								WriteServiceLogStartup(ESeverity.eWarning, "Off/On Clone detected. Delete part item from SYNC!");
								m_ftp.DeletePartItem(partItem.GetFileName());
							}
							catch (Exception e)
							{
                                WriteServiceLogStartup(ESeverity.eError, "Off/On Clone detected. DeletePartItem failed: " + e.Message);
								throw;
							}
							return;
						}
						else
                        {
                            if (LoggingApi.IsServiceInfoEnabled()) WriteServiceLog(ESeverity.eInfo, "BinaryCompare(sVisibleFile1, sSourceFile) failed: " + sVisibleFile1 + ", " + sRenamedSourceFilePath);
						}
					}
					if (File.Exists(sVisibleFile2) == true && File.Exists(sRenamedSourceFilePath) == true)
					{
						bool bBinaryCompareFailed;
						if (BinaryCompare(sVisibleFile2, sRenamedSourceFilePath, out bBinaryCompareFailed) == true)
						{
							WriteServiceLogStartup(ESeverity.eError, "Off/On Clone detected. Stop moving to quarantine: visible: " + sVisibleFile2 + " sync2Quarantine: " + sRenamedSourceFilePath);
							File.Delete(sRenamedSourceFilePath);
							File.Delete(sRenamedFilePath);
							try
							{
								WriteServiceLogStartup(ESeverity.eWarning, "Off/On Clone detected. Delete part item from SYNC!");
								m_ftp.DeletePartItem(partItem.GetFileName());
							}
							catch (Exception e)
							{
                                WriteServiceLogStartup(ESeverity.eError, "Off/On Clone detected. DeletePartItem failed: " + e.Message);
								throw;
							}
							return;
						}
						else
                        {
                            if (LoggingApi.IsServiceInfoEnabled()) WriteServiceLog(ESeverity.eInfo, "BinaryCompare(sVisibleFile2, sSourceFile) failed: " + sVisibleFile2 + ", " + sRenamedSourceFilePath);
						}
					}
				}
				#endregion
				#region Clone detection handling
				// The clone stopper folder keeps the last moved copy of each part, stored under
				// its allowed name. Step 3 refreshes it, and the check here compares the new copy
				// against it.
				string sCloneStopper = Path.Combine(m_sMachinePath, CfgDefines.SYNC2_CLONE_STOPPER);
				string sCloneStopperDest = Path.Combine(sCloneStopper, sAllowedName);
				if (ConfigurationApi.GetSingleton().GetMachineConfiguration(m_sMachineId).General.CloneStopperActive == true)
				{
					Directory.CreateDirectory(sCloneStopper);
					Directory.CreateDirectory(sCloneStopperDest);
					// The fresh copy still has its FTP name here; the rename follows in step 1.
					string sNewFile = sRenamedSourceFilePath;
					string sLastFile = Path.Combine(sCloneStopperDest, sAllowedName + "." + partItem.GetExtension());
					if (File.Exists(sLastFile) == true)
					{
						bool bBinaryCompareFailed;
						// An identical copy is dropped: deleting its only file leaves the part
						// folder empty, so the non-recursive Directory.Delete succeeds. The server
						// copy is then deleted.
						if (BinaryCompare(sNewFile, sLastFile, out bBinaryCompareFailed) == true)
						{
							WriteServiceLogStartup(ESeverity.eError, "Clone detected. Stop moving to quarantine: " + CfgDefines.SYNC2_CLONE_STOPPER + ": " + sLastFile + " " + CfgDefines.SYNC2_QUARANTINE + ": " + sNewFile);
							File.Delete(sNewFile);
							Directory.Delete(sRenamedSourceFile);
							try
							{
								WriteServiceLogStartup(ESeverity.eWarning, "Clone detected. Delete part item from SYNC!");
								m_ftp.DeletePartItem(partItem.GetFileName());
							}
							catch (Exception e)
							{
                                WriteServiceLogStartup(ESeverity.eError, "Clone detected. DeletePartItem failed: " + e.Message);
								throw;
							}
							return;
						}
						else
						{
                            if (LoggingApi.IsServiceInfoEnabled()) WriteServiceLog(ESeverity.eInfo, "BinaryCompare(sNewFile, sLastFile) failed: " + sNewFile + ", " + sLastFile);
							{
								// Only an I/O failure during the compare, not a real difference,
								// removes the stored copy and its folder, so the next move is not
								// compared against a file that could not be read.
								if (bBinaryCompareFailed == true)
								{
									try
									{
										File.Delete(sLastFile);
										Directory.Delete(Path.GetDirectoryName(sLastFile));
									}
									catch (Exception e)
									{
										WriteServiceLogStartup(ESeverity.eError, "F3568:File.Delete failed after bBinaryCompareFailed: " + sLastFile + "\n" + e.Message);
									}
								}
							}
						}
					}
				}
				#endregion
				#region 1st step: rename
				// Same case-insensitive skip and replace-before-move rule as the recorder rename.
				if (sRenamedSourceFilePath.ToUpper().CompareTo(sRenamedFilePath.ToUpper()) != 0)
				{
					if (File.Exists(sRenamedFilePath) == true)
					{
						File.Delete(sRenamedFilePath);
					}
					File.Move(sRenamedSourceFilePath, sRenamedFilePath);
				}
				#endregion
				#region 2nd step: delete
				try
				{
					// Deletes the server copy only after the local rename; a failure is rethrown
					// and the renamed file stays in quarantine.
					m_ftp.DeletePartItem(partItem.GetFileName());
				}
				catch (Exception e)
				{
                    WriteServiceLogStartup(ESeverity.eError, "deletePartItem failed: " + e.Message);
					throw;
				}
				#endregion
				#region 3rd step: special processing if defined
				// Refreshes the clone stopper copy from the renamed quarantine folder. The old
				// folder is deleted recursively first because DirectoryCopy does not overwrite
				// files. If the path guard fails or the delete throws, the method returns and the
				// part stays in quarantine.
				if (ConfigurationApi.GetSingleton().GetMachineConfiguration(m_sMachineId).General.CloneStopperActive == true)
				{
					Directory.CreateDirectory(sCloneStopper);
					Directory.CreateDirectory(sCloneStopperDest);
					try
					{
						if (Directory.Exists(sCloneStopperDest) == true)
						{
							if (sCloneStopperDest.Contains(m_sMachinePath) == true)
							{
								Directory.Delete(sCloneStopperDest, true);
							}
							else
							{
                                WriteServiceLogStartup(ESeverity.eError, "Illegal delete path in Directory.Delete(sCloneStopperDest) detected: " + sCloneStopperDest);
								return;
							}
						}
					}
					catch (Exception e)
					{
                        WriteServiceLogStartup(ESeverity.eError, "Directory.Delete(sCloneStopperDest) failed: " + e.Message);
						return;
					}
					DirectoryCopy(sRenamedSourceFile, sCloneStopperDest, true);
				}
				#endregion
				#region 4th step: move to destination
				string sDestFolder = sAllowedName;
				// When the item reports a changed hash tag, "%23" is turned back into "#" in the
				// folder name, so "A%23B" becomes "A#B".
				if (partItem.IsHashTagChanged() == true)
				{
					sDestFolder = sDestFolder.Replace("%23", "#");
				}
				string sFinalDestPath = Path.Combine(destinationFolder, sDestFolder);
				try
				{
					// An existing destination folder is replaced recursively, but only inside the
					// machine path; otherwise the method returns and the part stays in quarantine.
					if (Directory.Exists(sFinalDestPath) == true)
					{
						if (sFinalDestPath.Contains(m_sMachinePath) == true)
						{
							Directory.Delete(sFinalDestPath, true);
						}
						else
						{
                            WriteServiceLogStartup(ESeverity.eError, "Illegal delete path in Directory.Delete(sFinalDest) detected: " + sFinalDestPath);
							return;
						}
					}
				}
				catch (Exception e)
				{
                    WriteServiceLogStartup(ESeverity.eError, "Directory.Delete(sFinalDest) failed: " + sFinalDestPath + " " + e.Message);
					return;
				}
				// Moves the whole quarantine part folder, not single files, so the folder name in
				// quarantine must be free when the next part with that name arrives.
				Directory.Move(sRenamedSourceFile, sFinalDestPath);
				#region F3177
				if (partItem.IsHashTagChanged() == true)
				{
					// Each moved file is renamed in place, so "A%23B.nc" becomes "A#B.nc".
					string[] files = Directory.EnumerateFiles(sFinalDestPath).ToArray();
					foreach (string file in files)
					{
						string fileName = Path.GetFileName(file);
						string changedFileName = fileName.Replace("%23", "#");
						string directoryName = Path.GetDirectoryName(file);
						string newFile = Path.Combine(directoryName, changedFileName);
						File.Move(file, newFile);
						if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.eDebug, "F3681.HashTagChanged rename to : " + newFile);
					}
				}
				#endregion
				#endregion
			}
		}
		/// <summary>
		/// Copies a folder's files into the target folder, creating it if needed, and recurses into
		/// subfolders when copySubDirs is set. Throws DirectoryNotFoundException for a missing
		/// source. Copies use no overwrite, so an existing target file raises an exception.
		/// </summary>
		static private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
		{
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);

			if (!dir.Exists)
			{
				throw new DirectoryNotFoundException(
					"Source directory does not exist or could not be found: "
					+ sourceDirName);
			}

			DirectoryInfo[] dirs = dir.GetDirectories();
			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}
			FileInfo[] files = dir.GetFiles();
			foreach (FileInfo file in files)
			{
				string tempPath = Path.Combine(destDirName, file.Name);
				file.CopyTo(tempPath, false);
			}
			if (copySubDirs)
			{
				foreach (DirectoryInfo subdir in dirs)
				{
					string tempPath = Path.Combine(destDirName, subdir.Name);
					DirectoryCopy(subdir.FullName, tempPath, copySubDirs);
				}
			}
		}
		/// <summary>
		/// Returns true only for files of equal length whose bytes all match; a length mismatch,
		/// such as 1000 against 1001 bytes, returns false before any reading. bFailed is true only
		/// when an exception occurred, so callers can tell an unreadable file from a real
		/// difference.
		/// </summary>
		private bool BinaryCompare(string sFile1, string sFile2, out bool bFailed)
		{
			try
			{
				FileInfo f1 = new FileInfo(sFile1);
				FileInfo f2 = new FileInfo(sFile2);
				bool bResult = f1.Length == f2.Length;
				if (bResult == true)
				{
					using (FileStream fs1 = f1.OpenRead())
					{
						using (FileStream fs2 = f2.OpenRead())
						{
							using (BufferedStream bs1 = new BufferedStream(fs1))
							{
								using (BufferedStream bs2 = new BufferedStream(fs2))
								{
									for (long i = 0; i < f1.Length; i++)
									{
										if (bs1.ReadByte() != bs2.ReadByte())
										{
											bResult = false;
											break;
										}
									}
								}
							}
						}
					}
				}
				bFailed = false;
				return bResult;
			}
			catch (Exception e)
			{
				bFailed = true;
                if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.eError, "F3568:BinaryCompare failed: sFile1, sFile2: " + sFile1 + ", " + sFile2);
                if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.eError, "F3568:BinaryCompare failed with exception: " + Basis.getExceptionDetails(e));
				return false;
			}
		}
		#endregion
		public override bool CopyPartItem(PartItem partItem, string destinationFolder)
		{
			// Uploads the folder returned by the item's GetFolder and returns the backend's
			// success flag.
			return m_ftp.Copy2FtpServer(partItem.GetFolder());
		}
		/// <summary>
		/// Returns false only when a cached item exists and its change time without the year
		/// differs. With no cache, or with times that differ only in the year, the parts count as
		/// equal.
		/// </summary>
		public override bool ComparePartItem(PartItem partItem, PartItem cachedPartItem, PartsRoleDirectoryBase otherRole)
		{
			if (cachedPartItem != null)
			{
                if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.eDebug, "ftp.ComparePartItem: " + partItem.GetChangeTimeAsStringWithoutYear() + " - " + cachedPartItem.GetChangeTimeAsStringWithoutYear());
				if (partItem.GetChangeTimeAsStringWithoutYear() != cachedPartItem.GetChangeTimeAsStringWithoutYear())
				{
                    if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.eDebug, "F2685 ftp.ComparePartItem: " + partItem.GetChangeTimeAsStringWithoutYear() + " - " + cachedPartItem.GetChangeTimeAsStringWithoutYear());
					return false;
				}
			}
			return true;
		}
		public override void GetFolderChangeTime(string sFolder, ref DateTime dtFolderChangeTime)
		{
			// Overwrites the caller's value with the backend's change time; the value passed in is
			// not read.
			dtFolderChangeTime = m_ftp.GetChangeTime(sFolder);
		}
		#endregion
	}
}
