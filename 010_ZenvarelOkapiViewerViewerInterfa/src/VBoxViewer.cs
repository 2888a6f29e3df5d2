/*
 * Runs a viewer that lives in a virtual machine, started either directly or through a launcher, as
 * a local setting chooses. Offline, Prepare copies the model's .deb files into an autoload folder
 * and the .partdata files into a netdrive temp folder. After the viewer ends, PostProcessing moves
 * the dataset back if its write time changed. A background thread decides when the viewer has
 * ended, because the started process is not watched through Exited. A 500 ms UI timer turns the
 * flag that thread sets into the finished notification. WatchForDatasetChange polls an SFTP copy
 * of the dataset and downloads it into the temp file whenever its write time changes.
 */
using Zenvarel.General.Util;
using Zenvarel.Okapi.Logger.Viewer;
using Zenvarel.Okapi.Viewer.Settings;
using Microsoft.Win32;
using Renci.SshNet;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    /// <summary>
    /// Represents a viewer, that handles external viewerapplications.
    /// Normally that is the case if CC300 VM is used for viewing. 
    /// The signals and alarms of the machine will be casted over a network
    /// between Client and the virtual machine.
    /// </summary>
    public class VBoxViewer : BaseViewer
    {
        /// <summary>
        /// Prepare appends DatasetName + ".partdata" to this root to form sFTPFullPartDataFilePath.
        /// </summary>
        private const string sFTPPartDataRootDir = "/var/lib/zenvarel/machinery/data/" ;
        private const string sFTPServerIP = "192.168.110.1" ;
        private const string sFTPUser = "zenvarel" ;
        private const string sFTPPassword = "<SFTP_PASSWORD>" ;
        /// <summary>
        /// Set in Prepare and read by WatchForDatasetChange.
        /// </summary>
        private string sFTPFullPartDataFilePath = null;
        /// <summary>
        /// The local dataset file. SFTP downloads overwrite it, and PostProcessing moves it back to
        /// PathToPartData.
        /// </summary>
        private string partdataFullPath_Temp = null;

        // port Config
        private const string sEMIServerIP = "192.168.110.1" ;
        private const int sEMIServerPort = 10050;

        /// <summary>
        /// Written by checkFinishedThread and read by the inner timer's Tick on the UI thread.
        /// </summary>
        private bool bProcessFinished;
        private EventHandler VBoxViewerFinishedHandler;

        /// <summary>
        /// Runs LoadPartdata.
        /// </summary>
        private Thread tLoadPartdata;         // connects ftp partdata and loads it
        private Thread tStartKebian;         // start vm check process
        /// <summary>
        /// Runs checkViewerFinished.
        /// </summary>
        private Thread checkFinishedThread;   // ok
        private Thread checkForPartdataChange; // watch for changes in partdata (machine asks for parameters)

        public VBoxViewer(ViewerModelInformation model)
            : base(model)
        {
        }

        #region BaseViewer Members

        /// <summary>
        /// Order: part-data thread, UI timer, process launch, then the thread that polls for the
        /// end.
        /// </summary>
        protected override bool StartViewer()
        {
            // preparations
            try
            {
                tLoadPartdata = new Thread(LoadPartdata);
                tLoadPartdata.Start();

                // Fully qualified because System.Threading, also imported here, has its own Timer.
                m_innerFinishedTimer = new System.Windows.Forms.Timer();
                m_innerFinishedTimer.Interval = (500); // 500 Millisec
                m_innerFinishedTimer.Tick += new EventHandler(m_innerFinishedTimer_Tick);
                m_innerFinishedTimer.Start();

                ProcessStartInfo si;
                // A VirtMouldVersion of "0" starts the configured application directly with
                // substituted arguments. Any other value starts the launcher executable without
                // arguments.
                if (ApplicationData.Instance.LocalSetting.VirtMouldVersion == "0")
                {
                    // start master image
                    si = new ProcessStartInfo(ApplicationData.Instance.LocalSetting.VirtualBoxApplicationPath);
                    // Falls back to a fixed version string when the registry lookup finds nothing
                    // or fails.
                    string installedVers = GetInstalledVersionNumber();
                    // Keeps the text before the last dot, so "4.10.16" becomes "4.10". A version
                    // without a dot makes LastIndexOf return -1, Substring throws, and the catch
                    // below turns that into START_FAILED.
                    string dirVers = installedVers.Substring(0, installedVers.LastIndexOf('.'));

                    // Each <CC300VMSetupVersNo> in the configured arguments becomes the shortened
                    // version.
                    si.Arguments = ApplicationData.Instance.LocalSetting.VirtualBoxApplicationArgs.Replace("<CC300VMSetupVersNo>", dirVers);
                }
                else
                {
                    // start virtmould application (responsible for starting VM and GUI)
                    si = new ProcessStartInfo(ApplicationData.Instance.LocalSetting.VirtMouldFullFilename);
                }

                // Created and wired before Start so Exited is raised. Its handler does nothing,
                // and the end is found by polling instead.
                m_viewerProcess = new System.Diagnostics.Process();
                m_viewerProcess.EnableRaisingEvents = true;
                m_viewerProcess.Exited += new EventHandler(m_viewerProcess_Exited);
                m_viewerProcess.StartInfo = si;

                ViewerLogger.Instance.LogInfo(LogFormat.Message("Start VBoxViewer with following arguments: ",
                    "StartViewer", new[] { si.FileName, si.Arguments}));
                m_viewerProcess.Start();

                // vm viewer process references VboxHeadless, so viewer finish is watched in another thread
                checkFinishedThread = new Thread(checkViewerFinished);
                // A new Thread is a foreground thread by default, so this loop keeps the process
                // alive until it ends.
                checkFinishedThread.Start();
                
            }
            catch (Exception e)
            {
                // Any failure, including version parsing or process start, becomes START_FAILED.
                throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_START_FAILED }, e);
            }

            return true;
        }

        /// <summary>
        /// Returns the DisplayVersion of the first uninstall entry whose key name starts with
        /// ZenvarelCC300VirtMouldSetup. The native hive is searched first, then Wow6432Node.
        /// </summary>
        protected string GetInstalledVersionNumber()
        {
            // generate virtual directory from cc300 virtmould setup version number 
            string regPathInstalledVersionsx64 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            string regPathInstalledVersionsx86 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            string setupVersNumber = null;
            try
            {
                // OpenSubKey returns null for a missing key. The GetSubKeyNames call then throws,
                // the empty catch swallows it, and the search moves to the Wow6432Node hive.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPathInstalledVersionsx64))
                {
                    string[] setupNames = key.GetSubKeyNames();
                    foreach (string setupName in setupNames)
                    {
                        if (setupName.ToString().StartsWith("ZenvarelCC300VirtMouldSetup"))
                        {

                            using (RegistryKey instSetup = key.OpenSubKey(setupName))
                            {
                                // GetValue returns null when DisplayVersion is missing. ToString
                                // then throws, which abandons this whole hive, not just this
                                // entry.
                                setupVersNumber = instSetup.GetValue("DisplayVersion").ToString();
                                ViewerLogger.Instance.LogInfo(LogFormat.Message(
                                    "Found CC300 VM Version number", 
                                    "StartViewer", new[] { setupVersNumber, setupName }));
                                // Returns the first match in the order the subkeys are enumerated.
                                return setupVersNumber;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }

            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regPathInstalledVersionsx86))
                {
                    string[] setupNames = key.GetSubKeyNames();
                    foreach (string setupName in setupNames)
                    {
                        if (setupName.ToString().StartsWith("ZenvarelCC300VirtMouldSetup"))
                        {
                            using (RegistryKey instSetup = key.OpenSubKey(setupName))
                            {
                                setupVersNumber = instSetup.GetValue("DisplayVersion").ToString();
                                ViewerLogger.Instance.LogInfo(LogFormat.Message(
                                    "Found CC300 VM Version number",
                                    "StartViewer", new[] { setupVersNumber, setupName }));
                                return setupVersNumber;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }

            // return latest virtual directory root on error
            return "4.10.16";
        }

        /// <summary>
        /// Offline only. It builds the VM's view of the files: the model's .deb packages go into
        /// the autoload folder, and the dataset's .partdata files go into a per-machine temp data
        /// folder. BaseViewer.Start reads the dataset's write time right after this method returns.
        /// </summary>
        protected override void Prepare()
        {
            // preparations needed when a partdata will be changed
            if (!modelToView.OnlineViewer)
            {
                try
                {
                    // 1) Copy deb files of the model to the autoload folder
                    String sPathToNetDriveModel  = Path.Combine(ApplicationData.Instance.LocalSetting.CC300VMModelFolder, modelToView.MachineId);
                    // Both paths come from local settings. The model source is
                    // CC300VMModelFolder\MachineId.
                    String sPathToVMOrigin = ApplicationData.Instance.LocalSetting.CC300AutoloadFolder;
                    {
                        // preconditions
                        DirectoryInfo diAutoInstallFolder = new DirectoryInfo(sPathToVMOrigin);
                        // A fresh folder is created. An existing one loses its old .deb files, so
                        // only this model's packages remain after the copy.
                        if (! diAutoInstallFolder.Exists)
                        {
                            diAutoInstallFolder.Create();
                        }
                        else
                        {
                            FileSystem.RemoveDirectoryFiles(sPathToVMOrigin, "*.deb");
                        }

                        // Copies only files ending in .deb, compared case-insensitively by
                        // CC300VMModelFileFilter.
                        FileSystem.CopyFromToTransaction(sPathToNetDriveModel, sPathToVMOrigin, new FileFilterDelegate(CC300VMModelFileFilter), FileSystem.FilterType.EXTENSION );
                    }

                    // 2) Empty temp dir
                    modelToView.PathToPartData_Temp = Path.Combine(new string[] {ApplicationData.Instance.LocalSetting.CC300VMModelFolder, "netdrive",
                                                       modelToView.MachineId, "1", "data"});
                    // For MachineId M7 and dataset D, this is
                    // CC300VMModelFolder\netdrive\M7\1\data\D.partdata.
                    this.partdataFullPath_Temp      = Path.Combine(modelToView.PathToPartData_Temp, modelToView.DatasetName + ".partdata");
                    
                    // original
                    this.sFTPFullPartDataFilePath   = VBoxViewer.sFTPPartDataRootDir + modelToView.DatasetName + ".partdata";

                    // Clears leftover datasets before the copy. PathToPartData_Temp is already set
                    // even if the checks below fail.
                    FileSystem.RemoveDirectoryFiles(modelToView.PathToPartData_Temp, "*.partdata");

                    // 3) copy CC300 Partdata to temp dir
                    DirectoryInfo dir = new DirectoryInfo(modelToView.PathToPartData);
                    // Needs at least one .partdata directly in PathToPartData. Subfolders are not
                    // searched.
                    if (dir.Exists
                            && dir.GetFiles("*.partdata", SearchOption.TopDirectoryOnly)!= null
                            && dir.GetFiles("*.partdata", SearchOption.TopDirectoryOnly).Length > 0)
                    {
                        // Copies every .partdata file, not only the one named after DatasetName.
                        FileSystem.CopyFromToTransaction(modelToView.PathToPartData, modelToView.PathToPartData_Temp, new FileFilterDelegate(CC300DatasetFileFilter), FileSystem.FilterType.EXTENSION);
                    }
                    else
                    {
                        throw new ViewerException( new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_NO_PARTDATA} );
                    }
                }
                catch (IOException ioe)
                {
                    // Only IOException is rewrapped, so the NO_PARTDATA exception above passes
                    // through unchanged.
                    throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_FILE_ACCESS_FAILED }, ioe);
                }
            }
            base.Prepare();
        }

        /// <summary>
        /// Updates the partdata in the device if changed
        /// </summary>
        protected override void PostProcessing()
        {
            // handle only if partdata of the machine will be changed
            if (!modelToView.OnlineViewer && HasChanged())
            {
                // Update changed dataset
                try
                {
                    // HasChanged compares the write times of the temp file taken at start and at
                    // finish. The move keeps the file's on-disk name and removes the temp file.
                    FileSystem.MoveFileOverwrite(this.partdataFullPath_Temp, Path.Combine(modelToView.PathToPartData, GetFileNameOfCC300Dataset()));
                    
                }
                catch (IOException ioe)
                {
                    throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_FILE_ACCESS_FAILED }, ioe);
                }
            }
            
            // The base implementation is empty. It is called after the offline move-back.
            base.PostProcessing();
        }

        /// <summary>
        /// Return LastWriteTime of file
        /// </summary>
        /// <returns>Return the date and time that the specified file or directory was last written to.</returns>
        protected override DateTime GetLastPartdataTempWriteTime()
        {
            try
            {
                // Overrides the base's folder-wide time with the time of the single dataset file.
                // A missing file raises IndexOutOfRangeException, which is not an IOException and
                // so escapes unwrapped.
                return Zenvarel.General.Util.FileSystem.GetLastWriteTimeOfFile(Path.Combine(modelToView.PathToPartData_Temp, GetFileNameOfCC300Dataset()));
            }
            catch (IOException ioe)
            {
                throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_FILE_ACCESS_FAILED }, ioe);
            }
        }

        private void LoadPartdata()
        {
        }

        /// <summary>
        /// Reloads changed datasets from machine ftp server until viewer has finished
        /// </summary>
        private void WatchForDatasetChange()
        {
            // Connects on port 22, and the using block disposes the client on every exit path.
            using (var sftp = new SftpClient(sFTPServerIP, 22, sFTPUser, sFTPPassword))
            {
                try
                {
                    ViewerLogger.Instance.LogInfo(LogFormat.Message("Try to connect to ftp server: ",
            "WatchForDatasetChange", new[] { sFTPServerIP, sFTPUser}));

                    // Error code 10060 is retried. Counting down 3→2 and 2→1 retries, 1→0
                    // rethrows, so there are three connect attempts in all. Any other
                    // SocketException leaves the loop.
                    int retry = 3;
                    while (true)
                    {
                        try
                        {
                            sftp.Connect();
                            break;
                        }
                        catch (SocketException se)
                        {
                            if (se.ErrorCode == 10060)
                            {
                                retry--;
                                if (retry > 0)
                                    continue;
                                throw se;
                            }
                            else
                                break;
                        }
                    }

                    ViewerLogger.Instance.LogInfo(LogFormat.Message("Connected: ",
            "WatchForDatasetChange"));

                    var attributes = sftp.GetAttributes(this.sFTPFullPartDataFilePath);
                    // Baseline write time. Only later differences trigger a download.
                    DateTime lastWriteTime = sftp.GetLastWriteTime(this.sFTPFullPartDataFilePath);

                    try
                    {
                        while (sftp.IsConnected)
                        {
                            // Polls once per second while the client reports a connection.
                            Thread.Sleep(1000);
                            DateTime dtLastWriteTime = sftp.GetLastWriteTime(this.sFTPFullPartDataFilePath);
                            if (lastWriteTime != dtLastWriteTime)
                            {
                                ViewerLogger.Instance.LogInfo(LogFormat.Message("Change detected: ",
                                    "WatchForDatasetChange", new[] { "Download changed dataset to: " + partdataFullPath_Temp }));
                                // FileMode.Create truncates the temp file. Its new local write
                                // time is what HasChanged later detects.
                                using (var fileStream = new FileStream(this.partdataFullPath_Temp, FileMode.Create))
                                {
                                    sftp.DownloadFile(this.sFTPFullPartDataFilePath, fileStream);
                                }

                                // only watch change between dataset changes
                                lastWriteTime = dtLastWriteTime;
                            }
                        }
                    }
                    catch (SocketException se)
                    {
                        // A 10060 error ends the watch quietly. Other socket errors reach the
                        // outer catch.
                        if (se.ErrorCode != 10060)
                            // someone closed the connection (already close?)
                            throw se;
                    } 
                    // Returns normally once the connection drops or times out.
                    return;
                }
                catch (Exception e)
                {

                    ViewerLogger.Instance.LogInfo(LogFormat.Message("SFTP Error:",
                        "LoadPartdata", new[] { e.Message, e.StackTrace }));
                    // Every other failure, including a failed attribute read, leaves as
                    // CONNECTION_REFUSED.
                    throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_CONNECTION_REFUSED }, e);
                }
            }
        }

        /// <summary>
        /// Takes the file DatasetName.partdata in the temp folder, with the case of its name. If
        /// there is none, IndexOutOfRangeException is thrown, and it is not wrapped.
        /// </summary>
        private string GetFileNameOfCC300Dataset()
        {
            DirectoryInfo dir = new DirectoryInfo(modelToView.PathToPartData_Temp);
            return dir.GetFiles(modelToView.DatasetName + ".partdata")[0].Name;
        }

        /// <summary>
        /// A case-insensitive suffix test, so "A.PARTDATA" passes and "A.partdata.bak" does not.
        /// </summary>
        private bool CC300DatasetFileFilter(string file)
        {
            if (file.ToLower().EndsWith(".partdata".ToLower()))
                return true;
            return false;
        }

        private bool CC300VMModelFileFilter(string file)
        {
            // A case-insensitive suffix test, so "pkg.DEB" passes.
            if (file.ToLower().EndsWith(".deb".ToLower()))
                return true;
            return false;
        }

        private void KillProcess(string processName) 
        {
            Process processWanted = new Process();
            // One try surrounds the loop, so the first failed Kill silently skips the remaining
            // processes.
            try
            {
                Process[] ps = Process.GetProcessesByName(processName);
                foreach (Process p in ps) {
                    p.Kill();
                }
            }
            catch (Exception) { }
        }

        #region BaseViewer
        protected override void ConnectProcessFinishedEvent(EventHandler toConnect)
        {
            // Adds to a multicast delegate, so a handler added twice is called twice.
            VBoxViewerFinishedHandler += toConnect;
        }

        protected override void RemoveProcessFinishedEvent(EventHandler toRemove)
        {
            VBoxViewerFinishedHandler -= toRemove;
        }



        /// <summary>
        /// Passes through the base check: the model and its Machine are non-null.
        /// </summary>
        protected override bool CheckStartConditions()
        {
            bool bAdditionalChecksDefaultViewerOK = base.CheckStartConditions();
            if (bAdditionalChecksDefaultViewerOK)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Notify
        /// <summary>
        /// Called only from the inner timer Tick, with null EventArgs.
        /// </summary>
        private void NotifyProcessFinished()
        {
            // notify all subscribers
            if (VBoxViewerFinishedHandler != null)
                VBoxViewerFinishedHandler(this, null);
        }
        #endregion

        #region System.Diagnostics.Process events
        /// <summary>
        /// Does nothing. checkViewerFinished detects the end.
        /// </summary>
        private void m_viewerProcess_Exited(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Waits 10 s for the VM to start, then checks every 500 ms. The viewer counts as finished
        /// once no process named Virtmould exists and, when VirtualBox was started directly, once
        /// VirtualBox has ended.
        /// </summary>
        private void checkViewerFinished()
        {
            // wait a while for system to start
            Thread.Sleep(10000);

            while (! bProcessFinished)
            {
                // watch count of virtmould instances
                Thread.Sleep(500);
                // With a VirtMouldVersion of "2", the viewer ends as soon as no Virtmould process
                // is left. With "0", the directly started process must also have exited.
                if (Process.GetProcessesByName("Virtmould").Length <= 0 && (ApplicationData.Instance.LocalSetting.VirtMouldVersion != "0" || m_viewerProcess.HasExited))
                    bProcessFinished = true;
            }
        }
        #endregion
        #region Events
        private void m_innerFinishedTimer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first makes the notification fire once. BaseViewer's callback
            // then runs PostProcessing inside this Tick.
            if (bProcessFinished)
            {
                m_innerFinishedTimer.Stop();
                NotifyProcessFinished();
            }
        }
        #endregion

        private string GetIP()
        {
            // Throws NullReferenceException if PortConf is null.
            return modelToView.Machine.PortConf.IpAddress;
        }

        #endregion
    }
}
