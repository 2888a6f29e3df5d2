/*
 * Writes the viewer library's log entries into the program's service log through one shared
 * ViewerLogger instance, and LogFormat builds the entry text. Each Log method first asks
 * LoggingApi whether its level is enabled and only then passes the text to Write. Write adds the
 * fixed fields, so callers supply just the severity and the text.
 */
using ZENVAREL.galnelin.Template.Logging;

namespace Zenvarel.Okapi.Logger.Viewer
{
    /// <summary>
    /// Log of the viewer library, written to the service log of the program.
    /// </summary>
    public class ViewerLogger
    {
        private static readonly ViewerLogger m_instance = new ViewerLogger();

        public static ViewerLogger Instance
        {
            get { return m_instance; }
        }

        public void LogDebug(string sText)
        {
            // The level is checked before writing, so a disabled level makes no log call, though
            // the caller has already built the text.
            if (LoggingApi.IsServiceDebugEnabled()) Write(ESeverity.Debug, sText);
        }

        public void LogInfo(string sText)
        {
            if (LoggingApi.IsServiceInfoEnabled()) Write(ESeverity.Info, sText);
        }

        public void LogWarn(string sText)
        {
            if (LoggingApi.IsServiceWarningEnabled()) Write(ESeverity.Warning, sText);
        }

        public void LogError(string sText)
        {
            if (LoggingApi.IsServiceErrorEnabled()) Write(ESeverity.Error, sText);
        }

        private void Write(ESeverity severity, string sText)
        {
            // Every entry shares the system, the source "Viewer", the default type and the normal
            // state; only the severity and the text vary.
            LoggingApi.WriteServiceLog(severity, LoggingApi.LOG_SYSTEM, "Viewer", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL, sText);
        }
    }

    /// <summary>
    /// Text of a viewer log entry.
    /// </summary>
    public static class LogFormat
    {
        /// <summary>"method: message [detail, ...]"</summary>
        public static string Message(string sMessage, string sMethod, params string[] saDetails)
        {
            // Message("open failed", "Start", "M1", "x") gives "Start: open failed [M1, x]".
            return sMethod + ": " + sMessage + Details(saDetails);
        }

        /// <summary>"Exception: text [detail, ...]"</summary>
        public static string Exception(string sText, params string[] saDetails)
        {
            return "Exception: " + sText + Details(saDetails);
        }

        private static string Details(string[] saDetails)
        {
            // Null or no details add nothing, so Message("done", "Stop") gives "Stop: done" with
            // no brackets.
            return saDetails == null || saDetails.Length == 0 ? "" : " [" + string.Join(", ", saDetails) + "]";
        }
    }
}
