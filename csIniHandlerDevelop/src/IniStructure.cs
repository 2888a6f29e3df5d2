using System.IO;

namespace cs_IniHandlerDevelop
{
    /// <summary>
    /// Checks the structure of an INI file.
    /// </summary>
    public static class IniStructure
    {
        /// <summary>
        /// False for a missing or empty file (sInvalidLine "") and for a file with a line that is
        /// neither blank, a ";" comment, a [section] nor a key=value pair (sInvalidLine is that
        /// line); otherwise true.
        /// </summary>
        public static bool CheckIfIniValid(string sIniFile, out string sInvalidLine)
        {
            sInvalidLine = "";
            string[] saLines = File.Exists(sIniFile) ? File.ReadAllLines(sIniFile) : new string[0];
            bool bAnyContent = false;
            foreach (string sRawLine in saLines)
            {
                string sLine = sRawLine.Trim();
                if (sLine == "" || sLine.StartsWith(";"))
                {
                    continue;
                }
                if (!(sLine.StartsWith("[") && sLine.EndsWith("]")) && sLine.IndexOf('=') <= 0)
                {
                    sInvalidLine = sRawLine;
                    return false;
                }
                bAnyContent = true;
            }
            return bAnyContent;
        }
    }
}
