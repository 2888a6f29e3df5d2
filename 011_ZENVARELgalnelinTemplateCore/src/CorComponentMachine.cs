using ZENVAREL.galnelin.Template.Logging;
using System;
using ZENVAREL.galnelin.Template.Base;
using System.IO;
using Zenvarel.Milan.Configuration;
using System.Collections.Generic;
using ZENVAREL.galnelin.Template.Parts;
using ZENVAREL.galnelin.Template.Core;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Emi;
using EMachineType = Zenvarel.Milan.Configuration.ECfgMachType;

namespace ZENVAREL.galnelin.Template.Core
{
    /// <summary>
    /// Owns one machine's configuration, role directories and current state; the nested state
    /// classes reach into its protected fields through m_corComponent, so changing the meaning of a
    /// field here affects every state that reads it.
    /// </summary>
    public class CorComponentMachine : CorComponent
    {
        /// <summary>
        /// Consecutive failed pings, shared by all scanning states so a failure streak continues
        /// across state changes; any successful ping resets it to 0.
        /// </summary>
        protected uint m_uPingFailedIndicatorCounter = 0;
        /// <summary>
        /// Overwritten in the constructor from configuration. Because the check is ++counter &gt;=
        /// limit, a limit of 0 or 1 goes offline on the first failure, and a limit of 3 needs three
        /// failures in a row.
        /// </summary>
        protected uint m_uPingFailedIndicatorLimit = 1;

        /// <summary>
        /// Characters allowed in part names besides ASCII letters and digits; while empty,
        /// checkNameRestrictions accepts every name.
        /// </summary>
        protected string m_sAllowedPartdataSpecialChars = "";

        /// <summary>
        /// Its setting is already in milliseconds and is used as is, unlike the other timers whose
        /// _sec settings are multiplied by 1000.
        /// </summary>
        protected Base.Timer m_tickTimer;  // pause between eventTick
        /// <summary>
        /// Source of the machine and port attributes the states read: name, IP address and machine
        /// type.
        /// </summary>
        protected CorCfgMachine m_cfgMachine;
        /// <summary>
        /// ScanDataRecorder only ever moves items from this source role to the destination role
        /// below.
        /// </summary>
        protected PartsRoleDirectoryBase m_partsRoleDataRecorderSource;
        protected PartsRoleDirectoryBase m_partsRoleDataRecorderDest;
        /// <summary>
        /// Receives copies from the visible role in ScanVisible and is checked against the visible
        /// role in ScanSync.
        /// </summary>
        protected PartsRoleDirectoryBase m_partsRoleSync;
        /// <summary>
        /// Scanned for completed parts; its destination folder and its cache decide what is copied
        /// to sync and what is quarantined.
        /// </summary>
        protected PartsRoleDirectoryBase m_partsRoleVisible;
        /// <summary>
        /// Target of every move that rejects a sync part, each with a reason string naming the
        /// state and the cause.
        /// </summary>
        protected PartsRoleDirectoryBase m_partsRoleQuarantine;
        /// <summary>
        /// One EMI client, handed to all five role directories built in the constructor.
        /// </summary>
        protected EmiClient m_emiClient;
        /// <summary>
        /// Lives on the component, not on a state, so its interval keeps running across state
        /// changes; of the state constructors only Offline's restarts it.
        /// </summary>
        protected Base.Timer m_timerPingInterval;
        /// <summary>
        /// Single-item wait timer, meaningful only while m_bWait4CSVReadyTimerActive is true; see
        /// CheckIfCSVReady.
        /// </summary>
        protected Base.Timer m_timerWait4CSVReady;
        /// <summary>
        /// Scan interval for MIN2_FRG and PHX2_FRG recorders; restarted only when the recorder
        /// reports active.
        /// </summary>
        protected Base.Timer m_timerDataRecorderInterval = null;
        /// <summary>
        /// Scan interval for CC200 recorder files; restarted only after a scan finds the recorder
        /// Active.
        /// </summary>
        protected Base.Timer m_timerDataRecorderIntervalCC200 = null;
        /// <summary>
        /// How often a CC200 recorder last seen Inactive is checked again; while the status is
        /// anything else this interval is bypassed.
        /// </summary>
        protected Base.Timer m_timerDataRecorderIntervalCC200_CheckIfActive = null;
        /// <summary>
        /// True while a lone CSV item is being held back; cleared when two or more items appear or
        /// the wait expires.
        /// </summary>
        protected bool m_bWait4CSVReadyTimerActive = false;
        /// <summary>
        /// Last logged MIN2_FRG/PHX2_FRG recorder state: -1 unknown, 0 inactive, 1 active. Starting
        /// at -1 makes the first reading always log.
        /// </summary>
        protected int m_iDataRecorderActive_LastState = -1;
        /// <summary>
        /// Name of the CC200 activity file; in this class it only appears in log text.
        /// </summary>
        protected string m_sCC200DataRecorderActiveFileName;
        /// <summary>
        /// Last logged CC200 status, so activation and deactivation warnings are written once per
        /// change rather than on every scan.
        /// </summary>
        protected CfgDefines.ECC200DataRecoderActivityStatus m_eCC200DataRecoderActivityStatus_LastState = CfgDefines.ECC200DataRecoderActivityStatus.Unknown;
        /// <summary>
        /// Current CC200 status, written by GetCSVItems through its out argument. It starts as
        /// Unknown, which is not Inactive, so the first CC200 pass does not wait for the
        /// check-active timer.
        /// </summary>
        protected CfgDefines.ECC200DataRecoderActivityStatus m_eCC200DataRecoderActivityStatus = CfgDefines.ECC200DataRecoderActivityStatus.Unknown;
        /// <summary>
        /// Sync scan interval kept on the component, so it keeps counting while the machine is in
        /// other states; ScanVisible instead creates its own part timer on each entry.
        /// </summary>
        protected Base.Timer m_timerPartIntervalSync = null;

        /// <summary>
        /// Parts, keyed by file name without extension, whose last copy from visible to sync
        /// failed; they are copied again on each ScanVisible pass until a copy succeeds. Entries
        /// are unique by name.
        /// </summary>
        protected List<CorruptedPartItem> m_corruptedPartItems = new List<CorruptedPartItem>();
        // Supervision ------------------
        protected string m_sUniqueKeepAliveIdSync;
        /// <summary>
        /// Each id is the machine id plus a fixed suffix, so ids are unique per machine as long as
        /// machine ids are.
        /// </summary>
        protected string m_sUniqueKeepAliveIdVisible;
        protected string m_sUniqueKeepAliveIdDataRecorder;
        /// <summary>
        /// One keep-alive timer per supervised activity; each is only checked while its own state
        /// is current, so no keep-alive is sent for an item while the machine is in another state.
        /// </summary>
        protected Base.Timer m_timerKeepAliveSync = null;
        protected Base.Timer m_timerKeepAliveVisible = null;
        protected Base.Timer m_timerKeepAliveDataRecorder = null;
        // ------------------------------
        protected CorFSMStateBase m_corFSMState;


        /// <summary>
        /// Reads each interval from the machine's configuration, converting _sec settings by * 1000
        /// (PingInterval_sec 5 gives 5000 ms). Then builds the EMI client and role directories
        /// under &lt;EmsPath&gt;/machines/&lt;machineId&gt;, registers supervision items, trims the
        /// clone stopper folder and makes sure the visible waste folder exists. Failures in these
        /// last two steps are logged and do not stop construction.
        /// </summary>
        public CorComponentMachine(CorCfgMachine cfgMachine)
         : base(cfgMachine.GetMachineId())
        {
            m_cfgMachine = cfgMachine;
            m_tickTimer = new Base.Timer((ulong)ConfigurationApi.GetSingleton().GetMachineConfiguration(cfgMachine.GetMachineId()).PerformanceTuning.ComponentTickSolution_ms);
            m_timerPingInterval = new Base.Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(cfgMachine.GetMachineId()).ApplicationTiming.PingInterval_sec * 1000));
            m_uPingFailedIndicatorLimit = ConfigurationApi.GetSingleton().GetMachineConfiguration(cfgMachine.GetMachineId()).ApplicationTiming.PingFailedIndicatorLimit;
            // Taken from the general attributes common to all machines, not from this machine's
            // own configuration.
            m_sAllowedPartdataSpecialChars = CfgConfiguration.GetSingleton(CfgStartOptions.GetSingleton().EmsPath).GetGeneralAttributes().GetItemValue(ECfgItemId.General_Partdata_SpecialChars).GetAsString();
            m_timerWait4CSVReady = new Base.Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(cfgMachine.GetMachineId()).DataRecorderProperties.Wait4CSVReadyTime_sec * 1000));

            // For machine M1 this becomes <EmsPath>/machines/M1; every role directory and the
            // folders below are rooted here.
            string sMachineDirectory = Path.Combine(CfgStartOptions.GetSingleton().EmsPath, "machines");
            sMachineDirectory = Path.Combine(sMachineDirectory, m_sMachineId);
            m_sCC200DataRecorderActiveFileName = ConfigurationApi.GetSingleton().GetMachineConfiguration(cfgMachine.GetMachineId()).DataRecorderProperties.CC200DataRecorderActiveFileName;

            m_emiClient = new EmiClient(cfgMachine.m_machineAttributes, cfgMachine.m_portAttributes, sMachineDirectory);

            // Only the data recorder source role is given an explicit role name constant; the
            // other factory calls take none.
            m_partsRoleDataRecorderSource = PartsRoleDirectoryFactory.createDataRecorderSource(m_emiClient, cfgMachine.m_machineAttributes, cfgMachine.m_portAttributes, sMachineDirectory, CfgDefines.ROLE_NAME_DATA_RECORDER_SOURCE);
            m_partsRoleDataRecorderDest = PartsRoleDirectoryFactory.createDataRecorderDest(m_emiClient, cfgMachine.m_machineAttributes, cfgMachine.m_portAttributes, sMachineDirectory);
            m_partsRoleSync = PartsRoleDirectoryFactory.createSync(m_emiClient, cfgMachine.m_machineAttributes, cfgMachine.m_portAttributes, sMachineDirectory);
            m_partsRoleVisible = PartsRoleDirectoryFactory.createVisible(m_emiClient, cfgMachine.m_machineAttributes, cfgMachine.m_portAttributes, sMachineDirectory);
            m_partsRoleQuarantine = PartsRoleDirectoryFactory.createQuarantine(m_emiClient, cfgMachine.m_machineAttributes, cfgMachine.m_portAttributes, sMachineDirectory);
            m_timerDataRecorderInterval = new Base.Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).DataRecorderProperties.DataRecorderScanInterval_sec * 1000));
            // Both recorder scan timers use DataRecorderScanInterval_sec; ScanDataRecorder uses
            // one or the other depending on machine type.
            m_timerDataRecorderIntervalCC200 = new Base.Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).DataRecorderProperties.DataRecorderScanInterval_sec * 1000));
            m_timerDataRecorderIntervalCC200_CheckIfActive = new Base.Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).DataRecorderProperties.DataRecorderScanInterval_CC200_CheckIfActive_sec * 1000));
            m_timerPartIntervalSync = new Base.Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).ApplicationTiming.PartScanInterval_sec * 1000));


            // For machine id M1 these are M1_Sync, M1_Visible and M1_DataRecorder.
            m_sUniqueKeepAliveIdSync = m_sMachineId + "_Sync";
            m_sUniqueKeepAliveIdVisible = m_sMachineId + "_Visible";
            m_sUniqueKeepAliveIdDataRecorder = m_sMachineId + "_DataRecorder";

            m_timerKeepAliveSync = new Base.Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).ApplicationTiming.SupervisionItemsKeepAliveTriggerInterval_sec * 1000));
            m_timerKeepAliveVisible = new Base.Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).ApplicationTiming.SupervisionItemsKeepAliveTriggerInterval_sec * 1000));
            m_timerKeepAliveDataRecorder = new Base.Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).ApplicationTiming.SupervisionItemsKeepAliveTriggerInterval_sec * 1000));


            // Sync and Visible items are always registered, the data recorder item only when the
            // recorder is active in configuration. Each scanning state's constructor is what
            // switches its item on.
            CorComponentSupervision.GetSingleton().RegisterSupervisionItem(m_sUniqueKeepAliveIdSync);
            CorComponentSupervision.GetSingleton().RegisterSupervisionItem(m_sUniqueKeepAliveIdVisible);

            if (ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).DataRecorderProperties.Active == true)
            {
                CorComponentSupervision.GetSingleton().RegisterSupervisionItem(m_sUniqueKeepAliveIdDataRecorder);
            }



            // Runs once per construction with the configured maximum age in days and maximum
            // folder count.
            if (ConfigurationApi.GetSingleton().GetMachineConfiguration(m_sMachineId).General.CloneStopperActive == true)
            {
                try
                {
                    string cs_dir = Path.Combine(sMachineDirectory, CfgDefines.SYNC2_CLONE_STOPPER);
                    if (Directory.Exists(cs_dir))
                        DeleteOldDirectories(cs_dir, ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).General.CloneStopperMaxNumberOfAgeInDays, ConfigurationApi.GetSingleton().GetMachineConfiguration(GetMachineId()).General.CloneStopperMaxNumberOfPartDataItems);
                }
                catch (Exception ex)
                {
                    WriteServiceLogStartup(ESeverity.Error, "Delete CloneStopper folder failed: " + Basis.getExceptionDetails(ex));
                }
            }

            try
            {
                // Created when absent; a failure is logged and construction carries on.
                string vw_dir = Path.Combine(sMachineDirectory, CfgDefines.SYNC2_VISIBLE_WASTE);
                if (!Directory.Exists(vw_dir))
                    Directory.CreateDirectory(vw_dir);
            }
            catch (Exception ex)
            {
                WriteServiceLogStartup(ESeverity.Error, "Create VisibleWaste folder failed: " + Basis.getExceptionDetails(ex));
            }
        }

        /// <summary>
        /// Deletes subfolders of parentDirectory in two passes: first each folder created more than
        /// days ago, then, if more than maxDirectories remain, the oldest ones until maxDirectories
        /// are left. Each delete is recursive, and a failed delete is logged and skipped, so
        /// folders can remain above the limit. The constructor passes configured values, so the
        /// defaults are not used there.
        /// </summary>
        private void DeleteOldDirectories(string parentDirectory, uint days = 21, uint maxDirectories = 100)
        {
            DirectoryInfo[] oldDirectories = new DirectoryInfo(parentDirectory).GetDirectories();
            // Local-time cutoff: with days 21, a folder created 22 days ago is older than the
            // cutoff and deleted, one created 20 days ago stays.
            DateTime expirationDate = DateTime.Now.AddDays(-days);

            // Iteriere über alle alten Ordner und prüfe auf Ablaufdatum.
            foreach (var dir in oldDirectories)
            {
                if (LoggingApi.IsServiceInfoEnabled())
                    WriteServiceLog(ESeverity.Info, "F3850.Creation time of CloneStopper part data: " + dir.CreationTime.ToString() + " path: " + dir.FullName);

                // Age is judged by the folder's creation time, not its last write time.
                if (dir.CreationTime < expirationDate)
                {
                    // Lösche den Ordner.
                    try
                    {
                        dir.Delete(true);  // true bedeutet, auch alle Inhalte löschen.
                        WriteServiceLogStartup(ESeverity.Info, "F3850.CloneStopper part data deleted: " + dir.FullName);
                    }
                    catch (Exception ex)
                    {
                        WriteServiceLogStartup(ESeverity.Error, "F3850.CloneStopper delete part data folder failed: " + dir.FullName + " : Except. : " + Basis.getExceptionDetails(ex));
                    }
                }
            }

            // Überprüfe die Anzahl der verbleibenden Ordner und lösche den ältesten, wenn das Limit überschritten wird.
            var remainingDirs = new DirectoryInfo(parentDirectory).GetDirectories();

            // The list is read again so folders removed in the first pass are not counted.
            // Example: 105 remain with maxDirectories 100, so the 5 oldest are deleted.
            if (remainingDirs.Length > maxDirectories)
            {
                // Sortiere nach Erstellungsdatum.
                for (int i = 0; i < remainingDirs.Length - 1; i++)
                {
                    // Exchange sort into ascending creation time, oldest first; quadratic in the
                    // folder count, and run only from the constructor.
                    for (int j = i + 1; j < remainingDirs.Length; j++)
                    {
                        if (remainingDirs[i].CreationTime > remainingDirs[j].CreationTime)
                        {
                            var temp = remainingDirs[i];
                            remainingDirs[i] = remainingDirs[j];
                            remainingDirs[j] = temp;
                        }
                    }
                }

                // Length is int and maxDirectories uint, so the difference is computed as long; it
                // is positive here because of the count check above.
                for (int i = 0; i < remainingDirs.Length - maxDirectories; i++)
                {
                    try
                    {
                        remainingDirs[i].Delete(true);
                        WriteServiceLogStartup(ESeverity.Info, "F3850.CloneStopper part data deleted: " + remainingDirs[i].FullName);
                    }
                    catch (Exception ex)
                    {
                        WriteServiceLogStartup(ESeverity.Error, "F3850.CloneStopper delete part data folder failed: " + remainingDirs[i].FullName + " : Except. : " + Basis.getExceptionDetails(ex));
                    }
                }
            }
        }

        /// <summary>
        /// Linear, case-sensitive search of the configured special characters.
        /// </summary>
        public bool isOneOfSpecialChars(char c)
        {
            string s = m_sAllowedPartdataSpecialChars;
            for (int i = 0; i < s.Length; i++)
            {
                char cs = s[i];
                if (c == cs)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when every character is an ASCII letter, an ASCII digit or a configured special
        /// character and the name does not end with a dot. With special chars "_-": "Part_01"
        /// passes, "Part 01" fails on the space, an umlaut fails as non-ASCII. An empty name
        /// passes, and with no special chars configured every check is skipped, the dot rule
        /// included.
        /// </summary>
        public bool checkNameRestrictions(string sName)
        {
            if (m_sAllowedPartdataSpecialChars.Length == 0)
                return true;
            string s = sName;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];

                if (!

                    ((c >= 'a' && c <= 'z') ||
                    (c >= 'A' && c <= 'Z') ||
                    (c >= '0' && c <= '9') ||
                    isOneOfSpecialChars(c))
                    )
                    return false;
            }
            // Applied even when '.' is a special character: then "A.B" passes but "AB." does not.
            if (sName.EndsWith("."))
                return false;

            return true;
        }

        public string GetMachineName()
        {
            return m_cfgMachine.m_machineAttributes.GetItemValue(ECfgItemId.Machine_Name).GetAsString();
        }

        /// <summary>
        /// True when the address answers an ICMP echo request.
        /// </summary>
        public bool PingOK(string sIpAddress)
        {
            try
            {
                using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
                {
                    // Waits at most 1000 ms for the reply; any status other than Success, such as
                    // TimedOut, yields false.
                    return ping.Send(sIpAddress, 1000).Status == System.Net.NetworkInformation.IPStatus.Success;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, for example an unresolvable host name, are reported as a failed
                // ping, so callers only ever see true or false.
                if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "Ping " + sIpAddress + " failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Parses the persisted NotFirstSynchronizerStart value and returns false only when it
        /// parses as true; a missing, unparsable or false value returns true.
        /// </summary>
        private bool IsFirstTime()
        {
            bool b = true;
            if (!Boolean.TryParse(ConfigurationApi.GetSingleton().GetPersistenceData().GetItemPersistenceData("NotFirstSynchronizerStart").Value, out b))
                b = false;
            return !b;
        }

        /// <summary>
        /// Writes "true", the one value that makes IsFirstTime return false.
        /// </summary>
        private void ClrFirstTime()
        {
            ConfigurationApi.GetSingleton().SetPersistenceItemAndWrite("NotFirstSynchronizerStart", "true");
        }

        /// <summary>
        /// Before RunStartup sets a state this reports Init with empty text and an empty machine
        /// id; afterwards the state's own status and text with this machine's id.
        /// </summary>
        public override CorCmpStatus GetCmpStatus()
        {
            string sMachine = m_sMachineId;
            if (m_corFSMState != null)
                return new CorCmpStatus(CorCmpStatus.EStatusType.Machine, m_corFSMState.GetStatus(), m_corFSMState.GetStatusText(), sMachine, "", "", DateTime.MinValue);
            else
                return new CorCmpStatus(CorCmpStatus.EStatusType.Machine, CorCmpStatus.EStatus.Init, "", "", "", "", DateTime.MinValue);
        }

        /// <summary>
        /// Returns null until a state exists, so callers must handle null.
        /// </summary>
        public CorStatus GetCorStatus()
        {
            if (m_corFSMState != null)
                return new CorStatus(m_sMachineId, m_corFSMState.GetStatusText(), "", "", "", ConfigurationApi.GetSingleton().GetMachineConfigurationAsString(m_sMachineId));
            return null;
        }

        #region ---------- CorComponent Members --------------
        /// <summary>
        /// RunCyclic calls eventTick on m_corFSMState without a null check, so this Init state has
        /// to be set before the first cycle.
        /// </summary>
        protected override void RunStartup()
        {
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "RunStartup entered");
            changeState(new CorFSMStateInit(this));




        }

        /// <summary>
        /// At most once per tick interval: one eventTick, then every queued machine request, then
        /// every queued response, each result passed to changeState. A state change in an earlier
        /// step means later events of the same tick go to the new state.
        /// </summary>
        protected override void RunCyclic()
        {
            if (m_tickTimer.IsTimeout())
            {
                m_tickTimer.Restart();

                changeState(m_corFSMState.eventTick());

                // Drains until GetMyRequest returns null; a request of another type also yields
                // null, which ends the drain for this tick.
                for (CorCmpMessageRequestMachine req = GetMyRequest(); req != null; req = GetMyRequest())
                    changeState(m_corFSMState.eventRequest(req));

                // Each state shown here returns null from eventResponse, so responses never change
                // the state.
                for (CorCmpMessageResponseMachine rsp = GetMyResponse(); rsp != null; rsp = GetMyResponse())
                    changeState(m_corFSMState.eventResponse(rsp));
            }

        }

        protected override void RunShutdown()
        {
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "RunShutdown entered");
        }
        #endregion

        #region ---------- Hilfsfunktionen -------------------
        /// <summary>
        /// Casts without a type check; a null from GetResponse stays null and ends the drain in
        /// RunCyclic.
        /// </summary>
        protected CorCmpMessageResponseMachine GetMyResponse()
        {
            return (CorCmpMessageResponseMachine)GetResponse();
        }

        /// <summary>
        /// Unlike GetMyResponse, filters by type: anything that is not a
        /// CorCmpMessageRequestMachine is reported as null.
        /// </summary>
        protected CorCmpMessageRequestMachine GetMyRequest()
        {
            object o = GetRequest();
            if (o != null)
            {
                if (typeof(CorCmpMessageRequestMachine).IsInstanceOfType(o))
                {
                    return (CorCmpMessageRequestMachine)o;
                }
                else
                {
                    // request is absolete and will be ignored;
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// A null newState means stay, which is what handlers return on most ticks. Otherwise the
        /// state is replaced and m_sComponent becomes the runtime class name plus the state name,
        /// for example CorComponentMachine.CorFSMStateScanSync.
        /// </summary>
        protected void changeState(CorFSMStateBase newState)
        {
            string sOldState = "null";
            if (newState != null)
            {
                if (m_corFSMState != null)
                {
                    sOldState = m_corFSMState.GetType().Name;
                }

                if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "State change " + sOldState + " -> " + newState.GetType().Name);
                m_corFSMState = newState;
                m_sComponent = this.GetType().Name + "." + m_corFSMState.GetType().Name;
            }
        }

        /// <summary>
        /// Removes the first entry with the same file name without extension. The break is
        /// required: continuing a foreach after removing from its list would throw on the next
        /// step.
        /// </summary>
        public virtual void RemoveCorruptedPartItem(PartItem partItem)
        {
            foreach (CorruptedPartItem item in m_corruptedPartItems)
            {
                if (item.GetFileNameWithoutExtension() == partItem.GetFileNameWithoutExtension())
                {
                    if (LoggingApi.IsServiceWarningEnabled()) WriteServiceLog(ESeverity.Warning, "F3512: RemoveCorruptedPartItem: " + partItem.GetFileNameWithoutExtension());
                    m_corruptedPartItems.Remove(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Adds an entry only when none with that name exists, so repeated copy failures of one
        /// part keep a single entry.
        /// </summary>
        public virtual void AddCorruptedPartItem(PartItem newPartItem)
        {
            CorruptedPartItem part = GetCorruptedPartItem(newPartItem);
            if (part == null)
            {
                if (LoggingApi.IsServiceWarningEnabled()) WriteServiceLog(ESeverity.Warning, "F3512: AddCorruptedPartItem: " + newPartItem.GetFileNameWithoutExtension());
                m_corruptedPartItems.Add(new CorruptedPartItem(newPartItem.GetFileNameWithoutExtension()));
            }
        }

        /// <summary>
        /// Linear search by file name without extension; null when absent.
        /// </summary>
        public CorruptedPartItem GetCorruptedPartItem(PartItem partItem)
        {
            foreach (CorruptedPartItem item in m_corruptedPartItems)
            {
                if (item.GetFileNameWithoutExtension() == partItem.GetFileNameWithoutExtension())
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetCorruptedPartItem, plus a warning on every hit.
        /// </summary>
        public bool IsPartItemCorrupted(PartItem partItem)
        {
            if (GetCorruptedPartItem(partItem) != null)
            {
                if (LoggingApi.IsServiceWarningEnabled()) WriteServiceLog(ESeverity.Warning, "F3512: IsPartItemCorrupted is true: " + partItem.GetFileNameWithoutExtension());
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Base of the machine states: each handler returns the next state or null to stay, and the
        /// defaults return null, so a state reacts only to the events it overrides.
        /// </summary>
        public abstract class CorFSMStateBase
        {
            protected CorComponentMachine m_corComponent;
            protected string m_sStatus = "Init";
            protected CorCmpStatus.EStatus m_eStatus = CorCmpStatus.EStatus.Init;
            /// <summary>
            /// Machine IP from the port attributes, read once when the state is created; the ping
            /// checks target it.
            /// </summary>
            protected string m_sIpAddress;

            /// <summary>
            /// Set only by ScanVisible; the other states leave it null.
            /// </summary>
            protected Timer m_timerPartInterval;

            protected CorFSMStateBase(CorComponentMachine corComponent)
            {
                m_corComponent = corComponent;
                m_sIpAddress = m_corComponent.m_cfgMachine.m_portAttributes.GetItemValue(ECfgItemId.Machine_PortIpAddress).GetAsString();
            }

            public String GetStatusText()
            {
                return m_sStatus;
            }

            public CorCmpStatus.EStatus GetStatus()
            {
                return m_eStatus;
            }

            public virtual CorFSMStateBase eventTick()
            { return null; }

            public virtual CorFSMStateBase eventRequest(CorCmpMessageRequestMachine req)
            { return null; }

            public virtual CorFSMStateBase eventResponse(CorCmpMessageResponseMachine rsp)
            { return null; }
        }

        /// <summary>
        /// First state after startup: waits WaitStart_sec, then, when part-data handling is active,
        /// checks each sync part once and quarantines bad ones before going to ScanSync.
        /// </summary>
        public class CorFSMStateInit : CorFSMStateBase
        {
            protected Timer m_timerStartWaiting;
            /// <summary>
            /// Cleared only after a complete pass; since Init leaves for ScanSync on the same tick,
            /// each Init instance checks at most once.
            /// </summary>
            protected bool m_bIsFirstTime = true;

            public CorFSMStateInit(CorComponentMachine corComponent)
            : base(corComponent)
            {
                m_sStatus = "Init";
                m_eStatus = CorCmpStatus.EStatus.Init;
                m_timerStartWaiting = new Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(corComponent.GetMachineId()).ApplicationTiming.WaitStart_sec * 1000));
            }

            /// <summary>
            /// Returns null until the start timer expires, then ScanSync, or Offline if listing
            /// sync parts throws. Init does not ping, so an unreachable machine is first noticed by
            /// a scanning state.
            /// </summary>
            public override CorFSMStateBase eventTick()
            {
                // global component state: scanning starts once WaitStart_sec has passed
                if (m_timerStartWaiting.IsTimeout())
                {
                    if (m_bIsFirstTime)
                    {
                        if (ConfigurationApi.GetSingleton().GetMachineConfiguration(m_corComponent.GetMachineId()).General.PartDataHandlingActive)
                        {
                            List<PartItem> PartItems = null;
                            try
                            {
                                // The only guarded call in this handler; exceptions from the moves
                                // below are not caught here.
                                PartItems = m_corComponent.m_partsRoleSync.GetPartItems();
                            }
                            catch (Exception e)
                            {
                                m_corComponent.WriteServiceLogStartup(ESeverity.Error, "GetPartItems in state init failed: " + Basis.getExceptionDetails(e));
                                return new CorFSMStateOffline(m_corComponent, Basis.getExceptionDetails(e));
                            }

                            foreach (PartItem partItem in PartItems)
                            {
                                if (partItem.IsConsistent() == false)
                                {
                                    if (LoggingApi.IsServiceWarningEnabled()) m_corComponent.WriteServiceLog(ESeverity.Warning, "Bad PartItem detect (move to Quarantine): " + partItem.GetDescr());
                                    // Each move to quarantine is paired with removal from the
                                    // visible cache; every quarantine path in ScanSync does the
                                    // same.
                                    m_corComponent.m_partsRoleSync.MovePartItem2OtherRole(partItem, m_corComponent.m_partsRoleQuarantine, "Init_NotConsistent");
                                    m_corComponent.m_partsRoleVisible.RemoveCachedPartItem(partItem);

                                }
                                else // check if part is still existing in visible
                                {
                                    // A consistent sync part needs a folder named after its file
                                    // name without extension in the visible destination folder, or
                                    // it is quarantined.
                                    string sDestDirName = Path.Combine(m_corComponent.m_partsRoleVisible.GetDestinationFolder(), partItem.GetFileNameWithoutExtension());
                                    if (Directory.Exists(sDestDirName) == false) // part don't exist any more in Visible cast it to quarantine and remove it from cache!
                                    {
                                        m_corComponent.m_partsRoleSync.MovePartItem2OtherRole(partItem, m_corComponent.m_partsRoleQuarantine, "Init_NotVisible");
                                        m_corComponent.m_partsRoleVisible.RemoveCachedPartItem(partItem);
                                    }
                                }
                                // Pause per item in milliseconds; it blocks the cycle, so 200
                                // items at 10 ms add 2 seconds to this tick.
                                System.Threading.Thread.Sleep(ConfigurationApi.GetSingleton().GetMachineConfiguration(m_corComponent.m_sMachineId).PerformanceTuning.SleepBetweenPartItems_ms);
                            }
                            m_bIsFirstTime = false;
                        }
                    }
                    // Reached whether or not part handling is active and whether or not this was
                    // the first pass.
                    return new CorFSMStateScanSync(m_corComponent);
                }


                return null;
            }

            #region ---------- event handler ---------------------
            public override CorFSMStateBase eventResponse(CorCmpMessageResponseMachine rsp)
            {
                // NO response bearbeitung im state init!
                return null;
            }
            #endregion
        }

        /// <summary>
        /// Shared base of the three scanning states, setting Stable status; its constructor is
        /// protected, so it is only built through a subclass.
        /// </summary>
        public class CorFSMStateStable : CorFSMStateBase
        {

            protected CorFSMStateStable(CorComponentMachine corComponent)
            : base(corComponent)
            {
                m_sStatus = "Stable";
                m_eStatus = CorCmpStatus.EStatus.Stable;
            }

            public override CorFSMStateBase eventTick()
            {
                // global component state
                return null;
            }


            #region ---------- event handler ---------------------
            public override CorFSMStateBase eventResponse(CorCmpMessageResponseMachine rsp)
            {
                return null;
            }
            #endregion
        }

        /// <summary>
        /// Entered on a ping failure streak or a scan exception, with a status of Stopped.
        /// </summary>
        public class CorFSMStateOffline : CorFSMStateBase
        {
            public CorFSMStateOffline(CorComponentMachine corComponent, string sReason)
            : base(corComponent)
            {
                m_sStatus = "Offline";
                m_eStatus = CorCmpStatus.EStatus.Stopped;
                m_corComponent.WriteServiceLogStartup(ESeverity.Warning, "Machine change to offline state: reason: " + sReason);

                // All three keep-alive items are switched off on entry; each scanning state
                // switches its own item back on when entered.
                CorComponentSupervision.GetSingleton().ActivateSupervisonItem(corComponent.m_sUniqueKeepAliveIdSync, false);
                CorComponentSupervision.GetSingleton().ActivateSupervisonItem(corComponent.m_sUniqueKeepAliveIdVisible, false);
                CorComponentSupervision.GetSingleton().ActivateSupervisonItem(corComponent.m_sUniqueKeepAliveIdDataRecorder, false);

                // Restarted so the first retry comes one full ping interval after going offline.
                m_corComponent.m_timerPingInterval.Restart();
            }

            /// <summary>
            /// Pings once per ping interval; the first success resets the failure counter and goes
            /// to ScanVisible, otherwise the state stays. Failures are not counted here.
            /// </summary>
            public override CorFSMStateBase eventTick()
            {
                // global component state

                if (m_corComponent.m_timerPingInterval.IsTimeout())
                {
                    m_corComponent.m_timerPingInterval.Restart();

                    if (m_corComponent.PingOK(m_sIpAddress))
                    {
                        m_corComponent.m_uPingFailedIndicatorCounter = 0;
                        m_corComponent.WriteServiceLogStartup(ESeverity.Info, "Ping successfully, machine change to online state!");
                        return new CorFSMStateScanVisible(m_corComponent);
                    }
                }

                return null;
            }

            #region ---------- event handler ---------------------
            public override CorFSMStateBase eventResponse(CorCmpMessageResponseMachine rsp)
            {
                return null;
            }
            #endregion
        }

        /// <summary>
        /// Copies completed visible parts to sync, then hands over to ScanSync each time its part
        /// interval passes.
        /// </summary>
        public class CorFSMStateScanVisible : CorFSMStateStable
        {
            public CorFSMStateScanVisible(CorComponentMachine corComponent)
            : base(corComponent)
            {
                m_sStatus = "ScanVisible";
                m_eStatus = CorCmpStatus.EStatus.Stable;
                // A fresh timer each time the state is entered; it is not shared with the
                // component.
                m_timerPartInterval = new Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(corComponent.GetMachineId()).ApplicationTiming.PartScanInterval_sec * 1000));

                // Switched on at every entry; Offline switches it off again.
                CorComponentSupervision.GetSingleton().ActivateSupervisonItem(corComponent.m_sUniqueKeepAliveIdVisible, true);

            }

            /// <summary>
            /// Each tick: keep-alive, then the ping check, then at most one scan per part interval.
            /// Any exception in the body, scan included, leads to Offline with the exception
            /// details as reason.
            /// </summary>
            public override CorFSMStateBase eventTick()
            {
                try
                {

                    if (m_corComponent.m_timerKeepAliveVisible.IsTimeout())
                    {
                        m_corComponent.m_timerKeepAliveVisible.Restart();
                        CorComponentSupervision.GetSingleton().KeepAliveSupervisonItem(m_corComponent.m_sUniqueKeepAliveIdVisible);
                    }

                    if (m_corComponent.m_timerPingInterval.IsTimeout())
                    {
                        m_corComponent.m_timerPingInterval.Restart();

                        if (!m_corComponent.PingOK(m_sIpAddress))
                        {
                            // Pre-increment: with limit 3 the first two failures stay here and the
                            // third in a row goes Offline.
                            if (++m_corComponent.m_uPingFailedIndicatorCounter >= m_corComponent.m_uPingFailedIndicatorLimit)
                            {
                                return new CorFSMStateOffline(m_corComponent, "Ping failed");
                            }
                        }
                        else
                        {
                            m_corComponent.m_uPingFailedIndicatorCounter = 0;
                        }
                    }

                    // Returns null until this interval passes; then goes to ScanSync after the
                    // scan, or straight away when part handling is inactive.
                    if (m_timerPartInterval.IsTimeout())
                    {
                        m_timerPartInterval.Restart();

                        if (ConfigurationApi.GetSingleton().GetMachineConfiguration(m_corComponent.GetMachineId()).General.PartDataHandlingActive)
                        {
                            // Fetched once; both the deletion loop and the copy loop below work
                            // from this list.
                            List<PartItem> PartItems = m_corComponent.m_partsRoleVisible.GetPartItems();

                            // first do delete to avoid overflow of visible
                            PartItem deletedPartItem;
                            // Runs until GetDeletedPartItem returns null for this list; each
                            // returned item is deleted from sync and removed from the visible
                            // cache before asking again.
                            while ((deletedPartItem = m_corComponent.m_partsRoleVisible.GetDeletedPartItem(PartItems)) != null)
                            {

                                m_corComponent.m_partsRoleSync.DeletePartItem(deletedPartItem);
                                // IMPORTANT
                                m_corComponent.m_partsRoleVisible.RemoveCachedPartItem(deletedPartItem);
                            }


                            foreach (PartItem partItem in PartItems)
                            {

                                // Parts failing consistency or the name rules are marked
                                // inconsistent, not copied, and keep that mark when passed to
                                // RemoveInconsistentPartItems before caching.
                                if (partItem.IsConsistent() == false || m_corComponent.checkNameRestrictions(partItem.GetFileNameWithoutExtension()) == false)
                                {
                                    partItem.ClrConsistent();

                                }
                                else
                                {

                                    // Only parts the visible role reports completed are copied;
                                    // others are looked at again on a later pass.
                                    if (m_corComponent.m_partsRoleVisible.IsPartItemCompleted(partItem))
                                    {
                                        partItem.SetCompleted();

                                        // first load all part items to reduce access datas to sync!
                                        if (m_corComponent.m_partsRoleSync.LoadExistingPartItems())
                                        {

                                            // Copies when sync lacks the part, when it changed
                                            // against the visible cache, or when an earlier copy
                                            // failed. Short-circuit order means
                                            // IsPartItemCorrupted and its warning only run when
                                            // the first two are false.
                                            if ((!m_corComponent.m_partsRoleSync.ExistPartItem_InLoadedList(partItem)) || (m_corComponent.m_partsRoleVisible.IsChangedAgainstCache(partItem)) || m_corComponent.IsPartItemCorrupted(partItem))  // copy there also the corrupted part items to have a chance to get them copied!
                                            {

                                                // copy to other destination (ex. to visible or to sync)
                                                if (m_corComponent.m_partsRoleVisible.CopyPartItem2OtherRole(partItem, m_corComponent.m_partsRoleSync))
                                                {
                                                    // Success clears the failure mark; failure sets it,
                                                    // so the part is retried on the next pass even if
                                                    // unchanged.
                                                    m_corComponent.RemoveCorruptedPartItem(partItem);
                                                }
                                                else
                                                {
                                                    m_corComponent.AddCorruptedPartItem(partItem);
                                                }

                                                // Sync's cached entry is dropped after each copy
                                                // attempt, successful or not.
                                                m_corComponent.m_partsRoleSync.RemoveCachedPartItem(partItem);
                                            }

                                        }
                                        else
                                        {
                                            // A load failure skips only this part; the loop
                                            // continues and later completed parts try the load
                                            // again.
                                            if (LoggingApi.IsServiceWarningEnabled()) m_corComponent.WriteServiceLog(ESeverity.Warning, "F3504: LoadExistingPartItems failed! Don't copy to sync!");
                                        }

                                    }
                                }
                                System.Threading.Thread.Sleep(ConfigurationApi.GetSingleton().GetMachineConfiguration(m_corComponent.m_sMachineId).PerformanceTuning.SleepBetweenPartItems_ms);

                            }
                            // Stores this pass's parts minus the inconsistent ones; the next
                            // pass's IsChangedAgainstCache and ScanSync's visible-cache checks
                            // read this.
                            m_corComponent.m_partsRoleVisible.CachePartItems(PartsRoleDirectoryBase.RemoveInconsistentPartItems(PartItems));

                        }

                        return new CorFSMStateScanSync(m_corComponent);

                    }
                    return null;
                }
                catch (Exception e)
                {
                    // The Offline reason is the exception detail text.
                    return new CorFSMStateOffline(m_corComponent, Basis.getExceptionDetails(e));
                }

            }
        }

        /// <summary>
        /// Checks sync parts against the visible role once per sync interval, then moves on to
        /// ScanDataRecorder for recorder-enabled MIN2_FRG, PHX2_FRG or CC200 machines, otherwise to
        /// ScanVisible.
        /// </summary>
        public class CorFSMStateScanSync : CorFSMStateStable
        {
            protected bool m_bChange2Visible = false;

            public CorFSMStateScanSync(CorComponentMachine corComponent)
            : base(corComponent)
            {
                m_sStatus = "ScanSync";
                m_eStatus = CorCmpStatus.EStatus.Stable;
                CorComponentSupervision.GetSingleton().ActivateSupervisonItem(corComponent.m_sUniqueKeepAliveIdSync, true);

            }

            /// <summary>
            /// Keep-alive and ping run on each tick. When part handling is inactive the scan block
            /// is skipped and null is returned even after the interval, so the machine stays in
            /// ScanSync until a ping failure moves it to Offline.
            /// </summary>
            public override CorFSMStateBase eventTick()
            {
                // global component state
                if (m_corComponent.m_timerKeepAliveSync.IsTimeout())
                {
                    m_corComponent.m_timerKeepAliveSync.Restart();
                    CorComponentSupervision.GetSingleton().KeepAliveSupervisonItem(m_corComponent.m_sUniqueKeepAliveIdSync);
                }

                if (m_corComponent.m_timerPingInterval.IsTimeout())
                {
                    m_corComponent.m_timerPingInterval.Restart();

                    if (!m_corComponent.PingOK(m_sIpAddress))
                    {
                        if (++m_corComponent.m_uPingFailedIndicatorCounter >= m_corComponent.m_uPingFailedIndicatorLimit)
                        {
                            return new CorFSMStateOffline(m_corComponent, "Ping failed");
                        }
                    }
                    else
                    {
                        m_corComponent.m_uPingFailedIndicatorCounter = 0;
                    }
                }

                // Component-level timer: leaving and re-entering ScanSync does not restart it.
                if (m_corComponent.m_timerPartIntervalSync.IsTimeout())
                {
                    m_corComponent.m_timerPartIntervalSync.Restart();
                    m_bChange2Visible = true;

                    if (ConfigurationApi.GetSingleton().GetMachineConfiguration(m_corComponent.GetMachineId()).General.PartDataHandlingActive)
                    {
                        // check all items in sync for status changes
                        List<PartItem> PartItems = null;
                        try
                        {
                            // A failure to list sync parts goes to Offline; other exceptions in
                            // this handler are not caught here.
                            PartItems = m_corComponent.m_partsRoleSync.GetPartItems();
                        }
                        catch (Exception e)
                        {
                            m_corComponent.WriteServiceLogStartup(ESeverity.Error, "GetPartItems in scan sync failed: " + Basis.getExceptionDetails(e));
                            return new CorFSMStateOffline(m_corComponent, Basis.getExceptionDetails(e));
                        }


                        foreach (PartItem partItem in PartItems)
                        {
                            if (partItem.IsConsistent() == false)
                            {
                                if (LoggingApi.IsServiceWarningEnabled()) m_corComponent.WriteServiceLog(ESeverity.Warning, "Bad PartItem detect (move to Quarantine): " + partItem.GetDescr());
                                m_corComponent.m_partsRoleSync.MovePartItem2OtherRole(partItem, m_corComponent.m_partsRoleQuarantine, "ScanSync_NotConsistent");
                                m_corComponent.m_partsRoleVisible.RemoveCachedPartItem(partItem);

                            }
                            else
                            {
                                // Consistent parts that sync does not report completed are left
                                // alone and only cached.
                                if (m_corComponent.m_partsRoleSync.IsPartItemCompleted(partItem))
                                {
                                    // Item is completed within visible: check if the right changes for visible are made
                                    // compare cached Item with cache from visible: change status time stamp must be equal on upload
                                    if (m_corComponent.m_partsRoleSync.ComparePartItem(partItem, m_corComponent.m_partsRoleSync.GetCachedPartItem(partItem), m_corComponent.m_partsRoleVisible) == false)
                                    {
                                        // ComparePartItem gets the fresh sync part, sync's cached
                                        // copy from the previous pass and the visible role; a
                                        // false result quarantines the part.
                                        m_corComponent.m_partsRoleSync.MovePartItem2OtherRole(partItem, m_corComponent.m_partsRoleQuarantine, "ScanSync_NotSameDateAsVisible");
                                        m_corComponent.m_partsRoleVisible.RemoveCachedPartItem(partItem);

                                    }
                                    else
                                    {
                                        // A part that matches but is missing from the visible
                                        // cache is quarantined as well.
                                        if (m_corComponent.m_partsRoleVisible.GetCachedPartItem(partItem) == null) // check if the part is in the Hash visible list
                                        {
                                            m_corComponent.m_partsRoleSync.MovePartItem2OtherRole(partItem, m_corComponent.m_partsRoleQuarantine, "ScanSync_NoCacheItem");
                                            m_corComponent.m_partsRoleVisible.RemoveCachedPartItem(partItem);

                                        }

                                    }
                                }

                            }
                            System.Threading.Thread.Sleep(ConfigurationApi.GetSingleton().GetMachineConfiguration(m_corComponent.m_sMachineId).PerformanceTuning.SleepBetweenPartItems_ms);
                        }
                        // The whole list is cached, including parts just moved to quarantine in
                        // this pass.
                        m_corComponent.m_partsRoleSync.CachePartItems(PartItems);

                        if (ConfigurationApi.GetSingleton().GetMachineConfiguration(m_corComponent.GetMachineId()).DataRecorderProperties.Active == true)
                        {
                            // Machine type is read from the attributes on every pass; other types
                            // never enter the recorder state, even with the recorder active.
                            if (m_corComponent.m_cfgMachine.m_machineAttributes.GetItemValue(ECfgItemId.MachineType).GetAsInt() == (int)EMachineType.MIN2_FRG ||
                                m_corComponent.m_cfgMachine.m_machineAttributes.GetItemValue(ECfgItemId.MachineType).GetAsInt() == (int)EMachineType.PHX2_FRG
                                )

                                return new CorFSMStateScanDataRecorder(m_corComponent);
                            else if (m_corComponent.m_cfgMachine.m_machineAttributes.GetItemValue(ECfgItemId.MachineType).GetAsInt() == (int)EMachineType.CC200)
                            {
                                return new CorFSMStateScanDataRecorder(m_corComponent);
                            }
                        }

                        // Reached after the scan for all other machine types, or when the recorder
                        // is not active.
                        return new CorFSMStateScanVisible(m_corComponent);
                    }

                }

                return null;
            }
        }

        /// <summary>
        /// Moves data recorder CSV items from the source role to the destination role, with
        /// separate paths for MIN2_FRG/PHX2_FRG and CC200 machines, then returns to ScanVisible.
        /// </summary>
        public class CorFSMStateScanDataRecorder : CorFSMStateStable
        {

            public CorFSMStateScanDataRecorder(CorComponentMachine corComponent)
            : base(corComponent)
            {
                m_sStatus = "ScanDataRecorder";
                m_eStatus = CorCmpStatus.EStatus.Stable;
                CorComponentSupervision.GetSingleton().ActivateSupervisonItem(corComponent.m_sUniqueKeepAliveIdDataRecorder, true);
            }

            /// <summary>
            /// Filters partItems in place down to the items to move now. With two or more: sort and
            /// keep at most MaxNumberOfFiles4MovingAtOnce, never the one sorting last. With exactly
            /// one: held back until it has been alone for Wait4CSVReadyTime_sec. The wait flag and
            /// timer live on the component, so a wait survives leaving this state.
            /// </summary>
            private void CheckIfCSVReady(List<PartItem> partItems)
            {
                if (partItems.Count >= 2) // its not multithreaded, but for seldom use, copy to new list
                {
                    if (LoggingApi.IsServiceDebugEnabled()) m_corComponent.WriteServiceLog(ESeverity.Debug, "checkIfCSVReady.Count >= 2!");
                    if (m_corComponent.m_bWait4CSVReadyTimerActive)
                    {
                        if (LoggingApi.IsServiceDebugEnabled()) m_corComponent.WriteServiceLog(ESeverity.Debug, "checkIfCSVReady until waiting for timeout!");
                    }
                    // Seeing two or more items ends any pending single-item wait.
                    m_corComponent.m_bWait4CSVReadyTimerActive = false;

                    // Uses PartItem's own ordering; the item held back is whichever sorts last.
                    partItems.Sort();

                    List<PartItem> currentPartItems = new List<PartItem>();
                    uint i = 0;

                    foreach (PartItem item in partItems)
                    {
                        if (LoggingApi.IsServiceDebugEnabled()) m_corComponent.WriteServiceLog(ESeverity.Debug, "F3572.checkIfCSVReady.currentPartItems.Add: " + item.GetFileName() + ", size: " + item.GetFileSize().ToString());
                    }


                    foreach (PartItem item in partItems)
                    {
                        i++;

                        // Example: 5 items with a limit of 3 keep items 1 to 3; 5 items with a
                        // limit of 10 keep 1 to 4; 2 items keep only the first.
                        if (i <= ConfigurationApi.GetSingleton().GetMachineConfiguration(m_corComponent.m_sMachineId).DataRecorderProperties.MaxNumberOfFiles4MovingAtOnce && i <= (partItems.Count - 1))  // don't move the last item ! Maybe it is the current active file to download from injmoldexe !
                        {
                            if (LoggingApi.IsServiceDebugEnabled()) m_corComponent.WriteServiceLog(ESeverity.Debug, "F3572.checkIfCSVReady.oldestPartItems.Add: " + item.GetFileName() + ", size: " + item.GetFileSize().ToString());
                            currentPartItems.Add(item);
                        }
                    }
                    // The caller's list is refilled rather than replaced, so the caller iterates
                    // the filtered result.
                    partItems.Clear();
                    foreach (PartItem item in currentPartItems)
                    {
                        partItems.Add(item);
                    }

                }
                else if (partItems.Count == 1)
                {

                    if (m_corComponent.m_bWait4CSVReadyTimerActive)
                    {
                        // Wait expired with the item still alone: clear the flag and leave the
                        // list as is so the single item is moved.
                        if (m_corComponent.m_timerWait4CSVReady.IsTimeout())
                        {
                            m_corComponent.m_bWait4CSVReadyTimerActive = false;
                            if (LoggingApi.IsServiceDebugEnabled()) m_corComponent.WriteServiceLog(ESeverity.Debug, "checkIfCSVReady.Timeout: " + partItems[0].GetFileName());
                            return; // do the normal copy to sync loop without any limitations
                        }
                        // Still waiting: empty the list so nothing is moved this pass.
                        partItems.Clear();
                    }
                    else  // not active, start it, wait for timeout
                    {

                        if (LoggingApi.IsServiceDebugEnabled()) m_corComponent.WriteServiceLog(ESeverity.Debug, "checkIfCSVReady.Count == 1!");
                        if (LoggingApi.IsServiceDebugEnabled()) m_corComponent.WriteServiceLog(ESeverity.Debug, "checkIfCSVReady.ActivateTimer and wait! ");
                        // First sighting of a lone item starts the wait and moves nothing. With
                        // Wait4CSVReadyTime_sec 30, the item is moved on the first pass at least
                        // 30 s later, unless a second item appeared.
                        m_corComponent.m_bWait4CSVReadyTimerActive = true;
                        m_corComponent.m_timerWait4CSVReady.Restart();
                        partItems.Clear();
                    }

                }
                else
                    if (LoggingApi.IsServiceDebugEnabled()) m_corComponent.WriteServiceLog(ESeverity.Debug, "checkIfCSVReady.Count == 0: ignore!");

            }

            /// <summary>
            /// Each tick: keep-alive and ping, then the branch for the machine type. Leaves for
            /// ScanVisible after one recorder pass, for Offline on failure, and otherwise stays;
            /// machines of any other type stay here until a ping failure.
            /// </summary>
            public override CorFSMStateBase eventTick()
            {
                // global component state
                if (m_corComponent.m_timerKeepAliveDataRecorder.IsTimeout())
                {
                    m_corComponent.m_timerKeepAliveDataRecorder.Restart();
                    CorComponentSupervision.GetSingleton().KeepAliveSupervisonItem(m_corComponent.m_sUniqueKeepAliveIdDataRecorder);
                }
                if (m_corComponent.m_timerPingInterval.IsTimeout())
                {
                    m_corComponent.m_timerPingInterval.Restart();

                    if (!m_corComponent.PingOK(m_sIpAddress))
                    {
                        if (++m_corComponent.m_uPingFailedIndicatorCounter >= m_corComponent.m_uPingFailedIndicatorLimit)
                        {
                            return new CorFSMStateOffline(m_corComponent, "Ping failed");
                        }
                    }
                    else
                    {
                        m_corComponent.m_uPingFailedIndicatorCounter = 0;
                    }
                }


                if (m_corComponent.m_cfgMachine.m_machineAttributes.GetItemValue(ECfgItemId.MachineType).GetAsInt() == (int)EMachineType.MIN2_FRG ||
                    m_corComponent.m_cfgMachine.m_machineAttributes.GetItemValue(ECfgItemId.MachineType).GetAsInt() == (int)EMachineType.PHX2_FRG
                    )
                {

                    // Until this interval passes the state returns null and only keeps alive and
                    // pings.
                    if (m_corComponent.m_timerDataRecorderInterval.IsTimeout())
                    {
                        try
                        {
                            string sCS = "";
                            // sCS receives text used only in the log messages below.
                            int iDataRecorderActive = m_corComponent.m_partsRoleDataRecorderSource.IsDataRecorderActive(out sCS) ? 1 : 0;
                            if (iDataRecorderActive == 1)
                            {
                                // Restarted only when active; while the recorder is inactive the
                                // interval is not restarted here.
                                m_corComponent.m_timerDataRecorderInterval.Restart();

                                // Logs only on a change; the -1 start value makes the first active
                                // reading log.
                                if (m_corComponent.m_iDataRecorderActive_LastState != iDataRecorderActive) // not change from true to false
                                {
                                    m_corComponent.m_iDataRecorderActive_LastState = iDataRecorderActive;

                                    if (LoggingApi.IsServiceWarningEnabled()) m_corComponent.WriteServiceLog(ESeverity.Warning, "DataRecorder is activated: " + sCS);
                                }
                                // Times listing and filtering only, for the debug log.
                                DateTime oStart = DateTime.Now;
                                List<PartItem> copyPartItems = null;

                                try
                                {
                                    copyPartItems = m_corComponent.m_partsRoleDataRecorderSource.GetCSVItems();
                                    // The Count > 0 check keeps the zero-item case out of
                                    // CheckIfCSVReady.
                                    if (copyPartItems.Count > 0)  // multithreaded, software must be started not direct after machine! ;)
                                    {
                                        CheckIfCSVReady(copyPartItems);
                                    }
                                }
                                catch (Exception e)
                                {
                                    m_corComponent.WriteServiceLogStartup(ESeverity.Error, "GetPartItems in scan data recorder failed: " + Basis.getExceptionDetails(e));
                                    return new CorFSMStateOffline(m_corComponent, Basis.getExceptionDetails(e));
                                }

                                DateTime oStop = DateTime.Now;
                                TimeSpan oDiff = oStop - oStart;
                                if (copyPartItems.Count > 0)
                                {
                                    if (LoggingApi.IsServiceDebugEnabled()) m_corComponent.WriteServiceLog(ESeverity.Debug, "eventTick.Time4Calculation ms, ticks: " + oDiff.TotalMilliseconds.ToString() + ", " + oDiff.Ticks.ToString());
                                }
                                // Each remaining item goes to the destination role; consistency
                                // only chooses the reason text.
                                foreach (PartItem partItem in copyPartItems)
                                {
                                    if (partItem.IsConsistent() == false)
                                    {
                                        if (LoggingApi.IsServiceWarningEnabled()) m_corComponent.WriteServiceLog(ESeverity.Warning, "Bad PartItem in data recorder detect (move to data reorder destination): " + partItem.GetDescr());
                                        m_corComponent.m_partsRoleDataRecorderSource.MovePartItem2OtherRole(partItem, m_corComponent.m_partsRoleDataRecorderDest, "ScanDataRecorder_NotConsistent");
                                    }
                                    else
                                    {
                                        m_corComponent.m_partsRoleDataRecorderSource.MovePartItem2OtherRole(partItem, m_corComponent.m_partsRoleDataRecorderDest, "ScanDataReorder_NewItem");
                                    }
                                    // Per-file pause in milliseconds; it blocks this tick.
                                    System.Threading.Thread.Sleep(ConfigurationApi.GetSingleton().GetMachineConfiguration(m_corComponent.m_sMachineId).DataRecorderProperties.SleepBetweenFiles_ms);

                                }
                            }
                            else
                            { // not active 

                                if (m_corComponent.m_iDataRecorderActive_LastState != iDataRecorderActive) // not change from false to false
                                {
                                    m_corComponent.m_iDataRecorderActive_LastState = iDataRecorderActive;
                                    if (LoggingApi.IsServiceWarningEnabled()) m_corComponent.WriteServiceLog(ESeverity.Warning, "DataRecorder is deactivated: " + sCS);
                                }
                            }

                            // Reached whether the recorder was active or not.
                            return new CorFSMStateScanVisible(m_corComponent);
                        }
                        catch (Exception e)
                        {
                            m_corComponent.WriteServiceLogStartup(ESeverity.Error, "GetPartItems in scan data recorder failed: " + Basis.getExceptionDetails(e));
                            return new CorFSMStateOffline(m_corComponent, Basis.getExceptionDetails(e));
                        }

                    }
                }
                else if (m_corComponent.m_cfgMachine.m_machineAttributes.GetItemValue(ECfgItemId.MachineType).GetAsInt() == (int)EMachineType.CC200)
                {
                    // Entered when the check-active interval has passed or the last status is not
                    // Inactive (Unknown or Active), so an active or unknown recorder is looked at
                    // on every tick and an inactive one once per check-active interval.
                    if (m_corComponent.m_timerDataRecorderIntervalCC200_CheckIfActive.IsTimeout() || m_corComponent.m_eCC200DataRecoderActivityStatus != CfgDefines.ECC200DataRecoderActivityStatus.Inactive)
                    {
                        // Restarted on every entry, so after the status turns Inactive the check
                        // interval counts from the last entry.
                        m_corComponent.m_timerDataRecorderIntervalCC200_CheckIfActive.Restart();

                        // The scan itself still waits for the CC200 scan interval.
                        if (m_corComponent.m_timerDataRecorderIntervalCC200.IsTimeout())
                        {
                            try
                            {
                                // Log text for the active case; replaced for the inactive case
                                // below.
                                string sCS = "File " + m_corComponent.m_sCC200DataRecorderActiveFileName + " exist!";
                                List<PartItem> copyPartItems = null;
                                // GetCSVItems updates m_eCC200DataRecoderActivityStatus through
                                // the out argument. The branches below act on this new value, not
                                // on the one tested above.
                                copyPartItems = m_corComponent.m_partsRoleDataRecorderSource.GetCSVItems(out m_corComponent.m_eCC200DataRecoderActivityStatus);

                                if (m_corComponent.m_eCC200DataRecoderActivityStatus == CfgDefines.ECC200DataRecoderActivityStatus.Active)
                                {
                                    // there are two timeouts: 1. scan activity of cc200 data recoder file
                                    // 2. scan interval of datarecorders
                                    // new: after successfull activity check, the datarecorder timeout is restartet 

                                    m_corComponent.m_timerDataRecorderIntervalCC200.Restart();

                                    // Logs once per status change, not on every scan.
                                    if (m_corComponent.m_eCC200DataRecoderActivityStatus_LastState != m_corComponent.m_eCC200DataRecoderActivityStatus) // don't log multible times
                                    {
                                        m_corComponent.m_eCC200DataRecoderActivityStatus_LastState = m_corComponent.m_eCC200DataRecoderActivityStatus;
                                        if (LoggingApi.IsServiceWarningEnabled()) m_corComponent.WriteServiceLog(ESeverity.Warning, "DataRecorder is activated: " + sCS);
                                    }
                                    DateTime oStart = DateTime.Now;
                                    if (copyPartItems.Count > 0)  // multithreaded, software must be started not direct after machine! ;)
                                    {
                                        CheckIfCSVReady(copyPartItems);
                                    }

                                    DateTime oStop = DateTime.Now;
                                    TimeSpan oDiff = oStop - oStart;
                                    if (copyPartItems.Count > 0)
                                    {
                                        if (LoggingApi.IsServiceDebugEnabled()) m_corComponent.WriteServiceLog(ESeverity.Debug, "eventTick.Time4Calculation ms, ticks: " + oDiff.TotalMilliseconds.ToString() + ", " + oDiff.Ticks.ToString());
                                    }
                                    // Same move rule as the MIN2_FRG/PHX2_FRG branch: each item
                                    // goes to the destination, consistency only sets the reason.
                                    foreach (PartItem partItem in copyPartItems)
                                    {
                                        if (partItem.IsConsistent() == false)
                                        {
                                            if (LoggingApi.IsServiceWarningEnabled()) m_corComponent.WriteServiceLog(ESeverity.Warning, "Bad PartItem in data recorder detect (move to data reorder destination): " + partItem.GetDescr());
                                            m_corComponent.m_partsRoleDataRecorderSource.MovePartItem2OtherRole(partItem, m_corComponent.m_partsRoleDataRecorderDest, "ScanDataRecorder_NotConsistent");
                                        }
                                        else
                                        {
                                            m_corComponent.m_partsRoleDataRecorderSource.MovePartItem2OtherRole(partItem, m_corComponent.m_partsRoleDataRecorderDest, "ScanDataReorder_NewItem");
                                        }
                                        System.Threading.Thread.Sleep(ConfigurationApi.GetSingleton().GetMachineConfiguration(m_corComponent.m_sMachineId).DataRecorderProperties.SleepBetweenFiles_ms);

                                    }
                                }
                                else
                                { // not active 
                                    // Any status other than Active, Unknown included, restarts the
                                    // check timer; the scan interval timer is left as is.
                                    m_corComponent.m_timerDataRecorderIntervalCC200_CheckIfActive.Restart();
                                    if (m_corComponent.m_eCC200DataRecoderActivityStatus_LastState != m_corComponent.m_eCC200DataRecoderActivityStatus) // don't log multible times
                                    {
                                        m_corComponent.m_eCC200DataRecoderActivityStatus_LastState = m_corComponent.m_eCC200DataRecoderActivityStatus;
                                        // Overwrites the active-case text only when a deactivation
                                        // is about to be logged.
                                        sCS = "File " + m_corComponent.m_sCC200DataRecorderActiveFileName + " not exist!";

                                        if (LoggingApi.IsServiceWarningEnabled()) m_corComponent.WriteServiceLog(ESeverity.Warning, "DataRecorder is deactivated: " + sCS);
                                    }
                                }

                                // After any CC200 scan, active or not, return to ScanVisible.
                                return new CorFSMStateScanVisible(m_corComponent);

                            }
                            catch (Exception e)
                            {
                                m_corComponent.WriteServiceLogStartup(ESeverity.Error, "GetPartItems in scan data recorder failed: " + Basis.getExceptionDetails(e));
                                return new CorFSMStateOffline(m_corComponent, Basis.getExceptionDetails(e));
                            }

                        }
                    }
                    // Reached when no scan ran this tick; an Active or Unknown recorder falls
                    // through to null and stays until the scan interval passes.
                    if (m_corComponent.m_eCC200DataRecoderActivityStatus == CfgDefines.ECC200DataRecoderActivityStatus.Inactive)
                    {
                        return new CorFSMStateScanVisible(m_corComponent); // if not active, go to scan visible, to check state changes
                    }
                }


                // Stay in this state: reached on waiting ticks and for machine types handled by
                // neither branch.
                return null;
            }

        }

    }
}
