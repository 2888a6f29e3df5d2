namespace Zenvarel.Okapi.Viewer.Settings
{
    /// <summary>
    /// Why a viewer could not be opened or finished, reported to the host through ViewerException.
    /// </summary>
    public enum ViewerResponse
    {
        RESPONSE_VIEWER_FILE_ACCESS_FAILED,
        RESPONSE_VIEWER_PING_FAILED,
        RESPONSE_VIEWER_START_FAILED,
        RESPONSE_VIEWER_NO_PARTDATA,
        RESPONSE_VIEWER_CONNECTION_REFUSED,
        FATAL_START_APPLICATION_FAILED,
        FATAL_NO_OFFLINE_DATASET,
        FATAL_IO_EXEPTION,
        FATAL_VMLOADER_CONFIG_FILE_READ,
        FATAL_VMLOADER_CONFIG_FILE_MISSING,
        FATAL_OPEN_CFG_FILE_FAILED,
        ExLaunchingViewerFailed
    }
}
