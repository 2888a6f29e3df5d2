/*
 * Holds the VM loader settings as static fields shared by the whole process, loaded from and saved
 * to an XML file whose path comes from the local settings. The static constructor calls LoadConfig
 * once on first use and ignores its result, so a missing or unreadable file leaves the defaults.
 * Later LoadConfig calls overwrite the fields again, and SaveConfig writes them back in the same
 * element order. GetMachines lists folders under the mount base that contain a harddisk0 folder.
 * GetVMMachineName matches a machine id against those names, with or without a VM_ prefix.
 */
using Zenvarel.Okapi.Viewer.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.CompilerServices;


namespace Zenvarel.Okapi.Viewer.ViewerInterface
{
    public class VM_Config
    {
        private static string m_mntName = "";
        private static string m_mntBase = "";
        private static string m_simDrive = "";
        /// <summary>
        /// Read from the settings singleton when the type is initialised, before the static
        /// constructor's first load; ConfigFile can only redirect later loads and saves.
        /// </summary>
        private static string m_cfgFileName = Zenvarel.Okapi.Viewer.Settings.ApplicationData.Instance.LocalSetting.PathToVMCfg;
        private static bool m_showSelectDialog = false;
        /// <summary>
        /// Default start directory for the loader; LoadConfig replaces it with start_dir.
        /// </summary>
        private static string m_currentDir = ".";
        private static string m_execFileName = "vm_loader.exe";

        /// <summary>
        /// static constructor
        /// </summary>
        static VM_Config()
        {
            // Every case of the switch does nothing. VMViewer.CheckStartConditions reloads the
            // file and reports codes 1 and 2.
            int retcode = LoadConfig();
            switch (retcode)
            {
                case 0:     //success
                    break;
                case 1:
                    break;
                case 2:
                    break;
            }
        }

        public static string SimDrive
        {
            get { return m_simDrive; }
            set { m_simDrive = value; }
        }

        public static string MntBase
        {
            get
            {
                return m_mntBase;
            }
            set
            {
                m_mntBase = value;
            }
        }

        public static string MntName
        {
            get { return m_mntName; }
            set { m_mntName = value; }
        }

        public static string StartDir
        {
            get { return m_currentDir; }
            set { m_currentDir = value; }
        }

        public static string ConfigFile
        {
            get { return m_cfgFileName; }
            set { m_cfgFileName = value; }
        }

        public static string ExecFileName
        {
            get { return m_execFileName; }
        }



        /// <summary>
        /// ermittelt die Maschinen unterhalb des Mountpoints, die einen Unterordner harddisk0 haben
        /// </summary>
        public static string[] GetMachines()
        {
            // Example: a mount base M:\ holding M:\VM_4711\harddisk0 and M:\tmp returns
            // ["VM_4711"]. A mount base that is invalid, unreadable or has no subfolders returns
            // an empty array.
            List<string> retval = new List<string>();

            DirectoryInfo mountBaseInfo;
            try
            {
                mountBaseInfo = new DirectoryInfo(m_mntBase);
            }
            catch (Exception)
            {
                return new string[0];
            }

            DirectoryInfo[] mntDirs = null;
            try
            {
                mntDirs = mountBaseInfo.GetDirectories();
            }
            catch (Exception)
            {
                return new string[0];
            }

            if (mntDirs != null && mntDirs.Length > 0)
            {
                foreach (DirectoryInfo dircinfo in mntDirs)
                {
                    //check ob es einen Ordner harddisk0 gibt
                    bool hasV3Sub = false;
                    // This listing is not inside a try, so an unreadable machine folder throws out
                    // of GetMachines.
                    DirectoryInfo[] v3Subs = dircinfo.GetDirectories();
                    foreach (DirectoryInfo v3Dir in v3Subs)
                    {
                        // ignoreCase is true, so HardDisk0 also counts.
                        if (String.Compare(v3Dir.ToString(), "harddisk0", true) == 0)
                            hasV3Sub = true;
                    }
                    if (hasV3Sub)
                    {
                        retval.Add(dircinfo.Name);
                    }
                }

                return retval.ToArray();
            }
            else
            {
                return new string[0];
            }
        }


        /// <summary>
        /// Returns 2 without opening anything when the file is missing, 1 on an XmlException and 0
        /// otherwise. Elements are read by position, not by name, so the order written by
        /// SaveConfig must be kept: sim_drive, mount_base, mount_name, start_dir,
        /// show_select_machine. Fields read before a failure keep their new values.
        /// </summary>
        public static int LoadConfig()
        {
            if (!File.Exists(m_cfgFileName))
                return 2;

            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(m_cfgFileName);
                // With no resolver, no external resources are fetched while the file is read.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                // Reads the first node, such as the XML declaration SaveConfig writes;
                // ReadStartElement then moves on to the configuration element.
                reader.Read();
                reader.ReadStartElement("configuration");
                m_simDrive = reader.ReadElementString();
                m_mntBase = reader.ReadElementString();
                m_mntName = reader.ReadElementString();
                m_currentDir = reader.ReadElementString();
                try
                {
                    // Any failure here is swallowed and the previous value kept, such as a missing
                    // fifth element or text other than true/false. A four-element file therefore
                    // still loads with code 0.
                    m_showSelectDialog = bool.Parse(reader.ReadElementString());
                }
                catch
                {
                }
                return 0;
            }
            catch (XmlException)
            {
                return 1;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites the file with all five fields. A null encoding writes UTF-8, and the
        /// "True"/"False" text from bool.ToString is what LoadConfig parses back. Exceptions are
        /// not caught here.
        /// </summary>
        public static void SaveConfig()
        {
            XmlTextWriter textWriter = new XmlTextWriter(m_cfgFileName, null);
            // mit Formatierung schreiben
            textWriter.Formatting = Formatting.Indented;
            textWriter.Indentation = 4;

            textWriter.WriteStartDocument(true);
            textWriter.WriteDocType("configuration", null, null, null);

            // VMWare Config
            textWriter.WriteStartElement("configuration");
            textWriter.WriteElementString("sim_drive", m_simDrive);
            textWriter.WriteElementString("mount_base", m_mntBase);
            textWriter.WriteElementString("mount_name", m_mntName);
            textWriter.WriteElementString("start_dir", m_currentDir);
            textWriter.WriteElementString("show_select_machine", m_showSelectDialog.ToString());

            textWriter.WriteEndElement();
            textWriter.WriteEndDocument();
            textWriter.Flush();
            textWriter.Close();
        }

        /// <summary>
        /// Tries the plain id first, then VM_ plus the id, using case-sensitive matches. For
        /// example, id 4711 with machines ["VM_4711"] returns "VM_4711". If both 4711 and VM_4711
        /// exist, 4711 wins. Returns null when neither is found.
        /// </summary>
        public static string GetVMMachineName(String machineId)
        { 
            string[] vmStrings = {"", "VM_"};
            string[] vmMachines = GetMachines();

            // as we can't be sure whether, the machine has a "VM_" prefix or not, we check the machine names with and without "VM_"
            string mapped = null;
            for (int pos = 0; pos < vmStrings.Length; pos++)
            {
                foreach (string tmp in vmMachines)
                {
                    if (tmp.Equals(vmStrings[pos] + machineId))
                    {
                        mapped = tmp;
                        // Leaves only the inner loop; the check below ends the outer one.
                        break; // final break
                    }
                }
                if (mapped != null)
                    break;
            }

            return mapped;
        }
    }
}
