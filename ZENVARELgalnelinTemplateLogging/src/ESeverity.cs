namespace ZENVAREL.galnelin.Template.Logging
{
    /// <summary>
    /// Severity of a log entry. The parts spell the levels in several ways; each spelling is an
    /// alias of the one value of its level. eEMIDEBUG marks the EMI exchange trace, which its own
    /// setting switches on for one machine and which is therefore written at every level.
    /// </summary>
    public enum ESeverity
    {
        Debug = 0,
        DEBUG = Debug,
        eDebug = Debug,
        eDEBUG = Debug,
        SEVERITY_DEBUG = Debug,
        Info = 1,
        eInfo = Info,
        E_INFO = Info,
        SEVERITY_INFORMATION = Info,
        Warning = 2,
        WARNING = Warning,
        eWarning = Warning,
        SEVERITY_WARNING = Warning,
        Error = 3,
        ERROR = Error,
        eError = Error,
        eERROR = Error,
        E_ERROR = Error,
        SEVERITY_ERROR = Error,
        eEMIDEBUG = 4
    }
}
