/*
 * Runs the viewer host once per machine against a generated plant configuration, then checks its
 * output lines and the call log written by the viewer programs copied from stubs/viewers. Dir
 * builds the shared folder with the plant file and the host settings once, and the first use
 * triggers it. View starts the host for one machine, online or with a part data folder, and waits
 * for it to exit. LastCall reads the command line of the most recent viewer program start. The
 * last test calls the viewer factory directly instead of going through the host.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Xunit;
using Zenvarel.Milan.Configuration;
using Zenvarel.Okapi.Configuration.SerializeModel;
using Zenvarel.Okapi.Viewer.ViewerInterface;

namespace Tests
{
    /// <summary>
    /// The viewer library through its example host, run under Xvfb with the stand-in viewer
    /// programs of stubs/viewers.
    /// </summary>
    public class ViewerTests
    {
        /// <summary>
        /// Holds the folder built by Dir and is shared by every test in this class, so the setup
        /// runs only once per run.
        /// </summary>
        static string m_sDir;

        /// <summary>
        /// A folder with a copy of the stand-in viewers, an EBIAS root, a plant configuration and
        /// the host's ViewerSettings.xml pointing at them.
        /// </summary>
        static string Dir
        {
            get
            {
                if (m_sDir != null)
                {
                    return m_sDir;
                }
                m_sDir = TestSupport.NewDir("viewer");
                // cp -a copies the viewers folder from stubs, found four levels above the binary
                // folder, into the new folder.
                TestSupport.Run("cp", "-a \"" + Path.Combine(TestSupport.BinDir, "..", "..", "..", "..", "stubs", "viewers") + "\" " + m_sDir, "");
                // E1 gets an EBIAS.BIN and E2 an EBIAS32.BIN, which matches the EBIASViewer and
                // EBIAS32Viewer the offline test expects for them.
                Directory.CreateDirectory(Path.Combine(m_sDir, "ebias", "MACHINES", "E1", "MACH", "EBIAS"));
                Directory.CreateDirectory(Path.Combine(m_sDir, "ebias", "MACHINES", "E2", "MACH", "EBIAS"));
                File.WriteAllText(Path.Combine(m_sDir, "ebias", "MACHINES", "E1", "MACH", "EBIAS", "EBIAS.BIN"), "");
                File.WriteAllText(Path.Combine(m_sDir, "ebias", "MACHINES", "E2", "MACH", "EBIAS", "EBIAS32.BIN"), "");
                // The model.deb file in vm/V2 is expected to show up in the autoload folder after
                // V2 is viewed offline.
                Directory.CreateDirectory(Path.Combine(m_sDir, "vm", "V2"));
                File.WriteAllText(Path.Combine(m_sDir, "vm", "V2", "model.deb"), "deb");
                // vm_loader.xml points start_dir at the viewers folder and mount_base at vm/mount.
                // OfflineCc300ViewerIsTheVmLoader reads these values back.
                File.WriteAllText(Path.Combine(m_sDir, "vm_loader.xml"), "<!DOCTYPE configuration><configuration><sim_drive>S:</sim_drive><mount_base>" +
                    Path.Combine(m_sDir, "vm", "mount") + "</mount_base><mount_name></mount_name><start_dir>" + Path.Combine(m_sDir, "viewers") +
                    "</start_dir><show_select_machine>0</show_select_machine></configuration>");
                // The settings point at the files built here. The escaped <CC300VMSetupVersNo> in
                // the arguments is expected to show up replaced by 4.10 in the VirtualBox call.
                TestSupport.WriteBeside("ViewerSettings.xml", "<LocalSetting><PathToVMCfg>" + Path.Combine(m_sDir, "vm_loader.xml") + "</PathToVMCfg>" +
                    "<VirtMouldVersion>0</VirtMouldVersion><VirtualBoxApplicationPath>" + Path.Combine(m_sDir, "viewers", "VirtualBox") + "</VirtualBoxApplicationPath>" +
                    "<VirtualBoxApplicationArgs>--startvm CC300-&lt;CC300VMSetupVersNo&gt; " + Path.Combine(m_sDir, "vm", "netdrive", "V2", "1", "data") + "</VirtualBoxApplicationArgs>" +
                    "<CC300VMModelFolder>" + Path.Combine(m_sDir, "vm") + "</CC300VMModelFolder><CC300AutoloadFolder>" + Path.Combine(m_sDir, "autoload") + "</CC300AutoloadFolder></LocalSetting>");

                // Each machine tests one case: V1 Euromap VNC, V2 VNC through an SSH tunnel, V3 a
                // refused SSH login, R1 the remote viewer, E1 EBIAS, E2 teleservice, and X1 a type
                // with no viewer.
                Gateway gateway = new Gateway();
                gateway.ComputerName = "Hall1";
                gateway.Machines.Add(NewMachine("V1", ECfgMachType.CFG_MACH_EUROMAP_CC300_VNC_SC, ECfgDriverType.CFG_DRV_RS232));
                Machine tunnelled = NewMachine("V2", ECfgMachType.CFG_MACH_EDUO_CC300_VNC_SC, ECfgDriverType.CFG_DRV_RS232);
                tunnelled.CC300_SSH_Enabled = true;
                tunnelled.CC300_SSH_Username_SET("x2fitest");
                tunnelled.CC300_SSH_Password_SET("x2fi-Test1");
                gateway.Machines.Add(tunnelled);
                Machine refused = NewMachine("V3", ECfgMachType.CFG_MACH_EDUO_CC300_VNC_SC, ECfgDriverType.CFG_DRV_RS232);
                refused.CC300_SSH_Enabled = true;
                refused.CC300_SSH_Username_SET("x2fitest");
                // This password does not match the SSH account, so V3 must end with
                // RESPONSE_VIEWER_CONNECTION_REFUSED.
                refused.CC300_SSH_Password_SET("wrong");
                gateway.Machines.Add(refused);
                gateway.Machines.Add(NewMachine("R1", ECfgMachType.CFG_MACH_EDUO_CC300_SC, ECfgDriverType.CFG_DRV_RS232));
                gateway.Machines.Add(NewMachine("E1", ECfgMachType.CFG_MACH_EMAC_CC100, ECfgDriverType.CFG_DRV_RS232));
                Machine teleservice = NewMachine("E2", ECfgMachType.CFG_MACH_EMAC_CC100, ECfgDriverType.CFG_DRV_CEDP);
                // Enable_Teleservice_Viewer makes E2's online viewer CC100TeleserviceViewer.
                teleservice.Enable_Teleservice_Viewer = true;
                gateway.Machines.Add(teleservice);
                gateway.Machines.Add(NewMachine("X1", ECfgMachType.MACH_OTHER, ECfgDriverType.CFG_DRV_RS232));
                e_factoryConfiguration config = new e_factoryConfiguration();
                config.Gateways.Add(gateway);
                // XmlSerializer writes the configuration to plant.xml. The host reads that file,
                // and so does the last test.
                using (FileStream stream = File.Create(Path.Combine(m_sDir, "plant.xml")))
                {
                    new XmlSerializer(typeof(e_factoryConfiguration)).Serialize(stream, config);
                }
                return m_sDir;
            }
        }

        static Machine NewMachine(string sId, ECfgMachType eType, ECfgDriverType eProtocol)
        {
            Machine machine = new Machine();
            machine.MachineId = sId;
            machine.Type = eType;
            machine.PortConf = new Port();
            machine.PortConf.IpAddress = "127.0.0.1";
            machine.PortConf.Protocol = eProtocol;
            return machine;
        }

        /// <summary>
        /// Runs the host for a machine (offline when a part data folder is given) and returns its
        /// output.
        /// </summary>
        static MonoProgram View(string sMachineId, string sPartData)
        {
            // The arguments are the plant file, the machine ID, the viewers folder, the EBIAS root
            // and, for offline viewing only, the part data folder, all quoted except the ID.
            MonoProgram host = new MonoProgram("ViewerHost.exe", "\"" + Path.Combine(Dir, "plant.xml") + "\" " + sMachineId + " \"" +
                Path.Combine(Dir, "viewers") + "\" \"" + Path.Combine(Dir, "ebias") + "\"" + (sPartData == null ? "" : " \"" + sPartData + "\""), true);
            // The assert fails if the host has not exited within the 60000 limit.
            Assert.True(host.WaitForExit(60000));
            return host;
        }

        static string LastCall()
        {
            // Each viewer program start adds a line to calls.log, so the last line belongs to the
            // host run just checked.
            string[] saCalls = File.ReadAllLines(Path.Combine(Dir, "viewers", "calls.log"));
            return saCalls[saCalls.Length - 1];
        }

        [Fact]
        public void OnlineViewersStartTheirPrograms()
        {
            // The SSH server is needed for V2's tunnel and for V3's refused login.
            TestSupport.Server("sshd.sh", "start");
            using (MonoProgram host = View("V1", null))
            {
                Assert.Equal(1, host.CountLines("Viewer: VncViewer"));
                Assert.Equal(1, host.CountLines("Finished, changed: False"));
                // The VNC viewer is started with a config.vnc written to the temp folder, which
                // the next lines read.
                Assert.Equal("vncviewer.exe -config " + Path.Combine(Path.GetTempPath(), "config.vnc"), LastCall());
                Assert.Contains("Host=127.0.0.1", File.ReadAllText(Path.Combine(Path.GetTempPath(), "config.vnc")));
                // Access level 0 gets the viewer password.
                Assert.Contains("Password=<VNC_VIEWER_PASSWORD>", File.ReadAllText(Path.Combine(Path.GetTempPath(), "config.vnc")));
            }
            using (MonoProgram host = View("V2", null))
            {
                Assert.Equal(1, host.CountLines("Viewer: VncViewerCC300"));
                Assert.Equal(1, host.CountLines("Finished"));
                // The viewer goes through a local SSH tunnel to the machine.
                Assert.Matches("Host=127.0.0.1\\s+Port=\\d+", File.ReadAllText(Path.Combine(Path.GetTempPath(), "config.vnc")));
            }
            using (MonoProgram host = View("V3", null))
            {
                // V3's wrong password surfaces as a viewer failure, not as a started program.
                Assert.Equal(1, host.CountLines("Viewer failed: RESPONSE_VIEWER_CONNECTION_REFUSED"));
            }
            using (MonoProgram host = View("R1", null))
            {
                Assert.Equal(1, host.CountLines("Viewer: RemoteViewer"));
                Assert.Equal(1, host.CountLines("Finished"));
                Assert.Equal("javaw -cp LinkDirect.jar -Dprotocol=http -Dignore=code/immhelp.jar,code/robothelp.jar gusi.ZenvarelRemoteStarter 127.0.0.1", LastCall());
            }
            using (MonoProgram host = View("E2", null))
            {
                Assert.Equal(1, host.CountLines("Viewer: CC100TeleserviceViewer"));
                Assert.Equal(1, host.CountLines("Finished"));
                Assert.Equal("javaw.exe -jar cc100_teleservice_mod.jar 127.0.0.1", LastCall());
            }
        }

        /// <summary>
        /// A dataset folder for offline viewing with its part data in the given file.
        /// </summary>
        static string Dataset(string sName, string sFile)
        {
            // Each dataset folder is named by sName inside a new folder. That name reaches the
            // viewer, as Mould1 does in the SV.EXE call.
            string sDataset = Path.Combine(TestSupport.NewDir("data"), sName);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(sDataset, sFile)));
            File.WriteAllText(Path.Combine(sDataset, sFile), "original\n");
            return sDataset;
        }

        [Fact]
        public void OfflineViewersWriteChangedDataBack()
        {
            string sEbias = Dataset("Mould1", Path.Combine("SGM", "PARAM.BIN"));
            using (MonoProgram host = View("E1", sEbias))
            {
                Assert.Equal(1, host.CountLines("Viewer: EBIASViewer"));
                Assert.Equal(1, host.CountLines("Finished, changed: True"));
                Assert.Equal("SV.EXE " + Path.Combine(Dir, "ebias") + " E1 0 ZenvarelViewer Mould1", LastCall());
            }
            // The viewer program appends a line to the data file, and the host must write the
            // changed data back into the dataset folder.
            Assert.Equal("original\nchanged by SV.EXE\n", File.ReadAllText(Path.Combine(sEbias, "SGM", "PARAM.BIN")));

            // A dataset only looked at is back in its place.
            string sLooked = Dataset("Mould7", Path.Combine("SGM", "PARAM.BIN"));
            // Set in the test process so the host and the programs it starts inherit it. It is
            // cleared in finally, so later runs change data again.
            Environment.SetEnvironmentVariable("VIEWER_READ_ONLY", "1");
            try
            {
                using (MonoProgram host = View("E1", sLooked))
                {
                    Assert.Equal(1, host.CountLines("Finished, changed: False"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("VIEWER_READ_ONLY", null);
            }
            // With the data only looked at, the file must be back in the dataset unchanged.
            Assert.Equal("original\n", File.ReadAllText(Path.Combine(sLooked, "SGM", "PARAM.BIN")));

            string sEbias32 = Dataset("Mould2", Path.Combine("SGM", "PARAM.BIN"));
            using (MonoProgram host = View("E2", sEbias32))
            {
                Assert.Equal(1, host.CountLines("Viewer: EBIAS32Viewer"));
                Assert.Equal(1, host.CountLines("Finished, changed: True"));
            }
            Assert.Equal("original\nchanged by ScView.EXE\n", File.ReadAllText(Path.Combine(sEbias32, "SGM", "PARAM.BIN")));

            // The VM runs longer than the viewer's start wait; another dataset's file beside the
            // one viewed is left alone.
            string sVBox = Dataset("Mould3", "Mould3.partdata");
            // A second part data file in the same folder must not be touched by viewing Mould3.
            File.WriteAllText(Path.Combine(sVBox, "Mould3b.partdata"), "other\n");
            using (MonoProgram host = View("V2", sVBox))
            {
                Assert.Equal(1, host.CountLines("Viewer: VBoxViewer"));
                Assert.Equal(1, host.CountLines("Finished, changed: True"));
                Assert.Equal("VirtualBox --startvm CC300-4.10 " + Path.Combine(Dir, "vm", "netdrive", "V2", "1", "data"), LastCall());
            }
            Assert.Equal("original\nchanged by VirtualBox\n", File.ReadAllText(Path.Combine(sVBox, "Mould3.partdata")));
            Assert.Equal("other\n", File.ReadAllText(Path.Combine(sVBox, "Mould3b.partdata")));
            // Viewing V2 offline also copies model.deb from vm/V2 into the autoload folder.
            Assert.True(File.Exists(Path.Combine(Dir, "autoload", "model.deb")));
        }

        [Fact]
        public void NoViewerOrNoPartData()
        {
            // X1 is of type MACH_OTHER, so the host reports that no viewer exists.
            using (MonoProgram host = View("X1", null))
            {
                Assert.Equal(1, host.CountLines("No viewer for machine X1"));
            }
            // The Euromap VNC type has no offline viewer.
            using (MonoProgram host = View("V1", Dataset("Mould4", "Mould4.partdata")))
            {
                Assert.Equal(1, host.CountLines("No viewer for machine V1"));
            }
            // A folder holding only readme.txt has no part data, and a folder that does not exist
            // gets the same failure.
            using (MonoProgram host = View("E1", Dataset("Mould5", "readme.txt")))
            {
                Assert.Equal(1, host.CountLines("Viewer failed: RESPONSE_VIEWER_NO_PARTDATA"));
            }
            using (MonoProgram host = View("E1", Path.Combine(Dir, "missing")))
            {
                Assert.Equal(1, host.CountLines("Viewer failed: RESPONSE_VIEWER_NO_PARTDATA"));
            }
        }

        /// <summary>
        /// VMViewer keeps its offline data under the root of Environment.SystemDirectory, which
        /// Mono leaves empty, so it cannot open a dataset here; the factory chooses it and its
        /// vm_loader configuration is read.
        /// </summary>
        [Fact]
        public void OfflineCc300ViewerIsTheVmLoader()
        {
            // The model is filled by hand the way the host fills it. Reading plant.xml through Dir
            // also makes sure vm_loader.xml and the settings have been written.
            ViewerModelInformation model = new ViewerModelInformation();
            using (FileStream stream = File.OpenRead(Path.Combine(Dir, "plant.xml")))
            {
                model.EFacConfig = (e_factoryConfiguration)new XmlSerializer(typeof(e_factoryConfiguration)).Deserialize(stream);
            }
            model.MachineId = "R1";
            model.LocalEbiasRootDir = Path.Combine(Dir, "ebias");
            model.PathToPartData = Dataset("Mould6", "Mould6.ol.zip");
            // For R1 with a .ol.zip dataset, the factory must pick VMViewer.
            Assert.IsType<VMViewer>(ViewerFactory.GetViewer(model));
            // LoadConfig returns 0 and picks up start_dir and mount_base from the vm_loader.xml
            // written by Dir.
            Assert.Equal(0, VM_Config.LoadConfig());
            Assert.Equal(Path.Combine(Dir, "viewers"), VM_Config.StartDir);
            Assert.Equal(Path.Combine(Dir, "vm", "mount"), VM_Config.MntBase);
        }
    }
}
