/*
 * Tests the facade: the service API's start, status, restart-window and stop messages, the command
 * lines and settings that name the EMS folder, and the log listener's queue. Tests that write
 * SynchronizerConfiguration.xml beside the assembly also clear the cached settings with
 * ForgetSynchronizerSettings, so the next use reads the new file, and they clear it again at the
 * end.
 */
using System;
using System.IO;
using Xunit;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Core;
using ZENVAREL.galnelin.Template.Facade;
using ZENVAREL.galnelin.Template.Logging;

namespace Tests
{
    public class FacadeTests
    {
        [Fact]
        public void ServiceApiStartsReportsRestartsAndStops()
        {
            string sEms = CoreTests.Ems;
            TestSupport.WriteBeside("SynchronizerConfiguration.xml", CoreTests.RestartWindowSettings(sEms));
            // With no stored persistence no restart is stamped yet, so the first check below can
            // report the window.
            File.Delete(Path.Combine(TestSupport.BinDir, "SynchronizerPersistence.xml"));
            TestSupport.ForgetSynchronizerSettings();

            Assert.Equal("Class CorComponentSystem created and thread started.", FacadeService.Start("V1.00.00"));
            try
            {
                CorStatus[] states;
                // Polls for up to 20 seconds until GetStatus reports exactly one state.
                TestSupport.WaitFor(() => { FacadeService.GetStatus(out states); return states.Length == 1; }, 20, "one state per machine");

                // The window holds now and no restart is stamped yet: once true, then false.
                Assert.True(FacadeService.IsRestartSynchronizerConditionActive());
                Assert.False(FacadeService.IsRestartSynchronizerConditionActive());
                TestSupport.ForgetSynchronizerSettings();
                // The cleared cache makes this read come from a freshly built instance, so the
                // LastSchedulerRestart stamp must have been stored.
                Assert.NotEqual("", ZENVAREL.galnelin.Template.ConfigurationApp.ConfigurationApi.GetSingleton().GetPersistenceData().GetItemPersistenceData("LastSchedulerRestart").Value);

                Assert.Equal("Class CorComponentSystem thread restarted.", FacadeService.Restart());
            }
            finally
            {
                // Stop runs in finally, so a failed assertion still ends the core thread before
                // later tests.
                Assert.Equal("Class CorComponentSystem thread stopped.", FacadeService.Stop());
            }
            // A second Stop only reports that the core is already stopped.
            Assert.Equal("Class CorComponentSystem already stopped.", FacadeService.Stop());
            File.Delete(Path.Combine(TestSupport.BinDir, "SynchronizerPersistence.xml"));
            TestSupport.ForgetSynchronizerSettings();
        }

        [Fact]
        public void CommandLineAndSettingsNameTheEmsFolder()
        {
            // The helper path follows the last environment path, wherever it stands.
            MFacCommandLine commandLine = new MFacCommandLine("7 /tmp/ems");
            Assert.Equal("7", commandLine.GetStationId());
            Assert.Equal("/tmp/ems\\", commandLine.GetXFiPath());
            // A quoted argument without spaces is one literal.
            commandLine = new MFacCommandLine(new[] { "\"/tmp/ems2\"", "8" }, "/app");
            Assert.Equal("/tmp/ems2\\", commandLine.GetEmsPath());
            Assert.Equal("8", commandLine.GetStationId());

            // A quoted EmsRoot of the settings is an absolute path.
            TestSupport.WriteBeside("SynchronizerConfiguration.xml", CoreTests.RestartWindowSettings("\"" + CoreTests.Ems + "\""));
            TestSupport.ForgetSynchronizerSettings();
            // The manager is built only for its effect on CfgStartOptions, whose EmsPath is
            // expected without quotes and without a trailing backslash.
            new MFacManager("V1.00.00");
            Assert.Equal(CoreTests.Ems, CfgStartOptions.GetSingleton().EmsPath);
            TestSupport.ForgetSynchronizerSettings();
        }

        [Fact]
        public void LogListenerHandsOnEntriesInOrderAndMarksAnOverrun()
        {
            MFacManager manager = new MFacManager(EmsConfigurationTests.CopySampleEms("listener"), "1", "V1.00.00");
            MFacLogListener listener = manager.GetLogListener();
            // Drains what the manager has logged so far, so only the entries written below are
            // read.
            while (listener.GetLogResponse() != null)
            {
            }
            LoggingApi.WriteServiceLog(ESeverity.Info, "M1", "Test", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL, "first");
            LoggingApi.WriteCustomerLog(ESeverity.Error, "M1", "Test", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL, "second");
            Assert.Equal("first", listener.GetLogResponse().Text);
            Assert.Equal("second", listener.GetLogResponse().Text);
            Assert.Null(listener.GetLogResponse());

            // Writes 1001 entries (i from 0 to 1000); the listener is expected to hand back only
            // the newest, flagged IsOverrun, and then nothing.
            for (int i = 0; i <= 1000; i++)
            {
                LoggingApi.WriteServiceLog(ESeverity.Info, "M1", "Test", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL, "entry " + i);
            }
            LogResponse restart = listener.GetLogResponse();
            Assert.Equal("entry 1000", restart.Text);
            Assert.True(restart.IsOverrun);
            Assert.Null(listener.GetLogResponse());
        }
    }
}
