/*
 * Checks that entries below the service log's level are dropped, while the others reach both the
 * log files and a registered ILogListener with severity, machine and type kept. A fresh GUID mark
 * in every text keeps entries from other tests, in the same shared files, from matching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.Logging;

namespace Tests
{
    public class LoggingTests
    {
        class Collector : ILogListener
        {
            public List<LogResponse> m_entries = new List<LogResponse>();

            public void logNotification(LogResponse logResponse)
            {
                m_entries.Add(logResponse);
            }
        }

        [Fact]
        public void EntriesReachFileAndListenerAboveTheLevel()
        {
            Collector collector = new Collector();
            LoggingApi.AddListener(collector);
            string sMark = Guid.NewGuid().ToString("N");
            Basis basis = new Basis("M1", "Tester", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL);

            // The shipped log4net.config sets the service log to INFO.
            Assert.False(LoggingApi.IsServiceDebugEnabled());
            // Debug is below INFO, so this entry reaches neither the listener nor Service.log.
            basis.WriteServiceLog(ESeverity.eDEBUG, "debug " + sMark);
            // The startup variant sets the type to LOG_TYPE_STARTUP, and SEVERITY_WARNING arrives
            // as ESeverity.Warning.
            basis.WriteServiceLogStartup(ESeverity.SEVERITY_WARNING, "warning " + sMark);
            basis.WriteCustomerLog(ESeverity.Info, "customer " + sMark);

            // Two entries arrive, the warning and the customer entry.
            Assert.Equal(2, collector.m_entries.FindAll(e => e.Text.Contains(sMark)).Count);
            LogResponse warning = collector.m_entries.Find(e => e.Text == "warning " + sMark);
            Assert.Equal(ESeverity.Warning, warning.Severity);
            Assert.Equal("M1", warning.Machine);
            Assert.Equal(LoggingApi.LOG_TYPE_STARTUP, warning.Type);

            string sService = TestSupport.ReadShared(Path.Combine(TestSupport.BinDir, "Service.log"));
            Assert.Contains("warning " + sMark, sService);
            Assert.DoesNotContain("debug " + sMark, sService);
            Assert.Contains("customer " + sMark, TestSupport.ReadShared(Path.Combine(TestSupport.BinDir, "Customer.log")));
        }
    }
}
