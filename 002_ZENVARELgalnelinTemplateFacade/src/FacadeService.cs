/*
 * Controls one shared CorComponentSystem kept in the static field m_componentSystem, and decides
 * when it should be restarted. Start resolves the EMS root path and station id from the machine
 * configuration for MACHINE_ID_ALL into CfgStartOptions, then creates the system and starts its
 * thread. Stop, Restart, StopWithoutWaiting, IsStopped, DeleteSystem and GetStatus all act on that
 * same field. Their outcome is reported as a status string rather than an exception. Three
 * predicates check for a restart: a daily time window, a yearly time window and memory growth.
 * Each time window is checked against a persisted timestamp, and the memory check compares against
 * a baseline stored in static fields.
 */
using System;
using System.IO;

using ZENVAREL.galnelin.Template.Core;
using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.ConfigurationApp;
using ZENVAREL.galnelin.Template.Logging;

namespace ZENVAREL.galnelin.Template.Facade
{
public class FacadeService
{
    /// <summary>
    /// The instance is assigned to m_componentSystem before the wait. If the thread fails to start
    /// in time, the instance stays stored, and a later Start reports "already running" instead of
    /// creating a new one.
    /// </summary>
    public static string Start(string sVersion)
    {
        // Log with severity information
		if (LoggingApi.IsCustomerInfoEnabled()) LoggingApi.WriteCustomerLog(ESeverity.SEVERITY_INFORMATION, 
            LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP, 
            LoggingApi.LOG_STATE_NORMAL, "Service call \"Start\" received" );

        // F3530
        String toolDir = AppDomain.CurrentDomain.BaseDirectory;

        // Both this value and StationId are read on every call, even when the system already
        // exists. The path is rewritten each time.
        String emsRootFromConfigFile = 
            ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).General.EmsRoot;

        // F3530 check if the string in the config is absoulte path or is relative path (in subfolders)
        if (Path.IsPathRooted(emsRootFromConfigFile))
        {
            // from config file is absolute path
            CfgStartOptions.GetSingleton().EmsPath = emsRootFromConfigFile;
        }
        else
        {
            // from config file is not absolute path but relative path - get the relative path
            CfgStartOptions.GetSingleton().EmsPath = Path.Combine(toolDir, emsRootFromConfigFile);
        }

        if (LoggingApi.IsServiceDebugEnabled()) LoggingApi.WriteServiceLog(ESeverity.SEVERITY_DEBUG, LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP, 
            LoggingApi.LOG_STATE_NORMAL, "ems_root = " + CfgStartOptions.GetSingleton().EmsPath );


        CfgStartOptions.GetSingleton().StationId = 
            ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).General.StationId;

        // Only one component system is ever created. A second Start while the field is set changes
        // nothing except the path and station options above.
        if (m_componentSystem == null)
        {
            m_componentSystem = new CorComponentSystem(sVersion);
            // StartThread only requests the start. The loop below polls IsThreadStarted until it
            // becomes true or the Timer constructed with 20000 reports a timeout.
            m_componentSystem.StartThread();

            Timer timer = new Timer( 20000 );
            while (m_componentSystem.IsThreadStarted() == false)
            {
                if (timer.IsTimeout())
                {
                    return "Timeout while starting thread.";
                }
            }
            return "Class CorComponentSystem created and thread started.";
        }
        else
        {
            return "Class CorComponentSystem already running.";
        }
    }


    /// <summary>
    /// Requests a stop and polls until the thread reports stopped. The field is cleared only on
    /// success, so a timeout leaves the instance in place for IsStopped or another Stop call.
    /// </summary>
    public static string Stop()
    {
        // Log with severity information
		if (LoggingApi.IsCustomerInfoEnabled()) LoggingApi.WriteCustomerLog(ESeverity.SEVERITY_INFORMATION, 
            LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP, 
            LoggingApi.LOG_STATE_NORMAL, "Service call \"Stop\" received" );


        if (m_componentSystem != null)
        {
            m_componentSystem.StopThread();

            Timer timer = new Timer( 20000 );
            while (m_componentSystem.IsThreadStopped() == false)
            {
                if (timer.IsTimeout())
                {
                    if (LoggingApi.IsServiceWarningEnabled()) LoggingApi.WriteServiceLog(ESeverity.SEVERITY_WARNING, LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP,
                        LoggingApi.LOG_STATE_NORMAL, "Timeout while stopping synchronizer threads threads!");

                    return "Timeout while stopping thread.";
                }
            }
            // Clearing the reference lets a following Start construct a fresh CorComponentSystem
            // instead of reporting "already running".
            m_componentSystem = null;

            // Log with severity information
        	if (LoggingApi.IsCustomerInfoEnabled()) LoggingApi.WriteCustomerLog(ESeverity.SEVERITY_INFORMATION, 
                LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP, 
                LoggingApi.LOG_STATE_NORMAL, "All synchronizer threads successfully stopped!" );

            return "Class CorComponentSystem thread stopped.";
        }
        else
        {
            return "Class CorComponentSystem already stopped.";
        }
    }
   
   
   
    /// <summary>
    /// Only requests the stop and returns immediately, leaving m_componentSystem set. IsStopped can
    /// be polled and DeleteSystem called afterwards, because Start keeps reporting "already
    /// running" until the field is null.
    /// </summary>
    public static void StopWithoutWaiting()
    {
        // Log with severity information
		if (LoggingApi.IsCustomerInfoEnabled()) LoggingApi.WriteCustomerLog(ESeverity.SEVERITY_INFORMATION, 
            LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP, 
            LoggingApi.LOG_STATE_NORMAL, "Service call \"Stop\" received" );


        if (m_componentSystem != null)
        {
            m_componentSystem.StopThread();
        }
    }
   
   
   
    /// <summary>
    /// Having no instance counts as stopped, so this returns true after Stop succeeded or
    /// DeleteSystem ran.
    /// </summary>
    public static bool IsStopped()
    {
        if (m_componentSystem != null)
        {
            return m_componentSystem.IsThreadStopped();
        }
        else
        {
            return true;
        }
    }
   
   
   
    /// <summary>
    /// Drops the reference without calling StopThread. Use it after a stop has been requested, for
    /// example by StopWithoutWaiting.
    /// </summary>
    public static void DeleteSystem()
    {
        m_componentSystem = null;
    }

    
    /// <summary>
    /// A null value means no system has been created, or it was stopped successfully or deleted.
    /// Every method in the class branches on this.
    /// </summary>
    public static CorComponentSystem m_componentSystem = null;


    /// <summary>
    /// Persistence keys under which the window start of the last daily and yearly restart decisions
    /// are stored.
    /// </summary>
    protected static String m_sPersKeyLastSchedulerRestart = "LastSchedulerRestart";
    protected static String m_sPersKeyLastSchedulerRestartSilvester = "LastSchedulerRestartSilvester";

    /// <summary>
    /// Captured once when the class's static fields are initialized. It is the reference point for
    /// the initial delay of the memory check.
    /// </summary>
    static DateTime dtStartTimeOfSynchronizer = DateTime.Now;

    /// <summary>
    /// The first eligible memory check only records totalBytesOfMemoryUsed_Initial as a baseline.
    /// Every later check compares against it, and nothing shown resets it.
    /// </summary>
    static Boolean bIsFirstTimeMemoryCheck = true;
    static Int64 totalBytesOfMemoryUsed_Initial = 0;


    /// <summary>
    /// Returns true only while the current time lies strictly inside today's window, from
    /// Hours:Minutes for TimeSpan_sec seconds. For example, Hours 3, Minutes 0 and TimeSpan_sec 600
    /// give a window from 03:00:00 to 03:10:00. An invalid setting such as Hours 25 makes the
    /// DateTime constructor throw; the error is logged and false is returned.
    /// </summary>
    public static Boolean IsRestartSynchronizerConditionActive()
    {
        if (false == ConfigurationApi.GetSingleton().GetMachineConfiguration(
            CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizer.Active) 
        {
            return false;
        }

        try
        {
            DateTime currentTimePoint = DateTime.Now;
            // The window is built on today's date, so it repeats every day. It is not carried past
            // midnight.
            DateTime startTimeOfPredefinedTimeSpan = 
                new DateTime(  currentTimePoint.Year, currentTimePoint.Month, currentTimePoint.Day, 
                ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizer.Hours, 
                ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizer.Minutes, 0);

            DateTime endTimeOfPredefinedTimeSpan = startTimeOfPredefinedTimeSpan + 
                new TimeSpan( 0, 0, ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizer.TimeSpan_sec );

            if ((startTimeOfPredefinedTimeSpan < currentTimePoint) &&
                (endTimeOfPredefinedTimeSpan > currentTimePoint) )
            {
                // get last restart of synchronize from Persistence
                String sLastRestart_fromConfigFile = 
                    ConfigurationApi.GetSingleton().GetPersistenceData().GetItemPersistenceData(m_sPersKeyLastSchedulerRestart).Value;
            
                DateTime LastRestartInDateTimeFormat;
            
                // The window start is persisted before the decision is made. A later call in the
                // same window that parses the stored value sees a difference of zero and returns
                // false, which limits the result to one true per window.
                Boolean bIsSucessfullConvertStringToDateTime = 
                    DateTime.TryParse(sLastRestart_fromConfigFile, out LastRestartInDateTimeFormat);

                // first set persistence date to the current date / time
                ConfigurationApi.GetSingleton().SetPersistenceItemAndWrite(m_sPersKeyLastSchedulerRestart, startTimeOfPredefinedTimeSpan.ToString());

                if (bIsSucessfullConvertStringToDateTime)
                {
                    // Worked example: a last stored value of yesterday 03:00 and a window start of
                    // today 03:00 give 24 hours, which exceeds 12 and returns true. A stored value
                    // of today 03:00 gives 0 and returns false.
                    TimeSpan minValidBeforeNextRestart =  new TimeSpan( 12,0,0 );

                    if (startTimeOfPredefinedTimeSpan - LastRestartInDateTimeFormat > minValidBeforeNextRestart)
                    {
                        // more than 12 hours has passed since last restart 
                        return true;
                    }
                    else
                    {
                        if (LoggingApi.IsServiceWarningEnabled()) LoggingApi.WriteServiceLog(ESeverity.SEVERITY_WARNING, 
                            LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP,
                            LoggingApi.LOG_STATE_NORMAL, "Scheduler don't restart Synchronizer! The last restart of Synchronizer was: " + 
                            LastRestartInDateTimeFormat.ToString() );
                        return false;
                    }
                }
            
                // something went wrong in DateTime conversion
                return true;
            }
        }
        catch (System.Exception ex)
        {
            if (LoggingApi.IsServiceErrorEnabled()) LoggingApi.WriteServiceLog(ESeverity.SEVERITY_ERROR, 
                LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP,
                LoggingApi.LOG_STATE_NORMAL, "Restart Synchronizer scheduler failed with: " + ex.Message );
        }

        // Reached when the current time is outside the window or when an exception was caught.
        return false;
    }

    /// <summary>
    /// Follows the same pattern as the daily check but uses the configured Month and Day in the
    /// current year, so the window occurs once a year. For example, Month 12, Day 31, Hours 23,
    /// Minutes 50 and TimeSpan_sec 300 give a window from 23:50 to 23:55. It has its own
    /// persistence key and logs a warning whenever it returns true.
    /// </summary>
    public static Boolean IsRestartSynchronizerSilvesterConditionActive()
    {
        if (false == ConfigurationApi.GetSingleton().GetMachineConfiguration(
            CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizerSilvester.Active) 
        {
            return false;
        }

        try
        {
            DateTime currentTimePoint = DateTime.Now;
            // A day that does not exist in the month, such as Month 2 with Day 30, makes this
            // constructor throw. The catch block below turns that into false.
            DateTime startTimeOfPredefinedTimeSpan = 
                new DateTime(  currentTimePoint.Year, 
                    ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizerSilvester.Month,
                    ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizerSilvester.Day,
                    ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizerSilvester.Hours, 
                    ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizerSilvester.Minutes, 0);

            DateTime endTimeOfPredefinedTimeSpan = startTimeOfPredefinedTimeSpan + 
                new TimeSpan( 0, 0, ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizerSilvester.TimeSpan_sec );

            if ((startTimeOfPredefinedTimeSpan < currentTimePoint) &&
                (endTimeOfPredefinedTimeSpan > currentTimePoint) )
            {
                // get last daily synchronize from Persistence
                String sLastDailySync_fromConfigFile = 
                    ConfigurationApi.GetSingleton().GetPersistenceData().GetItemPersistenceData(m_sPersKeyLastSchedulerRestartSilvester).Value;
            
                DateTime LastRestartInDateTimeFormat;
            
                Boolean bIsSucessfullConvertStringToDateTime = 
                    DateTime.TryParse(sLastDailySync_fromConfigFile, out LastRestartInDateTimeFormat);

                // first set persistence date to the current date / time
                ConfigurationApi.GetSingleton().SetPersistenceItemAndWrite(
                    m_sPersKeyLastSchedulerRestartSilvester, startTimeOfPredefinedTimeSpan.ToString());

                if (bIsSucessfullConvertStringToDateTime)
                {
                    TimeSpan minValidBeforeNextRestart =  new TimeSpan( 12,0,0 );

                    if (startTimeOfPredefinedTimeSpan - LastRestartInDateTimeFormat > minValidBeforeNextRestart)
                    {
                        // more than 12 hours has passed since last daily sync
                        if (LoggingApi.IsServiceWarningEnabled()) LoggingApi.WriteServiceLog(ESeverity.SEVERITY_WARNING, 
                            LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP,
                            LoggingApi.LOG_STATE_NORMAL, "Silvester scheduler restart condition is true!" );

                        return true;
                    }
                    
                    // Within the 12-hour limit this returns false silently, unlike the daily
                    // check, which logs a warning.
                    return false;
                }
            
                // something went wrong in DateTime conversion
                if (LoggingApi.IsServiceWarningEnabled()) LoggingApi.WriteServiceLog(ESeverity.SEVERITY_WARNING, 
                    LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP,
                    LoggingApi.LOG_STATE_NORMAL, "Silvester scheduler restart condition is true!" );
                return true;
            }
        }
        catch (System.Exception ex)
        {
            if (LoggingApi.IsServiceErrorEnabled()) LoggingApi.WriteServiceLog(ESeverity.SEVERITY_ERROR, 
                LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP,
                LoggingApi.LOG_STATE_NORMAL, "Restart Synchronizer scheduler failed with: " + ex.Message );
        }

        return false;
    }


    /// <summary>
    /// Returns false until InitialCheckTimeInMinutesAfterStart minutes have passed since
    /// dtStartTimeOfSynchronizer. The first call after that stores the process working set as a
    /// baseline and returns false. Later calls return true when the working set exceeds the
    /// baseline times MaxAllowedMemoryInflationFactor_Integer.
    /// </summary>
    public static Boolean IsRestartSynchronizerMemoryCheckConditionActive()
    {
        if (false == ConfigurationApi.GetSingleton().GetMachineConfiguration(
            CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizerMemoryCheck.Active) 
        {
            return false;
        }

        // TimeSpan normalizes minutes above 59, so a setting of 90 becomes 1 hour 30 minutes.
        TimeSpan InitialCheckTime = new TimeSpan( 0 , 
            ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizerMemoryCheck.InitialCheckTimeInMinutesAfterStart, 
            0);

        if ((DateTime.Now - dtStartTimeOfSynchronizer) < InitialCheckTime)
        {
            return false;
        }

        // This baseline step runs outside the try block, so an exception from reading the process
        // here is not caught by this method.
        if (bIsFirstTimeMemoryCheck == true)
        {
            bIsFirstTimeMemoryCheck = false;
            totalBytesOfMemoryUsed_Initial = 
                System.Diagnostics.Process.GetCurrentProcess().WorkingSet64;

            if (LoggingApi.IsServiceDebugEnabled()) LoggingApi.WriteServiceLog(ESeverity.SEVERITY_DEBUG, LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP,
                LoggingApi.LOG_STATE_NORMAL, "F3707.totalKBytesOfMemoryUsed_Initial: " + (totalBytesOfMemoryUsed_Initial/1024).ToString() );

            return false;
        }

        try
        {
            long totalBytesOfMemoryUsed = System.Diagnostics.Process.GetCurrentProcess().WorkingSet64;

            if (LoggingApi.IsServiceDebugEnabled()) LoggingApi.WriteServiceLog(ESeverity.SEVERITY_DEBUG, LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_DEFAULT,
                LoggingApi.LOG_STATE_NORMAL, "F3707.totalKBytesOfMemoryUsed: " + (totalBytesOfMemoryUsed/1024).ToString() );

            // Worked example: a baseline of 200 MB and a factor of 3 give a limit of 600 MB.
            // Because the baseline is never updated, the result stays true for as long as memory
            // remains above that limit.
            if (totalBytesOfMemoryUsed >  (totalBytesOfMemoryUsed_Initial * 
                ConfigurationApi.GetSingleton().GetMachineConfiguration(CfgDefines.MACHINE_ID_ALL).TimingRestartSynchronizerMemoryCheck.MaxAllowedMemoryInflationFactor_Integer)  )
            {
                if (LoggingApi.IsServiceDebugEnabled()) LoggingApi.WriteServiceLog(ESeverity.SEVERITY_DEBUG, LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP,
                    LoggingApi.LOG_STATE_NORMAL, "F3707.totalKBytesOfMemoryUsed breaks the limit: " + (totalBytesOfMemoryUsed/1024).ToString() );

                return true;
            }
        }
        catch (System.Exception ex)
        {
            if (LoggingApi.IsServiceErrorEnabled()) LoggingApi.WriteServiceLog(ESeverity.SEVERITY_ERROR, 
                LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP,
                LoggingApi.LOG_STATE_NORMAL, "Restart Synchronizer scheduler failed with: " + ex.Message );
        }

        return false;
    }

    /// <summary>
    /// Stops and then restarts the same instance, reusing the object rather than constructing a new
    /// one. A stop timeout returns before StartThread is called, leaving the thread stopped and the
    /// field still set.
    /// </summary>
    public static string Restart()
    {
        // Log with severity information
		if (LoggingApi.IsCustomerInfoEnabled()) LoggingApi.WriteCustomerLog(ESeverity.SEVERITY_INFORMATION, 
            LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP, 
            LoggingApi.LOG_STATE_NORMAL, "Service call \"Restart\" received" );


        if (m_componentSystem != null)
        {
            m_componentSystem.StopThread();
            Timer timer = new Timer( 20000 );
            while (m_componentSystem.IsThreadStopped() == false)
            {
                if (timer.IsTimeout())
                {
                    return "Timeout while stopping thread.";
                }
            }

            // The restart only proceeds once IsThreadStopped was true. The second Timer gives the
            // start phase its own timeout, separate from the stop phase.
            m_componentSystem.StartThread();

            Timer timer1 = new Timer( 20000 );
            while (m_componentSystem.IsThreadStarted() == false)
            {
                if (timer1.IsTimeout())
                {

                    return "Timeout while starting thread.";
                }
            }
            return "Class CorComponentSystem thread restarted.";
        }
        else
        {
            return "Class CorComponentSystem does not exist.";
        }
    }


    /// <summary>
    /// The returned text never reports success. The result is carried in machineStates, which is
    /// set to null when no system exists.
    /// </summary>
    public static string GetStatus(out CorStatus[] machineStates)
    {
        if (LoggingApi.IsServiceDebugEnabled()) LoggingApi.WriteServiceLog(ESeverity.SEVERITY_DEBUG, LoggingApi.LOG_SYSTEM, "SystemApi", LoggingApi.LOG_TYPE_STARTUP,
            LoggingApi.LOG_STATE_NORMAL, "Service call \"GetStatus\" received" );


        if (m_componentSystem != null)
        {
            machineStates = m_componentSystem.GetMachineStates();
            return "Not implemented";
        }
        else
        {
            machineStates = null;
            return "Class CorComponentSystem does not exist.";
        }    
    }
}
}
