/*
 * Sends every service and customer log call through Write. Write maps the severity to a log4net
 * level and drops entries the logger's configured level rejects. It then logs each remaining entry
 * and hands it to every registered listener. The static constructor fetches both loggers and loads
 * log4net.config from the application base folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using log4net.Config;
using log4net.Core;

namespace ZENVAREL.galnelin.Template.Logging
{
    /// <summary>
    /// Static logging front end. The service log and the customer log are the log4net loggers
    /// "Service" and "Customer", configured by log4net.config beside the executable (files and
    /// levels); every registered listener gets every entry that passes the level check.
    /// </summary>
    public static class LoggingApi
    {
        /// <summary>
        /// Shared field values for callers; Basis puts LOG_TYPE_STARTUP into the type field of its
        /// startup lines.
        /// </summary>
        public static String LOG_SYSTEM = "System";
        public static String LOG_SUPERVISION = "Supervision";
        public static String LOG_TYPE_DEFAULT = "Default";
        public static String LOG_TYPE_STARTUP = "Startup";
        public static String LOG_STATE_NORMAL = "Normal";

        private static readonly ILog m_serviceLog;
        private static readonly ILog m_customerLog;
        private static readonly List<ILogListener> m_listeners = new List<ILogListener>();

        static LoggingApi()
        {
            m_serviceLog = LogManager.GetLogger(typeof(LoggingApi).Assembly, "Service");
            m_customerLog = LogManager.GetLogger(typeof(LoggingApi).Assembly, "Customer");
            // ConfigureAndWatch rereads log4net.config when the file changes, so levels and
            // outputs can change while the program runs.
            XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(typeof(LoggingApi).Assembly),
                new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
        }

        public static bool IsServiceDebugEnabled() { return m_serviceLog.IsDebugEnabled; }
        public static bool IsServiceInfoEnabled() { return m_serviceLog.IsInfoEnabled; }
        public static bool IsServiceWarningEnabled() { return m_serviceLog.IsWarnEnabled; }
        public static bool IsServiceErrorEnabled() { return m_serviceLog.IsErrorEnabled; }
        public static bool IsCustomerDebugEnabled() { return m_customerLog.IsDebugEnabled; }
        public static bool IsCustomerInfoEnabled() { return m_customerLog.IsInfoEnabled; }
        public static bool IsCustomerWarningEnabled() { return m_customerLog.IsWarnEnabled; }
        public static bool IsCustomerErrorEnabled() { return m_customerLog.IsErrorEnabled; }

        public static void AddListener(ILogListener listener)
        {
            lock (m_listeners)
            {
                m_listeners.Add(listener);
            }
        }

        public static void WriteServiceLog(ESeverity severity, string sMachine, string sComponent, string sType, string sState, string sText)
        {
            Write(m_serviceLog, false, severity, sMachine, sComponent, sType, sState, sText);
        }

        public static void WriteCustomerLog(ESeverity severity, string sMachine, string sComponent, string sType, string sState, string sText)
        {
            Write(m_customerLog, true, severity, sMachine, sComponent, sType, sState, sText);
        }

        private static void Write(ILog log, bool bCustomer, ESeverity severity, string sMachine, string sComponent, string sType, string sState, string sText)
        {
            // Any value other than Debug, Warning or Error maps to Level.Info. For example,
            // eWarning equals Warning and gives Level.Warn; eEMIDEBUG (4) also lands on Level.Info
            // here but is treated separately below.
            Level level = severity == ESeverity.Debug ? Level.Debug : severity == ESeverity.Warning ? Level.Warn
                : severity == ESeverity.Error ? Level.Error : Level.Info;
            // eEMIDEBUG skips this check and is logged at Level.Emergency, so a threshold of Error
            // or lower still lets it through.
            if (severity != ESeverity.eEMIDEBUG && !log.Logger.IsEnabledFor(level))
            {
                return;
            }
            LogResponse entry = new LogResponse();
            entry.Time = DateTime.Now;
            entry.IsCustomerLog = bCustomer;
            entry.Severity = severity;
            entry.Machine = sMachine;
            entry.Component = sComponent;
            entry.Type = sType;
            entry.State = sState;
            entry.Text = sText;
            // Example: severity Info for machine M1 writes "INFO     M1 | Core | Default | Normal
            // | started", with the level name padded to eight characters.
            log.Logger.Log(typeof(LoggingApi), severity == ESeverity.eEMIDEBUG ? Level.Emergency : level,
                string.Format("{0,-8} {1} | {2} | {3} | {4} | {5}", severity == ESeverity.eEMIDEBUG ? "EMIDEBUG" : level.Name, sMachine, sComponent, sType, sState, sText), null);
            // The list is copied under the lock so that listeners run without holding it. A
            // listener that throws stops the remaining ones, and the exception reaches the caller
            // of WriteServiceLog or WriteCustomerLog.
            ILogListener[] listeners;
            lock (m_listeners)
            {
                listeners = m_listeners.ToArray();
            }
            foreach (ILogListener listener in listeners)
            {
                listener.logNotification(entry);
            }
        }
    }
}
