using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Text;

using ZENVAREL.galnelin.Template.Base;
using ZENVAREL.galnelin.Template.Logging;



namespace ZENVAREL.galnelin.Template.ConfigurationApp
{
    /// <summary>
    /// class ConfigurationApi
    /// A class to access the configuration of the synchronizer.
    /// </summary>
    public class ConfigurationApi : Basis
    {
        private CfgModel m_cfgModel;
        private CfgPersistence m_cfgPersistence;

        private string m_sCfgModelLocation;
        private string m_sPersistenceLocation;

        private static ConfigurationApi m_configurationApi = null;

        /// <summary>
        /// get empty (-new) configuration model
        /// </summary>
        /// <returns>empty configuration model</returns>
        public CfgModel GetEmptyConfigurationModel()
        {
            return new CfgModel();
        }

        /// <summary>
        /// format a version as string
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static string GetVersion(Version version)
        {

            // Minor and Build are zero-padded to two digits. For example, 4.2.7 gives "V4.02.07"
            // and 4.123.5 gives "V4.123.05". A Version without a build number has Build −1, which
            // gives "-01".
            string sVersion = "V" + version.Major.ToString() + "." + string.Format("{0:00}", version.Minor) + "." + string.Format("{0:00}", version.Build);
            return sVersion;
        }

        /// <summary>
        /// check for singleton instance of ConfigurationApi
        /// </summary>
        /// <returns>instance of ConfigurationApi</returns>
        public static ConfigurationApi GetSingleton()
        {
            if (m_configurationApi == null)
            {
                // create new instance
                m_configurationApi = new ConfigurationApi("");
            }
            return m_configurationApi;
        }

        protected object m_lockThis = new object();
        private ConfigurationApi(string xmlConfString)
            : base(LoggingApi.LOG_SYSTEM, "", LoggingApi.LOG_TYPE_DEFAULT, LoggingApi.LOG_STATE_NORMAL)
        {
            string sAppPath = AppDomain.CurrentDomain.BaseDirectory;
            // Both files are looked up in the application base directory, not in the current
            // working directory.
            m_sCfgModelLocation = Path.Combine(sAppPath, "SynchronizerConfiguration.xml");
            m_sPersistenceLocation = Path.Combine(sAppPath, "SynchronizerPersistence.xml");

            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "sAppPath for xml configuration: " + sAppPath);

            if (xmlConfString == "" || xmlConfString == null)
            {
                try
                {
                    // Load configuration model from xml file
                    using (XmlTextReader modelReader = new XmlTextReader(m_sCfgModelLocation))
                    {
                        // Without a resolver, the reader does not fetch external DTDs or entities
                        // that the file refers to.
                        modelReader.XmlResolver = null;
                        try
                        {
                            XmlSerializer mySerializer = new XmlSerializer(typeof(CfgModel));
                            m_cfgModel = (CfgModel)mySerializer.Deserialize(modelReader);

                            if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "Read xml configuration ok: " + m_sCfgModelLocation);
                        }
                        finally
                        {
                            modelReader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A missing or unreadable file is logged and replaced by the default model.
                    // Nothing is written back at this point.
                    if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.Error, "Read xml configuration failed: " + ex.Message);

                    m_cfgModel = new CfgModel();
                }
            }

            // Load persistence model from xml file
            try
            {
                using (XmlTextReader modelReader = new XmlTextReader(m_sPersistenceLocation))
                {
                    modelReader.XmlResolver = null;
                    try
                    {

                        XmlSerializer mySerializer = new XmlSerializer(typeof(CfgPersistence));
                        m_cfgPersistence = (CfgPersistence)mySerializer.Deserialize(modelReader);

                        if (LoggingApi.IsServiceDebugEnabled()) WriteServiceLog(ESeverity.Debug, "Read xml configuration ok: " + m_sPersistenceLocation);
                    }
                    finally
                    {
                        modelReader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.Error, "Read persistence xml configuration failed: " + ex.Message);

                // Persistence starts empty when its file is missing or unreadable.
                m_cfgPersistence = new CfgPersistence();
            }
        }

        /// <summary>
        /// Write xml file and add new configuration lines (if not exist).
        /// </summary>
        public void WriteConfiguration()
        {
            if (m_cfgModel == null)
            {
                m_cfgModel = new CfgModel();
            }

            XmlWriterSettings oSettings = new XmlWriterSettings();
            oSettings.Indent = true;
            oSettings.OmitXmlDeclaration = true;
            oSettings.NewLineOnAttributes = true;
            XmlWriter writer = XmlWriter.Create(m_sCfgModelLocation, oSettings);

            try
            {
                XmlSerializer Serializer = new XmlSerializer(typeof(CfgModel));
                Serializer.Serialize(writer, m_cfgModel);
            }
            catch (Exception ex)
            {
                if (LoggingApi.IsServiceErrorEnabled()) WriteServiceLog(ESeverity.Error, "Write xml configuration failed: " + ex.Message);
                throw;
            }
            finally
            {
                writer.Close();
            }
        }

        /// <summary>
        /// get machine configuration
        /// </summary>
        /// <param name="sMachineId"></param>
        /// <returns></returns>
        public CfgModelMachine GetMachineConfiguration(string sMachineId)
        {
            // Returns null when neither the id nor MACHINE_ID_ALL is configured.
            return m_cfgModel.GetMachineConfiguration(sMachineId);
        }

        /// <summary>
        /// get configuration model
        /// </summary>
        /// <returns>configuration model</returns>
        public CfgModel GetConfigurationModel()
        {
            return m_cfgModel;
        }

        /// <summary>
        /// get machine configuration as string
        /// </summary>
        /// <param name="sMachineId">machine id</param>
        /// <returns>machine configuration as string</returns>
        public string GetMachineConfigurationAsString(string sMachineId)
        {
            // Serializer is only capable to serialize to stream
            XmlSerializer oSerializer = new XmlSerializer(typeof(CfgModelMachine));

            using (MemoryStream oStream = new MemoryStream())
            {
                // new UTF8Encoding() emits no byte order mark, so the returned string starts
                // directly with XML.
                UTF8Encoding oEncoding = new UTF8Encoding();
                XmlTextWriter oWriter = new XmlTextWriter(oStream, oEncoding);
                try
                {
                    oSerializer.Serialize(oWriter, m_cfgModel.GetMachineConfiguration(sMachineId));

                    byte[] buffer = oStream.ToArray();
                    string sOut = oEncoding.GetString(buffer);
                    return sOut;
                }
                finally
                {
                    oWriter.Close();
                }
            }
        }

        /// <summary>
        /// get item name of shot counter
        /// </summary>
        /// <param name="sMachineId">maschine id</param>
        /// <returns>item name of shot counter</returns>
        public string GetItemNameOfShotCounter(string sMachineId)
        {
            // For example, machine id "M1" gives "M1.Items.@24003".
            return sMachineId + ".Items." + GetShotCounterId();
        }

        /// <summary>
        /// get shot counter id
        /// </summary>
        /// <returns>shot counter id</returns>
        public string GetShotCounterId()
        {
            return "@24003";
        }

        /// <summary>
        /// Read persistence data.
        /// </summary>
        /// <returns>persistence data</returns>
        public CfgPersistence GetPersistenceData()
        {
            return m_cfgPersistence;
        }

        /// <summary>
        /// Write Persistence Data in XmlTextWriter.
        /// </summary>
        public void WritePersistenceData()
        {
            XmlWriterSettings oSettings = new XmlWriterSettings();
            oSettings.Indent = true;
            oSettings.OmitXmlDeclaration = true;
            oSettings.NewLineOnAttributes = true;
            // As in WriteConfiguration, serialization errors here propagate to the caller.
            XmlWriter writer = XmlWriter.Create(m_sPersistenceLocation, oSettings);

            try
            {
                XmlSerializer Serializer = new XmlSerializer(typeof(CfgPersistence));
                Serializer.Serialize(writer, m_cfgPersistence);
            }
            finally
            {
                writer.Close();
            }
        }

        /// <summary>
        /// set the value of a container for name / value pair and then write it
        /// </summary>
        /// <param name="sKey">name</param>
        /// <param name="sValue">value</param>
        public void SetPersistenceItemAndWrite(string sKey, string sValue)
        {
            // Holding m_lockThis across both steps keeps two callers of this method from writing
            // the file at the same time. WritePersistenceData called directly does not take this
            // lock.
            lock (m_lockThis)
            {
                GetPersistenceData().SetItemValue(sKey, sValue);
                WritePersistenceData();
            }
        }

    }

}
