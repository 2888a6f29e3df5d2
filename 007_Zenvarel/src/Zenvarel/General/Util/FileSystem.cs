using System;
using System.Collections.Generic;
using System.IO;

namespace Zenvarel.General.Util
{
    /// <summary>
    /// File and folder helpers of the viewers.
    /// </summary>
    public static class FileSystem
    {
        /// <summary>
        /// How a copy filter is meant; both kinds copy the files the filter accepts.
        /// </summary>
        public enum FilterType
        {
            INCLUDE,
            EXTENSION
        }

        /// <summary>
        /// The newest write time of the folder and of everything below it.
        /// </summary>
        public static DateTime GetLastWriteTimeOfDir(string sDir)
        {
            DateTime newest = Directory.GetLastWriteTime(sDir);
            foreach (string sEntry in Directory.GetFileSystemEntries(sDir, "*", SearchOption.AllDirectories))
            {
                DateTime time = File.GetLastWriteTime(sEntry);
                if (time > newest)
                {
                    newest = time;
                }
            }
            return newest;
        }

        public static DateTime GetLastWriteTimeOfFile(string sFile)
        {
            return File.GetLastWriteTime(sFile);
        }

        /// <summary>
        /// Copies the folder tree; on a failure the files copied so far are removed again.
        /// </summary>
        public static void CopyFromToTransaction(string sFrom, string sTo)
        {
            CopyFromToTransaction(sFrom, sTo, null, FilterType.INCLUDE);
        }

        /// <summary>
        /// Copies the files of the folder tree that the filter accepts (all without a filter); on a
        /// failure the files copied so far are removed again.
        /// </summary>
        public static void CopyFromToTransaction(string sFrom, string sTo, FileFilterDelegate filter, FilterType filterType)
        {
            List<string> copied = new List<string>();
            try
            {
                Directory.CreateDirectory(sTo);
                foreach (string sFile in Directory.GetFiles(sFrom, "*", SearchOption.AllDirectories))
                {
                    if (filter != null && !filter(sFile))
                    {
                        continue;
                    }
                    string sTarget = Path.Combine(sTo, sFile.Substring(sFrom.TrimEnd(Path.DirectorySeparatorChar).Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(sTarget));
                    File.Copy(sFile, sTarget, true);
                    copied.Add(sTarget);
                    File.SetLastWriteTime(sTarget, File.GetLastWriteTime(sFile));
                }
            }
            catch (Exception)
            {
                foreach (string sTarget in copied)
                {
                    File.Delete(sTarget);
                }
                throw;
            }
        }

        public static void RemoveDirectory(string sDir)
        {
            Directory.Delete(sDir, true);
        }

        /// <summary>
        /// Deletes the files of the folder that match one of the ";"-separated patterns; a missing
        /// folder has none.
        /// </summary>
        public static void RemoveDirectoryFiles(string sDir, string sPatterns)
        {
            if (!Directory.Exists(sDir))
            {
                return;
            }
            foreach (string sPattern in sPatterns.Split(';'))
            {
                foreach (string sFile in Directory.GetFiles(sDir, sPattern))
                {
                    File.Delete(sFile);
                }
            }
        }

        public static void MoveFileOverwrite(string sFrom, string sTo)
        {
            if (File.Exists(sTo))
            {
                File.Delete(sTo);
            }
            File.Move(sFrom, sTo);
        }
    }
}
