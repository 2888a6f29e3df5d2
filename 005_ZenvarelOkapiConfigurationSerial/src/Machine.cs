/*
 * Holds one machine's settings as public read/write properties over fields that each start at a
 * default, in the shape System.Xml.Serialization expects for reading and writing the object.
 * Enum-typed settings are kept out of the XML and passed through Int32 twin properties, so the XML
 * holds their numbers. A few string settings go through Coding.Code on read and Coding.Encode on
 * write, and each of these has a pair of methods that read and write the stored field directly. No
 * setter validates its value or updates another setting, so every property can be set on its own
 * and in any order.
 */
using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Facade;

namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    #region using

    using System;
    using System.Xml;
    using System.Xml.Serialization;

    #endregion

    /// <summary>
    /// Protected fields can be read and changed by a derived class without going through the
    /// properties. Private fields can only be reached through the members below.
    /// </summary>
    public class Machine
    {
        #region Declarations

        /// <summary>
        /// Text defaults are String.Empty or "" rather than null, so a getter returns a usable
        /// string until a caller explicitly assigns null.
        /// </summary>
        protected string m_gatewayKey = String.Empty;
        protected string m_machineId = String.Empty;
        protected string m_machineName = String.Empty;
        /// <summary>
        /// Type starts as MACH_OTHER while TypeFake starts as UNKNOWN. The two are stored and
        /// serialized independently, and nothing here copies one into the other.
        /// </summary>
        protected ECfgMachType m_machineType = ECfgMachType.MACH_OTHER;
        /// <summary>
        /// Station is kept as text with default "0". Nothing in this class parses it as a number.
        /// </summary>
        protected string m_station = "0";
        protected string m_port = String.Empty;
        /// <summary>
        /// Backs TypeFake and TypeFakeInt32. It is written to XML as its own element, next to Type.
        /// </summary>
        protected ECfgMachType m_machineTypeFake = ECfgMachType.UNKNOWN;
        protected bool m_imperial = false;

        protected bool m_machineEnabled = true;
        protected bool m_basisRequestEnabled = true;
        /// <summary>
        /// Backs Test_Enabled. It reaches the XML only as a number, through Test_EnabledInt32.
        /// </summary>
        protected ECfgLayer m_testEnabled = ECfgLayer.ECfgLayerNone;
        protected bool m_testEnabledDebug = false;
        protected string m_subSystems = "";
        protected bool ignoreMachineId = false;
        protected bool watchdogSupervisionEnabled = true;
        protected bool enableJobObserver = false;
        /// <summary>
        /// Several string settings default to the literal "INHERITED". This class stores that text
        /// like any other value and never checks for it.
        /// </summary>
        protected string rfsPartsDir = "INHERITED";
        protected string enableSynchronizer = "INHERITED";
        /// <summary>
        /// Backs Basis_Request_Cycle, default 5. No unit appears in the code.
        /// </summary>
        protected int basis_Request_Cycle = 5;
        /// <summary>
        /// An int rather than a bool. It is exposed unchanged through Key4Disable_License_Checking,
        /// so any number can be stored.
        /// </summary>
        private int key4DisableLicenseChecking = 0;
        private bool enable_Abs_Rel_Correction = false;
        /// <summary>
        /// An int of seconds, unlike the three string UnscheduledStop settings declared further
        /// down, which default to "INHERITED".
        /// </summary>
        private int unscheduledStop_DelaySec = 30;
        protected string opcDefaultLanguage = "INHERITED";


        protected bool m_alarmList = false;
        protected bool m_alarmBuffer = false;

        private bool m_excludeBDE = false;
        /// <summary>
        /// Backs EBIAS_Max_Repeats, default 3. Zero and negative values are accepted because the
        /// setter does not check the range.
        /// </summary>
        private int m_ebiasMaxRepeats = 3;
        private int m_TCP_TXRX_Delay_ms = 0;
        private bool m_enableRASDialup = false;
        private bool m_enableTeleserviceViewer = false;
        private bool m_configAttributeRWFilterEnabled = false;
        private int tcpRfsRXTXDelayMs = 0;
        private bool enableTcpRfsAvoidAsyncFileTransfers = false;
        private bool enablePcHostSetTime = false;
        private bool enableOfflineDelay = false;
        private int rfsChangeLogWakeupInterval_sec = 60;
        private bool checkUserLevel = false;
        private bool isVirtmould = false;
        private bool ignore_GenTempPasswd_StillActive = false;
        private bool terminateXFiIfOPcConnectFailed = false;
        private bool l2c_UTF8_Enabled = false;

        private bool cc300_Parameter_Items_All = false;
        private bool cc300_History_Active = false;
        private bool cc300_Should_Rebuild_Configuration = false;
        private bool cc300_Base64_Enabled = false;
        private bool cc300_ListDir_Enabled = false;
        private bool cc300_GetFileAttributes_Enabled = false;
        private bool cc300_GetMessageRequest_New = false;
        private bool cc300_SSH_Enabled = false;

        private bool forceSupervisionActive = false;
        private bool zenvarelObjectEnabled = false;
        private bool zenvarelTCPIPEnabled = false;

        private bool zenvarelTCPIPEchoEnabled = false;
        private int zenvarelTCPIPServerPort = 0;
        private bool isInatElleno = false;
        private bool enable_EasyLog_4_PCHost = false;
        private bool enable_XTimeTrace = false;

        /// <summary>
        /// Stays null until PortConf is assigned. Nothing in this class creates a Port, so readers
        /// of PortConf must handle null.
        /// </summary>
        private Port m_PortConf;

        /// <summary>
        /// Backs SessionPath, default empty. It is stored as given; no path check or normalization
        /// happens here.
        /// </summary>
        private string m_sessionPath = String.Empty;

        private bool m_e63Enabled = true;
        private string m_e63MachineDescription = "";
        private string m_e63ContrVersion = "";
        private string m_e63InjUnitNbr = "";
        private string m_e63MaterialNbr = "";
        /// <summary>
        /// Backs E63_Event_Cycle_Time_Sec, default 45 seconds. Its companion
        /// E63_Current_Alarms_Cycle_Time_Sec defaults to 15.
        /// </summary>
        private int m_e63EventCycleTimeSec = 45;
        private int m_e63CurrentAlarmsCycleTimeSec = 15;
        private string e63_Not_Numeric_Value = "";
        private string e63_GetInfo_CharDef = "1252";
        private string e63AdditionalChangesFile = "";
        private string e63AdditionalAlarmsFile = "";

        /// <summary>
        /// These three strings default to "INHERITED", while UnscheduledStop_DelaySec is an int
        /// defaulting to 30.
        /// </summary>
        private string unscheduledStop_Flag = "INHERITED";
        private string unscheduledStop_Time = "INHERITED";
        private string unscheduledStop_ExcludedAlarms = "INHERITED";

        private string e63PassiveDownloadSpecialNameMouldChange = "";

        protected bool m_zenvarelFiEnabled = true;

        /// <summary>
        /// Backs ChangeBuffer. It defaults to true, while the neighboring AlarmList and AlarmBuffer
        /// flags default to false.
        /// </summary>
        private bool m_changeBuffer = true;

        // PcHost.ini
        private int m_maxTCPTelLen = 512;

        /// <summary>
        /// Backs Enable_Special_Alarm_Handling_PCHost, default true.
        /// </summary>
        private bool m_enableSpecialAlarmHandlingPCHost = true;

        /// <summary>
        /// Backs Wait_Time_After_TCP_Connect_Sec, default 30 seconds.
        /// </summary>
        private int m_waitTimeAfterTCPConnectSec = 30;
        private bool enableComServerReset = true;
        /// <summary>
        /// Default 3000 ms, which is 3 seconds.
        /// </summary>
        private int waitTimeAfterComServerResetms = 3000;

        // 2020-08-06_15:45:03.04100_+02:00
        // ConfigAttributeRWFilterEnabled
        // ConfigAttributeRWFilterParameters
        private string m_configAttributeRWFilterParameter = "";

        // CC100_WaitTimeAfterPingSec
        private int cc100_Wait_Time_After_Ping_Sec = 15;

        // CC100_PingIntervalSec
        private int cc100_Ping_Interval_Sec = 10;

        /// <summary>
        /// Declared as an int even though the property name starts with Enable, so values other
        /// than 0 and 1, such as the default 2, are stored unchanged.
        /// </summary>
        private int enableGGKKConsistencyCheck = 2;
        /// <summary>
        /// Holds the stored form used by the Coding-wrapped property PartdataTransferHostActivated.
        /// The "INHERITED" initializer is assigned directly and does not go through Coding.Encode,
        /// so the first read of the property returns Coding.Code("INHERITED").
        /// </summary>
        private string partdataTransferHostActivated = "INHERITED";


        private bool enable_Ebias_Consistency_Check = true;
        /// <summary>
        /// Default 30000 ms, which is 30 seconds.
        /// </summary>
        private int tcpRfsKeepAliveTimeout_ms = 30000;
        private bool enableTcpIpSetTime = true;
        /// <summary>
        /// Backs TimeoutOfflineDelay_sec, default 120 seconds.
        /// </summary>
        private int timeoutOfflineDelay_sec = 120;
        private string rfsChangeLogWakeupActivated = "INHERITED";
        private string internalRestartAfterBadAllocActivated = "INHERITED";

        /// <summary>
        /// Backs Opc_Server_Name. The default here and the example in the comment above that
        /// property are the same text.
        /// </summary>
        private string opcServerName = "Kemro.opc.4.IF1";
        /// <summary>
        /// The default is one comma-separated string of group names ending with a single
        /// parenthesized entry whose items are separated by '|'. This class never splits it, so
        /// callers must keep that structure when editing the text.
        /// </summary>
        private string opcSvGroups = "PPHost,Host,HostGroup,PartDisk,PDTemp,PDCycleTime,PDProcess,PDMachine,PDProduction,PDFlomo1,FlexCycleParam,(Robot.sv_iAutomaticOperationHours|Robot.sv_AxisData[1].rTotalMileage|Robot.sv_AxisData[2].rTotalMileage|Robot.sv_AxisData[3].rTotalMileage|Maintenance.sv_iOperationHour1|Maintenance.sv_iOperationHour2|Maintenance.sv_iOperationHour3|Maintenance.sv_iOperationHour4|Maintenance.sv_iAlarmLimit1|Maintenance.sv_iAlarmLimit2|Maintenance.sv_iAlarmLimit3|Maintenance.sv_iAlarmLimit4|Maintenance.sv_iMaxOperationHour1|Maintenance.sv_iMaxOperationHour2|Maintenance.sv_iMaxOperationHour3|Maintenance.sv_iMaxOperationHour4|EnergyMeasurement.sv_rMotorEnergy|EnergyMeasurement.sv_rHeatingEnergy|EnergyMeasurement.sv_rTotalEnergy|EnergyMeasurement.sv_Power.Total.rPeakVal|CycleTime.sv_dCooling1PDP|InjectionUnit1.sv_dPlastTimeStored)";
        private bool smbEnabled = true;
        /// <summary>
        /// Backs Cc200_Opc_Connect_Timeout, default 60. The name gives no unit.
        /// </summary>
        private int cc200OpcConnectTimeout = 60;

        #endregion

        /// <summary>
        /// The constructor body is empty, so every default comes from the field initializers, which
        /// run before the body wherever a field is declared in the class. XmlSerializer requires
        /// this public parameterless constructor.
        /// </summary>
        public Machine()
        {

        }

        /// <summary>
        /// Takes the path of an ini file as its only argument and returns nothing.
        /// </summary>
        public void WriteConfigurationToIni(String pathOfIniFile)
        {
        }

        #region Properties

        // [Gateway]
        // GatewayKey=XXXXXX-XXXXXX-XXXXXX
        public string GatewayKey
        {
            // Returns the stored key as is; it starts as String.Empty.
            get { return m_gatewayKey; }
            // The inequality test only skips assigning an equal value. The field ends up the same
            // as with a plain assignment, and nothing else happens on change.
            set { if (m_gatewayKey != value) { m_gatewayKey = value; } }
        }

        // [PcHost] 
        // machine number        
        public String MachineId
        {
            // Returns the stored machine id, String.Empty until set.
            get { return m_machineId; }
            set
            {
                // Assigns without the equality test used by GatewayKey and Name, with the same
                // result.
                m_machineId = value;
            }
        }

        // [Machine]
        // Name=XXXXXX
        public String Name
        {
            // Name is kept in m_machineName and starts empty.
            get { return m_machineName; }
            set { if (m_machineName != value) { m_machineName = value; } }
        }

        // [Machine]
	    // Type=AFX

        [XmlIgnore]
        public ECfgMachType Type
        {
            // XmlIgnore keeps this enum property out of the XML; TypeInt32 carries its value
            // instead.
            get { return m_machineType; }
            // Same equality-guarded assignment as Name; the result is identical to a plain
            // assignment.
            set { if (m_machineType != value) { m_machineType = value; } }
        }
        /// <summary>
        /// XmlElement("Type") makes this property write the element that the ignored enum property
        /// would have used. The getter casts the enum to its underlying int, and the setter casts
        /// the int back without a range check. For example, an element holding 999 leaves Type set
        /// to 999 even if ECfgMachType defines no such member.
        /// </summary>
        [XmlElement("Type")]
        public Int32 TypeInt32
        {
            get { return (Int32)Type; }
            set { Type = (ECfgMachType)value; }
        }

        /// <summary>
        /// Kept out of XML by XmlIgnore; TypeFakeInt32 stands in for it in the serialized form.
        /// </summary>
        [XmlIgnore]
        public ECfgMachType TypeFake
        {
            // Returns m_machineTypeFake, which starts as UNKNOWN.
            get { return m_machineTypeFake; }
            set { if (m_machineTypeFake != value) { m_machineTypeFake = value; } }
        }

        /// <summary>
        /// Same numeric mapping as TypeInt32, written under the element name TypeFake. Undefined
        /// numbers are cast without checking.
        /// </summary>
        [XmlElement("TypeFake")]
        public Int32 TypeFakeInt32
        {
            get { return (Int32)TypeFake; }
            // Any Int32 read from XML is cast straight to ECfgMachType.
            set { TypeFake = (ECfgMachType)value; }
        }

        // [Station]
	    // Value=1234
        public String Station
        {
            // Returns the station text, "0" until set.
            get { return m_station; }
            set { m_station = value; }
        }

        // [Port]
	    // Value=5,6,7
        public String Port
        {
            // A plain string, separate from PortConf, which holds a Port object. Setting one does
            // not affect the other.
            get { return m_port; }
            set { m_port = value; }
        }

        // [Units]
	    // Imperial=0
        public bool Imperial
        {
            // Defaults to false.
            get { return m_imperial; }
            set { m_imperial = value; }
        }

        /// <summary>
        /// Defaults to true, so a machine counts as enabled unless the configuration sets false.
        /// </summary>
        public bool Machine_Enabled
        {
            get { return m_machineEnabled; }
            set { m_machineEnabled = value; }
        }

        /// <summary>
        /// Defaults to true, like Machine_Enabled.
        /// </summary>
        public bool BasisRequest_Enabled
        {
            get { return m_basisRequestEnabled; }
            set { m_basisRequestEnabled = value; }
        }

        // [SubSystems]
	    // Enabled=1
	    // Sub=AFC,CMC,...
        [XmlIgnore]
        public ECfgLayer Test_Enabled
        {
            // Returns an ECfgLayer that starts as ECfgLayerNone.
            get { return m_testEnabled; }
            set { m_testEnabled = value; }
        }
        /// <summary>
        /// Serializes Test_Enabled as its underlying int under the element name Test_Enabled. The
        /// setter casts back without checking that the number is defined in ECfgLayer.
        /// </summary>
        [XmlElement("Test_Enabled")]
        public Int32 Test_EnabledInt32
        {
            get { return (Int32)Test_Enabled; }
            set { Test_Enabled = (ECfgLayer)value; }
        }


        // [SubSystems]
	    // Enabled=1
	    // Sub=AFC,CMC,...
        public bool Test_Enabled_Debug
        {
            // Defaults to false and is independent of Test_Enabled.
            get { return m_testEnabledDebug; }
            set { m_testEnabledDebug = value; }
        }

        // [SubSystems]
	    // Enabled=1
	    // Sub=AFC,CMC,...
        public String Sub
        {
            // Returned exactly as stored. No splitting into subsystem names happens here.
            get { return m_subSystems; }
            set { m_subSystems = value; }
        }

        // [PcHost] 
        // internal machine number override       
        public Boolean IgnoreMachNr
        {
            // Defaults to false.
            get { return ignoreMachineId; }
            set { ignoreMachineId = value; }
        }

        public Boolean Watchdog_Supervision_Enabled
        {
            // Defaults to true.
            get { return watchdogSupervisionEnabled; }
            set { watchdogSupervisionEnabled = value; }
        }

        public Boolean Enable_Job_Observer
        {
            // Defaults to false.
            get { return enableJobObserver; }
            set { enableJobObserver = value; }
        }

        /// <summary>
        /// Defaults to the literal "INHERITED" rather than a directory path.
        /// </summary>
        public string RFS_Parts_Dir
        {
            get { return rfsPartsDir; }
            set { rfsPartsDir = value; }
        }

        public string Enable_Synchronizer
        {
            // A string setting defaulting to "INHERITED", not a bool.
            get { return enableSynchronizer; }
            set { enableSynchronizer = value; }
        }

        public int Basis_Request_Cycle
        {
            // Returns the cycle value, 5 until set.
            get { return basis_Request_Cycle; }
            set { basis_Request_Cycle = value; }
        }

        public string OpcDefaultLanguage
        {
            // Defaults to "INHERITED".
            get { return opcDefaultLanguage; }
            set { opcDefaultLanguage = value; }
        }

        public int Key4Disable_License_Checking
        {
            // Returns the raw int, 0 until set.
            get { return key4DisableLicenseChecking; }
            set { key4DisableLicenseChecking = value; }
        }

        public bool Enable_Abs_Rel_Correction
        {
            // Defaults to false.
            get { return enable_Abs_Rel_Correction; }
            set { enable_Abs_Rel_Correction = value; }
        }

        #region E63

        // new in OKAPI 

        // [E63]
	    // E63-Machine-Description=FortoplusS400-300t
	    // E63-Contr-Version=1.0
	    // E63-Inj-Unit-Nbr=S400-4000
	    // E63-Material-Nbr=10
	    // E63EventCycleTimeSec=45

        public string E63_Machine_Description
        {
            // The E63 descriptive strings start empty and are returned exactly as stored.
            get { return m_e63MachineDescription; }
            set { m_e63MachineDescription = value; }
        }
        public string E63_Contr_Version
        {
            get { return m_e63ContrVersion; }
            set { m_e63ContrVersion = value; }
        }

        public string E63_Inj_Unit_Nbr
        {
            get { return m_e63InjUnitNbr; }
            set { m_e63InjUnitNbr = value; }
        }
        public string E63_Material_Nbr
        {
            get { return m_e63MaterialNbr; }
            set { m_e63MaterialNbr = value; }
        }

        public int E63_Event_Cycle_Time_Sec
        {
            // Seconds; the default is 45.
            get { return m_e63EventCycleTimeSec; }
            set { m_e63EventCycleTimeSec = value; }
        }

        public int E63_Current_Alarms_Cycle_Time_Sec
        {
            // Seconds; the default is 15.
            get { return m_e63CurrentAlarmsCycleTimeSec; }
            set { m_e63CurrentAlarmsCycleTimeSec = value; }
        }

        public Boolean Euromap63_Enabled
        {
            // Defaults to true.
            get { return m_e63Enabled; }
            set { m_e63Enabled = value; }
        }
        public String SessionPath
        {
            // Declared inside the E63 region but backed by the general m_sessionPath field.
            get { return m_sessionPath; }
            set { m_sessionPath = value; }
        }

        #endregion

        public String E63_Not_Numeric_Value
        {
            // Defaults to an empty string.
            get { return e63_Not_Numeric_Value; }
            set { e63_Not_Numeric_Value = value; }
        }

        public string E63_GetInfo_CharDef
        {
            // Kept as the string "1252"; nothing here converts it to a number.
            get { return e63_GetInfo_CharDef; }
            set { e63_GetInfo_CharDef = value; }
        }

        public string E63AdditionalChangesFile
        {
            // Defaults to an empty string; no file is opened here.
            get { return e63AdditionalChangesFile; }
            set { e63AdditionalChangesFile = value; }
        }

        public string E63AdditionalAlarmsFile
        {
            // Defaults to an empty string, like E63AdditionalChangesFile.
            get { return e63AdditionalAlarmsFile; }
            set { e63AdditionalAlarmsFile = value; }
        }

        public string UnscheduledStop_Flag
        {
            // Defaults to "INHERITED".
            get { return unscheduledStop_Flag; }
            set { unscheduledStop_Flag = value; }
        }
        public string UnscheduledStop_Time
        {
            get { return unscheduledStop_Time; }
            // Also text defaulting to "INHERITED". No time parsing happens here.
            set { unscheduledStop_Time = value; }
        }
        public int UnscheduledStop_DelaySec
        {
            // An int in seconds, default 30. Negative values are not rejected.
            get { return unscheduledStop_DelaySec; }
            set { unscheduledStop_DelaySec = value; }
        }
        public string UnscheduledStop_ExcludedAlarms
        {
            get { return unscheduledStop_ExcludedAlarms; }
            // Defaults to "INHERITED" and is kept as one string.
            set { unscheduledStop_ExcludedAlarms = value; }
        }

        public string E63PassiveDownloadSpecialNameMouldChange
        {
            // Defaults to an empty string.
            get { return e63PassiveDownloadSpecialNameMouldChange; }
            set { e63PassiveDownloadSpecialNameMouldChange = value; }
        }

        public Boolean Zenvarel_Fi_Enabled
        {
            // Defaults to true.
            get { return m_zenvarelFiEnabled; }
            set { m_zenvarelFiEnabled = value; }
        }



        // [PcHost] 
        // use transmit of alarm list - Alarm_List        
        // AlarmList={0,1}
        public Boolean AlarmList
        {
            // Defaults to false.
            get { return m_alarmList; }
            set { m_alarmList = value; }
        }

        // [PcHost] 
        // use transmit of alarm list - Alarm_List        
        // AlarmBuffer={0,1}
        public Boolean AlarmBuffer
        {
            // Defaults to false, like AlarmList.
            get { return m_alarmBuffer; }
            set { m_alarmBuffer = value; }
        }

        // [PcHost] 
        // use transmit of change buffer - Change_Buffer        
        // ChangeBuffer={0,1}
        public Boolean ChangeBuffer
        {
            // Defaults to true, unlike AlarmList and AlarmBuffer.
            get { return m_changeBuffer; }
            set { m_changeBuffer = value; }
        }

        // [General] 
        // exclude BDE communication from telegram log - EXCLUDE_BDE="0"
        public Boolean Exclude_BDE
        {
            // Defaults to false.
            get { return m_excludeBDE; }
            set { m_excludeBDE = value; }
        }
        // EBIAS_Max_Repeats="3"
        // [General] 
        // max EBIAS repeats while machine failure - EBIAS_Max_Repeats="3"
        public int EBIAS_Max_Repeats
        {
            // Returns the repeat limit, 3 until set.
            get { return m_ebiasMaxRepeats; }
            set { m_ebiasMaxRepeats = value; }
        }

        // [PcHost] 
        // use max tcp tel len in Time-Listener TCP - MaxTcpTelLen="512"      
        public int Max_Tcp_Tel_Len
        {
            // Defaults to 512. The setter accepts any int.
            get { return m_maxTCPTelLen; }
            set { m_maxTCPTelLen = value; }
        }

        // [PcHost]
        // Akt .def.def  Parser fürs Duplizieren des Spezialalarms für Wh9/Wh10 verwenden (1)
        // EnableSpecialAlarmHandling="1"
        public Boolean Enable_Special_Alarm_Handling_PCHost
        {
            // Defaults to true.
            get { return m_enableSpecialAlarmHandlingPCHost; }
            set { m_enableSpecialAlarmHandlingPCHost = value; }
        }

        public int Wait_Time_After_TCP_Connect_Sec
        {
            // Seconds; the default is 30.
            get { return m_waitTimeAfterTCPConnectSec; }
            set { m_waitTimeAfterTCPConnectSec = value; }
        }

        // [AWSECOMM]
        // EnableAWSERESTART=1
        // Controls if COM server reset via "GeneratePortReservation AWSE..." shall be used
        public bool Enable_Com_Server_Reset
        {
            // Defaults to true.
            get { return enableComServerReset; }
            set { enableComServerReset = value; }
        }

        // [AWSECOMM]
        // WaitTimeAfterComServerResetms=3000
        // Timeout needed in COM server area between "COM Server Restart" (GeneratePortReservation) and the first following COM server operation ("srvConnect").
        public int Wait_Time_After_Com_Server_Reset_ms
        {
            // Milliseconds; the default is 3000.
            get { return waitTimeAfterComServerResetms; }
            set { waitTimeAfterComServerResetms = value; }
        }
 
        // [COMTHREAD]
        // TXRXDelayMs=00
        // Controls delay after tx or rx direction switch
        // New generation cims: all modules concerned (PcHost, InatLei, C2K, CC100, CC200, CC300, MDC210) are using this same parameter name.
        // Old ports (TCP/RS232) of old C2K / CimCom modules use this ini file entry.
        public int TCP_TXRX_Delay_ms
        {
            // TXRXDelayMs
            get { return m_TCP_TXRX_Delay_ms; }
            // Stores the delay in milliseconds. The default is 0, and nothing here limits the
            // range.
            set { m_TCP_TXRX_Delay_ms = value; }
        }

        // [PcHost]
	    // EnableRASDialup=1
        public bool Enable_RAS_Dialup
        {
            // Defaults to false.
            get { return m_enableRASDialup; }
            set { m_enableRASDialup = value; }
        }

        // [PcHost]
	    // EnableTeleserviceViewer=1
        public bool Enable_Teleservice_Viewer
        {
            // Defaults to false.
            get { return m_enableTeleserviceViewer; }
            set { m_enableTeleserviceViewer = value; }
        }

        // [PcHost]
        // ConfigAttributeRWFilterEnabled=1
        // ConfigAttributeRWFilterParameters=Machine.Reject.Timer#Mould.Dimension.Height#Mould.Protection.ClosingForce
        // RW-Filter für ATT-Dateien für den PcHost-Adapter aktivierbar mit diesen Include-Filter-Parametern (EAST21)
        public bool Config_Attribute_RW_Filter_Enabled
        {
            // Defaults to false. It is stored apart from the parameter string below, so enabling
            // it with an empty parameter string is allowed.
            get { return m_configAttributeRWFilterEnabled; }
            set { m_configAttributeRWFilterEnabled = value; }
        }
        public string Config_Attribute_RW_Filter_Parameters
        {
            // The whole filter list is held as one string; this class never splits it on its
            // separators.
            get { return m_configAttributeRWFilterParameter; }
            set { m_configAttributeRWFilterParameter = value; }
        }

        // [IF1]
        // WaitTimeAfterPingSec=xx
        // After opening a new TCPIP IF the Adapter waits xx seconds and then it pings until a timeout occurs
        public int CC100_Wait_Time_After_Ping_Sec
        {
            // Seconds; the default is 15.
            get { return cc100_Wait_Time_After_Ping_Sec; }
            set { cc100_Wait_Time_After_Ping_Sec = value; }
        }

        // [IF1]
        // PingIntervalSec=xx
        // After the end of a ping sequence the module waits xx seconds before he pings again.
        public int CC100_Ping_Interval_Sec
        {
            // Seconds; the default is 10.
            get { return cc100_Ping_Interval_Sec; }
            set { cc100_Ping_Interval_Sec = value; }
        }

        public int EnableGGKKConsistencyCheck
        {
            // Returns the raw int, 2 until set.
            get { return enableGGKKConsistencyCheck; }
            set { enableGGKKConsistencyCheck = value; }
        }

        /// <summary>
        /// XmlSerializer serializes this property and skips the methods below. The XML therefore
        /// holds Coding.Code of the stored field, and reading sets the field to Coding.Encode of
        /// the element text.
        /// </summary>
        public string PartdataTransferHostActivated
        {
            // Applies Coding.Code to the stored field on every read.
            get { return Coding.Code(partdataTransferHostActivated); }
            // Applies Coding.Encode before storing the value.
            set { partdataTransferHostActivated = Coding.Encode(value); }
        }
        /// <summary>
        /// Stores the value as given, skipping Coding.Encode. Callers must pass the form the field
        /// keeps, not the form the property returns.
        /// </summary>
        public void SetPartdataTransferHostActivated(string value)
        {
            partdataTransferHostActivated = value;
        }
        /// <summary>
        /// Returns the stored form without Coding.Code. It matches the property value only when
        /// Coding.Code leaves the text unchanged.
        /// </summary>
        public string GetPartdataTransferHostActivated()
        {
            return partdataTransferHostActivated;
        }

        public Boolean EnableEBIASConsistencyCheck
        {
            // Defaults to true.
            get { return enable_Ebias_Consistency_Check; }
            set { enable_Ebias_Consistency_Check = value; }
        }

        // [TCP_RFS]
        // TXRXDelayMs=20
        // Time delay after RX and before TX (only in RX/TX)
        // "TCP/RFS Module, Valid for all machines communicating via RFS.
        //  In order to allow the Copard3 TCP/IP stack to fully come up and read the data"
        public int TCP_RFS_RXTX_Delay_ms
        {
            // Milliseconds; the default is 0.
            get { return tcpRfsRXTXDelayMs; }
            set { tcpRfsRXTXDelayMs = value; }
        }

        public Boolean Enable_TCP_RFS_Avoid_Async_FileTransfers
        {
            // Defaults to false.
            get { return enableTcpRfsAvoidAsyncFileTransfers; }
            set { enableTcpRfsAvoidAsyncFileTransfers = value; }
        }

        public int TcpRfsKeepAliveTimeout_ms
        {
            // Milliseconds; the default is 30000, which is 30 seconds.
            get { return tcpRfsKeepAliveTimeout_ms; }
            set { tcpRfsKeepAliveTimeout_ms = value; }
        }

        public Boolean EnablePcHostSetTime
        {
            // Defaults to false, while EnableTcpIpSetTime defaults to true. The two flags are
            // independent.
            get { return enablePcHostSetTime; }
            set { enablePcHostSetTime = value; }
        }

        public Boolean EnableTcpIpSetTime
        {
            // Defaults to true.
            get { return enableTcpIpSetTime; }
            set { enableTcpIpSetTime = value; }
        }

        public Boolean EnableOfflineDelay
        {
            // Defaults to false. TimeoutOfflineDelay_sec keeps its value whether or not this is
            // enabled.
            get { return enableOfflineDelay; }
            set { enableOfflineDelay = value; }
        }

        // Maximum timeout of the offline -> online processing phase: The online processing phase is limited in time for seldom changing values.
        public int TimeoutOfflineDelay_sec
        {
            // Seconds; the default is 120.
            get { return timeoutOfflineDelay_sec; }
            set { timeoutOfflineDelay_sec = value; }
        }

        public string RfsChangeLogWakeupActivated
        {
            // Text defaulting to "INHERITED". The interval is kept separately in
            // RfsChangeLogWakeupInterval_sec.
            get { return rfsChangeLogWakeupActivated; }
            set { rfsChangeLogWakeupActivated = value; }
        }

        public int RfsChangeLogWakeupInterval_sec
        {
            // Seconds; the default is 60.
            get { return rfsChangeLogWakeupInterval_sec; }
            set { rfsChangeLogWakeupInterval_sec = value; }
        }

        public string InternalRestartAfterBadAllocActivated
        {
            // Defaults to "INHERITED".
            get { return internalRestartAfterBadAllocActivated; }
            set { internalRestartAfterBadAllocActivated = value; }
        }

        public int Cc200_Opc_Connect_Timeout
        {
            // Returns 60 until set.
            get { return cc200OpcConnectTimeout; }
            set { cc200OpcConnectTimeout = value; }
        }

        // [CC200]
        // OPC_ServerName=Kemro.opc.4.IF1
        public string Opc_Server_Name
        {
            // Returns the server name text.
            get { return opcServerName; }
            set { opcServerName = value; }
        }

        // [CC200]
        // OPC_SvGroups=PPHost,Host,HostGroup,PartDisk,PDTemp,PDCycleTime,PDProcess,PDMachine,PDProduction,PDFlomo1,FlexCycleParam
        public string Opc_Sv_Groups
        {
            // Returns the full default list, including the parenthesized '|' entry, which the
            // example comment above leaves out.
            get { return opcSvGroups; }
            set { opcSvGroups = value; }
        }

        public bool CheckUserLevel
        {
            // Defaults to false.
            get { return checkUserLevel; }
            set { checkUserLevel = value; }
        }

        public bool Smb_Enabled
        {
            // Defaults to true.
            get { return smbEnabled; }
            set { smbEnabled = value; }
        }

        /// <summary>
        /// These expression-bodied properties use fields declared after the property region. A
        /// field's position has no effect on when its initializer runs.
        /// </summary>
        public ECfgFileTransferMode_Real FileTransfer_Mode { get => m_fileTransfer_Mode; set => m_fileTransfer_Mode = value; }
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public Boolean FileTransfer_Mode_FtpOnly { get => m_fileTransfer_Mode_FtpOnly; set => m_fileTransfer_Mode_FtpOnly = value; }
        /// <summary>
        /// Defaults to an empty string.
        /// </summary>
        public string Host_Name { get => hostName; set => hostName = value; }
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool Is_Virtmould { get => isVirtmould; set => isVirtmould = value; }
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool C2k_Observer_Infolog_Excluded { get => c2kObserverInfologExcluded; set => c2kObserverInfologExcluded = value; }
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool SuspendMachineIfUserCheckFailed { get => suspendMachineIfUserCheckFailed; set => suspendMachineIfUserCheckFailed = value; }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool Ignore_GenTempPasswd_StillActive { get => ignore_GenTempPasswd_StillActive; set => ignore_GenTempPasswd_StillActive = value; }
        /// <summary>
        /// Defaults to "INHERITED".
        /// </summary>
        public string CC200_EVENTCHANGES_RESTART_ACTIVATED { get => cc200_EVENTCHANGES_RESTART_ACTIVATED; set => cc200_EVENTCHANGES_RESTART_ACTIVATED = value; }
        /// <summary>
        /// Minutes; the default is 1440, which is 24 hours.
        /// </summary>
        public int CC200_EVENTCHANGES_RESTART_INTERVAL_MINUTES { get => cc200_EVENTCHANGES_RESTART_INTERVAL_MINUTES; set => cc200_EVENTCHANGES_RESTART_INTERVAL_MINUTES = value; }
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool TerminateXFiIfOPcConnectFailed { get => terminateXFiIfOPcConnectFailed; set => terminateXFiIfOPcConnectFailed = value; }
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool L2c_UTF8_Enabled { get => l2c_UTF8_Enabled; set => l2c_UTF8_Enabled = value; }
        /// <summary>
        /// A comma-separated group list; its default differs from the OPC group default in lacking
        /// the parenthesized entry.
        /// </summary>
        public string CC300_Parameter_Groups { get => cc300_Parameter_Groups; set => cc300_Parameter_Groups = value; }
        public string CC300_Parameter_Items { get => cc300_Parameter_Items; set => cc300_Parameter_Items = value; }
        /// <summary>
        /// Returned as one comma-joined string, like CC300_Parameter_Items.
        /// </summary>
        public string CC300_Parameter_Items_Private { get => cc300_Parameter_Items_Private; set => cc300_Parameter_Items_Private = value; }
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool CC300_Parameter_Items_All { get => cc300_Parameter_Items_All; set => cc300_Parameter_Items_All = value; }
        /// <summary>
        /// Defaults to 10050, the same number as CC300_SSH_TCPIP_Port, but the two are separate
        /// fields.
        /// </summary>
        public int CC300_TCPIP_Port { get => cc300_TCPIP_Port; set => cc300_TCPIP_Port = value; }
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool CC300_History_Active { get => cc300_History_Active; set => cc300_History_Active = value; }
        /// <summary>
        /// Follows the same Coding pattern as PartdataTransferHostActivated: the getter returns
        /// Coding.Code of the field, the setter stores Coding.Encode of the value, and XML sees
        /// only this property.
        /// </summary>
        public string CC300_pqr2
        {
            get { return Coding.Code(cc300_pqr2); }
            set { cc300_pqr2 = Coding.Encode(value); }
        }
        /// <summary>
        /// Returns cc300_pqr2 as stored, without Coding.Code.
        /// </summary>
        public string CC300GetPassword()
        {
            return cc300_pqr2;
        }
        /// <summary>
        /// Writes cc300_pqr2 directly, without Coding.Encode.
        /// </summary>
        public void CC300SetPassword(string password)
        {
            cc300_pqr2 = password;
        }
        /// <summary>
        /// Wrapped through Coding.Code and Coding.Encode like CC300_pqr2. The field initializer is
        /// not encoded.
        /// </summary>
        public string CC300_uvw1
        {
            get { return Coding.Code(cc300_uvw1); }
            set { cc300_uvw1 = Coding.Encode(value); }
        }
        /// <summary>
        /// Returns cc300_uvw1 as stored, without Coding.Code.
        /// </summary>
        public string CC300GetUserName()
        {
            return cc300_uvw1;
        }
        /// <summary>
        /// Writes cc300_uvw1 directly, without Coding.Encode.
        /// </summary>
        public void CC300SetUserName(string userName)
        {
            cc300_uvw1 = userName;
        }
        /// <summary>
        /// Defaults to false, while the two component-model flags that follow default to true.
        /// </summary>
        public bool CC300_Should_Rebuild_Configuration { get => cc300_Should_Rebuild_Configuration; set => cc300_Should_Rebuild_Configuration = value; }
        public bool CC300_Should_Use_Component_Model_For_Configuration { get => cc300_Should_Use_Component_Model_For_Configuration; set => cc300_Should_Use_Component_Model_For_Configuration = value; }
        public bool CC300_Skip_ERC_Of_Component_Model_For_Configuration { get => cc300_Skip_ERC_Of_Component_Model_For_Configuration; set => cc300_Skip_ERC_Of_Component_Model_For_Configuration = value; }
        /// <summary>
        /// Same Coding.Code and Coding.Encode wrapping as the other credential-style strings. The
        /// paired methods bypass it.
        /// </summary>
        public string CC300_SFTP_Un
        {
            get { return Coding.Code(cc300_SFTP_Un); }
            set { cc300_SFTP_Un = Coding.Encode(value); }
        }
        /// <summary>
        /// Returns the stored field without Coding.Code.
        /// </summary>
        public string CC300_SFTP_Un_GET()
        {
            return cc300_SFTP_Un;
        }
        /// <summary>
        /// Stores the value without Coding.Encode.
        /// </summary>
        public void CC300_SFTP_Un_SET(string value)
        {
            cc300_SFTP_Un = value;
        }
        /// <summary>
        /// Wrapped through Coding.Code and Coding.Encode; the two methods below reach the field
        /// directly.
        /// </summary>
        public string CC300_SFTP_Pw
        {
            get { return Coding.Code(cc300_SFTP_Pw); }
            set { cc300_SFTP_Pw = Coding.Encode(value); }
        }
        /// <summary>
        /// Returns the stored field without Coding.Code.
        /// </summary>
        public string CC300_SFTP_Pw_GET()
        {
            return cc300_SFTP_Pw;
        }
        /// <summary>
        /// Stores the value without Coding.Encode.
        /// </summary>
        public void CC300_SFTP_Pw_SET(string value)
        {
            cc300_SFTP_Pw = value;
        }
        /// <summary>
        /// Wrapped through Coding.Code and Coding.Encode.
        /// </summary>
        public string CC300_FTP_Un
        {
            get { return Coding.Code(cc300_FTP_Un); }
            set { cc300_FTP_Un = Coding.Encode(value); }
        }
        /// <summary>
        /// This parameterless overload returns the raw stored field. The one-argument overload of
        /// the same name writes it.
        /// </summary>
        public string CC300_FTP_Un_SET()
        {
            return cc300_FTP_Un;
        }
        /// <summary>
        /// Stores the value without Coding.Encode.
        /// </summary>
        public void CC300_FTP_Un_SET(string value)
        {
            cc300_FTP_Un = value;
        }
        /// <summary>
        /// Wrapped through Coding.Code and Coding.Encode.
        /// </summary>
        public string CC300_FTP_Pw
        {
            get { return Coding.Code(cc300_FTP_Pw); }
            set { cc300_FTP_Pw = Coding.Encode(value); }
        }
        /// <summary>
        /// Returns the stored field without Coding.Code.
        /// </summary>
        public string CC300_FTP_Pw_GET()
        {
            return cc300_FTP_Pw;
        }
        /// <summary>
        /// Stores the value without Coding.Encode.
        /// </summary>
        public void CC300_FTP_Pw_SET(string value)
        {
            cc300_FTP_Pw = value;
        }
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool CC300_SFTP_Enabled { get => cc300_SFTP_Enabled; set => cc300_SFTP_Enabled = value; }
        /// <summary>
        /// Seconds; the default is 60.
        /// </summary>
        public int CC300_Wait_4_Starep_Sec { get => cc300_Wait_4_Starep_Sec; set => cc300_Wait_4_Starep_Sec = value; }
        /// <summary>
        /// Seconds; the default is 10.
        /// </summary>
        public int CC300_EMI_Max_Idle_Time_Sec { get => cc300_EMI_Max_Idle_Time_Sec; set => cc300_EMI_Max_Idle_Time_Sec = value; }
        /// <summary>
        /// Defaults to the text "NOTHING"; no value set is enforced here.
        /// </summary>
        public string CC300_EMI_Timeout_Action { get => cc300_EMI_Timeout_Action; set => cc300_EMI_Timeout_Action = value; }
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool CC300_Base64_Enabled { get => cc300_Base64_Enabled; set => cc300_Base64_Enabled = value; }
        public bool CC300_ListDir_Enabled { get => cc300_ListDir_Enabled; set => cc300_ListDir_Enabled = value; }
        /// <summary>
        /// Defaults to true, while CC300_GetMessageRequest_New defaults to false. The two are
        /// independent.
        /// </summary>
        public bool CC300_GetMessageRequest_Enabled { get => cc300_GetMessageRequest_Enabled; set => cc300_GetMessageRequest_Enabled = value; }
        public bool CC300_GetFileAttributes_Enabled { get => cc300_GetFileAttributes_Enabled; set => cc300_GetFileAttributes_Enabled = value; }
        // #CC300-1200
        public bool CC300_GetMessageRequest_New { get => cc300_GetMessageRequest_New; set => cc300_GetMessageRequest_New = value; }
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool CC300_GetCurrentAlarms_Enabled { get => cc300_GetCurrentAlarms_Enabled; set => cc300_GetCurrentAlarms_Enabled = value; }
        /// <summary>
        /// Defaults to "INHERITED". The interval is kept separately in
        /// CC300_EventChangesRestartIntervalMinutes.
        /// </summary>
        public string CC300_EventChangesRestartActivated { get => cc300_EventChangesRestartActivated; set => cc300_EventChangesRestartActivated = value; }
        /// <summary>
        /// Minutes; the default is 1440, the same as the CC200 restart interval, but the two are
        /// separate fields.
        /// </summary>
        public int CC300_EventChangesRestartIntervalMinutes { get => cc300_EventChangesRestartIntervalMinutes; set => cc300_EventChangesRestartIntervalMinutes = value; }
        /// <summary>
        /// Milliseconds; the default is 15000.
        /// </summary>
        public int CC300_Wait4EmiAnswer_ms { get => cc300_Wait4EmiAnswer_ms; set => cc300_Wait4EmiAnswer_ms = value; }
        /// <summary>
        /// Milliseconds; the default is 30000, twice the general EMI answer wait.
        /// </summary>
        public int CC300_Wait4EmiAnswerWritePartData_ms { get => cc300_Wait4EmiAnswerWritePartData_ms; set => cc300_Wait4EmiAnswerWritePartData_ms = value; }
        public string CC300_EventChangesRestartMachineOffOnActivated { get => cc300_EventChangesRestartMachineOffOnActivated; set => cc300_EventChangesRestartMachineOffOnActivated = value; }
        /// <summary>
        /// Wrapped through Coding.Code and Coding.Encode like the other CC300 credential strings.
        /// </summary>
        public string CC300_SSH_Username
        {
            get { return Coding.Code(cc300_SSH_Username); }
            set { cc300_SSH_Username = Coding.Encode(value); }
        }
        /// <summary>
        /// Returns the stored field without Coding.Code.
        /// </summary>
        public string CC300_SSH_Username_GET()
        {
            return cc300_SSH_Username;
        }
        /// <summary>
        /// Stores the value without Coding.Encode.
        /// </summary>
        public void CC300_SSH_Username_SET(string value)
        {
            cc300_SSH_Username = value;
        }
        /// <summary>
        /// Wrapped through Coding.Code and Coding.Encode.
        /// </summary>
        public string CC300_SSH_Password
        {
            get { return Coding.Code(cc300_SSH_Password); }
            set { cc300_SSH_Password = Coding.Encode(value); }
        }
        /// <summary>
        /// Returns the stored field without Coding.Code.
        /// </summary>
        public string CC300_SSH_Password_GET()
        {
            return cc300_SSH_Password;
        }
        /// <summary>
        /// Stores the value without Coding.Encode.
        /// </summary>
        public void CC300_SSH_Password_SET(string value)
        {
            cc300_SSH_Password = value;
        }
        /// <summary>
        /// Defaults to 10050, like CC300_TCPIP_Port. Changing one does not change the other.
        /// </summary>
        public int CC300_SSH_TCPIP_Port { get => cc300_SSH_TCPIP_Port; set => cc300_SSH_TCPIP_Port = value; }
        public bool CC300_SSH_Enabled { get => cc300_SSH_Enabled; set => cc300_SSH_Enabled = value; }
        /// <summary>
        /// Stored as an int; the setter accepts any value.
        /// </summary>
        public int CC300_SSH_Tunnel_Type { get => cc300_SSH_Tunnel_Type; set => cc300_SSH_Tunnel_Type = value; }
        /// <summary>
        /// Seconds; the default is 30.
        /// </summary>
        public int CC300_SSH_Wait_Time2Connect_Sec { get => cc300_SSH_Wait_Time2Connect_Sec; set => cc300_SSH_Wait_Time2Connect_Sec = value; }
        public string CC300_MfnrRejectCauseText { get => cc300_MfnrRejectCauseText; set => cc300_MfnrRejectCauseText = value; }
        public string CC300_UnitSystem { get => cc300_UnitSystem; set => cc300_UnitSystem = value; }
        public string CC300_PdFromInternalDB { get => cc300_PdFromInternalDB; set => cc300_PdFromInternalDB = value; }
        /// <summary>
        /// Seconds; the default is 360, which is 6 minutes.
        /// </summary>
        public int CC300_SuspendedWaitTime_Sec { get => cc300_SuspendedWaitTime_Sec; set => cc300_SuspendedWaitTime_Sec = value; }

        /// <summary>
        /// Declared among the properties rather than in Declarations. It defaults to true and is
        /// read only through Do_KeepAlive.
        /// </summary>
        private bool doKeepAlive = true;
        public Boolean Do_KeepAlive
        {
            get { return doKeepAlive; }
            set { doKeepAlive = value; }
        }

        public Boolean Force_Supervision_Active
        {
            // Defaults to false.
            get { return forceSupervisionActive; }
            set { forceSupervisionActive = value; }
        }

        public Boolean Zenvarel_Object_Enabled
        {
            // Defaults to false.
            get { return zenvarelObjectEnabled; }
            set { zenvarelObjectEnabled = value; }
        }

        public Boolean Zenvarel_TCPIP_Enabled
        {
            // Defaults to false, as do the echo flag and the server port.
            get { return zenvarelTCPIPEnabled; }
            set { zenvarelTCPIPEnabled = value; }
        }

        public Boolean Zenvarel_TCPIP_Echo_Enabled
        {
            get { return zenvarelTCPIPEchoEnabled; }
            set { zenvarelTCPIPEchoEnabled = value; }
        }

        public int Zenvarel_TCPIP_Server_Port
        {
            // Defaults to 0. Nothing here checks for a valid port number.
            get { return zenvarelTCPIPServerPort; }
            set { zenvarelTCPIPServerPort = value; }
        }

        public Boolean Is_Inat_Elleno
        {
            // Defaults to false.
            get { return isInatElleno; }
            set { isInatElleno = value; }
        }


        // [CC200 - OPC-Module]
        // OPC_BrowsePositions=V7_MdmPosCoveredPlaten,V7_MdmPosFTC
        // Kann entsprechend Application festgelegt werden.
        public string OPC_Browse_Positions
        {
            // Defaults to an empty string; the list in the comment above is not applied
            // automatically.
            get { return opcBrowsePositions; }
            set { opcBrowsePositions = value; }
        }

        public Boolean Enable_EasyLog_4_PCHost
        {
            // Defaults to false.
            get { return enable_EasyLog_4_PCHost; }
            set { enable_EasyLog_4_PCHost = value; }
        }

        public Boolean Enable_XTimeTrace
        {
            // Defaults to false.
            get { return enable_XTimeTrace; }
            set { enable_XTimeTrace = value; }
        }

        /// <summary>
        /// The header defaults for source, destination and telegram name are eight characters each.
        /// No setter checks or pads the length that the names suggest.
        /// </summary>
        public string AlarmMsg_Header_Source_8Byte
        {
            get { return alarmMsgHeaderSource8Byte; }
            set { alarmMsgHeaderSource8Byte = value; }
        }

        public string AlarmMsg_Header_Dest_8Byte
        {
            get { return alarmMsgHeaderDest8Byte; }
            set { alarmMsgHeaderDest8Byte = value; }
        }

        public string AlarmMsg_Header_TelName_8Byte
        {
            get { return alarmMsgHeaderTelName8Byte; }
            set { alarmMsgHeaderTelName8Byte = value; }
        }

        /// <summary>
        /// The default has four characters. Nothing here enforces a width.
        /// </summary>
        public string AlarmMsg_Header_Ackno_4Byte
        {
            get { return alarmMsgHeaderAckno4Byte; }
            set { alarmMsgHeaderAckno4Byte = value; }
        }

        /// <summary>
        /// Holds a length as text, default "131". It is not recomputed from the other parts.
        /// </summary>
        public string AlarmMsg_Header_Len_4Byte
        {
            get { return alarmMsgHeaderLen4Byte; }
            set { alarmMsgHeaderLen4Byte = value; }
        }

        /// <summary>
        /// Defaults to "FG00".
        /// </summary>
        public string AlarmMsg_Body_CPE
        {
            get { return alarmMsgBodyCPE; }
            set { alarmMsgBodyCPE = value; }
        }
        public string AlarmMsg_Body_Class
        {
            get { return alarmMsgBodyClass; }
            // Defaults to "M".
            set { alarmMsgBodyClass = value; }
        }

        public string AlarmMsg_Body_Id
        {
            get { return alarmMsgBodyId; }
            // Defaults to "T".
            set { alarmMsgBodyId = value; }
        }
        public string AlarmMsg_Body_Rec_Expr
        {
            // Returns the stored expression, including its run of spaces.
            get { return alarmMsgBodyRecExpr; }
            set { alarmMsgBodyRecExpr = value; }
        }


        public string AlarmMsg_Delimiter
        {
            // Defaults to ";". It is stored as a string, so it can hold more than one character.
            get { return alarmMsgDelimiter; }
            set { alarmMsgDelimiter = value; }
        }
        public string AlarmMsg_FileName
        {
            // Defaults to "AlarmMsg". The extension is kept separately in AlarmMsg_Ext.
            get { return alarmMsgFileName; }
            set { alarmMsgFileName = value; }
        }

        public string AlarmMsg_Ext
        {
            // Defaults to "txt" without a leading dot.
            get { return alarmMsgExt; }
            set { alarmMsgExt = value; }
        }

        /// <summary>
        /// Serialized as a nested element when set. It stays null unless a caller or the XML
        /// supplies a Port.
        /// </summary>
        public Port PortConf { get => m_PortConf; set => m_PortConf = value; }


        // new variables

        private ECfgFileTransferMode_Real m_fileTransfer_Mode = ECfgFileTransferMode_Real.ECfgFileTransferMode_Real_FTP;
        /// <summary>
        /// Defaults to true, alongside the FTP file transfer mode default.
        /// </summary>
        private Boolean m_fileTransfer_Mode_FtpOnly = true;
        private String hostName = "";

        /// <summary>
        /// Both flags here default to true.
        /// </summary>
        private Boolean c2kObserverInfologExcluded = true;
        private Boolean suspendMachineIfUserCheckFailed = true;

        // new in cc200

        private string cc200_EVENTCHANGES_RESTART_ACTIVATED = "INHERITED";
        /// <summary>
        /// Minutes; 1440 is 24 hours.
        /// </summary>
        private int cc200_EVENTCHANGES_RESTART_INTERVAL_MINUTES = 1440;


        /// <summary>
        /// One comma-separated string built from a single literal.
        /// </summary>
        private string cc300_Parameter_Groups =
            "Host,HostGroup,PartDisk,PDTemp,PDCycleTime,PDProcess,PDMachine,PDProduction,PDFlomo1,FlexCycleParam";
        /// <summary>
        /// Built from concatenated literals that each end with a comma except the last. A new item
        /// must keep that comma, or two paths merge into one entry.
        /// </summary>
        private string cc300_Parameter_Items =
            "cc300://imm/cm#//c.Parts/p.sv_RealFreeUseableVar/v/p.[1]/v," +
            "cc300://imm/cm#//c.Parts/p.sv_RealFreeUseableVar/v/p.[2]/v," +
            "cc300://imm/cm#//c.CycleTime/p.sv_CycleTime/v/p.dActvalLast/v," +
            "cc300://imm/cm#//c.Host/p.PartDataID/v";
        /// <summary>
        /// Joined the same way as cc300_Parameter_Items, with a trailing comma on every literal
        /// except the last.
        /// </summary>
        private string cc300_Parameter_Items_Private =
            "cc300://system/cm#//c.SystemState/p.currentSystemState/v," +
            "cc300://imm/cm#//c.ProcessDataComponent/p.TriggerValueAck/v," +
            "cc300://imm/cm#//c.ComponentModelInfo/p.creationTimeMillis/v," +
            "cc300://erc/cm#//c.ComponentModelInfo/p.creationTimeMillis/v," +
            "cc300://imm/cm#//c.ComponentModelInfo/p.NetworkInterfaces/v/p.tap0_HWaddr/v," +
            "cc300://imm/cm#//c.ComponentModelInfo/p.NetworkInterfaces/v/p.eth0_HWaddr/v," +
            "cc300://erc/cm#//c.ComponentModelInfo/p.NetworkInterfaces/v/p.eth0_HWaddr/v," +
            "cc300://imm/cm#//c.ComponentModelInfo/p.NetworkInterfaces/v/p.eth1_HWaddr/v," +
            "cc300://imm/cm#//c.ComponentModelInfo/p.NetworkInterfaces/v/p.br0_HWaddr/v";
        /// <summary>
        /// Port default 10050.
        /// </summary>
        private int cc300_TCPIP_Port = 10050;
        /// <summary>
        /// This initializer is stored without Coding.Encode, so the first property read returns
        /// Coding.Code of this literal.
        /// </summary>
        private string cc300_uvw1 = "<CC300_USERNAME>";
        /// <summary>
        /// This initializer is also stored without Coding.Encode.
        /// </summary>
        private string cc300_pqr2 = "<CC300_PASSWORD>";

        private bool cc300_Should_Use_Component_Model_For_Configuration = true;

        private bool cc300_Skip_ERC_Of_Component_Model_For_Configuration = true;

        /// <summary>
        /// The SFTP, FTP and SSH credential-style defaults are likewise assigned directly and not
        /// passed through Coding.Encode.
        /// </summary>
        private string cc300_SFTP_Un = "<SFTP_USERNAME>";
        private string cc300_SFTP_Pw = "<SFTP_PASSWORD>";
        private string cc300_FTP_Un = "<FTP_USERNAME>";
            private string cc300_FTP_Pw = "<FTP_PASSWORD>";

        private bool cc300_SFTP_Enabled = true;

        /// <summary>
        /// Seconds; the default is 60.
        /// </summary>
        private int cc300_Wait_4_Starep_Sec = 60;

        private int cc300_EMI_Max_Idle_Time_Sec = 10;
        /// <summary>
        /// Defaults to the text "NOTHING".
        /// </summary>
        private string cc300_EMI_Timeout_Action = "NOTHING";



        private bool cc300_GetMessageRequest_Enabled = true;

        // #CC300-1200
        private bool cc300_GetCurrentAlarms_Enabled = true;
        /// <summary>
        /// Defaults to "INHERITED", like its CC200 counterpart.
        /// </summary>
        private string cc300_EventChangesRestartActivated = "INHERITED";
        private int cc300_EventChangesRestartIntervalMinutes = 1440;
        private int cc300_Wait4EmiAnswer_ms = 15000; // institutsstandart
        /// <summary>
        /// Milliseconds; the default is 30000.
        /// </summary>
        private int cc300_Wait4EmiAnswerWritePartData_ms = 30000;
        private string cc300_EventChangesRestartMachineOffOnActivated = "INHERITED"; // [CC300]

        private string cc300_SSH_Username = "<SSH_USERNAME>";
        private string cc300_SSH_Password = "<SSH_PASSWORD>";
        /// <summary>
        /// Separate from cc300_TCPIP_Port even though both default to 10050.
        /// </summary>
        private int cc300_SSH_TCPIP_Port = 10050;

        private int cc300_SSH_Tunnel_Type = 3; // DIRECT+VNC_RDP
        /// <summary>
        /// Seconds; the default is 30.
        /// </summary>
        private int cc300_SSH_Wait_Time2Connect_Sec = 30;
        private string cc300_MfnrRejectCauseText = "INHERITED";
        private string cc300_UnitSystem = "INHERITED";
        private string cc300_PdFromInternalDB = "INHERITED";
        /// <summary>
        /// Seconds; the default is 360.
        /// </summary>
        private int cc300_SuspendedWaitTime_Sec = 360;


        /// <summary>
        /// Defaults to an empty string.
        /// </summary>
        private string opcBrowsePositions = "";

        private string alarmMsgHeaderSource8Byte = "K3BA1L01";
        private string alarmMsgHeaderDest8Byte = "IPST0002";
        private string alarmMsgHeaderTelName8Byte = "MESSAGE_";
        private string alarmMsgHeaderAckno4Byte = "KEIN";
        /// <summary>
        /// Stored as text, not as a number.
        /// </summary>
        private string alarmMsgHeaderLen4Byte = "131";

        private string alarmMsgBodyCPE = "FG00";
        private string alarmMsgBodyClass = "M";
        private string alarmMsgBodyId = "T";
        /// <summary>
        /// The padding spaces are part of the stored value; trimming them changes what
        /// AlarmMsg_Body_Rec_Expr returns.
        /// </summary>
        private string alarmMsgBodyRecExpr = "RCP=41CFK_IH_E                              ;TEXT=";

        /// <summary>
        /// A single-character delimiter by default.
        /// </summary>
        private string alarmMsgDelimiter = ";";

        private string alarmMsgFileName = "AlarmMsg";

        /// <summary>
        /// Stored without a dot.
        /// </summary>
        private string alarmMsgExt = "txt";

        #endregion Properties

    }
}
