/*
 * Starts X2FiConsoleApp.exe and SynchronizerService.exe under Mono and drives them through
 * arguments, trigger files in the EMS folder and lines on standard input. Progress is judged from
 * their printed lines, from the files that synchronisation produces, and from the write time of
 * SynchronizerAlive.txt as read by AliveTime.
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The X2Fi console program (006) and the service host, started as a user starts them.
    /// </summary>
    public class ProgramTests
    {
        static string NewEms(string sName)
        {
            TestSupport.WriteBeside("SynchronizerConfiguration.xml", CoreTests.FAST_SETTINGS);
            return EmsConfigurationTests.CopySampleEms(sName);
        }

        static DateTime AliveTime(string sEms)
        {
            string sAlive = Path.Combine(sEms, "SynchronizerAlive.txt");
            // MinValue marks an alive file not yet written, and later times are compared against
            // it.
            return File.Exists(sAlive) ? File.GetLastWriteTime(sAlive) : DateTime.MinValue;
        }

        /// <summary>
        /// Places a trigger file and waits for its answer; the trigger is gone by then.
        /// </summary>
        static void Trigger(string sEms, string sPrefix)
        {
            // For prefix XFiStop. the trigger is XFiStop.1 and the answer XFiStop.Response.1; an
            // old answer is deleted first so it is not taken for this one.
            string sResponse = Path.Combine(sEms, sPrefix + "Response.1");
            File.Delete(sResponse);
            File.WriteAllText(Path.Combine(sEms, sPrefix + "1"), "");
            TestSupport.WaitForText(sResponse, "OK", 20, sPrefix + " answered");
            Assert.False(File.Exists(Path.Combine(sEms, sPrefix + "1")));
        }

        [Fact]
        public void X2FiRunsTheEngineOnItsEmsFolderUntilClosed()
        {
            string sEms = NewEms("x2fi-run");
            using (MonoProgram x2fi = new MonoProgram("X2FiConsoleApp.exe", sEms + " 1"))
            {
                x2fi.WaitForLine("Start E63 Engine for station = 1 Path = " + sEms, 20);
                string sVisible = Path.Combine(sEms, "machines", "M1", "VISIBLE", "Mould1");
                TestSupport.WaitFor(() => Directory.Exists(Path.GetDirectoryName(sVisible)), 20, "machine folders");
                // A part set dropped into the machine's VISIBLE folder must show up under SYNC.
                Directory.CreateDirectory(sVisible);
                File.WriteAllText(Path.Combine(sVisible, "Mould1.dat"), "set 1");
                TestSupport.WaitFor(() => File.Exists(Path.Combine(sEms, "machines", "M1", "SYNC", "Mould1", "Mould1.dat")), 30, "part set synchronised");
                TestSupport.WaitFor(() => AliveTime(sEms) != DateTime.MinValue, 20, "alive file written");

                Trigger(sEms, "XFiClose.");
                Assert.True(x2fi.m_process.WaitForExit(30000));
                Assert.Equal(1, x2fi.CountLines("Stop E63 Engine for station = 1"));
            }
            // An EMS folder that does not exist ends the program with an error.
            using (MonoProgram x2fi = new MonoProgram("X2FiConsoleApp.exe", Path.Combine(TestSupport.BinDir, "no-ems") + " 1"))
            {
                // This WaitForExit also waits for the end of the output, so CountLines sees every
                // line.
                Assert.True(x2fi.WaitForExit(30000));
                Assert.Equal(1, x2fi.CountLines("ERROR: FiMain: "));
                Assert.Equal(1, x2fi.m_process.ExitCode);
            }
        }

        [Fact]
        public void X2FiAnswersTheRemoteControlFiles()
        {
            string sEms = NewEms("x2fi-remote");
            using (MonoProgram x2fi = new MonoProgram("X2FiConsoleApp.exe", sEms + " 1"))
            {
                TestSupport.WaitFor(() => AliveTime(sEms) != DateTime.MinValue, 30, "engine running");

                // A start while started is answered and ignored.
                Trigger(sEms, "XFiStart.");
                Trigger(sEms, "XFiStop.");
                x2fi.WaitForLine("XFiStop received", 10);
                Assert.Equal(0, x2fi.CountLines("XFiStart received"));
                // After 2 seconds for the stop to settle, the alive time must not change over
                // another 3 seconds.
                System.Threading.Thread.Sleep(2000);
                DateTime stopped = AliveTime(sEms);
                System.Threading.Thread.Sleep(3000);
                Assert.Equal(stopped, AliveTime(sEms));

                Trigger(sEms, "XFiStart.");
                x2fi.WaitForLine("XFiStart received", 10);
                TestSupport.WaitFor(() => AliveTime(sEms) > stopped, 30, "engine running again");

                Trigger(sEms, "XFiRestart.");
                x2fi.WaitForLine("XFiRestart received", 10);
                // The alive time at the restart is the baseline that the next write must exceed.
                DateTime restarted = AliveTime(sEms);
                TestSupport.WaitFor(() => AliveTime(sEms) > restarted, 30, "engine running after restart");

                Trigger(sEms, "XFiClearTraybar.");
                x2fi.WaitForLine("XFiClearTraybar received, ignore!", 10);

                // This trigger's name holds a machine id and a number instead of the 1 that
                // Trigger adds, so it is placed by hand.
                File.WriteAllText(Path.Combine(sEms, "XFiLog.M1.17"), "");
                TestSupport.WaitFor(() => File.Exists(Path.Combine(sEms, "XFiLog.Response.1")), 20, "XFiLog answered");
                x2fi.WaitForLine("Enable test via remote control file was successfully", 10);
                Assert.False(File.Exists(Path.Combine(sEms, "XFiLog.M1.17")));

                Trigger(sEms, "XFiClose.");
                Assert.True(x2fi.m_process.WaitForExit(30000));
            }
        }

        [Fact]
        public void ServiceHostStartsRestartsInItsWindowAndStopsOnInput()
        {
            string sEms = EmsConfigurationTests.CopySampleEms("service");
            // Deleting the persistence leaves no earlier restart stamped, so one restart falls due
            // in the window.
            TestSupport.WriteBeside("SynchronizerConfiguration.xml", CoreTests.RestartWindowSettings(sEms));
            File.Delete(Path.Combine(TestSupport.BinDir, "SynchronizerPersistence.xml"));
            using (MonoProgram service = new MonoProgram("SynchronizerService.exe", ""))
            {
                service.WaitForLine("Class CorComponentSystem created and thread started.", 30);
                service.WaitForLine("Class CorComponentSystem thread restarted.", 30);
                TestSupport.WaitFor(() => AliveTime(sEms) != DateTime.MinValue, 30, "core running");
                // Three more seconds give room for a second restart, which the count below must
                // not find.
                System.Threading.Thread.Sleep(3000);
                service.WriteLine("");
                service.WaitForLine("Class CorComponentSystem thread stopped.", 30);
                Assert.True(service.m_process.WaitForExit(30000));
                // Once per window.
                Assert.Equal(1, service.CountLines("thread restarted"));
            }
            // The restart is stamped in SynchronizerPersistence.xml, which is then removed for
            // later tests.
            Assert.Contains("LastSchedulerRestart", File.ReadAllText(Path.Combine(TestSupport.BinDir, "SynchronizerPersistence.xml")));
            File.Delete(Path.Combine(TestSupport.BinDir, "SynchronizerPersistence.xml"));
        }
    }
}
