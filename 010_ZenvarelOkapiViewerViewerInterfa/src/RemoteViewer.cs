/*
 * Launches a Java remote starter for a machine given by IP, maps that machine's harddisk0 share
 * over SMB, and tells subscribers when the launched process has ended. StartViewer pings the host,
 * starts a 500 ms WinForms timer, then starts javaw from the viewer directory with the arguments
 * built by ApplicationArgs and hooks Exited. The Exited handler only sets m_bProcessFinished. Each
 * timer tick reads that flag; once it is set, the tick stops the timer and invokes the handlers
 * added through ConnectProcessFinishedEvent, so notification runs on the timer's UI thread rather
 * than on the thread that raises Exited.
 */
using Zenvarel.Okapi.Logger.Viewer;
using Zenvarel.Okapi.Viewer.Settings;
using Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    public class RemoteViewer : BaseViewer
    {
        /// <summary>
        /// Written by the Exited handler and read by each timer tick; it is never reset, so one
        /// instance reports one process end.
        /// </summary>
        bool m_bProcessFinished = false;

        /// <summary>
        /// Handler chain filled by the base class through ConnectProcessFinishedEvent and
        /// RemoveProcessFinishedEvent; invoked with null EventArgs.
        /// </summary>
        EventHandler m_SCViewFinishedHandler;

        // flag, ob remotestarter den templatecache nutzen soll
        bool m_useCache = false;


        #region Constructors

        public RemoteViewer(ViewerModelInformation model)
            : base(model)
        {
        }

        #endregion

        #region Properties

        public bool UseCache
        {
            get
            {
                return m_useCache;
            }
            set
            {
                if (m_useCache != value)
                {
                    m_useCache = value;
                }
            }
        }
        #endregion

        #region Public/Protected Functions

        /// <summary>
        /// PingMachine runs outside the try, so whatever it throws reaches the caller unwrapped.
        /// Failures while creating the timer or starting the process become a ViewerException with
        /// FATAL_START_APPLICATION_FAILED. SMB failures are only logged, and the method still
        /// returns true.
        /// </summary>
        protected override bool StartViewer()
        {
            string host = GetIP();

            PingMachine(host);

            SmbConnection oSmb;
            String szResult1, szResult2;

            try
            {
                m_innerFinishedTimer = new Timer();
                m_innerFinishedTimer.Interval = 500;
                m_innerFinishedTimer.Tick += new EventHandler(m_innerFinishedTimer_Tick);
                m_innerFinishedTimer.Start();

                //Startprozess
                m_viewerProcess = new Process();
                m_viewerProcess.StartInfo.FileName = ApplicationName();
                // The working directory is the viewer directory, so the relative classpath entry
                // LinkDirect.jar is looked up there.
                m_viewerProcess.StartInfo.WorkingDirectory = modelToView.ViewerExecutionDirectory;
                m_viewerProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                // ApplicationArgs is evaluated here and again for the log line below, so its own
                // log entry is written twice per start.
                m_viewerProcess.StartInfo.Arguments = ApplicationArgs();

                // Logging
                ViewerLogger.Instance.LogInfo(LogFormat.Message("Start RemoteViewer with following arguments: ", "StartViewer", ApplicationName(), ApplicationArgs()));


                m_viewerProcess.Start();
                m_viewerProcess.EnableRaisingEvents = true;
                m_viewerProcess.Exited += new EventHandler(m_viewerProcess_Exited);

                // Network share to harddisk0 of the machine
                try
                {

                    //Logging
                    ViewerLogger.Instance.LogDebug(LogFormat.Message("create net use entry to hd0", "StartViewer"));


                    oSmb = new SmbConnection(@"\\" + GetIP() + @"\harddisk0", "EMS-SMB", "<smb-password>");

                    // Disconnect runs before Connect. Both result strings are only logged and
                    // never inspected, so a failed mapping does not stop the viewer.
                    oSmb.Disconnect(out szResult1);
                    //Logging
                    ViewerLogger.Instance.LogDebug(LogFormat.Message("Disconnect Result", "StartViewer", szResult1));

                    oSmb.Connect(out szResult2);
                    //Logging
                    ViewerLogger.Instance.LogDebug(LogFormat.Message("Connect Result", "StartViewer", szResult2));
                }
                catch (Exception e)
                {
                    //Logging
                    ViewerLogger.Instance.LogError(LogFormat.Exception("StartViewer", "Error on net use", e.Message, e.StackTrace));
                }
            }
            catch (Exception ex)
            {
                throw new Zenvarel.Okapi.Viewer.Settings.ViewerException(ViewerResponse.FATAL_START_APPLICATION_FAILED, ex);
            }

            return true;
        }

        protected override void ConnectProcessFinishedEvent(EventHandler toConnect)
        {
            m_SCViewFinishedHandler += toConnect;
        }

        protected override void RemoveProcessFinishedEvent(EventHandler toRemove)
        {
            m_SCViewFinishedHandler -= toRemove;
        }

        /// <summary>
        /// Returns exactly what the base check returns.
        /// </summary>
        protected override bool CheckStartConditions()
        {
            if (base.CheckStartConditions())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region private Funktionen

        /// <summary>
        /// Resolves javaw under the bundled jre folder, e.g. directory C:\Viewer gives
        /// C:\Viewer\jre\bin\javaw; no extension is appended here.
        /// </summary>
        private string ApplicationName()
        {
            return System.IO.Path.Combine(modelToView.ViewerExecutionDirectory, "jre\\bin\\javaw");
        }


        /// <summary>
        /// Example result: -cp "LinkDirect.jar" -Dprotocol=http
        /// -Dignore="code/immhelp.jar,code/robothelp.jar" gusi.ZenvarelRemoteStarter &lt;ip&gt;.
        /// </summary>
        private string ApplicationArgs()
        {
            string hostname = string.Empty;

            hostname = GetIP();

            StringBuilder arguments = new StringBuilder(200);
            arguments.Append("-cp ");
            arguments.Append("\"");
            arguments.Append("LinkDirect.jar");
            arguments.Append("\" ");

            arguments.Append("-Dprotocol=http ");
            arguments.Append("-Dignore=\"code/immhelp.jar,code/robothelp.jar\" ");
            arguments.Append("gusi.ZenvarelRemoteStarter");
            arguments.Append(" " + hostname);

            string args = arguments.ToString();

            ViewerLogger.Instance.LogInfo(LogFormat.Message("Arguments for Remote Viewer: " + arguments.ToString(), "ApplicationArgs()"));

            return args;
        }

        /// <summary>
        /// Reads the IP through ViewerModelInformation.Machine, which returns null when no machine
        /// matches MachineId; a NullReferenceException follows in that case.
        /// </summary>
        private string GetIP()
        {
            return modelToView.Machine.PortConf.IpAddress;
        }

        /// <summary>
        /// No-op when nothing is subscribed; the sender is this viewer.
        /// </summary>
        private void NotifyProcessFinished()
        {
            if (m_SCViewFinishedHandler != null)
            {
                m_SCViewFinishedHandler(this, null);
            }
        }

        /// <summary>
        /// Only sets the flag, so no UI work happens on the thread that raises Exited.
        /// </summary>
        private void m_viewerProcess_Exited(object sender, EventArgs e)
        {
            m_bProcessFinished = true;
        }

        /// <summary>
        /// Ticks before the process ends do nothing. The timer is stopped before notifying, so
        /// subscribers are invoked once.
        /// </summary>
        private void m_innerFinishedTimer_Tick(object sender, EventArgs e)
        {
            if (m_bProcessFinished == true)
            {
                m_innerFinishedTimer.Stop();
                NotifyProcessFinished();
            }
        }
        #endregion
    }
}
