/*
 * Tests the first steps of a start. These are choosing the log file from the control file,
 * checking free disk space against a product table, and a full run through StarterRun that stops
 * on a missing setup file. Each test points windir or SystemDrive, or the whole run, at a fresh
 * upper-case folder, so results do not depend on the machine's own folders.
 */
using System;
using System.IO;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.Dependency.FileSystem;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Dependency.RegistryInfo;
using Siemens.SQLStarter.Diagnostics;
using Siemens.SQLStarter.Media;
using Xunit;

namespace Siemens.SQLStarter.Tests
{
    /// <summary>
    /// The first steps of every start: the log file, the system information, the disk check.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void SetLogFilePathCreatesTheNamedLogUnderWindirOrFallsBack()
        {
            var folder = StarterRun.NewUpperCaseFolder();
            var windir = Path.Combine(folder, "WINDOWS");
            Environment.SetEnvironmentVariable("windir", windir);
            var named = Path.Combine(folder, "NAMED.INI");
            var plain = Path.Combine(folder, "PLAIN.INI");
            // [WindowsFolder] in LogFile resolves to windir, so the log is created there. It is
            // read back under the upper-case name STARTER.LOG.
            File.WriteAllText(named, "[SetupRequests]\r\nLogFile=[WindowsFolder]Starter.log\r\n");
            // Without a LogFile line, the log falls back to HMI_SQLServerData.txt in windir.
            File.WriteAllText(plain, "[SetupRequests]\r\nType=Express_2014\r\n");

            Assert.Equal(ReturnCode.Success, new Log().SetLogFilePath(new[] { "CONTROLFILE=" + named }));
            Assert.Contains("SQL Starter Tool Install Log", File.ReadAllText(Path.Combine(windir, "STARTER.LOG")));

            var log = new Log();
            Assert.Equal(ReturnCode.Success, log.SetLogFilePath(new[] { "CONTROLFILE=" + plain }));
            Assert.EndsWith("HMI_SQLServerData.txt", log.LogFilePath);
            Assert.True(File.Exists(Path.Combine(windir, "HMI_SQLServerData.txt")));
        }

        [Fact]
        public void CheckAvailableDiskFreeSpaceKnowsOnlyTheProductsOfItsTable()
        {
            // SystemDrive is a fresh folder on the temp drive, so the result turns on the product
            // name rather than on the machine's boot drive.
            Environment.SetEnvironmentVariable("SystemDrive", StarterRun.NewUpperCaseFolder());
            var logger = new Log();
            var environment = new EnvironmentAdapter(logger);
            var preRequisite = new PreRequisite(logger, new RegistryAdapter(logger, environment), environment, new FileIOAdapter(logger));

            Assert.Equal(ReturnCode.Success, preRequisite.CheckAvailableDiskFreeSpace("Express_Sql2014"));
            // The same drive gives Fatal for Enterprise_Sql2014, because the check passes only
            // products listed in its table.
            Assert.Equal(ReturnCode.Fatal, preRequisite.CheckAvailableDiskFreeSpace("Enterprise_Sql2014"));
        }

        [Fact]
        public void MissingSetupFileEndsTheRunWithItsMessage()
        {
            var run = new StarterRun();

            // The setup path does not exist, so the run exits with 255 and the OP file gets
            // SETUPSUCCEEDED=0 with the error. The log still has the free-space and processor
            // lines, so the system information and disk steps ran before the setup file check.
            Assert.Equal(255, run.Start(StarterRun.ControlFile("Express_2014", "/nowhere/setup.exe")));
            Assert.Contains("SETUPSUCCEEDED=0", run.OpFile);
            Assert.Contains("ERRORMESSAGE=Setup EXE not found", run.OpFile);
            Assert.Contains("Boot-UP Drive Free Space", run.Log);
            Assert.Contains("Processor Name", run.Log);
        }
    }
}
