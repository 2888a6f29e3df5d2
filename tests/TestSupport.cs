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

        /// <summary>
        /// Polls the condition until it holds; throws after the given time.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int iSeconds, string sWhat)
        {
            DateTime end = DateTime.Now.AddSeconds(iSeconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException(sWhat);
                }
                System.Threading.Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Waits until the file holds the text, so a file still being written is not read early.
        /// </summary>
        public static void WaitForText(string sFile, string sText, int iSeconds, string sWhat)
        {
            WaitFor(() => { try { return File.ReadAllText(sFile) == sText; } catch (IOException) { return false; } }, iSeconds, sWhat);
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
            Run("bash", "\"" + Path.GetFullPath(Path.Combine(BinDir, "..", "..", "..", "servers", sScript)) + "\" " + sArg, "");
        }

        /// <summary>
        /// Runs a command with the given standard input and fails on a non-zero exit.
        /// </summary>
        public static void Run(string sCommand, string sArgs, string sInput)
        {
            using (Process p = Process.Start(new ProcessStartInfo(sCommand, sArgs) { UseShellExecute = false, RedirectStandardInput = true }))
            {
                p.StandardInput.Write(sInput);
                p.StandardInput.Close();
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    throw new Exception(sCommand + " " + sArgs + " failed: " + p.ExitCode);
                }
            }
        }

    }

    /// <summary>
    /// A program of the build started under Mono with MONO_IOMAP=all, as the README starts it;
    /// its standard input is open and every line it prints is collected.
    /// </summary>
    class MonoProgram : IDisposable
    {
        public readonly Process m_process;
        private readonly System.Collections.Generic.List<string> m_lines = new System.Collections.Generic.List<string>();
        private readonly System.Threading.ManualResetEvent m_outputEnded = new System.Threading.ManualResetEvent(false);

        public MonoProgram(string sExe, string sArgs) : this(sExe, sArgs, false)
        {
        }

        /// <summary>
        /// With bDisplay the program runs under xvfb-run, for Windows Forms.
        /// </summary>
        public MonoProgram(string sExe, string sArgs, bool bDisplay)
        {
            string sMono = "mono \"" + Path.Combine(TestSupport.BinDir, sExe) + "\" " + sArgs;
            ProcessStartInfo psi = bDisplay ? new ProcessStartInfo("xvfb-run", "-a " + sMono) : new ProcessStartInfo("mono", sMono.Substring(5));
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            m_process = Process.Start(psi);
            m_process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    m_outputEnded.Set();
                    return;
                }
                lock (m_lines)
                {
                    m_lines.Add(e.Data);
                }
            };
            m_process.BeginOutputReadLine();
        }

        public void WriteLine(string sLine)
        {
            m_process.StandardInput.WriteLine(sLine);
            m_process.StandardInput.Flush();
        }

        public int CountLines(string sText)
        {
            lock (m_lines)
            {
                return m_lines.FindAll(l => l.Contains(sText)).Count;
            }
        }

        public void WaitForLine(string sText, int iSeconds)
        {
            TestSupport.WaitFor(() => CountLines(sText) > 0, iSeconds, "output \"" + sText + "\"");
        }

        /// <summary>
        /// Waits for the end of the program and of its output.
        /// </summary>
        public bool WaitForExit(int iMilliseconds)
        {
            return m_process.WaitForExit(iMilliseconds) && m_outputEnded.WaitOne(iMilliseconds);
        }

        public void Dispose()
        {
            if (!m_process.WaitForExit(5000))
            {
                m_process.Kill();
            }
            m_process.Dispose();
        }
    }
}
