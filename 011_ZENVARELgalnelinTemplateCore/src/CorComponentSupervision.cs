/*
 * Runs a single supervision component that keeps a list of items, each with a string id, which
 * other code registers, activates and keeps alive through the public methods under a shared lock.
 * On each tick of its timer the component drives a small state machine: Init waits out a
 * configured start delay, then a scanning state periodically checks every item's keep-alive and
 * writes an alive file only when no activated item has failed. After each tick, queued requests
 * and then responses from the base component are passed to the current state. Any non-null state
 * returned replaces the current one.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.Core;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Logging;

namespace ZENVAREL.galnelin.Template.Core
{
    public class CorComponentSupervision : CorComponent
    {
        /// <summary>
        /// Guards creation of the singleton, so concurrent first calls to GetSingleton build only
        /// one instance.
        /// </summary>
        protected static object static_lockThisSupervision = new object();
        private static CorComponentSupervision m_corComponentSupervision = null;
        /// <summary>
        /// Returns the one instance and creates it on first use; the constructor is private, so
        /// this is the only way to get it.
        /// </summary>
        public static CorComponentSupervision GetSingleton()
        {
            lock (static_lockThisSupervision)
            {
                if (null == m_corComponentSupervision)
                {
                    m_corComponentSupervision = new CorComponentSupervision();
                }
                return m_corComponentSupervision;
            }
        }

        /*-----------------------------------------------------------------------------*/
        // variables
        //
        /*-----------------------------------------------------------------------------*/
        protected Timer m_tickTimer = null;
        /// <summary>
        /// Current state of the machine; it stays null until RunStartup runs, which is why
        /// GetCmpStatus and GetCorStatus check it.
        /// </summary>
        protected CorFSMStateBase m_corFSMState = null;
        /// <summary>
        /// Registered supervision items, at most one per id because RegisterSupervisionItem ignores
        /// duplicates. Every access in this file, including the scan in
        /// CorFSMStateScanSupervisionItems, holds the inherited m_lockThis.
        /// </summary>
        protected List<CorCmpSupersionItem> m_requestList = new List<CorCmpSupersionItem>();       // contains the request list for starting xfi
        protected object m_lockThisSupervision = new object();

        /*-----------------------------------------------------------------------------*/
        // constructors
        //
        /*-----------------------------------------------------------------------------*/
        private CorComponentSupervision()
            : base(LoggingApi.LOG_SUPERVISION)
        {
            // The tick period is read once from the configuration shared by all machines, so
            // RunCyclic steps the state machine at most once per period.
            m_tickTimer = new Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).PerformanceTuning.ComponentTickSolution_ms));
        }

        /*-----------------------------------------------------------------------------*/
        //  public methods
        //
        /*-----------------------------------------------------------------------------*/
        public override CorCmpStatus GetCmpStatus()
        {
            // Before RunStartup has set a state, the status falls back to Init with empty text and
            // an empty machine id; after that, status and text come from the current state.
            String sMachineId = m_sMachineId;
            if (null != m_corFSMState)
            {
                // Create CorCmpStatus object
                CorCmpStatus status = new CorCmpStatus(CorCmpStatus.EStatusType.Machine,
                                                       m_corFSMState.GetStatus(),
                                                       m_corFSMState.GetStatusText(),
                                                       sMachineId,
                                                       "",
                                                       "",
                                                       DateTime.MinValue);
                return status;
            }
            else
            {
                CorCmpStatus status = new CorCmpStatus(CorCmpStatus.EStatusType.Machine,
                                                       CorCmpStatus.EStatus.Init,
                                                       "",
                                                       "",
                                                       "",
                                                       "",
                                                       DateTime.MinValue);
                return status;
            }
        }

        public CorStatus GetCorStatus()
        {
            // Returns null until a state exists; otherwise it returns the current state's text and
            // this machine's configuration as a string.
            if (null != m_corFSMState)
            {
                return new CorStatus(m_sMachineId,
                                     m_corFSMState.GetStatusText(),
                                     "",
                                     "",
                                     "",
                                     ConfigurationApi.GetSingleton().GetMachineConfigurationAsString(m_sMachineId));
            }
            else
                return null;
        }

        /*-----------------------------------------------------------------------------*/
        //  protected methods
        //
        /*-----------------------------------------------------------------------------*/
        override protected void RunStartup()
        {
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "RunStartup entered");
            // Every run begins in Init, which holds for the configured start delay before scanning
            // starts.
            changeState(new CorFSMStateInit(this));
        }

        override protected void RunCyclic()
        {
            // RunCyclic relies on RunStartup having set a state, because m_corFSMState is used
            // without a check. Work happens only when the tick timer expires, and the timer is
            // restarted first so the next period counts from this tick.
            if (m_tickTimer.IsTimeout())
            {
                m_tickTimer.Restart();

                // Each event's result goes through changeState, which ignores null, so a state
                // that returns null stays current.
                changeState(m_corFSMState.eventTick());

                // Drains queued requests one at a time. GetMyRequest returns null both when the
                // queue is empty and when the next request is not a machine request, and either
                // case ends the loop for this tick.
                for (CorCmpMessageRequestMachine request = GetMyRequest(); null != request; request = GetMyRequest())
                {
                    changeState(m_corFSMState.eventRequest(request));
                }

                // Responses are handled only after all requests. GetMyResponse uses a direct cast,
                // unlike GetMyRequest, so only null or machine responses are expected here.
                for (CorCmpMessageResponseMachine response = GetMyResponse(); null != response; response = GetMyResponse())
                {
                    changeState(m_corFSMState.eventResponse(response));
                }
            }
        }

        override protected void RunShutdown()
        {
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "RunShutdown entered");
        }


        /*-----------------------------------------------------------------------------*/
        //  protected methods
        //
        /*-----------------------------------------------------------------------------*/
        protected CorCmpMessageResponseMachine GetMyResponse()
        {
            // A null from GetResponse passes through the cast as null, which ends the response
            // loop in RunCyclic.
            return (CorCmpMessageResponseMachine)GetResponse();
        }

        protected CorCmpMessageRequestMachine GetMyRequest()
        {
            Object request = GetRequest();
            if (null != request)
            {
                // A request of any other type is not passed on, and the caller gets null.
                if (typeof(CorCmpMessageRequestMachine).IsInstanceOfType(request))
                {
                    return (CorCmpMessageRequestMachine)request;
                }
                else
                {
                    return null;
                }
            }
            else
                return null;
        }

        /*-----------------------------------------------------------------------------*/
        //  REGISTER SUPERVISON ITEM
        //
        /*-----------------------------------------------------------------------------*/
        public void RegisterSupervisionItem(string sUniqueItemId)
        {
            // Items match by id, so the temporary item built here finds an existing entry with the
            // same id. A duplicate is only logged, and the list keeps the original item with its
            // timer and activation state.
            lock (m_lockThis)
            {
                if (m_requestList.Contains(new CorCmpSupersionItem(sUniqueItemId)))
                {
                    if (LoggingApi.IsServiceWarningEnabled()) WriteServiceLog(ESeverity.Warning, "F3555.RegisterSupervisionItem: Duplicate sUniqueItemId, ignore: " + sUniqueItemId);
                }
                else
                {
                    if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "F3555.RegisterSupervisionItem: Add sUniqueItemId as xfi startup request: " + sUniqueItemId);
                    // A new item starts deactivated with a fresh keep-alive timer, so it cannot
                    // fail a scan until ActivateSupervisonItem turns it on.
                    m_requestList.Add(new CorCmpSupersionItem(sUniqueItemId));
                    if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "F3555.RegisterSupervisionItem: Length of request list: " + m_requestList.Count.ToString());
                }
            }
        }

        /*-----------------------------------------------------------------------------*/
        //  UNREGISTER SUPERVISON ITEM
        //
        /*-----------------------------------------------------------------------------*/
        public void UnregisterSupervisonItem(string sUniqueItemId)
        {
            lock (m_lockThis)
            {
                // Remove uses the same id-based equality, so the stored item is dropped even
                // though a new instance is passed; an unknown id is only logged at debug level.
                if (m_requestList.Contains(new CorCmpSupersionItem(sUniqueItemId)))
                {
                    if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "F3555.UnregisterSupervisonItem: Startup for sUniqueItemId allowed: " + sUniqueItemId);
                    m_requestList.Remove(new CorCmpSupersionItem(sUniqueItemId));
                    if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "F3555.UnregisterSupervisonItem: Length of request list: " + m_requestList.Count.ToString());
                }
                else
                {
                    if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "F3555.UnregisterSupervisonItem: SupervisionItem not found: " + sUniqueItemId);
                }
            }
        }

        /*-----------------------------------------------------------------------------*/
        //  KEEP ALIVE SUPERVISON ITEM
        //
        /*-----------------------------------------------------------------------------*/
        public void KeepAliveSupervisonItem(string sUniqueItemId)
        {
            lock (m_lockThis)
            {
                // A keep-alive for an unknown id only logs a warning; it does not register the
                // item.
                if (m_requestList.Contains(new CorCmpSupersionItem(sUniqueItemId)))
                {
                    int index = m_requestList.IndexOf(new CorCmpSupersionItem(sUniqueItemId));
                    CorCmpSupersionItem item = m_requestList[index];
                    // Restarts this item's timer and clears its failure count, so it passes the
                    // scans that follow until the timeout elapses again.
                    item.DoKeepAlive();
                }
                else
                {
                    if (LoggingApi.IsServiceWarningEnabled()) WriteServiceLog(ESeverity.Warning, "F3555.KeepAliveSupervisonItem: SupervisionItem not found: " + sUniqueItemId);
                }
            }
        }

        /*-----------------------------------------------------------------------------*/
        //  ACTIVATE SUPERVISON ITEM
        //
        /*-----------------------------------------------------------------------------*/
        public void ActivateSupervisonItem(string sUniqueItemId, bool bActivate)
        {
            lock (m_lockThis)
            {
                if (m_requestList.Contains(new CorCmpSupersionItem(sUniqueItemId)))
                {
                    int index = m_requestList.IndexOf(new CorCmpSupersionItem(sUniqueItemId));
                    CorCmpSupersionItem item = m_requestList[index];

                    // True only when bActivate differs from the current flag, so the debug lines
                    // below are written only on an actual change. The flag is assigned in both
                    // cases, and repeated calls with the same value write nothing.
                    bool bWasActive = (item.Activated != bActivate);

                    item.Activated = bActivate;

                    if (bWasActive)
                    {
                        if (bActivate)
                        {
                            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "F3555.ActivateSupervisonItem: Item found and activate supervision: " + sUniqueItemId);
                        }
                        else
                        {
                            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "F3555.ActivateSupervisonItem: Item found and deactivate supervision: " + sUniqueItemId);
                        }
                    }
                }
                else
                {
                    if (LoggingApi.IsServiceWarningEnabled()) WriteServiceLog(ESeverity.Warning, "F3555.ActivateSupervisonItem: SupervisionItem not found: " + sUniqueItemId);
                }
            }
        }

        public bool IsActivatedSupervisonItem(string sUniqueItemId)
        {
            lock (m_lockThis)
            {
                // An unknown id logs a warning and falls through to return false, the same answer
                // a registered but inactive item gives.
                if (m_requestList.Contains(new CorCmpSupersionItem(sUniqueItemId)))
                {
                    int index = m_requestList.IndexOf(new CorCmpSupersionItem(sUniqueItemId));
                    CorCmpSupersionItem item = m_requestList[index];
                    return item.Activated;
                }
                if (LoggingApi.IsServiceWarningEnabled()) WriteServiceLog(ESeverity.Warning, "F3555.IsActivatedSupervisonItem: SupervisionItem not found: " + sUniqueItemId);
            }

            return false;
        }

        /*-----------------------------------------------------------------------------*/
        //  WRITE ALIVE FILE
        //
        /*-----------------------------------------------------------------------------*/
        public void WriteAliveFile()
        {
            try
            {
                if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "F3555.WriteAliveFile!");
                // The file is created in m_sEmsPath and overwritten on each call with the current
                // local time. When called from the scan state, it shows the last scan in which no
                // activated item had failed.
                string sFullPath = Path.Combine(m_sEmsPath, "SynchronizerAlive.txt");

                using (StreamWriter sw = new StreamWriter(sFullPath))
                {
                    sw.Write(DateTime.Now.ToString());
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, such as a missing directory or a locked file, is logged as a
                // warning and swallowed, so the scan carries on.
                if (LoggingApi.IsServiceWarningEnabled()) WriteServiceLog(ESeverity.Warning, "F3555.WriteAliveFile: Failed with: " + ex.Message);
            }
        }

        /*-----------------------------------------------------------------------------*/
        //  protected methods
        //
        /*-----------------------------------------------------------------------------*/
        protected void changeState(CorFSMStateBase newState)
        {
            // A null newState is the event handlers' "no change" result and leaves the state as it
            // is. The text "null" is logged as the old state only on the first change, made from
            // RunStartup.
            string sState = "null";

            if (null != newState)
            {
                // Debug log
                if (null != m_corFSMState)
                {
                    sState = m_corFSMState.GetType().Name;
                }
                if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "State change " + sState + " -> " + newState.GetType().Name);

                // Change state
                m_corFSMState = newState;
                // The component name becomes the class name and the state name joined by a dot,
                // for example "CorComponentSupervision.CorFSMStateInit".
                m_sComponent = this.GetType().Name + "." + m_corFSMState.GetType().Name;
            }
        }

        /*-----------------------------------------------------------------------------*/
        //  state FSM base
        //
        /*-----------------------------------------------------------------------------*/
        public abstract class CorFSMStateBase
        {
            /// <summary>
            /// Reference to the owning component, which gives states access to its item list, its
            /// lock and its logging.
            /// </summary>
            protected CorComponentSupervision m_corComponent;
            protected Timer m_timerSupervisionInterval;
            protected string m_sStatus = "Init";
            protected CorCmpStatus.EStatus m_eStatus = CorCmpStatus.EStatus.Init;

            protected CorFSMStateBase(CorComponentSupervision corComponent)
            {
                m_corComponent = corComponent;
            }

            public string GetStatusText()
            {
                return m_sStatus;
            }

            public CorCmpStatus.EStatus GetStatus()
            {
                return m_eStatus;
            }

            /// <summary>
            /// The default handlers return null, which means stay in this state; subclasses
            /// override only the events they react to.
            /// </summary>
            public virtual CorFSMStateBase eventTick()
            {
                return null;
            }

            public virtual CorFSMStateBase eventRequest(CorCmpMessageRequestMachine req)
            {
                return null;
            }

            public virtual CorFSMStateBase eventResponse(CorCmpMessageResponseMachine rsp)
            {
                return null;
            }
        }

        /*-----------------------------------------------------------------------------*/
        //  state FSM_Init
        //
        /*-----------------------------------------------------------------------------*/
        public class CorFSMStateInit : CorFSMStateBase
        {
            protected Timer m_timerStartWaiting;
            public CorFSMStateInit(CorComponentSupervision corComponent) : base(corComponent)
            {
                m_sStatus = "Init";
                m_eStatus = CorCmpStatus.EStatus.Init;
                // The start delay comes from this machine's configuration in seconds, multiplied
                // by 1000. The timer is never restarted, so the first tick after it expires moves
                // to scanning.
                m_timerStartWaiting = new Timer(ConfigurationApi.GetSingleton().GetMachineConfiguration(corComponent.GetMachineId()).ApplicationTiming.WaitStart_sec*1000);
            }

            public override CorFSMStateBase eventTick()
            {
                if (m_timerStartWaiting.IsTimeout())
                {
                    return new CorFSMStateScanSupervisionItems(m_corComponent);
                }
                else
                    return null;
            }

            /// <summary>
            /// Requests fall through to the base handler and are ignored as well.
            /// </summary>
            public override CorFSMStateBase eventResponse(CorCmpMessageResponseMachine rsp)
            {
                // Discard all responses
                return null;
            }
        }

        /*-----------------------------------------------------------------------------*/
        //  state FSM_ScanSupervisionItems
        //
        /*-----------------------------------------------------------------------------*/
        public class CorFSMStateScanSupervisionItems : CorFSMStateBase
        {
            protected Timer m_timerScanSupervisionItems = null;
            public CorFSMStateScanSupervisionItems(CorComponentSupervision corComponent) : base(corComponent)
            {
                m_sStatus = "SupervisionItems";
                m_eStatus = CorCmpStatus.EStatus.Stable;
                // Scans run at this machine's configured interval in seconds, multiplied by 1000;
                // entering this state marks the component Stable.
                m_timerScanSupervisionItems = new Timer(ConfigurationApi.GetSingleton().GetMachineConfiguration(corComponent.GetMachineId()).ApplicationTiming.SupervisionItemsScanInterval_sec * 1000);
            }
            public override CorFSMStateBase eventTick()
            {
                if (m_timerScanSupervisionItems.IsTimeout())
                {
                    m_timerScanSupervisionItems.Restart();

                    // find failed! items
                    bool bAliveOk = true;
                    // Takes the component's m_lockThis, the same lock the register, activate and
                    // keep-alive methods use, so the list cannot change during the loop.
                    lock (m_corComponent.m_lockThis)
                    {
                        foreach (CorCmpSupersionItem item in m_corComponent.m_requestList)
                        {
                            // IsKeepAliveFailed runs before the Activated check, so inactive items
                            // also add to their failure count on every scan after a timeout, and
                            // an item activated later may be reported as failed on its first scan.
                            // Example: without a keep-alive, the first three scans that find the
                            // timer expired count 1, 2 and 3, and the third reports failure.
                            if (item.IsKeepAliveFailed() && item.Activated == true)
                            {
                                // The loop does not stop at the first failure, so every failed
                                // activated item is logged.
                                bAliveOk = false;
                                if (LoggingApi.IsServiceWarningEnabled()) m_corComponent.WriteServiceLog(ESeverity.Warning, "F3555.ScanSupervisionItems: KeepAliveFailed: " + item.UniqueItemId);
                            }
                        }
                    }

                    // The alive file is written only when no activated item has failed; one
                    // failing item stops updates until it sends a keep-alive again.
                    if(bAliveOk)
                    {
                        m_corComponent.WriteAliveFile();
                    }
                }
                // The scan state never returns a new state, so it stays current for the rest of
                // the run.
                return null;
            }
        }
    }
}
