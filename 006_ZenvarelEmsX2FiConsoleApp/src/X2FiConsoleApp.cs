/*
 * Runs an engine through MFacManager for one station and polls trigger files under the EMS path as
 * remote commands until a key is pressed or a close command arrives. Main removes the
 * *RemoteViewer flag from the arguments, rebuilds a command line that MFacCommandLine turns into
 * the EMS path and station id, and runs FiMain between MFacProcess.Start and MFacProcess.Stop.
 * FiMain builds the manager and a FiRemoteControl, starts the engine, then calls the tick handler
 * about once a second while remote control is enabled. FiRemoteControl finds a trigger, answers it
 * with a response file and filters the command by the start or stop state, which Program reports
 * after each successful start or stop. FiDefs holds the shared enumerations and constant strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

using ZENVAREL.galnelin.Template.Facade;
using ZENVAREL.galnelin.Template.ConfigurationApp;

namespace Zenvarel.Ems.X2FiConsoleApp {
    /// <summary>
    /// Groups enumerations and constant strings; no instance state is held, every member is a
    /// nested type or a static field.
    /// </summary>
    public class FiDefs {
        /// <summary>
        /// Each named layer is its own single bit, so layers combine with bitwise OR, e.g. 0x0001 |
        /// 0x0002 = 3 selects driver and driver class; ECfgLayerAll sets all sixteen low bits.
        /// EnableTest casts a number parsed from a file name to this type and then to the library
        /// ECfgLayer by its int value.
        /// </summary>
        public enum ECfgLayer : int {
            ECfgLayerNone = 0x0000,
            ECfgLayerDriver = 0x0001,
            ECfgLayerDriverClass = 0x0002,
            ECfgLayerComWrapper = 0x0004,
            ECfgLayerOpcWrapper = 0x0008,
            ECfgLayerCommunication = 0x0010,
            ECfgLayerRequest = 0x0020,
            ECfgLayerPresentation = 0x0040,
            ECfgLayerSession = 0x0080,
            ECfgLayerSystem = 0x0100,
            ECfgLayerAll = 0xffff
        }

        /// <summary>
        /// Codes run consecutively from 0x00 to 0x0c, with ECM_Undefined set apart at 0xFF.
        /// </summary>
        public enum ECfgMachineState : int {
            ECM_Offline = 0x00,
            ECM_Online = 0x01,
            ECM_Waiting = 0x02,
            ECM_BuildConfiguration = 0x03,
            ECM_OutOfConfiguration = 0x04,
            ECM_NoLicense = 0x05,
            ECM_MachineIdNotFit = 0x06,
            ECM_ProductionState = 0x07,
            ECM_UserManagementFailed = 0x08,
            ECM_ProductionState_undefined = 0x09,
            ECM_MachineProductionState_True_AndEBIASError = 0x0a,
            ECM_Online_AndEBIASError = 0x0b,
            ECM_MachineProductionState_Undefined_AndEBIASError = 0x0c,
            ECM_Undefined = 0xFF
        }

        /// <summary>
        /// Three plain values, not flags: disabled 0, enabled 1, startup 2.
        /// </summary>
        public enum ECmpLogState : int {
            ECmpLogDisabled = 0,
            ECmpLogEnabled = 1,
            ECmpLogStartup = 2
        };

        //
        // CfgBaseData
        //
        public static String CFG_REMOTE_LOGGER_RSP_GETMACHINELIST_NULL = "<null>";

        /// <summary>
        /// Context ID to log try files
        /// </summary>
        public static String LOG_SYSTEM = "System";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_TCP = "TCP/IP Driver";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_PCHOST = "PC Host Driver";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_SESSION_BASE = "Session Layer Base";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_SESSION_E63 = "Session Layer E63";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_SESSION_ZENVAREL = "Session Layer ZENVAREL";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_SESSION_TCPIP = "Session Layer TCPIP";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_PRESENTATION_BASE = "Presentation Layer Base";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_PRESENTATION_E63 = "Presentation Layer E63";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_PRESENTATION_ZENVAREL = "Presentation Layer ZENVAREL";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_PRESENTATION_TCPIP = "Presentation Layer TCPIP";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_REQPROZ = "Request Processor";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_COM_WRAPPER = "COM Wrapper";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_OPC_WRAPPER = "OPC Wrapper";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_COMMUNICATION = "Communication Unit";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_DRIVER = "Driver Layer";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_SYSTEM = "System Layer";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_APPLICATION = "Application";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_SYSTEM_MANAGER = "System Manager";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_SUPERVISION = "Supervision Manager";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_SUPERCOM = "Supercom Initialization Manager";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_STARTUP = "C2k Startup Manager";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_PING = "Ping Manager";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_HOST_THREAD = "Host Communication Thread";

        /// <summary>
        /// Component ID to log try files
        /// </summary>
        public static String LOG_COMP_HOST_FSM = "Host Protocol Engine";

        /// <summary>
        /// State ID to log try files
        /// </summary>
        public static String LOG_STATE_NORMAL = "Normal";

        /// <summary>
        /// State ID to log try files
        /// </summary>
        public static String LOG_STATE_ONLINE = "Online";

        /// <summary>
        /// State ID to log try files
        /// </summary>
        public static String LOG_STATE_OFFLINE = "Offline";

        /// <summary>
        /// State ID to log try files
        /// </summary>
        public static String LOG_STATE_ERROR = "ErrorState";

        /// <summary>
        /// Type/code ID to log try files
        /// </summary>
        public static String LOG_TYPE_DEFAULT = "Default";

        /// <summary>
        /// Type/code ID to log try files
        /// </summary>
        public static String LOG_TYPE_STARTUP = "Startup";

        /// <summary>
        /// Type/code ID to log try files
        /// </summary>
        public static String LOG_TYPE_RFS = "RFS";

        /// <summary>
        /// Type/code ID to log try files
        /// </summary>
        public static String LOG_TYPE_VHTGRAPH = "VhtGraph";

        /// <summary>
        /// Type/code ID to log try files
        /// </summary>
        public static String LOG_TYPE_VHTKEYS = "VhtKeys";

        /// <summary>
        /// Type/code ID to log try files
        /// </summary>
        public static String LOG_TYPE_SESSION = "Session";

        /// <summary>
        /// Type/code ID to log try files
        /// </summary>
        public static String LOG_TYPE_UNKNOWN = "Unknown";

        /// <summary>
        /// Type/code description to log try files
        /// </summary>
        public static String LOG_DESCR_ALIVE = "Alive";

        /// <summary>
        /// Severity ID to log try files
        /// </summary>
        public static String LOG_SEV_MESSAGE = "Message";

        /// <summary>
        /// Severity ID to log try files
        /// </summary>
        public static String LOG_SEV_WARNING = "Warning";

        /// <summary>
        /// Severity ID to log try files
        /// </summary>
        public static String LOG_SEV_ERROR = "Error  ";

        /// <summary>
        /// Severity ID to log try files
        /// </summary>
        public static String LOG_SEV_UNDEF = "Unknown";

        /// <summary>
        /// Delimiter for Value + Options row in machine property client window 
        /// </summary>
        public static String CFG_PROPS_DEL = "@#E";

        /// <summary>
        /// Level entry in property config file
        /// </summary>
        public static String CFG_LEVEL_CUSTOMER = "1";

        /// <summary>
        /// Level entry in property config file
        /// </summary>
        public static String CFG_LEVEL_SERVICE = "2";

        /// <summary>
        /// Level entry in property config file
        /// </summary>
        public static String CFG_LEVEL_ADMIN = "3";

        //
        // MFacDefs
        //
        public enum EImageIndex {
            /// <summary>
            /// Values run consecutively from 0 to 25, but the machine entries do not share numbers
            /// with ECfgMachineState (ECM_Offline is 0 while EMachineOffline is 5), so converting
            /// between the two needs an explicit mapping, not a cast.
            /// </summary>
            ERoot = 0,
            EMachineOnline = 1,
            EComponent = 2,
            ETypeOk = 3,
            ETypeErr = 4,
            EMachineOffline = 5,
            EMachineUndef = 6,
            EMachineWaiting = 7,
            EMachineBuildConfiguration = 8,
            EMachineOutOfConfiguration = 9,
            EManagerThread = 10,
            EUnknownObject = 11,
            EMachineNoLicense = 12,
            EMachineIdMismatch = 13,
            EMachineProductionState = 14,
            EUserManagementFailed = 15,
            EPropKey = 16,
            EPropValue = 17,
            EPropDefault = 18,
            EPropOptions = 19,
            EPropCategory = 20,
            EPropDescr = 21,
            EMachineProductionState_undefined = 22,
            EMachineProductionState_True_AndEBIASError = 23,
            EOnline_AndEBIASError = 24,
            EMachineProductionState_Undefined_AndEBIASError = 25
        }

        /// <summary>
        /// Ordered from least to most severe, with the undefined case last at 3.
        /// </summary>
        public enum ESeverity {
            ESevMessage = 0,
            ESevWarning = 1,
            ESevError = 2,
            ESevUndefined = 3
        }
    }

    /// <summary>
    /// Turns the presence of files named prefix plus station id into remote commands, deletes each
    /// handled trigger and writes a response file next to it.
    /// </summary>
    public class FiRemoteControl {
        public enum EFiState {
            EFiState_Startup,
            EFiState_Started,
            EFiState_Stopped
        }

        public enum ERemoteCommand {
            ERemoteCommand_No,
            ERemoteCommand_Start,
            ERemoteCommand_Stop,
            ERemoteCommand_Restart,
            ERemoteCommand_Close,
            ERemoteCommand_EnableTest,
            ERemoteCommand_ClearTraybar,
            ERemoteCommand_RemoteViewer
        }

        /// <summary>
        /// Appended to every trigger and response file name, so several stations can share one EMS
        /// path without taking each other's commands.
        /// </summary>
        string m_sStationId;
        string m_sEmsPath;

        /// <summary>
        /// Starts as EFiState_Startup and changes only through setFiState; scanRemoteCommand uses
        /// it to decide which commands pass.
        /// </summary>
        EFiState m_eFiState;

        MFacManager m_mFacManager;

        /// <summary>
        /// Prefix for enable-test triggers, which carry a machine id and a layer number instead of
        /// the station id.
        /// </summary>
        string m_sEnableTestFile;

        /// <summary>
        /// Each prefix ends with a dot; the station id is appended when checking for a trigger, and
        /// writeResponseFile appends "Response." plus the station id for the answer.
        /// </summary>
        string m_sStartFile;
        string m_sStopFile;
        string m_sCloseFile;
        string m_sRestartFile;
        string m_sClearTraybarFile;
        string m_sRemoteViewerFile;

        /// <summary>
        /// Deleting the triggers at construction means a file left from an earlier run does not
        /// fire on the first scan; File.Delete does nothing when the file is absent.
        /// </summary>
        public FiRemoteControl(MFacManager mFacManager, string sEmsPath, string sStationId) {
            m_eFiState = EFiState.EFiState_Startup;

            m_sEmsPath = sEmsPath;
            m_sStationId = sStationId;

            m_mFacManager = mFacManager;

            m_sEnableTestFile = m_sEmsPath + "XFiLog.";

            m_sStartFile = m_sEmsPath + "XFiStart.";
            m_sStopFile = m_sEmsPath + "XFiStop.";
            m_sCloseFile = m_sEmsPath + "XFiClose.";
            m_sRestartFile = m_sEmsPath + "XFiRestart.";
            m_sClearTraybarFile = m_sEmsPath + "XFiClearTraybar.";
            m_sRemoteViewerFile = m_sEmsPath + "XFiRemoteViewer.";

            //
            // Clear all trigger files
            //
            File.Delete(m_sStartFile + sStationId);
            // Enable-test and remote-viewer triggers carry other name parts, so they are not
            // covered by these station-id deletes.
            File.Delete(m_sStopFile + sStationId);
            File.Delete(m_sCloseFile + sStationId);
            File.Delete(m_sRestartFile + sStationId);
            File.Delete(m_sClearTraybarFile + sStationId);
        }

        /// <summary>
        /// Gets at most one command from scanRemoteCommandFiles and passes it on only when the
        /// current state allows it; the trigger has already been deleted and answered "OK" by then,
        /// so a command rejected here is dropped rather than retried on a later tick.
        /// </summary>
        public ERemoteCommand scanRemoteCommand(ref string sEnableTestFile) {
            ERemoteCommand eCommand = scanRemoteCommandFiles(ref sEnableTestFile);

            switch (eCommand) {
                case ERemoteCommand.ERemoteCommand_No:
                    break;

                case ERemoteCommand.ERemoteCommand_Start:
                    // Start is accepted only after a stop; in EFiState_Startup, which remains if
                    // the first start threw, neither start nor stop, restart or close passes.
                    if (m_eFiState == EFiState.EFiState_Stopped) {
                        return (eCommand);
                    }
                    break;

                case ERemoteCommand.ERemoteCommand_Stop:
                    if (m_eFiState == EFiState.EFiState_Started) {
                        return (eCommand);
                    }
                    break;

                case ERemoteCommand.ERemoteCommand_Restart:
                    if (m_eFiState == EFiState.EFiState_Started) {
                        return (eCommand);
                    }
                    break;

                case ERemoteCommand.ERemoteCommand_Close:
                    if (m_eFiState == EFiState.EFiState_Started) {
                        return (eCommand);
                    }
                    break;

                case ERemoteCommand.ERemoteCommand_EnableTest:
                    // Enable-test and clear-traybar do not depend on the engine state.
                    return (eCommand);

                case ERemoteCommand.ERemoteCommand_ClearTraybar:
                    return (eCommand);
            }

            // Reached for ERemoteCommand_No and for every command the state filter rejected.
            return (ERemoteCommand.ERemoteCommand_No);
        }

        /// <summary>
        /// Returns true and fills both ref values only when a matching file splits into exactly six
        /// dot-separated parts; otherwise the file stays in place and the ref values are left
        /// unchanged.
        /// </summary>
        public bool scanRemoteCommand_RemoteViewer(ref string sIpAddress, ref string sRemoteStationId) {
            // Asks FindFile for a name of four three-character groups and a two-character group
            // after the prefix; an empty result means nothing was found.
            string sFile = m_sRemoteViewerFile + "???.???.???.???.??";
            string sFoundFile;

            sFoundFile = m_mFacManager.FindFile(sFile);

            if (sFoundFile != "") {
                string sFileWoPath = Path.GetFileName(sFoundFile);
                string[] sParts = sFileWoPath.Split('.');
                // Path.GetFileName strips the directory first, so dots in the EMS path do not
                // count; for "XFiRemoteViewer.AAA.BBB.CCC.DDD.EE" part 0 is the prefix name, parts
                // 1 to 4 become "AAA.BBB.CCC.DDD" and part 5 "EE".
                if (sParts.Length == 6) {
                    File.Delete(sFoundFile);
                    sIpAddress = sParts[1];
                    sIpAddress = sIpAddress + ".";
                    sIpAddress = sIpAddress + sParts[2];
                    sIpAddress = sIpAddress + ".";
                    sIpAddress = sIpAddress + sParts[3];
                    sIpAddress = sIpAddress + ".";
                    sIpAddress = sIpAddress + sParts[4];

                    sRemoteStationId = sParts[5];

                    // Passing the found name plus a dot as the prefix makes the response "<found
                    // file>.Response.<station id>".
                    writeResponseFile(sFoundFile + ".", "OK");

                    return (true);
                }
            }

            return (false);
        }

        /// <summary>
        /// Program calls this only after MFacManager.Start or Stop returned without an exception.
        /// </summary>
        public void setFiState(EFiState eFiState) {
            m_eFiState = eFiState;
        }

        /// <summary>
        /// Checks triggers in the fixed order start, stop, close, restart, clear traybar, then
        /// enable-test per machine, and returns on the first hit, so only one command is handled
        /// per call even if several files exist.
        /// </summary>
        private ERemoteCommand scanRemoteCommandFiles(ref string sEnableTestFile) {
            // writeResponseFile also deletes this trigger, which keeps it from firing again on the
            // next tick.
            if (File.Exists(m_sStartFile + m_sStationId)) {
                writeResponseFile(m_sStartFile, "OK");
                return (ERemoteCommand.ERemoteCommand_Start);
            }

            if (File.Exists(m_sStopFile + m_sStationId)) {
                writeResponseFile(m_sStopFile, "OK");
                return (ERemoteCommand.ERemoteCommand_Stop);
            }

            if (File.Exists(m_sCloseFile + m_sStationId)) {
                writeResponseFile(m_sCloseFile, "OK");
                return (ERemoteCommand.ERemoteCommand_Close);
            }

            if (File.Exists(m_sRestartFile + m_sStationId)) {
                writeResponseFile(m_sRestartFile, "OK");
                return (ERemoteCommand.ERemoteCommand_Restart);
            }

            if (File.Exists(m_sClearTraybarFile + m_sStationId)) {
                writeResponseFile(m_sClearTraybarFile, "OK");
                return (ERemoteCommand.ERemoteCommand_ClearTraybar);
            }

            // find all machine id's
            string sMachineId = m_mFacManager.GetFirstMachineId();
            // Walks the manager's machine list until GetNextMachineId returns an empty string;
            // with no machines the loop body never runs.
            while (sMachineId != "") {
                // find files with machine id
                string sFile = m_sEnableTestFile + sMachineId + ".??????";
                string sFoundFile = m_mFacManager.FindFile(sFile);

                if (sFoundFile != "") {
                    // The full found path goes back to the caller, which hands it to EnableTest
                    // for parsing.
                    sEnableTestFile = sFoundFile;
                    File.Delete(sFoundFile);
                    // The found file was deleted just above; with the enable-test prefix this call
                    // only removes any file named prefix plus station id and writes
                    // "XFiLog.Response.<station id>".
                    writeResponseFile(m_sEnableTestFile, "OK");

                    return (ERemoteCommand.ERemoteCommand_EnableTest);
                }

                sMachineId = m_mFacManager.GetNextMachineId();
            }
            
            return (ERemoteCommand.ERemoteCommand_No);
        }

        /// <summary>
        /// sCmdFile is a prefix ending in a dot, e.g. "&lt;path&gt;XFiStop." gives the response
        /// "&lt;path&gt;XFiStop.Response.&lt;station id&gt;" and deletes the trigger
        /// "&lt;path&gt;XFiStop.&lt;station id&gt;".
        /// </summary>
        private void writeResponseFile(string sCmdFile, string sMsg) {
            string sFileResponse = sCmdFile + "Response." + m_sStationId;

            // Deleting the old response first means the append-mode writer below creates a fresh
            // file holding only this message.
            File.Delete(sFileResponse);
            File.Delete(sCmdFile + m_sStationId);
            using (StreamWriter sr = new StreamWriter(sFileResponse, true)) {
                sr.Write(sMsg);
            }
        }
    }

    /// <summary>
    /// Holds all process state in static fields shared by Main, FiMain and the tick handler; they
    /// run on the main thread only.
    /// </summary>
    class Program {
        private static string m_sEmsPath;
        private static string m_sStationId;
        private static bool m_bIsRemoteViewerActive;

        private static MFacManager m_mFacManager;
        
        private static FiRemoteControl m_RemoteController;

        /// <summary>
        /// Set only by a close command; the polling loop in FiMain checks it on every pass.
        /// </summary>
        private static bool m_bShouldExitXfi;

        /// <summary>
        /// Returns without starting anything when the parameters fail to parse, since
        /// InitEmsParameters already printed the reason.
        /// </summary>
        static void Main(string[] args) {
            string[] cleaned = CleanArgs(args);
            if(!InitEmsParameters(cleaned)) {
            } else {
                // A station id that is not a whole number from 0 to 65535 makes Convert.ToUInt16
                // throw here before MFacProcess is initialized; a valid one is passed in
                // normalized form, e.g. "007" becomes "7".
                MFacProcess.Init("X2Fi", Convert.ToUInt16(m_sStationId).ToString());
                MFacProcess.Start();

                // Exceptions from FiMain are written out and end the process with exit code 1,
                // after an engine that was already created is stopped; MFacProcess.Stop still runs.
                try {
                    FiMain(m_sEmsPath, m_sStationId);
                } catch (Exception ex) {
                    Console.WriteLine("ERROR: FiMain: " + ex.Message);
                    Environment.ExitCode = 1;
                    if (m_mFacManager != null) {
                        shutdownInterface();
                    }
                }

                MFacProcess.Stop();
            }
        }

        /// <summary>
        /// Removes every argument that exactly matches "*RemoteViewer", wherever it appears and
        /// however often, and keeps the rest in order.
        /// </summary>
        private static string[] CleanArgs(string[] args) {
            List<string> finalArgs = new List<string>();
            foreach (string arg in args) {
                if (arg == "*RemoteViewer") {
                    m_bIsRemoteViewerActive = true;
                } else {
                    finalArgs.Add(arg);
                }
            }
            return finalArgs.ToArray();
        }

        /// <summary>
        /// Counts arguments after CleanArgs, so "*RemoteViewer" does not count against the limit of
        /// two.
        /// </summary>
        private static bool InitEmsParameters(string[] args) {
            if (args.Length > 2) {
                Console.WriteLine("ERROR: Commandline: Max. two parameters are allowed!");
                return (false);
            }

            // build command line string
            string sCmdLine = "";
            // Produces "A" for one argument and A "B" for two: a space and opening quote follow
            // the first argument, the second is appended with no trailing space, and the closing
            // quote is added after the loop; no arguments give an empty string.
            bool bFirst = true;
            int iParams = 0;
            foreach (String sParam in args) {
                iParams++;
                sCmdLine += sParam;
                if (bFirst) {
                    bFirst = false;
                    if (args.Length >= 2) {
                        sCmdLine += " \"";
                    }
                } else {
                    if (iParams < args.Length) {
                        sCmdLine += " ";
                    }
                }
            }
            if (args.Length >= 2) {
                sCmdLine += "\"";
            }

            // evaluate command line and set ems parameters
            MFacCommandLine clCmdLine;
            try {
                // A parser exception and a parse error reported through IsError both lead to a
                // printed message and false, so Main starts nothing in either case.
                clCmdLine = new MFacCommandLine(sCmdLine);
            } catch (Exception e) {
                Console.WriteLine("ERROR: Commandline: Exception while parsing command line: " + e.Message);
                return (false);
            }
            if (clCmdLine.IsError()) {
                Console.WriteLine("ERROR: Commandline: " + clCmdLine.GetErrorText());
                return (false);
            } else {
                m_sEmsPath = clCmdLine.GetEmsPath();
                m_sStationId = clCmdLine.GetStationId();
            }

            return (true);
        }

        /// <summary>
        /// Blocks until a key press or a close command, then stops the engine; Main handles
        /// exceptions thrown from here.
        /// </summary>
        public static void FiMain(string sEmsPath, string sStationId) {
            m_sEmsPath = sEmsPath;
            m_sStationId = sStationId;

            // The version passed to the manager comes from the version of the running assembly.
            m_mFacManager = new MFacManager(m_sEmsPath, m_sStationId, ConfigurationApi.GetVersion(Assembly.GetExecutingAssembly().GetName().Version));
            // Created before the engine starts, so stale trigger files are already gone when the
            // first scan runs.
            m_RemoteController = new FiRemoteControl(m_mFacManager, m_sEmsPath, m_sStationId);
            // Raises the process priority only when the manager reports it should; otherwise the
            // priority stays unchanged.
            if(m_mFacManager.IsPriorityClassHigh()) {
                Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;
            }

            Console.WriteLine("Start E63 Engine for station = " + sStationId + " Path = " + sEmsPath);

            // Errors are caught inside, so the polling loop below runs even if the engine did not
            // start.
            startupInterface();

            if(!m_mFacManager.IsXFiRemoteControlEnabled()) {
                Console.WriteLine("WARNING: XFi Remote Control is disabled");
            }
        
            // Counts 100 ms sleeps and calls the tick on the tenth, so commands are checked about
            // once a second; the counter only advances while remote control is enabled, which is
            // queried again on every pass.
            int iWaitTime = 0;
            do {
                Thread.Sleep(100);
                if (m_mFacManager.IsXFiRemoteControlEnabled()) {
                    if (++iWaitTime >= 10) {
                        iWaitTime = 0;
                        timerRemoteController_Tick();
                    }
                }
            } while (!Console.KeyAvailable && !m_bShouldExitXfi);

            Console.WriteLine("Stop E63 Engine for station = " + sStationId + " Path = " + sEmsPath);

            // Runs after either exit condition; the pressed key is not read from the console.
            shutdownInterface();
        }

        /// <summary>
        /// Marks the state Started only if MFacManager.Start returns normally; an exception is
        /// printed and the previous state kept.
        /// </summary>
        private static void startupInterface() {
            
            try {
                m_mFacManager.Start();
                m_RemoteController.setFiState(FiRemoteControl.EFiState.EFiState_Started);
            } catch (Exception e) {
                Console.WriteLine("ERROR: startupInterface: " + e.Message);
            }
        }
        
        /// <summary>
        /// Same pattern as startupInterface: Stopped is set only after MFacManager.Stop returns
        /// normally.
        /// </summary>
        private static void shutdownInterface() {
            try {
                m_mFacManager.Stop();
                m_RemoteController.setFiState(FiRemoteControl.EFiState.EFiState_Stopped);
            } catch (Exception e) {
                Console.WriteLine("ERROR: shutdownInterface: " + e.Message);
            }
        }

        /// <summary>
        /// Acts on at most one remote command per call; any exception is printed and the polling
        /// loop continues.
        /// </summary>
        private static void timerRemoteController_Tick() {
            /*
             * check remote control interfaces
             */
            try {
                string sEnableTestFile = "";
                // sEnableTestFile is filled only for an enable-test command and stays empty
                // otherwise.
                switch (m_RemoteController.scanRemoteCommand(ref sEnableTestFile)) {
                    case FiRemoteControl.ERemoteCommand.ERemoteCommand_No:
                        break;

                    case FiRemoteControl.ERemoteCommand.ERemoteCommand_Start:
                        Console.WriteLine("XFiStart received");
                        startupInterface();
                        break;

                    case FiRemoteControl.ERemoteCommand.ERemoteCommand_Stop:
                        Console.WriteLine("XFiStop received");
                        shutdownInterface();
                        break;

                    case FiRemoteControl.ERemoteCommand.ERemoteCommand_Restart:
                        Console.WriteLine("XFiRestart received");
                        // Stop then start in that order; because errors are caught in each helper,
                        // a failed stop does not keep the start from running.
                        shutdownInterface();
                        startupInterface();
                        break;

                    case FiRemoteControl.ERemoteCommand.ERemoteCommand_EnableTest:
                        Console.WriteLine("XFiLog received");
                        EnableTest(sEnableTestFile);
                        break;

                    case FiRemoteControl.ERemoteCommand.ERemoteCommand_Close:
                        Console.WriteLine("XFiClose received");
                        // Only sets the flag; FiMain leaves its loop on the next pass and then
                        // shuts the engine down.
                        m_bShouldExitXfi = true;
                        break;

                    case FiRemoteControl.ERemoteCommand.ERemoteCommand_ClearTraybar:
                        // The trigger was already deleted and answered, so this command has no
                        // further effect.
                        Console.WriteLine("WARNING: XFiClearTraybar received, ignore!");
                        break;
                }
            } catch (Exception eEvent) {
                Console.WriteLine("ERROR: Eeceiving remote commands: " + eEvent.Message);
            }
        }

        /// <summary>
        /// Parses a path such as "&lt;dir&gt;\XFiLog.M1.000003": the file name starts after the
        /// last backslash (the whole string when there is none), the layer text is after the last
        /// dot, and the machine id lies between the first and last dot, giving "000003" and "M1".
        /// </summary>
        private static void EnableTest(string sEnableTestFile) {
            try {
                // split machine id from filename
                String sFilename = sEnableTestFile.Substring(sEnableTestFile.LastIndexOf("\\") + 1, 
                                                             sEnableTestFile.Length - sEnableTestFile.LastIndexOf("\\") - 1);
                String sLayers = sFilename.Substring(sFilename.LastIndexOf(".") + 1, sFilename.Length - sFilename.LastIndexOf(".") - 1);
                // A machine id that itself contains dots is kept whole, since only the first and
                // last dots are used as bounds.
                String sMachineId = sFilename.Substring(sFilename.IndexOf(".") + 1, sFilename.LastIndexOf(".") - sFilename.IndexOf(".") - 1);

                int iLayers;
                // "000003" parses to 3, selecting driver and driver class; text that is not a
                // number, e.g. "abcdef", selects every layer through ECfgLayerAll.
                if (!Int32.TryParse(sLayers, out iLayers)) {
                    iLayers = (int)FiDefs.ECfgLayer.ECfgLayerAll;
                }
                FiDefs.ECfgLayer eLayers = (FiDefs.ECfgLayer)iLayers;

                // Both manager calls receive the same machine id and layer value; an exception
                // from either is printed by the catch below and no success message appears.
                m_mFacManager.SetMachineTestEnabled(sMachineId, (ECfgLayer)(int)eLayers);
                m_mFacManager.SetMachineTestEnabledConf(sMachineId, (ECfgLayer)(int)eLayers);

                Console.WriteLine("Enable test via remote control file was successfully: " + sEnableTestFile);
            } catch (Exception e) {
                Console.WriteLine("ERROR: while enable test via remote control file: " + sEnableTestFile + "; " + e.Message);
            }
        }
    }
}
