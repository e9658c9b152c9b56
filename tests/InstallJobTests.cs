/*
 * Runs each install, upgrade, repair and uninstall job end to end through StarterRun. Each run
 * starts the starter with a generated control file against prepared setup media, and afterwards
 * the test reads the OP file, registry values and log. Most tests first install Express 2014 with
 * InstalledExpress2014 and keep using that StarterRun, so each later Start sees the instance and
 * registry entries the earlier runs left behind. Success is checked as exit code 0, usually with
 * the success line in the OP file; a failure shows as exit code 255 with the ERRORMESSAGE the
 * starter wrote.
 */
using System.IO;
using Xunit;

namespace Siemens.SQLStarter.Tests
{
    /// <summary>
    /// Each install, upgrade, repair and uninstall job, end to end: SQLStarter.exe through the start script against the
    /// setup stand-in, read back from the OP file, the registry and the log.
    /// </summary>
    public class InstallJobTests
    {
        /// <summary>
        /// Registry key where the starter records version, patch level and edition for the
        /// installed instance.
        /// </summary>
        private const string Siemens = @"SOFTWARE\Siemens\SQLServerData\SIMATIC";
        /// <summary>
        /// Holds Repair_Required, which a failed installation sets to "1" and a later repair resets
        /// to "0".
        /// </summary>
        private const string SiemensSetup = @"SOFTWARE\Siemens\SQLServerData\Setup";
        private const string Success = "ERRORMESSAGE=Info: SQL Installation was successful";

        /// <summary>
        /// The setup path is handed back so that callers can run the same media again for feature
        /// adding, repair or refusal checks; features selects the installed feature list, with
        /// "SQLENGINE,RS" used for the 2017 refusal.
        /// </summary>
        private static StarterRun InstalledExpress2014(out string setup, string features = "SQLENGINE")
        {
            var run = new StarterRun();
            setup = run.Media("EXPRESS2014", "12.0.2000.8", "Express");
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", setup, features: features)));
            return run;
        }

        [Fact]
        public void CleanInstallRecordsTheInstanceInTheSiemensKeys()
        {
            var run = new StarterRun();
            // A data file of a different instance is created first, so the check after the run
            // shows the clean install leaves other instances' files in place.
            var otherInstanceData = Path.Combine(run.WindowsTree, "Program Files", "Microsoft SQL Server", "MSSQL12.SIMATIC2", "MSSQL", "DATA", "plant.mdf");
            Directory.CreateDirectory(Path.GetDirectoryName(otherInstanceData));
            File.WriteAllText(otherInstanceData, "");
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", run.Media("EXPRESS2014", "12.0.2000.8", "Express"))));

            Assert.True(File.Exists(otherInstanceData));
            Assert.Contains("SETUPSUCCEEDED=1", run.OpFile);
            Assert.Contains(Success, run.OpFile);
            Assert.Contains("Installation Exit Code :   0", run.Log);
            // Without a service pack, Version and PatchLevel both hold the media version.
            Assert.Equal("12.0.2000.8", run.Registry(Siemens, "Version"));
            Assert.Equal("12.0.2000.8", run.Registry(Siemens, "PatchLevel"));
            Assert.Equal("SQL Server Express 2014", run.Registry(Siemens, "Edition"));
        }

        [Fact]
        public void SameMediaAgainAddsFeatures()
        {
            string setup;
            var run = InstalledExpress2014(out setup);

            // The same media on the installed instance takes the feature-adding path rather than a
            // new installation.
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", setup)));
            Assert.Contains("Adding Feature Exit Code :   0", run.Log);
            Assert.Contains(Success, run.OpFile);
        }

        [Fact]
        public void ServicePackUnderTheWaitWindowThenHotFix()
        {
            string setup;
            var run = InstalledExpress2014(out setup);
            var servicePack = run.Media("SP2", "12.2.5000.0", "Express", "2");
            var hotFix = run.Media("HOTFIX", "12.2.5571.0", "Express", "2");

            // MsgBox_Wait=1 shows the wait window during the service pack; its timer logs "Wait
            // window closed" once the flag is set, and the hot fix then raises PatchLevel to
            // 12.2.5571.0.
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", setup,
                "Sp_Ver=2\r\nSetup=" + servicePack + "\r\nMsgBox_Wait=1\r\nHotFix=" + hotFix + "\r\nInstallHotFix=1\r\n")));
            Assert.Contains("Service pack update Exit code  : 0", run.Log);
            Assert.Contains("Wait window closed", run.Log);
            Assert.Contains("Hot fix install Exit code  : 0", run.Log);
            Assert.Equal("12.2.5571.0", run.Registry(Siemens, "PatchLevel"));
        }

        [Fact]
        public void ExpressToStandardIsAnEditionUpgrade()
        {
            string setup;
            var run = InstalledExpress2014(out setup);

            // Same version but Standard media is an edition upgrade, and both the starter's key
            // and the instance's setup key change edition.
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Standard_2014", run.Media("STANDARD2014", "12.0.2000.8", "Standard"))));
            Assert.Contains("Edition Upgrade Exit Code :   0", run.Log);
            Assert.Equal("SQL Server Standard 2014", run.Registry(Siemens, "Edition"));
            Assert.Equal("Standard Edition", run.Registry(@"SOFTWARE\Microsoft\Microsoft SQL Server\MSSQL12.SIMATIC\Setup", "Edition"));
        }

        [Fact]
        public void VersionUpgradeTo2016AndNotTo2017WithReportingServices()
        {
            string setup;
            var run = InstalledExpress2014(out setup);
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2016", run.Media("EXPRESS2016", "13.0.1601.5", "Express"))));
            Assert.Contains("Version Upgrade Exit Code :   0", run.Log);
            Assert.Equal("13.0.1601.5", run.Registry(Siemens, "Version"));

            // A fresh StarterRun, which starts from a new tree, installs with reporting services,
            // and the 2017 upgrade is then refused with exit 255.
            run = InstalledExpress2014(out setup, "SQLENGINE,RS");
            Assert.Equal(255, run.Start(StarterRun.ControlFile("Express_2017", run.Media("EXPRESS2017", "14.0.1000.169", "Express"))));
            Assert.Contains("ERRORMESSAGE=Reporting Services must be uninstalled.", run.OpFile);
        }

        [Fact]
        public void UninstallInstallRemovesThroughTheBootstrapSetup()
        {
            string setup;
            var run = InstalledExpress2014(out setup);

            // UninstallInstall removes the instance through the Setup.exe under Setup
            // Bootstrap/SQLServer2014 and then installs again.
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", setup, "UpgradeMode=UninstallInstall\r\n")));
            Assert.Contains(@"Setup Bootstrap/SQLServer2014\Setup.exe", run.Log);
            Assert.Contains("Uninstallation of SQL Starter is successful", run.Log);
            Assert.Contains("Installation Exit Code :   0", run.Log);
            Assert.Contains(Success, run.OpFile);
        }

        [Fact]
        public void PackedMediaIsExtractedInstalledAndRemoved()
        {
            var run = new StarterRun();

            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", run.Media("PACKED", "12.0.2000.8", "Express"), "Packed=1\r\n")));
            // The extracted setup path is taken from the log after "Extraction New setup path: ",
            // which is 27 characters, up to the line end; its backslashes are turned into slashes
            // to check that the file is gone after the run.
            var extracted = run.Log.Substring(run.Log.IndexOf("Extraction New setup path: ") + 27).Split('\n')[0].Trim();
            Assert.Contains("Installation Exit Code :   0", run.Log);
            Assert.False(File.Exists(extracted.Replace('\\', '/')));
            Assert.Contains(Success, run.OpFile);
        }

        [Fact]
        public void ExplicitRepairAndRepairAfterAFailure()
        {
            string setup;
            var run = InstalledExpress2014(out setup);
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", setup), "SETUPMODE=REPAIR"));
            Assert.Contains("ERRORMESSAGE=SQL Server Repair was Successful", run.OpFile);

            // This media's setup exits with 5; the failure asks for repair and sets
            // Repair_Required to "1", so the next plain run of good media chooses Repair and
            // resets the flag to "0".
            Assert.Equal(255, run.Start(StarterRun.ControlFile("Express_2014", run.Media("BROKEN", "12.0.2000.8", "Express", "0", "ExitCode=5\r\n"))));
            Assert.Contains("ERRORMESSAGE=Installation failed | Repair Required", run.OpFile);
            Assert.Equal("1", run.Registry(SiemensSetup, "Repair_Required"));

            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", setup)));
            Assert.Contains("SQL Action Type  :   Repair", run.Log);
            Assert.Equal("0", run.Registry(SiemensSetup, "Repair_Required"));
        }

        [Fact]
        public void InstalledInstancesRefuseLowerVersionsAndEditions()
        {
            string setup;
            var run = InstalledExpress2014(out setup);
            // After an upgrade to Standard 2016, Express 2014 is refused as a lower version and
            // Express 2016 as a lower edition of the same version.
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Standard_2016", run.Media("STANDARD2016", "13.0.1601.5", "Standard"))));

            Assert.Equal(255, run.Start(StarterRun.ControlFile("Express_2014", setup)));
            Assert.Contains("ERRORMESSAGE=Higher version of SQL Server already installed.", run.OpFile);
            Assert.Equal(255, run.Start(StarterRun.ControlFile("Express_2016", run.Media("EXPRESS2016", "13.0.1601.5", "Express"))));
            Assert.Contains("ERRORMESSAGE=Standard or Enterprise edition of Sql2016 found, hence upgrade to Sql2016 Express not possible.", run.OpFile);
        }

        [Fact]
        public void FailingSetupsReportTheirMessages()
        {
            var run = new StarterRun();
            // Exit code 87 maps to a fixed message, while the second media supplies its own
            // ExitMessage, which the OP file repeats.
            Assert.Equal(255, run.Start(StarterRun.ControlFile("Express_2014", run.Media("CODE87", "12.0.2000.8", "Express", "0", "ExitCode=87\r\n"))));
            Assert.Contains("ERRORMESSAGE=One of the parameters was invalid.", run.OpFile);

            Assert.Equal(255, run.Start(StarterRun.ControlFile("Express_2014", run.Media("SUMMARY", "12.0.2000.8", "Express", "0", "ExitCode=-2068578302\r\nExitMessage=The media is damaged.\r\n"), x86: "True")));
            Assert.Contains("ERRORMESSAGE=The media is damaged.", run.OpFile);
        }

        [Fact]
        public void PendingFileRenameOperationsAndLowDiskStopTheInstall()
        {
            var run = new StarterRun();
            var setup = run.Media("EXPRESS2014", "12.0.2000.8", "Express");
            // The pending value stays set for the second run too, but that control file has no
            // CheckReboot=1, so only the disk check fails once SystemDrive points at a folder that
            // does not exist.
            run.SetRegistry(@"System\CurrentControlSet\Control\Session Manager", "PendingFileRenameOperations", @"\??\C:\pending.tmp");
            Assert.Equal(255, run.Start(StarterRun.ControlFile("Express_2014", setup, "CheckReboot=1\r\n")));
            Assert.Contains("ERRORMESSAGE=Previous program installation created pending file operations", run.OpFile);
            Assert.Contains("REBOOTREQUESTED=2", run.OpFile);

            run.SystemDrive = Path.Combine(run.Folder, "NODRIVE");
            Assert.Equal(255, run.Start(StarterRun.ControlFile("Express_2014", setup)));
            Assert.Contains("ERRORMESSAGE=Not enough diskspace found on System files drive", run.OpFile);
        }

        [Fact]
        public void InstanceAndPathFromTheOpFileAndTheDynamicInstanceKey()
        {
            // OpFileRequests go into the OP file, from which Use_OpFile_Instance and
            // Use_OpFilePath take the instance name and the folder D:\SQL; DynamicInstance_KeyName
            // names the extra key whose SQLPath must contain "MSRS12." followed by the instance.
            var run = new StarterRun { OpFileRequests = "INSTANCENAME=WINCC\r\nReporting=1\r\nDestinationDrive=D\r\nDestinationPath=SQL\r\n" };

            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", run.Media("EXPRESS2014", "12.0.2000.8", "Express"),
                "Use_OpFile_Instance=1\r\nUse_OpFilePath=1\r\nDynamicInstance_KeyName=DynamicInstance_ISPH\r\n")));
            Assert.Contains("Writing INSTANCEDIR=\"D:\\SQL\"", run.Log);
            // These three log lines, spelled as the starter writes them, must be absent, proving
            // that INSTANCEDIR was written to the parameter file.
            Assert.DoesNotContain("Writting Param Value failed", run.Log);
            Assert.DoesNotContain("Failed to set the INSTANCEDIR so using default INSTANCEDIR", run.Log);
            Assert.DoesNotContain("Writting to param file failed", run.Log);
            Assert.Equal("WINCC", run.Registry(@"SOFTWARE\Siemens\SQLServerData\WINCC", "Instance Name"));
            Assert.Equal("Yes", run.Registry(@"SOFTWARE\Siemens\SQLServerData\WINCC", "INFSERVER_INSTANCE (Dynamic Instance Name Used)"));
            Assert.Contains("MSRS12.WINCC", run.Registry(@"SOFTWARE\Siemens\SQLServerData\DynamicInstance_ISPH", "SQLPath"));
        }
    }
}
