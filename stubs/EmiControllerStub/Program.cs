// STAND-IN: the machine controller's EMI file service (TCP, XML messages ending with byte 25), which
// is a device not available here. It serves a local folder: a controller path such as
// master:///var/lib/x/data/a.partdata is the file <root>/var/lib/x/data/a.partdata. Parameter values
// come from <root>/parameters.txt (lines uri=value); none of them has a phrase text.
// Usage: EmiControllerStub.exe <port> <root folder> <user> <password>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace EmiControllerStub
{
    class Program
    {
        const int PART_SIZE = 10240;
        const string DECLARATION = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n";

        static string m_sRoot;
        static string m_sUser;
        static string m_sPassword;

        static void Main(string[] args)
        {
            m_sRoot = args[1];
            m_sUser = args[2];
            m_sPassword = args[3];
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("EMI controller stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                bool bLoggedIn = false;
                Send(stream, "<connectionAccepted/>");
                MemoryStream request = new MemoryStream();
                int iByte;
                while ((iByte = stream.ReadByte()) >= 0)
                {
                    if (iByte != 25)
                    {
                        request.WriteByte((byte)iByte);
                        continue;
                    }
                    string sReply;
                    try
                    {
                        sReply = Answer(XDocument.Parse(Encoding.UTF8.GetString(request.ToArray())).Root, ref bLoggedIn);
                    }
                    catch (Exception ex)
                    {
                        sReply = Error(ex.Message);
                    }
                    Send(stream, sReply);
                    request.SetLength(0);
                }
            }
        }

        static void Send(NetworkStream stream, string sXml)
        {
            byte[] data = Encoding.UTF8.GetBytes(DECLARATION + sXml);
            stream.Write(data, 0, data.Length);
            stream.WriteByte(25);
        }

        static string Error(string sReason)
        {
            return new XElement("errorResponse", new XAttribute("reason", sReason)).ToString();
        }

        static string Answer(XElement request, ref bool bLoggedIn)
        {
            string sName = request.Name.LocalName;
            if (sName == "loginRequest")
            {
                bLoggedIn = (string)request.Attribute("username") == m_sUser && (string)request.Attribute("password") == m_sPassword;
                return bLoggedIn ? "<loginResponse/>" : "<loginRefused reason=\"wrong user name or password\"/>";
            }
            if (!bLoggedIn)
            {
                return Error("not logged in");
            }
            string sPath = (string)request.Attribute("path");
            switch (sName)
            {
                case "logoutRequest":
                    bLoggedIn = false;
                    return "<logoutResponse/>";
                case "FileServiceListPathsRequest":
                    return new XElement("FileServiceListPathsResponse", new XAttribute("path", sPath),
                        Directory.GetFileSystemEntries(Local(sPath)).OrderBy(s => s).Select(s =>
                            new XElement("item", new XAttribute("path", sPath.TrimEnd('/') + "/" + Path.GetFileName(s))))).ToString();
                case "FileServiceReadFileAttributesRequest":
                    return Attributes(sPath);
                case "FileServiceReadRequest":
                    {
                        byte[] content = File.ReadAllBytes(Local(sPath));
                        int iPart = int.Parse((string)request.Attribute("partIndex"));
                        int iParts = Math.Max(1, (content.Length + PART_SIZE - 1) / PART_SIZE);
                        int iOffset = iPart * PART_SIZE;
                        string sData = Convert.ToBase64String(content, iOffset, Math.Max(0, Math.Min(PART_SIZE, content.Length - iOffset)));
                        return new XElement("FileServiceReadResponse", new XAttribute("path", sPath), new XAttribute("partIndex", iPart),
                            new XAttribute("numberOfParts", iParts), new XAttribute("base64Data", sData)).ToString();
                    }
                case "FileServiceWriteRequest":
                    {
                        byte[] part = Convert.FromBase64String((string)request.Attribute("base64Data"));
                        FileMode mode = (string)request.Attribute("partIndex") == "0" ? FileMode.Create : FileMode.Append;
                        using (FileStream file = new FileStream(Local(sPath), mode))
                        {
                            file.Write(part, 0, part.Length);
                        }
                        return new XElement("FileServiceWriteResponse", new XAttribute("path", sPath)).ToString();
                    }
                case "FileServiceDeleteRequest":
                    if (!File.Exists(Local(sPath)))
                    {
                        return Error("no such file: " + sPath);
                    }
                    File.Delete(Local(sPath));
                    return new XElement("FileServiceDeleteResponse", new XAttribute("path", sPath)).ToString();
                case "getParameterValuesRequest":
                    return new XElement("getParameterValuesResponse", new XElement("parameters",
                        request.Descendants("parameter").Select(p => new XElement("parameter", new XAttribute("uri", (string)p.Attribute("uri")),
                            new XAttribute("parameterValue", Parameter((string)p.Attribute("uri"))), new XAttribute("parameterType", "string"))))).ToString();
                case "getParameterPhraseRequest":
                    {
                        string sUri = (string)request.Attribute("uri");
                        return new XElement("getParameterPhraseResponse", new XAttribute("uri", Parameter(sUri) == null ? "" : sUri)).ToString();
                    }
            }
            return Error("unknown request " + sName);
        }

        /// <summary>
        /// The local file of a controller path (master:///a/b gives root/a/b).
        /// </summary>
        static string Local(string sPath)
        {
            string sAbsolute = sPath.Substring(sPath.IndexOf("://") + 3);
            return Path.Combine(m_sRoot, sAbsolute.TrimStart('/'));
        }

        /// <summary>
        /// The value of a parameter in parameters.txt, or null when it is not there.
        /// </summary>
        static string Parameter(string sUri)
        {
            string sFile = Path.Combine(m_sRoot, "parameters.txt");
            string sLine = File.Exists(sFile) ? File.ReadAllLines(sFile).FirstOrDefault(l => l.StartsWith(sUri + "=")) : null;
            return sLine == null ? null : sLine.Substring(sUri.Length + 1);
        }

        static string Attributes(string sPath)
        {
            string sLocal = Local(sPath);
            bool bDirectory = Directory.Exists(sLocal);
            if (!bDirectory && !File.Exists(sLocal))
            {
                return new XElement("FileServiceReadFileAttributesResponse", new XAttribute("path", "---")).ToString();
            }
            FileSystemInfo info = bDirectory ? (FileSystemInfo)new DirectoryInfo(sLocal) : new FileInfo(sLocal);
            string sPermissions = "OWNER_READ" + ((info.Attributes & FileAttributes.ReadOnly) == 0 ? ",OWNER_WRITE" : "") + (bDirectory ? ",OWNER_EXECUTE" : "");
            Func<string, object, XElement> item = (sName, value) => new XElement("item", new XAttribute("name", sName), new XAttribute("value", value));
            return new XElement("FileServiceReadFileAttributesResponse", new XAttribute("path", sPath),
                item("lastModifiedTime", info.LastWriteTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssZ")),
                item("size", bDirectory ? 0 : ((FileInfo)info).Length),
                item("isDirectory", bDirectory ? "true" : "false"),
                item("isRegularFile", bDirectory ? "false" : "true"),
                item("group", Environment.UserName),
                item("owner", Environment.UserName),
                item("permissions", sPermissions)).ToString();
        }
    }
}
