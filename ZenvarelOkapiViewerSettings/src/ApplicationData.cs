using System;
using System.IO;
using System.Xml.Serialization;

namespace Zenvarel.Okapi.Viewer.Settings
{
    /// <summary>
    /// The viewer host's local settings: the places of the viewer programs and their data.
    /// </summary>
    public class LocalSetting
    {
        /// <summary>The vm_loader configuration file.</summary>
        public string PathToVMCfg = "";
        /// <summary>"0" starts VirtualBox directly, any other value the virtmould launcher.</summary>
        public string VirtMouldVersion = "0";
        public string VirtualBoxApplicationPath = "";
        /// <summary>Arguments of VirtualBox; &lt;CC300VMSetupVersNo&gt; is replaced by the setup version.</summary>
        public string VirtualBoxApplicationArgs = "";
        public string VirtMouldFullFilename = "";
        /// <summary>Holds &lt;MachineId&gt;\*.deb and netdrive\&lt;MachineId&gt;\1\data.</summary>
        public string CC300VMModelFolder = "";
        /// <summary>The virtual machine's autoload folder for .deb packages.</summary>
        public string CC300AutoloadFolder = "";
    }

    /// <summary>
    /// Application-wide data of the viewer host; LocalSetting is read once from
    /// ViewerSettings.xml beside the executable (the defaults when it is missing).
    /// </summary>
    public class ApplicationData
    {
        private static ApplicationData m_instance;
        private readonly LocalSetting m_localSetting;

        private ApplicationData()
        {
            string sFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViewerSettings.xml");
            if (File.Exists(sFile))
            {
                using (FileStream stream = File.OpenRead(sFile))
                {
                    m_localSetting = (LocalSetting)new XmlSerializer(typeof(LocalSetting)).Deserialize(stream);
                }
            }
            else
            {
                m_localSetting = new LocalSetting();
            }
        }

        public static ApplicationData Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new ApplicationData();
                }
                return m_instance;
            }
        }

        public LocalSetting LocalSetting
        {
            get { return m_localSetting; }
        }
    }
}
