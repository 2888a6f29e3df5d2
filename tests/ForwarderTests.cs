using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Tests
{
    public class ForwarderTests
    {
        [Fact]
        public void ForwardsLocalPortToTargetOverSsh()
        {
            TestSupport.Server("sshd.sh", "start");
            TcpListener target = new TcpListener(IPAddress.Loopback, 0);
            target.Start();
            int iTargetPort = ((IPEndPoint)target.LocalEndpoint).Port;
            int iLocalPort = TestSupport.FreePort();
            string sLog = Path.Combine(TestSupport.BinDir, "X2FiForwarder" + iLocalPort + ".log");
            File.Delete(sLog);
            using (Process p = TestSupport.StartMono("X2FiForwarder.exe", "x2fitest 127.0.0.1 " + iLocalPort + " localhost " + iTargetPort))
            {
                p.StandardInput.WriteLine("x2fi-Test1");
                p.StandardInput.Flush();
                string sLine;
                while ((sLine = p.StandardOutput.ReadLine()) != null && !sLine.Contains("sshClient successfully started"))
                {
                }
                Assert.NotNull(sLine);

                using (TcpClient client = new TcpClient("127.0.0.1", iLocalPort))
                {
                    client.GetStream().Write(Encoding.ASCII.GetBytes("ping"), 0, 4);
                    using (TcpClient served = target.AcceptTcpClient())
                    {
                        byte[] buf = new byte[4];
                        int iRead = 0;
                        while (iRead < 4)
                        {
                            iRead += served.GetStream().Read(buf, iRead, 4 - iRead);
                        }
                        Assert.Equal("ping", Encoding.ASCII.GetString(buf));
                    }
                }

                p.StandardInput.WriteLine();
                // The log tells when the tunnel is closed; the process itself may linger a moment
                // in SSH.NET's threads after Main has returned.
                DateTime end = DateTime.Now.AddSeconds(20);
                while (!TestSupport.ReadShared(sLog).Contains("X2FiForwarder closed") && DateTime.Now < end)
                {
                    System.Threading.Thread.Sleep(100);
                }
                Assert.Contains("sshClient successfully started", TestSupport.ReadShared(sLog));
                Assert.Contains("X2FiForwarder closed", TestSupport.ReadShared(sLog));
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", iLocalPort));
                if (!p.WaitForExit(5000))
                {
                    p.Kill();
                }
            }
            target.Stop();
        }

        [Fact]
        public void TooFewArgumentsLogsUsageAndExits()
        {
            string sLog = Path.Combine(TestSupport.BinDir, "X2FiForwarder4711.log");
            File.Delete(sLog);
            using (Process p = TestSupport.StartMono("X2FiForwarder.exe", "x2fitest 127.0.0.1 4711"))
            {
                Assert.True(p.WaitForExit(20000));
            }
            string sText = File.ReadAllText(sLog);
            Assert.Contains("Wrong number of arguments", sText);
            Assert.Contains("\"<user> <ipaddress> <localport> localhost <remoteport>\" expected!", sText);
        }
    }
}
