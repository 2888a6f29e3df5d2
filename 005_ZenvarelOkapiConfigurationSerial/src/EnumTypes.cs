/*
 * Declares three enums for the serialization model: XFiType, OnlineViewerMode and
 * GatewayUpdateMode, none of which sets explicit values.
 */
using Zenvarel.Milan.Configuration;

namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    /// <summary>
    /// Members take implicit values from zero in declaration order, so XFiBorlandFallback is 7, and
    /// inserting a member renumbers every member after it.
    /// </summary>
    public enum XFiType
    {

        XFiBorland,
        X2FiVisualStudioRelease,
        X2FiVisualStudioReleaseConsoleApp,
        X2FiVisualStudioDebug,
        X2FiVisualStudioReleaseOriginal,
        X2FiVisualStudioReleaseOriginalConsoleApp,
        X2FiVisualStudioDebugOriginal,
        XFiBorlandFallback,
        X2FiVisualStudioReleaseFallback,
        X2FiVisualStudioReleaseFallbackConsoleApp,
        X2FiVisualStudioDebugFallback
    };

    public enum OnlineViewerMode { StandardViewerInterfaceMode, ReadOnlyMode, WriteMode };

    public enum GatewayUpdateMode { CopyStart, StopCopyStart, StopCopyStartWithReregister };

}
