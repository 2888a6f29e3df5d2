/*
 * Base class for components that each run their own worker thread and exchange messages through
 * bounded queues. StartThread creates the events and launches Run. Run calls RunStartup once, then
 * RunCyclic with a configured sleep until StopThread signals, then RunShutdown. Components are
 * wired with AddClient and AddServer. A client pushes requests into each server's request queue
 * through SendRequest2Servers, and the server drains them with GetRequest. The server pushes
 * responses into matching clients' response queues through SendResponse2Clients, and each client
 * drains them with GetResponse. Each queue is locked on itself, so other threads can enqueue while
 * the worker reads.
 */
namespace ZENVAREL.galnelin.Template.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;

    using ZENVAREL.galnelin.Template.Logging;
    using ZENVAREL.galnelin.Template.ConfigurationApp;
    using ZENVAREL.galnelin.Template.Base;

    public abstract class CorComponent : Basis
    {
        protected Thread m_WorkerThread;
        /// <summary>
        /// StopThread sets this from outside, and the worker polls it between cycles.
        /// </summary>
        protected ManualResetEvent m_EventStopThread;
        /// <summary>
        /// The worker signals these, also on a fatal failure, and IsThreadStarted and
        /// IsThreadStopped read them without blocking.
        /// </summary>
        protected ManualResetEvent m_EventThreadStopped;
        protected ManualResetEvent m_EventThreadStarted;
        protected string           m_sEmsPath;
        protected string m_sStationId;
        /// <summary>
        /// Destination id that SendResponse2Clients treats as every registered client.
        /// </summary>
        public const int HC_BROADCAST = 0;

        public abstract CorCmpStatus GetCmpStatus();
        protected abstract void RunStartup();
        protected abstract void RunCyclic();
        protected abstract void RunShutdown();

        /// <summary>
        /// In this class the worker holds this lock only while RunStartup runs.
        /// </summary>
        protected object m_lockThis = new object();
        protected Queue<CorCmpMessageRequest>  m_clientRequestQueue = new Queue<CorCmpMessageRequest>();
        protected Queue<CorCmpMessageResponse> m_serverResponseQueue = new Queue<CorCmpMessageResponse>();
        /// <summary>
        /// AddClient and AddServer fill these lists without a duplicate check, so a component added
        /// twice gets each message twice.
        /// </summary>
        protected ArrayList m_clients = new ArrayList();
        protected ArrayList m_servers = new ArrayList();

        protected uint m_uPackets = 0;
        /// <summary>
        /// A queue refuses new messages once it holds more than this many, so it holds at most 1001
        /// messages.
        /// </summary>
        private const int MAX_QUEUE_LENGTH = 1000;
        /// <summary>
        /// Each overrun flag stays true while messages are being dropped, so only the first drop of
        /// a run is logged. The next accepted message clears the flag.
        /// </summary>
        protected bool m_bClientRequestQueueOverrun = false;
        protected bool m_bServerResponseQueueOverrun = false;

        public CorComponent (string sMachineId) : base (sMachineId, "", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL)
        {
            this.m_sEmsPath = CfgStartOptions.GetSingleton().EmsPath;
        }

        private void Run()
        {
            try
            {
                // A failure in RunStartup is logged but is not fatal: the thread still reports
                // started and enters the cycle loop.
                lock (m_lockThis)
                {
                    try
                    {
                        RunStartup();
                    }
                    catch (Exception e)
                    {
                        WriteServiceLogStartup(ESeverity.ERROR, e.Message);
                    }
                }

                m_EventThreadStarted.Set ();
                // The zero timeout makes this a poll, so a stop is seen only after the current
                // RunCyclic and its sleep finish.
                while (m_EventStopThread.WaitOne (0, true) == false)
                {
                    try
                    {
                        RunCyclic ();
                        // The time slice is looked up through the configuration singleton on every
                        // cycle and is not cached.
                        Thread.Sleep (ConfigurationApi.GetSingleton().GetMachineConfiguration (m_sMachineId).PerformanceTuning.ComponentTimeSlice_ms);
                    }
                    catch (Exception e)
                    {
                        if (LoggingApi.IsServiceErrorEnabled())
                            WriteServiceLog (ESeverity.ERROR, "Unhandled exception in component's run method. Continue running! "
                                                       + getExceptionDetails (e));
                        // continue with run
                    }
                }

                try
                {
                    // RunShutdown runs only after a normal loop exit. If it fails, the failure is
                    // logged and m_EventThreadStopped is still set.
                    RunShutdown();
                }
                catch (Exception e)
                {
                    WriteServiceLogStartup(ESeverity.ERROR, e.Message);
                }
                m_EventThreadStopped.Set ();
            }
            catch (Exception e)
            {
                // Any other failure sets both events, so callers polling IsThreadStarted or
                // IsThreadStopped do not wait forever.
                WriteServiceLogStartup (ESeverity.ERROR, "Unhandled exception in component run method. Thread terminated! " + e.Message);
                m_EventThreadStarted.Set();
                m_EventThreadStopped.Set ();
            }
        }

        /// <summary>
        /// Each call creates fresh events. StopThread, IsThreadStarted and IsThreadStopped
        /// dereference these events, so StartThread must run first.
        /// </summary>
        public virtual void StartThread()
        {
            if (LoggingApi.IsServiceDebugEnabled())
                WriteServiceLog (ESeverity.DEBUG, "StartThread entered");
            m_EventStopThread    = new ManualResetEvent (false); // Event to be fired by outside world to stop the while loop
            m_EventThreadStopped = new ManualResetEvent (false);
            m_EventThreadStarted = new ManualResetEvent (false);
            m_EventStopThread.Reset ();
            m_EventThreadStopped.Reset ();
            m_EventThreadStarted.Reset ();

            m_WorkerThread = new Thread (new ThreadStart (Run));
            m_WorkerThread.Name = "Worker Thread (" + m_sComponent + ")";
            m_WorkerThread.Start ();
        }

        /// <summary>
        /// Only signals the stop event and returns at once; a caller waits for the thread to finish
        /// by polling IsThreadStopped.
        /// </summary>
        public virtual void StopThread()
        {
            if (LoggingApi.IsServiceDebugEnabled())
                WriteServiceLog (ESeverity.DEBUG, "StopThread entered");
            if      (m_WorkerThread != null
                  && m_WorkerThread.IsAlive)
            {
                m_EventStopThread.Set ();
            }
            else
            {
                if (m_WorkerThread == null)
                {
                    WriteServiceLogStartup (ESeverity.WARNING, "m_WorkerThread is null while StopThread");
                }
                else if (!m_WorkerThread.IsAlive)
                {
                    WriteServiceLogStartup (ESeverity.WARNING, "m_WorkerThread is not alive while StopThread");
                }
            }
        }

        public virtual bool IsThreadStarted()
        {
            // Does not block; it returns whether the event is signalled right now.
            return m_EventThreadStarted.WaitOne (0, false);
        }

        public virtual bool IsThreadStopped()
        {
            return m_EventThreadStopped.WaitOne (0, false);
        }

        public virtual void AddClient (CorComponent cmp)
        {
            m_clients.Add (cmp);
        }

        public virtual void AddServer (CorComponent cmp)
        {
            m_servers.Add (cmp);
        }

        /// <summary>
        /// ArrayList.Remove deletes only the first occurrence, so a server that was added twice
        /// stays registered once.
        /// </summary>
        public virtual void RemoveServer (CorComponent cmp)
        {
            m_servers.Remove(cmp);
        }

        // called from client to queue request
        public virtual void SendRequest (CorCmpMessageRequest msg)
        {
            try
            {
                lock (m_clientRequestQueue)
                {
                    // The check is Count > MAX_QUEUE_LENGTH, so with 1000 queued a message is
                    // still accepted, making 1001. The next message is dropped and never queued.
                    if (m_clientRequestQueue.Count > MAX_QUEUE_LENGTH)
                    {
                        if (!m_bClientRequestQueueOverrun)
                        {
                            // Don't write each msg to logfile if overrun lasts
                            if (LoggingApi.IsServiceErrorEnabled())
                                WriteServiceLog(ESeverity.ERROR, "Client request queue overrun");
                        }
                        m_bClientRequestQueueOverrun = true;
                    }
                    else
                    {
                        m_bClientRequestQueueOverrun = false;
                        m_clientRequestQueue.Enqueue (msg);
                    }
                }
            }
            catch (Exception e)
            {
                WriteServiceLogStartup (ESeverity.ERROR, "Exception in queue handling: " + e.Message);
            }
        }

        // called from master components cyclic to execute queued requests
        protected virtual CorCmpMessageRequest GetRequest()
        {
            try
            {
                // Returns null when the queue is empty. A queue exception is logged and then
                // rethrown to the caller, unlike in SendRequest.
                lock (m_clientRequestQueue)
                {
                    if (m_clientRequestQueue.Count > 0)
                    {
                        return m_clientRequestQueue.Dequeue();
                    }
                }
            }
            catch (Exception e)
            {
                WriteServiceLogStartup (ESeverity.ERROR, "Exception in queue handling: " + e.Message);
                throw;
            }
            return null;
        }

        // masters queue a response
        public virtual void SendResponse(CorCmpMessageResponse msg)
        {
            try
            {
                lock (m_serverResponseQueue)
                {
                    if (m_serverResponseQueue.Count > MAX_QUEUE_LENGTH)
                    {
                        // Unlike the request queue, this overrun error goes to the startup log
                        // without checking whether error logging is enabled.
                        if (!m_bServerResponseQueueOverrun)
                        {
                            // Don't write each msg to logfile if overrun lasts
                            WriteServiceLogStartup(ESeverity.ERROR, "Server response queue overrun");
                        }
                        m_bServerResponseQueueOverrun = true;
                    }
                    else
                    {
                        m_bServerResponseQueueOverrun = false;
                        m_serverResponseQueue.Enqueue(msg);
                    }
                }
            }
            catch (Exception e)
            {
                WriteServiceLogStartup(ESeverity.ERROR, "Exception in queue handling: " + e.Message);
            }
        }

        /// <summary>
        /// Follows the same null-on-empty and rethrow rules as GetRequest, for the response queue
        /// that servers fill.
        /// </summary>
        protected virtual CorCmpMessageResponse GetResponse()
        {
            try
            {
                lock (m_serverResponseQueue)
                {
                    if (m_serverResponseQueue.Count > 0)
                    {
                        return m_serverResponseQueue.Dequeue();
                    }
                }
            }
            catch (Exception e)
            {
                WriteServiceLogStartup (ESeverity.ERROR, "Exception in queue handling: " + e.Message);
                throw;
            }
            return null;
        }

        protected virtual void SendResponse2Clients(CorCmpMessageResponse msg, int hcDestinationId)
        {
            foreach (CorComponent cmp in m_clients)
            {
                // Example: hcDestinationId 0 reaches every client, while any other value reaches
                // only the clients whose GetHashCode equals it, which may be none. The same
                // message object is enqueued for each recipient.
                if (   hcDestinationId == HC_BROADCAST
                    || cmp.GetHashCode() == hcDestinationId)
                {
                    if (LoggingApi.IsServiceDebugEnabled())
                        WriteServiceLog (ESeverity.DEBUG, m_sComponent + " send response to " + cmp.m_sComponent + " msg: " + msg.GetMessage());
                    cmp.SendResponse(msg);
                }
            }
        }

        /// <summary>
        /// Every server gets the request in its own request queue, with no destination filter. If a
        /// server's queue is full, that server drops the request without telling this sender.
        /// </summary>
        protected virtual void SendRequest2Servers(CorCmpMessageRequest msg)
        {
            foreach (CorComponent cmp in m_servers)
            {
                if (LoggingApi.IsServiceDebugEnabled())
                    WriteServiceLog (ESeverity.DEBUG, m_sComponent + " send request to " + cmp.m_sComponent + " msg: " + msg.GetMessage());
                cmp.SendRequest(msg);
            }
        }
    }
}
