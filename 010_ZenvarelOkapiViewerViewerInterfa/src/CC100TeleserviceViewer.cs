/*
 * Launches a jar through the runtime's javaw.exe under ViewerExecutionDirectory, passing the
 * machine's IP address as its argument. It does not override Prepare or PostProcessing, so no part
 * data is copied. As in the Ebias viewers, the process Exited event sets a flag, and a 500 ms
 * Windows Forms timer polls it and invokes the handler that BaseViewer.Start connected.
 */
using Zenvarel.Okapi.Logger.Viewer;
using Zenvarel.Okapi.Viewer.Settings;
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    public class CC100TeleserviceViewer : BaseViewer
    {
        /// <summary>
        /// Set only by the Exited handler and read by the inner timer's Tick.
        /// </summary>
        private bool m_bProcessFinished = false;
        private EventHandler m_TeleserviceViewFinishedHandler;

        public CC100TeleserviceViewer(ViewerModelInformation model)
            : base(model)
        {
        }

        #region BaseViewer

        /// <summary>
        /// PingMachine only acts when the model is online.
        /// </summary>
        protected override bool StartViewer()
        {
            PingMachine(GetIP());
            try
            {
                // Created before Process.Start so the catch block can stop it when the launch
                // fails.
                m_innerFinishedTimer = new Timer();
                m_innerFinishedTimer.Interval = (500); // 500 Millisec
                m_innerFinishedTimer.Tick += new EventHandler(m_innerFinishedTimer_Tick);
                m_innerFinishedTimer.Start();

                var si = new System.Diagnostics.ProcessStartInfo(ApplicationName(), ApplicationArgs());
                si.WorkingDirectory = modelToView.ViewerExecutionDirectory;
                ViewerLogger.Instance.LogInfo(LogFormat.Message("Start CC100TeleserviceViewer with following arguments: ",
                    "StartViewer", new[] { ApplicationName(), ApplicationArgs() }));
                m_viewerProcess = System.Diagnostics.Process.Start(si);
                m_viewerProcess.EnableRaisingEvents = true;
                m_viewerProcess.Exited += new EventHandler(m_viewerProcess_Exited);
            }
            catch (Exception e)
            {
                // Any launch failure is wrapped as START_FAILED, so the method returns true or
                // throws.
                m_innerFinishedTimer.Stop();
                throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_START_FAILED }, e);
            }

            return true;
        }


        protected override void ConnectProcessFinishedEvent(EventHandler toConnect)
        {
            m_TeleserviceViewFinishedHandler += toConnect;
        }

        protected override void RemoveProcessFinishedEvent(EventHandler toRemove)
        {
            m_TeleserviceViewFinishedHandler -= toRemove;
        }

        private void NotifyProcessFinished()
        {
            // notify all subscribers
            if (m_TeleserviceViewFinishedHandler != null)
                m_TeleserviceViewFinishedHandler(this, null);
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

        #region Events

        private void m_viewerProcess_Exited(object sender, EventArgs e)
        {
            m_bProcessFinished = true;
        }

        private void m_innerFinishedTimer_Tick(object sender, EventArgs e)
        {
            if (m_bProcessFinished)
            {
                // Stopped first so the subscribers are notified only once.
                m_innerFinishedTimer.Stop();
                NotifyProcessFinished();
            }
        }

        #endregion

        protected string ApplicationName()
        {
            // ViewerExecutionDirectory V gives V\jre\bin\javaw.exe.
            return Path.Combine(modelToView.ViewerExecutionDirectory, "jre\\bin\\javaw.exe");
        }

        protected string ApplicationArgs()
        {
            // For IP <ip>, the result is: -jar "cc100_teleservice_mod.jar" <ip>
            StringBuilder strbuArgs = new StringBuilder(200);
            strbuArgs.Append("-jar ");
            strbuArgs.Append("\"");
            strbuArgs.Append("cc100_teleservice_mod.jar");
            strbuArgs.Append("\" ");
            strbuArgs.Append(GetIP());

            ViewerLogger.Instance.LogInfo(LogFormat.Message("Arguments for CC100Teleservice Viewer: " + strbuArgs.ToString(),
                "ApplicationArgs()"));
            return strbuArgs.ToString();
        }

        private string GetIP()
        {
            // Throws NullReferenceException if PortConf is null. CheckStartConditions only ensures
            // that Machine is set.
            return modelToView.Machine.PortConf.IpAddress;
        }
    }
}
