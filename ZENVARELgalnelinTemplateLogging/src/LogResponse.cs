using System;

namespace ZENVAREL.galnelin.Template.Logging
{
    /// <summary>
    /// One log entry as handed to the listeners.
    /// </summary>
    public class LogResponse
    {
        public DateTime Time;
        public bool IsCustomerLog;
        public ESeverity Severity;
        public string Machine;
        public string Component;
        public string Type;
        public string State;
        public string Text;
        public bool IsOverrun;

        /// <summary>
        /// Marks that entries queued before this one were dropped.
        /// </summary>
        public void SetOverrun()
        {
            IsOverrun = true;
        }
    }
}
