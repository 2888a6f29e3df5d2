/*
 * Runs the offline viewer for machines booted as a virtual machine: the loader executable
 * configured in VM_Config is started with the VM machine name that matches the model's MachineId.
 * For offline use, Prepare clears old dataset zips from a DATA folder at the root of the system
 * drive and sets PathToPartData_Temp to that folder. It then copies the *.ol.zip and *.tt.zip
 * files from PathToPartData into it. PostProcessing and GetLastPartdataTempWriteTime read the
 * dataset from that folder, so they depend on Prepare having filled it. CheckStartConditions
 * reloads the loader configuration and turns its error codes into exceptions. The process end is
 * reported through an Exited flag and a 500 ms UI timer.
 */
using Zenvarel.General.Util;
using Zenvarel.Okapi.Logger.Viewer;
using Zenvarel.Okapi.Viewer.Settings;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;


namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    public class VMViewer : BaseViewer
    {
        /// <summary>
        /// Written by the Exited handler and read by each timer tick; never reset.
        /// </summary>
        bool bProcessFinished = false;

        /// <summary>
        /// Handler chain managed through ConnectProcessFinishedEvent and
        /// RemoveProcessFinishedEvent.
        /// </summary>
        EventHandler VMViewerFinishedHandler;

        public VMViewer(ViewerModelInformation model)
            : base(model)
        {
        }

        /// <summary>
        /// Start failures become a ViewerException with FATAL_START_APPLICATION_FAILED. This
        /// includes failures from saving the configuration when no VM name is found.
        /// </summary>
        protected override bool StartViewer()
        {
            try
            {
                m_innerFinishedTimer = new Timer();
                m_innerFinishedTimer.Interval = 500;
                m_innerFinishedTimer.Tick += new EventHandler(m_innerFinishedTimer_Tick);
                m_innerFinishedTimer.Start();

                // CC300 bootet als VM: der VM-Loader wird mit dem Namen der Maschine als Prozess gestartet.

                String machName = VM_Config.GetVMMachineName(modelToView.MachineId);

                // StartDir is "." unless the config file's start_dir element sets it, e.g. "."
                // with vm_loader.exe gives .\vm_loader.exe.
                ProcessStartInfo procStartInfo = new ProcessStartInfo(Path.Combine(VM_Config.StartDir, VM_Config.ExecFileName));

                if (machName != null)
                {
                    // The argument is the matched directory name, which may carry the VM_ prefix,
                    // e.g. " VM_4711".
                    procStartInfo.Arguments = " " + machName;
                }
                // sonst nichts, der vmloader wird dann ein MessageBox mit entsprechendem Hinweis zeigen
                else
                {
                    // With no match, mount_name is cleared and written back to the config file,
                    // and mntcnfg.bat in the config file's directory is deleted. The loader is
                    // still started, without arguments.
                    VM_Config.MntName = string.Empty;
                    VM_Config.SaveConfig();
                    FileInfo finfo = new FileInfo(VM_Config.ConfigFile);
                    string file = Path.Combine(finfo.Directory.FullName, "mntcnfg.bat");
                    try
                    {
                        // Errors while deleting the batch file are ignored.
                        File.Delete(file);
                    }
                    catch (Exception)
                    { }
                }

                m_viewerProcess = new Process();
                // Events are wired before Start, so an early exit still sets the flag.
                m_viewerProcess.EnableRaisingEvents = true;
                m_viewerProcess.Exited += new EventHandler(m_viewerProcess_Exited);
                m_viewerProcess.StartInfo = procStartInfo;

                ViewerLogger.Instance.LogInfo(LogFormat.Message("Start VMViewer with following arguments: ", "StartViewer", procStartInfo.FileName, procStartInfo.Arguments));

                m_viewerProcess.Start();
            }
            catch (Exception ex)
            {
                throw new Zenvarel.Okapi.Viewer.Settings.ViewerException(ViewerResponse.FATAL_START_APPLICATION_FAILED, ex);
            }

            return true;
        }

        /// <summary>
        /// The copy runs only for offline use, i.e. when PathToPartData is set; base.Prepare runs
        /// in both cases.
        /// </summary>
        protected override void Prepare()
        {
            if (modelToView.OnlineViewer == false)
            {
                try
                {
                    // The temp folder is DATA at the root of the system directory's drive, e.g.
                    // C:\Windows\system32 gives C:\DATA.
                    modelToView.PathToPartData_Temp = Path.Combine(Path.GetPathRoot(System.Environment.SystemDirectory), "DATA");
                    //Löschen der alten Datasets:
                    FileSystem.RemoveDirectoryFiles(modelToView.PathToPartData_Temp, "*.tt.zip;*.ol.zip");

                    //Check if the dataset contains TT.ZIP or OL.ZIP
                    DirectoryInfo dirInfo = new DirectoryInfo(modelToView.PathToPartData);
                    // The Length checks decide the outcome. The part data folder must exist and
                    // hold at least one top-level *.OL.ZIP or *.TT.ZIP file; otherwise
                    // FATAL_NO_OFFLINE_DATASET is thrown.
                    if (dirInfo.Exists == true &&
                        ((dirInfo.GetFiles(".OL.ZIP", SearchOption.TopDirectoryOnly) != null && dirInfo.GetFiles("*.OL.ZIP", SearchOption.TopDirectoryOnly).Length > 0) ||
                         (dirInfo.GetFiles(".TT.ZIP", SearchOption.TopDirectoryOnly) != null && dirInfo.GetFiles("*.TT.ZIP", SearchOption.TopDirectoryOnly).Length > 0)))
                    {
                        // Only files accepted by CC200DatasetFileFilter are copied, through the
                        // FileSystem helper's transaction copy.
                        FileSystem.CopyFromToTransaction(modelToView.PathToPartData, modelToView.PathToPartData_Temp, CC200DatasetFileFilter, FileSystem.FilterType.INCLUDE);
                    }
                    //Warnung wenn ohne Offline-Datenset gestartet werden will
                    else
                    {
                        throw new Zenvarel.Okapi.Viewer.Settings.ViewerException(ViewerResponse.FATAL_NO_OFFLINE_DATASET);
                    }
                }
                catch (IOException ex)
                {
                    // Only IOExceptions are wrapped here. The ViewerException thrown above and
                    // other exception types pass through unchanged.
                    throw new Zenvarel.Okapi.Viewer.Settings.ViewerException(ViewerResponse.FATAL_IO_EXEPTION, ex);
                }
            }
            base.Prepare();
        }


        protected override void PostProcessing()
        {
            // Copies back only for offline use and only when the base class's HasChanged reports a
            // change; the file in PathToPartData is overwritten.
            if (modelToView.OnlineViewer == false && HasChanged())
            {
                try
                {
                    FileSystem.MoveFileOverwrite(Path.Combine(modelToView.PathToPartData_Temp, GetFileNameOfCC200Dataset()),
                        Path.Combine(modelToView.PathToPartData, GetFileNameOfCC200Dataset()));
                }
                catch (IOException ex)
                {
                    throw new Zenvarel.Okapi.Viewer.Settings.ViewerException(ViewerResponse.FATAL_IO_EXEPTION, ex);
                }
            }

            base.PostProcessing();
        }

        /// <summary>
        /// file write time of the cc200 dataset (in the offline partdata folder: do not use the parameter pathtopartdata
        /// </summary>
        /// <returns></returns>
        override protected DateTime GetLastPartdataTempWriteTime()
        {
            // The dataset is looked up in PathToPartData_Temp, so Prepare must have filled that
            // folder first.
            try
            {
                return FileSystem.GetLastWriteTimeOfFile(Path.Combine(modelToView.PathToPartData_Temp, GetFileNameOfCC200Dataset()));
            }
            catch (IOException ex)
            {
                throw new Zenvarel.Okapi.Viewer.Settings.ViewerException(ViewerResponse.FATAL_IO_EXEPTION, ex);
            }

        }

        private string GetFileNameOfCC200Dataset()
        {
            // Returns the first file in the temp folder whose name starts with DatasetName, e.g.
            // part data folder ...\PART1 matches PART1.tt.zip. If nothing matches, the [0] index
            // throws IndexOutOfRangeException, which neither caller wraps.
            DirectoryInfo info = new DirectoryInfo(modelToView.PathToPartData_Temp);
            return info.GetFiles(modelToView.DatasetName + "*")[0].Name;
        }

        private bool CC200DatasetFileFilter(string file)
        {
            // Case-insensitive suffix test: Part1.TT.zip and x.ol.zip pass, part1.zip does not.
            if (file.ToLower().EndsWith(".OL.ZIP".ToLower()) ||
                file.ToLower().EndsWith(".TT.ZIP".ToLower()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Kills every process with the given name. Any exception ends the loop and is swallowed,
        /// so later matches keep running.
        /// </summary>
        private void KillProcess(String processName)
        {
            try
            {

                foreach (Process thisproc in Process.GetProcessesByName(processName))
                {
                    thisproc.Kill();
                }
            }
            catch (Exception)
            { }
        }

        protected override void ConnectProcessFinishedEvent(EventHandler toConnect)
        {
            VMViewerFinishedHandler += toConnect;
        }

        protected override void RemoveProcessFinishedEvent(EventHandler toRemove)
        {
            VMViewerFinishedHandler -= toRemove;
        }

        /// <summary>
        /// Does not call the base check. LoadConfig returns 0 on success, 1 when the XML cannot be
        /// read and 2 when the file is missing. Codes 1 and 2 throw the matching ViewerException;
        /// any other code counts as success.
        /// </summary>
        protected override bool CheckStartConditions()
        {
            int retcode = VM_Config.LoadConfig();

            if (retcode == 0)
            {
                return true;
            }
            else if (retcode == 1)
            {
                throw new Zenvarel.Okapi.Viewer.Settings.ViewerException(ViewerResponse.FATAL_VMLOADER_CONFIG_FILE_READ);
            }
            else if (retcode == 2)
            {
                throw new Zenvarel.Okapi.Viewer.Settings.ViewerException(ViewerResponse.FATAL_VMLOADER_CONFIG_FILE_MISSING);
            }

            return true;
        }

        #region private Funktionen

        /// <summary>
        /// Invoked from the timer tick; no-op without subscribers.
        /// </summary>
        private void NotifyProcessFinished()
        {
            if (VMViewerFinishedHandler != null)
            {
                VMViewerFinishedHandler(this, null);
            }
        }

        /// <summary>
        /// Only sets the flag read by the timer.
        /// </summary>
        private void m_viewerProcess_Exited(object sender, EventArgs args)
        {
            bProcessFinished = true;
        }

        /// <summary>
        /// Stops polling before notifying, so subscribers are called once.
        /// </summary>
        private void m_innerFinishedTimer_Tick(object sender, EventArgs e)
        {
            if (bProcessFinished == true)
            {
                m_innerFinishedTimer.Stop();
                NotifyProcessFinished();
            }
        }

        private string GetIP()
        {
            return modelToView.Machine.PortConf.IpAddress;
        }
        #endregion
    }
}
