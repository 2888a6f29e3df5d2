using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.Logging;


namespace ZENVAREL.galnelin.Template.ConfigurationApp
{
    /// <summary>
    /// XmlSerializer creates this object through its default constructor and then overwrites only
    /// the elements present in the file. The initializers below are therefore the values used for
    /// settings missing from the XML.
    /// </summary>
    public class CfgGeneral
    {
        public bool PartDataHandlingActive = true;
        public uint IndexOfWritePermissionFlag = 2;

        public uint StartupWaitTime_sec = 30;	// Synchronizer waits after start.
        public string EmsRoot = "..\\access";    // e.g. c:\\Ems\\bin\\access
        public string StationId = "*";	//"*" only a placeholder, normaly it should be 1,2,3
        public string EmiLoggingEnabled4MachineId = "";
        /// <summary>
        /// The command names are separated by commas, with no spaces.
        /// </summary>
        public string EmiLoggingDisabled4Commands = "FileServiceListPathsRequest,FileServiceReadFileAttributesRequest,getParameterValuesRequest,getParameterPhraseRequest";
        public string CC300sFtpRoot = CfgDefines.CC300_FTP_ROOT;

        public bool CloneStopperActive = true;
        public bool CloneOffOnStopperActive = true; // switch clone stopper off during post processing target 27; #39191
        public uint CloneStopperMaxNumberOfPartDataItems = 100;	// max number of partdata files moved into
        public uint CloneStopperMaxNumberOfAgeInDays = 28;	    // max file age accepted in clone stopper [28] days
    }

    // class CfgExcludeMovingItem
    // #CID msg 71794; C500 compatibility; suffix .standard, .Standard moving is excluded for C200, expected for C500
    public class CfgExcludeMovingItem
    {
        /// <summary>
        /// describes which compare type shall be used
        /// </summary>
        public enum ECompareType
        {
            StartsWith,
            Contains,
            EqualTo,
            EndsWith
        }
        
        /// <summary>
        /// MachineTypes for which the email send condition shall be checked
        /// </summary>
        public enum EMachineType
        {
            CC100,
            RC100,
            CC200,
            RC200,
            LC200,
            CC300,
            RC300,
            EE,
            CC200touch,
            CC200touch_Gen2,
            Gatewave,
            KM90,
            LC150,
            NotMoving
        }

        /// <summary>
        /// Items which shall be excluded from moving because only content shall be summarized in emails (not moved)
        /// </summary>
        public string Value;
        public ECompareType CompareType;
        public EMachineType[] MachTypes;

        /// <summary>
        /// XmlSerializer requires a public parameterless constructor.
        /// </summary>
        public CfgExcludeMovingItem() { }

        public CfgExcludeMovingItem(string _Value, ECompareType _CompareType, params EMachineType[] _MachTypes)
        {
            Value = _Value;
            CompareType = _CompareType;
            MachTypes = _MachTypes;
        }
    }

    // class CfgExcludeMovingItemList
    public class CfgExcludeMovingItemList
    {
        public CfgExcludeMovingItem[] Items;

        /// <summary>
        /// These entries are defaults for when the XML has no Items element. When XmlSerializer
        /// reads an Items element, it assigns a new array in place of this one.
        /// </summary>
        public CfgExcludeMovingItemList()
        {
            List<CfgExcludeMovingItem> Library = new List<CfgExcludeMovingItem>();
            Library.Add(new CfgExcludeMovingItem("machinedata", CfgExcludeMovingItem.ECompareType.Contains, CfgExcludeMovingItem.EMachineType.CC200, CfgExcludeMovingItem.EMachineType.RC200, CfgExcludeMovingItem.EMachineType.LC200));
            Library.Add(new CfgExcludeMovingItem("roboterdata", CfgExcludeMovingItem.ECompareType.Contains, CfgExcludeMovingItem.EMachineType.CC200, CfgExcludeMovingItem.EMachineType.RC200));
            Library.Add(new CfgExcludeMovingItem("robotpartdata", CfgExcludeMovingItem.ECompareType.Contains, CfgExcludeMovingItem.EMachineType.CC200, CfgExcludeMovingItem.EMachineType.RC200));
            // This entry and the next differ only in the case of the first letter. Dropping either
            // one removes that spelling from the defaults.
            Library.Add(new CfgExcludeMovingItem(".standard", CfgExcludeMovingItem.ECompareType.StartsWith, CfgExcludeMovingItem.EMachineType.CC200, CfgExcludeMovingItem.EMachineType.RC200, CfgExcludeMovingItem.EMachineType.CC300, CfgExcludeMovingItem.EMachineType.RC300));
            Library.Add(new CfgExcludeMovingItem(".Standard", CfgExcludeMovingItem.ECompareType.StartsWith, CfgExcludeMovingItem.EMachineType.CC200, CfgExcludeMovingItem.EMachineType.RC200, CfgExcludeMovingItem.EMachineType.CC300, CfgExcludeMovingItem.EMachineType.RC300));
            Library.Add(new CfgExcludeMovingItem("standardpartsdata", CfgExcludeMovingItem.ECompareType.StartsWith, CfgExcludeMovingItem.EMachineType.LC200));
            Library.Add(new CfgExcludeMovingItem("startupdata", CfgExcludeMovingItem.ECompareType.StartsWith, CfgExcludeMovingItem.EMachineType.LC200));
            Library.Add(new CfgExcludeMovingItem("startuppartsdata", CfgExcludeMovingItem.ECompareType.StartsWith, CfgExcludeMovingItem.EMachineType.LC200));
            Library.Add(new CfgExcludeMovingItem("partdata", CfgExcludeMovingItem.ECompareType.StartsWith, CfgExcludeMovingItem.EMachineType.LC200));
            Library.Add(new CfgExcludeMovingItem(".subset", CfgExcludeMovingItem.ECompareType.Contains, CfgExcludeMovingItem.EMachineType.CC300, CfgExcludeMovingItem.EMachineType.RC300));

            Library.Add(new CfgExcludeMovingItem(".Std_", CfgExcludeMovingItem.ECompareType.StartsWith, CfgExcludeMovingItem.EMachineType.CC200, CfgExcludeMovingItem.EMachineType.RC200));
            Library.Add(new CfgExcludeMovingItem("starep", CfgExcludeMovingItem.ECompareType.StartsWith, CfgExcludeMovingItem.EMachineType.CC300, CfgExcludeMovingItem.EMachineType.RC300));
            Library.Add(new CfgExcludeMovingItem("-1-imm_", CfgExcludeMovingItem.ECompareType.Contains, CfgExcludeMovingItem.EMachineType.CC300, CfgExcludeMovingItem.EMachineType.RC300));
            Library.Add(new CfgExcludeMovingItem("-1-robot_", CfgExcludeMovingItem.ECompareType.Contains, CfgExcludeMovingItem.EMachineType.CC300, CfgExcludeMovingItem.EMachineType.RC300));

            Items = Library.ToArray();
        }
    }

    // class CfgExcludeMovingItemListComment
    public class CfgExcludeMovingItemListComment
    {
        public CfgExcludeMovingItem[] Items;

        /// <summary>
        /// Builds one entry per ECompareType, each listing every EMachineType, so that all allowed
        /// enum names show up in the written XML. With 4 compare types and 14 machine types this
        /// gives 4 items of 14 machine types each. New enum members are picked up without edits
        /// here.
        /// </summary>
        public CfgExcludeMovingItemListComment()
        {
            List<CfgExcludeMovingItem> Library = new List<CfgExcludeMovingItem>();

            string[] _aCompareType = Enum.GetNames( typeof(CfgExcludeMovingItem.ECompareType));
            foreach( string s_CompareType in _aCompareType)
            {
                // Enum.Parse only receives names that Enum.GetNames has just returned, so it
                // cannot fail here.
                CfgExcludeMovingItem.ECompareType _eCompareType = (CfgExcludeMovingItem.ECompareType) Enum.Parse( typeof(CfgExcludeMovingItem.ECompareType), s_CompareType);

                List<CfgExcludeMovingItem.EMachineType> _lMachineTypes = new List<CfgExcludeMovingItem.EMachineType>();
                string[] _aMachineTypes = Enum.GetNames(typeof(CfgExcludeMovingItem.EMachineType));
                foreach (string s_MachineTypes in _aMachineTypes)
                {
                    CfgExcludeMovingItem.EMachineType _eMachineType = (CfgExcludeMovingItem.EMachineType)Enum.Parse(typeof(CfgExcludeMovingItem.EMachineType), s_MachineTypes);
                    _lMachineTypes.Add(_eMachineType);
                }

                Library.Add(new CfgExcludeMovingItem(@"Documentation of CfgExcludeMovingItem", _eCompareType, _lMachineTypes.ToArray()));
            }
            Items = Library.ToArray();
        }
    }

    public class CfgPerformanceTuning
    {
        public int ComponentTimeSlice_ms = 50;   // the ProductTemplate kernel performs each component during this time slice the component does not exceed the time
        public uint ComponentTickSolution_ms = 300;
        public int SleepBetweenPartItems_ms = 20;
    }

    /// <summary>
    /// class CfgApplicationTiming.
    /// </summary>
    public class CfgApplicationTiming
    {
        public uint WaitStart_sec = 5;                                 // delay to start the ProductTemplate kernel loop
        public uint PartScanInterval_sec = 1;                          // partdata-file scan interval
        public uint PingInterval_sec = 30;                             // check access to machine [30] sec
        public uint PingFailedIndicatorLimit = 3;                      // nth consecutive ping timeout causes disabling of machine; #47760
        public uint SupervisionItemsScanInterval_sec = 10;             // scan supervision items trigger interval
        public uint SupervisionItemsKeepAliveTimeout_sec = 20;         // if a no keep alive signal is received in timeout time class is restarted, only valid if triggered is activated
        /// <summary>
        /// The timeout must stay above this interval. With the defaults there is a margin of 20 −
        /// 15 = 5 s.
        /// </summary>
        public uint SupervisionItemsKeepAliveTriggerInterval_sec = 15; // the class itself sends all x seconds a new keep alive trigger signal; therefore timeout value should be greater
    }

    /// <summary>
    /// class CfgDirectoryRolesMapping.
    /// </summary>
    public class CfgDirectoryRolesMapping
    {
        public string Quarantine = CfgDefines.REL_QUARANTINE_PATH_;
        public string Visible = CfgDefines.REL_VISIBLE_PATH_;
    }

    /// <summary>
    /// A class for naming grammary.
    /// </summary>
    public class CfgDefines
    {
        public static readonly string MACHINE_ID_ALL = "MachineIdAll";
        public static readonly string MACHINE_ID = "MachineId";
        public static readonly string MACHINE_NAME = "MachineName";

        public static readonly string REL_DATA_PATH = "DATA";
        public static readonly string REL_QUARANTINE_PATH_ = "PARTS"; // I know > redundanz to Quarantine_path_; I think that it is better for easier understanding to seperate the two context. 
        public static readonly string REL_VISIBLE_PATH_ = "VISIBLE";

        // prefix of clone stopper service
        public static readonly string SYNC2_CLONE_STOPPER = "Sync2CloneStopper";
        public static readonly string SYNC2_QUARANTINE = "Sync2Quarantine";
        public static readonly string SYNC2_VISIBLE_WASTE = "Sync2VisibleWaste";

        // #28209 check new format of part zips
        public static readonly string CC200_EXTENSION_NEW = "tt.zip";
        public static readonly string CC200_EXTENSION_OLD = "ol.zip";
        public static readonly string LC200_EXTENSION = "csv";
        public static readonly string CC300_EXTENSION = "partdata";
        public static readonly string CC300_FTP_ROOT = "/data/";

        // #26679
        // folder with -> contains partdata
        public static readonly string ROLE_NAME_DATA_RECORDER_SOURCE = "DataRecorderSource";

        // folder with -> contains partdata.zip
        public static readonly string ROLE_NAME_DATA_RECORDER_DEST= "DataRecorderDest";

        // #26679 root for new access service (recording sequences from CC300)
        public static readonly string CC300_DATA_RECORDER_FTP_ROOT = "/data/datarecorder/";

        // #26679 root for new access service (recording sequences from CC200)
        public static readonly string CC200_DATA_RECORDER_FTP_ROOT = "/data/datarecorder";

        public static readonly string CC300_DATA_RECORDER_BASE64_ROOT = @"master:///var/lib/zenvarel/machinery/kebian/application/control/data/datarecorder/";


        public enum ECC200DataRecoderActivityStatus
        {
            Inactive,
            Active,
            Unknown
        }

    }

    /// <summary>
    /// A class to define the date and time format.
    /// </summary>
    public class CfgDateTimeFormat
    {
        public bool IsUTC = false;
    }

    /// <summary>
    /// A class of configuration for time to restart synchronizer.
    /// </summary>
    public class CfgTimingRestartSynchronizer
    {


        public bool Active = true;
        public int Hours = 0;
        public int Minutes = 0;
        public uint SampleRate_sec = 10; // [sec]
        public int TimeSpan_sec = 60;	// [sec]
    }

    // #34129
    /// <summary>
    /// A class of configuration for time to restart synchronizer.
    /// </summary>
    public class CfgTimingRestartSynchronizerSilvester
    {
        /// <summary>
        /// The defaults are month 12, day 31, 23:58.
        /// </summary>
        public bool Active = true;
        public int Month = 12;
        public int Day = 31;
        public int Hours = 23;
        public int Minutes = 58;
        public uint SampleRate_sec = 10; // [sec]
        public int TimeSpan_sec = 60;	// [sec]
    }


    public class CfgDataRecorderProperties
    {
        // #26679
        // activate datarecorder functionality
        public bool Active = false;

        // #26679
        // CC300_DATA_RECORDER_FTP_ROOT constant will get added before check
        // sub folder; extension will be appended
        // sub folder is represented by the machine id
        public uint DataRecorderScanInterval_sec = 2;

        // CC200
        public uint DataRecorderScanInterval_CC200_CheckIfActive_sec = 300;

        // #26679
        public uint Wait4CSVReadyTime_sec = 15; // [sec]

        // #26679
        // relative path to the CC200 or CC300 target (.zip)
        public string DestinationPath = "DataRecorder";


        //#26877
        // FtpRoot is no longer static (as constant in CfgDefines, now compatibility for all)

        // CC200
        public string FtpSourcePath = CfgDefines.CC200_DATA_RECORDER_FTP_ROOT;

        // CC300
        public string SFtpSourcePath = CfgDefines.CC300_DATA_RECORDER_FTP_ROOT;


        // CC300 only; #38656 upvalue from ftp to sftp + modification format
        public string Base64SourcePath = CfgDefines.CC300_DATA_RECORDER_BASE64_ROOT;

        // #26679
        public int SleepBetweenFiles_ms = 20;

        // #26734 allowed extensions
        public string Extension = "zip";
        public string ExtensionCC200 = "csv";

        // #26734
        public long MinFileSize = 1;

        // #26734 CC200 datarecorder does only support a csv extension (5.5.0) and zip extension (5.6.0) in one single date
        public uint MaxNumberOfFiles4MovingAtOnce = 10;


        // #28857 new options
        public bool DataRecorderFiFoEnabled = false;
        public int DataRecorderFiFoLength = 500;
        public int DataRecorderFiFoCheckIntervalInMoves = 10;
        public string CC200DataRecorderActiveFileName = "DataRecorderActive";
    }



    // CID #34129 memory check
    /// <summary>
    /// A class of configuration for time to restart synchronizer.
    /// </summary>
    public class CfgTimingRestartSynchronizerMemoryCheck
    {
        public bool Active = true;
        public int InitialCheckTimeInMinutesAfterStart = 5;
        public int CheckIntervalTimeInMinutes = 5;
        /// <summary>
        /// The factor is a whole number; the default is 3.
        /// </summary>
        public int MaxAllowedMemoryInflationFactor_Integer = 3;

    }


    /// <summary>
    /// class CfgModelMachine
    /// A class to content all configuration for an injection molding machine.
    /// </summary>
    public class CfgModelMachine
    {

        /// <summary>
        /// The default entry uses MACHINE_ID_ALL, so a model built by the constructor serves as the
        /// fallback for every machine id.
        /// </summary>
        public string MachineId = CfgDefines.MACHINE_ID_ALL;
        public CfgGeneral General = new CfgGeneral();
        public CfgExcludeMovingItemList ExcludeMovingItemList = new CfgExcludeMovingItemList();
        /// <summary>
        /// This is written out together with the real list so that the file shows the allowed
        /// CompareType and MachTypes values. Each of its items has the fixed documentation text as
        /// Value.
        /// </summary>
        public CfgExcludeMovingItemListComment ExcludeMovingItemListDocumentation = new CfgExcludeMovingItemListComment();
        public CfgPerformanceTuning PerformanceTuning = new CfgPerformanceTuning();
        public CfgApplicationTiming ApplicationTiming = new CfgApplicationTiming();
        public CfgDirectoryRolesMapping DirectoryRolesMapping = new CfgDirectoryRolesMapping();
        public CfgDateTimeFormat DateTimeFormat = new CfgDateTimeFormat();
        public CfgTimingRestartSynchronizer TimingRestartSynchronizer = new CfgTimingRestartSynchronizer();
        public CfgTimingRestartSynchronizerSilvester TimingRestartSynchronizerSilvester = new CfgTimingRestartSynchronizerSilvester();
        public CfgDataRecorderProperties DataRecorderProperties = new CfgDataRecorderProperties();
        public CfgTimingRestartSynchronizerMemoryCheck TimingRestartSynchronizerMemoryCheck = new CfgTimingRestartSynchronizerMemoryCheck(); // CID #34129
    }

    /// <summary>
    /// class CfgModel.
    /// </summary>
    public class CfgModel
    {
        public CfgModelMachine[] Machines;

        /// <summary>
        /// Starts with one default machine. If the XML contains a Machines element, XmlSerializer
        /// replaces this array.
        /// </summary>
        public CfgModel()
        {
            Machines = new CfgModelMachine[1];
            Machines[0] = new CfgModelMachine();
        }

        /// <summary>
        /// CfgModelMachine List and check for data.
        /// </summary>
        /// <param name="sMachineId"></param>
        /// <returns></returns>
        public CfgModelMachine GetMachineConfiguration(string sMachineId)
        {
            foreach (CfgModelMachine _machine in Machines)
            {
                if (_machine.MachineId == sMachineId)
                {
                    return _machine;
                }
            }

            foreach (CfgModelMachine _machine in Machines)
            {
                if (_machine.MachineId == CfgDefines.MACHINE_ID_ALL)
                {
                    return _machine;
                }
            }
            return null;
        }
    }

    public class CfgPersistenceItem
    {
        public string Key;
        /// <summary>
        /// Defaults to an empty string, so an item created only by key never has a null Value.
        /// </summary>
        public string Value = "";

        public CfgPersistenceItem()
        {
        }

        public CfgPersistenceItem(string sKey)
        {
            Key = sKey;
        }
    }

    /// <summary>
    /// class CfgPersistence.
    /// </summary>
    public class CfgPersistence
    {
        public CfgPersistenceItem[] Items;

        /// <summary>
        /// Guards Items across look-up and growth. Items is a public field, so code outside these
        /// methods can read it without this lock.
        /// </summary>
        protected object m_lockThis = new object();

        public CfgPersistence()
        {
            Items = new CfgPersistenceItem[0];
        }
        /// <summary>
        /// Found and check for file data (return new CfgPersistenceItem(sKey))
        /// </summary>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public CfgPersistenceItem GetItemPersistenceData(string sKey)
        {
            lock (m_lockThis)
            {
                foreach (CfgPersistenceItem item in Items)
                {
                    if (item.Key == sKey)
                    {
                        return item;
                    }
                }

                return CreateNewPersistenceItem(sKey);
            }
        }
        /// <summary>
        /// Check for existing file.
        /// </summary>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public bool ExistItem(string sKey)
        {
            lock (m_lockThis)
            {
                foreach (CfgPersistenceItem item in Items)
                {
                    if (item.Key == sKey)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Set Item Value.
        /// </summary>
        /// <param name="sKey"></param>
        /// <param name="sValue"></param>
        public void SetItemValue(string sKey, string sValue)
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

                CfgPersistenceItem newItem = CreateNewPersistenceItem(sKey);
                newItem.Value = sValue;
            }
        }
        /// <summary>
        /// Create new item.
        /// </summary>
        /// <param name="sKey"></param>
        /// <returns></returns>
        private CfgPersistenceItem CreateNewPersistenceItem(string sKey)
        {
            CfgPersistenceItem[] resultItems = new CfgPersistenceItem[Items.Length + 1];

            int index = 0;
            foreach (CfgPersistenceItem item in Items)
                resultItems[index++] = item;

            CfgPersistenceItem newItem = new CfgPersistenceItem(sKey);
            resultItems[index] = newItem;


            Items = resultItems;

            return newItem;
        }
    }

    /// <summary>
    /// class CfgStartOptions.
    /// </summary>
    public class CfgStartOptions : Basis
    {
        protected string m_sEmsPath;
        protected string m_sStationId;

        #region Options

        /// <summary>
        /// check for singleton instance
        /// </summary>
        /// <returns>instance of CfgStartOptions</returns>
        public static CfgStartOptions GetSingleton()
        {
            // Uses the static lock declared further down, so that concurrent first calls create
            // only one instance.
            lock (m_lockThis)
            {
                if (m_cfgOptions == null)
                {
                    // create new instance
                    m_cfgOptions = new CfgStartOptions();
                }
                return m_cfgOptions;
            }
        }


        protected bool m_bIncludingWebService = false;
        protected string m_sXFiPath = "";
        protected string m_sXFiExeSourceName = "xfi";

        protected bool m_bIncludingManagementWebService = false;
        protected bool m_bIncludingE63Supervision = false;

        protected bool m_bIncludingWebItemsSupervision = false;


        /// <summary>
        /// Private, so instances come only from GetSingleton.
        /// </summary>
        private CfgStartOptions()
            : base(LoggingApi.LOG_SYSTEM, "", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL)
        {
        }

        public bool WebServiceEnabled
        {
            set { m_bIncludingWebService = value; }
            get { return m_bIncludingWebService; }
        }

        public bool WebManagementServiceEnabled
        {
            set { m_bIncludingManagementWebService = value; }
            get { return m_bIncludingManagementWebService; }
        }

        public bool E63SupervisonEnabled
        {
            set { m_bIncludingE63Supervision = value; }
            get { return m_bIncludingE63Supervision; }
        }

        public bool WebItemsEnabled
        {
            set { m_bIncludingWebItemsSupervision = value; }
            get { return m_bIncludingWebItemsSupervision; }
        }
        public string XFiPath
        {
            set { m_sXFiPath = value; }
            get
            {
                // Only an empty string falls back to EmsPath; a null XFiPath is returned as null.
                if (m_sXFiPath == "")
                {
                    return m_sEmsPath;
                }
                else
                    return m_sXFiPath;
            }
        }

        public string XFiExeSourceName
        {
            set { m_sXFiExeSourceName = value; }
            get { return m_sXFiExeSourceName; }
        }
        public string StationId
        {
            set { m_sStationId = value; }
            get { return m_sStationId; }
        }

        public string EmsPath
        {
            set { m_sEmsPath = value; }
            get { return m_sEmsPath; }
        }

        protected static object m_lockThis = new object();
        protected static CfgStartOptions m_cfgOptions = null;

        #endregion
    }
}
