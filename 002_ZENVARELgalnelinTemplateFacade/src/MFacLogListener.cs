using System;
using System.Collections;
using ZENVAREL.galnelin.Template.Logging;

// ReSharper disable once CheckNamespace
namespace ZENVAREL.galnelin.Template.Facade
{
    /// <summary>
    /// Logging listener for the WebService: Here, no file based LogBackend is used, instead the listener offers the
    /// logging message directly to the Webservice framework via GetLogResponse
    /// </summary>
    public class MFacLogListener : ILogListener
    {
        /// <summary>
        /// The queue also serves as its own lock and holds at most 1000 entries.
        /// </summary>
        protected Queue m_loggingQueue = new Queue();
        protected bool m_bIsQueueOverrun = false;

        /// <summary>
        /// Constructor of the listener. Registers itself.
        /// </summary>
        public MFacLogListener()
        {
            LoggingApi.AddListener(this);
        } // MFacLogListener

        /// <summary>
        /// Polling function to retrieve the next logentry
        /// </summary>
        /// <returns>logentry or null if not available</returns>
        public LogResponse GetLogResponse()
        {
            // Returns null when the queue is empty. Exceptions are logged and then rethrown to the
            // poller.
            try
            {
                lock (m_loggingQueue)
                {
                    if (m_loggingQueue.Count > 0)
                    {
                        return (LogResponse) m_loggingQueue.Dequeue();
                    }
                }
            }
            catch (Exception ex)
            {
                if (LoggingApi.IsServiceErrorEnabled())
                {
                    LoggingApi.WriteServiceLog(ESeverity.ERROR, "Unknown", "CorFacadeFake",
                        LoggingApi.LOG_TYPE_STARTUP, LoggingApi.LOG_STATE_NORMAL,
                        "Exception in queue handling: " + ex.Message);
                }

                throw;
            }

            return null;
        } // GetLogResponse

        /// <summary>
        /// Callback by the LoggingApi for every valid logging (depends on seriousity). Directly handover
        /// alls informations to the webservice framework 
        /// </summary>
        /// <param name="logResponse">single logging information</param>
        public void logNotification(LogResponse logResponse)
        {
            // Put the item into the queue
            lock (m_loggingQueue)
            {
                // When full, all queued entries are dropped and the new entry is flagged as
                // overrun, so the reader can see that entries were lost. The queue then holds just
                // that one entry.
                if (m_loggingQueue.Count < 1000)
                {
                    m_loggingQueue.Enqueue(logResponse);
                }
                else
                {
                    // Remove all objects from queue
                    m_loggingQueue.Clear();
                    logResponse.SetOverrun();
                    m_loggingQueue.Enqueue(logResponse);
                }
            }
        } // logNotification
    } // MFacLogListener
}
