/*
 * Tests the synchronizer's and the watchdog's settings stores. Each test writes an XML file beside
 * the test binaries and drops the cached singleton, so that the next GetSingleton reads the files
 * again. It then checks per-machine values and that a persistence item survives such a reload. At
 * the end it deletes the files and drops the cache again, so a later test starts from the
 * defaults.
 */
using System.IO;
using Xunit;
using Sync = ZENVAREL.galnelin.Template.ConfigurationApp;
using Watchdog = ZENVAREL.galnelin.Watchdog.Configuration;

namespace Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void SynchronizerSettingsAreReadPerMachineAndPersisted()
        {
            // M8 has no entry of its own and must get StationId 3 from the MachineIdAll entry,
            // while M7's entry sets only its wait time.
            TestSupport.WriteBeside("SynchronizerConfiguration.xml",
                "<CfgModel><Machines>" +
                "<CfgModelMachine><MachineId>MachineIdAll</MachineId><General><StationId>3</StationId></General></CfgModelMachine>" +
                "<CfgModelMachine><MachineId>M7</MachineId><General><StartupWaitTime_sec>2</StartupWaitTime_sec></General></CfgModelMachine>" +
                "</Machines></CfgModel>");
            // Deleting the file first means that the persistence data starts without items left by
            // an earlier run.
            File.Delete(Path.Combine(TestSupport.BinDir, "SynchronizerPersistence.xml"));
            // Without this step GetSingleton would return the instance built from whatever file an
            // earlier test left.
            TestSupport.ForgetSynchronizerSettings();
            Sync.ConfigurationApi api = Sync.ConfigurationApi.GetSingleton();
            Assert.Equal(2u, api.GetMachineConfiguration("M7").General.StartupWaitTime_sec);
            Assert.Equal("3", api.GetMachineConfiguration("M8").General.StationId);

            // The item must still be there after the reload below, so it has to reach the
            // persistence file and not only memory.
            api.SetPersistenceItemAndWrite("LastSchedulerRestart", "stamp");
            TestSupport.ForgetSynchronizerSettings();
            Assert.Equal("stamp", Sync.ConfigurationApi.GetSingleton().GetPersistenceData().GetItemPersistenceData("LastSchedulerRestart").Value);

            // Removing both files and the cache leaves the next test with the defaults.
            File.Delete(Path.Combine(TestSupport.BinDir, "SynchronizerConfiguration.xml"));
            File.Delete(Path.Combine(TestSupport.BinDir, "SynchronizerPersistence.xml"));
            TestSupport.ForgetSynchronizerSettings();
        }

        [Fact]
        public void MissingOrBrokenSynchronizerSettingsGiveDefaults()
        {
            // With no file, the default StationId "*" applies to any machine.
            File.Delete(Path.Combine(TestSupport.BinDir, "SynchronizerConfiguration.xml"));
            TestSupport.ForgetSynchronizerSettings();
            Assert.Equal("*", Sync.ConfigurationApi.GetSingleton().GetMachineConfiguration("M1").General.StationId);

            // One unknown enum name rejects the whole file.
            TestSupport.WriteBeside("SynchronizerConfiguration.xml",
                "<CfgModel><Machines><CfgModelMachine><General><StationId>3</StationId></General>" +
                "<ExcludeMovingItemList><Items><CfgExcludeMovingItem><CompareType>Like</CompareType></CfgExcludeMovingItem></Items></ExcludeMovingItemList>" +
                "</CfgModelMachine></Machines></CfgModel>");
            TestSupport.ForgetSynchronizerSettings();
            // StationId 3 from the rejected file is ignored, so the result equals the no-file
            // default.
            Assert.Equal("*", Sync.ConfigurationApi.GetSingleton().GetMachineConfiguration("M1").General.StationId);

            File.Delete(Path.Combine(TestSupport.BinDir, "SynchronizerConfiguration.xml"));
            TestSupport.ForgetSynchronizerSettings();
        }

        [Fact]
        public void WatchdogSettingsAreReadAndPersisted()
        {
            // W1 has no entry of its own and takes SynchronizerName from the MachineIdAll entry.
            TestSupport.WriteBeside("WatchdogConfiguration.xml",
                "<CfgModel><Machines><CfgModelMachine><MachineId>MachineIdAll</MachineId>" +
                "<General><SynchronizerName>sync.exe</SynchronizerName></General></CfgModelMachine></Machines></CfgModel>");
            // The watchdog's persistence file is Persistence.xml, not the synchronizer's file
            // name.
            File.Delete(Path.Combine(TestSupport.BinDir, "Persistence.xml"));
            // The watchdog API drops its cache through its own ClearSingleton rather than through
            // TestSupport.
            Watchdog.ConfigurationApi.ClearSingleton();
            Watchdog.ConfigurationApi api = Watchdog.ConfigurationApi.GetSingleton();
            Assert.Equal("sync.exe", api.GetMachineConfiguration("W1").General.SynchronizerName);

            api.SetPersistenceItemAndWrite("LastKill", "stamp");
            Watchdog.ConfigurationApi.ClearSingleton();
            Assert.Equal("stamp", Watchdog.ConfigurationApi.GetSingleton().GetPersistenceData().GetItemPersistenceData("LastKill").Value);

            File.Delete(Path.Combine(TestSupport.BinDir, "WatchdogConfiguration.xml"));
            File.Delete(Path.Combine(TestSupport.BinDir, "Persistence.xml"));
            Watchdog.ConfigurationApi.ClearSingleton();
        }
    }
}
