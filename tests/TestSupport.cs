using System;
using System.Diagnostics;
using System.IO;

// The tests share the files beside the test assembly and the program's singletons.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Scratch folders, the test servers under tests/servers and programs started under Mono as a
    /// user starts them.
    /// </summary>
    static class TestSupport
    {
        public static string NewDir(string sName)
        {
            string sDir = Path.Combine(Path.GetTempPath(), "zenvarel-tests", sName + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(sDir);
            return sDir;
        }

        /// <summary>
        /// Writes a settings file beside the test assembly, where the program reads it.
        /// </summary>
        public static void WriteBeside(string sFileName, string sText)
        {
            File.WriteAllText(Path.Combine(BinDir, sFileName), sText);
        }

        /// <summary>
        /// Forgets the synchronizer settings read so far, as a new start of the program does.
        /// </summary>
        public static void ForgetSynchronizerSettings()
        {
            typeof(ZENVAREL.galnelin.Template.ConfigurationApp.ConfigurationApi)
                .GetField("m_configurationApi", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, null);
        }

        /// <summary>
        /// Reads a file that a program may still hold open for writing.
        /// </summary>
        public static string ReadShared(string sPath)
        {
            using (StreamReader reader = new StreamReader(new FileStream(sPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        public static int FreePort()
        {
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int iPort = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return iPort;
        }

        public static string BinDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// Runs tests/servers/&lt;script&gt; with the given argument and fails on a non-zero exit.
        /// </summary>
        public static void Server(string sScript, string sArg)
        {
            string sPath = Path.GetFullPath(Path.Combine(BinDir, "..", "..", "..", "servers", sScript));
            using (Process p = Process.Start(new ProcessStartInfo("bash", "\"" + sPath + "\" " + sArg) { UseShellExecute = false }))
            {
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    throw new Exception(sScript + " " + sArg + " failed: " + p.ExitCode);
                }
            }
        }

        /// <summary>
        /// Starts a program of the build under Mono with MONO_IOMAP=all, its standard streams
        /// redirected.
        /// </summary>
        public static Process StartMono(string sExe, string sArgs)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, sExe) + "\" " + sArgs);
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }
    }
}
