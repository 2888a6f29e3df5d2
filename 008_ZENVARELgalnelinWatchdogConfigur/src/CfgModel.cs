/*
 * Plain settings classes with public fields and default values, so XmlSerializer can read and
 * write them. Defaults in field initializers and constructors stay in place for any element the
 * XML leaves out. CfgModel holds an array of CfgModelMachine entries, and each entry bundles one
 * instance of every settings group. GetMachineConfiguration picks the entry whose MachineId
 * matches exactly, or else the entry marked MACHINE_ID_ALL. CfgPersistence is a lock-guarded
 * key/value store that grows by copying its array. CfgStartOptions is a lazily created,
 * process-wide singleton that holds startup flags and paths.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using ZENVAREL.galnelin.Template.Logging;
using ZENVAREL.galnelin.Template.Base;

namespace ZENVAREL.galnelin.Watchdog.Configuration
{
    public class CfgGeneral
    {
        public bool DolphinEnabled = false;
        /// <summary>
        /// The doubled backslash is a C# escape, so the stored relative path contains a single
        /// backslash.
        /// </summary>
        public String EmsRoot = "..\\access";
        public String StationId = "*";
        public String StationId_WhiteList = "";
        public Boolean ShouldUseSequentialXfiStartup = false;
        public uint SequentialXfiStartupWaitTime_sec = 5;
        public Boolean ShouldRestartWatchdogOnConfigChange = true;
        public Boolean ShouldKillOpc = true;
        public Boolean ShouldUsePing = true;
        public uint StartupWaitTime_sec = 75;
        public Boolean ShouldUseNewOpcHandling = false;
        public Boolean ShouldRestartMachineOnConnectFailed = true;
        public Boolean ShouldRestartSynchronizer = true;
        public String SynchronizerName = "e-factory.SynchronizerService.exe";
        public Boolean ShouldStopSynchronizerIfAliveFailed = false;
        public Boolean EnableSynchronizerAliveSupervision = false;
    }
    public class CfgPerformanceTuning
    {
        public int ComponentTimeSlice_ms = 50;
        public uint ComponentTickSolution_ms = 300;
    };
    public class CfgTiming
    {
        public uint PollingIntervalCheckDiskSpace_sec = 60;
        public Int32 SqlCommandTimeout_sec = 300;
        public uint WaitB4Startup_sec = 5;
        public uint SessionWaitTime_sec = 10;
        public uint WaitB4StartupLongOpc_sec = 30;
        public uint Wait4OpcExit_sec = 5;
        public uint SessionConnectInterval_sec = 15;
        public uint SessionConnectFailedIndicator = 6;
    }
    public class CfgTimingKillXFi
    {
        public Boolean Active = false;
        public int Hours = 0;
        public int Minutes = 0;
        public uint SampleRate_sec = 10;
        public Int32 TimeSpan_sec = 60;
        public uint WaitUntilClearXfiTraybar_sec = 3;
        public uint WaitUntilCloseXfi_sec = 15;
    }

    public class CfgTimingKillXFi2
    {
        public Boolean Active = false;
        public uint Minutes = 180;
    }
    public class CfgTimingStartup
    {
        public uint XFiAliveTimeout_sec = 900;
        public uint XFiWait4MachineConnectTimeout_sec = 120;
    }
    public class CfgTimingStarted
    {
        public uint PollXfiStateAfterRestartXfi_sec = 10;
        public uint WaitAfterRestartMachine_sec = 60;
        public uint CheckDiskSpace_sec = 300;
        public uint CheckPingInterval_sec = 60;
        public uint CheckE63Interval_sec = 1;
        public uint CheckProductionDataInterval_sec = 60;
        public uint CheckWebServiceInterval_sec = 30;
        public uint CheckShotsWebInterval_sec = 30;
        public uint CheckGatewayStatusInterval_sec = 60;
        public uint XFiAliveTimeout_sec = 180;
        public uint SynchronizerAliveTimeout_sec = 180;
    }
    public class CfgRASDialup
    {
        public uint WaitAfterPingFailed_sec = 15;
        public uint WaitAfterRASDisconnect_sec = 5;
        public uint WaitAfterRASConnect_sec = 5;
        public Boolean ShouldDisconnect = false;
    }
    /// <summary>
    /// The parameterless constructor lets XmlSerializer create items; with it, Drive stays null and
    /// Limit_MB stays 0 until they are assigned.
    /// </summary>
    public class CfgDiskSpaceControlItem
    {
        public String Drive;
        public uint Limit_MB;
        public CfgDiskSpaceControlItem()
        {
        }
        public CfgDiskSpaceControlItem(String sDrive, uint uLimit_MB)
        {
            Drive = sDrive;
            Limit_MB = uLimit_MB;
        }
    }
    public class CfgDiskSpaceControl
    {
        public CfgDiskSpaceControlItem[] Items;
        /// <summary>
        /// Seeds one default entry, drive C: with a 6000 MB limit. XmlSerializer builds a new array
        /// when the XML has an Items element, so this default survives only when that element is
        /// absent.
        /// </summary>
        public CfgDiskSpaceControl()
        {
            System.Collections.Generic.List<CfgDiskSpaceControlItem> list = new System.Collections.Generic.List<CfgDiskSpaceControlItem>();
            list.Add(new CfgDiskSpaceControlItem("C:", 6000));
            Items = list.ToArray();
        }
    }

    /// <summary>
    /// MACHINE_ID_ALL is static readonly rather than const, so unlike the other values it cannot
    /// appear where a compile-time constant is required, such as a case label or an attribute
    /// argument.
    /// </summary>
    public class CfgDefines
    {
        public const String MACHINE_ID = "MachineId";
        public const String MACHINE_NAME = "MachineName";
        public static readonly String MACHINE_ID_ALL = "MachineIdAll";
        /// <summary>
        /// The five level names are written to XML as plain strings;
        /// CfgEscalation.ActiveLevel2SendMail defaults to the Fatal one.
        /// </summary>
        public const String ESCALATION_LEVEL_NONE = "None";
        public const String ESCALATION_LEVEL_INFORMATION = "Information";
        public const String ESCALATION_LEVEL_WARNING = "Warning";
        public const String ESCALATION_LEVEL_ERROR = "Error";
        public const String ESCALATION_LEVEL_FATAL = "Fatal";
    }
    public class CfgWebServices
    {
        public String ManagementServiceUrl = "http://localhost/Zenvarel.Milan.ManagementService/";
        public String GatewayServiceUrl = "http://localhost/Zenvarel.Milan.GatewayService/";
        public int WebDataTimeout_Sec = 1800; // 30 min
        public String ApplicationPool = "DefaultAppPool";
    }

    public class CfgEMail
    {
        public Boolean Enabled = false;
        public bool EnableMailStartupWatchdog = false;
        public bool EnableMailShutdownWatchdog = false;
        /// <summary>
        /// Starts with one recipient from the constructor; a MailToArray element in the XML
        /// replaces the whole array instead of adding to it.
        /// </summary>
        public String[] MailToArray;
        public String MailFrom = "watchdog@company.example";
        public String SmtpServer = "smtp.example";
        public int Port = 25;
        public String CustomerName = "";
        public String Subject = "e-factory.Watchdog Escalation Report";
        /// <summary>
        /// Line breaks are written as \n escapes, not as platform newlines.
        /// </summary>
        public String Body = "Dear Sir or Madam!\n\nThe Escalation Manager reached the report limit!!\nPlease take notice of the following informations:";
        public String BodyEnd = "best regards\n\ne-factory service team\nsupport@company.example";
        public String User = "service@mailhost.example";
        public String Password = "<PASSWORD>";
        public Boolean Enable_TSL_SSL = true;
        public CfgEMail()
        {
            System.Collections.Generic.List<String> list = new System.Collections.Generic.List<String>();
            list.Add("service@mailhost.example");
            MailToArray = list.ToArray();
        }
    }
    /// <summary>
    /// The four Level fields default to the ascending values 1, 5, 20 and 40. Two of the
    /// NotifyPointsIf fields default to 40, the same value as LevelFatal.
    /// </summary>
    public class CfgEscalation
    {
        public uint NotifyPointsIf_XfiAliveGrowsUp = 1;
        public uint NotifyPointsIf_RestartMachine = 2;
        public uint NotifyPointsIf_RestartXFi = 5;
        public uint NotifyPointsIf_RestartWebService = 5;
        public uint NotifyPointsIf_CantReachWebService = 5;
        public uint NotifyPointsIf_OfflineInconsistency = 1;
        public uint NotifyPointsIf_ErrStxPCHOST = 40;
        public uint NotifyPointsIf_RestartSynchronizer = 40;
        /// <summary>
        /// This is a free string with no check here that it equals one of the CfgDefines level
        /// names.
        /// </summary>
        public String ActiveLevel2SendMail = CfgDefines.ESCALATION_LEVEL_FATAL;
        public uint LevelInformation = 1;
        public uint LevelWarning = 5;
        public uint LevelError = 20;
        public uint LevelFatal = 40;
    }

    public class CfgXfiLoggingActivation
    {
        public Boolean ActivateLoggingIf_XfiAliveGrowsUp = false;
        public Boolean ActivateLoggingIf_OfflineInconsistency = false;
    }

    public class CfgTimingStopSynchronizer
    {
        public Boolean Active = false;
        public uint Minutes = 180;
    }
    public class CfgConfigGenerator4TIG
    {
        public String Path = "";
        public String FileName = "TIGe63Watchdog.txt";
    }

    public class CfgAvoidKillOpcSvcList
    {
        public String[] OpcSvcNameArray;
        /// <summary>
        /// As with the other array defaults, the single entry set here is kept only when the XML
        /// omits OpcSvcNameArray.
        /// </summary>
        public CfgAvoidKillOpcSvcList()
        {
            System.Collections.Generic.List<String> list = new System.Collections.Generic.List<String>();
            list.Add("KeStudio Opc LC 1.96");
            OpcSvcNameArray = list.ToArray();
        }
    }
    /// <summary>
    /// Every group is created in its field initializer, so a machine entry whose XML lacks some
    /// groups still has their defaults. MachineId defaults to the catch-all id, which makes such an
    /// entry the fallback in CfgModel.GetMachineConfiguration.
    /// </summary>
    public class CfgModelMachine
    {
        public String MachineId = CfgDefines.MACHINE_ID_ALL;
        public CfgGeneral General = new CfgGeneral();
        public CfgTimingKillXFi TimingKillXFi = new CfgTimingKillXFi();
        public CfgTimingKillXFi2 TimingKillXFi2 = new CfgTimingKillXFi2();
        public CfgPerformanceTuning PerformanceTuning = new CfgPerformanceTuning();
        public CfgTiming Timing = new CfgTiming();
        public CfgTimingStartup TimingStartup = new CfgTimingStartup();
        public CfgTimingStarted TimingStarted = new CfgTimingStarted();
        public CfgDiskSpaceControl DiskSpaceControl = new CfgDiskSpaceControl();
        public CfgWebServices WebServices = new CfgWebServices();
        public CfgEMail EMail = new CfgEMail();
        public CfgEscalation Escalation = new CfgEscalation();
        public CfgXfiLoggingActivation XfiLoggingActivation = new CfgXfiLoggingActivation();
        public CfgRASDialup RASDialup = new CfgRASDialup();
        public CfgTimingStopSynchronizer TimingStopSynchronizer = new CfgTimingStopSynchronizer();
        public CfgConfigGenerator4TIG ConfigGenerator4TIG = new CfgConfigGenerator4TIG();
        public CfgAvoidKillOpcSvcList AvoidKillOpcSvcList = new CfgAvoidKillOpcSvcList();
    }

    public class CfgModel
    {
        public CfgModelMachine[] Machines;
        /// <summary>
        /// Starts with exactly one catch-all machine, which is also the model that gets used when
        /// the XML file cannot be read.
        /// </summary>
        public CfgModel()
        {
            Machines = new CfgModelMachine[1];
            Machines[0] = new CfgModelMachine();
        }

        /// <summary>
        /// Runs two passes so that an exact match wins even when the catch-all entry comes earlier
        /// in the array. Example: with Machines = [All, "M7"], the id "M7" returns the second
        /// entry, while "M9" finds no match in the first pass and returns All from the second. The
        /// == comparison is ordinal and case-sensitive. An empty array, or one with no catch-all
        /// entry and no match, returns null.
        /// </summary>
        public CfgModelMachine GetMachineConfiguration(String sMachineId)
        {
            foreach (CfgModelMachine cfgMachine in Machines)
            {
                if (cfgMachine.MachineId == sMachineId) return cfgMachine;
            }
            foreach (CfgModelMachine cfgMachine in Machines)
            {
                if (cfgMachine.MachineId == CfgDefines.MACHINE_ID_ALL) return cfgMachine;
            }
            return null;
        }
    }

    /// <summary>
    /// Value starts as "", so a newly created item never reports null; Key is null when the
    /// parameterless constructor is used.
    /// </summary>
    public class CfgPersistenceItem
    {
        public CfgPersistenceItem()
        {
        }
        public CfgPersistenceItem(String sKey)
        {
            Key = sKey;
        }

        public String Key;
        public String Value = "";
    }
    /// <summary>
    /// XmlSerializer writes only public fields, so the lock object never reaches the XML.
    /// </summary>
    public class CfgPersistence
    {
        public CfgPersistenceItem[] Items;
        protected Object m_lockThis = new Object();

        public CfgPersistence()
        {
            // An empty array rather than null, so the lookup loops work on a fresh store and on an
            // XML file without Items.
            Items = new CfgPersistenceItem[0];
        }

        /// <summary>
        /// A lookup of an unknown key has a side effect: it appends a new item with Value "" and
        /// returns it. The returned object is the stored instance, so assigning its Value changes
        /// the store directly.
        /// </summary>
        public CfgPersistenceItem GetItemPersistenceData(String sKey)
        {
            lock (m_lockThis)
            {
                foreach (CfgPersistenceItem item in Items)
                {
                    if (item.Key == sKey) return item;
                }
                return CreateNewPersistenceItem(sKey);
            }
        }
        /// <summary>
        /// Only the first item with a matching key is updated, so any later duplicates loaded from
        /// XML keep their old values.
        /// </summary>
        public void SetItemValue(String sKey, String sValue)
        {
            lock (m_lockThis)
            {
                foreach (CfgPersistenceItem item in Items)
                {
                    if (item.Key == sKey)
                    {
                        item.Value = sValue;
                        return;
                    }
                }
                CfgPersistenceItem persistItem = CreateNewPersistenceItem(sKey);
                persistItem.Value = sValue;
            }
        }

        /// <summary>
        /// Takes no lock of its own and depends on its callers, the two locked methods above. It
        /// copies every item into an array one slot longer and puts the new item last; for example,
        /// 2 items become 3, with the new key at index 2. Items is reassigned only after the copy
        /// is complete.
        /// </summary>
        private CfgPersistenceItem CreateNewPersistenceItem(String sKey)
        {
            CfgPersistenceItem[] newItems = new CfgPersistenceItem[Items.Length + 1];
            int i = 0;
            foreach (CfgPersistenceItem item in Items)
            {
                newItems[i++] = item;
            }
            CfgPersistenceItem ret = new CfgPersistenceItem(sKey);
            newItems[i] = ret;
            Items = newItems;
            return ret;
        }
    }

    public class CfgStartOptions : Basis
    {
        protected Boolean m_bIncludingWebService = false;
        protected String m_sXFiPath = "";
        protected Boolean m_bIncludingManagementWebService = false;
        protected Boolean m_bIncludingE63Supervision = false;
        protected Boolean m_bIncludingWebItemsSupervision = false;
        protected Boolean m_bDolphin = false;
        protected Boolean m_bXFiDebugging = false;
        /// <summary>
        /// m_sEmsPath and m_sStationId have no initializer, so they stay null until set.
        /// </summary>
        protected String m_sEmsPath;
        protected String m_sXFiExeSourceName = "xfi";
        protected String m_sStationId;

        /// <summary>
        /// The private constructor means the only way to get an instance is through GetSingleton.
        /// </summary>
        private CfgStartOptions()
            : base(LoggingApi.LOG_SYSTEM, "", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL)
        {
        }

        protected static Object m_lockThis = new Object();
        protected static CfgStartOptions m_cfgOptions = null;
        /// <summary>
        /// The null check and the creation both happen inside the static lock, so concurrent first
        /// calls all receive the same instance.
        /// </summary>
        public static CfgStartOptions GetSingleton()
        {
            lock (m_lockThis)
            {
                if (m_cfgOptions == null)
                {
                    m_cfgOptions = new CfgStartOptions();
                }
                return m_cfgOptions;
            }
        }

        public Boolean WebServiceEnabled
        {
            set { m_bIncludingWebService = value; }
            get { return m_bIncludingWebService; }
        }

        public Boolean WebManagementServiceEnabled
        {
            set { m_bIncludingManagementWebService = value; }
            get { return m_bIncludingManagementWebService; }
        }

        public Boolean DolphinEnabled
        {
            set { m_bDolphin = value; }
            get { return m_bDolphin; }
        }

        public Boolean XFiDebugging
        {
            set { m_bXFiDebugging = value; }
            get { return m_bXFiDebugging; }
        }

        public Boolean E63SupervisonEnabled
        {
            set { m_bIncludingE63Supervision = value; }
            get { return m_bIncludingE63Supervision; }
        }

        public Boolean WebItemsEnabled
        {
            set { m_bIncludingWebItemsSupervision = value; }
            get { return m_bIncludingWebItemsSupervision; }
        }

        public String XFiPath
        {
            set { m_sXFiPath = value; }
            // Only an empty string triggers the fallback. If XFiPath was never set and EmsPath is
            // "D:\ems", the getter returns "D:\ems". Setting XFiPath back to "" restores the
            // fallback, while a null value is returned as null.
            get
            {
                if (m_sXFiPath == "") return m_sEmsPath;
                else return m_sXFiPath;
            }
        }
        public String XFiExeSourceName
        {
            set { m_sXFiExeSourceName = value; }
            get { return m_sXFiExeSourceName; }
        }

        public String StationId
        {
            set { m_sStationId = value; }
            get { return m_sStationId; }
        }
        public String EmsPath
        {
            set { m_sEmsPath = value; }
            get { return m_sEmsPath; }
        }
    }
}
