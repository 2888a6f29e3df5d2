/*
 * Runs an external viewer program whose path, command line and ping address come from subclasses.
 * For offline viewers, it moves the part data into a temp folder before the launch and copies it
 * back afterwards. BaseViewer.Start calls CheckStartConditions and Prepare, subscribes its
 * consumer callback through ConnectProcessFinishedEvent, then calls StartViewer. When the process
 * exits, the Exited handler only sets a flag. A 500 ms Windows Forms timer polls that flag and
 * invokes the finished handler from its Tick, which leads BaseViewer on to PostProcessing.
 */
using Zenvarel.General.Util;
using Zenvarel.Okapi.Logger.Viewer;
using Zenvarel.Okapi.Viewer.Settings;
using System;
using System.IO;
using System.Windows.Forms;

namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    public abstract class BaseEbiasViewer : BaseViewer
    {
        /// <summary>
        /// Only ever set to true: by the Exited handler, or right after launch if the process has
        /// already ended. The inner timer's Tick reads it.
        /// </summary>
        private bool m_bProcessFinished = false;
        /// <summary>
        /// Holds the consumer callback that BaseViewer.Start adds through
        /// ConnectProcessFinishedEvent.
        /// </summary>
        private EventHandler m_SCViewFinishedHandler;

        public BaseEbiasViewer(ViewerModelInformation model) : base(model)
        {
        }
        #region IEBias

        protected abstract string ApplicationName();

        /// <summary>
        /// Called twice per start, once for ProcessStartInfo and once for the log line, so
        /// implementations should return the same text each time.
        /// </summary>
        protected abstract string ApplicationArgs();

        /// <summary>
        /// Only used by PingMachine, which does nothing unless the model is an online viewer.
        /// </summary>
        protected abstract string GetIP();

        protected override bool StartViewer()
        {
            PingMachine(GetIP());

            try
            {
                // The timer is created before Process.Start so the catch block can stop it when
                // the launch fails.
                m_innerFinishedTimer = new Timer();
                m_innerFinishedTimer.Interval = (500); // 500 Millisec
                m_innerFinishedTimer.Tick += new EventHandler(m_innerFinishedTimer_Tick);
                m_innerFinishedTimer.Start();

                var si = new System.Diagnostics.ProcessStartInfo(ApplicationName(), ApplicationArgs());
                si.WorkingDirectory = modelToView.ViewerExecutionDirectory;
                ViewerLogger.Instance.LogInfo(LogFormat.Message("Start BaseEbiasViewer with following arguments: ",
                    "StartViewer", new[] { ApplicationName(), ApplicationArgs() }));
                // The working directory is ViewerExecutionDirectory, so relative paths in the
                // arguments resolve against it.
                m_viewerProcess = System.Diagnostics.Process.Start(si);
                m_viewerProcess.EnableRaisingEvents = true;
                m_viewerProcess.Exited += new EventHandler(m_viewerProcess_Exited);
                // A process that ended before the handler was attached raises no Exited.
                if (m_viewerProcess.HasExited) m_bProcessFinished = true;

            }
            catch (System.Exception e)
            {
                // Stops the timer before wrapping the error, so it does not keep polling a flag
                // that will never be set.
                m_innerFinishedTimer.Stop();
                throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_START_FAILED }, e);
            }

            // Failures always leave as ViewerException, so this method never returns false.
            return true;
        }

        /// <summary>
        /// Offline only: requires PathToPartData to hold an SGM subfolder whose PARAM.BIN is
        /// non-empty. It then copies the data to PathToMachineFolder\PARTS\DatasetName and deletes
        /// the original. With machine folder M and dataset D, PathToPartData_Temp becomes
        /// M\PARTS\D.
        /// </summary>
        protected override void Prepare()
        {
            // preparations needed when a partdata will be changed
            if (!modelToView.OnlineViewer)
            {
                // Only IOException is rewrapped as FILE_ACCESS_FAILED. The NO_PARTDATA
                // ViewerException below passes through unchanged.
                try
                {
                    // check if machine.ini exists, if not create an empty one!
                    if (!File.Exists(Path.Combine(modelToView.EbiasRootDir, "machine.ini")))
                    {
                        // create empty file
                        var fs = File.Create(Path.Combine(modelToView.EbiasRootDir, "machine.ini"));
                        // File.Create returns an open stream, and closing it releases the handle
                        // on the new empty file.
                        fs.Close();
                    }

                    // Copy partdata to Temp directory
                    DirectoryInfo dir = new DirectoryInfo(modelToView.PathToPartData);
                    // FileInfo.Length is the size in bytes, so a zero-byte PARAM.BIN counts as
                    // missing part data. The && chain stops at the first failed test.
                    if (dir.Exists
                            && dir.GetDirectories("SGM", SearchOption.TopDirectoryOnly) != null
                            && dir.GetDirectories("SGM", SearchOption.TopDirectoryOnly).Length > 0
                            && dir.GetDirectories("SGM", SearchOption.TopDirectoryOnly)[0].GetFiles("PARAM.BIN", SearchOption.TopDirectoryOnly) != null
                            && dir.GetDirectories("SGM", SearchOption.TopDirectoryOnly)[0].GetFiles("PARAM.BIN", SearchOption.TopDirectoryOnly).Length > 0
                            && dir.GetDirectories("SGM", SearchOption.TopDirectoryOnly)[0].GetFiles("PARAM.BIN", SearchOption.TopDirectoryOnly)[0].Length > 0)
                    {
                        // When using backup/restore logic set path to PATTDATA in temp dir
                        modelToView.PathToPartData_Temp = Path.Combine(modelToView.PathToMachineFolder, Path.Combine("PARTS", modelToView.DatasetName));
                        // The copy runs first, so the original is removed only if the copy did not
                        // throw.
                        FileSystem.CopyFromToTransaction(modelToView.PathToPartData, modelToView.PathToPartData_Temp);
                        // remove original partdata
                        FileSystem.RemoveDirectory(modelToView.PathToPartData);
                    }
                    else
                    {
                        throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_NO_PARTDATA });
                    }

                }
                catch (IOException ioe)
                {
                    throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_FILE_ACCESS_FAILED }, ioe);
                }
            }
            // Runs for online and offline viewers alike, after the offline move.
            base.Prepare();
        }

        /// <summary>
        /// Offline, the temp copy is written back in place of the original that Prepare removed,
        /// whether the viewer changed it or not.
        /// </summary>
        protected override void PostProcessing()
        {

            // handle only if partdata of the machine was moved to the temp folder
            if (!modelToView.OnlineViewer)
            {
                try
                {
                    // Relies on PathToPartData_Temp having been set by Prepare in the same
                    // session.
                    FileSystem.CopyFromToTransaction(modelToView.PathToPartData_Temp, modelToView.PathToPartData);

                }
                catch (IOException ioe)
                {
                    throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_FILE_ACCESS_FAILED }, ioe);
                }

                // A failed cleanup is only logged, so the viewer still reports finished while the
                // temp folder stays on disk.
                try
                {
                    // remove temp folder
                    FileSystem.RemoveDirectory(modelToView.PathToPartData_Temp);
                }
                catch (Exception)
                {
                    // Do not throw Exception here, because we continue with the viewer (No Exception will be returned)
                    ViewerLogger.Instance.LogWarn(LogFormat.Exception(GetType().ToString() + " - PostProcessing",
                        "Could not delete partdata from temp dir: " + modelToView.PathToPartData_Temp));
                }
            }
            

            base.PostProcessing();
        }

        /// <summary>
        /// Adds to a multicast delegate, so a handler added twice is called twice.
        /// </summary>
        protected override void ConnectProcessFinishedEvent(EventHandler toConnect)
        {
            m_SCViewFinishedHandler += toConnect;
        }

        protected override void RemoveProcessFinishedEvent(EventHandler toRemove)
        {
            m_SCViewFinishedHandler -= toRemove;
        }

        /// <summary>
        /// Invoked only from the timer Tick, with null EventArgs.
        /// </summary>
        private void NotifyProcessFinished()
        {
            // notify all subscribers
            if (m_SCViewFinishedHandler != null)
                m_SCViewFinishedHandler(this, null);
        }
        #endregion

        /// <summary>
        /// Returns exactly the base result: the model and its Machine are non-null.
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

        /// <summary>
        /// Public access to the protected abstract ApplicationName.
        /// </summary>
        public string GetApplicationName()
        {
            return ApplicationName();
        }

        #region Events
        private void m_viewerProcess_Exited(object sender, EventArgs e)
        {
            m_bProcessFinished = true;
        }

        /// <summary>
        /// Stopping the timer before notifying makes the notification fire once. The consumer then
        /// sets the end time and runs PostProcessing inside this Tick, so its exceptions surface
        /// here.
        /// </summary>
        private void m_innerFinishedTimer_Tick(object sender, EventArgs e)
        {
            if (m_bProcessFinished)
            {
                m_innerFinishedTimer.Stop();
                NotifyProcessFinished();
            }
        }
        #endregion
    }
}
