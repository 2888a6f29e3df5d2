/*
 * Tests the EMS configuration layer against a private copy of the sample EMS folder. The first
 * test reads machines, ports, stations, gateways and general settings from the ini files. The
 * second saves changes and reads them back, and the third round-trips the plant configuration
 * model through XML. CopySampleEms gives each caller, including the facade and program tests, its
 * own scratch folder, so files rewritten by one test never reach another.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Xunit;
using Zenvarel.Milan.Configuration;
using Zenvarel.Okapi.Configuration.SerializeModel;

namespace Tests
{
    public class EmsConfigurationTests
    {
        /// <summary>
        /// A copy of the sample EMS folder that ships with the program.
        /// </summary>
        public static string CopySampleEms(string sName)
        {
            // NewDir adds a random suffix to the name, so the same name used twice still gives two
            // folders.
            string sEms = TestSupport.NewDir(sName);
            // The samples folder is found four levels above the test assembly's folder, and only
            // its top-level files are copied.
            foreach (string sFile in Directory.GetFiles(Path.Combine(TestSupport.BinDir, "..", "..", "..", "..", "samples", "ems")))
            {
                File.Copy(sFile, Path.Combine(sEms, Path.GetFileName(sFile)));
            }
            return sEms;
        }

        [Fact]
        public void ReadsMachinesPortsStationsGatewaysAndGeneralSettings()
        {
            string sEms = CopySampleEms("ems-read");
            // Adds a machine for station 2 on a new line, yet the assertion below expects the
            // dictionary to list only M1.
            File.AppendAllText(Path.Combine(sEms, "machine.ini"), "\r\n[M2]\r\nSTATION=2\r\n");
            CfgConfiguration cfg = CfgConfiguration.GetSingleton(sEms);

            CfgMachineAttributes machine = cfg.GetMachine("M1");
            Assert.Single(cfg.GetMachineDictionary().GetChilds());
            Assert.Equal("1", machine.GetItemValue(ECfgItemId.DATA_OSC).GetAsString());
            // Machine_Name and DESCRIPTION both read Press 1 here, and the save test expects a
            // change of DESCRIPTION to show through Machine_Name.
            Assert.Equal("Press 1", machine.GetItemValue(ECfgItemId.Machine_Name).GetAsString());
            Assert.Equal("Press 1", machine.GetItemValue(ECfgItemId.DESCRIPTION).GetAsString());
            Assert.Equal((int)ECfgMachType.EE, machine.GetItemValue(ECfgItemId.GAMM_MachType).GetAsInt());
            Assert.Equal((int)ECfgMachType.EE, machine.GetItemValue(ECfgItemId.MachineControlMachineType).GetAsInt());
            // The machine's EM_FOLDER_SYNC reads as the CFG_INHERITED marker, while the general
            // attributes further down give SYNC.
            Assert.Equal(CfgItemBase.CFG_INHERITED, machine.GetItemValue(ECfgItemId.EM_FOLDER_SYNC).GetAsString());
            Assert.False(machine.GetItemValue(ECfgItemId.MachineControlOnLocalhost).GetAsBool());

            CfgPortAttributes port = (CfgPortAttributes)cfg.GetPortDictionary().GetChilds()[0];
            Assert.Equal("M1", port.GetPortId());
            Assert.Equal("127.0.0.1", port.GetItemValue(ECfgItemId.ip_address).GetAsString());
            Assert.Equal("127.0.0.1", port.GetItemValue(ECfgItemId.InjectionMoldingMachineIpAddress).GetAsString());

            Assert.Equal(CfgItemBase.CFG_INHERITED, cfg.GetXfiPathOfStation("1"));
            // An unknown station id gives null rather than an exception.
            Assert.Null(cfg.GetStation("9"));

            // gateway.ini is created with its default gateway.
            Assert.NotNull(cfg.GetGatewayDictionary().FindGateway("emsserver"));
            Assert.True(File.Exists(Path.Combine(sEms, "gateway.ini")));

            CfgGeneralAttributes general = cfg.GetGeneralAttributes();
            Assert.Equal("SYNC", general.GetItemValue(ECfgItemId.EM_FOLDER_SYNC).GetAsString());
            Assert.Equal("@_#$%&.+-", general.GetItemValue(ECfgItemId.LMIP_AllowedPartdataSpecialChars).GetAsString());
            Assert.Equal("ExcludeSync", general.GetItemValue(ECfgItemId.ftpSynchronizationLockExtension).GetAsString());
            Assert.Equal(300, general.GetItemValue(ECfgItemId.ftpSynchronizationLockTimeout).GetAsInt());
            Assert.Equal("1", general.GetItemValue(ECfgItemId.GOODSIN_ACTIVE).GetAsString());
        }

        [Fact]
        public void ChangesAreSavedAndReadBack()
        {
            string sEms = CopySampleEms("ems-write");
            CfgConfiguration cfg = CfgConfiguration.GetSingleton(sEms);
            CfgGatewayDictionary gateways = cfg.GetGatewayDictionary();
            gateways.AddGateway(gateways.CreateGateway("Gw2"));
            // Gw2 is already added, so a name differing only in case is refused with an exception;
            // FindGateway("gw2") later shows that lookups also ignore case.
            Assert.Throws<Exception>(() => gateways.CreateGateway("GW2"));
            // Removes the default gateway found as emsserver in the read test, which leaves only
            // Gw2.
            gateways.RemoveGateway("EmsServer");
            cfg.GetMachine("M1").GetItemValue(ECfgItemId.DESCRIPTION).SetAsString("Press 1a");
            // The password must not appear as plain text in machine.ini, yet it must read back
            // unchanged after ReadIniFromFile.
            cfg.GetMachine("M1").GetItemValue(ECfgItemId.MachineControlServiceUserPassword).SetAsString("s3cret");
            // RFS_PARTS_DIR is bound to two items; a change of the first one is saved.
            cfg.GetGeneralAttributes().GetItemValue(ECfgItemId.gen_sRFSPartsDir).SetAsString("PARTS2");

            string[] saWritten = cfg.WriteIni2File();
            // WriteIni2File returns the paths it wrote; backslashes are turned into slashes so
            // they match the form Path.Combine gives here.
            Assert.Contains(Path.Combine(sEms, "gateway.ini"), Array.ConvertAll(saWritten, s => s.Replace('\\', '/')));
            Assert.DoesNotContain("s3cret", File.ReadAllText(Path.Combine(sEms, "machine.ini")));
            // After the write, no ini file counts as changed.
            Assert.False(CfgConfiguration.IsAnyIniFileChanged());

            // This value is never saved, so ReadIniFromFile replaces it with the saved Press 1a,
            // which is read back through the bound Machine_Name.
            cfg.GetMachine("M1").GetItemValue(ECfgItemId.DESCRIPTION).SetAsString("unsaved");
            cfg.ReadIniFromFile();
            Assert.Equal("Press 1a", cfg.GetMachine("M1").GetItemValue(ECfgItemId.Machine_Name).GetAsString());
            Assert.Equal("s3cret", cfg.GetMachine("M1").GetItemValue(ECfgItemId.MachineControlServiceUserPassword).GetAsString());
            // EM_FOLDER_SYNC now yields PARTS2, the value saved through gen_sRFSPartsDir.
            Assert.Equal("PARTS2", cfg.GetGeneralAttributes().GetItemValue(ECfgItemId.EM_FOLDER_SYNC).GetAsString());
            // The emptied list entry after the last gateway ends the list.
            Assert.Single(gateways.GetChilds());
            Assert.NotNull(gateways.FindGateway("gw2"));

            string sPortIni = Path.Combine(sEms, "port.ini");
            File.AppendAllText(sPortIni, "EM_FTP_LOCATION=edited\r\n");
            // The write time is pushed a minute ahead so it differs from the one recorded at the
            // last read, even within the file system's timestamp resolution.
            File.SetLastWriteTimeUtc(sPortIni, DateTime.UtcNow.AddMinutes(1));
            Assert.True(CfgConfiguration.IsAnyIniFileChanged());
            cfg.ReadIniFromFile();
            // Rereading records the new file state, so the change flag clears.
            Assert.False(CfgConfiguration.IsAnyIniFileChanged());
        }

        [Fact]
        public void PlantConfigurationXmlKeepsGatewaysMachinesPortsAndSecrets()
        {
            // Builds one gateway Hall1 holding machine M1 with its port, serializes it to XML text
            // and reads it back.
            Machine machine = new Machine();
            machine.MachineId = "M1";
            machine.Type = ECfgMachType.CFG_MACH_EMAC_CC300_VNC_SC;
            machine.PortConf = new Port();
            machine.PortConf.IpAddress = "127.0.0.1";
            machine.CC300_SSH_Password_SET("s3cret");
            Gateway gateway = new Gateway();
            gateway.ComputerName = "Hall1";
            gateway.Machines.Add(machine);
            e_factoryConfiguration config = new e_factoryConfiguration();
            config.Gateways.Add(gateway);

            XmlSerializer serializer = new XmlSerializer(typeof(e_factoryConfiguration));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, config);
            // The password, set through the setter, must not be in the XML text, yet the read
            // copy's getter returns it.
            Assert.DoesNotContain("s3cret", writer.ToString());
            e_factoryConfiguration read = (e_factoryConfiguration)serializer.Deserialize(new StringReader(writer.ToString()));

            // Lookups return the very instance in the Gateways list: by name regardless of case
            // (HALL1 finds Hall1), and by a machine id it holds.
            Assert.Same(read.Gateways[0], read.GetGatewayByName("HALL1"));
            Assert.Same(read.Gateways[0], read.GetGatewayOfMachine("M1"));
            Assert.Null(read.GetGatewayOfMachine("M9"));
            Machine readMachine = read.Gateways[0].Machines[0];
            Assert.Equal(ECfgMachType.CFG_MACH_EMAC_CC300_VNC_SC, readMachine.Type);
            Assert.Equal("127.0.0.1", readMachine.PortConf.IpAddress);
            Assert.Equal("s3cret", readMachine.CC300_SSH_Password_GET());
        }
    }
}
