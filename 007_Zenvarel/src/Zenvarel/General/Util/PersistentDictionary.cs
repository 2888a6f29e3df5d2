using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml.Serialization;

namespace Zenvarel.General.Util
{
    /// <summary>
    /// A convenience class to store and retrieve key/value pairs. The class is loaded with a special persistencename.
    /// This class automatically persists all changes done through the public setter This[] in a xml file.
    /// Manual call of EndUpdate() is NOT necessary.
    /// </summary>
    public class PersistentDictionary
    {
        private int m_iUpdateCounter;
        Hashtable m_table = new Hashtable();
        private const string EXTENSION = ".xml";
        private string m_sFullName;

        public PersistentDictionary(string sPersistenceName)
        {
            // The extension is added when missing, so "settings" and "settings.xml" name the same
            // file.
            if (!sPersistenceName.EndsWith(EXTENSION))
            {
                sPersistenceName += EXTENSION;
            }
            m_sFullName = sPersistenceName;
            // A missing file leaves the dictionary empty, and the file is created on the first
            // save.
            if (File.Exists(m_sFullName))
            {
                LoadFromXml(m_sFullName);
            }
        }

        private void LoadFromXml(string sXmlToLoad)
        {
            using (FileStream stream = new FileStream(sXmlToLoad, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                XmlSerializer dser = new XmlSerializer(typeof(PersistentEntry[]));
                PersistentEntry[] arrInput = (PersistentEntry[])dser.Deserialize(stream);
                // The table is cleared only after deserializing succeeds, so a malformed file
                // leaves the current entries in place. A duplicate key in the file makes Add throw
                // part way through the loop.
                m_table.Clear();
                foreach (PersistentEntry pe in arrInput)
                {
                    m_table.Add(pe.Key, pe);
                }
            }
        }

        private void SaveToXml(string sConfigFile)
        {
            PersistentEntry[] arr = new PersistentEntry[m_table.Count];
            m_table.Values.CopyTo(arr, 0);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(sConfigFile)));
            if (File.Exists(sConfigFile))
            {
                // This clears a read-only flag so the StreamWriter can overwrite the file.
                File.SetAttributes(sConfigFile, FileAttributes.Normal);
            }
            using (TextWriter writer = new StreamWriter(sConfigFile))
            {
                XmlSerializer ser = new XmlSerializer(typeof(PersistentEntry[]));
                ser.Serialize(writer, arr);
            }
        }

        /// <summary>
        /// Opens a new update cycle. Allows the writing of more than one key/value pair without committing to XML for each change. All entries added
        /// to the dictionary are written to the XMl at the "outmost" call to EndUpdate().
        /// </summary>
        public void BeginUpdate()
        {
            m_iUpdateCounter++;
        }

        /// <summary>
        /// Closes the last opened update cycle. If the last unclosed update cycle is closed, all entries are written into XML.
        /// </summary>
        public void EndUpdate()
        {
            m_iUpdateCounter--;
            // Only the outermost EndUpdate saves; nested cycles just count down.
            if (m_iUpdateCounter == 0)
            {
                //write Values to XML file...
                SaveToXml(m_sFullName);
            }
            else if (m_iUpdateCounter < 0)
            {
                throw new ArgumentException(string.Format("Decremtented UpdateCounter not valid: {0}", m_iUpdateCounter));
            }
        }
        public string this[string sKey]
        {
            get
            {
                string sRetVal = null;
                PersistentEntry pe = (PersistentEntry)m_table[sKey];
                if (pe != null)
                {
                    sRetVal = pe.Value;
                }
                return sRetVal;
            }
            set
            {
                PersistentEntry pe = (PersistentEntry)m_table[sKey];
                // The file is saved only when the value changes, and a stored null is always
                // replaced. Because of the Begin/End pair, a set made inside an open update cycle
                // is saved only at the outermost EndUpdate.
                if (pe == null || pe.Value == null || !pe.Value.Equals(value))
                {
                    BeginUpdate();
                    pe = new PersistentEntry(sKey, value);
                    m_table[sKey] = pe;
                    EndUpdate();
                }
            }
        }

        public string GetValue(string sKey, string sDefaultValue)
        {
            PersistentEntry pe = (PersistentEntry)m_table[sKey];
            // The default is stored in memory but not saved. It reaches the file with the next
            // save.
            if (pe == null)
            {
                pe = new PersistentEntry(sKey, sDefaultValue);
                m_table[sKey] = pe;
            }
            return pe.Value;
        }

        public PersistentEntry[] GetEntries()
        {
            PersistentEntry[] arr = new PersistentEntry[m_table.Values.Count];
            m_table.Values.CopyTo(arr, 0);
            return arr;
        }

        public void Clear()
        {
            // This affects memory only; the file keeps its entries until the next save.
            m_table.Clear();
        }

        public void ReLoad()
        {
            // Unsaved changes are dropped. The call throws if the file does not exist yet.
            LoadFromXml(m_sFullName);
        }
    }

    public class PersistentEntry
    {
        private string m_sKey;
        private string m_sValue;
        public String Key { get { return m_sKey; } set { m_sKey = value; } }
        public String Value { get { return m_sValue; } set { m_sValue = value; } }

        public PersistentEntry(string sKey, string sValue)
        {
            m_sKey = sKey;
            m_sValue = sValue;
        }

        public PersistentEntry()
        {

        }
    }
}
