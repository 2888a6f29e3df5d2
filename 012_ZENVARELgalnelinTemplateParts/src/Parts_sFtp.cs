/*
 * Gives part-file access on the machine controller over SFTP using SSH.NET's SftpClient, under one
 * remote root chosen by role. The constructor only stores the service-user credentials, the
 * address and the root. The client is created lazily by ConnectSFtpClient, which every remote
 * operation calls first and which keeps one client in m_sftpClient, replacing it once it has lost
 * its connection. When a remote call fails, the method logs the error, drops the client through
 * DisconnectSFtpClient and rethrows, so the next call starts with a fresh connection.
 */
using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Logging;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace ZENVAREL.galnelin.Template.Parts
{
    class Parts_sFtp : PartsBaseFtp
    {
        /// <summary>
        /// Remote root directory; file names are appended to it directly, so it has to end with the
        /// path separator.
        /// </summary>
        protected string m_ssFtpPartDataRootDir;
        protected string m_sUsername;
        protected string m_sPassword;
        protected string m_sIPAddress;
        /// <summary>
        /// Single client for all operations, null until the first connect and again after any
        /// failure.
        /// </summary>
        protected SftpClient m_sftpClient = null;

        public Parts_sFtp(CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath, string sRoleName, string sPathName) : base(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName)
        {
            ECfgMachType eMachineType = (ECfgMachType)(machineAttributes.GetItemValue(ECfgItemId.MachineControlMachineType).GetAsInt());
            switch (eMachineType)
            {
                // The first case falls through, so both machine types use the service user and the
                // same setup.
                case ECfgMachType.E_MACH_TYPE_INJ_EN_C300:

                case ECfgMachType.E_MACH_TYPE_INJ_EN_C100:

                    m_sUsername = machineAttributes.GetItemValue(ECfgItemId.MachineControlServiceUserName).GetAsString();
                    m_sPassword = machineAttributes.GetItemValue(ECfgItemId.MachineControlServiceUserPassword).GetAsString();
                    // The data recorder source role reads its own root; every other role uses the
                    // general root from the same machine configuration.
                    if (sRoleName == CfgDefines.ROLE_NAME_DATA_RECORDER_SOURCE)
                    {
                        m_ssFtpPartDataRootDir = ConfigurationApi.GetSingleton().GetMachineConfiguration(m_sMachineId).DataRecorderProperties.SFtpSourcePath;
                    }
                    else // all others
                    {
                        m_ssFtpPartDataRootDir = ConfigurationApi.GetSingleton().GetMachineConfiguration(m_sMachineId).General.CC300sFtpRoot;
                    }
                    m_sIPAddress    = portAttributes.GetItemValue(ECfgItemId.InjectionMoldingMachineIpAddress).GetAsString();
                    break;

                default:

                    // Any other machine type aborts construction, so no instance exists for
                    // unsupported controllers.
                    throw new Exception("Parts_sFtp constructor failed: incompatibel machine type " + eMachineType);
            }

        }

        /// <summary>
        /// Creates and connects a client when none exists or the kept one has lost its
        /// connection, then returns true. A connect failure clears the field and propagates.
        /// </summary>
        private bool ConnectSFtpClient()
        {
            // A client that is kept but no longer connected is disposed and cleared, so the next
            // block builds a new one.
            if (m_sftpClient != null && !m_sftpClient.IsConnected)
            {
                DisconnectSFtpClient();
            }
            if (m_sftpClient == null)
            {
                // Connects on the fixed SSH port 22 with password authentication and a 40 second
                // timeout.
                m_sftpClient = new SftpClient(m_sIPAddress, 22, m_sUsername, m_sPassword);
                m_sftpClient.ConnectionInfo.Timeout = TimeSpan.FromSeconds(40);
                try
                {
                    WriteServiceLogStartup(ESeverity.E_INFO, "Try to connect on sFTP!");
                    m_sftpClient.Connect();
                }
                catch (Exception exc)
                {
                    WriteServiceLogStartup(ESeverity.E_ERROR, "Connect on sFTP failed: " + Basis.getExceptionDetails(exc));
                    // The failed client is disposed and the field cleared before rethrowing, so a
                    // later call retries from scratch.
                    m_sftpClient.Dispose();
                    m_sftpClient = null;
                    throw;          // inform upper methods
                }
                WriteServiceLogStartup(ESeverity.E_INFO, "Connect on sFTP successfully!");
                return true;
            }
            else
            {
                // Reached only with a kept client that passed the connection check above, so this
                // normally reports true.
                return m_sftpClient.IsConnected;
            }
        }

        /// <summary>
        /// Clears the field in every case, even when Disconnect throws, so ConnectSFtpClient
        /// creates a new client afterwards.
        /// </summary>
        private void DisconnectSFtpClient()
        {
            if (m_sftpClient != null)
            {
                try
                {
                    m_sftpClient.Disconnect();
                    m_sftpClient.Dispose();
                }
                catch (Exception exc)
                {
                    WriteServiceLogStartup(ESeverity.E_ERROR, "Disonnect on sFTP failed: " + Basis.getExceptionDetails(exc));
                    m_sftpClient.Dispose();
                }
            }
            m_sftpClient = null;
        }

        public override string[] GetPartFiles(out bool bSuccess)
        {
            // bSuccess mirrors the connect result; a connect exception propagates out of this
            // method.
            bSuccess = ConnectSFtpClient();

            List<string> lsRet = new List<string>();

            if (bSuccess)
            {
                try
                {
                    List<Renci.SshNet.Sftp.SftpFile> list = new List<Renci.SshNet.Sftp.SftpFile>(m_sftpClient.ListDirectory(m_ssFtpPartDataRootDir));

                    foreach (Renci.SshNet.Sftp.SftpFile s in list)
                    {
                        foreach (string sExt in m_saPartNameExt)
                        {
                            // The entry name is lowercased but the extension is not, so only
                            // lowercase extensions in m_saPartNameExt can match; an entry matching
                            // two extensions is added twice.
                            if (s.Name.ToLower().EndsWith("." + sExt))
                            {
                                lsRet.Add(s.Name);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    WriteServiceLogStartup(ESeverity.E_ERROR, "GetPartFiles on sFTP failed: " + Basis.getExceptionDetails(exc));
                    bSuccess = false;
                    DisconnectSFtpClient();
                    // Rethrown after dropping the client, so the caller sees the exception and the
                    // next call reconnects.
                    throw;
                }
            }

            return lsRet.ToArray();
        }

        public override bool IsAccessAvailable()
        {
            // Availability means a connection exists or can be made now; a connect failure throws
            // rather than returning false.
            return ConnectSFtpClient();
        }

        public override PartDetails[] GetPartFilesDetails(string sSpecialExt, out CfgDefines.ECC200DataRecoderActivityStatus eCC200DataRecoderActivityStatus)
        {
            eCC200DataRecoderActivityStatus = CfgDefines.ECC200DataRecoderActivityStatus.Unknown;

            List<PartDetails> lsRet = new List<PartDetails>();

            if (ConnectSFtpClient())
            {
                try
                {
                    // The root directory's group write bit is used as the write flag for every
                    // listed file.
                    Renci.SshNet.Sftp.SftpFile destinationFile = m_sftpClient.Get(m_ssFtpPartDataRootDir);
                    List<Renci.SshNet.Sftp.SftpFile> list = new List<Renci.SshNet.Sftp.SftpFile>(m_sftpClient.ListDirectory(m_ssFtpPartDataRootDir));
                    foreach (Renci.SshNet.Sftp.SftpFile s in list)
                    {
                        foreach (string sExt in m_saPartNameExt)
                        {
                            if (s.Name.ToLower().EndsWith("." + sExt))
                            {
                                // GetLastWriteTime makes one extra request per matching file.
                                lsRet.Add(new PartDetails(s.Name, destinationFile.GroupCanWrite, m_sftpClient.GetLastWriteTime(s.FullName)));
                            }
                        }
                        // Tested after the part extensions, so a file matching both is listed
                        // twice; an empty sSpecialExt skips this test.
                        if (sSpecialExt.Length > 0)
                        {
                            if (s.Name.ToLower().EndsWith("." + sSpecialExt))
                            {
                                lsRet.Add(new PartDetails(s.Name, destinationFile.GroupCanWrite, m_sftpClient.GetLastWriteTime(s.FullName)));
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    WriteServiceLogStartup(ESeverity.E_ERROR, "GetPartFilesDetails on sFTP failed on path: " + m_ssFtpPartDataRootDir + " with: " + Basis.getExceptionDetails(exc));
                    DisconnectSFtpClient();
                    throw;
                }
            }

            return lsRet.ToArray();
        }

        public override PartsFtpFile GetPartFile(string sFileName)
        {
            return new PartsFtpFile(sFileName, 1);
        }

        public override bool Copy2FtpServer(string sourceFolder)
        {
            FileInfo partFileInfo = null;
            try
            {
                // Keeps the last local file with a part extension, so with several matches only
                // the last one in the listing is uploaded.
                foreach (string s in System.IO.Directory.GetFiles(sourceFolder, "*.*"))
                {
                    foreach (string sExt in m_saPartNameExt)
                    {
                        if (s.ToLower().EndsWith("." + sExt))
                        {
                            partFileInfo = new FileInfo(s);
                        }
                    }
                }

                // if no file found ... report an error
                if (partFileInfo == null)
                {
                    // Thrown inside the outer try, so it is logged and rethrown like a transfer
                    // failure.
                    throw new Exception("File not found");
                }

                if (ConnectSFtpClient())
                {
                    // put the file to the server
                    try
                    {
                        // The local file is opened and uploaded to the root plus its bare name;
                        // the using block closes the stream before any reconnect.
                        using (FileStream fileStream = new FileStream(partFileInfo.FullName, FileMode.Open))
                        {
                            m_sftpClient.UploadFile(fileStream, m_ssFtpPartDataRootDir + partFileInfo.Name);
                        }
                    }
                    catch (Exception exc)
                    {
                        if (LoggingApi.IsServiceErrorEnabled())
                            WriteServiceLog(ESeverity.E_ERROR, "Copy2FtpServer " + sourceFolder + " on sFTP failed: " + Basis.getExceptionDetails(exc));
                        // Upload failures are logged here and logged again by the outer catch
                        // before they reach the caller.
                        DisconnectSFtpClient();
                        throw;
                    }
                }
            }
            catch (Exception exc)
            {
                if (LoggingApi.IsServiceErrorEnabled())
                    WriteServiceLog(ESeverity.E_ERROR, "Copy2FtpServer " + sourceFolder + " on sFTP failed: " + Basis.getExceptionDetails(exc));
                throw;
            }
            return true;
        }

        public override void CopyFromFtpServer(string sFileName, string destinationFolder)
        {
            if (ConnectSFtpClient())
            {
                try
                {
                    string fileTarget = Path.Combine(destinationFolder, sFileName);
                    // FileMode.Create truncates an existing local file of the same name before the
                    // download writes into it.
                    using (FileStream fileStream = new FileStream(fileTarget, FileMode.Create))
                    {
                        m_sftpClient.DownloadFile(m_ssFtpPartDataRootDir + sFileName, fileStream);
                    }
                }
                catch (Exception exc)
                {
                    WriteServiceLogStartup(ESeverity.E_ERROR, "CopyFromFtpServer " + sFileName + " on sFTP failed: " + Basis.getExceptionDetails(exc));
                    DisconnectSFtpClient();
                    throw;
                }
            }
        }

        public override bool IsDataRecorderActive(out string sReason)
        {
            // Always reports the recorder as inactive with a fixed reason; this transport never
            // queries the controller.
            sReason = "not implemented";
            return false;
        }

        public override void DeletePartItem(string sFileName)
        {
            if (ConnectSFtpClient())
            {
                try
                {
                    // The remote path is the root plus the bare file name.
                    m_sftpClient.DeleteFile(m_ssFtpPartDataRootDir + sFileName);
                }
                catch (Exception exc)
                {
                    if (LoggingApi.IsServiceErrorEnabled())
                        WriteServiceLog(ESeverity.E_ERROR, "DeletePartItem " + sFileName + " on sFTP failed: " + Basis.getExceptionDetails(exc));
                    DisconnectSFtpClient();
                    throw;
                }
            }
        }

        public override DateTime GetChangeTime(string sFileName)
        {
            // Starts at DateTime.MinValue, which is returned only if the connect step returns
            // false without throwing.
            DateTime dtRetVal = DateTime.MinValue;
            if (ConnectSFtpClient())
            {
                try
                {
                    dtRetVal = m_sftpClient.GetLastWriteTime(m_ssFtpPartDataRootDir + sFileName);
                }
                catch (Exception exc)
                {
                    WriteServiceLogStartup(ESeverity.E_ERROR, "GetChangeTime " + sFileName + " on sFTP failed: " + Basis.getExceptionDetails(exc));
                    DisconnectSFtpClient();
                    throw;
                }
            }

            return dtRetVal;
        }
    }
}
