/*
 * Declares the general settings of one ini file, mostly in section General, as a fixed list of
 * value items, each with a key, a default text and an id. CfgConfiguration creates it on the
 * machine.ini path and reads it once at start-up. ReadIni refreshes every item in the order it was
 * added. WriteIni first reconciles the two items bound to RFS_PARTS_DIR and then writes every item
 * back. Callers get a setting through GetItemValue with its ECfgItemId, which returns the first
 * item with that id.
 */
using System;
using Zenvarel.Milan.Tools;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// Representation of general attributes.
    /// </summary>
	public class CfgGeneralAttributes : CfgItemBase
	{
        /// <summary>
        /// Section that holds almost all keys of this file. Keys with equal names in different
        /// sections are distinct ini entries.
        /// </summary>
        protected const String m_sSectionGeneral = "General";
        /// <summary>
        /// Only the two job-file timing items below are bound to this section.
        /// </summary>
        protected const String m_sSectionJobFileScanning = "JOBFILE_SCANNING";
        protected const String m_sSectionIntl = "INTL";

        /// <summary>
        /// Creates a new instance.
        /// If the ini file doesn't exist yet it is created.
        /// </summary>
        /// <param name="sIniFile">fully qualified path and ini-filename.</param>
        internal CfgGeneralAttributes(String sIniFile)
            : base(TooIniFile.getSingleton(sIniFile))
        {
            // add definition of attributes including default values.
            m_childs.Add(new CfgItemCodedValue(m_tooIniFile, m_sSectionGeneral, "uvw1", "USER 3", ECfgItemId.gen_sUsername));
            m_childs.Add(new CfgItemCodedValue(m_tooIniFile, m_sSectionGeneral, "pqr2", "<DEFAULT_PASSWORD>", ECfgItemId.gen_sPassword));

            // Every item gets the shared ini file, section, key, default text and id. GetItemValue
            // stops at the first item with a given id, so each id must occur once in this list.
            // Flags use the text "0" or "1" as their default.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "TEST_OPCUA_SERVER_ENABLED", "0", ECfgItemId.gen_bTestOPCUAServerEnabled));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "TEST_SUPERVISION_ENABLED", "0", ECfgItemId.gen_bTestSupervisionEnabled));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "WRITE_KEEP_ALIVE_FILE_ENABLED", "0", ECfgItemId.gen_bWriteKeepAliveFileEnabled));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "PRIORITY_CLASS_HIGH", "1", ECfgItemId.gen_bPriorityClassHigh));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "TEST_SUPERCOM_ENABLED", "0", ECfgItemId.gen_bTestSupercomEnabled));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "XFI_REMOTE_CONTROL_ENABLED", "1", ECfgItemId.gen_bXFiRemoteControlEnabled));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "TEST_C2K_STARTUP_ENABLED", "0", ECfgItemId.gen_bTestC2kStartupEnabled));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "TEST_PING_ENABLED", "0", ECfgItemId.gen_bTestPingEnabled));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "DOWNLOAD_AUTOMATIC_ALLOWED", "0", ECfgItemId.gen_bDownloadAutomaticAllowed));
            // The default of 60000 ms is 60 seconds between ini scans.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "SCAN_INI_INTERVAL_MS", "60000", ECfgItemId.gen_iScanIniIntervalMs));
            // The default is 60000 ms, or 60 seconds, for OPC calls in the build phase, against 10
            // seconds at runtime below.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "OPC_CALL_TIMEOUT_BUILD_MS", "60000", ECfgItemId.gen_iOPCCallTimeoutBuildMs)); 
            // The default of 10000 ms is 10 seconds.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "OPC_CALL_TIMEOUT_RUNTIME_MS", "10000", ECfgItemId.gen_iOPCCallTimeoutRuntimeMs)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "OPC_DEFAULT_LANGUAGE", "DE", ECfgItemId.gen_sOPCDefaultLanguage)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "LOGGING_TIME", "600", ECfgItemId.gen_iLoggingTime)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "REALTIME_TEST_INTERVAL_MS", "0", ECfgItemId.gen_iRealtimeTestIntervalMs)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_THREAD_DIAG", "0", ECfgItemId.gen_bEnableThreadDiag));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_LAYER_OBJECTS_DIAG", "0", ECfgItemId.gen_bEnableLayerObjectsDiag));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_SIGNED_HOST_ITEMS", "0", ECfgItemId.gen_bEnableSignedHostItems));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_LOG_SKIPPED_HOST_ITEMS", "0", ECfgItemId.gen_bEnableLogSkippedHostItems));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_LOG_NOTTRANSFERED_HOST_ITEMS", "0", ECfgItemId.gen_bEnableLogNotTransferedHostItems));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_PARTDATA_HOST_WITHOUT_GRAFIK", "1", ECfgItemId.gen_bEnablePartdataHostWithoutGrafik));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_CC200_WITHOUT_EMS_LICENSE", "0", ECfgItemId.gen_iEnableCC200WithoutEmsLicense));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "DELETE_CC200_PARTSET_AFTER_TRANSFER", "1", ECfgItemId.gen_bDeleteCC200PartsetAfterTransfer));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_SEQUENTIAL_STARTUP", "1", ECfgItemId.gen_bEnableSequentialStartup));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_HAMMER_WATCHDOG", "1", ECfgItemId.gen_bEnableHammerWatchdog));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_JOB_HAMMER_WATCHDOG", "1", ECfgItemId.gen_bEnableJobHammerWatchdog));
            // The empty default means the key is written back as an empty value unless it is set.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_XML_JOB_ANSWER", "", ECfgItemId.gen_sEnableXmlJobAnswer));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_MOULD_COUNTING", "0", ECfgItemId.gen_bEnableMouldCounting));
            // The default is a relative path with a folder and a file name, joined by an escaped
            // backslash.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "PATH_MOULD_COUNTING", "MouldShotCounter\\reportMouldShots.xml", ECfgItemId.gen_sPathMouldCounting));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_MOULD_COUNTING_XML", "0", ECfgItemId.gen_bEnableMouldCountingXml));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_XFI_MASTER_4_STATION", "0", ECfgItemId.gen_sEnableXFiMaster4Station));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "CYCLETIME_MOULD_COUNTING_XML_SEC", "60", ECfgItemId.gen_iCycletimeMouldCountingXmlSec)); // Parameter for CC300 only
            // The default of 120 seconds is two minutes.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "KEEPALIVE_TIMEOUT_SEC", "120", ECfgItemId.gen_iKeepAliveTimeoutSec)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "TIME_TILL_RUDE_SHUTDOWN", "-1", ECfgItemId.gen_iTimeTillRudeShutdown)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "MAX_MEMORY_USAGE", "-1", ECfgItemId.gen_iMaxMemoryUsage)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "IP_ADDRESS_EMI_SERVER", "127.0.0.1", ECfgItemId.gen_sIpAddressEmiServer)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "IP_PORT_EMI_SERVER", "4444", ECfgItemId.gen_iIpPortEmiServer)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "VISIBLE_EMI_SERVER", "0", ECfgItemId.gen_bVisibleEmiServer)); 
            // The default of 30 seconds applies to the L2C keep-alive. The flag below ties its
            // disabling to shutdown.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "L2C_KEEP_ALIVE_TIMEOUT_SEC", "30", ECfgItemId.gen_iL2CKeepAliveTimeoutSec)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "L2C_KEEP_ALIVE_DISABLE_WITH_SHUTDOWN", "0", ECfgItemId.gen_bL2CKeepAliveDisableWithShutdown)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "L2C_DEF_EMPTY_FIELD_SHOT", "", ECfgItemId.gen_sL2CDefEmptyFieldShot));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "L2C_DEF_EMPTY_FIELD_INDEX", "", ECfgItemId.gen_sL2CDefEmptyFieldIndex));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "C2K_ALARM_INPUT_PATH_AND_NAME", "", ECfgItemId.gen_sC2KAlarmInputPathAndName));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_7Z", "1", ECfgItemId.gen_bEnable7z)); // V 3.1040/1050
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "MIN_NUMBER_OF_CC200_CONFIG_ITEMS", "1", ECfgItemId.gen_iMinNumberOfCC200ConfigItems)); // V 3.6.3033.21569
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_HANDLE_OBSERVER_TEST", "0", ECfgItemId.gen_bEnableHandleObserverTest)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_HANDLE_OBSERVER_SUPERVISION", "0", ECfgItemId.gen_bEnableHandleObserverSupervision)); 
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_HANDLE_OBSERVER", "0", ECfgItemId.gen_bEnableHandleObserver)); 
            // The default is 20 and carries no unit, unlike the timeout below, whose default is 60
            // seconds.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_HANDLE_OBSERVER_TIMEOUTS2KILL", "20", ECfgItemId.gen_iEnableHandleObserverTimeouts2Kill));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_HANDLE_OBSERVER_TIMEOUT_SEC", "60", ECfgItemId.gen_iEnableHandleObserverTimeoutSec));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_COM_SERVER_RESET", "0", ECfgItemId.gen_bEnableComServerReset)); 
            // The default of 5000 ms is a wait of 5 seconds after a COM server reset.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "WAIT_TIME_AFTER_COM_SERVER_RESET_MS", "5000", ECfgItemId.gen_iWaitTimeAfterComServerResetMs));
            // RFS_PARTS_DIR is bound again below to gen_sSyncFolder. Both items read the same key
            // with the same default; WriteIni writes the one that was changed.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "RFS_PARTS_DIR", "PARTS", ECfgItemId.gen_sRFSPartsDir));
            // Synchronizer is off by default. Its folder, exclusion extension and timeout are the
            // items at the end of this list.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_SYNCHRONIZER", "0", ECfgItemId.gen_bEnableSynchronizer));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "STOP_XFIALIVE_QUEUE_OVERRUN", "1", ECfgItemId.gen_bStopXFIAliveQueueOverrun));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "STOP_XFIALIVE_BAD_CONFIG", "0", ECfgItemId.gen_bStopXFIAliveBadConfig));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "HOST_UPLOAD_ERROR_AS_WARNING", "1", ECfgItemId.gen_bHostUploadErrorAsWarning));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "EXCEPTION_CONTINUE_EXECUTION", "0", ECfgItemId.gen_bExceptionContinueExecution));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_PASSIVE_CC200_FTP", "1", ECfgItemId.gen_bEnablePassiveCC200FTP));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ENABLE_PASSIVE_LC200_FTP", "1", ECfgItemId.gen_bEnablePassiveLC200FTP));
            // Station attributes carry the same id, and CfgConfiguration.GetXfiPathOfStation reads
            // it from there. It returns INHERITED when the station is unknown, not this default.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "XFI_PATH_AND_FILENAME", "xfi.exe", ECfgItemId._sXFiPathAndFileName));

            // The key name BASIS_REQUEST_CYCLE differs from the id. The default of 1000 ms is one
            // second per cycle.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionJobFileScanning, "BASIS_REQUEST_CYCLE", "1000", ECfgItemId.gen_iBasisRequestCycleTimeMilliSec));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionJobFileScanning, "SLEEPTIME_BETWEEN_CYCLE", "1000", ECfgItemId.gen_iSleeptimeBetweenCycle));

            // for Synchronizer
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "RFS_PARTS_DIR", "PARTS", ECfgItemId.gen_sSyncFolder));
            // The default extension text marks files to exclude from synchronization.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "SYNCHRONIZER_EXCLUDE_EXT", "ExcludeSync", ECfgItemId.gen_sSyncExcludeExt));
            // The default of 300 seconds is five minutes.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "SYNCHRONIZER_EXCLUDE_FAILED_TIMEOUT_SEC", "300", ECfgItemId.gen_iSyncExcludeFailedTimeout));
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "ALLOWED_PARTDATA_SPECIAL_CHARS", "@_#$%&.+-", ECfgItemId.gen_iAllowedPartdataSpecialChars)); // only CC300, see also TOOLS-XFI-584
            // "1": machines synchronize unless their own ISGOODSINMODEACTIVE says otherwise.
            m_childs.Add(new CfgItemValue(m_tooIniFile, m_sSectionGeneral, "GOODSIN_ACTIVE", "1", ECfgItemId.GOODSIN_ACTIVE));

        }

        /// <summary>
        ///  Read variables from ini file
        /// </summary>
        internal override void ReadIni()
        {
            // The item list is built once in the constructor and is never cleared or rebuilt, so
            // reading only refreshes the values. This differs from the gateway dictionary, which
            // rebuilds its children on every read. After a read, both RFS_PARTS_DIR items hold the
            // same file value, and WriteIni relies on that.
            base.ReadIni();
        }

        /// <summary>
        /// Write variables to ini file.
        /// </summary>
        internal override void WriteIni()
        {
            // The later RFS_PARTS_DIR item is written last; unless it was changed itself, it takes
            // the value of the first one, so a change of either item reaches the file.
            if (GetItemValue(ECfgItemId.gen_sSyncFolder).GetAsString() == m_tooIniFile.ReadString(m_sSectionGeneral, "RFS_PARTS_DIR", "PARTS"))
            {
                // Example: the file holds "PARTS" and only gen_sRFSPartsDir was set to "P2". The
                // sync folder still equals "PARTS", so it is set to "P2" and both items write
                // "P2". If the sync folder was set to "S1" instead, the comparison fails and "S1"
                // is kept. When both items were changed, the sync folder's value wins.
                GetItemValue(ECfgItemId.gen_sSyncFolder).SetAsString(GetItemValue(ECfgItemId.gen_sRFSPartsDir).GetAsString());
            }
            // The base writes the children in list order. The sync-folder item was added after
            // gen_sRFSPartsDir, so its value is the last one written to RFS_PARTS_DIR.
            base.WriteIni();
        }

        /// <summary>
        /// Overrides the base label, which would show the ini path, with a fixed text for the
        /// wizard tree.
        /// </summary>
        public override String GetLabel()
        {
            return "General Attributes";
        }
    }
}
