/*
 * Holds one flat set of general settings as private fields whose initializers supply every
 * default, each exposed through a public property that reads and writes that field. Nearly all
 * properties store and return values unchanged, with no checks, so null strings, negative ints or
 * out-of-range numbers are kept as given. Three string settings differ: the user name, the
 * password and PartdataTransferHostActivated pass through Milan.Configuration.Coding in their
 * properties. Each of those three also has Get/Set methods that read and write the field without
 * coding. For those three, which accessor writes a value decides the form that the other accessor
 * later reads back. The other settings need no call order and share no state.
 */
namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    /// <summary>
    /// The class declares no constructor, so the implicit parameterless one is used and a new
    /// instance reports every field's initializer value until a setter runs.
    /// </summary>
    public class General
    {
        /// <summary>
        /// Fields are declared in the same order as the properties that expose them, from here down
        /// to _1924DelimiterAnswerFile, so a default can be found by position as well as by name.
        /// </summary>
        private bool getId_Multilanguage_Enabled = true;
        private bool xfiRemoteControlEnabled = true;
        private bool enableSequentialStartup = true;
        /// <summary>
        /// Typed as string despite the Enable prefix, so its property returns raw text, empty
        /// rather than null on a fresh instance, and does not return a bool.
        /// </summary>
        private string enableXmlJobAnswer = "";
        private bool enable7z = true;
        /// <summary>
        /// In a regular C# literal each \\ is one backslash, so the stored default is
        /// X2Fi\Release\X2Fi.exe, a relative path two folders deep; a value set later is kept
        /// exactly as given, with no check that the file exists.
        /// </summary>
        private string xfi_Path_And_Filename = "X2Fi\\Release\\X2Fi.exe";
        private bool enable_Machine_Specific_Mapping = true;
        private bool enableSynchronizer = false;
        /// <summary>
        /// Typed as string although the name ends in Sec: the default is the word DEACTIVATED, not
        /// a number, so this one field can hold either text or digits, and nothing in this class
        /// converts or checks it.
        /// </summary>
        private string syncMachineDateTimeIntervalSec = "DEACTIVATED";
        private string synchronizerExcludeExt = "ExcludeSync";
        /// <summary>
        /// Plain int with a default of 300; the setter accepts zero and negative values unchanged.
        /// </summary>
        private int synchronizerExcludeFailedTimeout = 300;
        /// <summary>
        /// The default holds nine characters, @ _ # $ % &amp; . + -, in one string; setting the
        /// property replaces the whole set rather than adding to it.
        /// </summary>
        private string allowed_Partdata_Special_Chars = "@_#$%&.+-";
        private bool should_Minimize_Window = false;
        private bool useOnlyRawPing = false;
        /// <summary>
        /// Field and property names need not match. This field is reached through
        /// Test_OPCUA_Server_Enabled, so searching for one name may miss the other.
        /// </summary>
        private bool m_testOPCUAServerEnabled = false;
        private bool test_System_Enabled = false;
        private bool m_testSupervisionEnabled = false;
        private bool m_writeKeepAliveFileEnabled = false;
        private bool testSupercomEnabled = false;
        private bool testC2kStartupEnabled = false;
        private bool testPingEnabled = false;
        /// <summary>
        /// No unit appears in the name; the default is 600 and any int is stored as given.
        /// </summary>
        private int loggingTime = 600;
        private bool enableLogSkippedHostItems = false;
        private bool enableLogNotTransferedHostItems = false;
        private bool enable_Log_4_TCommClass = false;
        private bool enableRemoteLogger = true;
        /// <summary>
        /// Stored as an int, so values outside the TCP port range 0 to 65535 are not rejected by
        /// this class.
        /// </summary>
        private int remoteLoggerTCPIPBasePort = 11000;
        private bool enableLog4RFSFileTransfers = false;
        private bool enableLogReqJob = false;
        private bool priorityClassHigh = true;
        /// <summary>
        /// 60000 ms is 60 seconds; zero or negative values are stored unchanged.
        /// </summary>
        private int scanIniIntervalMs = 60000;
        /// <summary>
        /// Defaults to 0, while the scan interval just above defaults to 60000.
        /// </summary>
        private int realtimeTestIntervalMs = 0;
        private bool enableThreadDiag = false;
        private bool enableLayerObjectsDiag = false;
        /// <summary>
        /// 120 seconds is two minutes; no bound is enforced.
        /// </summary>
        private int keepaliveTimeoutSec = 120;
        private bool downloadAutomaticAllowed = false;
        /// <summary>
        /// Two independent OPC call timeouts: 60000 ms (60 s) here and 10000 ms (10 s) on the next
        /// line. Nothing keeps one larger than the other.
        /// </summary>
        private int opcCallTimeoutBuildMs = 60000;
        private int opcCallTimeoutRuntimeMs = 10000;
        /// <summary>
        /// Both OPC strings default to non-null values, empty here and DE below, so a fresh
        /// instance never returns null for them.
        /// </summary>
        private string opc_Sv_Groups = "";
        private string opcDefaultLanguage = "DE";
        /// <summary>
        /// Named like a flag but typed int with a default of 0, so its property
        /// Enable_CC200_Without_Ems_License accepts any integer, not only 0 and 1. The field name
        /// is spelled Witout while the property is spelled Without.
        /// </summary>
        private int enableCC200WitoutEmsLicense = 0;
        private bool deleteCC200PartsetAfterTransfer = true;
        private string c2kAlarmInputPathAndName = "";
        /// <summary>
        /// Default 1; the setter accepts 0 or negative counts.
        /// </summary>
        private int minNumberOfCC200ConfigItems = 1;
        private bool enablePassiveCC200FTP = true;
        private string c2K_Text_Completition_For_FUs = "InjectionUnit";
        private bool c2K_Enable_Single_Group_Handling = false;
        private bool enable_CC200_Exponential_Transformation = false;
        /// <summary>
        /// Both user-list strings default to empty, not null, and are stored as single strings with
        /// no splitting in this class.
        /// </summary>
        private string deleteUsers = "";
        private string addUser = "";
        private bool enableEasyLog4CC200UserAdmin = false;
        private bool enable_XFi_Stop_On_Grey_Machine = true;
        /// <summary>
        /// Five filter codes as plain ints: User, System and State default to 0, Alarm to 8064 and
        /// Change to 16384. Each is stored separately and never combined or checked here.
        /// </summary>
        private int c2kOPCFiltercodeUser = 0;
        private int c2kOPCFiltercodeSystem = 0;
        private int c2kOPCFiltercodeState = 0;
        private int c2kOPCFiltercodeAlarm = 8064;
        private int c2kOPCFiltercodeChange = 16384;
        /// <summary>
        /// On/off switch kept as text. The defaults in this class use the words ACTIVATED and
        /// DEACTIVATED, but the setter takes any string, so another spelling or case is stored
        /// unchanged.
        /// </summary>
        private string c2kEventChangesRestartActivated = "ACTIVATED";
        private bool c2kEventChangesDstSafe = true;
        private bool c2kEventChangesWithoutMFNR = false;
        private bool enableSignedHostItems = false;
        private bool enablePartdataHostWithoutGrafik = true;
        private bool hostUploadErrorAsWarning = true;
        private bool enableHammerWatchdog = true;
        private bool enableJobHammerWatchdog = true;
        private bool enableMouldCounting = false;
        private bool enableMouldCountingXml = false;
        /// <summary>
        /// A relative path; as with the XFI path, \\ in the literal is one backslash, giving
        /// MouldShotCounter\reportMouldShots.xml.
        /// </summary>
        private string pathMouldCounting = "MouldShotCounter\\reportMouldShots.xml";
        /// <summary>
        /// A string holding the digit 0, not an int or bool, so its property returns that text.
        /// </summary>
        private string enableXfiMaster4Station = "0";
        /// <summary>
        /// Default of 60 seconds, stored as a plain int.
        /// </summary>
        private int cycletimeMouldCountingXmlSec = 60;
        /// <summary>
        /// Holds the stored form of the user name. Uvw1 encodes on set and applies Code on get.
        /// GetUserName and SetUserName read and write this field as it is. The initializer text is
        /// never encoded, so reading Uvw1 on a fresh instance passes that raw default through Code.
        /// </summary>
        private string m_userName = "USER 3";
        /// <summary>
        /// Same arrangement as m_userName: Pqr2 is the coded property, and GetPassword and
        /// SetPassword are the direct accessors.
        /// </summary>
        private string m_password = "PASSWORD_PLACEHOLDER";
        private string rfsPartsDir = "PARTS";
        private bool enableComServerReset = true;
        /// <summary>
        /// 5000 ms is 5 seconds.
        /// </summary>
        private int waitTimeAfterComServerResetMs = 5000;
        private int pCHostCMD4PMaxRetries = 3;
        /// <summary>
        /// Unlike the other ACTIVATED/DEACTIVATED strings, this one goes through Coding in its
        /// property. The field holds Encode's result when set through
        /// PartdataTransferHostActivated, or raw text when set by SetPartdataTransferHostActivated
        /// or left at its initializer.
        /// </summary>
        private string partdataTransferHostActivated = "ACTIVATED";
        private bool enable_PCHost_Cache_ParameterID = true;
        /// <summary>
        /// A parameter id kept as a string, so no numeric parsing happens here, and spaces or
        /// leading zeros in a set value are kept.
        /// </summary>
        private string pCHost_Cache_ParameterID = "1080";
        /// <summary>
        /// 60000 ms is 60 seconds.
        /// </summary>
        private int pCHost_Cache_Timeout_ms = 60000;
        /// <summary>
        /// Three related settings: a 60-second timeout, a count of 10 and a flag that defaults to
        /// false. They are separate fields, so turning the flag on keeps whatever timeout and count
        /// were last set.
        /// </summary>
        private int pCHost_ErrStxCatcher_Timeout_Sec = 60;
        private int pCHost_ErrStxCatcher_Count = 10;
        private bool pCHost_ErrStxCatcher_Enabled = false;
        private string rfsChangeLogWakeupActivated = "DEACTIVATED";
        /// <summary>
        /// 3600 seconds is one hour.
        /// </summary>
        private int rfsChangeLogWakeupInterval_sec = 3600;
        /// <summary>
        /// Another ACTIVATED/DEACTIVATED style string, DEACTIVATED by default and stored without
        /// coding.
        /// </summary>
        private string internalRestartAfterBadAllocActivated = "DEACTIVATED";
        private bool enable_E63_Event_Changes_Pure = true;
        private bool enable_E63_Event_Changes_Limit_Delimiters = true;
        private bool enable_E63_Change_Foreign_Values = true;
        private bool enable_E63_GetId_Parameter_Units = false;
        private bool use_New_GetLocalTime_Methode = true;
        private bool enable_E63_Change_Foreign_Counters = false;
        /// <summary>
        /// Two ids held as strings, 100010 and 100011 by default; no check here that they are
        /// numeric or differ.
        /// </summary>
        private string unscheduledStop_Flag = "100010";
        private string unscheduledStop_Time = "100011";
        /// <summary>
        /// Default of 1 second; 0 or negative delays are stored as given.
        /// </summary>
        private int unscheduledStop_DelaySec = 1;
        /// <summary>
        /// A comma-separated list in one string, two entries by default. Nothing here splits it,
        /// trims spaces or removes duplicates.
        /// </summary>
        private string unscheduledStop_ExcludedAlarms = "Maintenance.er_Service,system.er_StartButton";
        private bool enableE63ChangesUseQuotes = false;
        private bool enableE63ChangesUserFake = false;
        /// <summary>
        /// The one E63 setting typed as string; it defaults to empty, while its neighbours are
        /// bools.
        /// </summary>
        private string enableE63CurrentAlarmsTag = "";
        private bool enableE63CurrentAlarmsClass = false;
        private bool enableE63ChangesWithDescription = false;
        private bool enableE63AlarmsUnicodeEscapeCoding = true;
        private bool enableE63CurrentAlarmsUnicodeEscapeCoding = true;
        private bool enableE63AbsRelConversion = false;
        private bool enableE63AbsRelConversionByDefault = false;
        /// <summary>
        /// Both this and maxMemoryUsage default to -1, and their setters accept any int, negative
        /// included; no range is enforced in this class.
        /// </summary>
        private int timeTillRudeShutdown = -1;
        private int maxMemoryUsage = -1;
        private bool stopXFIAliveQueueOverrun = true;
        private bool stopXFIAliveBadConfig = false;
        private bool exceptionContinueExecution = false;
        private string ipAddressEmiServer = "127.0.0.1";
        /// <summary>
        /// Default 4444, stored as an int with no port-range check.
        /// </summary>
        private int ipPortEmiServer = 4444;
        private bool visibleEmiServer = false;
        private bool l2cKeepAliveDisableWithShutdown = false;
        /// <summary>
        /// Both empty-field defaults are empty strings, not null.
        /// </summary>
        private string l2cDefEmptyFieldShot = "";
        private string l2cDefEmptyFieldIndex = "";
        /// <summary>
        /// Three keep-alive timings in seconds: 30, 15 and a 5-second answer wait. They are
        /// independent, so nothing keeps the wait shorter than either interval.
        /// </summary>
        private int l2C_Keep_Alive_Interval_SPS_Sec = 30;
        private int l2C_Keep_Alive_Interval_XFI_Sec = 15;
        private int l2C_Keep_Alive_Wait_For_Answer_Sec = 5;
        private bool l2C_Keep_Alive_Forces_Offline = false;
        private bool l2c_Unknown_Exception_Forces_Terminate_Process = true;
        private bool enablePassiveLC200FTP = true;
        private bool enableHandleObserverTest = false;
        private bool enableHandleObserverSupervision = false;
        private bool enableHandleObserver = false;
        /// <summary>
        /// Despite the Enable prefix, this and the next field are ints: a count defaulting to 20
        /// and a timeout of 60 seconds. The bool switches are the three fields above.
        /// </summary>
        private int enableHandleObserverTimeouts2Kill = 20;
        private int enableHandleObserverTimeoutSec = 60;
        private bool c3C_Enable_Read_Parameter_Details_For_Native_Key = false;
        private bool c3C_Enable_EMS2C3C_Generator = false;
        private bool c3C_Enable_SPS_Keep_Alive = false;
        /// <summary>
        /// Default of 5 seconds; it does not depend on the bool just above it.
        /// </summary>
        private int c3C_Interval_SPS_Keep_Alive_Sec = 5;
        private bool c3C_Partdisk_4_Event_Changes = true;
        private bool c3C_Enable_Set_Error_Fake = false;
        /// <summary>
        /// Three comma-separated values in one string, 10007,103,91 by default, kept exactly as
        /// given.
        /// </summary>
        private string c3C_Set_Error_Parameters = "10007,103,91";
        private bool c3C_Enable_PD_Fork = false;
        /// <summary>
        /// Three ids, 100000 to 100002 by default, in one comma-separated string, with no splitting
        /// or parsing here.
        /// </summary>
        private string c3C_PD_Fork_Parameters = "100000,100001,100002";
        /// <summary>
        /// Two restart switches as text, ACTIVATED and DEACTIVATED by default, neither passed
        /// through Coding.
        /// </summary>
        private string c3C_EventChangesRestartActivated = "ACTIVATED";
        private string c3C_EventChangesRestartMachineOffOnActivated = "DEACTIVATED";
        private bool c3C_CheckEmiReturnValueEnabled = true;
        /// <summary>
        /// Both parameter lists default to empty strings.
        /// </summary>
        private string c3C_ParameterGroups = "";
        private string c3C_ParameterItems = "";
        private bool c3cEnablePDForkShotDependency = true;
        private bool cc300_Enable_V4_60_BugFix = true;
        /// <summary>
        /// Like the unscheduled-stop ids, this and CC300_PDReadPointer hold numeric text in
        /// strings: 100012 here, 100013 below.
        /// </summary>
        private string cc300_MfnrRejectCauseText = "100012";
        private bool cc300_EnableDuplicatedItemsWarning = true;
        private bool cc300_EventChangesDstSafe = true;
        private string cc300_PDReadPointer = "100013";
        /// <summary>
        /// Default text p.MainProfile, stored as one string.
        /// </summary>
        private string cc300_EventChangesOpen4URIs = "p.MainProfile";
        private bool cc300_TerminateXFiUnknownException = true;
        /// <summary>
        /// Default text iso_abs; any string is accepted.
        /// </summary>
        private string cc300_UnitSystem = "iso_abs";
        /// <summary>
        /// Uses the ACTIVATED wording like partdataTransferHostActivated, but this field is stored
        /// plainly, with no Coding step.
        /// </summary>
        private string cc300_PdFromInternalDB = "ACTIVATED";
        /// <summary>
        /// These names begin with an underscore because a C# identifier cannot start with a digit;
        /// the properties carry the same leading underscore.
        /// </summary>
        private bool _1924UsePresAnswerFileName = true;
        /// <summary>
        /// The default delimiter is a single pipe character; a longer string or an empty one is
        /// accepted as well.
        /// </summary>
        private string _1924DelimiterAnswerFile = "|";
        /// <summary>
        /// Like nearly every property that follows, a direct pass-through: set stores value in the
        /// matching field and get returns it, with no validation, conversion or change
        /// notification.
        /// </summary>
        public bool GetId_Multilanguage_Enabled
        {
            set { getId_Multilanguage_Enabled = value; }
            get { return getId_Multilanguage_Enabled; }
        }
        public bool Xfi_Remote_Control_Enabled
        {
            set { xfiRemoteControlEnabled = value; }
            get { return xfiRemoteControlEnabled; }
        }
        public bool Enable_Sequential_Startup
        {
            set { enableSequentialStartup = value; }
            get { return enableSequentialStartup; }
        }
        /// <summary>
        /// Returns the raw string, empty by default, not a parsed bool.
        /// </summary>
        public string Enable_XML_Job_Answer
        {
            set { enableXmlJobAnswer = value; }
            get { return enableXmlJobAnswer; }
        }
        public bool Enable_7z
        {
            set { enable7z = value; }
            get { return enable7z; }
        }
        /// <summary>
        /// Returns the path text as stored; the property does not combine it with any base folder.
        /// </summary>
        public string XFI_Path_And_Filename
        {
            set { xfi_Path_And_Filename = value; }
            get { return xfi_Path_And_Filename; }
        }
        public bool Enable_Machine_Specific_Mapping
        {
            set { enable_Machine_Specific_Mapping = value; }
            get { return enable_Machine_Specific_Mapping; }
        }
        public bool Enable_Synchronizer
        {
            set { enableSynchronizer = value; }
            get { return enableSynchronizer; }
        }
        /// <summary>
        /// The getter can return DEACTIVATED or digits, so any numeric use needs its own parse.
        /// </summary>
        public string SyncMachineDateTimeIntervalSec
        {
            set { syncMachineDateTimeIntervalSec = value; }
            get { return syncMachineDateTimeIntervalSec; }
        }
        public string SynchronizerExcludeExt
        {
            set { synchronizerExcludeExt = value; }
            get { return synchronizerExcludeExt; }
        }
        public int SynchronizerExcludeFailedTimeout
        {
            set { synchronizerExcludeFailedTimeout = value; }
            get { return synchronizerExcludeFailedTimeout; }
        }
        public string Allowed_Partdata_Special_Chars
        {
            set { allowed_Partdata_Special_Chars = value; }
            get { return allowed_Partdata_Special_Chars; }
        }
        public bool Should_Minimize_Window
        {
            set { should_Minimize_Window = value; }
            get { return should_Minimize_Window; }
        }
        public bool UseOnlyRawPing
        {
            set { useOnlyRawPing = value; }
            get { return useOnlyRawPing; }
        }
        /// <summary>
        /// Backed by m_testOPCUAServerEnabled; the property name and field name differ in form.
        /// </summary>
        public bool Test_OPCUA_Server_Enabled
        {
            set { m_testOPCUAServerEnabled = value; }
            get { return m_testOPCUAServerEnabled; }
        }
        public bool Test_System_Enabled
        {
            set { test_System_Enabled = value; }
            get { return test_System_Enabled; }
        }
        public bool Test_Supervision_Enabled
        {
            set { m_testSupervisionEnabled = value; }
            get { return m_testSupervisionEnabled; }
        }
        public bool Write_Keep_Alive_File_Enabled
        {
            set { m_writeKeepAliveFileEnabled = value; }
            get { return m_writeKeepAliveFileEnabled; }
        }
        public bool Test_Supercom_Enabled
        {
            set { testSupercomEnabled = value; }
            get { return testSupercomEnabled; }
        }
        public bool Test_C2k_Startup_Enabled
        {
            set { testC2kStartupEnabled = value; }
            get { return testC2kStartupEnabled; }
        }
        public bool Test_Ping_Enabled
        {
            set { testPingEnabled = value; }
            get { return testPingEnabled; }
        }
        public int Logging_Time
        {
            set { loggingTime = value; }
            get { return loggingTime; }
        }
        public bool Enable_Log_Skipped_Host_Items
        {
            set { enableLogSkippedHostItems = value; }
            get { return enableLogSkippedHostItems; }
        }
        public bool Enable_Log_Not_Transfered_Host_Items
        {
            set { enableLogNotTransferedHostItems = value; }
            get { return enableLogNotTransferedHostItems; }
        }
        public bool Enable_Log_4_TCommClass
        {
            set { enable_Log_4_TCommClass = value; }
            get { return enable_Log_4_TCommClass; }
        }
        public bool Enable_Remote_Logger
        {
            set { enableRemoteLogger = value; }
            get { return enableRemoteLogger; }
        }
        /// <summary>
        /// An assigned value outside 0 to 65535 is returned unchanged.
        /// </summary>
        public int Remote_Logger_TCPIP_Base_Port
        {
            set { remoteLoggerTCPIPBasePort = value; }
            get { return remoteLoggerTCPIPBasePort; }
        }
        public bool Enable_Log_4_RFS_FileTransfers
        {
            set { enableLog4RFSFileTransfers = value; }
            get { return enableLog4RFSFileTransfers; }
        }
        public bool Enable_Log_Req_Job
        {
            set { enableLogReqJob = value; }
            get { return enableLogReqJob; }
        }
        public bool Priority_Class_High
        {
            set { priorityClassHigh = value; }
            get { return priorityClassHigh; }
        }
        public int Scan_Ini_Interval_Ms
        {
            set { scanIniIntervalMs = value; }
            get { return scanIniIntervalMs; }
        }
        public int Realtime_Test_Interval_Ms
        {
            set { realtimeTestIntervalMs = value; }
            get { return realtimeTestIntervalMs; }
        }
        public bool Enable_Thread_Diag
        {
            set { enableThreadDiag = value; }
            get { return enableThreadDiag; }
        }
        public bool Enable_Layer_Objects_Diag
        {
            set { enableLayerObjectsDiag = value; }
            get { return enableLayerObjectsDiag; }
        }
        public int Keepalive_Timeout_Sec
        {
            set { keepaliveTimeoutSec = value; }
            get { return keepaliveTimeoutSec; }
        }
        public bool Download_Automatic_Allowed
        {
            set { downloadAutomaticAllowed = value; }
            get { return downloadAutomaticAllowed; }
        }
        public int Opc_Call_Timeout_Build_Ms
        {
            set { opcCallTimeoutBuildMs = value; }
            get { return opcCallTimeoutBuildMs; }
        }
        public int Opc_Call_Timeout_Runtime_Ms
        {
            set { opcCallTimeoutRuntimeMs = value; }
            get { return opcCallTimeoutRuntimeMs; }
        }
        public string OPC_Sv_Groups
        {
            set { opc_Sv_Groups = value; }
            get { return opc_Sv_Groups; }
        }
        public string Opc_Default_Language
        {
            set { opcDefaultLanguage = value; }
            get { return opcDefaultLanguage; }
        }
        /// <summary>
        /// Int-typed switch: setting 2 or -1 stores exactly that, since no clamping is done.
        /// </summary>
        public int Enable_CC200_Without_Ems_License
        {
            set { enableCC200WitoutEmsLicense = value; }
            get { return enableCC200WitoutEmsLicense; }
        }
        public bool Delete_CC200_Partset_After_Transfer
        {
            set { deleteCC200PartsetAfterTransfer = value; }
            get { return deleteCC200PartsetAfterTransfer; }
        }
        public string C2K_Alarm_Input_Path_And_Name
        {
            set { c2kAlarmInputPathAndName = value; }
            get { return c2kAlarmInputPathAndName; }
        }
        public int Min_Number_Of_CC200_Config_Items
        {
            set { minNumberOfCC200ConfigItems = value; }
            get { return minNumberOfCC200ConfigItems; }
        }
        public bool Enable_Passive_CC200_FTP
        {
            set { enablePassiveCC200FTP = value; }
            get { return enablePassiveCC200FTP; }
        }
        public string C2K_Text_Completition_For_FUs
        {
            set { c2K_Text_Completition_For_FUs = value; }
            get { return c2K_Text_Completition_For_FUs; }
        }
        public bool C2K_Enable_Single_Group_Handling
        {
            set { c2K_Enable_Single_Group_Handling = value; }
            get { return c2K_Enable_Single_Group_Handling; }
        }
        public bool Enable_CC200_Exponential_Transformation
        {
            set { enable_CC200_Exponential_Transformation = value; }
            get { return enable_CC200_Exponential_Transformation; }
        }
        public string Delete_Users
        {
            set { deleteUsers = value; }
            get { return deleteUsers; }
        }
        public string Add_User
        {
            set { addUser = value; }
            get { return addUser; }
        }
        public bool Enable_Easy_Log_4_CC200_User_Admin
        {
            set { enableEasyLog4CC200UserAdmin = value; }
            get { return enableEasyLog4CC200UserAdmin; }
        }
        public bool Enable_XFi_Stop_On_Grey_Machine
        {
            set { enable_XFi_Stop_On_Grey_Machine = value; }
            get { return enable_XFi_Stop_On_Grey_Machine; }
        }
        public int C2K_OPC_Filtercode_User
        {
            set { c2kOPCFiltercodeUser = value; }
            get { return c2kOPCFiltercodeUser; }
        }
        public int C2K_OPC_Filtercode_System
        {
            set { c2kOPCFiltercodeSystem = value; }
            get { return c2kOPCFiltercodeSystem; }
        }
        public int C2K_OPC_Filtercode_State
        {
            set { c2kOPCFiltercodeState = value; }
            get { return c2kOPCFiltercodeState; }
        }
        public int C2K_OPC_Filtercode_Alarm
        {
            set { c2kOPCFiltercodeAlarm = value; }
            get { return c2kOPCFiltercodeAlarm; }
        }
        public int C2K_OPC_Filtercode_Change
        {
            set { c2kOPCFiltercodeChange = value; }
            get { return c2kOPCFiltercodeChange; }
        }
        /// <summary>
        /// The property name is all capitals while its field is camel case; both refer to the same
        /// string.
        /// </summary>
        public string C2K_EVENTCHANGES_RESTART_ACTIVATED
        {
            set { c2kEventChangesRestartActivated = value; }
            get { return c2kEventChangesRestartActivated; }
        }
        public bool C2K_EventChangesDstSafe
        {
            set { c2kEventChangesDstSafe = value; }
            get { return c2kEventChangesDstSafe; }
        }
        public bool C2K_EventChangesWithoutMFNR
        {
            set { c2kEventChangesWithoutMFNR = value; }
            get { return c2kEventChangesWithoutMFNR; }
        }
        public bool Enable_Signed_Host_Items
        {
            set { enableSignedHostItems = value; }
            get { return enableSignedHostItems; }
        }
        public bool Enable_Partdata_Host_Without_Grafik
        {
            set { enablePartdataHostWithoutGrafik = value; }
            get { return enablePartdataHostWithoutGrafik; }
        }
        public bool Host_Upload_Error_As_Warning
        {
            set { hostUploadErrorAsWarning = value; }
            get { return hostUploadErrorAsWarning; }
        }
        public bool Enable_Hammer_Watchdog
        {
            set { enableHammerWatchdog = value; }
            get { return enableHammerWatchdog; }
        }
        public bool Enable_Job_Hammer_Watchdog
        {
            set { enableJobHammerWatchdog = value; }
            get { return enableJobHammerWatchdog; }
        }
        public bool Enable_Mould_Counting
        {
            set { enableMouldCounting = value; }
            get { return enableMouldCounting; }
        }
        public bool Enable_Mould_Counting_Xml
        {
            set { enableMouldCountingXml = value; }
            get { return enableMouldCountingXml; }
        }
        public string Path_Mould_Counting
        {
            set { pathMouldCounting = value; }
            get { return pathMouldCounting; }
        }
        public string Enable_XFi_Master_4_Station
        {
            set { enableXfiMaster4Station = value; }
            get { return enableXfiMaster4Station; }
        }
        public int Cycletime_Mould_Counting_Xml_Sec
        {
            set { cycletimeMouldCountingXmlSec = value; }
            get { return cycletimeMouldCountingXmlSec; }
        }
        /// <summary>
        /// Coded view of the user name. Reads and writes here go through Coding, and GetUserName
        /// and SetUserName skip it. For example, SetUserName("x") and then reading Uvw1 returns
        /// Code("x"), not "x".
        /// </summary>
        public string Uvw1
        {
            // Milan is looked up through the enclosing namespaces, so it reaches Zenvarel.Milan,
            // the same class spelled out in full in PartdataTransferHostActivated. A namespace
            // named Milan added closer in would take precedence and change which class is called.
            set { m_userName = Milan.Configuration.Coding.Encode(value); }
            get { return Milan.Configuration.Coding.Code(m_userName); }
        }
        /// <summary>
        /// Returns the stored form with no Code call: the Encode output if Uvw1's setter last wrote
        /// it, or raw text otherwise.
        /// </summary>
        public string GetUserName()
        {
            return this.m_userName;
        }
        /// <summary>
        /// Writes the field directly without Encode, so a later read of Uvw1 passes this exact
        /// string to Code.
        /// </summary>
        public void SetUserName(string userName)
        {
            this.m_userName = userName;
        }
        /// <summary>
        /// Same two-path arrangement as Uvw1, applied to the password field.
        /// </summary>
        public string Pqr2
        {
            set { m_password = Milan.Configuration.Coding.Encode(value); }
            get { return Milan.Configuration.Coding.Code(m_password); }
        }
        /// <summary>
        /// Returns m_password as stored, without passing it through Code.
        /// </summary>
        public string GetPassword()
        {
            return this.m_password;
        }
        /// <summary>
        /// Stores the argument directly, skipping Encode; Pqr2's getter will then apply Code to it.
        /// </summary>
        public void SetPassword(string password)
        {
            this.m_password = password;
        }
        public string RFS_Parts_Dir 
        {
            set { rfsPartsDir = value; }
            get { return rfsPartsDir; }
        }
        public bool Enable_Com_Server_Reset
        {
            set { enableComServerReset = value; }
            get { return enableComServerReset; }
        }
        public int Wait_Time_After_Com_Server_Reset_Ms
        {
            set { waitTimeAfterComServerResetMs = value; }
            get { return waitTimeAfterComServerResetMs; }
        }
        public int PCHost_CMD4P_MaxRetries
        {
            set { pCHostCMD4PMaxRetries = value; }
            get { return pCHostCMD4PMaxRetries; }
        }
        /// <summary>
        /// Among the text on/off settings, this property alone goes through Coding, so its field
        /// may hold a different form from what the getter returns.
        /// </summary>
        public string PartdataTransferHostActivated
        {
            set { partdataTransferHostActivated = Zenvarel.Milan.Configuration.Coding.Encode(value); }
            get { return Zenvarel.Milan.Configuration.Coding.Code(partdataTransferHostActivated); }
        }
        /// <summary>
        /// Returns the stored form without Code, matching GetUserName and GetPassword.
        /// </summary>
        public string GetPartdataTransferHostActivated()
        {
            return partdataTransferHostActivated;
        }
        /// <summary>
        /// Writes the field directly, bypassing Encode, so reading the property afterwards applies
        /// Code to this raw value.
        /// </summary>
        public void SetPartdataTransferHostActivated(string value)
        {
            this.partdataTransferHostActivated = value;
        }
        public bool Enable_PCHost_Cache_ParameterID
        {
            set { enable_PCHost_Cache_ParameterID = value; }
            get { return enable_PCHost_Cache_ParameterID; }
        }
        /// <summary>
        /// Returned as text; the default is 1080, and no numeric conversion happens here.
        /// </summary>
        public string PCHost_Cache_ParameterID
        {
            set { pCHost_Cache_ParameterID = value; }
            get { return pCHost_Cache_ParameterID; }
        }
        public int PCHost_Cache_Timeout_ms
        {
            set { pCHost_Cache_Timeout_ms = value; }
            get { return pCHost_Cache_Timeout_ms; }
        }
        public int PCHost_ErrStxCatcher_Timeout_Sec
        {
            set { pCHost_ErrStxCatcher_Timeout_Sec = value; }
            get { return pCHost_ErrStxCatcher_Timeout_Sec; }
        }
        public int PCHost_ErrStxCatcher_Count
        {
            set { pCHost_ErrStxCatcher_Count = value; }
            get { return pCHost_ErrStxCatcher_Count; }
        }
        public bool PCHost_ErrStxCatcher_Enabled
        {
            set { pCHost_ErrStxCatcher_Enabled = value; }
            get { return pCHost_ErrStxCatcher_Enabled; }
        }
        public string RfsChangeLogWakeupActivated
        {
            set { rfsChangeLogWakeupActivated = value; }
            get { return rfsChangeLogWakeupActivated; }
        }
        public int RfsChangeLogWakeupInterval_sec
        {
            set { rfsChangeLogWakeupInterval_sec = value; }
            get { return rfsChangeLogWakeupInterval_sec; }
        }
        public string InternalRestartAfterBadAllocActivated
        {
            set { internalRestartAfterBadAllocActivated = value; }
            get { return internalRestartAfterBadAllocActivated; }
        }
        public bool Enable_E63_Event_Changes_Pure
        {
            set { enable_E63_Event_Changes_Pure = value; }
            get { return enable_E63_Event_Changes_Pure; }
        }
        public bool Enable_E63_Event_Changes_Limit_Delimiters
        {
            set { enable_E63_Event_Changes_Limit_Delimiters = value; }
            get { return enable_E63_Event_Changes_Limit_Delimiters; }
        }
        public bool Enable_E63_Change_Foreign_Values
        {
            set { enable_E63_Change_Foreign_Values = value; }
            get { return enable_E63_Change_Foreign_Values; }
        }
        public bool Enable_E63_GetId_Parameter_Units
        {
            set { enable_E63_GetId_Parameter_Units = value; }
            get { return enable_E63_GetId_Parameter_Units; }
        }
        public bool Use_New_GetLocalTime_Methode
        {
            set { use_New_GetLocalTime_Methode = value; }
            get { return use_New_GetLocalTime_Methode; }
        }
        public bool Enable_E63_Change_Foreign_Counters
        {
            set { enable_E63_Change_Foreign_Counters = value; }
            get { return enable_E63_Change_Foreign_Counters; }
        }
        /// <summary>
        /// Returns the id text unchanged, 100010 by default.
        /// </summary>
        public string UnscheduledStop_Flag
        {
            set { unscheduledStop_Flag = value; }
            get { return unscheduledStop_Flag; }
        }
        public string UnscheduledStop_Time
        {
            set { unscheduledStop_Time = value; }
            get { return unscheduledStop_Time; }
        }
        public int UnscheduledStop_DelaySec
        {
            set { unscheduledStop_DelaySec = value; }
            get { return unscheduledStop_DelaySec; }
        }
        /// <summary>
        /// Returns the whole comma-separated list as one string.
        /// </summary>
        public string UnscheduledStop_ExcludedAlarms
        {
            set { unscheduledStop_ExcludedAlarms = value; }
            get { return unscheduledStop_ExcludedAlarms; }
        }
        public bool EnableE63ChangesUseQuotes
        {
            set { enableE63ChangesUseQuotes = value; }
            get { return enableE63ChangesUseQuotes; }
        }
        public bool EnableE63ChangesUserFake
        {
            set { enableE63ChangesUserFake = value; }
            get { return enableE63ChangesUserFake; }
        }
        public string EnableE63CurrentAlarmsTag
        {
            set { enableE63CurrentAlarmsTag = value; }
            get { return enableE63CurrentAlarmsTag; }
        }
        public bool EnableE63CurrentAlarmsClass
        {
            set { enableE63CurrentAlarmsClass = value; }
            get { return enableE63CurrentAlarmsClass; }
        }
        public bool EnableE63ChangesWithDescription
        {
            set { enableE63ChangesWithDescription = value; }
            get { return enableE63ChangesWithDescription; }
        }
        public bool EnableE63AlarmsUnicodeEscapeCoding
        {
            set { enableE63AlarmsUnicodeEscapeCoding = value; }
            get { return enableE63AlarmsUnicodeEscapeCoding; }
        }
        public bool EnableE63CurrentAlarmsUnicodeEscapeCoding
        {
            set { enableE63CurrentAlarmsUnicodeEscapeCoding = value; }
            get { return enableE63CurrentAlarmsUnicodeEscapeCoding; }
        }
        public bool EnableE63AbsRelConversion
        {
            set { enableE63AbsRelConversion = value; }
            get { return enableE63AbsRelConversion; }
        }
        public bool EnableE63AbsRelConversionByDefault
        {
            set { enableE63AbsRelConversionByDefault = value; }
            get { return enableE63AbsRelConversionByDefault; }
        }
        /// <summary>
        /// Returns whatever int was set, -1 by default.
        /// </summary>
        public int Time_Till_Rude_Shutdown
        {
            set { timeTillRudeShutdown = value; }
            get { return timeTillRudeShutdown; }
        }
        public int Max_Memory_Usage
        {
            set { maxMemoryUsage = value; }
            get { return maxMemoryUsage; }
        }
        public bool Stop_XFIAlive_Queue_Overrun
        {
            set { stopXFIAliveQueueOverrun = value; }
            get { return stopXFIAliveQueueOverrun; }
        }
        public bool Stop_XFIAlive_Bad_Config
        {
            set { stopXFIAliveBadConfig = value; }
            get { return stopXFIAliveBadConfig; }
        }
        public bool Exception_Continue_Execution
        {
            set { exceptionContinueExecution = value; }
            get { return exceptionContinueExecution; }
        }
        public string Ip_Address_Emi_Server
        {
            set { ipAddressEmiServer = value; }
            get { return ipAddressEmiServer; }
        }
        public int Ip_Port_Emi_Server
        {
            set { ipPortEmiServer = value; }
            get { return ipPortEmiServer; }
        }
        public bool Visible_Emi_Server
        {
            set { visibleEmiServer = value; }
            get { return visibleEmiServer; }
        }
        public bool L2C_Keep_Alive_Disable_With_Shutdown
        {
            set { l2cKeepAliveDisableWithShutdown = value; }
            get { return l2cKeepAliveDisableWithShutdown; }
        }
        public string L2C_Def_Empty_Field_Shot
        {
            set { l2cDefEmptyFieldShot = value; }
            get { return l2cDefEmptyFieldShot; }
        }
        public string L2C_Def_Empty_Field_Index
        {
            set { l2cDefEmptyFieldIndex = value; }
            get { return l2cDefEmptyFieldIndex; }
        }
        public int L2C_Keep_Alive_Interval_SPS_Sec
        {
            set { l2C_Keep_Alive_Interval_SPS_Sec = value; }
            get { return l2C_Keep_Alive_Interval_SPS_Sec; }
        }
        public int L2C_Keep_Alive_Interval_XFI_Sec
        {
            set { l2C_Keep_Alive_Interval_XFI_Sec = value; }
            get { return l2C_Keep_Alive_Interval_XFI_Sec; }
        }
        public int L2C_Keep_Alive_Wait_For_Answer_Sec
        {
            set { l2C_Keep_Alive_Wait_For_Answer_Sec = value; }
            get { return l2C_Keep_Alive_Wait_For_Answer_Sec; }
        }
        public bool L2C_Keep_Alive_Forces_Offline
        {
            set { l2C_Keep_Alive_Forces_Offline = value; }
            get { return l2C_Keep_Alive_Forces_Offline; }
        }
        public bool L2C_Unknown_Exception_Forces_Terminate_Process
        {
            set { l2c_Unknown_Exception_Forces_Terminate_Process = value; }
            get { return l2c_Unknown_Exception_Forces_Terminate_Process; }
        }
        public bool Enable_Passive_LC200_FTP
        {
            set { enablePassiveLC200FTP = value; }
            get { return enablePassiveLC200FTP; }
        }
        public bool Enable_Handle_Observer_Test
        {
            set { enableHandleObserverTest = value; }
            get { return enableHandleObserverTest; }
        }
        public bool Enable_Handle_Observer_Supervision
        {
            set { enableHandleObserverSupervision = value; }
            get { return enableHandleObserverSupervision; }
        }
        public bool Enable_Handle_Observer
        {
            set { enableHandleObserver = value; }
            get { return enableHandleObserver; }
        }
        /// <summary>
        /// An int despite the Enable prefix; the property returns the count, 20 by default.
        /// </summary>
        public int Enable_Handle_Observer_Timeouts2Kill
        {
            set { enableHandleObserverTimeouts2Kill = value; }
            get { return enableHandleObserverTimeouts2Kill; }
        }
        public int Enable_Handle_Observer_Timeout_Sec
        {
            set { enableHandleObserverTimeoutSec = value; }
            get { return enableHandleObserverTimeoutSec; }
        }
        public bool C3C_Enable_Read_Parameter_Details_For_Native_Key
        {
            set { c3C_Enable_Read_Parameter_Details_For_Native_Key = value; }
            get { return c3C_Enable_Read_Parameter_Details_For_Native_Key; }
        }
        public bool C3C_Enable_EMS2C3C_Generator
        {
            set { c3C_Enable_EMS2C3C_Generator = value; }
            get { return c3C_Enable_EMS2C3C_Generator; }
        }
        public bool C3C_Enable_SPS_Keep_Alive
        {
            set { c3C_Enable_SPS_Keep_Alive = value; }
            get { return c3C_Enable_SPS_Keep_Alive; }
        }
        public int C3C_Interval_SPS_Keep_Alive_Sec
        {
            set { c3C_Interval_SPS_Keep_Alive_Sec = value; }
            get { return c3C_Interval_SPS_Keep_Alive_Sec; }
        }
        public bool C3C_Partdisk_4_Event_Changes
        {
            set { c3C_Partdisk_4_Event_Changes = value; }
            get { return c3C_Partdisk_4_Event_Changes; }
        }
        public bool C3C_Enable_Set_Error_Fake
        {
            set { c3C_Enable_Set_Error_Fake = value; }
            get { return c3C_Enable_Set_Error_Fake; }
        }
        /// <summary>
        /// Returns the comma-separated list as one string; callers must split it themselves.
        /// </summary>
        public string C3C_Set_Error_Parameters
        {
            set { c3C_Set_Error_Parameters = value; }
            get { return c3C_Set_Error_Parameters; }
        }
        public bool C3C_Enable_PD_Fork
        {
            set { c3C_Enable_PD_Fork = value; }
            get { return c3C_Enable_PD_Fork; }
        }
        public string C3C_PD_Fork_Parameters
        {
            set { c3C_PD_Fork_Parameters = value; }
            get { return c3C_PD_Fork_Parameters; }
        }
        public string C3C_EventChangesRestartActivated
        {
            set { c3C_EventChangesRestartActivated = value; }
            get { return c3C_EventChangesRestartActivated; }
        }
        public string C3C_EventChangesRestartMachineOffOnActivated
        {
            set { c3C_EventChangesRestartMachineOffOnActivated = value; }
            get { return c3C_EventChangesRestartMachineOffOnActivated; }
        }
        public bool C3C_CheckEmiReturnValueEnabled
        {
            set { c3C_CheckEmiReturnValueEnabled = value; }
            get { return c3C_CheckEmiReturnValueEnabled; }
        }
        public string C3C_ParameterGroups
        {
            set { c3C_ParameterGroups = value; }
            get { return c3C_ParameterGroups; }
        }
        public string C3C_ParameterItems
        {
            set { c3C_ParameterItems = value; }
            get { return c3C_ParameterItems; }
        }
        public bool C3C_EnablePDForkShotDependency
        {
            set { c3cEnablePDForkShotDependency = value; }
            get { return c3cEnablePDForkShotDependency; }
        }
        public bool CC300_Enable_V4_60_BugFix
        {
            set { cc300_Enable_V4_60_BugFix = value; }
            get { return cc300_Enable_V4_60_BugFix; }
        }
        public string CC300_MfnrRejectCauseText
        {
            set { cc300_MfnrRejectCauseText = value; }
            get { return cc300_MfnrRejectCauseText; }
        }
        public bool CC300_EnableDuplicatedItemsWarning
        {
            set { cc300_EnableDuplicatedItemsWarning = value; }
            get { return cc300_EnableDuplicatedItemsWarning; }
        }
        public bool CC300_EventChangesDstSafe
        {
            set { cc300_EventChangesDstSafe = value; }
            get { return cc300_EventChangesDstSafe; }
        }
        /// <summary>
        /// Numeric text in a string, 100013 by default.
        /// </summary>
        public string CC300_PDReadPointer
        {
            set { cc300_PDReadPointer = value; }
            get { return cc300_PDReadPointer; }
        }
        public string CC300_EventChangesOpen4URIs
        {
            set { cc300_EventChangesOpen4URIs = value; }
            get { return cc300_EventChangesOpen4URIs; }
        }
        public bool CC300_TerminateXFiUnknownException
        {
            set { cc300_TerminateXFiUnknownException = value; }
            get { return cc300_TerminateXFiUnknownException; }
        }
        public string CC300_UnitSystem
        {
            set { cc300_UnitSystem = value; }
            get { return cc300_UnitSystem; }
        }
        public string CC300_PdFromInternalDB
        {
            set { cc300_PdFromInternalDB = value; }
            get { return cc300_PdFromInternalDB;}
        }
        /// <summary>
        /// Property names keep the leading underscore of the field names, since C# does not allow
        /// the digits to come first.
        /// </summary>
        public bool _1924_Use_Pres_Answer_File_Name
        {
            set { _1924UsePresAnswerFileName = value; }
            get { return _1924UsePresAnswerFileName; }
        }
        public string _1924_Delimiter_Answer_File
        {
            set { _1924DelimiterAnswerFile = value; }
            get { return _1924DelimiterAnswerFile; }
        }
    }
}
