using Zenvarel.Okapi.Logger.Viewer;
using Zenvarel.Okapi.Viewer.Settings;
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows.Forms;

namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    /// <summary>
    /// Common lifecycle: check, Prepare, record the start time, hook the finish handler, start the
    /// outer timer, then StartViewer. When the process ends: record the end time, run
    /// PostProcessing, then Finished fires from the outer timer.
    /// </summary>
    public abstract class BaseViewer : IViewer
    {
        private Timer m_outerFinishedTimer;      // to notify consumers about viewers finish
        protected Timer m_innerFinishedTimer;    // to watch that viewer finishes
        private EventHandler m_producerEventViewerFinished;    // viewer starts only one process, so it generates the events
        private EventHandler m_consumerEventViewerFinished;     // viewer watches viewerapplications and processes that they finish
        private bool m_bViewOnline;
        protected DateTime m_startTime;        // Remember changes in datafiles, specified by starttime
        protected DateTime m_endTime;          // Remember endtime to check for changes
        protected ViewerModelInformation modelToView;   // Model that contains machine and partdata to view   
        private bool m_bViewerFinished;    // store viewer finished event here
        protected System.Diagnostics.Process m_viewerProcess;  // reference to viewerprocess

        /// <summary>
        /// Set up and start the viewer
        /// </summary>
        /// <returns>True, if everything works fine. False, if there are any problems at startup</returns>
        protected abstract bool StartViewer();

        /// <summary>
        /// connect concrete application process finished event to within consumer event
        /// </summary>
        /// <param name="toConnect"></param>
        protected abstract void ConnectProcessFinishedEvent(EventHandler toConnect);

        /// <summary>
        /// remove concrete application process finished event to within consumer event
        /// </summary>
        /// <param name="toRemove"></param>
        protected abstract void RemoveProcessFinishedEvent(EventHandler toRemove);

        public BaseViewer(ViewerModelInformation model)
        {
            modelToView           = model;
            this.Online           = model.OnlineViewer;

        }

        public bool Online
        {
            get { return m_bViewOnline; }
            set { m_bViewOnline = value; }
        }

        /// <summary>
        /// Returns false without side effects when the start checks fail. Exceptions from Prepare
        /// or StartViewer reach the caller.
        /// </summary>
        public bool Start()
        {
            if (this.CheckStartConditions() && this.modelToView != null)
            {
                Prepare();
                
                // Must follow Prepare, which sets PathToPartData_Temp, the location the write time
                // is read from.
                if (!modelToView.OnlineViewer)
                    SetStartTime();

                // Hooked before StartViewer so the handler is in place before the first inner
                // timer tick can report the process end.
                ConnectProcessFinishedEvent(this.ConsumerEventProcessFinished);

                // Polls ViewerFinished every 500 ms. Together with the inner 500 ms timer,
                // Finished fires up to about one second after the process exits.
                m_outerFinishedTimer = new Timer();
                m_outerFinishedTimer.Interval = (500); // 500 Millisec
                m_outerFinishedTimer.Tick += new EventHandler(m_finishedTimer_Tick);

                // NOTE: timer is started for every viewer (could be moved to viewer classes)
                m_outerFinishedTimer.Start();

                if (!StartViewer())
                {
                    // Unhooked so a later notification cannot run PostProcessing for a viewer that
                    // did not start.
                    RemoveProcessFinishedEvent(ConsumerEventProcessFinished);
                    return false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// indirect event, by watching the viewers finish event, the viewer itself 
        /// generates an event any consumer can register to
        /// </summary>
        public event EventHandler Finished
        {
            add { m_producerEventViewerFinished += value; }
            remove { m_producerEventViewerFinished -= value; }
        }

        /// <summary>
        /// Changed means the write time read before start differs from the one read after exit. An
        /// edit that leaves the write time unchanged counts as no change.
        /// </summary>
        public virtual bool HasChanged()
        {
            bool changed = false;

            if (m_startTime != null && m_endTime != null
                                    && !m_startTime.Equals(m_endTime))
                changed = true;
            
            return changed;
        }

        public ViewerModelInformation ModelToView
        {
            get { return modelToView; }
            set { modelToView = value; }
        }
        
        /// <summary>
        /// Remember last writetime of datafile
        /// </summary>
        private void SetStartTime()
        {
            // Online viewers never record a write time.
            if (!Online && modelToView != null)
                m_startTime = GetLastPartdataTempWriteTime();
        }
        
        /// <summary>
        /// Remember last writetime of datafile
        /// </summary>
        private void SetEndTime()
        {
            if (!Online && modelToView != null)
                m_endTime = GetLastPartdataTempWriteTime();
        }

        /// <summary>
        /// Return LastWriteTime of file
        /// </summary>
        /// <returns>Return the date and time that the specified file or directory was last written to.</returns>
        protected virtual DateTime GetLastPartdataTempWriteTime()
        {
            // Only IOException is wrapped as FILE_ACCESS_FAILED.
            try
            {
                return Zenvarel.General.Util.FileSystem.GetLastWriteTimeOfDir(modelToView.PathToPartData_Temp);
            }
            catch (IOException ioe)
            {
                throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_FILE_ACCESS_FAILED }, ioe);
            }
        }

        /// <summary>
        /// Check machine reachability by ping
        /// </summary>
        protected void PingMachine(string ip)
        {
            // Offline models are never pinged.
            if (modelToView.OnlineViewer)
            {
                try
                {
                    Ping pingSender = new Ping();
                    PingOptions options = new PingOptions();

                    // Create a buffer of 32 bytes of data to be transmitted.
                    string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                    byte[] buffer = Encoding.ASCII.GetBytes(data);

                    // Send the ping.
                    int timeout = 1000; // timeout is in ms
                    // 32-byte payload with a 1000 ms timeout.
                    PingReply reply = pingSender.Send(ip, timeout, buffer, options);

                    if (reply.Status != IPStatus.Success)
                    {
                        ViewerLogger.Instance.LogError(LogFormat.Message(
                            "Ping faild with following reason: " + reply.Status.ToString(),
                            "PingMachine", new[] { "IP: " + ip }));

                        // The catch below also catches this throw, so a failed ping is only logged
                        // and the method never throws.
                        throw new ViewerException(new ViewerResponse[] { ViewerResponse.RESPONSE_VIEWER_PING_FAILED });
                    }
                }
                 // catch another Exception here to make sure, that the viewer does not abort if the ping 
                 // does not work but the machine is reachable and can be viewed!
                catch(Exception e)
                {
                    ViewerLogger.Instance.LogError(LogFormat.Exception("Exception on try to ping machine, ignore and resume with viewer!",
                                                                        new [] { "" + e.Message, "" + e.StackTrace}));
                }
            }
        }

        /// <summary>
        /// Be sure all vital information is available
        /// </summary>
        protected virtual void Prepare()
        {
        }

        protected virtual void PostProcessing()
        {
        }

        /// <summary>
        /// Base requirement is a model with a Machine; subclasses read the IP address from Machine.
        /// </summary>
        protected virtual bool CheckStartConditions()
        {
            bool bChecked = false;

            if (modelToView != null && modelToView.Machine != null)
            {
                bChecked = true;
            }
            
            return bChecked;
        }

        protected bool ViewerFinished
        {
            get {return m_bViewerFinished;}
            set { m_bViewerFinished = value;}
        }

        public bool IsViewerFinished()
        {
            return ViewerFinished;
        }

        /// <summary>
        /// Event to notify Viewer finished
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void m_finishedTimer_Tick(object sender, EventArgs e)
        {
            // if viewer finished either by finish event or file removal, fire finish event
            if (ViewerFinished)
            {
                // Stopped first so Finished is fired only once.
                m_outerFinishedTimer.Stop();

                if (this.ModelToView != null && !ModelToView.OnlineViewer)
                {
                    FireViewerFinishedEvent();
                }
                else
                    FireViewerFinishedEvent();
            }
        }

        /// <summary>
        /// Fire Viewer Finished Event
        /// </summary>
        protected void FireViewerFinishedEvent()
        { 
            if(m_producerEventViewerFinished != null)
                m_producerEventViewerFinished(this, null);
        }    

        /// <summary>
        /// Return consumer event, that is eventid of any afflicted viewerapplication
        /// </summary>
        protected EventHandler ConsumerEventProcessFinished
        {
            // Created once and cached, so Connect and Remove always receive the same delegate
            // instance.
            get 
            {
                if (m_consumerEventViewerFinished == null)
                    m_consumerEventViewerFinished = new EventHandler(viewerProcessFinished);
                return m_consumerEventViewerFinished;
            }
        }

        /// <summary>
        /// Order matters. Unhook first so a repeated notification is ignored. Set the end time
        /// before PostProcessing, because HasChanged compares it. Set ViewerFinished last, so
        /// Finished fires only after PostProcessing returned without throwing.
        /// </summary>
        private void viewerProcessFinished(object sender, EventArgs args)
        {
            RemoveProcessFinishedEvent(ConsumerEventProcessFinished);
            if (!modelToView.OnlineViewer)
                SetEndTime();
            PostProcessing();
            ViewerFinished = true;  // notify all that viewer has finished
        }
    }
}
