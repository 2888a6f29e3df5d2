/*
 * Holds a file name and a length, set once by the constructor and read back through GetFile and
 * GetLength.
 */
namespace ZENVAREL.galnelin.Template.Parts
{
    public class PartsFtpFile
    {
        private string m_sFile;
        /// <summary>
        /// Nothing here checks the length, so zero or negative values pass through.
        /// </summary>
        private long m_lFileLength = 0;

        public PartsFtpFile(string sFile, long lFileLength)
        {
            m_sFile = sFile;
            m_lFileLength = lFileLength;
        }

        public long GetLength()
        {
            return m_lFileLength;
        }

        public string GetFile()
        {
            return m_sFile;
        }
    }
}
