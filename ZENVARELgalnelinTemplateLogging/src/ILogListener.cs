namespace ZENVAREL.galnelin.Template.Logging
{
    /// <summary>
    /// Receives every log entry that passes the level check, once registered with
    /// LoggingApi.AddListener.
    /// </summary>
    public interface ILogListener
    {
        void logNotification(LogResponse logResponse);
    }
}
