/*
 * Runs X2FiForwarder.exe under Mono against the SSH server started by tests/servers/sshd.sh. It
 * checks that bytes sent to the forwarder's local port reach a target listener, that an empty
 * input line closes the tunnel, and that too few arguments log the usage text. The forwarder's log
 * is named after its local port, so each test deletes that file first.
 */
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
            // The target listens on a port the system picks, and that number becomes the
            // forwarder's remote port argument.
            TcpListener target = new TcpListener(IPAddress.Loopback, 0);
            target.Start();
            int iTargetPort = ((IPEndPoint)target.LocalEndpoint).Port;
            // FreePort closes its probe listener again, so the forwarder can bind that port.
            int iLocalPort = TestSupport.FreePort();
            string sLog = Path.Combine(TestSupport.BinDir, "X2FiForwarder" + iLocalPort + ".log");
            File.Delete(sLog);
            using (MonoProgram p = new MonoProgram("X2FiForwarder.exe", "x2fitest 127.0.0.1 " + iLocalPort + " localhost " + iTargetPort))
            {
                // The first line on the forwarder's standard input is sent before it reports the
                // client started.
                p.WriteLine("x2fi-Test1");
                p.WaitForLine("sshClient successfully started", 30);

                using (TcpClient client = new TcpClient("127.0.0.1", iLocalPort))
                {
                    client.GetStream().Write(Encoding.ASCII.GetBytes("ping"), 0, 4);
                    using (TcpClient served = target.AcceptTcpClient())
                    {
                        byte[] buf = new byte[4];
                        int iRead = 0;
                        // Read may return fewer bytes than asked for, so it repeats until all four
                        // have arrived.
                        while (iRead < 4)
                        {
                            iRead += served.GetStream().Read(buf, iRead, 4 - iRead);
                        }
                        Assert.Equal("ping", Encoding.ASCII.GetString(buf));
                    }
                }

                // An empty input line ends the forwarder.
                p.WriteLine("");
                // The log tells when the tunnel is closed; the process itself may linger a moment
                // in SSH.NET's threads after Main has returned.
                TestSupport.WaitFor(() => TestSupport.ReadShared(sLog).Contains("X2FiForwarder closed"), 20, "tunnel closed");
                Assert.Contains("sshClient successfully started", TestSupport.ReadShared(sLog));
                // Once the tunnel is closed, the local port refuses connections.
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", iLocalPort));
            }
            target.Stop();
        }

        [Fact]
        public void TooFewArgumentsLogsUsageAndExits()
        {
            string sLog = Path.Combine(TestSupport.BinDir, "X2FiForwarder4711.log");
            File.Delete(sLog);
            // Only three of the five expected arguments are given; the log name still follows the
            // local port 4711.
            using (MonoProgram p = new MonoProgram("X2FiForwarder.exe", "x2fitest 127.0.0.1 4711"))
            {
                Assert.True(p.m_process.WaitForExit(20000));
            }
            string sText = File.ReadAllText(sLog);
            Assert.Contains("Wrong number of arguments", sText);
            Assert.Contains("\"<user> <ipaddress> <localport> localhost <remoteport>\" expected!", sText);
        }
    }
}
