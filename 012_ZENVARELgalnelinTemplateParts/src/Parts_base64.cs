/*
 * Gives part-file access on an injection molding machine controller through a shared EmiClient: it
 * lists, uploads, downloads and deletes files and reads their timestamps under one remote root
 * directory. The constructor picks that root, either the default or the data recorder source path
 * for that role. It also fixes the address, port and operating-user credentials, and connects and
 * logs in once if the client is not already connected. Later calls reuse that connection and build
 * every remote path by appending a bare file name to the root. GetPartFilesDetails reconnects when
 * its listing comes back null, and IsDataRecorderActive can reconnect both before and after
 * reading its parameter.
 */
using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Emi;
using ZENVAREL.galnelin.Template.Logging;
using System;

namespace ZENVAREL.galnelin.Template.Parts
{
    class Parts_base64 : PartsBaseFtp
    {
        /// <summary>
        /// Credentials, address and port are kept so later methods can reconnect and log in again
        /// with the same values the constructor chose.
        /// </summary>
        protected string m_sUsername;
        protected string m_sPassword;
        protected string m_sIPAddress;
        protected int m_iPort;
        /// <summary>
        /// The client is passed in by the caller; this class connects and logs in on it but never
        /// disconnects it.
        /// </summary>
        protected EmiClient m_emiClient;
        /// <summary>
        /// Default remote root, replaced in the constructor for the data recorder source role; file
        /// names are appended to it directly, so it has to end with '/'.
        /// </summary>
        protected string m_sEmiPartDataRootDir = "master:///var/lib/zenvarel/machinery/data/";

        public Parts_base64(EmiClient emiClient, CfgMachineAttributes machineAttributes, CfgPortAttributes portAttributes, string sMachinePath, string sRoleName, string sPathName) : base(machineAttributes, portAttributes, sMachinePath, sRoleName, sPathName)
        {
            // Only the data recorder source role reads its own root from the machine
            // configuration; every other role keeps the default.
            if (sRoleName == CfgDefines.ROLE_NAME_DATA_RECORDER_SOURCE)
            {
                m_sEmiPartDataRootDir = ConfigurationApi.GetSingleton().GetMachineConfiguration(m_sMachineId).DataRecorderProperties.Base64SourcePath;
            }
            // The machine type is stored as an integer item and cast to the enum; only the two
            // cases below are accepted.
            ECfgMachType eMachineType = (ECfgMachType)(machineAttributes.GetItemValue(ECfgItemId.MachineControlMachineType).GetAsInt());

            switch (eMachineType)
            {
                // The first case falls through to the second, so both machine types share the same
                // setup.
                case ECfgMachType.E_MACH_TYPE_INJ_EN_C300:

                case ECfgMachType.E_MACH_TYPE_INJ_EN_C100:

                    m_sUsername     = machineAttributes.GetItemValue(ECfgItemId.MachineControlOperatingUserName).GetAsString();
                    m_sPassword     = machineAttributes.GetItemValue(ECfgItemId.MachineControlOperatingUserPassword).GetAsString();
                    m_sIPAddress    = portAttributes.GetItemValue(ECfgItemId.InjectionMoldingMachineIpAddress).GetAsString();
                    // The port defaults to 10050 and is replaced only when the controller runs on
                    // the local host.
                    m_iPort         = 10050;
                    m_emiClient     = emiClient;

                    if (machineAttributes.GetItemValue(ECfgItemId.MachineControlOnLocalhost).GetAsBool())
                    {
                        m_sIPAddress    = "127.0.0.1";
                        m_iPort         = machineAttributes.GetItemValue(ECfgItemId.MachineControlOnLocalhostPort).GetAsInt();
                    }

                    // Connecting only when the client is not yet connected lets several instances
                    // share one client without opening it again.
                    if (m_emiClient.IsConnected == false)
                    {
                        bool bConnect = m_emiClient.Connect(m_sIPAddress, m_iPort);
                        if (bConnect == true)
                        {
                            // at the moment we will use the User account to get access on base64
                            bool bLogin = m_emiClient.LoginUser(m_sUsername, m_sPassword);
                        }
                    }
                    break;
                default:

                    // Any other machine type aborts construction, so no instance exists for
                    // unsupported controllers.
                    throw new Exception("Parts_sFtp constructor failed: incompatibel machine type " + eMachineType);
            }
        }

        /// <summary>
        /// Lists the root directory and returns the bare names of entries whose lowercased path
        /// ends in '.' plus one of the configured extensions.
        /// </summary>
        public override string[] GetPartFiles(out bool bSuccess)
        {
            // bSuccess starts true and is cleared only by an exception; a null listing still
            // counts as success with an empty result.
            bSuccess = true;

            System.Collections.Generic.List<string> lsRet = new System.Collections.Generic.List<string>();

            try
            {
                System.Collections.Generic.List<string> list = m_emiClient.FileServiceListPathsRequest(m_sEmiPartDataRootDir);

                if (list != null)
                {
                    foreach (string s in list)
                    {
                        foreach (string sExt in m_saPartNameExt)
                        {
                            // The entry is lowercased but the extension is not, so only lowercase
                            // extensions in m_saPartNameExt can match; an entry matching two
                            // extensions is added twice.
                            if (s.ToLower().EndsWith("." + sExt))
                            {
                                // Keeps the text after the last '/': '/var/lib/x/a.abc' yields
                                // 'a.abc', and with no '/' LastIndexOf gives -1, so the whole
                                // string is kept.
                                lsRet.Add(s.Substring(s.LastIndexOf('/') + 1));
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                WriteServiceLogStartup(ESeverity.E_ERROR, "GetPartFiles on base64 failed: " + Basis.getExceptionDetails(exc));
                // Entries collected before the failure are discarded so the caller never gets a
                // partial list together with bSuccess false.
                lsRet.Clear();
                bSuccess = false;
            }

            return lsRet.ToArray();
        }

        /// <summary>
        /// Returns true without contacting the controller; connection problems surface in the other
        /// methods instead.
        /// </summary>
        public override bool IsAccessAvailable()
        {
            // we're always available!
            return true;
        }

        /// <summary>
        /// Builds a PartDetails for each entry matching a part extension or, when given,
        /// sSpecialExt, pairing the bare name with the root directory's write permission and the
        /// entry's parsed modification time.
        /// </summary>
        public override PartDetails[]
            GetPartFilesDetails(string sSpecialExt, out CfgDefines.ECC200DataRecoderActivityStatus eCC200DataRecoderActivityStatus)
        {
            // The activity status is never evaluated here and always comes back Unknown.
            eCC200DataRecoderActivityStatus = CfgDefines.ECC200DataRecoderActivityStatus.Unknown;

            System.Collections.Generic.List<PartDetails> lsRet = new System.Collections.Generic.List<PartDetails>();

            try
            {
                System.Collections.Generic.List<string> list = m_emiClient.FileServiceListPathsRequest(m_sEmiPartDataRootDir);
                // check whether we have write access to the directory using EMI service
                var dirProperties = m_emiClient.GetFileProperties(m_sEmiPartDataRootDir);

                if (list != null)
                {
                    foreach (string sTemp in list)
                    {
                        foreach (string sExt in m_saPartNameExt)
                        {
                            if (sTemp.ToLower().EndsWith("." + sExt))
                            {
                                // Each matching entry costs one extra property request to the
                                // controller.
                                EmiFileProperties fileProperties = m_emiClient.GetFileProperties(sTemp);

                                if (fileProperties != null)
                                {
                                    // Skips entries whose Path is "---" or whose time text is
                                    // shorter than 19 characters, so the fixed Substring offsets
                                    // below stay inside the string.
                                    if (fileProperties.Path != "---" && fileProperties.LastModifiedTime.Length >= 19)
                                    {
                                        string sFileName = sTemp.Substring(sTemp.LastIndexOf('/') + 1);
                                        bool bWriteAccess = dirProperties.Permissions.Contains("OWNER_WRITE");
                                        // LastModifiedTime is read by fixed positions in a
                                        // 'YYYY-MM-DD hh:mm:ss' layout: year at 0-3, month 5-6,
                                        // day 8-9, hour 11-12, minute 14-15, second 17-18; the
                                        // separator characters are never parsed. A non-numeric
                                        // field makes int.Parse throw, which the outer catch turns
                                        // into an empty result.
                                        System.DateTime dtTime = new System.DateTime(int.Parse(fileProperties.LastModifiedTime.Substring(0, 4)),
                                                                                     int.Parse(fileProperties.LastModifiedTime.Substring(5, 2)),
                                                                                     int.Parse(fileProperties.LastModifiedTime.Substring(8, 2)),
                                                                                     int.Parse(fileProperties.LastModifiedTime.Substring(11, 2)),
                                                                                     int.Parse(fileProperties.LastModifiedTime.Substring(14, 2)),
                                                                                     int.Parse(fileProperties.LastModifiedTime.Substring(17, 2)));
                                        lsRet.Add(new PartDetails(sFileName, bWriteAccess, dtTime));
                                    }
                                }
                            }
                        }

                        // The special extension is tested separately from the part extensions, so
                        // a name matching both is reported twice; an empty sSpecialExt skips this
                        // test.
                        if (sSpecialExt.Length > 0)
                        {
                            if (sTemp.ToLower().EndsWith("." + sSpecialExt))
                            {
                                EmiFileProperties fileProperties = m_emiClient.GetFileProperties(sTemp);

                                if (fileProperties != null)
                                {
                                    if (fileProperties.Path != "---" && fileProperties.LastModifiedTime.Length >= 19)
                                    {
                                        string sFileName = sTemp.Substring(sTemp.LastIndexOf('/') + 1);
                                        bool bWriteAccess = dirProperties.Permissions.Contains("OWNER_WRITE");
                                        System.DateTime dtTime = new System.DateTime(int.Parse(fileProperties.LastModifiedTime.Substring(0, 4)),
                                                                                     int.Parse(fileProperties.LastModifiedTime.Substring(5, 2)),
                                                                                     int.Parse(fileProperties.LastModifiedTime.Substring(8, 2)),
                                                                                     int.Parse(fileProperties.LastModifiedTime.Substring(11, 2)),
                                                                                     int.Parse(fileProperties.LastModifiedTime.Substring(14, 2)),
                                                                                     int.Parse(fileProperties.LastModifiedTime.Substring(17, 2)));
                                        lsRet.Add(new PartDetails(sFileName, bWriteAccess, dtTime));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A null listing is treated as a lost connection: the method reconnects and
                    // logs in, then returns an empty array so that a later call can list again.
                    bool bConnect = m_emiClient.Connect(m_sIPAddress, m_iPort);

                    if (bConnect == true)
                    {
                        // at the moment we will use the user account to get access on base64
                        bool bLogin = m_emiClient.LoginUser(m_sUsername, m_sPassword);
                    }
                }
            }
            catch (Exception exc)
            {
                WriteServiceLogStartup(ESeverity.E_ERROR, "GetPartFilesDetails on base64 failed: " + Basis.getExceptionDetails(exc));
                // Any failure, including a single bad timestamp, empties the whole result instead
                // of returning the entries read so far.
                lsRet.Clear();
            }

            return lsRet.ToArray();
        }

        public override PartsFtpFile GetPartFile(string sFileName)
        {
            // Only wraps the name with a fixed second argument of 1; nothing is read from the
            // controller.
            return new PartsFtpFile(sFileName, 1);
        }

        public override bool Copy2FtpServer(string sourceFolder)
        {
            try
            {
                string sTransferFile = null;

                // Scans the local folder and keeps the last file whose lowercased path ends with a
                // part extension; earlier matches are overwritten, so only one file is uploaded.
                foreach (string s in System.IO.Directory.GetFiles(sourceFolder, "*.*"))
                {
                    foreach (string sExt in m_saPartNameExt)
                    {
                        if (s.ToLower().EndsWith("." + sExt))
                        {
                            sTransferFile = s;
                        }
                    }
                }

                // if no file found ... report an error
                if (sTransferFile == null)
                {
                    // Thrown inside the try, so a missing file ends as a logged false return like
                    // any transfer failure.
                    throw new Exception("File not found: " + sourceFolder);
                }

                string sFileName = System.IO.Path.GetFileName(sTransferFile);

                // put the file to the server
                bool bAdmin = m_emiClient.UploadFileToServer(m_sEmiPartDataRootDir + sFileName, sTransferFile);

                if (bAdmin == false)
                {
                    throw new Exception("Can't transfer file to CC300: " + sTransferFile);
                }
            }
            catch (Exception exc)
            {
                // Every failure, including a missing file, is logged and reported as false rather
                // than thrown.
                WriteServiceLogStartup(ESeverity.E_ERROR, "Copy2FtpServer on base64 failed: " + Basis.getExceptionDetails(exc));
                return false;
            }
            return true;
        }

        public override void CopyFromFtpServer(string sFileName, string destinationFolder)
        {
            try
            {
                // Downloads root plus sFileName into destinationFolder with up to three attempts
                // and a 500 ms pause between them, so a failing download waits about one second in
                // total.
                string fileTarget = System.IO.Path.Combine(destinationFolder, sFileName);

                // get the file from the server
                if (m_emiClient.DownloadFileFromServer(m_sEmiPartDataRootDir + sFileName, fileTarget) == false)
                {

                    WriteServiceLogStartup(ESeverity.E_ERROR, "F3748.DownloadFileFromServer failed, wait 500ms and retry first time!");
                    System.Threading.Thread.Sleep(500);
                    // get the file from the server
                    if (m_emiClient.DownloadFileFromServer(m_sEmiPartDataRootDir + sFileName, fileTarget) == false)
                    {

                        WriteServiceLogStartup(ESeverity.E_ERROR, "F3748.DownloadFileFromServer failed, wait 500ms and retry second time!");
                        System.Threading.Thread.Sleep(500);
                        // get the file from the server
                        if (m_emiClient.DownloadFileFromServer(m_sEmiPartDataRootDir + sFileName, fileTarget) == false)
                        {
                            throw new Exception("F3748.Can't transfer file from CC300 (three times): " + sFileName);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // After the third failed attempt the exception is logged here and not rethrown.
                WriteServiceLogStartup(ESeverity.E_ERROR, "CopyFromFtpServer on base64 failed: " + Basis.getExceptionDetails(exc));
             }
        }

        /// <summary>
        /// Reads the recorder flag parameter: first resolves it with GetParameterPhraseRequest,
        /// then reads its value, and returns true only if the value text is exactly 'true'.
        /// </summary>
        public override bool IsDataRecorderActive(out string sReason)
        {
            string sTemp, sError;
            bool bReconnectNeeded;

            // When the client is down, sReason is set to the deactivated text first; a reconnect
            // with a successful login lets the method go on and overwrite it, while any failure
            // returns false with that reason.
            if (!m_emiClient.IsConnected)
            {
                sReason = "deactivated because EmiClient is not connected";
                // reconnect to base64 - this try is needed for stability reason, but we have to set recorder inactive first!
                bool bConnect = m_emiClient.Connect(m_sIPAddress, m_iPort);
                if (bConnect == true)
                {
                    // at the moment we will use the user account
                    bool bLogin = m_emiClient.LoginUser(m_sUsername, m_sPassword);
                    if (!bLogin)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            // Reset before the call, which may set it to ask for a reconnect.
            bReconnectNeeded = false;

            if (m_emiClient.GetParameterPhraseRequest(out sTemp, "cc300://imm/cm#//c.DataRecorder1/p.sv_bRecorderActive/v", out sError, out bReconnectNeeded))
            {
                if (m_emiClient.GetParameterValueRequest(out sTemp, "cc300://imm/cm#//c.DataRecorder1/p.sv_bRecorderActive/v", out sError))
                {
                    // The comparison is case-sensitive, so text such as 'True' or '1' counts as
                    // deactivated.
                    if (sTemp == "true")
                    {
                        sReason = "activated by parameter: cc300://imm/cm#//c.DataRecorder1/p.sv_bRecorderActive/v = " + sTemp;
                        return true;
                    }
                    else
                    {
                        sReason = "deactivated by parameter: cc300://imm/cm#//c.DataRecorder1/p.sv_bRecorderActive/v = " + sTemp;
                        return false;
                    }
                }
                else
                {
                    sReason = "deactivated by invalid value of parameter: cc300://imm/cm#//c.DataRecorder1/p.sv_bRecorderActive/v";
                    return false;
                }
            }
            else
            {
                sReason = "deactivated because GetParameterPhraseRequest returns false: cc300://imm/cm#//c.DataRecorder1/p.sv_bRecorderActive/v" + " details: " + sError;
                // The method reconnects only when the phrase request asks for it; this call still
                // returns false, and the next call uses the new connection.
                if (bReconnectNeeded)
                {
                    // reconnect to base64 - this try is needed for stability reason, but we have to set recorder inactive first!
                    bool bConnect = m_emiClient.Connect(m_sIPAddress, m_iPort);
                    if (bConnect == true)
                    {
                        // at the moment we will use the User account to get access on base64
                        bool bLogin = m_emiClient.LoginUser(m_sUsername, m_sPassword);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Unlike the other operations here, a failed delete is logged and then rethrown to the
        /// caller.
        /// </summary>
        public override void DeletePartItem(string sFileName)
        {
            try
            {
                // delete the file on the server using EMI
                if (m_emiClient.FileServiceDeleteRequest(m_sEmiPartDataRootDir + sFileName) == false)
                {
                    throw new Exception("Can't delete file from CC300: " + sFileName);
                }
            }
            catch (Exception exc)
            {
                WriteServiceLogStartup(ESeverity.E_ERROR, "DeletePartItem on base64 failed: " + Basis.getExceptionDetails(exc));
                throw;
            }
        }

        public override System.DateTime GetChangeTime(string sFileName)
        {
            try
            {
                // Uses the same fixed-position timestamp parsing as GetPartFilesDetails but
                // without the length check, so a short time text throws and ends in the catch.
                EmiFileProperties fileProperties = m_emiClient.GetFileProperties(m_sEmiPartDataRootDir + sFileName);

                if (fileProperties.Path != "---")
                {
                    System.DateTime dtTime = new System.DateTime(int.Parse(fileProperties.LastModifiedTime.Substring(0, 4)),
                                                                 int.Parse(fileProperties.LastModifiedTime.Substring(5, 2)),
                                                                 int.Parse(fileProperties.LastModifiedTime.Substring(8, 2)),
                                                                 int.Parse(fileProperties.LastModifiedTime.Substring(11, 2)),
                                                                 int.Parse(fileProperties.LastModifiedTime.Substring(14, 2)),
                                                                 int.Parse(fileProperties.LastModifiedTime.Substring(17, 2)));
                    return dtTime;
                }
            }
            catch (Exception exc)
            {
                WriteServiceLogStartup(ESeverity.E_ERROR, "GetChangeTime on base64 failed: " + Basis.getExceptionDetails(exc));
            }
            // DateTime.MinValue means the time could not be read, either because Path was '---' or
            // because an exception was logged.
            return DateTime.MinValue;
        }
    }
}
