/*
 * Builds and reads ZIP archives with SharpZipLib through static methods. ZipDir walks a directory
 * through MakeZipEntryDir, which hands each file to MakeZipEntryFile. An optional filter sees both
 * directory and file paths. Each file is read fully into memory, its path shortened by a relative
 * prefix, its CRC computed, and it is written as one entry. UnzipAll and GetSingleFileFromZip read
 * entries in order from a ZipInputStream and copy the current entry's bytes out in small chunks.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;
using System.IO;

namespace Zenvarel.General.Util.Zip
{
    public class ZipHelper
    {
        /// <summary>
        /// Only static members are used, so instances are not allowed.
        /// </summary>
        private ZipHelper()
        {
        }

        public static void ZipDir(string sZipFileName, string sDirToZip, bool bRecurse)
        {
            // A null filter means every directory and file is included.
            ZipDir(sZipFileName, sDirToZip, bRecurse, null);
        }
        public static void ZipDir(string sZipFileName, string sDirToZip, bool bRecurse, FileFilterDelegate filter)
        {

            // Entry names are made relative to the directory being zipped.
            string sRelPath = sDirToZip;
            ZipOutputStream zipOut = null;

            try
            {
                // File.Create does not create missing folders, so the archive's parent folder is
                // created first.
                DirectoryInfo parentInfo = new DirectoryInfo(Directory.GetParent(sZipFileName).FullName);

                if (!parentInfo.Exists)
                {
                    parentInfo.Create();
                }

                zipOut = new ZipOutputStream(File.Create(sZipFileName));
                // Deflate level on the 0 to 9 scale.
                zipOut.SetLevel(6);

                MakeZipEntryDir(zipOut, sDirToZip, bRecurse, sRelPath, filter);

            }
            finally
            {
                // Finish writes the archive's central directory, and Close releases the file even
                // when adding an entry threw.
                if (zipOut != null)
                {
                    zipOut.Finish();
                    zipOut.Close();
                }
            }
        }

        public static void ZipFile(string sZipFileName, string sFileToZip)
        {

            // For "C:\data\a.txt" the prefix is "C:\data", so the entry is named "\a.txt".
            string sRelPath = Path.GetDirectoryName(sFileToZip);
            ZipOutputStream zipOut = null;

            try
            {
                zipOut = new ZipOutputStream(File.Create(sZipFileName));
                zipOut.SetLevel(6);
                MakeZipEntryFile(zipOut, sFileToZip, sRelPath, DefaultFileFilter);
            }
            finally
            {
                if (zipOut != null)
                {
                    zipOut.Finish();
                    zipOut.Close();
                }
            }
        }

        static bool DefaultFileFilter(string sFileName)
        {
            return true;
        }

        /// <summary>
        /// The whole file is buffered because the entry's size and CRC are set before its bytes are
        /// written.
        /// </summary>
        static void MakeZipEntryFile(ZipOutputStream zipOut, string sFileName, string sRelPath, FileFilterDelegate filter)
        {
            Crc32 crc = new Crc32();
            // A rejected file is skipped without being opened.
            if (filter != null && !filter(sFileName))
            {
                return;
            }
            FileStream fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] buf = new byte[fs.Length];

            fs.Read(buf, 0, buf.Length);
            // With sRelPath "C:\data", "C:\data\sub\a.txt" becomes "\sub\a.txt"; the leading
            // separator stays.
            if (sFileName.StartsWith(sRelPath))
            {
                sFileName = sFileName.Substring(sRelPath.Length);
            }

            ZipEntry entry = new ZipEntry(sFileName);

            // The entry's timestamp is the time of zipping, not the file's own write time.
            entry.DateTime = DateTime.Now;
            entry.Size = fs.Length;
            fs.Close();

            crc.Reset();
            crc.Update(buf);

            entry.Crc = crc.Value;
            zipOut.PutNextEntry(entry);
            zipOut.Write(buf, 0, buf.Length);

        }

        static void MakeZipEntryDir(ZipOutputStream zipOut, string sDirName, bool bRecurse, string sRelPath, FileFilterDelegate filter)
        {
            // Directories pass through the filter too; rejecting one skips its files and its whole
            // subtree.
            if (filter != null && !filter(sDirName))
            {
                return;
            }
            // A directory that doesn't exist adds nothing and raises no error.
            string[] arrFiles = Directory.Exists(sDirName) ? Directory.GetFiles(sDirName) : new string[] { };
            foreach (string sFile in arrFiles)
            {
                MakeZipEntryFile(zipOut, sFile, sRelPath, filter);
            }

            if (bRecurse)
            {
                string[] arrDirs = Directory.Exists(sDirName) ? Directory.GetDirectories(sDirName) : new string[] { };
                foreach (string sDir in arrDirs)
                {
                    // The same sRelPath is passed down, so nested entries keep their subfolder
                    // path, e.g. "\sub\deep\b.txt".
                    MakeZipEntryDir(zipOut, sDir, bRecurse, sRelPath, filter);
                }
            }
        }
        public static void UnzipAll(string sZipFileName, string sDirToUnzip)
        {
            using (ZipInputStream stream = new ZipInputStream(File.OpenRead(sZipFileName)))
            {
                // A trailing separator is ensured so that base "C:\out\" does not match a sibling
                // such as "C:\outside\x".
                string sBaseFull = Path.GetFullPath(String.Concat(sDirToUnzip, Path.DirectorySeparatorChar));
                if (!sBaseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    sBaseFull += Path.DirectorySeparatorChar;
                }
                ZipEntry ze;
                while ((ze = stream.GetNextEntry()) != null)
                {
                    string sDir = Path.GetDirectoryName(ze.Name);
                    string sFileName = Path.GetFileName(ze.Name);

                    string sFile = string.Empty;
                    // Colons become underscores, and one leading separator is dropped, so an entry
                    // "\sub\a.txt" lands in target\sub.
                    sDir = sDir.Replace(":", "_");
                    if (sDir.StartsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        sDir = sDir.Substring(1);
                    }

                    string sTotalDirToZip = String.Concat(sDirToUnzip, Path.DirectorySeparatorChar, sDir);
                    sFile = String.Concat(sTotalDirToZip, Path.DirectorySeparatorChar, sFileName);

                    // An entry whose resolved path falls outside the target folder, e.g. through
                    // "..", stops the extraction with an IOException.
                    if (!Path.GetFullPath(sFile).StartsWith(sBaseFull, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException(string.Format("Zip entry '{0}' is outside of the target directory.", ze.Name));
                    }

                    // The folder is created even for directory-only entries.
                    Directory.CreateDirectory(sTotalDirToZip);
                    // Directory entries have an empty file name and produce only a folder.
                    if (sFileName != string.Empty)
                    {

                        using (FileStream streamWriter = File.Create(sFile))
                        {

                            int size = 256;
                            byte[] data = new byte[size];
                            while (true)
                            {
                                // Read returns 0 at the end of the current entry, which ends the
                                // copy.
                                size = stream.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }




                }
            }
        }

        public static bool GetSingleFileFromZip(string sZipFileName, string sFileName, string sOutputFileName)
        {
            using (ZipInputStream stream = new ZipInputStream(File.OpenRead(sZipFileName)))
            {
                ZipEntry ze;

                // ZIP entry names use "/", so local separators are converted before comparing.
                sFileName = sFileName.Replace(Path.DirectorySeparatorChar.ToString(), "/");

                while ((ze = stream.GetNextEntry()) != null)
                {
                    // The match ignores case, and only the first matching entry is extracted.
                    if (ze.Name.ToLower() == sFileName.ToLower())
                    {
                        // A bare file name is written to the current folder, which exists.
                        if (Path.GetDirectoryName(sOutputFileName) != "" && !Directory.Exists(Path.GetDirectoryName(sOutputFileName)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(sOutputFileName));
                        }
                        using (FileStream streamWriter = File.Create(sOutputFileName))
                        {

                            int size = 256;
                            byte[] data = new byte[size];
                            while (true)
                            {
                                size = stream.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        return true;
                    }
                }
                // No entry matched, and no output file was created.
                return false;
            }
        }
        public static bool AddSingleFileToExistingZip(string sZipFileName, string sFileName, string sRelPath)
        {
            throw new NotImplementedException("Adding files to an existing ZIP is not suppurted in current version of ICSharpCode.SharpZipLib.dll");
        }
    }
}
