/*
 * Runs SqlMedia.PostInstall for a given setup exit code and checks the result fields, the registry
 * values it writes under the setup key and its reading of Summary.txt. The SqlMedia is wired with
 * the real adapters. The PostInstall helper hands that media and the inventory of an
 * Express_2014_0 media for the instance to MediaFactory. It then calls PostInstall for an Install
 * action and reduces the result to an OperationResultView, so whole results compare by value. Each
 * test first points ProgramW6432 at a fresh upper-case folder. It then registers an instance
 * through SystemInventoryTests.Register or uses an unregistered name.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Siemens.SQLStarter.Data;
using Siemens.SQLStarter.DataHandler;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.Dependency.FileSystem;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Dependency.ProcessInfo;
using Siemens.SQLStarter.Dependency.RegistryInfo;
using Siemens.SQLStarter.Diagnostics;
using Siemens.SQLStarter.Inventory;
using Siemens.SQLStarter.Media;
using Xunit;

namespace Siemens.SQLStarter.Tests
{
    /// <summary>
    /// SqlMedia.PostInstall: what a setup's exit code means, with the classes joined as SqlDriver joins them.
    /// </summary>
    public class PostInstallTests
    {
        /// <summary>
        /// This HKEY_LOCAL_MACHINE key holds Repair_Required and SQL_Reboot_Count, which the tests
        /// read, set and clear.
        /// </summary>
        private const string SiemensSetup = @"SOFTWARE\Siemens\SQLServerData\Setup";

        private static OperationResultView PostInstall(string instance, int exitCode)
        {
            var logger = new Log();
            var environment = new EnvironmentAdapter(logger);
            var registry = new RegistryAdapter(logger, environment);
            var iniFile = new IniFileReaderWriter(logger);
            var io = new FileIOAdapter(logger, iniFile);
            var media = new SqlMedia(new SqlProcessAdapter(logger), registry, io, new SystemInventory(logger, registry, environment),
                new ErrorHandler.ErrorHandler(logger, environment, io), logger, new Ini(logger, io, iniFile), io, environment);
            media = MediaFactory.MediaFactory.GetSqlMedia(MediaComparerTests.Media("Express_2014_0", instance).Inventory, media);
            var starterConfig = new StarterConfig();
            starterConfig.MediaInfo.SqlSvrType = "Express_2014";
            starterConfig.Options.SqlServerInstanceName = instance;
            starterConfig.Options.SqlServerFeatures = "SQLENGINE";
            var result = media.PostInstall(instance, exitCode, new InstallerAction(ActionType.Install, SqlMediaVersionEdition.Version.Sql2014), starterConfig);
            // Only the status, the message, the setup-succeeded flag and the reboot flag are kept
            // for comparison.
            return new OperationResultView(result.ReturnCodeStatus, result.ExitMessage, result.SetupSucceded, result.IsRebootRequired);
        }

        /// <summary>The fields of an OperationResult that the OP file gets.</summary>
        public class OperationResultView : Tuple<ReturnCode, string, int, int>
        {
            /// <summary>
            /// Tuple supplies value equality, so Assert.Equal compares all four fields and a
            /// mismatch shows each of them.
            /// </summary>
            public OperationResultView(ReturnCode status, string message, int setupSucceeded, int reboot)
                : base(status, message, setupSucceeded, reboot)
            {
            }
        }

        /// <summary>
        /// Exit code 0 succeeds without a reboot, and 194 succeeds with reboot flag 1. Exit code 87
        /// is fatal with SetupSucceded 0. Exit code 5 is fatal but keeps SetupSucceded 1 and gives
        /// reboot flag 2.
        /// </summary>
        [Theory]
        [InlineData(0, ReturnCode.Success, "Info: SQL Installation was successful ", 1, 0)]
        [InlineData(194, ReturnCode.Success, "Info: SQL Installation was successful with pending file", 1, 1)]
        [InlineData(87, ReturnCode.Fatal, "One of the parameters was invalid.", 0, 0)]
        [InlineData(5, ReturnCode.Fatal, "Installation failed | Repair Required", 1, 2)]
        public void ExitCodesOfAnInstalledInstance(int exitCode, ReturnCode status, string message, int setupSucceeded, int reboot)
        {
            Environment.SetEnvironmentVariable("ProgramW6432", StarterRun.NewUpperCaseFolder());
            var instance = SystemInventoryTests.Register("MSSQL12.", "Express Edition", "12.0.2000.8", "0");

            Assert.Equal(new OperationResultView(status, message, setupSucceeded, reboot), PostInstall(instance, exitCode));
            // Only exit code 5 leaves Repair_Required set to "1". The next line removes it so
            // later rows start without it, and passing false lets DeleteValue do nothing when the
            // value is absent.
            Assert.Equal(exitCode == 5 ? "1" : null, Registry.LocalMachine.OpenSubKey(SiemensSetup).GetValue("Repair_Required") as string);
            Registry.LocalMachine.CreateSubKey(SiemensSetup).DeleteValue("Repair_Required", false);
        }

        [Fact]
        public void SummaryTxtExplainsAnUnknownExitCode()
        {
            var programFiles = StarterRun.NewUpperCaseFolder();
            Environment.SetEnvironmentVariable("ProgramW6432", programFiles);
            // This is the log folder under ProgramW6432 for the Sql2014 media, in its 120 folder,
            // where its Summary.txt is read.
            var log = Path.Combine(programFiles, "Microsoft SQL Server", "120", "Setup Bootstrap", "Log");
            Directory.CreateDirectory(log);
            // Exit code 9 is not among the codes handled above, so the message is taken from the
            // text after "Exit message:" in this file.
            File.WriteAllLines(Path.Combine(log, "Summary.txt"), new[] { "  Final result:  Failed: see details below", "  Exit message:  The media is damaged." });

            var result = PostInstall(SystemInventoryTests.Register("MSSQL12.", "Express Edition", "12.0.2000.8", "0"), 9);

            Assert.Equal(ReturnCode.Fatal, result.Item1);
            Assert.Equal("The media is damaged.", result.Item2);
        }

        [Fact]
        public void FailureOnACleanMachineCountsRebootsUpToThree()
        {
            Environment.SetEnvironmentVariable("ProgramW6432", StarterRun.NewUpperCaseFolder());
            // With no instance registered, exit code 5 raises the stored count from "00001" to
            // "00002", keeping five digits, and asks for a reboot with flag 2.
            Registry.LocalMachine.CreateSubKey(SiemensSetup).SetValue("SQL_Reboot_Count", "00001");

            Assert.Equal(new OperationResultView(ReturnCode.Fatal, "There are pending rename operations", 1, 2), PostInstall("NOTINSTALLED", 5));
            Assert.Equal("00002", Registry.LocalMachine.OpenSubKey(SiemensSetup).GetValue("SQL_Reboot_Count"));

            // At a count of "00003` no further reboot is asked: the result is Fatal with
            // SetupSucceded 0 and reboot 0.
            Registry.LocalMachine.CreateSubKey(SiemensSetup).SetValue("SQL_Reboot_Count", "00003");
            Assert.Equal(new OperationResultView(ReturnCode.Fatal, "Info: SQL Installation was not Successful", 0, 0), PostInstall("NOTINSTALLED", 5));
        }
    }
}
