using System;
using System.Collections;
using Zenvarel.Milan.Tools;
using System.Resources;

namespace Zenvarel.Milan.Configuration
{
    /// <summary>
    /// Representation of configurable attributes.
    /// </summary>
    public class CfgConfiguration : CfgItemBase
    {
        /// <summary>
        /// Same gateway id as the one in the default gateway.ini content written by the
        /// constructor.
        /// </summary>
        public const String EMSSERVER = "EmsServer";

        protected String m_sEmsPath;
        protected CfgStationDictionary m_stationDictionary;
        protected CfgMachineDictionary m_machineDictionary;
        protected CfgPortDictionary m_portDictionary;
        protected CfgGatewayDictionary m_gatewayDictionary;
        protected CfgGeneralAttributes m_generalAttributes;
        /// <summary>
        /// Holds one instance per normalized folder path; GetSingleton locks this list for every
        /// lookup and insert.
        /// </summary>
        protected static ArrayList m_singletonArray = new ArrayList();

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="sEmsPath">Local path to ems configuration files (ends with '\').</param>
        protected CfgConfiguration(string sEmsPath)
            : base(null)
        {
            // Each holder is created and added to m_childs; the closing ReadIni reads every child
            // again in this order, and that is the only read of the station dictionary.
            m_sEmsPath = sEmsPath;
            m_machineDictionary = new CfgMachineDictionary(m_sEmsPath + "machine.ini");
            m_machineDictionary.ReadIni();
            m_childs.Add(m_machineDictionary);

            m_stationDictionary = new CfgStationDictionary(m_sEmsPath + "station2.ini");
            m_childs.Add(m_stationDictionary);

            m_portDictionary = new CfgPortDictionary(m_sEmsPath + "port.ini");
            m_portDictionary.ReadIni();
            m_childs.Add(m_portDictionary);

            String emsCrawlerServers1 = "";

            String sInitialContentOfGatewaysIni = "[GATEWAYS]\r\n1=EmsServer\r\n\r\n[EmsServer]\r\nPORT=80\r\nIPADDRESS=127.0.0.1\r\nSTATIONS=" + emsCrawlerServers1 + "\r\n";
            sInitialContentOfGatewaysIni += "SMB_PATH=\r\n";

            m_gatewayDictionary = new CfgGatewayDictionary(m_sEmsPath + "gateway.ini", sInitialContentOfGatewaysIni);
            m_gatewayDictionary.ReadIni();
            m_childs.Add(m_gatewayDictionary);

            // General attributes live in machine.ini too, beside the machine dictionary.
            m_generalAttributes = new CfgGeneralAttributes(m_sEmsPath + "machine.ini");
            m_generalAttributes.ReadIni();
            m_childs.Add(m_generalAttributes);

            ReadIni();
        }

        /// <summary>
        /// Produces a unique instance for a given filename.
        /// </summary>
        /// <param name="sEmsPath">Local path to ems configuration files (ends with '\').</param>
        /// <returns>The configuration of the machine.</returns>
        public static CfgConfiguration GetSingleton(string sEmsPath)
        {
            // Lookup and construction both run under the lock, so concurrent callers with the same
            // path get one instance, but they wait while its files are read.
            lock (m_singletonArray)
            {
                // Appending the backslash makes "C:\ems" and "C:\ems\" share one instance. A null
                // path throws here.
                if (!sEmsPath.EndsWith("\\"))
                {
                    sEmsPath = sEmsPath + "\\";
                }

                // search an existing instance
                foreach (CfgConfiguration instance in m_singletonArray)
                {
                    // Ordinal, case-sensitive compare: "C:\EMS\" and "c:\ems\" produce two
                    // instances.
                    if (instance.GetEmsPath() == sEmsPath) return instance;
                }

                // return a new instance
                CfgConfiguration cfgNew = new CfgConfiguration(sEmsPath);

                // Cached only after construction succeeded, so a constructor exception leaves
                // nothing behind and the next call tries again.
                m_singletonArray.Add(cfgNew);
                return cfgNew;
            }
        }


        /// <summary>
        /// Returns the fully qualified machine ini file path and name.
        /// </summary>
        /// <remarks>
        /// Relevant for timestamp access.</remarks>
        /// <returns>Fully qualified machine ini file path and name</returns>
        public String GetMachineIni()
        {
            return m_machineDictionary.GetIniFile();
        }

        /// <summary>
        /// Returns the fully qualified port ini file path and name.
        /// </summary>
        /// <remarks>
        /// Relevant for timestamp access.</remarks>
        /// <returns>Fully qualified port ini file path and name</returns>
        public String GetPortIni()
        {
            return m_portDictionary.GetIniFile();
        }

        /// <summary>
        /// Returns the local path of the ems configuration files.
        /// </summary>
        /// <returns>Local path to ems configuration files.</returns>
        public String GetEmsPath()
        {
            return m_sEmsPath;
        }

        /// <summary>
        /// Returns the holder.
        /// </summary>
        /// <returns>the list of gateways with same path and name as ems.</returns>
        public CfgGatewayDictionary GetGatewayDictionary()
        {
            return m_gatewayDictionary;
        }

        /// <summary>
        /// Returns the holder.
        /// </summary>
        /// <returns>machine dictionary.</returns>
        public CfgMachineDictionary GetMachineDictionary()
        {
            return m_machineDictionary;
        }

        /// <summary>
        /// Returns the holder.
        /// </summary>
        /// <returns>port dictionary.</returns>
        public CfgPortDictionary GetPortDictionary()
        {
            return m_portDictionary;
        }

        /// <summary>
        /// Returns the holder.
        /// </summary>
        /// <returns>general attributes.</returns>
        public CfgGeneralAttributes GetGeneralAttributes()
        {
            return m_generalAttributes;
        }

        /// <summary>
        /// Reads configuration from ini files for all objects.
        /// </summary>
        public void ReadIniFromFile()
        {
            // Files are reloaded before the item tree reads them; the other order would fill the
            // items from the previous file contents.
            long lBegin = DateTime.Now.Ticks;

            // read ini files.
            TooIniFile.ReadIniFromFile();

            // read ini structure from hashtable
            base.ReadIni();
        }
        /// <summary>
        /// Writes all objects to Ini vars.
        /// </summary>
        public String[] WriteIni2File()
        {
            // The item tree is copied into the ini data before the files are written; the other
            // order would write the previous values.
            long lBegin = DateTime.Now.Ticks;

            // write ini structure to hashtable
            base.WriteIni();

            // write ini files
            return TooIniFile.WriteIni2File();
        }

        /// <summary>
        /// True, if some ini file timestamp has changed.
        /// </summary>
        /// <returns>True, if some ini file timestamp has changed</returns>
        public static bool IsAnyIniFileChanged()
        {
            // Static: does not depend on any one configuration instance.
            return TooIniFile.IsAnyIniFileChanged();
        }

        /// <summary>
        /// Returns a string representation which is used in the tree representation in wizard.
        /// </summary>
        public override String GetLabel()
        {
            return "Configuration " + m_machineDictionary.GetIniFile();
        }

        /// <summary>
        /// Returns the machine with given generic machine number or null.
        /// </summary>
        /// <param name="machNumber">Number of searched machinen</param>
        /// <returns>Machine attributes having machNumber.</returns>
        public CfgMachineAttributes GetMachine(String machNumber)
        {
            // Exact, case-sensitive match; the first machine found wins, null if none.
            foreach (CfgMachineAttributes machine in GetMachineDictionary().GetChilds())
            {
                if (machine.GetMachineId().Equals(machNumber))
                {
                    return machine;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns Xfi ini file for given station or CFG_INHERITED.
        /// </summary>
        /// <param name="sStationId">Station name to search xfi path for.</param>
        /// <returns>Xfi ini file path and name of station or CFG_INHERITED</returns>
        public string GetXfiPathOfStation(String sStationId)
        {
            // Returns CFG_INHERITED, never null, when no station matches; the match is
            // case-sensitive, unlike the gateway lookups.
            foreach (CfgStationAttributes station in m_stationDictionary.GetChilds())
            {
                if (station.GetStationId().Equals(sStationId))
                {
                    return station.GetItemValue(ECfgItemId._sXFiPathAndFileName).GetAsString();
                }
            }

            return CFG_INHERITED;
        }

        /// <summary>
        /// Returns attributes of peripheral station or null.
        /// </summary>
        /// <param name="sStationId">Station ID to search for.</param>
        /// <returns>Station attributes of peripheral station or null.</returns>
        public CfgStationAttributes GetStation(String sStationId)
        {
            // Same case-sensitive search as GetXfiPathOfStation, but null when nothing matches.
            foreach (CfgStationAttributes station in m_stationDictionary.GetChilds())
            {
                if (station.GetStationId().Equals(sStationId))
                {
                    return station;
                }
            }

            return null;
        }
    }

}
