/*
 * Starts the core for one station against a controller folder on this machine and waits for the
 * effects it should have on files there. It checks that part sets go out and are deleted again,
 * that stray sets are quarantined, that data recorder files move only once a condition holds, and
 * that a refused login sends the machine Offline and back to scanning. KeepsPartDataInStep carries
 * the shared part data steps for the FTP, SFTP and EMI tests. Each test that starts the core stops
 * it in a finally block, so a failed wait does not leave a core running into the next test.
 */
using System;
using System.IO;
using Xunit;
using Zenvarel.Milan.Configuration;
using ZENVAREL.galnelin.Template.Core;

namespace Tests
{
    /// <summary>
    /// The core keeping part data in step with a controller over FTP (vsftpd), SFTP (sshd) and
    /// the controller's EMI service (the stand-in under stubs/), all on this machine.
    /// </summary>
    public class TransferTests
    {
        /// <summary>
        /// M2's controller folder as the FTP tests see it on disk. It is emptied before each FTP
        /// test, because sets left by an earlier run would otherwise be picked up as stray sets.
        /// </summary>
        public const string FTP_DATA = "/tmp/zenvarel-ftp/EMS-SMB/data/";
        /// <summary>
        /// M3's controller folder on disk, emptied before the SFTP test for the same reason.
        /// </summary>
        public const string SFTP_ROOT = "/tmp/zenvarel-sftp/data/";

        /// <summary>
        /// Machines of the test EMS folder beside the sample's M1, one per station: M2 a CC200touch
        /// over FTP, M3 a CC300 over SFTP, M4 a CC300 over EMI.
        /// </summary>
        public static readonly string MACHINES = "\r\n[MACHINES]\r\n2=M2\r\n3=M3\r\n4=M4\r\n" +
            "\r\n[M2]\r\nSTATION=2\r\nNAME=Press 2\r\nTYPE=3\r\n" +
            "\r\n[M3]\r\nSTATION=3\r\nNAME=Press 3\r\nTYPE=1\r\nCC300_SFTP_UN=" + Coding.Code("x2fitest") + "\r\nCC300_SFTP_PW=" + Coding.Code("x2fi-Test1") + "\r\n" +
            "\r\n[M4]\r\nSTATION=4\r\nNAME=Press 4\r\nTYPE=1\r\nCC300_BASE64_ENABLED=1\r\nMACHINE_CONTROL_ON_LOCALHOST=1\r\nMACHINE_CONTROL_ON_LOCALHOST_PORT=41050\r\n" +
            "CC300_UVW1=" + Coding.Code("operator") + "\r\nCC300_PQR2=" + Coding.Code("op-Secret1") + "\r\n";

        public const string PORTS = "\r\n[PORTS]\r\n2=M2\r\n3=M3\r\n4=M4\r\n" +
            "\r\n[M2]\r\nIP_ADDRESS=127.0.0.1\r\n\r\n[M3]\r\nIP_ADDRESS=127.0.0.1\r\n\r\n[M4]\r\nIP_ADDRESS=127.0.0.1\r\n";

        /// <summary>
        /// Deletes only the files directly inside the folder and leaves subfolders alone, so a
        /// nested folder such as datarecorder has to be cleared by its own call.
        /// </summary>
        static void ClearFiles(string sFolder)
        {
            foreach (string sFile in Directory.GetFiles(sFolder))
            {
                File.Delete(sFile);
            }
        }

        /// <summary>
        /// A part set in Visible reaches the controller folder, is deleted there when removed from
        /// Visible, and a set on the controller that did not come from Visible is fetched into
        /// quarantine and removed from the controller. A given step runs after the first set
        /// arrived.
        /// </summary>
        static void KeepsPartDataInStep(string sStation, string sMachineId, string sControllerFolder, string sExtension, Action then = null)
        {
            // Everything after the start sits in try/finally, so StopCore runs even when a wait
            // below times out.
            CorComponentSystem system = CoreTests.StartCore(sStation);
            try
            {
                // The set goes in as VISIBLE/Mould1/Mould1.<extension> under the machine's folder.
                // The core takes it from there and sends it to the controller.
                string sVisible = CoreTests.MachinePath(sMachineId, Path.Combine("VISIBLE", "Mould1"));
                Directory.CreateDirectory(sVisible);
                File.WriteAllText(Path.Combine(sVisible, "Mould1." + sExtension), "set 1");
                string sOnController = Path.Combine(sControllerFolder, "Mould1." + sExtension);
                // The wait is for the text "set 1", not just for the file to exist, so a file that
                // is present but still partly written does not pass.
                TestSupport.WaitForText(sOnController, "set 1", 40, "part set on the controller");
                // The hook runs only after the first set has arrived, so it acts on a working
                // connection. The deletion and stray steps that follow then show that the core
                // still reaches the controller afterwards.
                if (then != null)
                {
                    then();
                }

                // The whole Mould1 folder is removed from Visible, and that removal is what must
                // delete the set on the controller.
                Directory.Delete(sVisible, true);
                TestSupport.WaitFor(() => !File.Exists(sOnController), 40, "part set deleted on the controller");

                // Stray is written straight into the controller folder and never went through
                // Visible, so the core has to treat it as a foreign set.
                File.WriteAllText(Path.Combine(sControllerFolder, "Stray." + sExtension), "foreign");
                // The quarantined copy is expected under PARTS/Stray/, in a folder named after the
                // set, with the file name unchanged.
                string sQuarantined = CoreTests.MachinePath(sMachineId, Path.Combine("PARTS", "Stray", "Stray." + sExtension));
                TestSupport.WaitForText(sQuarantined, "foreign", 40, "stray set in quarantine");
                // A set counts as quarantined only once both hold: its copy is in PARTS and the
                // file is gone from the controller.
                TestSupport.WaitFor(() => !File.Exists(Path.Combine(sControllerFolder, "Stray." + sExtension)), 40, "stray set removed from the controller");
            }
            finally
            {
                CoreTests.StopCore(system);
            }
        }

        [Fact]
        public void PartDataOverFtp()
        {
            // The FTP server is started before the folder is cleared, and both happen before the
            // core starts.
            TestSupport.Server("vsftpd.sh", "start");
            ClearFiles(FTP_DATA);
            // The extension has two parts, so the first set on the controller is Mould1.tt.zip.
            KeepsPartDataInStep("2", "M2", FTP_DATA, "tt.zip", () =>
            {
                // A set with a space in its name reaches quarantine under its allowed name; the
                // same set once more is a clone: it is removed and the kept set stays as it is.
                string sSpaced = Path.Combine(FTP_DATA, "Stray 2.tt.zip");
                // The space in "Stray 2" becomes an underscore in both the quarantine folder name
                // and the file name, giving Stray_2/Stray_2.tt.zip.
                string sKept = CoreTests.MachinePath("M2", Path.Combine("PARTS", "Stray_2", "Stray_2.tt.zip"));
                File.WriteAllText(sSpaced, "foreign 2");
                TestSupport.WaitForText(sKept, "foreign 2", 40, "set with a space in quarantine");
                TestSupport.WaitFor(() => !File.Exists(sSpaced), 40, "set with a space removed from the controller");
                // The kept set is changed before the same set is sent again. If the second copy
                // overwrote it, the last assert would read "foreign 2" instead of "edited".
                File.WriteAllText(sKept, "edited");
                File.WriteAllText(sSpaced, "foreign 2");
                // The clone must disappear from the controller, and no Stray_2 folder may appear
                // under SYNC2_QUARANTINE for it.
                TestSupport.WaitFor(() => !File.Exists(sSpaced) && !Directory.Exists(CoreTests.MachinePath("M2", Path.Combine(ZENVAREL.galnelin.Template.ConfigurationApp.CfgDefines.SYNC2_QUARANTINE, "Stray_2"))), 40, "clone removed");
                Assert.Equal("edited", File.ReadAllText(sKept));
            });
        }

        [Fact]
        public void PartDataOverSftp()
        {
            TestSupport.Server("sshd.sh", "start");
            ClearFiles(SFTP_ROOT);
            // Ending the SSH session makes the core open a new one.
            KeepsPartDataInStep("3", "M3", SFTP_ROOT, "partdata", () => TestSupport.Run("pkill", "-f \"sshd: x2fitest\"", ""));
        }

        /// <summary>
        /// The EMI controller stand-in on port 41050 (M4's MACHINE_CONTROL_ON_LOCALHOST_PORT) over
        /// a new folder; M4's controller folders are created in it.
        /// </summary>
        static MonoProgram StartEmiController(out string sRoot)
        {
            // Each start gets a new, empty folder, so files from one EMI test are not seen by
            // another.
            sRoot = TestSupport.NewDir("emi");
            Directory.CreateDirectory(Path.Combine(sRoot, EMI_DATA));
            Directory.CreateDirectory(Path.Combine(sRoot, EMI_RECORDER));
            // The arguments are the port, the root folder and the login the controller accepts,
            // which matches the login M4 carries in MACHINES.
            MonoProgram controller = new MonoProgram("EmiControllerStub.exe", "41050 " + sRoot + " operator op-Secret1");
            // Waiting for the "listening" line keeps the core from trying to connect before the
            // controller accepts connections.
            controller.WaitForLine("listening", 20);
            return controller;
        }

        /// <summary>
        /// Relative to the controller's root folder: M4's part data folder, created by
        /// StartEmiController.
        /// </summary>
        const string EMI_DATA = "var/lib/zenvarel/machinery/data";
        const string EMI_RECORDER = "var/lib/zenvarel/machinery/kebian/application/control/data/datarecorder";
        const string RECORDER_ACTIVE = "cc300://imm/cm#//c.DataRecorder1/p.sv_bRecorderActive/v";

        [Fact]
        public void PartDataOverEmi()
        {
            string sRoot;
            // The using block disposes the controller even when KeepsPartDataInStep throws. Its
            // process is killed only when the steps succeed.
            using (MonoProgram controller = StartEmiController(out sRoot))
            {
                // No extra step is passed here, so the EMI run checks only sending, deleting and
                // quarantining.
                KeepsPartDataInStep("4", "M4", Path.Combine(sRoot, EMI_DATA), "partdata");
                controller.m_process.Kill();
            }
        }

        [Fact]
        public void DataRecorderFilesOverEmiMoveWhileTheParameterSaysActive()
        {
            string sRoot;
            using (MonoProgram controller = StartEmiController(out sRoot))
            {
                string sRecorder = Path.Combine(sRoot, EMI_RECORDER);
                // The parameter is set to false before the core starts, so the core finds the
                // recorder inactive from its first look.
                File.WriteAllText(Path.Combine(sRoot, "parameters.txt"), RECORDER_ACTIVE + "=false\n");
                File.WriteAllText(Path.Combine(sRecorder, "rec1.zip"), "zip 1");
                File.WriteAllText(Path.Combine(sRecorder, "rec2.zip"), "zip 2");
                CorComponentSystem system = CoreTests.StartCore("4");
                try
                {
                    // The wait is for exactly one machine whose status starts with "Scan". Only
                    // then is the core known to be polling, so the later existence check means
                    // something.
                    TestSupport.WaitFor(() => system.GetMachinesStatusOverview().Count == 1 && system.GetMachinesStatusOverview()[0].GetStatusText().StartsWith("Scan"), 20, "machine scanning");
                    // After 4000 ms of scanning, rec1.zip still being there shows the inactive
                    // parameter holds the files back.
                    System.Threading.Thread.Sleep(4000);
                    Assert.True(File.Exists(Path.Combine(sRecorder, "rec1.zip")));

                    // Switching the parameter to true is the only change the test makes, so the
                    // move that follows is caused by it.
                    File.WriteAllText(Path.Combine(sRoot, "parameters.txt"), RECORDER_ACTIVE + "=true\n");
                    // Moved recorder files land in DataRecorder under M4's folder, under their
                    // original name.
                    string sMoved = CoreTests.MachinePath("M4", Path.Combine("DataRecorder", "rec1.zip"));
                    TestSupport.WaitForText(sMoved, "zip 1", 40, "recorder file moved");
                    // The file must also be gone from the controller, so the transfer is a move
                    // and not a copy.
                    Assert.False(File.Exists(Path.Combine(sRecorder, "rec1.zip")));
                }
                finally
                {
                    CoreTests.StopCore(system);
                    // The controller is killed after the core stops, so the core does not see it
                    // vanish while it is still running.
                    controller.m_process.Kill();
                }
            }
        }

        [Fact]
        public void DataRecorderFilesOverFtpMoveWhileTheMarkerIsThere()
        {
            TestSupport.Server("vsftpd.sh", "start");
            string sRecorder = Path.Combine(FTP_DATA, "datarecorder");
            // The recorder folder lies inside FTP_DATA, but ClearFiles does not descend into
            // subfolders, so each folder is cleared by its own call.
            ClearFiles(FTP_DATA);
            ClearFiles(sRecorder);
            File.WriteAllText(Path.Combine(sRecorder, "rec1.csv"), "1;2;3");
            File.WriteAllText(Path.Combine(sRecorder, "rec2.csv"), "4;5;6");
            CorComponentSystem system = CoreTests.StartCore("2");
            try
            {
                TestSupport.WaitFor(() => system.GetMachinesStatusOverview().Count == 1 && system.GetMachinesStatusOverview()[0].GetStatusText().StartsWith("Scan"), 20, "machine scanning");
                System.Threading.Thread.Sleep(4000);
                Assert.True(File.Exists(Path.Combine(sRecorder, "rec1.csv")));

                // Here an empty DataRecorderActive file in the recorder folder plays the role the
                // parameter plays over EMI. It is the only change that lets the files move.
                File.WriteAllText(Path.Combine(sRecorder, "DataRecorderActive"), "");
                // Over FTP the file arrives packed as rec1.csv.zip under M2's DataRecorder folder.
                string sZip = CoreTests.MachinePath("M2", Path.Combine("DataRecorder", "rec1.csv.zip"));
                // The CSV beside the zip is deleted once the zip is complete.
                TestSupport.WaitFor(() => File.Exists(sZip) && !File.Exists(Path.ChangeExtension(sZip, null)), 40, "recorder file moved");
                Assert.False(File.Exists(Path.Combine(sRecorder, "rec1.csv")));
                string sUnzipped = Path.Combine(TestSupport.NewDir("rec"), "rec1.csv");
                // The zip must hold an entry rec1.csv with the text of the original file.
                Assert.True(Zenvarel.General.Util.Zip.ZipHelper.GetSingleFileFromZip(sZip, "rec1.csv", sUnzipped));
                Assert.Equal("1;2;3", File.ReadAllText(sUnzipped));
            }
            finally
            {
                CoreTests.StopCore(system);
            }
        }

        [Fact]
        public void ControllerRefusingTheLoginSendsTheMachineOffline()
        {
            TestSupport.Server("vsftpd.sh", "start");
            CorComponentSystem system = CoreTests.StartCore("2");
            try
            {
                // Gives "" whenever the overview does not list exactly one machine, so the checks
                // fail and keep waiting instead of throwing on an empty list.
                Func<string> state = () => system.GetMachinesStatusOverview().Count == 1 ? system.GetMachinesStatusOverview()[0].GetStatusText() : "";
                TestSupport.WaitFor(() => state().StartsWith("Scan"), 20, "machine scanning");
                // chpasswd reads user:password from standard input. Changing the FTP account's
                // password makes the controller refuse the core's next login.
                TestSupport.Run("chpasswd", "", "EMS-SMB:refused\n");
                TestSupport.WaitFor(() => state() == "Offline", 30, "machine offline");
                // Restoring the password must bring the machine back to scanning without a restart
                // of the core.
                TestSupport.Run("chpasswd", "", "EMS-SMB:<ftp-password>\n");
                TestSupport.WaitFor(() => state().StartsWith("Scan"), 30, "machine scanning again");
                // Waiting 4000 ms and checking again shows that scanning holds and does not drop
                // back to Offline.
                System.Threading.Thread.Sleep(4000);
                Assert.StartsWith("Scan", state());
            }
            finally
            {
                // The password is restored here as well, so a failed wait does not leave the FTP
                // account changed for the other tests.
                TestSupport.Run("chpasswd", "", "EMS-SMB:<ftp-password>\n");
                CoreTests.StopCore(system);
            }
        }
    }
}
