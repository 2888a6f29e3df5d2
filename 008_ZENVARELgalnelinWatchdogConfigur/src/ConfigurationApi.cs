/*
 * Loads the watchdog model and a separate key/value persistence store from two XML files in the
 * application's base directory, within a lazily created singleton. If either file cannot be read,
 * a default object takes its place. Callers fetch the settings for one machine by id, can
 * serialize those settings to a string, and can write either file back. SetPersistenceItemAndWrite
 * changes a value and rewrites Persistence.xml under a single lock. ClearSingleton drops the
 * instance, so the next GetSingleton rereads both files.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using ZENVAREL.galnelin.Template.Logging;
using ZENVAREL.galnelin.Template.Base;

namespace ZENVAREL.galnelin.Watchdog.Configuration
{
    public class ConfigurationApi : Basis
    {
        private CfgModel            m_cfgModel;
        private CfgPersistence      m_cfgPersistence;
        private String              m_sCfgModelLocation;
        private String              m_sPersistenceLocation;

        /// <summary>
        /// SetPersistenceItemAndWrite is the only method that takes this lock.
        /// </summary>
        protected Object m_lockThis = new Object();

        //Construktors
        static ConfigurationApi m_configurationApi;

        public static ConfigurationApi GetSingleton()
        {
            if (m_configurationApi == null)
            {
                m_configurationApi = new ConfigurationApi("");
            }
            return m_configurationApi;
        }
        /// <summary>
        /// Callers that still hold the old instance keep using it; only later GetSingleton calls
        /// get a fresh instance with newly read files.
        /// </summary>
        public static void ClearSingleton()
        {
            m_configurationApi = null;
        }
        
        /// <summary>
        /// Only a null or empty xmlConfString loads the model from file; any other value leaves
        /// m_cfgModel null. GetSingleton always passes "".
        /// </summary>
        private ConfigurationApi(String xmlConfString)
            : base(LoggingApi.LOG_SYSTEM, "", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL)
        {
            // Both files are resolved against the application's base directory, not the current
            // working directory.
            String sAppPath = AppDomain.CurrentDomain.BaseDirectory;

            m_sCfgModelLocation = Path.Combine(sAppPath, "WatchdogConfiguration.xml");
            m_sPersistenceLocation = Path.Combine(sAppPath, "Persistence.xml");

            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "sAppPath for xml configuration: " + sAppPath);
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "Location of xml configuration: " + m_sCfgModelLocation);

            if (File.Exists(m_sCfgModelLocation))
            {
                if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "Exist: " + m_sCfgModelLocation);
            }
            else
            {
                if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "Not exist: " + m_sCfgModelLocation);
            }
            // The bytes serve only the debug byte count below; the parse opens the file again, and
            // a missing file logs 0.
            Byte[] aBytes = File.Exists(m_sCfgModelLocation) ? File.ReadAllBytes(m_sCfgModelLocation) : new Byte[0];
            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "Bytes: " + aBytes.Length.ToString());

            if (xmlConfString == "" || xmlConfString == null)
            {
                try
                {
                    using (XmlTextReader serInput = new XmlTextReader(m_sCfgModelLocation))
                    {
                        // A null resolver stops the reader from fetching external DTDs or entities
                        // referenced by the file.
                        serInput.XmlResolver = null;
                        XmlSerializer serializer = new XmlSerializer(typeof(CfgModel));
                        m_cfgModel = (CfgModel)serializer.Deserialize(serInput);
                        if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "Read xml configuration ok: " + m_sCfgModelLocation);
                    }
                }
                catch (Exception ex)
                {
                    if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.Error, "Read watchdog xml configuration failed: " + ex.Message);
                    // A missing or malformed file ends up here, leaving a model with one catch-all
                    // machine holding every default.
                    m_cfgModel = new CfgModel();
                }
            }

            // The store is read whatever xmlConfString was; if the file is missing or unreadable,
            // the result is an empty store.
            try
            {
                using (XmlTextReader serInput = new XmlTextReader(m_sPersistenceLocation))
                {
                    serInput.XmlResolver = null;
                    XmlSerializer serializer = new XmlSerializer(typeof(CfgPersistence));
                    m_cfgPersistence = (CfgPersistence)serializer.Deserialize(serInput);
                    if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "Read xml configuration ok: " + m_sPersistenceLocation);
                }
            }
            catch (Exception ex)
            {
                if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.Error, "Read persistence xml configuration failed: " + ex.Message);
                m_cfgPersistence = new CfgPersistence();
            }
        }

        public static String GetVersion(System.Version version)
        {
            // Minor and Build are padded to two digits, so Version(2,3,7) gives "V2.03.07". A
            // Version built from two parts has Build -1, which formats as "-01".
            String sRev = "V" + version.Major.ToString() + "." + String.Format("{0:00}", version.Minor) + "." + String.Format("{0:00}", version.Build);
            return sRev;
        }

        /// <summary>
        /// A null model is first replaced by defaults, then the file is overwritten. Errors from
        /// Serialize are caught and dropped, but a failure to open the file in XmlWriter.Create
        /// happens before the try and does propagate.
        /// </summary>
        public void WriteConfiguration()
        {
            if (m_cfgModel == null)
            {
                m_cfgModel = new CfgModel();
            }
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;
            settings.NewLineOnAttributes = true;
            XmlWriter serOutput = XmlWriter.Create(m_sCfgModelLocation, settings);
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CfgModel));
                serializer.Serialize(serOutput, m_cfgModel);
            }
            catch (Exception)
            {
            }
            finally
            {
                serOutput.Close();
            }
        }

        public CfgModelMachine GetMachineConfiguration(String sMachineId)
        {
            return m_cfgModel.GetMachineConfiguration(sMachineId);
        }
        /// <summary>
        /// Returns the live model, so changes callers make to it are what WriteConfiguration later
        /// saves.
        /// </summary>
        public CfgModel GetConfigurationModel()
        {
            return m_cfgModel;
        }

        /// <summary>
        /// Serializes whichever entry GetMachineConfiguration chooses, so an unknown id yields the
        /// catch-all entry's XML.
        /// </summary>
        public String GetMachineConfigurationAsString(String sMachineId)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(CfgModelMachine));
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                // The parameterless UTF8Encoding emits no byte-order mark, so the decoded string
                // has no leading BOM character.
                UTF8Encoding encoding = new UTF8Encoding();
                XmlTextWriter serOutput = new XmlTextWriter(stream, encoding);
                try
                {
                    serializer.Serialize(serOutput, m_cfgModel.GetMachineConfiguration(sMachineId));
                    Byte[] aBytes = stream.ToArray();
                    String sXmlStream = encoding.GetString(aBytes);
                    return sXmlStream;
                }
                finally
                {
                    serOutput.Close();
                }
            }
        }

        /// <summary>
        /// Example: "M7" gives "M7.Items.@24003".
        /// </summary>
        public String GetItemNameOfShotCounter(String sMachineId)
        {
            return sMachineId + ".Items." + GetShotCounterId();
        }
        public String GetShotCounterId()
        {
            return "@24003";
        }
        public CfgPersistence GetPersistenceData()
        {
            return m_cfgPersistence;
        }
        /// <summary>
        /// Overwrites Persistence.xml; an exception is thrown to the caller only after the writer
        /// is closed.
        /// </summary>
        public void WritePersistenceData()
        {
            XmlTextWriter serOutput = new XmlTextWriter(m_sPersistenceLocation, Encoding.UTF8);
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CfgPersistence));
                serializer.Serialize(serOutput, m_cfgPersistence);
            }
            finally
            {
                serOutput.Close();
            }
        }
        /// <summary>
        /// Both the update and the file write happen under the instance lock, so concurrent calls
        /// cannot interleave them. If the write throws, the in-memory value has already changed.
        /// </summary>
        public void SetPersistenceItemAndWrite(String sKey, String sValue)
        {
            lock (m_lockThis)
            {
                GetPersistenceData().SetItemValue(sKey, sValue);
                WritePersistenceData();
            }
        }
    }
}
