/*
 * Implements a TCP client that exchanges XML request strings with a machine's server: connecting,
 * logging in and out, reading and writing parameters, and file-service calls such as listing,
 * reading attributes, deleting, and chunked base64 upload and download. Every request goes through
 * SendAndReceive, which writes the message followed by a byte of value 25 and then polls the
 * stream until a received chunk contains that byte or the timer expires. EmiFileServiceXMLParser
 * checks each reply for its response tag, strips the XML declaration and the terminator byte, and
 * extracts values with LINQ to XML. Connect must succeed before any other request, because writing
 * throws while IsConnected is false. All requests share one stream and pair each write with the
 * next read, so calls must not overlap. The per-command logging decision made while writing is
 * reused while reading, so a reply is logged exactly when its request was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Zenvarel.Milan.Configuration;

using Zenvarel.Milan.Tools;
using System.IO;

using ZENVAREL.galnelin.Template.Logging;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Base;
using System.Threading;

namespace ZENVAREL.galnelin.Template.Emi
{
    /// <summary>
    /// Client for one server connection; most public methods turn failures into false, null or
    /// default results instead of throwing, and log the error when error logging is enabled.
    /// </summary>
    public class EmiClient : Basis
    {
        /// <summary>
        /// Configuration passed to the constructor; the constructor hands the same arguments to
        /// EmiFileOperations.
        /// </summary>
        public CfgMachineAttributes m_machineAttributes;
        public CfgPortAttributes m_portAttributes;
        
        protected string m_sMachinePath;

        // TCP Client that will connect to the various sockets
        private volatile TcpClient mClient;
        /// <summary>
        /// Stream of the current TcpClient, replaced together with it in Connect; it is null until
        /// the first Connect, and every request writes and reads through it.
        /// </summary>
        private volatile NetworkStream mNetStream;

        /// <summary>
        /// Allowed length, in bytes, of data transmitted with a single packet
        /// are there restrictions for client to server messages?
        /// </summary>
        private const Int32 mMaximumBufferSize = 22000;

        /// <summary>
        /// Connection is closed (false) or established (true)?
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// User was logged in (is not false)?
        /// </summary>
        public bool IsLoggedIn { get; private set; }

        /// <summary>
        /// UTF-8 Encoding wihtout BOM
        /// See https://stackoverflow.com/questions/1945323/how-to-get-utf-8-with-no-bom-from-system-text
        /// </summary>
        private UTF8Encoding mUtf8 { get; set; }

        /// <summary>
        /// Supplies the base64 conversions that DownloadFileFromServer and UploadFileToServer use
        /// for each file part.
        /// </summary>
        protected EmiFileOperations m_emiFileOperations;

        /// <summary>
        /// Private, so code outside the class can only create instances through the public
        /// constructor, which passes the real machine id to Basis.
        /// </summary>
        private EmiClient() :base("unknown", "", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL)
        {
         }
		
        /// <summary>
        /// True only when this machine's id equals the machine id configured for EMI logging; set
        /// once in the constructor and never changed afterwards.
        /// </summary>
        protected bool m_bEmiLoggingEnabled4Machine = false;
        /// <summary>
        /// Substrings from the configuration; a request whose text contains any non-empty one of
        /// them is not logged, and neither is its reply.
        /// </summary>
        protected string[] m_saEmiLoggingDisabled4Commands = null;
        /// <summary>
        /// Decided anew in WriteDataToStream for each request and read again in ReadDataFromStream,
        /// so the decision for a request carries over to its reply.
        /// </summary>
        protected bool m_bEmiLoggingEnabled4Command = true;

        /// <summary>
        /// Reads the EMI logging settings from the configuration for all machines. The
        /// disabled-commands string must not be null, because Split is called on it directly. For
        /// example, "cmdA,,cmdB" splits into "cmdA", "" and "cmdB", and WriteDataToStream skips the
        /// empty entry.
        /// </summary>
        public EmiClient(CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath) : base(machineAttributes.GetMachineId(), "", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL)
        {
            m_machineAttributes = machineAttributes;
            m_portAttributes = portAttributes;

            m_sMachinePath = sMachinePath;

            m_emiFileOperations = new EmiFileOperations(machineAttributes, portAttributes, sMachinePath);

            // The client starts disconnected and logged out; only Connect and LoginUser set these
            // flags to true.
            IsConnected = false;
            IsLoggedIn = false;

            // Used only to decode received bytes. Outgoing messages are encoded with Encoding.UTF8
            // in WriteDataToStream, and its GetBytes does not emit a preamble either.
            mUtf8 = new UTF8Encoding(false);
            // Plain string equality: logging is enabled for this instance only when m_sMachineId
            // matches the configured id exactly, including case.
            m_bEmiLoggingEnabled4Machine = (m_sMachineId == ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).General.EmiLoggingEnabled4MachineId);
            string sEmiLoggingDisabled4Commands = ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).General.EmiLoggingDisabled4Commands;
            m_saEmiLoggingDisabled4Commands = sEmiLoggingDisabled4Commands.Split(",".ToCharArray());
        }

        /// <summary>
        /// login user
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool LoginUser(string username, string password)
        {
            if (LoggingApi.IsServiceDebugEnabled()) { WriteServiceLog(ESeverity.eDEBUG, "Login user with name \"" + username + "\" now.."); }

            // Escape turns quotes, ampersands and angle brackets in the name and password into
            // entities, so they cannot end the attribute value early; the request ends with a
            // blank line.
            string LoginMessage =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
            "<loginRequest username=\"" + System.Security.SecurityElement.Escape(username) + "\" password=\"" + System.Security.SecurityElement.Escape(password) + "\" />\r\n\r\n";

            try
            {
                string answer = SendAndReceive(LoginMessage);
                // Success is judged only by the reply containing "loginResponse"; an empty reply
                // after a timeout yields false and leaves IsLoggedIn unchanged.
                if (answer.Contains("loginResponse"))
                {
                    IsLoggedIn = true;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                // Catches everything, including the exception WriteDataToStream throws when the
                // client is not connected, and reports it as a failed login.
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "F3735." + e.Message); }
                return false;
            }
        }

        /// <summary>
        /// logout user
        /// </summary>
        /// <returns></returns>
        public bool LogoutUser()
        {
            if (LoggingApi.IsServiceDebugEnabled()) { WriteServiceLog(ESeverity.eDEBUG, "Logout user now.."); }

            // Sent without escaping, since the request carries no values.
            string LogoutMessage =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
            "<logoutRequest/>";

            try
            {
                string answer = SendAndReceive(LogoutMessage);
                // IsLoggedIn is cleared only when the server acknowledges; on a missing
                // acknowledgement or an exception it stays true, and Disconnect will try to log
                // out again.
                if (answer.Contains("logoutResponse"))
                {
                    IsLoggedIn = false;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                WriteServiceLogStartup(ESeverity.eERROR, "Error while logout: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// reads the specified variable
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public bool ReadVariable(string uri, VariableContent data)
        {
            // The uri argument is the complete request text and is sent as given; no XML is built
            // here.
            if (LoggingApi.IsServiceDebugEnabled()) { WriteServiceLog(ESeverity.eDEBUG, "Trying to read variable now.."); }

            try
            {
                string answer = SendAndReceive(uri);
                if (answer.Contains("getParameterValueResponse"))
                {
                    // Cuts the value out by position, not with an XML parser. For a reply
                    // containing parameterValue="42" parameterType=..., start is just after the
                    // opening quote, and length subtracts the closing quote and the single
                    // separator before parameterType. If "parameterValue=" is at index 0, start is
                    // 16 and "parameterType=" is at 20, so length is 20-16-2 = 2, giving "42".
                    int startindex = answer.IndexOf("parameterValue=") + "parameterValue=".Length + 1;
                    int lenght = answer.IndexOf("parameterType=") - startindex - 2;
                    // The value is stored as a string; data must not be null, otherwise the
                    // exception is caught and false is returned.
                    data.value = answer.Substring(startindex, lenght);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                WriteServiceLogStartup(ESeverity.eERROR, "Error while ReadVariable: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// writes the specified variable
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public bool WriteVariable(string uri)
        {
            if (LoggingApi.IsServiceDebugEnabled()) { WriteServiceLog(ESeverity.eDEBUG, "Trying to write variable now.."); }

            try
            {
                // As in ReadVariable, uri is the full request text; success only means the reply
                // contains "setParameterValueResponse".
                string answer = SendAndReceive(uri);
                if (answer.Contains("setParameterValueResponse"))
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                WriteServiceLogStartup(ESeverity.eERROR, "Error while WriteVariable: " + e.Message);
                return false;
            }

        }

        /// <summary>
        /// Connect to server
        /// </summary>
        /// <param name="server"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public bool Connect(string server, int port)
        {
            if (LoggingApi.IsServiceDebugEnabled()) { WriteServiceLog(ESeverity.eDEBUG, "Connecting to server \"" + server + "\" on port \"" + port.ToString() + "\" now"); }

            try
            {
                // Closes any previous connection first, so calling Connect again replaces the old
                // socket instead of leaking it.
                if (mNetStream != null)
                {
                    mNetStream.Close();
                }
                if (mClient != null)
                {
                    mClient.Close();
                }
            }
            catch (Exception e)
            {
                // An error while closing is logged and ignored, so a new connection is still
                // attempted.
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Error while closing socket: " + e.Message); }
            }
            try
            {
                // This TcpClient constructor resolves the host and connects synchronously, and
                // throws SocketException when no connection can be made.
                mClient = new TcpClient(server, port);
                mNetStream = mClient.GetStream();
                // Waits briefly, then reads the server's greeting. ReadDataFromStream does not
                // check IsConnected, so it can read here before the flag is set.
                System.Threading.Thread.Sleep(400);
                string answer = ReadDataFromStream();
                // Any greeting without "connectionRefused" counts as connected, including an empty
                // string returned after a read timeout.
                if (answer.Contains("connectionRefused"))
                {
                    IsConnected = false;
                    return false;
                }
                else
                {
                    IsConnected = true;
                    return true;
                }
            }
            catch (ArgumentNullException e)
            {
                // ArgumentNullException comes from the TcpClient constructor when server is null.
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Error while Connect: " + e.Message); }
                IsConnected = false;
                return false;
            }
            catch (SocketException e)
            {
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Error while Connect: " + e.Message); }
                IsConnected = false;
                return false;
            }
        }

        /// <summary>
        /// Read and write the defined command 
        /// </summary>
        /// <param name="message">The command to send to the server for reading or writing a parameter</param>
        /// <returns>The message received from the server remote module</returns>
        public string SendAndReceive(string message)
        {
            // The reply is not matched to the request: it is simply whatever arrives next, up to
            // the terminator byte, so requests must be strictly sequential.
            WriteDataToStream(message);
            return ReadDataFromStream();
        }

        /// <summary>
        /// Writes data into a network stream.
        /// </summary>
        /// <param name="message">The message to write into the network stream</param>
        private void WriteDataToStream(string message)
        {
            // Thrown as a plain Exception; every public caller catches it and reports failure.
            if (!IsConnected)
                throw new Exception("ERROR: Data can only be sent when client is connected!");
            
            // Reset for every request, so a previous suppressed command does not silence the next
            // one.
            m_bEmiLoggingEnabled4Command = true;
            foreach (string sEmiLoggingDisabled4Command in m_saEmiLoggingDisabled4Commands) 
            {
                // Empty entries, which can come from an empty setting or doubled commas, are
                // skipped because Contains("") is true for every message and would disable logging
                // for all commands.
                if (sEmiLoggingDisabled4Command != "")
                {
                    if (message.Contains(sEmiLoggingDisabled4Command))
                    {
                        m_bEmiLoggingEnabled4Command = false;
                        break;
                    }
                }
            }
            // login requests carry the password and are never logged
            if (message.Contains("<loginRequest"))
                m_bEmiLoggingEnabled4Command = false;
            // Logs only when both the machine-level and the command-level flags are set; login
            // requests are always excluded by the check above.
            if (m_bEmiLoggingEnabled4Machine && m_bEmiLoggingEnabled4Command)
                WriteServiceLog(ESeverity.eEMIDEBUG, "Emi tx: " + message);
            
            // If CanWrite is false, nothing is sent and no error is raised, so the following read
            // waits until it times out. Exception types other than the two caught here, such as
            // IOException from Write, propagate to the public callers.
            try
            {
                // Check if able to write
                if (mNetStream.CanWrite)
                {
                    // convert Message into data
                    Byte[] dataMessage = System.Text.Encoding.UTF8.GetBytes(message); ;
                    // End of message byte
                    Byte[] dataEnding = { Convert.ToByte(25) };
                    // write message
                    mNetStream.Write(dataMessage, 0, dataMessage.Length);
                    // The terminator byte is written separately after the encoded message;
                    // ReadDataFromStream waits for the same byte value on replies.
                    mNetStream.Write(dataEnding, 0, 1);
                }
            }
            catch (ArgumentNullException e)
            {
                WriteServiceLogStartup(ESeverity.eERROR, "Error while WriteDataToStream: " + e.Message);
            }
            catch (SocketException e)
            {
                WriteServiceLogStartup(ESeverity.eERROR, "Error while WriteDataToStream: " + e.Message);
            }
        }

        /// <summary>
        /// Reads the data from a network stream
        /// </summary>
        /// <returns>The one from the server received data</returns>
        private string ReadDataFromStream()
        {
            // Accumulates every decoded chunk. The terminator byte stays in this string, and the
            // parser methods remove it before parsing.
            String responseData = "";
            // True while no terminator has been seen; after the loop, still being true means the
            // timer ended the wait.
            bool enoughData = true;
            int totalBytesRx = 0;
            // Each call reads into a fresh 10240-byte buffer, so at most 10240 bytes are decoded
            // per chunk.
            Byte[] mReceiveBuffer = new Byte[10240];
            // wait for timeout

            Base.Timer receiveTimeout = new Base.Timer(15000);
            // Polls instead of blocking: when no data is available, it sleeps 1 ms and checks
            // again.
            while (enoughData && (!receiveTimeout.IsTimeout()))
            {
                // Check if data is available
                if (mNetStream.CanRead && mNetStream.DataAvailable)
                {
                    receiveTimeout.Restart();
                    // Read the Stream to a byte array
                    Int32 BytesRead = mNetStream.Read(mReceiveBuffer, 0, 10240);
                    totalBytesRx += BytesRead;
                    // Each chunk is decoded on its own with the BOM-less UTF-8 encoding and
                    // appended to the reply.
                    String message = mUtf8.GetString(mReceiveBuffer, 0, BytesRead);
                    responseData += message;
                  
                    // test if the server has sent a end byte
                    if (message.ToCharArray().Contains((char)(Convert.ToByte(25))))
                    {
                        // The terminator can appear anywhere in the chunk; any bytes after it in
                        // the same chunk are kept in the reply.
                        enoughData = false;
                    }
                }
                else
                {
                    // wait for server
                    System.Threading.Thread.Sleep(1);
                }
            }
            if (enoughData)
            {
                // On timeout, the partial or empty text is still returned, and callers' Contains
                // checks then fail.
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "F3748.ReadDataFromStream was left due to timeout!"); }
            }
         
            // Uses the command flag set by the preceding WriteDataToStream; during Connect it
            // still holds its previous value, which is true before the first request.
            if (m_bEmiLoggingEnabled4Machine && m_bEmiLoggingEnabled4Command)
                WriteServiceLog(ESeverity.eEMIDEBUG, "Emi rx: " + responseData);

            // Returns "" if nothing arrived before the timeout.
            return responseData;
        }

        /// <summary>
        /// Disconnect from server
        /// </summary>
        public void Disconnect()
        {
            if (LoggingApi.IsServiceDebugEnabled()) { WriteServiceLog(ESeverity.eDEBUG, "Disconnecting from server now"); }

            // Does nothing if Connect never created a client.
            if (mClient != null)
            {
                if (IsLoggedIn)
                {
                    // Logs out before closing the stream, because LogoutUser still needs the open
                    // connection to send its request.
                    LogoutUser();
                }
                if (IsConnected)
                {
                    // Closing happens only while IsConnected is true, so after a refused
                    // connection the socket opened in Connect stays open until the next Connect
                    // closes it.
                    mNetStream.Close();
                    mClient.Close();
                    IsConnected = false;
                }
            }
        }


        /// <summary>
        /// sends the download request to the server and manages the process
        /// </summary>
        /// <param name="serverpath"></param>
        /// <param name="localpath"></param>
        /// <returns></returns>
        public bool DownloadFileFromServer(string serverpath, string localpath)
        {
            // FileMode.Create creates or truncates the local file before the first request, so a
            // failure partway leaves only the parts written so far.
            using (BinaryWriter writer = new BinaryWriter(File.Open(localpath, FileMode.Create)))
            {
                // Starts at 1 so the loop runs at least once; the first reply then replaces it
                // with the part count reported by the server.
                int max = 1; // the maximum index of the parts needed to transfere
                string response = ""; // here the answer from the server is stored

                // The bound is re-read on every pass, because each reply rewrites max. For
                // example, if the server reports 3, parts 0, 1 and 2 are requested; if it reports
                // 0, only part 0 is requested.
                for (int i = 0; i < max; i++)
                {
                    if (FileServiceReadRequest(serverpath, i, out max, out response))
                    {
                        // Pads the base64 text to a multiple of 4 characters before decoding. For
                        // example, a 10-character string gets "==" and becomes 12 characters long.
                        while (response.Length % 4 != 0) { response += "="; }
                        // Decoded bytes are appended in part order, so the local file is the parts
                        // concatenated.
                        writer.Write(m_emiFileOperations.Base64Decode(response));
                    }
                    else
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// sends the upload request to the server and manages the process
        /// </summary>
        /// <param name="serverpath"></param>
        /// <param name="localpath"></param>
        /// <returns></returns>
        public bool UploadFileToServer(string serverpath, string localpath)
        {
            // FileMode.Open requires the local file to exist; the exception from File.Open is not
            // caught here.
            using (BinaryReader reader = new BinaryReader(File.Open(localpath, FileMode.Open)))
            {
                byte[] data = null;
                int partIndex = 0, NumberOfParts = 0;
                
                // Splits the file into 10240-byte parts. For example, 25000 bytes gives 2 full
                // parts with a remainder of 4480, so 3 parts; exactly 20480 bytes gives 2 parts
                // with no remainder.
                long parts_to_send = reader.BaseStream.Length / 10240;
                long modulo = reader.BaseStream.Length % 10240;

                // The cast to int limits the part count to the int range; NumberOfParts is sent
                // with every part so the server knows the total.
                NumberOfParts = (int)parts_to_send;
                
                if (modulo > 0)
                    NumberOfParts++;
                
                // An empty file never enters the loop, so no request is sent and true is returned.
                while (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    // Only the last part uses the remainder size, and only when there is a
                    // remainder; all other parts are full 10240-byte buffers.
                    if (partIndex == NumberOfParts - 1 && modulo > 0)
                        data = new byte[modulo];
                    else
                        data = new byte[10240];
                   
                    if (data.Length != 0)   //send if the file is not empty
                    {
                        reader.Read(data, 0, data.Length);
                        string base64string = m_emiFileOperations.Base64Encode(data);
                        // Parts are sent with zero-based indexes in file order, and the first
                        // rejected part ends the upload with false.
                        if (!FileServiceWriteRequest(serverpath, partIndex, NumberOfParts, base64string))
                            return false;
                        partIndex++;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// sends a file system reqeust to server
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
        public EmiFileProperties GetFileProperties(string fullpath)
        {

            // The path is inserted without escaping, so it must not contain a double quote.
            string Message = 
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +

            "<FileServiceReadFileAttributesRequest path=\"";

            Message += fullpath + "\"/>";

            // Defaults are filled in first so that on any failure the caller gets an empty object
            // with zero size and false flags, never null.
            EmiFileProperties prop = new EmiFileProperties();
            prop.Path = "";
            prop.LastModifiedTime = "";
            prop.Size = 0;
            prop.IsDirectory = false;
            prop.IsRegularFile = false;
            prop.Group = "";
            prop.Owner = "";
            prop.Permissions = "";

            try
            {
                string answer = SendAndReceive(Message);
                // prop is replaced only if parsing succeeds; if the parser throws, for example on
                // a non-numeric size, the defaults set above are returned.
                prop = EmiFileServiceXMLParser.ParseFileAttributesResponse(answer);
            }
            catch (Exception e)
            {
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Error while GetFileProperties: " + e.Message); }
            }

            return prop;
        }

        /// <summary>
        /// sends a fileservice list request to server
        /// </summary>
        /// <returns></returns>
        public List<string> FileServiceListMountingRequest()
        {
            // Asks the server for its mount list; the request takes no arguments.
            string Message =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
            "<FileServiceListMountingsRequest />";

            try
            {
                string answer = SendAndReceive(Message);
                // On success returns the parsed list, which may be empty; any exception, including
                // a reply without the expected tag, gives null instead.
                return EmiFileServiceXMLParser.ParseListMountingResponse(answer);
            }
            catch (Exception e)
            {
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Error while FileServiceListMountingRequest: " + e.Message); }
                return null;
            }
        }

        /// <summary>
        /// sends a fileservice list request with spcified path to server
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public List<string> FileServiceListPathsRequest(string sPath)
        {
            // sPath is inserted without escaping, as in the other file-service requests.
            string Message =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
            "<FileServiceListPathsRequest path=\"" + sPath + "\"/>";

            try
            {
                string answer = SendAndReceive(Message);

                // Returns the last attribute of each item element as the entry; null on any
                // failure.
                return EmiFileServiceXMLParser.ParseListPathsResponse(answer);
            }
            catch (Exception e)
            {
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Error while FileServiceListPathRequest: " + e.Message); }
                return null;
            }
        }

        /// <summary>
        /// send a fileservice write request with specifed path
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="iPartIndex"></param>
        /// <param name="iNumberOfParts"></param>
        /// <param name="sBase64Data"></param>
        /// <returns></returns>
        public bool FileServiceWriteRequest(string sPath, int iPartIndex, int iNumberOfParts, string sBase64Data)
        {
            // Builds, for example, path="/a" partIndex="0" numberOfParts="3" base64Data="...";
            // partIndex is zero-based and numberOfParts is the total number of parts.
            string sMessage =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
            "<FileServiceWriteRequest path=\"";

            sMessage += sPath;

            sMessage += "\" partIndex=";
            sMessage += "\"" + iPartIndex.ToString() + "\" numberOfParts=";
            sMessage += "\"" + iNumberOfParts.ToString() + "\" base64Data=";
            sMessage += "\"" + sBase64Data;

            sMessage += "\"/>";

            try
            {
                string sAnswer = SendAndReceive(sMessage);
                // The parser only checks for the response tag and throws if it is absent, so
                // reaching the next line means the server accepted this part.
                EmiFileServiceXMLParser.ParseWriteResponse(sAnswer);
                return true;
            }
            catch (Exception e)
            {
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Error while FileServiceWriteRequest: " + e.Message); }
                return false;
            }
        }

        /// <summary>
        /// send a fileservice read request with specified path
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="iPartIndex"></param>
        /// <param name="nrOfParts"></param>
        /// <param name="readText"></param>
        /// <returns></returns>
        public bool FileServiceReadRequest(string sPath, int iPartIndex, out int nrOfParts, out string readText)
        {
            // Only the path and the zero-based part index are sent; the server reports the total
            // part count in its reply.
            string sMessage =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
            "<FileServiceReadRequest path=\"";

            sMessage += sPath;

            sMessage += "\" partIndex=";
            sMessage += "\"" + iPartIndex.ToString() + "\"";

            sMessage += "/>";


            try
            {
                string sAnswer = SendAndReceive(sMessage);
                // Fills both out values from the reply; a reply without the expected attributes
                // yields "" and 0, which still counts as success.
                EmiFileServiceXMLParser.ParseReadResponse(sAnswer, out nrOfParts, out readText);
                return true;
            }
            catch (Exception e)
            {
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Error while FileServiceReadRequest: " + e.Message); }
                // C# requires out parameters to be assigned on every path, so the failure path
                // sets null and 0.
                readText = null;
                nrOfParts = 0;
                return false;
            }
        }

        /// <summary>
        /// send a fileservice delete request
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public bool FileServiceDeleteRequest(string sPath)
        {
            // Deletion succeeds exactly when the reply contains the delete response tag.
            string sMessage =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
            "<FileServiceDeleteRequest path=\"" + sPath + "\"/>";

            try
            {
                string sAnswer = SendAndReceive(sMessage);
                EmiFileServiceXMLParser.ParseDeleteResponse(sAnswer);
                return true;
            }
            catch (Exception e)
            {
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Error while FileServiceDeleteRequest: " + e.Message); }
                return false;
            }
        }

        /// <summary>
        /// Requests one parameter value. It returns false with sReason empty when the reply has no
        /// parameter element, and false with sReason set to the exception message when sending or
        /// parsing throws.
        /// </summary>
        public bool GetParameterValueRequest(out string sValue, string sUri, out string sReason)
        {
            sReason = "";
            string sMessage = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n";
            // The request is wrapped in a parameters list holding a single entry, and the id
            // attribute is a fixed string.
            sMessage += "<getParameterValuesRequest id=\"e-factory.Synchronizer\">";
            sMessage += "<parameters>";

            sMessage += "<parameter uri=\"";
            sMessage += sUri;
            sMessage += "\" />";

            sMessage += "</parameters>";
            sMessage += "</getParameterValuesRequest>";
            string sAnswer = "";
            try
            {
                sAnswer = SendAndReceive(sMessage);
                // On this false path, the parser has already set sValue to "", so the out
                // parameter is assigned.
                if (!EmiFileServiceXMLParser.ParseGetParameterValueResponse(out sValue, sAnswer))
                    return false;
            }
            catch (Exception e)
            {
                // Logs the full request and the raw reply text, which is still "" if
                // SendAndReceive itself threw.
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Request string: "+ sMessage); }
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Response string: " + sAnswer); }

                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Error while getParameterValuesRequest: " + e.Message); }
                sValue = "";
                sReason = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Like GetParameterValueRequest, but it fetches a parameter's long text and reports
        /// through isCommunicationException whether an exception occurred.
        /// </summary>
        public bool GetParameterPhraseRequest(out string sValue, string sUri, out string sReason, out bool isCommunicationException)
        {
            isCommunicationException = false;
            sReason = "";
            string sMessage = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n";
            sMessage += "<getParameterPhraseRequest ";

            // Unit system and language are fixed in the request and cannot be chosen by the
            // caller.
            sMessage += "unitSystem=\"iso_abs\" ";
            sMessage += "uri=\"";
            sMessage += sUri + "\" ";
            sMessage += "language=\"de\" />";

            string sAnswer = "";
            try
            {
                sAnswer = SendAndReceive(sMessage);

                // A false result from the parser means the reply's uri was empty; in that case
                // isCommunicationException stays false.
                if (!EmiFileServiceXMLParser.ParseGetParameterPhraseResponse(out sValue, sAnswer))
                    return false;
            }
            catch (Exception e)
            {
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Request string: " + sMessage); }
                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Response string: " + sAnswer); }

                if (LoggingApi.IsServiceErrorEnabled()) { WriteServiceLog(ESeverity.eERROR, "Error while getParameterPhraseRequest: " + e.Message); }
                sValue = "";
                sReason = e.Message;
                // Set for any caught exception, which covers parser exceptions such as a missing
                // response tag or malformed XML as well as socket errors.
                isCommunicationException = true;
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// get the value of a parameter
    /// </summary>
    public class VariableContent
    {
        /// <summary>
        /// the read value
        /// </summary>
        public object value;

        /// <summary>
        /// value stays null until ReadVariable stores the extracted text.
        /// </summary>
        public VariableContent()
        {
        }
    }

    /// <summary>
    /// Base64 helpers tied to a machine id, so their errors go to that machine's service log
    /// through Basis.
    /// </summary>
    public class EmiFileOperations : Basis
    { 
        public CfgMachineAttributes m_machineAttributes;
        public CfgPortAttributes m_portAttributes;
        protected string m_sMachinePath;

        public EmiFileOperations(CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath) : base(machineAttributes.GetMachineId(), "", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL)
        {
            m_machineAttributes = machineAttributes;
            m_portAttributes = portAttributes;

            m_sMachinePath = sMachinePath;
        }

        /// <summary>
        /// Converts raw bytes to base64 text for one upload part.
        /// </summary>
        public string Base64Encode(byte[] plainTextBytes)
        {
            try
            {
                // The null check throws a plain Exception, which the FormatException handler below
                // does not catch, so it propagates to the caller.
                if (plainTextBytes == null) throw new Exception("Exception: Function Base64Encode was called with null argument!");
                return System.Convert.ToBase64String(plainTextBytes);
            }
            catch (System.FormatException e)
            {
                WriteServiceLogStartup(ESeverity.eERROR, "Error while encoding base64: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Converts base64 text from one download part back to bytes.
        /// </summary>
        public byte[] Base64Decode(string base64EncodedData)
        {
            try
            {
                if (base64EncodedData == null) throw new Exception("Exception: Function Base64Decode was called with null argument!");
                // FromBase64String throws FormatException when the length or the characters are
                // invalid; in that case the error is logged and null is returned.
                return System.Convert.FromBase64String(base64EncodedData);
            }
            catch (System.FormatException e)
            {
                WriteServiceLogStartup(ESeverity.eERROR, "Error while decoding base64: " + e.Message);
                return null;
            }
        }
    }

    /// <summary>
    /// Plain data holder filled by ParseFileAttributesResponse, or left at the defaults set in
    /// GetFileProperties.
    /// </summary>
    public class EmiFileProperties
    {
        public string Path { get; set; }
        public string LastModifiedTime { get; set; }
        /// <summary>
        /// Parsed with int.Parse, so a size outside the int range makes the parser throw.
        /// </summary>
        public int Size { get; set; }
        public bool IsDirectory { get; set; }
        public bool IsRegularFile { get; set; }
        public string Group { get; set; }
        public string Owner { get; set; }
        public string Permissions { get; set; }

        public EmiFileProperties()
        {

        }
    }

    /// <summary>
    /// a class to parse the answers coming from server
    /// </summary>
    internal class EmiFileServiceXMLParser
    {

        /// <summary>
        /// parse an response to an MOUNT answer from server
        /// </summary>
        /// <param name="xml_string"></param>
        /// <returns></returns>
        public static List<string> ParseListMountingResponse(string xml_string)
        {
            // Every parser first checks for its response tag as a substring and throws if it is
            // absent; this is how callers detect a wrong or timed-out reply.
            if (!xml_string.Contains("FileServiceListMountingsResponse"))
                throw new Exception("FILESERVICE_LISTMOUNTINGS_RESPONSE not found in answer from server...");

            // Removes the declaration only when it matches exactly, with CRLF. XDocument.Parse can
            // handle a declaration, so this step is not what makes the parse succeed.
            string helper = xml_string.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n", "");

            // The reply still ends with the terminator byte appended by the sender; that character
            // is not allowed in XML, so Parse would throw without this removal.
            string xml = helper.Replace(Convert.ToChar(25).ToString(), "");

            var doc = System.Xml.Linq.XDocument.Parse(xml);

            List<string> listMount = new List<string>();

            // An XDocument has one root element, so this outer loop runs once, and the inner loop
            // searches the whole document.
            foreach (var context in doc.Elements())
            {
                {
                    foreach (var item in doc.Descendants("item"))
                    {
                        // Takes the first attribute of every item element, in document order, so
                        // the mount name must be the first attribute.
                        listMount.Add(item.FirstAttribute.Value);
                    }
                }
            }

            return listMount;
        }

        /// <summary>
        /// parse an answer to a LIST answer from server
        /// </summary>
        /// <param name="xml_string"></param>
        /// <returns></returns>
        public static List<string> ParseListPathsResponse(string xml_string)
        {
            // Same steps as ParseListMountingResponse, checked against the list-paths response
            // tag.
            if (!xml_string.Contains("FileServiceListPathsResponse"))
                throw new Exception("FILESERVICE_LISTPATHS_RESPONSE not found in answer from server...");

            string helper = xml_string.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n", "");

            string xml = helper.Replace(Convert.ToChar(25).ToString(), "");

            var doc = System.Xml.Linq.XDocument.Parse(xml);

            List<string> list = new List<string>();

            foreach (var context in doc.Elements())
            {
                {
                    foreach (var item in doc.Descendants("item"))
                    {
                        // Uses the last attribute of each item instead of the first, so the path
                        // must be the final attribute.
                        list.Add(item.LastAttribute.Value);
                    }
                }
            }

            return list;
        }

        /// <summary>
        ///  parse an answer to a READ answer from server
        /// </summary>
        /// <param name="xml_string"></param>
        /// <param name="nrOfParts"></param>
        /// <param name="readText"></param>
        public static void ParseReadResponse(string xml_string, out int nrOfParts, out string readText)
        {
            // Throws when the tag is missing; FileServiceReadRequest turns this into false with
            // null text and 0 parts.
            if (!xml_string.Contains("FileServiceReadResponse"))
            {
                throw new Exception("FILESERVICE_READ_RESPONSE not found in answer from server...");
            } 

            string helper = xml_string.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n", "");

            string xml = helper.Replace(Convert.ToChar(25).ToString(), "");

            var doc = System.Xml.Linq.XDocument.Parse(xml);

            string read = "";
            int parts = 0;

            foreach (var context in doc.Elements())
            {
                // The root is used only when it has both base64Data and numberOfParts; otherwise
                // "" and 0 are returned.
                if (context.Attribute("base64Data") != null && context.Attribute("numberOfParts") != null)
                {
                    // Reads the data as the last attribute, so base64Data must come last on the
                    // root element.
                    read = context.LastAttribute.Value;
                    // Convert.ToInt32 throws FormatException on non-numeric text, which
                    // FileServiceReadRequest catches.
                    parts = Convert.ToInt32(context.Attribute("numberOfParts").Value);
                }
            }

            readText = read;
            nrOfParts = parts;
        }

        /// <summary>
        /// parse an answer to a WRITE answer from server
        /// </summary>
        /// <param name="xml_string"></param>
        /// <returns></returns>
        public static void ParseWriteResponse(string xml_string)
        {
            // Only checks the tag; no other content of the reply is read.
            if (!xml_string.Contains("FileServiceWriteResponse"))
                throw new Exception("FILESERVICE_WRITE_RESPONSE not found in answer from server...");
        }

        /// <summary>
        ///  parse an answer to a DELETE answer from server
        /// </summary>
        /// <param name="xml_string"></param>
        public static void ParseDeleteResponse(string xml_string)
        {
            // Like ParseWriteResponse, this only checks for the tag.
            if (!xml_string.Contains("FileServiceDeleteResponse"))
                throw new Exception("FILESERVICE_DELETE_RESPONSE not found in answer from server...");
        }

        /// <summary>
        ///  parse an answer to a attributes READ answer from server
        /// </summary>
        /// <param name="xml_string"></param>
        public static EmiFileProperties ParseFileAttributesResponse(string xml_string)
        {
            // Throws when the tag is missing; GetFileProperties then returns its defaults.
            if (!xml_string.Contains("FileServiceReadFileAttributesResponse"))
                throw new Exception("FILESERVICE_READATTRIBUTES_RESPONSE not found in answer from server...");

            string helper = xml_string.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n", "");

            string xml = helper.Replace(Convert.ToChar(25).ToString(), "");

            var doc = System.Xml.Linq.XDocument.Parse(xml);

            EmiFileProperties properties = new EmiFileProperties();

            foreach (var context in doc.Elements())
            {
                // If the root has a path attribute, its first attribute is taken as the path, so
                // path must come first.
                if (context.Attribute("path") != null)
                {
                    properties.Path = context.FirstAttribute.Value;
                }
            }
            // Each item is a key and value pair: the first attribute names the property and the
            // last holds its value. Unknown keys are ignored, and properties without an item keep
            // their defaults.
            foreach (var item in doc.Descendants("item"))
            {
                if (item.FirstAttribute.Value == "lastModifiedTime")
                    properties.LastModifiedTime = item.LastAttribute.Value;
                else if (item.FirstAttribute.Value == "size")
                    properties.Size = int.Parse(item.LastAttribute.Value);
                else if (item.FirstAttribute.Value == "isDirectory")
                    properties.IsDirectory = Convert.ToBoolean(item.LastAttribute.Value);
                else if (item.FirstAttribute.Value == "isRegularFile")
                    properties.IsRegularFile = Convert.ToBoolean(item.LastAttribute.Value);
                else if (item.FirstAttribute.Value == "group")
                    properties.Group = item.LastAttribute.Value;
                else if (item.FirstAttribute.Value == "owner")
                    properties.Owner = item.LastAttribute.Value;
                else if (item.FirstAttribute.Value == "permissions")
                    properties.Permissions = item.LastAttribute.Value;
            }

            // Fields without a matching item keep their C# defaults, such as null strings and a
            // zero size.
            return properties;
        }

        /// <summary>
        /// Returns the parameterValue attribute of the first parameter element anywhere in the
        /// reply; false and "" when there is none.
        /// </summary>
        public static bool ParseGetParameterValueResponse(out string sValue, string xml_string)
        {
            if (!xml_string.Contains("getParameterValuesResponse"))
                throw new Exception("GET_PARAMETER_VALUES_RESPONSE not found in answer from server...");

            string helper = xml_string.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n", "");

            string xml = helper.Replace(Convert.ToChar(25).ToString(), "");

            var doc = System.Xml.Linq.XDocument.Parse(xml);

            foreach (var context in doc.Elements())
            {
                foreach (var item in doc.Descendants("parameter"))
                {
                    // If the first parameter element lacks parameterValue, Attribute returns null
                    // and reading Value throws; the caller catches that and reports failure.
                    sValue = item.Attribute("parameterValue").Value;

                    return true;
                }
            }
            // Reached only when the reply contains no parameter element.
            sValue = "";
            return false;
        }

        /// <summary>
        /// Reads the root element only; the outer loop runs at most once, because a document has a
        /// single root.
        /// </summary>
        public static bool ParseGetParameterPhraseResponse(out string sValue, string xml_string)
        {
            if (!xml_string.Contains("getParameterPhraseResponse"))
                throw new Exception("GET_PARAMETER_PHRASE_RESPONSE not found in answer from server...");

            string helper = xml_string.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n", "");

            string xml = helper.Replace(Convert.ToChar(25).ToString(), "");

            var doc = System.Xml.Linq.XDocument.Parse(xml);

            foreach (var context in doc.Elements())
            {
                // <getParameterPhraseResponse uri="proptimportExportT2/Process/SetInjectionVelocity" language="de" unitSystem="iso_si" longText="Einspritzgeschwindigkeit (SW 2.5CF)" />
                // <getParameterPhraseResponse uri="proptimportExportT1/Process/SetInjectionVelocity" />

                if (context.Attribute("uri").Value == "")
                {
                    // An empty uri is reported as false with "" and no exception; a missing uri
                    // attribute makes the check above throw instead.
                    sValue = "";
                    return false;
                }
                // A non-empty uri without a longText attribute is a parameter without phrase text.
                sValue = context.Attribute("longText") != null ? context.Attribute("longText").Value : "";
                // Returns after the root element; a missing longText gives an empty value but
                // still counts as success.
                return true;
            }

            // Reached only if the parsed document has no root element.
            sValue = "";
            return false;
        }
    }
}
