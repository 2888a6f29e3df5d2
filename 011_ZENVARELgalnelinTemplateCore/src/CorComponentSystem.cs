/*
 * Runs the system-level component. At startup it waits out a boot delay, builds the machine
 * configuration, creates one CorComponentMachine per enabled machine, and starts their threads and
 * then the supervision singleton. After that, each RunCyclic tick feeds a small state machine:
 * first a tick event, then every queued system request, then every queued response. Each state
 * returns a follow-up state, or null to stay where it is. RunStartup must run before RunCyclic,
 * because it creates the tick timer and the first state. m_listOfMachines is shared by status
 * queries, the machine-id cursor and shutdown, and is mostly accessed under m_lockThis.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;
using System.Management;
using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.Logging;
using ZENVAREL.galnelin.Template.ConfigurationApp;

namespace ZENVAREL.galnelin.Template.Core
{
	/// <summary>CorComponentSystem</summary>
	public class CorComponentSystem : CorComponent
	{
		#region abstract class CorFSMStateBase ###################################
		/// <summary>CorFSMStateBase</summary>
		public abstract class CorFSMStateBase
		{
			/// <summary>
			/// Back-reference the states use to write logs and to pass on to the states they
			/// create.
			/// </summary>
			protected CorComponentSystem	m_corComponent;

			protected string					m_sParameter;
			protected string					m_sStatus		= "Init";
			protected CorCmpStatus.EStatus	m_eStatus		= CorCmpStatus.EStatus.Init;

			/// <summary>CorFSMStateBase constructor ...</summary>
			protected CorFSMStateBase(CorComponentSystem corComponent)
			{
				m_corComponent = corComponent;
			}

			/// <summary>GetParameter ...</summary>
			public string GetParameter()
			{
				return m_sParameter;
			}

			/// <summary>GetStatusText ...</summary>
			public string GetStatusText()
			{
				return m_sStatus;
			}

			/// <summary>GetStatus ...</summary>
			public CorCmpStatus.EStatus GetStatus()
			{
				return m_eStatus;
			}

			/// <summary>eventTick ...</summary>
			public virtual CorFSMStateBase eventTick()
			{
				// Returning null means stay in the current state. changeState ignores null, so a
				// state moves only by returning a new state object.
				return null;
			}

			/// <summary>eventRequest ...</summary>
			public virtual CorFSMStateBase eventRequest(CorCmpMessageRequestSystem req)
			{
				return null;
			}

			/// <summary>eventResponse ...</summary>
			public virtual CorFSMStateBase eventResponse(CorCmpMessageResponseSystem rsp)
			{
				return null;
			}
		}
		#endregion

		#region class CorFSMStateInit ############################################
		/// <summary>CorFSMStateInit</summary>
		public class CorFSMStateInit : CorFSMStateBase
		{
			/// <summary>
			/// Init lasts until this 10000 timer reports a timeout. It then hands over to Stable
			/// and ignores requests and responses until then.
			/// </summary>
			protected Timer m_timerInit		= new Timer(10000);
			protected bool  m_bIsFirstTime	= true;

			/// <summary>CorFSMStateInit constructor ...</summary>
			public CorFSMStateInit(CorComponentSystem corComponent) : base(corComponent)
			{
				m_sStatus	= "Init";
				m_eStatus	= CorCmpStatus.EStatus.Init;
			}

			public override CorFSMStateBase eventTick()
			{
				// The tick only checks the timer. The new Stable object is returned for
				// changeState to install rather than being installed here.
				if(m_timerInit.IsTimeout())
				{
					return new CorFSMStateStable(m_corComponent);
				}
				return null;
			}

			public override CorFSMStateBase eventResponse(CorCmpMessageResponseSystem rsp)
			{
				return null;
			}
		}
		#endregion

		#region class CorFSMStateStable ##########################################
		/// <summary>CorFSMStateStable</summary>
		public class CorFSMStateStable : CorFSMStateBase
		{
			/// <summary>
			/// Keep-alive period; Stable never leaves itself, so it stays the state for the rest of
			/// the run.
			/// </summary>
			protected Timer	m_timerKeepAlive	= new Timer(60000);

			/// <summary>CorFSMStateStable constructor ...</summary>
			public CorFSMStateStable(CorComponentSystem corComponent) : base(corComponent)
			{
				m_sStatus	= "Stable";
				m_eStatus	= CorCmpStatus.EStatus.Stable;
			}

			public override CorFSMStateBase eventTick()
			{
				if(m_timerKeepAlive.IsTimeout())
				{
					// Restarting rearms the timer, so the debug line appears once per period
					// instead of on every tick after the first timeout.
					m_timerKeepAlive.Restart();
					if(LoggingApi.IsServiceDebugEnabled())	m_corComponent.WriteServiceLog(ESeverity.Debug, "Keep Alive");
				}
				return null;
			}

			public override CorFSMStateBase eventResponse(CorCmpMessageResponseSystem rsp)
			{
				return null;
			}
		}
		#endregion

		#region public  methods #################################################

		/// <summary>CorComponentSystem constructor ...</summary>
		public CorComponentSystem(string sVersion) : base(LoggingApi.LOG_SYSTEM)
		{
			m_sVersion = sVersion;
			// Setting the process-wide default proxy to null makes WebRequest-based calls that
			// name no proxy of their own connect directly.
			System.Net.WebRequest.DefaultWebProxy = null;
		}

		/// <summary>GetMachineStates</summary>
		public CorStatus[] GetMachineStates()
		{
			lock(m_lockThis)
			{
				// The array is sized and filled inside the same lock, so the count and the number
				// of entries agree.
				CorStatus[] aObj = new CorStatus[m_listOfMachines.Count];
				int        i     = 0;
				foreach (CorComponentMachine obj in m_listOfMachines)
				{
					aObj[i++] = obj.GetCorStatus();
				}
				return aObj;
			}
		}
		#endregion

		#region protected methods ###############################################
		/// <summary>GetCmpStatus ...</summary>
		public override CorCmpStatus GetCmpStatus()
		{
			// The machine id goes into the fulfilled field. Before RunStartup installs a state, a
			// placeholder Init status with empty texts is returned.
			string sFulfilled = m_sMachineId;
			if (m_corFSMState != null)
			{
				return (new CorCmpStatus(CorCmpStatus.EStatusType.System, m_corFSMState.GetStatus(), m_corFSMState.GetStatusText(), sFulfilled, m_corFSMState.GetParameter(), "", DateTime.MinValue));
			}
			else
			{
				return (new CorCmpStatus(CorCmpStatus.EStatusType.System, CorCmpStatus.EStatus.Init, "", "", "", "", DateTime.MinValue));
			}
		}

		/// <summary>RunStartup ...</summary>
		protected override void RunStartup()
		{
			WriteCustomerLogStartup(ESeverity.Info, "Startup system administrator");

			// initialize component configuration
			InitConfiguration();

            // machine.ini in the EMS path is only checked and logged here. After a failed check,
            // an empty sInvalidLine is reported as an empty file and any other value as the
            // offending line's content. Startup continues in both cases.
            string sEmsIniPath = Path.Combine(CfgStartOptions.GetSingleton().EmsPath, "machine.ini");
            string sInvalidLine = "";
            WriteServiceLogStartup(ESeverity.Info, "F3610.IniFile check if valid: " + sEmsIniPath);
            if (!cs_IniHandlerDevelop.IniStructure.CheckIfIniValid(sEmsIniPath, out sInvalidLine))
            {
                if (sInvalidLine == "")
                {
                    WriteServiceLogStartup(ESeverity.Error, "F3610.IniFile is empty!");
                }
                if (sInvalidLine != "")
                {
                    WriteServiceLogStartup(ESeverity.Error, "F3610.IniFile not valid, content of corrupt line (will be ignored): " + sInvalidLine);
                }
            }

            // build application model
            CreateApplicationModel();


			// create cyclic timer object and behave different according to state machine
			m_tickTimer	= new Timer((ulong)(ConfigurationApi.GetSingleton().GetMachineConfiguration(m_sMachineId).PerformanceTuning.
				ComponentTickSolution_ms));

			// The tick timer and the first state are created after CreateApplicationModel, which
			// catches its own exceptions. So both exist even when the model build failed, and
			// RunCyclic relies on both.
			changeState(new CorFSMStateInit(this));
		}

		/// <summary>RunCyclic ...</summary>
		protected override void RunCyclic()
		{
			// Work happens only once per tick period, taken from ComponentTickSolution_ms of this
			// machine's configuration. Between ticks RunCyclic returns at once.
			if(m_tickTimer.IsTimeout())
			{
				m_tickTimer.Restart();

				// handle system tick event of finite stat machine
				changeState(m_corFSMState.eventTick());

				// handle requests of finite stat machine
				for(CorCmpMessageRequestSystem req = GetMyRequest();
					req != null;
					req = GetMyRequest())
				{
					// GetMyRequest returns null both for an empty queue and for a message that is
					// not a system request, so such a message ends the draining for this tick.
					// Each event goes to whatever state is current at that moment, so a transition
					// applies to the next request.
					changeState(m_corFSMState.eventRequest(req));
				}

				// handle responses of finite stat machine
				for(CorCmpMessageResponseSystem rsp = GetMyResponse();
					rsp != null;
					rsp = GetMyResponse())
				{
					// Init and Stable both return null for responses, so draining responses never
					// changes the state.
					changeState(m_corFSMState.eventResponse(rsp));
				}
			}
		}

		/// <summary>RunShutdown ...</summary>
		protected override void RunShutdown()
		{
			WriteCustomerLogStartup(ESeverity.Info, "Synchronizer shutdown!");

			// stop server components
			List<CorComponentMachine> listToRemove = new List<CorComponentMachine>();
			lock(m_lockThis)
			{
				foreach(CorComponentMachine obj in m_listOfMachines)
				{
					// Each machine's thread is stopped before the machine is unregistered as a
					// server.
					obj.StopThread();
					listToRemove.Add(obj);
					RemoveServer(obj);
				}
				// Removal happens in a second loop because changing m_listOfMachines inside the
				// foreach over it would throw InvalidOperationException.
				foreach(CorComponentMachine obj in listToRemove)
				{
					m_listOfMachines.Remove(obj);
				}
				// Supervision is stopped last, after every machine thread; it does not exist when
				// the stop came during the startup wait or the model build failed before it.
				if(m_corComponentSupervision != null)	m_corComponentSupervision.StopThread();
			}
		}
		#endregion

		#region protected methods ###############################################

		/// <summary>InitConfiguration ...</summary>
		private void InitConfiguration()
		{
			if(LoggingApi.IsServiceDebugEnabled())	WriteServiceLog(ESeverity.Debug, "AppPath = " + new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.FullName);
			if(LoggingApi.IsServiceDebugEnabled())	WriteServiceLog(ESeverity.Debug, "log4net ApplicationBaseDirectoryAppPath (AppDomain.CurrentDomain.BaseDirectory) = " + AppDomain.CurrentDomain.BaseDirectory);
			// Keeps the configuration singleton for the component's later use.
			m_cfg = ConfigurationApi.GetSingleton();
		}

		/// <summary>GetMyResponse ...</summary>
		protected CorCmpMessageResponseSystem GetMyResponse()
		{
			// The cast is direct, so anything GetResponse yields must be a
			// CorCmpMessageResponseSystem or null.
			return (CorCmpMessageResponseSystem)GetResponse();
		}

		/// <summary>GetMyRequest ...</summary>
		protected CorCmpMessageRequestSystem GetMyRequest()
		{
			object corMessage = GetRequest();
			if(corMessage != null)
			{
				if(typeof(CorCmpMessageRequestSystem).IsInstanceOfType(corMessage))
				{
					return (CorCmpMessageRequestSystem) corMessage;
				}
				else
				{
					return null;
				}
			}
			else return null;
		}

		private DateTime GetLastBootTime()
		{
			try
			{
				// If the query yields no row, the value stays MaxValue. The caller's uptime then
				// comes out negative, which is under 5 minutes and selects the full startup wait.
				DateTime lastBootUpTime = DateTime.MaxValue;
				SelectQuery query = new SelectQuery("SELECT LastBootUpTime FROM Win32_OperatingSystem WHERE Primary='true'");
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

				foreach (ManagementObject mo in searcher.Get())
				{
					lastBootUpTime = ManagementDateTimeConverter.ToDateTime(mo.Properties["LastBootUpTime"].Value.ToString());
				}

				return lastBootUpTime;
			}
			catch (Exception ex)
			{
				string sError = "GetLastBootTime: " + ex.StackTrace;
				if (ex.InnerException != null)
				{
					sError += " ";
					sError += ex.InnerException.Message;
					sError += " ";
					sError += ex.InnerException.StackTrace;
				}
				WriteServiceLogStartup(ESeverity.Error, sError);
			}

			// Returned only after a failure. The uptime then comes out near zero, so the caller
			// also waits the full configured time.
			return DateTime.Now;
		}

		protected void StartupWaitTime(uint msTimeout)
		{
			// The wait runs in 3000 ms slices and is rounded up to whole slices. For example,
			// 10000 ms gives slices for i = 0 to 3, 12 s in all, and 1000 ms still waits one 3 s
			// slice.
			uint iTime = 3*1000;
			WriteServiceLogStartup(ESeverity.Info, "Please wait: " + (msTimeout / 1000).ToString() + "s");
			for (int i = 0; i * iTime < msTimeout; i++)
			{
				// A signaled stop event ends the wait at once, so a shutdown during startup is not
				// held up for the whole wait.
				if (m_EventStopThread.WaitOne((int)iTime, false))
				{
					return;
				}
				WriteServiceLogStartup(ESeverity.Info, "Balanced time to wait: " + (((msTimeout - (i + 1) * iTime)) / 1000).ToString() + "s");
			}
		}

		/// <summary>CreateApplicationModel ...</summary>
		protected void CreateApplicationModel()
		{
			try
			{
				WriteCustomerLogStartup(ESeverity.Info, "Start e-factory.Synchronizer " + m_sVersion);

                // Example: a machine booted 2 minutes ago waits StartupWaitTime_sec of the
                // all-machines configuration, times 1000 for ms. A machine booted an hour ago asks
                // for 1000 ms, which StartupWaitTime rounds up to one 3 s slice.
                if ((DateTime.Now - GetLastBootTime()) < new TimeSpan(0, 5, 0))
                {
                    // only wait if the boot lies within the last 5 minutes
                    StartupWaitTime(ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).General.StartupWaitTime_sec * 1000);
                }
                else
                {
                    StartupWaitTime(1000);
                }
				

				// A zero-timeout check: if stop was signaled during the wait, nothing is built and
				// m_corComponentSupervision stays null, which RunShutdown allows for.
				if(m_EventStopThread.WaitOne(0, false))
				{
					return;
				}
				WriteServiceLogStartup(ESeverity.Info, "Build configuration model");
				lock(m_lockThis)
				{
					m_corConfiguration		= new CorConfiguration(CfgStartOptions.GetSingleton().EmsPath, CfgStartOptions.GetSingleton().StationId);
				}

				WriteServiceLogStartup(ESeverity.Info, "Build supervision model");
				lock(m_lockThis)
				{
					// create machine objects, which are able to start own thread
					foreach(CorCfgMachine machine in m_corConfiguration.GetMachines())
					{
                        // CorConfiguration already drops station id "0" and non-matching ids, so
                        // these checks repeat that filter on its result.
                        if (machine.GetStationId() != "0")
						{
                            if (CfgStartOptions.GetSingleton().StationId == "*" || CfgStartOptions.GetSingleton().StationId == machine.GetStationId())
                            {
                                // goodsin-file is set to "true"
                                bool bEnabled = false;
                                string sIsGoodsInModeActiveMachine = machine.m_machineAttributes.GetItemValue(Zenvarel.Milan.Configuration.ECfgItemId.ISGOODSINMODEACTIVE).GetAsString();
                                string sIsGoodsInModeActiveGeneral = Zenvarel.Milan.Configuration.CfgConfiguration.GetSingleton(CfgStartOptions.GetSingleton().EmsPath).GetGeneralAttributes().GetItemValue(Zenvarel.Milan.Configuration.ECfgItemId.GOODSIN_ACTIVE).GetAsString();

                                // A machine value of "INHERITED" defers to the general
                                // GOODSIN_ACTIVE item; any other value is used as is. Only the
                                // exact string "1" enables: machine "INHERITED" with general "1"
                                // is enabled, while machine "0" is disabled whatever the general
                                // value.
                                if (sIsGoodsInModeActiveMachine == "INHERITED")
                                {
                                    // if machine-goodsin-file is set to INHERITED: take goodsin-file setting from general
                                    bEnabled = (sIsGoodsInModeActiveGeneral == "1");
                                }
                                else
                                {
                                    // if machine-goodsin-file is set to true/false: take goodsin-file setting from machine-goodsin-file
                                    bEnabled = (sIsGoodsInModeActiveMachine == "1");
                                }
                                if (bEnabled)
                                {
                                    CorComponentMachine machineComponent = new CorComponentMachine(machine);
                                    m_listOfMachines.Add(machineComponent);
                                    // Links both directions, with this system as the machine's
                                    // client and the machine as this system's server, before any
                                    // machine thread runs.
                                    machineComponent.AddClient(this);
                                    AddServer(machineComponent);
                                }
                                else
                                {
                                    WriteCustomerLogStartup(ESeverity.Warning, "Machine " + machine.GetMachineId() + " is disabled for synchronizing!");
                                }
                            }
						}
					}

					// all machine objects operate in own threads
					// starting all threads of clients here, because the server
					//  should be stable with all objects to be operating threads
					WriteServiceLogStartup(ESeverity.Info, "Start all machine client threads of application model");
					// Threads start only after every enabled machine is created and registered, so
					// no thread sees a half-built list.
					foreach(CorComponentMachine machineComponent in m_listOfMachines)
					{
						machineComponent.StartThread();
					}

					//internal Server-Objects
					WriteServiceLogStartup(ESeverity.Info, "Start internal supervision");
					// Supervision starts last, after all machine threads.
					m_corComponentSupervision	=  CorComponentSupervision.GetSingleton();
					m_corComponentSupervision.StartThread();
				}
			}
			catch(Exception ex)
			{
				// The logged text holds the stack trace plus the inner exception's message and
				// trace. The exception is not rethrown, so RunStartup carries on.
				string sError = ex.StackTrace;
				if(ex.InnerException != null)
				{
					sError += " ";
					sError	+= ex.InnerException.Message;
					sError += " ";
					sError	+= ex.InnerException.StackTrace;
				}
				WriteServiceLogStartup(ESeverity.Error, sError);
			}
		}

		/// <summary>changeState ...</summary>
		protected void changeState(CorFSMStateBase newState)
		{
			string sOldState = "null";
			// For a null state, the current state, the log line and the component name are all
			// left untouched.
			if(newState != null)
			{
				if(m_corFSMState != null)
				{
					sOldState = m_corFSMState.GetType().Name;
				}
				if(LoggingApi.IsServiceDebugEnabled())	WriteServiceLog(ESeverity.Debug, "State change " + sOldState + " -> " + newState.GetType().Name);
				// After the swap, m_sComponent becomes the runtime class name joined with the
				// state type, for example "CorComponentSystem.CorFSMStateStable", so later log
				// lines show the current state.
				m_corFSMState = newState;

				// recalculate component name
				m_sComponent = GetType().Name + "." + m_corFSMState.GetType().Name;
			}
		}
		#endregion

		#region public methods ##############################################

		/// <summary>GetSystemsStatusOverview ...</summary>
		public List<CorCmpStatus> GetSystemsStatusOverview()
		{
			List<CorCmpStatus> listOfStates = new List<CorCmpStatus>();
			lock(m_lockThis)
			{
				// Always returns a one-element list holding this component's own status.
				listOfStates.Add(GetCmpStatus());
			}
			return listOfStates;
		}

		/// <summary>GetMachinesStatusOverview ...</summary>
		public List<CorCmpStatus> GetMachinesStatusOverview()
		{
			List<CorCmpStatus> listOfStates = new List<CorCmpStatus>();
			lock(m_lockThis)
			{
				// One status per enabled machine, in the order the machines were created.
				foreach(CorComponentMachine machineComponent in m_listOfMachines)
				{
					listOfStates.Add(machineComponent.GetCmpStatus());
				}
			}
			return listOfStates;
		}

        public ECfgMachineState GetMachineState(string sMachineId)
        {
            return ECfgMachineState.ECM_Online;
        }

		public string GetFirstMachineId()
		{
			// A shared cursor: this call resets it and returns the first id, and GetNextMachineId
			// continues from there. With machines A and B, First gives A, Next gives B, and a
			// further Next gives "", which marks the end.
			m_iMachineIndex = 0;
			if (m_listOfMachines.Count > 0)
			{
				return m_listOfMachines[m_iMachineIndex++].GetMachineId();
			}
			else
			{
				return "";
			}
		}

		public string GetNextMachineId()
		{
			if (m_listOfMachines.Count > m_iMachineIndex)
			{
				return m_listOfMachines[m_iMachineIndex++].GetMachineId();
			}
			else
			{
				return "";
			}
		}

		public string GetMachineName(string sMachineId)
		{
			foreach (CorComponentMachine machine in m_listOfMachines)
			{
				if (machine.GetMachineId() == sMachineId)
				{
					return machine.GetMachineName();
				}
			}
			// Only enabled machines are in the list, so a configured but disabled machine also
			// yields "Unknown".
			return "Unknown";
		}
		#endregion

		#region member variables ################################################
		protected CorConfiguration					m_corConfiguration;
		/// <summary>
		/// Holds only the machines that passed the station and goods-in filters in
		/// CreateApplicationModel.
		/// </summary>
		protected List<CorComponentMachine>			m_listOfMachines	= new List<CorComponentMachine>();
		protected int								m_iMachineIndex;

        /// <summary>
        /// Set only when CreateApplicationModel reaches the supervision start.
        /// </summary>
        protected CorComponentSupervision			m_corComponentSupervision		= null;

		protected string							m_sVersion;
		protected Timer								m_tickTimer;
		protected ConfigurationApi					m_cfg;
		/// <summary>
		/// Null until the end of RunStartup; replaced only through changeState.
		/// </summary>
		protected CorFSMStateBase					m_corFSMState;
		#endregion
	}
}
