using System;
using System.IO;
using System.Threading;
using Xunit;
using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Core;

namespace Tests
{
    /// <summary>
    /// The core run in this process on one EMS folder, a copy of the sample: the supervision
    /// component is one per process and keeps the EMS folder of its first start.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// One machine entry of the synchronizer settings with short times, so that a test sees
        /// the machine work within seconds.
        /// </summary>
        static string FastMachine(string sMachineId, string sGeneral, string sMore)
        {
            return "<CfgModelMachine><MachineId>" + sMachineId + "</MachineId>" +
                "<General><StartupWaitTime_sec>1</StartupWaitTime_sec>" + sGeneral + "</General>" +
                "<PerformanceTuning><ComponentTimeSlice_ms>20</ComponentTimeSlice_ms><ComponentTickSolution_ms>100</ComponentTickSolution_ms></PerformanceTuning>" +
                "<ApplicationTiming><WaitStart_sec>1</WaitStart_sec><PartScanInterval_sec>1</PartScanInterval_sec><PingInterval_sec>1</PingInterval_sec>" +
                "<PingFailedIndicatorLimit>2</PingFailedIndicatorLimit><SupervisionItemsScanInterval_sec>1</SupervisionItemsScanInterval_sec>" +
                "<SupervisionItemsKeepAliveTimeout_sec>3</SupervisionItemsKeepAliveTimeout_sec><SupervisionItemsKeepAliveTriggerInterval_sec>1</SupervisionItemsKeepAliveTriggerInterval_sec></ApplicationTiming>" +
                sMore + "</CfgModelMachine>";
        }

        const string RECORDER = "<DataRecorderProperties><Active>true</Active><DataRecorderScanInterval_sec>1</DataRecorderScanInterval_sec>" +
            "<DataRecorderScanInterval_CC200_CheckIfActive_sec>1</DataRecorderScanInterval_CC200_CheckIfActive_sec><Wait4CSVReadyTime_sec>1</Wait4CSVReadyTime_sec></DataRecorderProperties>";

        /// <summary>
        /// Settings for every machine of the test EMS folder (see Ems): M2 and M4 record data,
        /// M3 keeps its part data under the SFTP test folder. M1 and the supervision start at
        /// once (WaitStart_sec 0), the others after 1 s.
        /// </summary>
        public static readonly string FAST_SETTINGS = "<CfgModel><Machines>" + FastMachine("MachineIdAll", "", "").Replace("<WaitStart_sec>1<", "<WaitStart_sec>0<") +
            FastMachine("M2", "", RECORDER) + FastMachine("M3", "<CC300sFtpRoot>" + TransferTests.SFTP_ROOT + "</CC300sFtpRoot>", "") +
            FastMachine("M4", "", RECORDER) + "</Machines></CfgModel>";

        /// <summary>
        /// FAST_SETTINGS on the given EMS folder and station 1, with a daily restart window that
        /// began this minute.
        /// </summary>
        public static string RestartWindowSettings(string sEms)
        {
            DateTime now = DateTime.Now;
            return FAST_SETTINGS.Replace("<General>", "<General><EmsRoot>" + sEms + "</EmsRoot><StationId>1</StationId>").Replace("</ApplicationTiming>",
                "</ApplicationTiming><TimingRestartSynchronizer><Hours>" + now.Hour + "</Hours><Minutes>" + now.Minute +
                "</Minutes><SampleRate_sec>1</SampleRate_sec><TimeSpan_sec>180</TimeSpan_sec></TimingRestartSynchronizer>");
        }

        static string m_sEms;

        /// <summary>
        /// The EMS folder of every core started in this process.
        /// </summary>
        public static string Ems
        {
            get
            {
                if (m_sEms == null)
                {
                    m_sEms = EmsConfigurationTests.CopySampleEms("core");
                    File.AppendAllText(Path.Combine(m_sEms, "machine.ini"), TransferTests.MACHINES);
                    File.AppendAllText(Path.Combine(m_sEms, "port.ini"), TransferTests.PORTS);
                }
                return m_sEms;
            }
        }

        /// <summary>
        /// Starts the core for the machine of one station of the test EMS folder.
        /// </summary>
        public static CorComponentSystem StartCore(string sStationId)
        {
            TestSupport.WriteBeside("SynchronizerConfiguration.xml", FAST_SETTINGS);
            TestSupport.ForgetSynchronizerSettings();
            CfgStartOptions.GetSingleton().EmsPath = Ems;
            CfgStartOptions.GetSingleton().StationId = sStationId;
            CorComponentSystem system = new CorComponentSystem("V1.00.00");
            system.StartThread();
            TestSupport.WaitFor(() => system.IsThreadStarted(), 20, "core started");
            return system;
        }

        /// <summary>
        /// Stops the core and forgets its machines' supervision items, as the end of the program
        /// does, so that a core started next for another station is not held up by them.
        /// </summary>
        public static void StopCore(CorComponentSystem system)
        {
            string sMachineId = system.GetFirstMachineId();
            system.StopThread();
            TestSupport.WaitFor(() => system.IsThreadStopped(), 20, "core stopped");
            foreach (string sItem in new string[] { "_Sync", "_Visible", "_DataRecorder" })
            {
                CorComponentSupervision.GetSingleton().UnregisterSupervisonItem(sMachineId + sItem);
            }
        }

        /// <summary>
        /// A path in the working folder of machine M1.
        /// </summary>
        static string Machine(params string[] saParts)
        {
            return MachinePath("M1", Path.Combine(saParts));
        }

        public static string MachinePath(string sMachineId, string sPath)
        {
            return Path.Combine(Ems, "machines", sMachineId, sPath);
        }

        [Fact]
        public void KeepsPartDataInStepOverLocalFolders()
        {
            CorComponentSystem system = StartCore("1");
            try
            {
                Directory.CreateDirectory(Machine("VISIBLE", "Mould1"));
                File.WriteAllText(Machine("VISIBLE", "Mould1", "Mould1.dat"), "set 1");
                TestSupport.WaitForText(Machine("SYNC", "Mould1", "Mould1.dat"), "set 1", 30, "part set copied to Sync");

                File.WriteAllText(Machine("VISIBLE", "Mould1", "Mould1.dat"), "set 2");
                Directory.SetLastWriteTime(Machine("VISIBLE", "Mould1"), DateTime.Now.AddMinutes(1));
                TestSupport.WaitFor(() => File.ReadAllText(Machine("SYNC", "Mould1", "Mould1.dat")) == "set 2", 30, "changed part set copied again");

                Directory.Delete(Machine("VISIBLE", "Mould1"), true);
                TestSupport.WaitFor(() => !Directory.Exists(Machine("SYNC", "Mould1")), 30, "removed part set removed from Sync");

                // A set in Sync that did not come from Visible does not belong there.
                Directory.CreateDirectory(Machine("SYNC", "Stray"));
                File.WriteAllText(Machine("SYNC", "Stray", "Stray.dat"), "foreign");
                TestSupport.WaitFor(() => File.Exists(Machine("PARTS", "Stray", "Stray.dat")), 30, "stray set moved to quarantine");
                Assert.False(Directory.Exists(Machine("SYNC", "Stray")));
            }
            finally
            {
                StopCore(system);
            }
        }

        [Fact]
        public void AliveFileIsWrittenUntilAnItemMissesItsKeepAlive()
        {
            CorComponentSystem system = StartCore("1");
            try
            {
                string sAlive = Path.Combine(m_sEms, "SynchronizerAlive.txt");
                DateTime start = DateTime.Now;
                TestSupport.WaitFor(() => File.Exists(sAlive) && File.GetLastWriteTime(sAlive) > start.AddSeconds(1), 20, "alive file rewritten");

                CorComponentSupervision.GetSingleton().RegisterSupervisionItem("Test_Silent");
                CorComponentSupervision.GetSingleton().ActivateSupervisonItem("Test_Silent", true);
                // It fails from the third scan after its keep-alive timeout (3 s).
                Thread.Sleep(8000);
                DateTime stale = File.GetLastWriteTime(sAlive);
                Thread.Sleep(3000);
                Assert.Equal(stale, File.GetLastWriteTime(sAlive));
            }
            finally
            {
                CorComponentSupervision.GetSingleton().UnregisterSupervisonItem("Test_Silent");
                StopCore(system);
            }
        }

        static void Iptables(string sAction)
        {
            TestSupport.Run("iptables", sAction + " OUTPUT -d 127.0.0.9 -p icmp -j DROP", "");
        }

        [Fact]
        public void MachineGoesOfflineWithoutPingAndComesBack()
        {
            CorComponentSystem system = StartCore("1");
            CfgItemValue address = ((CfgPortAttributes)CfgConfiguration.GetSingleton(m_sEms).GetPortDictionary().GetChilds()[0]).GetItemValue(ECfgItemId.ip_address);
            try
            {
                TestSupport.WaitFor(() => system.GetMachinesStatusOverview()[0].GetStatusText().StartsWith("Scan"), 20, "machine scanning");
                // 127.0.0.9 is a loopback address whose echo requests are dropped here.
                Iptables("-I");
                address.SetAsString("127.0.0.9");
                TestSupport.WaitFor(() => system.GetMachinesStatusOverview()[0].GetStatusText() == "Offline", 30, "machine offline");
                Iptables("-D");
                TestSupport.WaitFor(() => system.GetMachinesStatusOverview()[0].GetStatusText() != "Offline", 30, "machine back online");
            }
            finally
            {
                try { Iptables("-D"); } catch (Exception) { }
                address.SetAsString("127.0.0.1");
                StopCore(system);
            }
        }

        [Fact]
        public void StatusDescribesTheMachineAndTheCoreRestarts()
        {
            CorComponentSystem system = StartCore("1");
            TestSupport.WaitFor(() => system.GetFirstMachineId() == "M1", 20, "machine started");
            Assert.Equal("", system.GetNextMachineId());
            Assert.Equal("Press 1", system.GetMachineName("M1"));
            Assert.Equal("Unknown", system.GetMachineName("M9"));
            CorStatus[] states = system.GetMachineStates();
            Assert.Single(states);
            Assert.Equal("M1", states[0].m_sMachineId);
            Assert.Single(system.GetSystemsStatusOverview());
            Assert.Equal("M1", system.GetMachinesStatusOverview()[0].GetDescription());

            StopCore(system);
            Assert.Equal("", system.GetFirstMachineId());
            system.StartThread();
            try
            {
                TestSupport.WaitFor(() => system.GetFirstMachineId() == "M1", 20, "machine started again");
                TestSupport.WaitFor(() => system.GetMachinesStatusOverview()[0].GetStatusText().StartsWith("Scan"), 20, "machine scanning again");
            }
            finally
            {
                StopCore(system);
            }
        }
    }
}
