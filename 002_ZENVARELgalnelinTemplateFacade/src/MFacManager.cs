/*
 * Sets up the EMS folder and station for the core, and exposes a small management surface over a
 * CorComponentSystem. The constructor fills the process-wide CfgStartOptions singleton, either
 * from the caller or from the machine configuration. It then keeps a cleaned copy of the path and
 * creates the core system. Status queries, the start/stop thread calls, machine iteration and
 * machine state are forwarded to that core system. Most other members do nothing or return fixed
 * values, so their settings are not kept and their readings do not change.
 */
using System.Collections.Generic;
using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.Logging;
using ZENVAREL.galnelin.Template.Core;
using ZENVAREL.galnelin.Template.ConfigurationApp;

// ReSharper disable once CheckNamespace
namespace ZENVAREL.galnelin.Template.Facade
{
    /// <summary>
    /// Both diag getters return the same instance, and nothing here assigns its fields, so m_sText
    /// and m_sStatus stay null.
    /// </summary>
    public class MFacDiagInfo
    {
        public string m_sText;
        public string m_sStatus;

        public MFacDiagInfo()
        {
        }
    }


    public class MFacManager : Basis
    {
        // References
        protected CorComponentSystem m_corSystem = null;

        protected string m_sEmsPath;
        protected string m_sStationId;
        protected Zenvarel.Milan.Configuration.CfgConfiguration m_configuration;
        protected MFacDiagInfo m_diagInfo = new MFacDiagInfo();

        public MFacManager(string sVersion) : this(null, null, sVersion)
        {
        } // MFacManager

        /// <summary>
        /// Takes the EMS path and station from the caller (e.g. its command line) instead of the
        /// configuration, so that the caller and the core work on the same EMS folder.
        /// </summary>
        public MFacManager(string sEmsPath, string sStationId, string sVersion) : base(LoggingApi.LOG_SYSTEM, "System Manager",
            LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL)
        {
            // The station is taken from the caller only when a path is given, so a non-null path
            // with a null station stores a null station. The one-argument constructor passes null
            // and so always reads both values from the configuration.
            if (sEmsPath != null)
            {
                // The singleton is shared by the process; IsXFiRemoteControlEnabled later reads
                // the path back from here, not from the cleaned m_sEmsPath.
                CfgStartOptions.GetSingleton().EmsPath = sEmsPath;
                CfgStartOptions.GetSingleton().StationId = sStationId;
            }
            else
            {
                var sApplicationPath = System.AppDomain.CurrentDomain.BaseDirectory;
                // Quotes around EmsRoot are dropped first. A relative EmsRoot resolves against the
                // application base directory, so "ems" under "d:\app\" gives "d:\app\ems".
                string sEmsRoot = ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).General.EmsRoot.Trim('"');
                // A rooted value such as "c:\ems" is used as is; anything else is combined with
                // the base directory.
                if (System.IO.Path.IsPathRooted(sEmsRoot))
                {
                    CfgStartOptions.GetSingleton().EmsPath = sEmsRoot;
                }
                else
                {
                    //combine AppPath with EmsRoot
                    CfgStartOptions.GetSingleton().EmsPath = System.IO.Path.Combine(sApplicationPath, sEmsRoot);
                }
                // The station comes from the same MACHINE_ID_ALL configuration as the path.
                CfgStartOptions.GetSingleton().StationId = ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).General.StationId;
            }


            // Both branches meet here by reading back from the singleton, so the fields always
            // reflect what was stored.
            m_sEmsPath = CfgStartOptions.GetSingleton().EmsPath;
            m_sStationId = CfgStartOptions.GetSingleton().StationId;

            // One quote is stripped from each end and a trailing backslash is ensured, so
            // "\"d:\ems\"" becomes "d:\ems\". Only this copy is cleaned; the start options keep
            // the value they were given.
            if (m_sEmsPath.EndsWith("\""))
            {
                // Remove the last character, if a quote
                m_sEmsPath = m_sEmsPath.Remove(m_sEmsPath.Length - 1);
            }

            // This runs after the end check, so a value that is just one quote character becomes
            // "" and then "\" at the next step.
            if (m_sEmsPath.StartsWith("\""))
            {
                // Remove the first character, if a quote
                m_sEmsPath = m_sEmsPath.Remove(0, 1);
            }

            // A trailing backslash lets callers append file names directly, e.g. "c:\ems" gives
            // "c:\ems\".
            if (!m_sEmsPath.EndsWith(@"\"))
            {
                m_sEmsPath += @"\";
            }

            // Each manager creates its own core system, and sVersion is passed only to it.
            m_corSystem = new CorComponentSystem(sVersion);
        } // MFacManager

        /// <summary>
        /// Returns null when there is no core system, so callers must handle null as well as a
        /// list.
        /// </summary>
        public List<CorCmpStatus> GetSystemsStatusOverview()
        {
            if (m_corSystem != null)
            {
                return m_corSystem.GetSystemsStatusOverview();
            }

            return null;
        }

        public List<CorCmpStatus> GetMachinesStatusOverview()
        {
            if (m_corSystem != null)
            {
                return m_corSystem.GetMachinesStatusOverview();
            }

            return null;
        }

        public void WriteLog(ESeverity eSev, string sDescription)
        {
            // GetType().Name gives the runtime class name, so a derived manager logs under its own
            // name.
            WriteLog(eSev, LoggingApi.LOG_SYSTEM, GetType().Name,
                LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL, sDescription);
        } // WriteLog

        public void WriteLog(ESeverity eSev, string sMachineId, string sComponent, string sType, string sState,
            string sDescription)
        {
            LoggingApi.WriteServiceLog(eSev, sMachineId, sComponent, sType, sState, sDescription);
        } // WriteLog

        public void Start()
        {
            m_corSystem.StartThread();
        } // Start

        /// <summary>
        /// Waits up to 20 s for the threads to end, as FacadeService.Stop does, so that a Start
        /// right after it does not start the core while the old threads still run.
        /// </summary>
        public void Stop()
        {
            // StopThread only asks the threads to end; the loop below polls every 100 ms until
            // they report stopped or the timer expires.
            m_corSystem.StopThread();
            Timer timer = new Timer(20000);
            // After the timeout the method returns silently even if the threads still run;
            // IsStopped tells which case happened.
            while (!m_corSystem.IsThreadStopped() && !timer.IsTimeout())
            {
                System.Threading.Thread.Sleep(100);
            }
        } // Stop

        public bool IsStopped()
        {
            return m_corSystem.IsThreadStopped();
        } // IsStopped

        public bool IsStarted()
        {
            if (m_corSystem != null)
            {
                return m_corSystem.IsThreadStarted();
            }

            return false;
        } // IsStarted

        public bool IsPriorityClassHigh()
        {
            return false;
        } // IsPriorityClassHigh

        /// <summary>
        /// The general setting XFI_REMOTE_CONTROL_ENABLED of the EMS folder.
        /// </summary>
        public bool IsXFiRemoteControlEnabled()
        {
            // Reads the path stored in CfgStartOptions, which may still carry the quotes that the
            // constructor strips from m_sEmsPath.
            return Zenvarel.Milan.Configuration.CfgConfiguration.GetSingleton(CfgStartOptions.GetSingleton().EmsPath).GetGeneralAttributes()
                .GetItemValue(Zenvarel.Milan.Configuration.ECfgItemId.gen_bXFiRemoteControlEnabled).GetAsBool();
        } // IsXFiRemoteControlEnabled

        /// <summary>
        /// First file that matches the wildcard pattern (e.g. "c:\ems\XFiLog.M1.??????"), or ""
        /// when there is none or the folder is missing.
        /// </summary>
        public string FindFile(string sPathWithWildcards)
        {
            // Wildcards may appear only in the file name part. A pattern without a directory part
            // gives "", and Directory.Exists("") is false, so the result is "".
            string sDirectory = System.IO.Path.GetDirectoryName(sPathWithWildcards);
            if (!System.IO.Directory.Exists(sDirectory))
            {
                return "";
            }
            // The order of the returned files is not defined by .NET, so with several matches
            // "first" is whichever the file system lists first.
            string[] saFiles = System.IO.Directory.GetFiles(sDirectory, System.IO.Path.GetFileName(sPathWithWildcards));
            return saFiles.Length > 0 ? saFiles[0] : "";
        } // FindFile

        public MFacLogListener GetLogListener()
        {
            // Every call creates a new listener, which registers itself with LoggingApi, so each
            // call adds one more registered listener with its own queue.
            return new MFacLogListener();
        } // GetLogListener

        public bool IsFinished()
        {
            return true;
        }

        /// <summary>
        /// These machine setters do nothing, and the matching getters return fixed values, so a
        /// setting made here is never read back.
        /// </summary>
        public void SetMachineTestEnabled(string sMachineId, ECfgLayer eLayer)
        {
        }

        public void SetMachineEnabled(string sMachineId, bool bIsEnabled)
        {
        }

        public void SetMachineTestEnabledConf(string sMachineId, ECfgLayer eLayer)
        {
        }

        public void SetMachineEnabledConf(string sMachineId, bool bIsEnabled)
        {
        }

        /// <summary>
        /// The same layer is returned for every machine id, whether it exists or not.
        /// </summary>
        public ECfgLayer GetTestEnabledConf(string sMachineId)
        {
            return ECfgLayer.ECfgLayerAll;
        }

        public bool GetMachineEnabledConf(string sMachineId)
        {
            return false;
        }


        /// <summary>
        /// Call GetFirstMachineId before GetNextMachineId. Both forward to the core system, and the
        /// manager keeps no position of its own.
        /// </summary>
        public string GetFirstMachineId()
        {
            return m_corSystem.GetFirstMachineId();
        }

        public string GetNextMachineId()
        {
            return m_corSystem.GetNextMachineId();
        }

        public string GetMachineName(string sMachineId)
        {
            return m_corSystem.GetMachineName(sMachineId);
        }

        public void UpdateIniFiles(string sMachineId)
        {
        }

        /// <summary>
        /// Readiness is always reported as true, for any machine id and for the system as a whole.
        /// </summary>
        public bool IsReady(string sMachineId)
        {
            return true;
        }

        public bool IsReady()
        {
            return true;
        }

        /// <summary>
        /// The handle, object and queue counters below are fixed at zero.
        /// </summary>
        public int GetUsedHandles()
        {
            return 0;
        }

        public int GetMaxHandles()
        {
            return 0;
        }

        public ulong GetObjectIdCounter()
        {
            return 0;
        }

        public ulong GetObjectCounter()
        {
            return 0;
        }

        public uint GetNumberOfQueueOverrunWaits()
        {
            return 0;
        }

        public uint GetNumberOfQueueOverrunLosts()
        {
            return 0;
        }

        public uint GetNumberOfQueueAttentions()
        {
            return 0;
        }

        /// <summary>
        /// The test switches are ignored, and their Conf getters always return false.
        /// </summary>
        public void SetSupervisionTestEnabled(bool bEnable)
        {
        }

        public void SetSupervisionTestEnabledConf(bool bEnable)
        {
        }

        public bool GetSupervisionTestEnabledConf()
        {
            return false;
        }

        public void SetSupercomTestEnabled(bool bEnable)
        {
        }

        public void SetSupercomTestEnabledConf(bool bEnable)
        {
        }

        public bool GetSupercomTestEnabledConf()
        {
            return false;
        }


        public void SetC2kStartupTestEnabled(bool bEnable)
        {
        }

        public void SetC2kStartupTestEnabledConf(bool bEnable)
        {
        }

        public bool GetC2kStartupTestEnabledConf()
        {
            return false;
        }

        public void SetPingTestEnabled(bool bEnable)
        {
        }

        public void SetPingTestEnabledConf(bool bEnable)
        {
        }

        public bool GetPingTestEnabledConf()
        {
            return false;
        }

        public void SetLog2ViewEnabled(bool bEnable)
        {
        }

        /// <summary>
        /// Only the machine state and name queries reach the core system here; the online state
        /// below is fixed at 0.
        /// </summary>
        public ECfgMachineState GetMachineState(string sMachineId)
        {
            return m_corSystem.GetMachineState(sMachineId);
        }

        public int GetMachinesOnlineState()
        {
            return 0;
        }

        /// <summary>
        /// Always 1, independent of any configuration.
        /// </summary>
        public uint GetLoggingTimeSec()
        {
            return 1;
        }

        // Diag functions
        public string GetThreadDiagInfoText()
        {
            return "";
        }

        public string GetThreadDiagInfoStatus()
        {
            return "";
        }

        /// <summary>
        /// Returns the shared m_diagInfo, so a change made through this reference is also seen
        /// through GetLayerObjectsDiagInfo.
        /// </summary>
        public MFacDiagInfo GetThreadDiagInfo()
        {
            return m_diagInfo;
        }

        public string GetThreadDiagHeader()
        {
            return "";
        }

        /// <summary>
        /// Both diag switches report false, and the text, status and header getters return "".
        /// </summary>
        public bool IsThreadDiagEnabled()
        {
            return false;
        }

        public string GetLayerObjectsDiagInfoText()
        {
            return "";
        }

        public string GetLayerObjectsDiagInfoStatus()
        {
            return "";
        }

        public MFacDiagInfo GetLayerObjectsDiagInfo()
        {
            return m_diagInfo;
        }

        public string GetLayerObjectsDiagHeader()
        {
            return "";
        }

        public bool IsLayerObjectsDiagEnabled()
        {
            return false;
        }

        public string GetDescrOfLastAttention()
        {
            return "";
        }
    }
}
