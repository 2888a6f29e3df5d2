/*
 * Gives the parts layer FTP access to one machine's data folder: it lists part files, reads
 * listing details and the data recorder's activity, checks that the server answers, uploads,
 * downloads and deletes files, and reads a file's change time. The constructor picks credentials
 * and a base URI from the machine type and role. Each later method then builds a new FtpWebRequest
 * from the shared m_sUri, m_sUsername and m_sPassword. Where one file is meant, it appends "/" and
 * the escaped file name. Most failures are logged and rethrown, but IsAccessAvailable turns them
 * into false and GetChangeTime into DateTime.MinValue.
 */
using Zenvarel.Milan.Configuration;

using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Logging;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace ZENVAREL.galnelin.Template.Parts
{
    class PartsFtp : PartsBaseFtp
    {
        protected string m_sUri; 

        protected string m_sUsername; 

        protected string m_sPassword; 

        /// <summary>
        /// Extension, without its dot, whose files GetPartFilesDetails reports with the flag true;
        /// it is compared without lower-casing the line.
        /// </summary>
        protected string m_sSyncExcludeExt;
        /// <summary>
        /// Name that, found anywhere in a listing line, makes GetPartFilesDetails report the CC200
        /// data recorder as active.
        /// </summary>
        protected string m_sCC200DataRecorderActiveFileName;

        public PartsFtp(CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath, string sRoleName, string sPathName) : base(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName)
        {
            // Both values are read once here and kept in fields, so later configuration changes do
            // not reach an existing instance.
            m_sCC200DataRecorderActiveFileName = ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).DataRecorderProperties.CC200DataRecorderActiveFileName;
            m_sSyncExcludeExt = CfgConfiguration.GetSingleton(CfgStartOptions.GetSingleton().EmsPath).GetGeneralAttributes().GetItemValue(ECfgItemId.sync_exclude_ext).GetAsString();

            // mach_chan_no is taken as an ECfgMachType value. Any number not handled below reaches
            // the default branch and the constructor throws, so no instance exists without a URI
            // and credentials.
            int iMachChannelNumber = machineAttributes.GetItemValue(ECfgItemId.mach_chan_no).GetAsInt();
            ECfgMachType eMachChannelNumber = (ECfgMachType)iMachChannelNumber;
            switch (eMachChannelNumber)
            {
                case ECfgMachType.M_ACTIVE:
                case ECfgMachType.M_PASSIVE:
                    m_sUsername = "EMS-SMB";
                    m_sPassword = "<ftp-password>";
                    // Only the data recorder source role reads its folder from configuration.
                    // FtpSourcePath is appended right after the IP address with no separator, so
                    // it must carry its own leading '/'.
                    if (sRoleName == CfgDefines.ROLE_NAME_DATA_RECORDER_SOURCE)
                    {
                        string sFtpSourcePath = ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).DataRecorderProperties.FtpSourcePath;
                        m_sUri = "ftp://" + portAttributes.GetItemValue(ECfgItemId.ip_address).GetAsString() + sFtpSourcePath;
                    }
                    else
                    {
                        m_sUri = "ftp://" + portAttributes.GetItemValue(ECfgItemId.ip_address).GetAsString() + "/data";
                    }
                    break;
                case ECfgMachType.M_SMI:
                    m_sUsername = "EMS-SMB";
                    m_sPassword = "<ftp-password>";
                    m_sUri = "ftp://" + portAttributes.GetItemValue(ECfgItemId.ip_address).GetAsString() + "/F:/data";
                    break;
                case ECfgMachType.M_EMSCANTRAY:
                case ECfgMachType.M_EMSCANTRAYSLAVE:
                    // Can-tray machines log in with anonymous credentials.
                    m_sUsername = "anonymous";
                    m_sPassword = "anonymous";
                    m_sUri = "ftp://" + portAttributes.GetItemValue(ECfgItemId.ip_address).GetAsString() + "/data";
                    break;
                default:
                    throw new Exception("PartsFtp constructor failed: incompatibel machine type " + eMachChannelNumber.ToString());
            }
        }

        /// <summary>
        /// Sends a name-only listing and keeps each line whose lower-cased text ends in '.' plus an
        /// entry of m_saPartNameExt, cut down to its file name by Path.GetFileName. Each entry is
        /// tested separately, so a name is added once per matching entry. An entry with upper-case
        /// letters never matches.
        /// </summary>
        public override string[] GetPartFiles(out bool bSuccess)
        {
            bSuccess = true;
            List<string> partFiles = new List<string>();

            FtpWebRequest reqFTP = null;

            try
            {
                reqFTP = (FtpWebRequest)WebRequest.Create(new Uri(m_sUri));
                reqFTP.UseBinary = true;
                reqFTP.Credentials = new NetworkCredential(m_sUsername, m_sPassword);
                reqFTP.Method = WebRequestMethods.Ftp.ListDirectory;
                using (WebResponse response = reqFTP.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        string line = reader.ReadLine();
                        while (line != null)
                        {
                            foreach(string sPartNameExt in m_saPartNameExt)
                            {
                                // With the entries "xml" and "prt", the line "Data/Part1.PRT" is
                                // lowered to "data/part1.prt", matches "prt", and adds "Part1.PRT"
                                // in its original case.
                                if (line.ToLower().EndsWith("." + sPartNameExt))
                                {
                                    string sFileName = Path.GetFileName(line);
                                    partFiles.Add(sFileName);
                                }
                            }
                            line = reader.ReadLine();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error goes to the startup log and the exception is rethrown, so the caller
                // receives the exception.
                WriteServiceLogStartup(ESeverity.ERROR, "GetPartFiles on FTP failed: " + Basis.getExceptionDetails(ex));
                bSuccess = false;
                throw;
            }
            return partFiles.ToArray();
        }

        /// <summary>
        /// Reads the detailed listing and wraps each qualifying raw line, not a bare name, in a
        /// PartDetails. Three separate tests can each add the same line, so one line can appear
        /// more than once. For example, with sSpecialExt "xml" and "xml" also in m_saPartNameExt, a
        /// line ending in ".xml" is added twice with false. sSpecialExt must not be null, because
        /// its Length is read.
        /// </summary>
        public override PartDetails[] GetPartFilesDetails(string sSpecialExt, out CfgDefines.ECC200DataRecoderActivityStatus eCC200DataRecoderActivityStatus)
        {
            // The status stays Unknown unless some line contains the active-file name; this method
            // sets no other value.
            eCC200DataRecoderActivityStatus = CfgDefines.ECC200DataRecoderActivityStatus.Unknown;
            List<PartDetails> partDetails = new List<PartDetails>();

            FtpWebRequest reqFTP = null;

            try
            {
                reqFTP = (FtpWebRequest)WebRequest.Create(new Uri(m_sUri));
                reqFTP.UseBinary = true;
                reqFTP.Credentials = new NetworkCredential(m_sUsername, m_sPassword);
                reqFTP.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                using (WebResponse response = reqFTP.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        string line = reader.ReadLine();
                        while (line != null)
                        {
                            if (LoggingApi.IsServiceDebugEnabled())
                                WriteServiceLog(ESeverity.DEBUG, "F3681.GetPartFilesDetails:ListDictionary:line= " + line);
                            // Lines that contain '#' are only logged here; the tests below still
                            // process them.
                            if (line.ToLower().Contains("#"))
                            {
                                if (LoggingApi.IsServiceDebugEnabled())
                                    WriteServiceLog(ESeverity.DEBUG, "F3681.GetPartFilesDetails:ListDictionary:line.Contains(\"#\")");
                            }

                            // Once the status is Active, later lines are no longer searched for
                            // the name.
                            if (eCC200DataRecoderActivityStatus == CfgDefines.ECC200DataRecoderActivityStatus.Unknown)
                            {
                                if (line.Contains(m_sCC200DataRecorderActiveFileName))
                                {
                                    eCC200DataRecoderActivityStatus = CfgDefines.ECC200DataRecoderActivityStatus.Active;
                                }
                            }

                            // When sSpecialExt is "csv", the part extensions are skipped, so only
                            // the sync-exclude test and the csv test can add entries.
                            if(sSpecialExt != "csv") 
                            {
                                foreach (string sPartNameExt in m_saPartNameExt)
                                {
                                    if (line.ToLower().EndsWith("." + sPartNameExt))
                                    {
                                        if (LoggingApi.IsServiceDebugEnabled()) 
                                            WriteServiceLog(ESeverity.DEBUG, "F3572.GetPartFilesDetails:partDetails.Add 1:line= " + line);
                                        partDetails.Add(new PartDetails(line, false));
                                    }
                                }
                            }
                            // Unlike the other tests, this one does not lower-case the line, so
                            // the case must match m_sSyncExcludeExt exactly. These entries carry
                            // true.
                            if (line.EndsWith("." + m_sSyncExcludeExt))
                            {
                                if (LoggingApi.IsServiceDebugEnabled()) 
                                    WriteServiceLog(ESeverity.DEBUG, "F3572.GetPartFilesDetails:partDetails.Add 2:line= " + line);
                                partDetails.Add(new PartDetails(line, true));
                            }
                            // An empty sSpecialExt turns this test off.
                            if (sSpecialExt.Length > 0)
                            {
                                if (line.ToLower().EndsWith("." + sSpecialExt))
                                {
                                    if (LoggingApi.IsServiceDebugEnabled()) 
                                        WriteServiceLog(ESeverity.DEBUG, "F3572.GetPartFilesDetails:partDetails.Add 3:line= " + line);
                                    partDetails.Add(new PartDetails(line, false));
                                }
                            }
                            line = reader.ReadLine();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteServiceLogStartup(ESeverity.ERROR, "GetPartFilesDetails on FTP failed: " + Basis.getExceptionDetails(ex));
                throw;
            }
            return partDetails.ToArray();
        }

        /// <summary>
        /// Probes the server with the same detailed-listing request as GetPartFilesDetails and
        /// reads at most one line. Any exception, including a malformed URI, yields false and is
        /// neither logged nor rethrown.
        /// </summary>
        public override bool IsAccessAvailable()
        {
            FtpWebRequest reqFTP = null;

            try
            {
                reqFTP = (FtpWebRequest)WebRequest.Create(new Uri(m_sUri));
                reqFTP.UseBinary = true;
                reqFTP.Credentials = new NetworkCredential(m_sUsername, m_sPassword);
                reqFTP.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                using (WebResponse response = reqFTP.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        string line = reader.ReadLine();
                    }
                }
            }
            catch(Exception) { return false; }
            return true;
        }

        /// <summary>
        /// No server request is made; the returned object carries only the given name and the value
        /// 1.
        /// </summary>
        public override PartsFtpFile GetPartFile(string sFileName)
        {
            return new PartsFtpFile(sFileName, 1);
        }

        /// <summary>
        /// Uploads one matching file from the folder. When several match, the last one found by
        /// Directory.GetFiles is used. Errors, including "File not found", are logged and
        /// rethrown.
        /// </summary>
        public override bool Copy2FtpServer(string sourceFolder)
        {
            FileInfo fi = null;

            try
            {
                {
                    string[] fileEntries = Directory.GetFiles(sourceFolder, "*.*");
                    foreach (string fileName in fileEntries)
                    {
                        foreach (string sPartNameExt in m_saPartNameExt)
                        {
                            if (fileName.ToLower().EndsWith("." + sPartNameExt))
                            {
                                fi = new FileInfo(fileName);
                            }
                        }
                    }
                    if (fi == null)
                    {
                        throw new Exception("File not found");
                    }
                }


                // The name is escaped so characters such as '#' or '?' stay part of the path and
                // do not end it, and a space stays a space.
                string ftpdest = m_sUri + "/" + Uri.EscapeDataString(fi.Name);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(ftpdest));
                request.Credentials = new NetworkCredential(m_sUsername, m_sPassword);
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.UseBinary = true;
                // ContentLength announces the full file size before any data is streamed.
                request.ContentLength = fi.Length;

                // CopyToStream
                int buffLength = 2048;
                byte[] buff = new byte[buffLength];
                using (FileStream fs = fi.OpenRead())
                using (Stream stream = request.GetRequestStream())
                { 
                    // Copies in 2048-byte chunks until Read returns 0. A 5000-byte file goes up as
                    // 2048, 2048 and 904 bytes.
                    int contentLen = fs.Read(buff, 0, buffLength);
                    while (contentLen != 0)
                    {
                        stream.Write(buff, 0, contentLen);
                        contentLen = fs.Read(buff, 0, buffLength);
                    }
                }
            }
            catch (Exception ex)
            {
                if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.ERROR, "Copy2FtpServer " + sourceFolder + " on FTP failed: " + Basis.getExceptionDetails(ex));
                throw;
            }
            // Reaching this line means the upload succeeded; every failure path throws instead.
            return true;
        }

        /// <summary>
        /// The local file is created or truncated before the request is sent, so a failed download
        /// leaves an empty or partial file behind. Errors are logged and rethrown.
        /// </summary>
        public override void CopyFromFtpServer(string sFileName, string destinationFolder)
        {
            try
            {
                using (FileStream writer = new FileStream(Path.Combine(destinationFolder, sFileName), FileMode.Create))
                {
                    // The remote name is escaped, while the unescaped sFileName names the local
                    // file in destinationFolder.
                    string ftpdest = m_sUri + "/" + Uri.EscapeDataString(sFileName);
                    FtpWebRequest reqFTP;
                    reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri(ftpdest));
                    reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;
                    reqFTP.UseBinary = true;
                    reqFTP.Credentials = new NetworkCredential(m_sUsername, m_sPassword);
                    using (FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse())
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            long size = response.ContentLength;

                            int buffLength = 2048;
                            int contentLen;
                            byte[] buff = new byte[buffLength];

                            // Reads until the response stream returns no more bytes, writing each
                            // chunk to the local file as it arrives.
                            contentLen = stream.Read(buff, 0, buffLength);

                            while (contentLen > 0)
                            {
                                writer.Write(buff, 0, contentLen);
                                contentLen = stream.Read(buff, 0, buffLength);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteServiceLogStartup(ESeverity.ERROR, "CopyFromFtpServer " + sFileName + " on FTP failed: " + Basis.getExceptionDetails(ex));
                throw;
            }
        }

        public override bool IsDataRecorderActive(out string sReason)
        {
            sReason = "not implemented";
            return true;
        }

        /// <summary>
        /// Sends a delete for the escaped name. KeepAlive is false, so the control connection
        /// closes after this request. The response body is read to its end and then discarded.
        /// </summary>
        public override void DeletePartItem(string sFileName)
        {
            try
            {
                string ftpdest = m_sUri + "/" + Uri.EscapeDataString(sFileName);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(ftpdest));
                request.Credentials = new NetworkCredential(m_sUsername, m_sPassword);
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.DeleteFile;
                string result = String.Empty;
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    long size = response.ContentLength;
                    using (Stream datastream = response.GetResponseStream())
                    using (StreamReader sr = new StreamReader(datastream))
                    {
                        result = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.ERROR, "DeletePartItem " + sFileName + " on FTP failed: " + Basis.getExceptionDetails(ex));
                throw;
            }
        }

        /// <summary>
        /// Requests the file's timestamp. On any failure the error is logged and DateTime.MinValue
        /// is returned instead of an exception.
        /// </summary>
        public override DateTime GetChangeTime(string sFileName)
        {
            FtpWebRequest ftpWebRequest = null;
            DateTime lastModified = DateTime.MinValue;
            try
            {
                ftpWebRequest = (FtpWebRequest)WebRequest.Create(new Uri(m_sUri + "/" + Uri.EscapeDataString(sFileName)));
                ftpWebRequest.Method = WebRequestMethods.Ftp.GetDateTimestamp;
                ftpWebRequest.UseBinary = true;
                ftpWebRequest.Credentials = new NetworkCredential(m_sUsername, m_sPassword);
                using (FtpWebResponse response = (FtpWebResponse)ftpWebRequest.GetResponse())
                {
                    using (var reader = new StringReader(response.StatusDescription))
                    {
                        // The status line begins with a three-digit reply code and a space, so
                        // Substring(4) leaves the fourteen-digit timestamp that ParseExact
                        // expects. A shorter status or any other format throws and ends in the
                        // catch.
                        string dateString = reader.ReadLine().Substring(4);
                        lastModified = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", CultureInfo.InvariantCulture.DateTimeFormat);
                        // The value returned is response.LastModified, but the parse above still
                        // has to succeed for the method to reach this line.
                        lastModified = response.LastModified;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteServiceLogStartup(ESeverity.ERROR, "GetChangeTime " + sFileName + " on FTP failed: " + Basis.getExceptionDetails(ex));
            }
            return lastModified;
        }
    }
}
