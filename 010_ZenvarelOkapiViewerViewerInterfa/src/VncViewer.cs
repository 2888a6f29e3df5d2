using Zenvarel.Okapi.Logger.Viewer;
using Zenvarel.Okapi.Viewer.Settings;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    public class VncViewer : BaseViewer
    {
        /// <summary>
        /// Every instance writes to this one fixed file in the user's temp folder, so each start
        /// replaces the settings and password left by the previous one.
        /// </summary>
        private static string ConfigFilePath = Path.Combine(Path.GetTempPath(), "config.vnc");

        /// <summary>
        /// Flag, for the viewer process finished event
        /// </summary>
        private bool bProcessFinished;

        /// <summary>
        /// A handler for the processfinished, where I let the IViewerManager known of.
        /// </summary>
        private EventHandler VNCViewFinishedHandler;

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="model">Model with all viewer information</param>
        public VncViewer(ViewerModelInformation model)
            : base(model)
        { }

        /// <summary>
        /// Returns true whenever no exception occurs. Any failure after the ping is thrown as a
        /// ViewerException rather than reported through the return value.
        /// </summary>
        protected override bool StartViewer()
        {
            // Try to ping the machine before viewing it.
            PingMachine(GetIP());

            try
            {
                // As this process will finish, because it is a wrapper-application which starts
                // another process, we need a timer to check, whether the viewer process really finished
                m_innerFinishedTimer = new Timer();
                // Polls every 500 ms. A Windows Forms timer ticks on the UI thread, so Finished is
                // raised there and not on the thread that raises Process.Exited.
                m_innerFinishedTimer.Interval = 500;
                m_innerFinishedTimer.Tick += new EventHandler(m_innerFinishedTimer_Tick);
                m_innerFinishedTimer.Start();

                var startInfo = new ProcessStartInfo(ApplicationName());
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                startInfo.Arguments = ApplicationArgs();
                startInfo.WorkingDirectory = modelToView.ViewerExecutionDirectory;

                int userAccess = modelToView.AccessLevel;
                string host = GetIP();
                string passwordString = string.Empty;
                // Levels 2 and 3 get the admin password. Every other value, including 0 or an
                // unknown level, gets the viewer password.
                if (userAccess != 2 && userAccess != 3) // check Viewer password
                {
                    passwordString = "<VNC_VIEWER_PASSWORD>";
                }
                else // check Admin password
                {
                    passwordString = "<VNC_ADMIN_PASSWORD>";
                }

                // First, always overwrite and reset the file (else the viewer will interpret it as invalid, if the resolution
                // is different!)

                try
                {
                    // The read-only flag is cleared first because File.Delete throws on a
                    // read-only file.
                    if (File.Exists(ConfigFilePath))
                    {
                        // First reset the read only flag!
                        File.SetAttributes(ConfigFilePath, FileAttributes.Normal);

                        // Now really delete the file
                        File.Delete(ConfigFilePath);
                    }

                    using (StreamWriter sw = new StreamWriter(ConfigFilePath))
                    {
                        sw.WriteLine("[Connection]"); //<-- Text Strings to write to the Textfile
                        sw.WriteLine("Host=" + host);
                        sw.WriteLine("Password=" + passwordString);
                        sw.WriteLine("[Options]");
                        sw.WriteLine("UseLocalCursor=1");
                        sw.WriteLine("UseDesktopResize=1");
                        sw.WriteLine("FullScreen=0");
                        sw.WriteLine("FullColour=1");
                        sw.WriteLine("LowColourLevel=1");
                        sw.WriteLine("PreferredEncoding=ZRLE");
                        sw.WriteLine("AutoSelect=1");
                        sw.WriteLine("Shared=1");
                        sw.WriteLine("SendPtrEvents=1");
                        sw.WriteLine("SendKeyEvents=1");
                        sw.WriteLine("SendCutText=1");
                        sw.WriteLine("AcceptCutText=1");
                        sw.WriteLine("DisableWinKeys=1");
                        sw.WriteLine("Emulate3=0");
                        sw.WriteLine("PointerEventInterval=0");
                        // The escaped literal writes \\.\DISPLAY1 to the file.
                        sw.WriteLine("Monitor=\\\\.\\DISPLAY1");
                        sw.WriteLine("MenuKey=F8");
                        sw.WriteLine("AutoReconnect=1");
                    }
                }
                catch (Exception e)
                {
                    // The outer catch wraps this again, so callers see ExLaunchingViewerFailed
                    // with this exception as its inner exception.
                    throw new ViewerException(new ViewerResponse[] { ViewerResponse.FATAL_OPEN_CFG_FILE_FAILED }, e);
                }

                ViewerLogger.Instance.LogInfo(LogFormat.Message("Start VncViewer with following arguments: ", "StartViewer", ApplicationName(), ApplicationArgs()));

                m_viewerProcess = Process.Start(startInfo);
                // Exited is raised only when EnableRaisingEvents is true.
                m_viewerProcess.EnableRaisingEvents = true;
                m_viewerProcess.Exited += new EventHandler(m_viewerProcess_Exited);
            }
            catch (Exception e)
            {
                throw new ViewerException(new ViewerResponse[] { ViewerResponse.ExLaunchingViewerFailed }, e);
            }

            return true;
        }

        protected override void ConnectProcessFinishedEvent(EventHandler toConnect)
        {
            VNCViewFinishedHandler += toConnect;
        }

        protected override void RemoveProcessFinishedEvent(EventHandler toRemove)
        {
            VNCViewFinishedHandler -= toRemove;
        }

        protected override bool CheckStartConditions()
        {
                if (base.CheckStartConditions())
                {
                    return true;
                }

            return false;
        }

        #region Helper functions

        private string ApplicationName()
        {
            string appPath = Path.Combine(modelToView.ViewerExecutionDirectory, "vncviewer.exe");
            return appPath;
        }

        private string ApplicationArgs()
        {
            StringBuilder retBuilder = new StringBuilder(256);

             // The quotes keep a temp path containing spaces as one argument, e.g. -config
             // "<temp>\config.vnc".
             retBuilder.Append("-config "+ "\"" + ConfigFilePath + "\"");

            return retBuilder.ToString();
        }

        private string GetIP()
        {
            return modelToView.Machine.PortConf.IpAddress;
        }

        private void NotifyProcessFinished()
        {
            if (null != VNCViewFinishedHandler)
            {
                // The handler is called with null EventArgs, so subscribers must not read e.
                VNCViewFinishedHandler(this, null);
            }
        }

        private void m_viewerProcess_Exited(object sender, EventArgs e)
        {
            // This only sets the flag. The timer tick does the notifying on the UI thread.
            bProcessFinished = true;
        }

        private void m_innerFinishedTimer_Tick(object sender, EventArgs e)
        {
            if (true == bProcessFinished)
            {
                // The timer is stopped before notifying so that subscribers are told only once.
                m_innerFinishedTimer.Stop();
                NotifyProcessFinished();
            }
        }

        #endregion
    }
}
