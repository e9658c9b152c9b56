/*
 * Tests how the control file and the command line are read, with the ini reader, ini handler, file
 * adapter and logger joined together as SqlDriver joins them. One test writes a control file with
 * three sections and checks the values StarterConfig takes from them, including its list of
 * applications. The others pass argument arrays to SqlStarterInitializer.CommandLineValidation and
 * check the installation mode, file paths, repair flag and call type it sets, or the Fatal code
 * for an argument it refuses.
 */
using System;
using System.IO;
using Siemens.SQLStarter.Data;
using Siemens.SQLStarter.DataHandler;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.Dependency.FileSystem;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Dependency.ProcessInfo;
using Siemens.SQLStarter.Diagnostics;
using Siemens.SQLStarter.System;
using Xunit;

namespace Siemens.SQLStarter.Tests
{
    /// <summary>
    /// Reading the control file and the command line, with the classes joined as SqlDriver joins them.
    /// </summary>
    public class ConfigurationTests
    {
        [Fact]
        public void LoadParametersFromSectionReadsAllThreeSections()
        {
            var controlFile = Path.Combine(StarterRun.NewUpperCaseFolder(), "CONTROL.INI");
            // MaxCount=2 gives exactly two RunApplication entries; the unnumbered Appl=old.exe key
            // is not among them, as the checks on indexes 0 and 1 show.
            File.WriteAllText(controlFile, "[SetupRequests]\r\nType=Express_2014\r\nSetupFile=Media\\setup.exe\r\nSp_Ver=2\r\n" +
                "[OPTIONS]\r\nInstanceName=SIMATIC\r\nFeatures=SQLENGINE,RS\r\n" +
                "[Configuration]\r\nMaxCount=2\r\nAppl=old.exe\r\nAppl1=sqlcmd.exe\r\nParam1=-S [COMPUTERNAME]\\SIMATIC -i a.sql\r\nAppl2=sc.exe\r\nParam2=start MSSQL$SIMATIC\r\n");
            var logger = new Log();
            var iniFileHandler = new IniFileReaderWriter(logger);
            // The same IniFileReaderWriter instance backs both the file adapter and Ini.
            var ini = new Ini(logger, new FileIOAdapter(logger, iniFileHandler), iniFileHandler);
            var starterConfig = new StarterConfig(new IniFileHandler(logger, ini), logger, ini);

            Assert.Equal(ReturnCode.Success, starterConfig.LoadParametersFromSection(controlFile));

            Assert.Equal("Express_2014", starterConfig.MediaInfo.SqlSvrType);
            Assert.Equal("Media\\setup.exe", starterConfig.MediaInfo.SetupFilePath);
            Assert.Equal("2", starterConfig.MediaInfo.SqlServicePackVersion);
            Assert.Equal("SIMATIC", starterConfig.Options.SqlServerInstanceName);
            Assert.Equal("SQLENGINE,RS", starterConfig.Options.SqlServerFeatures);
            Assert.Equal(2, starterConfig.RunApplication.Length);
            Assert.Equal("sqlcmd.exe", starterConfig.RunApplication[0].ApplicationServerName);
            Assert.Equal("-S [COMPUTERNAME]\\SIMATIC -i a.sql", starterConfig.RunApplication[0].ApplicationParameters);
            Assert.Equal("sc.exe", starterConfig.RunApplication[1].ApplicationServerName);
            Assert.Equal("start MSSQL$SIMATIC", starterConfig.RunApplication[1].ApplicationParameters);
        }

        private static SqlStarterInitializer NewInitializer()
        {
            var logger = new Log();
            // Each adapter receives the same logger as the initializer.
            return new SqlStarterInitializer(logger, new FileIOAdapter(logger, new IniFileReaderWriter(logger)), new SqlProcessAdapter(logger), new EnvironmentAdapter(logger));
        }

        [Fact]
        public void CommandLineValidationSetsModesFilesAndCallType()
        {
            var folder = StarterRun.NewUpperCaseFolder();
            var controlFile = Path.Combine(folder, "CONTROL.INI");
            var opFile = Path.Combine(folder, "OP.INI");
            File.WriteAllText(controlFile, "[SetupRequests]\r\nType=Express_2014\r\n");
            File.WriteAllText(opFile, "[SETUPREQUESTS]\r\n");
            var initializer = NewInitializer();

            // "/qs" becomes the installation mode " /HIDECONSOLE /qs", the "/of:" prefix is cut
            // off to leave the OP file path, SetupMode=Repair sets RepairMode, and
            // Type=configuration sets the call type checked below.
            var returnCode = initializer.CommandLineValidation(new[] { "ControlFile=" + controlFile, "/qs", "/of:" + opFile, "SetupMode=Repair", "Type=configuration" });

            Assert.Equal(ReturnCode.Success, returnCode);
            Assert.Equal(" /HIDECONSOLE /qs", initializer.InstallationMode);
            Assert.Equal(controlFile, initializer.SqlStarterIni);
            Assert.Equal(opFile, initializer.OpFile);
            Assert.True(initializer.RepairMode);
            Assert.Equal(1002, initializer.SQLCallType);
        }

        [Fact]
        public void CommandLineValidationRefusesAnUnknownArgument()
        {
            // "SETUPMODE=SOMETHING" carries a mode value that the validation does not accept, so
            // the whole command line returns Fatal.
            Assert.Equal(ReturnCode.Fatal, NewInitializer().CommandLineValidation(new[] { "/q", "SETUPMODE=SOMETHING" }));
        }
    }
}
