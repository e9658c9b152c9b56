/*
 * Tests the configuration run, in which SQLServerConfigure starts each ApplN program from the
 * [Configuration] section with its ParamN arguments, and the version comparison that run depends
 * on. The first test goes end to end: one StarterRun installs media, then is started again with
 * TYPE=configuration, and the test reads the OP file, the log and marker files left by the
 * programs. The remaining tests build SQLServerConfigure by hand from its adapters. Before reading
 * back only the exit message, they register an instance, a sqlcmd copy and its tools path in the
 * registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Siemens.SQLStarter.Data;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.Dependency.FileSystem;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Dependency.ProcessInfo;
using Siemens.SQLStarter.Dependency.RegistryInfo;
using Siemens.SQLStarter.Inventory;
using Siemens.SQLStarter.System;
using Xunit;

namespace Siemens.SQLStarter.Tests
{
    /// <summary>
    /// The configuration run (TYPE=configuration): SQLServerConfigure running sqlcmd, sc and other programs.
    /// </summary>
    public class ConfigurationRunTests
    {
        /// <summary>
        /// HKLM path whose PendingFileRenameOperations value, when present, makes a run with the
        /// reboot check refuse to configure; the last test adds the value and removes it again.
        /// </summary>
        private const string SessionManager = @"System\CurrentControlSet\Control\Session Manager";

        [Fact]
        public void ConfigurationRunStartsTheServiceAndRunsSqlcmd()
        {
            var run = new StarterRun();
            // The first Start has no TYPE argument and installs this media, so that the
            // configuration runs below find an installed instance.
            var setup = run.Media("SP2", "12.2.5000.0", "Express", "2");
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", setup)));
            // [WindowsFolder] in the sqlcmd parameter below resolves inside the run's Windows
            // tree, so the script has to be written there.
            File.WriteAllText(Path.Combine(run.WindowsTree, "Windows", "script.sql"), "SELECT 1");
            // Each touch entry appends its index to this path, so the files "configured2" and
            // "configured10" prove that the first and last entries after sc.exe both ran.
            var marker = Path.Combine(run.Folder, "configured");

            // MaxCount = 10 limits the section to entries 1 to 10; entry 1 starts the service
            // through sc.exe with [COMPUTERNAME] filled in, and the loop adds entries 2 to 10.
            var configuration = "[Configuration]\r\nMaxCount = 10\r\nAppl1 = sc.exe\r\nParam1 = start [COMPUTERNAME]\\MSSQL$SIMATIC\r\n";
            for (var i = 2; i <= 10; i++)
                configuration += "Appl" + i + " = /bin/touch\r\nParam" + i + " = " + marker + i + "\r\n";
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", setup) + configuration, "TYPE=configuration"));
            Assert.Contains("ERRORMESSAGE=Configuring database successful.", run.OpFile);
            Assert.Contains("sc.exe is success", run.Log);
            Assert.True(File.Exists(marker + 2));
            Assert.True(File.Exists(marker + 10));

            // The sqlcmd entry reports its own exit message, "Sqlcmd: Success.", rather than the
            // general configuration message.
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", setup) + "[Configuration]\r\nMaxCount=1\r\nAppl1=sqlcmd.exe\r\nParam1=-S [COMPUTERNAME]\\SIMATIC -E -v DB=master -i [WindowsFolder]script.sql\r\n", "TYPE=configuration"));
            Assert.Contains("ERRORMESSAGE=Sqlcmd: Success.", run.OpFile);

            // A program exiting 0 gives the general success message; /bin/false exits 1, which
            // makes the whole run exit 255 and appears as ERRORNUMBER=1.
            Assert.Equal(0, run.Start(StarterRun.ControlFile("Express_2014", setup) + "[Configuration]\r\nMaxCount=1\r\nAppl1=/bin/true\r\nParam1=-\r\n", "TYPE=configuration"));
            Assert.Contains("ERRORMESSAGE=Configuring database successful.", run.OpFile);
            Assert.Equal(255, run.Start(StarterRun.ControlFile("Express_2014", setup) + "[Configuration]\r\nMaxCount=1\r\nAppl1=/bin/false\r\nParam1=-\r\n", "TYPE=configuration"));
            Assert.Contains("ERRORNUMBER=1", run.OpFile);

            // A configuration run without any [Configuration] section fails; the message is
            // asserted exactly as the code spells it.
            Assert.Equal(255, run.Start(StarterRun.ControlFile("Express_2014", setup), "TYPE=configuration"));
            Assert.Contains("ERRORMESSAGE=Configration section is not found starter.ini", run.OpFile);
        }

        /// <summary>
        /// Results as these cases fix them: 1 when the installed version is higher or has an extra
        /// part, 0 when it is lower or lacks the last part, and 2 when both are equal or the
        /// installed version is empty.
        /// </summary>
        [Theory]
        [InlineData("12.0.4100.1", "12.0.2000.80", 1)]
        [InlineData("12.0.2000.8", "12.0.2000.80", 0)]
        [InlineData("13.0.1601.5", "13.0.1601.5", 2)]
        [InlineData("13.0.1601.5.1", "13.0.1601.5", 1)]
        [InlineData("13.0.1601", "13.0.1601.5", 0)]
        [InlineData("", "13.0.1601.5", 2)]
        public void CompareVersion(string installed, string required, int result)
        {
            Assert.Equal(result, Configure().CompareVersion(installed, required));
        }

        /// <summary>
        /// One logger is shared by every adapter, and the one environment adapter feeds both the
        /// registry adapter and the inventory.
        /// </summary>
        private static SQLServerConfigure Configure()
        {
            var logger = new Log();
            var environment = new EnvironmentAdapter(logger);
            var registry = new RegistryAdapter(logger, environment);
            return new SQLServerConfigure(logger, registry, new FileIOAdapter(logger), new SqlProcessAdapter(logger), new SystemInventory(logger, registry, environment));
        }

        /// <summary>
        /// Runs only SQLServerConfiguration with a single sqlcmd entry and returns its exit
        /// message; checkReboot becomes CheckPfro and stays null unless given.
        /// </summary>
        private static string Configure(string version, string parameter, string checkReboot = null)
        {
            // Register returns the instance name, which replaces the INSTANCE placeholder in the
            // parameter.
            var instance = SystemInventoryTests.Register("MSSQL12.", "Express Edition", version, "0");
            var windir = StarterRun.NewUpperCaseFolder();
            File.WriteAllText(Path.Combine(windir, "script.sql"), "SELECT 1");
            // The folder ends with a separator, so tools + "sqlcmd.exe" names the copied file; the
            // same string is stored as ODBCToolsPath under the 120 ClientSetup key.
            var tools = Path.Combine(StarterRun.NewUpperCaseFolder(), "Binn") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(tools);
            File.Copy(Path.Combine(StarterRun.RepositoryRoot(), "stubs", "SetupStandIn", "bin", "Debug", "net48", "sqlcmd.exe"), tools + "sqlcmd.exe");
            using (var clientSetup = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Microsoft SQL Server\120\Tools\ClientSetup"))
                clientSetup.SetValue("ODBCToolsPath", tools);

            var starterConfig = new StarterConfig();
            starterConfig.MediaInfo.SqlSvrType = "Express_2014";
            starterConfig.MediaInfo.CheckPfro = checkReboot;
            starterConfig.Options.SqlServerInstanceName = "MSSQLSERVER";
            starterConfig.Options.X86 = "\"False\"";
            starterConfig.RunApplication = new[] { new RunApplication { ApplicationServerName = "sqlcmd.exe", ApplicationParameters = parameter.Replace("INSTANCE", instance) } };
            // Only the placeholder dictionary is set; [WindowsFolder] maps to windir plus a
            // trailing backslash, so "[WindowsFolder]script.sql" joins to a path without a doubled
            // separator.
            var initializer = new SqlStarterInitializer(new Log(), null, null, null);
            initializer.EnvironmentVarDictionary = new Dictionary<string, string>
            {
                { "[WindowsFolder]", windir + "\\" },
                { "[COMPUTERNAME]", Environment.MachineName }
            };
            return Configure().SQLServerConfiguration(starterConfig, initializer).ExitMessage;
        }

        [Fact]
        public void SqlcmdRunsOnlyForTheNamedInstanceAtTheRequiredVersionWithItsFileQuoted()
        {
            // Success needs both an existing script and an instance at 12.0.4100.1; a missing
            // other.sql or an instance at 12.0.2000.8 gives the general failure message.
            Assert.Equal("Sqlcmd: Success.", Configure("12.0.4100.1", "-S [COMPUTERNAME]\\INSTANCE -E -i [WindowsFolder]script.sql"));
            Assert.Equal("Configuring the database failed. You will find more information in the log file.", Configure("12.0.4100.1", "-S [COMPUTERNAME]\\INSTANCE -E -i [WindowsFolder]other.sql"));
            Assert.Equal("Configuring the database failed. You will find more information in the log file.", Configure("12.0.2000.8", "-S [COMPUTERNAME]\\INSTANCE -E -i [WindowsFolder]script.sql"));
        }

        [Fact]
        public void PendingFileRenameOperationsAskForARebootFirst()
        {
            // CreateSubKey also opens the key when it already exists; the finally block deletes
            // the value so that later tests reading this key see no pending operation.
            using (var sessionManager = Registry.LocalMachine.CreateSubKey(SessionManager))
                sessionManager.SetValue("PendingFileRenameOperations", @"\??\C:\pending.tmp");
            try
            {
                // With CheckPfro "1" the reboot message comes back instead of the failure that
                // missing.sql would otherwise cause.
                Assert.Equal("A previous program installation created pending file operations on the installation machine",
                    Configure("12.0.4100.1", "-S [COMPUTERNAME]\\INSTANCE -E -i [WindowsFolder]missing.sql", "1"));
            }
            finally
            {
                using (var sessionManager = Registry.LocalMachine.CreateSubKey(SessionManager))
                    sessionManager.DeleteValue("PendingFileRenameOperations");
            }
        }
    }
}
