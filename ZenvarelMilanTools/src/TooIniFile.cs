/*
 * Keeps one parsed copy of each INI file, shared through getSingleton by path. Sections and keys
 * are kept as ordered lists, so Save writes them in the order they were read or added. ReadString
 * and WriteString lock that instance's section list, and WriteString sets a changed flag only when
 * a value really differs. The static methods take a snapshot of all instances and reload them,
 * save only the changed ones, or compare each file's disk write time with the time recorded at the
 * last load or save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zenvarel.Milan.Tools
{
    /// <summary>
    /// In-memory copy of one INI file, one instance per file path. ReadString and WriteString work
    /// on the copy; the static methods load and save every file in use. Sections and keys are
    /// matched without regard to case, and a key with an empty value reads as missing.
    /// </summary>
    public class TooIniFile
    {
        /// <summary>
        /// The key is the path string as given and the default comparer is case-sensitive, so two
        /// spellings of one path give two separate copies.
        /// </summary>
        private static readonly Dictionary<string, TooIniFile> m_instances = new Dictionary<string, TooIniFile>();

        private readonly string m_sIniFile;
        private readonly List<KeyValuePair<string, List<KeyValuePair<string, string>>>> m_sections = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();
        /// <summary>
        /// UTC write time recorded at the last load or save, or DateTime.MinValue when the file did
        /// not exist.
        /// </summary>
        private DateTime m_lastWriteTime;
        private bool m_bChanged;

        private TooIniFile(string sIniFile)
        {
            m_sIniFile = sIniFile;
            Load();
        }

        public static TooIniFile getSingleton(string sIniFile)
        {
            return getSingleton(sIniFile, null);
        }

        /// <summary>
        /// The file is created with sDefaultContents if it does not exist yet.
        /// </summary>
        public static TooIniFile getSingleton(string sIniFile, string sDefaultContents)
        {
            lock (m_instances)
            {
                TooIniFile iniFile;
                if (!m_instances.TryGetValue(sIniFile, out iniFile))
                {
                    // The default contents are written only when no instance exists yet for the
                    // path and the file is absent.
                    if (sDefaultContents != null && !File.Exists(sIniFile))
                    {
                        File.WriteAllText(sIniFile, sDefaultContents);
                    }
                    iniFile = new TooIniFile(sIniFile);
                    m_instances.Add(sIniFile, iniFile);
                }
                return iniFile;
            }
        }

        public string GetIniFile()
        {
            return m_sIniFile;
        }

        public string ReadString(string sSection, string sKey, string sDefault)
        {
            lock (m_sections)
            {
                List<KeyValuePair<string, string>> keys = FindSection(sSection, false);
                int iIndex = keys == null ? -1 : keys.FindIndex(k => string.Equals(k.Key, sKey, StringComparison.OrdinalIgnoreCase));
                // An empty value counts as missing. For example, "2=" read with default "0"
                // returns "0", which is how CfgIdDictionary's blank entry after the last id ends
                // its list.
                return iIndex < 0 || keys[iIndex].Value == "" ? sDefault : keys[iIndex].Value;
            }
        }

        public void WriteString(string sSection, string sKey, string sValue)
        {
            lock (m_sections)
            {
                // Creates the section if needed. Writing "" stores the key with an empty value,
                // which ReadString then reports as missing.
                List<KeyValuePair<string, string>> keys = FindSection(sSection, true);
                int iIndex = keys.FindIndex(k => string.Equals(k.Key, sKey, StringComparison.OrdinalIgnoreCase));
                if (iIndex < 0)
                {
                    keys.Add(new KeyValuePair<string, string>(sKey, sValue));
                    m_bChanged = true;
                }
                else if (keys[iIndex].Value != sValue)
                {
                    keys[iIndex] = new KeyValuePair<string, string>(keys[iIndex].Key, sValue);
                    m_bChanged = true;
                }
            }
        }

        /// <summary>
        /// Reloads every file in use from disk; changes not yet written are dropped.
        /// </summary>
        public static void ReadIniFromFile()
        {
            foreach (TooIniFile iniFile in GetInstances())
            {
                iniFile.Load();
            }
        }

        /// <summary>
        /// Writes every file whose copy was changed and returns their paths.
        /// </summary>
        public static string[] WriteIni2File()
        {
            List<string> written = new List<string>();
            foreach (TooIniFile iniFile in GetInstances())
            {
                if (iniFile.Save())
                {
                    written.Add(iniFile.m_sIniFile);
                }
            }
            return written.ToArray();
        }

        /// <summary>
        /// True when a file in use was changed on disk since it was last read or written here.
        /// </summary>
        public static bool IsAnyIniFileChanged()
        {
            foreach (TooIniFile iniFile in GetInstances())
            {
                // A file deleted since the last load reads as MinValue, which differs from any
                // stored real time.
                if (GetWriteTime(iniFile.m_sIniFile) != iniFile.m_lastWriteTime)
                {
                    return true;
                }
            }
            return false;
        }

        private static TooIniFile[] GetInstances()
        {
            lock (m_instances)
            {
                // A snapshot, so file work in the static methods runs outside the m_instances
                // lock.
                return new List<TooIniFile>(m_instances.Values).ToArray();
            }
        }

        private static DateTime GetWriteTime(string sIniFile)
        {
            return File.Exists(sIniFile) ? File.GetLastWriteTimeUtc(sIniFile) : DateTime.MinValue;
        }

        private List<KeyValuePair<string, string>> FindSection(string sSection, bool bCreate)
        {
            // The first match wins. In Load, a section header repeated in the file reuses the
            // earlier section, so its keys are appended there; for duplicate keys, ReadString sees
            // the first one.
            int iIndex = m_sections.FindIndex(s => string.Equals(s.Key, sSection, StringComparison.OrdinalIgnoreCase));
            if (iIndex >= 0)
            {
                return m_sections[iIndex].Value;
            }
            if (!bCreate)
            {
                return null;
            }
            List<KeyValuePair<string, string>> keys = new List<KeyValuePair<string, string>>();
            m_sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(sSection, keys));
            return keys;
        }

        private void Load()
        {
            lock (m_sections)
            {
                m_sections.Clear();
                m_lastWriteTime = GetWriteTime(m_sIniFile);
                m_bChanged = false;
                if (!File.Exists(m_sIniFile))
                {
                    return;
                }
                List<KeyValuePair<string, string>> keys = null;
                foreach (string sRawLine in File.ReadAllLines(m_sIniFile, Encoding.Default))
                {
                    string sLine = sRawLine.Trim();
                    // Lines before the first header, lines starting with ";" and lines without "="
                    // are skipped.
                    if (sLine.StartsWith("[") && sLine.EndsWith("]"))
                    {
                        keys = FindSection(sLine.Substring(1, sLine.Length - 2).Trim(), true);
                    }
                    else if (keys != null && !sLine.StartsWith(";") && sLine.Contains("="))
                    {
                        // The line is split at the first "=", so "A=b=c" gives key "A" and value
                        // "b=c".
                        int iEqual = sLine.IndexOf('=');
                        keys.Add(new KeyValuePair<string, string>(sLine.Substring(0, iEqual).Trim(), sLine.Substring(iEqual + 1).Trim()));
                    }
                }
            }
        }

        private bool Save()
        {
            lock (m_sections)
            {
                if (!m_bChanged)
                {
                    return false;
                }
                StringBuilder text = new StringBuilder();
                foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> section in m_sections)
                {
                    // Sections are written with CRLF line ends and a blank line after each;
                    // comments and skipped lines of the original file are not written back.
                    text.Append("[" + section.Key + "]\r\n");
                    foreach (KeyValuePair<string, string> key in section.Value)
                    {
                        text.Append(key.Key + "=" + key.Value + "\r\n");
                    }
                    text.Append("\r\n");
                }
                File.WriteAllText(m_sIniFile, text.ToString(), Encoding.Default);
                // The stored time is refreshed so that IsAnyIniFileChanged does not report this
                // program's own save.
                m_lastWriteTime = GetWriteTime(m_sIniFile);
                m_bChanged = false;
                return true;
            }
        }
    }
}
