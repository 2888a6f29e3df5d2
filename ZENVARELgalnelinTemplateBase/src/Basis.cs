using System;
using ZENVAREL.galnelin.Template.Logging;

namespace ZENVAREL.galnelin.Template.Base
{
    /// <summary>
    /// Base of the loggable objects: holds the machine (or system) id, the component name and the
    /// log type and state that every log line of the object carries.
    /// </summary>
    public class Basis
    {
        protected internal string m_sMachineId;
        protected internal string m_sComponent;
        protected string m_sLogType;
        protected string m_sLogState;

        public Basis(string sMachineId, string sComponent, string sLogType, string sLogState)
        {
            m_sMachineId = sMachineId;
            m_sComponent = sComponent;
            m_sLogType = sLogType;
            m_sLogState = sLogState;
        }

        public string GetMachineId()
        {
            return m_sMachineId;
        }

        public void WriteServiceLog(ESeverity severity, string sText)
        {
            LoggingApi.WriteServiceLog(severity, m_sMachineId, m_sComponent, m_sLogType, m_sLogState, sText);
        }

        public void WriteServiceLogStartup(ESeverity severity, string sText)
        {
            LoggingApi.WriteServiceLog(severity, m_sMachineId, m_sComponent, LoggingApi.LOG_TYPE_STARTUP, m_sLogState, sText);
        }

        public void WriteCustomerLog(ESeverity severity, string sText)
        {
            LoggingApi.WriteCustomerLog(severity, m_sMachineId, m_sComponent, m_sLogType, m_sLogState, sText);
        }

        public void WriteCustomerLogStartup(ESeverity severity, string sText)
        {
            LoggingApi.WriteCustomerLog(severity, m_sMachineId, m_sComponent, LoggingApi.LOG_TYPE_STARTUP, m_sLogState, sText);
        }

        /// <summary>
        /// Type, message and stack of an exception and of its inner exceptions, for a log line.
        /// </summary>
        public static string getExceptionDetails(Exception ex)
        {
            string sDetails = "";
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                sDetails += e.GetType().Name + ": " + e.Message + " " + e.StackTrace + " ";
            }
            return sDetails.Trim();
        }

        /// <summary>
        /// Local time text of a timestamp; DateTime.MinValue (never set) gives "-".
        /// </summary>
        public static string FormatAsLocalTime(DateTime time)
        {
            if (time == DateTime.MinValue)
            {
                return "-";
            }
            return time.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
