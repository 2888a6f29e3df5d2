using Zenvarel.Okapi.Logger.Viewer;
using Zenvarel.Okapi.Viewer.Settings;
using Renci.SshNet;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    public class VncViewerCC300 : BaseViewer
    {
        /// <summary>
        /// Config file path is specific to the process so storing it in the temp folder
        /// </summary>
        static private string ConfigFilePath = Path.Combine(Path.GetTempPath(), "config.vnc");
        /// <summary>
        /// Chosen for each viewer when it is created, so two viewers do not share a tunnel port.
        /// </summary>
        private int freePort = FreeTcpPort();
        /// <summary>
        /// The same port as freePort, converted to the unsigned type that ForwardedPortLocal takes;
        /// set in the constructor.
        /// </summary>
        private uint freeLocalPort;

        /// <summary>
        /// Written by the Exited handler and read by each timer tick; never reset.
        /// </summary>
        bool bProcessFinished = false;

        //SSH Connection variables that will control the ssh tunneling
        Process sshProcess;
        /// <summary>
        /// Created in Prepare and disconnected in PostProcessing.
        /// </summary>
        SshClient sshClient;
        /// <summary>
        /// Created and started in Prepare; PostProcessing stops it when set.
        /// </summary>
        ForwardedPortLocal localPort;

        /// <summary>
        /// Handler chain managed through ConnectProcessFinishedEvent and
        /// RemoveProcessFinishedEvent.
        /// </summary>
        EventHandler VNCViewFinishedHandler;

        public VncViewerCC300(ViewerModelInformation model) : base(model)
        {
            freeLocalPort = Convert.ToUInt32(freePort);
        }

        /// <summary>
        /// PingMachine runs outside the try. ViewerExceptions from writing the config file are
        /// rethrown unchanged; any other failure becomes FATAL_START_APPLICATION_FAILED.
        /// </summary>
        protected override bool StartViewer()
        {
            string host = GetIP();

            PingMachine(host);

            try
            {
                m_innerFinishedTimer = new Timer();
                m_innerFinishedTimer.Interval = 500;
                m_innerFinishedTimer.Tick += new EventHandler(m_innerFinishedTimer_Tick);
                m_innerFinishedTimer.Start();

                ProcessStartInfo procStartInfo = new ProcessStartInfo(ApplicationName());
                procStartInfo.WindowStyle = ProcessWindowStyle.Normal;
                procStartInfo.Arguments = ApplicationArgs();
                procStartInfo.WorkingDirectory = modelToView.ViewerExecutionDirectory;


                string hostport = GetIP();
                if (modelToView.Machine.CC300_SSH_Enabled)
                {
                    hostport = "127.0.0.1";
                }

                try
                {
                    if (File.Exists(ConfigFilePath))
                    {
                        // Clearing the attributes first lets File.Delete remove a read-only copy,
                        // which it would otherwise refuse.
                        File.SetAttributes(ConfigFilePath, FileAttributes.Normal);
                        File.Delete(ConfigFilePath);
                    }

                    using (StreamWriter configfile = new StreamWriter(ConfigFilePath))
                    {
                        configfile.WriteLine("[Connection]");
                        configfile.WriteLine("Host=" + hostport);

                        if (modelToView.Machine.CC300_SSH_Enabled)
                        {
                            configfile.WriteLine("Port=" + freeLocalPort);
                        }

                        // Options
                        configfile.WriteLine("[Options]");
                        configfile.WriteLine("UseLocalCursor=1");
                        configfile.WriteLine("UseDesktopResize=1");
                        configfile.WriteLine("FullScreen=0");
                        configfile.WriteLine("FullColour=1");
                        configfile.WriteLine("LowColourLevel=1");
                        configfile.WriteLine("PreferredEncoding=ZRLE");
                        configfile.WriteLine("AutoSelect=1");
                        configfile.WriteLine("Shared=1");
                        configfile.WriteLine("SendPtrEvents=1");
                        configfile.WriteLine("SendKeyEvents=1");
                        configfile.WriteLine("SendCutText=1");
                        configfile.WriteLine("AcceptCutText=1");
                        configfile.WriteLine("DisableWinKeys=1");
                        configfile.WriteLine("Emulate3=0");
                        configfile.WriteLine("PointerEventInterval=0");
                        configfile.WriteLine("Monitor=\\\\.\\DISPLAY1");
                        configfile.WriteLine("MenuKey=F8");
                        configfile.WriteLine("AutoReconnect=1");
                    }

                }
                catch (Exception exi)
                {
                    // Any failure while writing the file is reported as
                    // FATAL_OPEN_CFG_FILE_FAILED.
                    throw new Zenvarel.Okapi.Viewer.Settings.ViewerException(ViewerResponse.FATAL_OPEN_CFG_FILE_FAILED, exi);
                }

                // start viewer ...
                ViewerLogger.Instance.LogInfo(LogFormat.Message("Start VncViewerCC300 with following arguments: ", "StartViewer", ApplicationName(), ApplicationArgs()));

                // Events are hooked only after the process has started.
                m_viewerProcess = Process.Start(procStartInfo);
                m_viewerProcess.EnableRaisingEvents = true;
                m_viewerProcess.Exited += new EventHandler(m_viewerProcess_Exited);

            }
            catch (Zenvarel.Okapi.Viewer.Settings.ViewerException)
            {
                // Keeps the specific response code instead of the generic start failure below.
                throw;
            }
            catch (Exception ex)
            {
                throw new Zenvarel.Okapi.Viewer.Settings.ViewerException(ViewerResponse.FATAL_START_APPLICATION_FAILED, ex);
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
            // Returns exactly what the base check returns.
            if (base.CheckStartConditions())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing when SSH is disabled. When enabled, the tunnel has to be listening before
        /// the viewer connects to 127.0.0.1.
        /// </summary>
        protected override void Prepare()
        {

            //Set up the SSH tunnel that the VNC viewer connects through
            if (modelToView.Machine.CC300_SSH_Enabled)
            {
                try
                {
                    string cc300_ssh_password = string.Empty;
                    string cc300_ssh_username = string.Empty;
                    // The username and password come from getter methods on the machine
                    // configuration.
                    cc300_ssh_password = modelToView.Machine.CC300_SSH_Password_GET();
                    cc300_ssh_username = modelToView.Machine.CC300_SSH_Username_GET();

                    //Start verbose logging
                    ViewerLogger.Instance.LogInfo(LogFormat.Message("Local SSH Port =", Convert.ToString(freeLocalPort)));
                    ViewerLogger.Instance.LogInfo(LogFormat.Message("Try to start ssh tunnel (port forwarding)", "Prepare"));

                    // First we need to start a ssh connection with the SPC
                    // Putting the SSH connection into a SshClient

                    #region "SSH.NET"
                    sshClient = new SshClient(GetIP(), cc300_ssh_username, cc300_ssh_password);
                    // A failed connect throws and ends up in the catch below.
                    sshClient.Connect();

                    // creating tunnel over ssh
                    // The VNC server uses the standard port 5900 on the SPC
                    localPort = new ForwardedPortLocal("127.0.0.1", freeLocalPort, "localhost", 5900);
                    sshClient.AddForwardedPort(localPort);
                    // The port has to be added to the client before it can start listening.
                    localPort.Start();

                    #endregion "SSH.NET"
                }
                catch (Exception e)
                {
                    ViewerLogger.Instance.LogError(LogFormat.Exception("Prepare", "Error establishing Ssh connection", e.Message, e.StackTrace));
                    // The viewer does not start without its tunnel, so the connection is released here.
                    if (sshClient != null) sshClient.Dispose();
                    // Any SSH failure is reported as RESPONSE_VIEWER_CONNECTION_REFUSED, with the
                    // original exception attached.
                    throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_CONNECTION_REFUSED }, e);
                }
            }
        }
        /// <summary>
        /// Binding port 0 on loopback lets the operating system choose a free port. The chosen
        /// number is read, then the listener is released so the tunnel can bind it.
        /// </summary>
        static int FreeTcpPort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();

            return port;
        }
        /// <summary>
        /// Logs each output line of sshProcess at info level.
        /// </summary>
        void SshProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            ViewerLogger.Instance.LogInfo(LogFormat.Message("plink Output:", "Prepare", e.Data));
        }

        /// <summary>
        /// Error output is logged at info level as well.
        /// </summary>
        void SshProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            ViewerLogger.Instance.LogInfo(LogFormat.Message("plink Error-Out:", "Prepare", e.Data));
        }
        /// <summary>
        /// Each step is skipped when its object was never created. Errors are only logged, so
        /// cleanup never throws.
        /// </summary>
        protected override void PostProcessing()
        {
            if (modelToView.Machine.CC300_SSH_Enabled)
            {
                try
                {
                    if (localPort != null)
                    {
                        // Forwarding stops before the client disconnects.
                        localPort.Stop();
                    }
                    if (sshClient != null)
                    {
                        sshClient.Disconnect();
                    }
                    if (sshProcess != null)
                    {
                        sshProcess.Kill();
                    }
                }
                catch (Exception e)
                {
                    ViewerLogger.Instance.LogError(LogFormat.Exception("Prepare", "Error establishing Ssh connection", e.Message, e.StackTrace));
                }
            }
        }

        #region private Funktionen

        private string ApplicationName()
        {
            //starting the Vnc Viewer now
            return Path.Combine(modelToView.ViewerExecutionDirectory, "vncviewer.exe");
        }

        private string ApplicationArgs()
        {
            StringBuilder arguments = new StringBuilder(256);
            // Produces -config "<temp folder>\config.vnc"; the quotes keep a temp path with spaces
            // as one argument.
            arguments.Append("-config " + "\"" + ConfigFilePath + "\"");
            return arguments.ToString();
        }

        /// <summary>
        /// Throws a NullReferenceException when Machine is null.
        /// </summary>
        private string GetIP()
        {
            return modelToView.Machine.PortConf.IpAddress;
        }

        /// <summary>
        /// No-op without subscribers; the sender is this viewer.
        /// </summary>
        private void NotifyProcessFinished()
        {
            if (VNCViewFinishedHandler != null)
            {
                VNCViewFinishedHandler(this, null);
            }
        }

        /// <summary>
        /// Only sets the flag read by the timer.
        /// </summary>
        private void m_viewerProcess_Exited(object sender, EventArgs e)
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


        #endregion
    }
}
