/*
 * Opens an SSH session with credentials from the command line and standard input, then forwards a
 * loopback TCP port through it to a port on the server side. Every step is timestamped into a
 * per-port log file that is appended across runs. The password is the first line read from
 * standard input, and the tunnel stays up until a second line arrives.
 */
using System;
using Renci.SshNet;


namespace X2FiForwarder
{
    class Program
    {
        static void Main(string[] args)
        {
            string logFile;
            // The log name goes straight onto the base directory and takes the third argument as a
            // suffix, so "user host 8080 …" logs to X2FiForwarder8080.log, and fewer than three
            // arguments logs to X2FiForwarderNoArg3.log.
            logFile = AppDomain.CurrentDomain.BaseDirectory;
            logFile += @"X2FiForwarder";
            if (args.Length >= 3)
                logFile += @args[2];
            else
                logFile += @"NoArg3";
            logFile += @".log";
            // AppendText creates the file if needed and keeps earlier runs; the using block closes
            // it on every exit, including the early return for bad arguments.
            using (System.IO.StreamWriter logSw = System.IO.File.AppendText(logFile))
            {
                logSw.WriteLine("");
                logSw.WriteLine("");
                logSw.WriteLine("-------------------------------------------------");
                logSw.WriteLine(System.DateTime.Now.ToString() + ": X2FiForwarder started");
                logSw.WriteLine(System.DateTime.Now.ToString() + ": Arguments");
                logSw.Flush();
                // Arguments are joined with a trailing space each; the password is not among them,
                // so it never reaches the log.
                string argString = "";
                foreach (string arg in args)
                {
                    argString += arg;
                    argString += " ";
                }
                logSw.WriteLine(System.DateTime.Now.ToString() + ": " + argString);
                logSw.Flush();
                // first read cmd-line arguments
                String user = "";
                String host = "";
                String localport = "";
                String remotehost = "";
                String remoteport = "";
                // At least five arguments are required; any beyond the fifth are ignored.
                if (args.Length >= 5)
                {
                    user = args[0];
                    host = args[1];
                    localport = args[2];
                    remotehost = args[3];
                    remoteport = args[4];
                }
                else
                {
                    logSw.WriteLine(System.DateTime.Now.ToString() + ": Wrong number of arguments");
                    logSw.WriteLine(System.DateTime.Now.ToString() + ": \"<user> <ipaddress> <localport> localhost <remoteport>\" expected!");
                    logSw.WriteLine(System.DateTime.Now.ToString() + ": X2FiForwarder closed");
                    logSw.Flush();
                    return;
                }
                
                try
                {
                   
                    Console.WriteLine("Hello World");
                    logSw.WriteLine(System.DateTime.Now.ToString() + ": Waiting for pwd");
                    logSw.Flush();
                    var password = Console.ReadLine();
                    logSw.WriteLine(System.DateTime.Now.ToString() + ": Connect sshClient");
                    logSw.Flush();
                    var client = new SshClient(host, user, password);
                    // A one-minute keep-alive keeps an idle tunnel's session from timing out.
                    client.KeepAliveInterval = TimeSpan.FromMinutes(1);
                    client.Connect();
                    logSw.WriteLine(System.DateTime.Now.ToString() + ": ForwardedPortLocal");
                    logSw.Flush();
                    var port = new ForwardedPortLocal("127.0.0.1", UInt32.Parse(localport), "localhost",
                                                      UInt32.Parse(remoteport));
                    client.AddForwardedPort(port);
                    port.Start();
                    Console.WriteLine("\nsshClient successfully started");
                    logSw.WriteLine(System.DateTime.Now.ToString() + ": sshClient successfully started");
                    logSw.Flush();
                    // This blocks until another input line or end of input, then stops the port
                    // before disconnecting.
                    Console.ReadLine();
                    port.Stop();
                    client.Disconnect();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message + "\n\n" + e.StackTrace);
                    logSw.WriteLine(System.DateTime.Now.ToString() + ": exception: " +  e.Message + "\n\n" + e.StackTrace);
                    logSw.Flush();
                }

                // Reached both after a normal shutdown and after a caught exception.
                logSw.WriteLine(System.DateTime.Now.ToString() + ": X2FiForwarder closed");
                logSw.Flush();
            }
        }
    }
}
