/*
 * Tests the exact setup command lines that the data set classes for SQL Server 2005, 2014 and 2017
 * build from the installation mode, instance name, edition and a StarterConfig. Each expected
 * string pins the switch order and spacing, including the leading space carried over from the mode
 * argument. A missing config file, instance name or StarterConfig is expected to give null instead
 * of a command.
 */
using Siemens.SQLStarter.Data;
using Siemens.SQLStarter.Inventory;
using Siemens.SQLStarter.Media;
using Xunit;

namespace Siemens.SQLStarter.Tests
{
    /// <summary>
    /// The command lines that the DataSet classes build for SQL Server's setup.
    /// </summary>
    public class DataSetTests
    {
        /// <summary>
        /// Only the options read by the edition and version upgrade commands are set; X86 keeps its
        /// quotes, which appear unchanged as /x86="False".
        /// </summary>
        private static StarterConfig Config()
        {
            var starterConfig = new StarterConfig();
            starterConfig.Options.SqlServerInstanceName = "SIMATIC";
            starterConfig.Options.SqlServerInstanceId = "SIMATIC";
            starterConfig.Options.SqlServerFeatures = "SQLENGINE,RS";
            starterConfig.Options.AckSqlSvrLicenseAcceptance = "True";
            starterConfig.Options.X86 = "\"False\"";
            return starterConfig;
        }

        [Fact]
        public void DataSetCommandLines()
        {
            var dataSet = new DataSet2014();

            // The mode string is put in front as given, while the extract command is fixed text
            // with no leading space.
            Assert.Equal(" /q /ConfigurationFile=C:\\W\\ConfigurationFile.ini", dataSet.GetInstallCommand(" /q", "C:\\W\\ConfigurationFile.ini"));
            Assert.Equal(" /q /INSTANCENAME=SIMATIC /IACCEPTSQLSERVERLICENSETERMS=True", dataSet.GetServicePackUpdateCommand("SIMATIC", " /q"));
            Assert.Equal("/q /x:", dataSet.GetExtractMediaCommand());
            Assert.Equal(" /q /ACTION=EditionUpgrade /FEATURES=SQLENGINE,RS /INSTANCENAME=SIMATIC /IACCEPTSQLSERVERLICENSETERMS=True /x86=\"False\"", dataSet.GetEditionUpgradeCommand(" /q", Config()));
            Assert.Equal(" /q /ACTION=Upgrade /ISSVCACCOUNT=\"NT AUTHORITY\\SYSTEM\" /INSTANCENAME=SIMATIC /IACCEPTSQLSERVERLICENSETERMS=True /INSTANCEID=SIMATIC /x86=\"False\"",
                dataSet.GetVersionUpgradeCommand(" /q", "\"NT AUTHORITY\\SYSTEM\"", Config()));
            // A null config file, an empty instance name or a null StarterConfig each give null.
            Assert.Null(dataSet.GetInstallCommand(" /q", null));
            Assert.Null(dataSet.GetServicePackUpdateCommand("", " /q"));
            Assert.Null(dataSet.GetVersionUpgradeCommand(" /q", "\"NT AUTHORITY\\SYSTEM\"", null));
        }

        [Fact]
        public void UninstallAndRepairDependOnTheEdition()
        {
            var dataSet = new DataSet2014();

            // Uninstall ignores the mode and always uses " /q"; the feature list depends on the
            // edition, and repair adds the license switch for Standard but not for Express.
            Assert.Equal(" /q /Action=Uninstall /FEATURES=SQLENGINE,REPLICATION /INSTANCENAME=SIMATIC", dataSet.GetUninstallCommand("SIMATIC", SqlMediaVersionEdition.Edition.Express));
            Assert.Equal(" /q /Action=Uninstall /FEATURES=SQLENGINE,RS,AS /INSTANCENAME=SIMATIC", dataSet.GetUninstallCommand("SIMATIC", SqlMediaVersionEdition.Edition.Standard));
            Assert.Equal(" /q /ACTION=Repair /INSTANCENAME=SIMATIC", dataSet.GetRepairCommand("SIMATIC", " /q", SqlMediaVersionEdition.Edition.Express));
            Assert.Equal(" /q /ACTION=Repair /INSTANCENAME=SIMATIC /IACCEPTSQLSERVERLICENSETERMS=True", dataSet.GetRepairCommand("SIMATIC", " /q", SqlMediaVersionEdition.Edition.Standard));
            Assert.Null(dataSet.GetUninstallCommand(null, SqlMediaVersionEdition.Edition.Express));
        }

        [Fact]
        public void Sql2005UninstallsWithRemoveAndSql2017UpgradesWithoutReportingServices()
        {
            // 2005 uses /qn with REMOVE= and INSTANCENAME= properties instead of /Action switches,
            // and Standard also removes Analysis_Server.
            Assert.Equal(" /qn REMOVE=SQL_Engine INSTANCENAME=SIMATIC", new DataSet2005().GetUninstallCommand("SIMATIC", SqlMediaVersionEdition.Edition.Express));
            Assert.Equal(" /qn REMOVE=SQL_Engine,Analysis_Server INSTANCENAME=SIMATIC", new DataSet2005().GetUninstallCommand("SIMATIC", SqlMediaVersionEdition.Edition.Standard));
            // The 2017 version upgrade appends /IAcceptRSUninstall after the x86 switch.
            Assert.EndsWith(" /INSTANCEID=SIMATIC /x86=\"False\" /IAcceptRSUninstall", new DataSet2017().GetVersionUpgradeCommand(" /q", "\"NT AUTHORITY\\SYSTEM\"", Config()));
        }
    }
}
