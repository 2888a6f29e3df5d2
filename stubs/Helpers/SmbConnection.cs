// STAND-IN: mapping a Windows share (\\host\share) for the remote viewer, which is not available
// here. Connect and Disconnect only report that they did nothing; RemoteViewer logs the result and
// goes on.
namespace Helpers
{
    public class SmbConnection
    {
        private readonly string m_sUncPath;

        public SmbConnection(string sUncPath, string sUser, string sPassword)
        {
            m_sUncPath = sUncPath;
        }

        public void Connect(out string sResult)
        {
            sResult = "share " + m_sUncPath + " not mapped: no Windows share mapping on this system";
        }

        public void Disconnect(out string sResult)
        {
            sResult = "share " + m_sUncPath + " not unmapped: no Windows share mapping on this system";
        }
    }
}
