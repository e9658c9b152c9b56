/*
 * Writes SQL Server instance records into HKEY_LOCAL_MACHINE in the layout SQL Server setup uses,
 * then checks what SystemInventory reads back. GetInventory supplies version, edition, service
 * pack and the 32-bit flag. LoadInventory picks the configured instance, and GetVersions supplies
 * current versions. Every instance gets a random name, so records left by earlier runs or other
 * tests do not collide. Each test calls GetInventory(false) on its inventory before reading from
 * it.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Siemens.SQLStarter.Data;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Dependency.RegistryInfo;
using Siemens.SQLStarter.Inventory;
using Xunit;

namespace Siemens.SQLStarter.Tests
{
    /// <summary>
    /// SystemInventory reading back the instances that SQL Server's setup records in the registry.
    /// </summary>
    public class SystemInventoryTests
    {
        /// <summary>Records an instance as SQL Server's setup does, under a new name; returns the name.</summary>
        internal static string Register(string internalPrefix, string edition, string version, string servicePack, bool wow = false)
        {
            // "I" plus the first 12 upper-case hex digits of a new GUID gives a fresh name on each
            // call.
            var instance = "I" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            // With wow set, the records go under Wow6432Node, the 32-bit view, which the inventory
            // reports as IsX86.
            var root = (wow ? @"SOFTWARE\Wow6432Node" : "SOFTWARE") + @"\Microsoft\Microsoft SQL Server\";
            // Instance Names\SQL maps the instance name to its internal folder, the prefix plus
            // the name. The Setup and CurrentVersion records below sit under that folder.
            using (var names = Registry.LocalMachine.CreateSubKey(root + @"Instance Names\SQL"))
                names.SetValue(instance, internalPrefix + instance);
            using (var setup = Registry.LocalMachine.CreateSubKey(root + internalPrefix + instance + @"\Setup"))
            {
                setup.SetValue("Edition", edition);
                setup.SetValue("Version", version);
                // PatchLevel is given the same string as Version.
                setup.SetValue("PatchLevel", version);
                setup.SetValue("SP", servicePack);
            }
            // GetVersions returns this CurrentVersion string for the instance.
            using (var current = Registry.LocalMachine.CreateSubKey(root + internalPrefix + instance + @"\MSSQLServer\CurrentVersion"))
                current.SetValue("CurrentVersion", version);
            return instance;
        }

        private static SystemInventory Inventory()
        {
            var logger = new Log();
            var environment = new EnvironmentAdapter(logger);
            return new SystemInventory(logger, new RegistryAdapter(logger, environment), environment);
        }

        [Fact]
        public void InstancesOfBothViewsAreReadBackAndUnknownEditionsLeftOut()
        {
            // The prefixes MSSQL13 and MSSQL14 map to Sql2016 and Sql2017 in the asserts.
            var native = Register("MSSQL13.", "Standard Edition", "13.0.1601.5", "1");
            var wow = Register("MSSQL12.", "Express Edition", "12.0.2000.8", "0", true);
            // Developer Edition is not among the editions the inventory keeps, so this instance
            // must be absent from the result.
            var unknown = Register("MSSQL12.", "Developer Edition", "12.0.2000.8", "0");

            var inventory = Inventory();
            inventory.GetInventory(false);
            // GetInventory(true) returns both the native and the WOW instance; its results are the
            // ones checked.
            var inventories = inventory.GetInventory(true).Select(i => i.InventoryData).ToList();

            var nativeData = inventories.Single(i => i.InstanceName == native);
            Assert.Equal(SqlMediaVersionEdition.Version.Sql2016, nativeData.Version);
            Assert.Equal(SqlMediaVersionEdition.Edition.Standard, nativeData.Edition);
            Assert.Equal("1", nativeData.ServicePack);
            Assert.False(nativeData.IsX86);
            Assert.True(inventories.Single(i => i.InstanceName == wow).IsX86);
            Assert.DoesNotContain(inventories, i => i.InstanceName == unknown);
        }

        [Fact]
        public void LoadInventoryPicksTheConfiguredInstanceAndGetVersionsItsCurrentVersion()
        {
            var instance = Register("MSSQL14.", "Express Edition", "14.0.1000.169", "0");
            var starterConfig = new StarterConfig();
            // The configured name is lower-cased while the registry holds it in upper case, so
            // LoadInventory must match names without regard to case.
            starterConfig.Options.SqlServerInstanceName = instance.ToLowerInvariant();
            var inventory = Inventory();
            inventory.GetInventory(false);

            var data = inventory.LoadInventory(starterConfig);

            Assert.Equal(SqlMediaVersionEdition.Version.Sql2017, data.Version);
            // A fresh inventory's GetVersions is keyed by instance name and returns the
            // CurrentVersion string as it was written.
            Assert.Equal("14.0.1000.169", Inventory().GetVersions()[instance]);
            starterConfig.Options.SqlServerInstanceName = "NOTINSTALLED";
            // An unregistered instance name makes LoadInventory return null rather than throw.
            Assert.Null(inventory.LoadInventory(starterConfig));
        }
    }
}
