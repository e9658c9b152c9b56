/*
 * Checks which install actions SqlMediaComparer.CompareMedia chooses for a wanted media against an
 * installed instance, and which pairs it refuses with a SqlInstallationException. Each case names
 * a media as an Edition_Year_SP string. Media turns such a string into a SqlMedia through
 * MediaFactory. Compare builds a StarterConfig whose media settings follow keywords in a request
 * string, runs the comparer and joins the chosen action types with commas.
 */
using System;
using System.Linq;
using Siemens.SQLStarter.Data;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Dependency.RegistryInfo;
using Siemens.SQLStarter.ExceptionHandler;
using Siemens.SQLStarter.Inventory;
using Siemens.SQLStarter.Media;
using Xunit;

namespace Siemens.SQLStarter.Tests
{
    /// <summary>
    /// SqlMediaComparer.CompareMedia: the actions for the wanted media against the installed instance, and the refusals.
    /// </summary>
    public class MediaComparerTests
    {
        /// <summary>Media for "Edition_Year_SP" (x86 when it ends with _x86), as MediaFactory makes it.</summary>
        internal static SqlMedia Media(string description, string instance = "SIMATIC")
        {
            // The underscore parts are read as [0] edition, [1] year and [2] service pack, and any
            // fourth part sets x86, so "Express_2014_0_x86" gives Express, Sql2014, "0" and IsX86
            // true. Enum.Parse throws on an edition or a year that the enums lack.
            var parts = description.Split('_');
            var inventory = new SqlConfigurationInventory(new Log());
            inventory.InventoryData = new InventoryData
            {
                Edition = (SqlMediaVersionEdition.Edition)Enum.Parse(typeof(SqlMediaVersionEdition.Edition), parts[0]),
                Version = (SqlMediaVersionEdition.Version)Enum.Parse(typeof(SqlMediaVersionEdition.Version), "Sql" + parts[1]),
                ServicePack = parts[2],
                IsX86 = parts.Length > 3,
                InstanceName = instance
            };
            return MediaFactory.MediaFactory.GetSqlMedia(inventory, new SqlMedia());
        }

        private static string Compare(string installed, string wanted, string requests)
        {
            var logger = new Log();
            var environment = new EnvironmentAdapter(logger);
            var starterConfig = new StarterConfig();
            // The wanted service pack is the third part of the wanted string, so "Express_2014_2"
            // sets SqlServicePackVersion to "2".
            starterConfig.MediaInfo.SqlServicePackVersion = wanted.Split('_')[2];
            // Requests are matched as substrings. "SP" sets the service pack setup path, "HotFix"
            // sets both hot-fix fields and "UninstallInstall" sets the upgrade mode. Any field
            // that is not requested stays null.
            starterConfig.MediaInfo.ServicePackSetupPath = requests.Contains("SP") ? "sp\\setup.exe" : null;
            starterConfig.MediaInfo.SqlUpgradeMode = requests.Contains("UninstallInstall") ? "UninstallInstall" : null;
            starterConfig.MediaInfo.HotFixSetupFilePath = requests.Contains("HotFix") ? "hotfix\\setup.exe" : null;
            starterConfig.MediaInfo.InstallHotFixState = requests.Contains("HotFix") ? "1" : null;
            var comparer = new SqlMediaComparer(logger, environment, new RegistryAdapter(logger, environment));
            // When installed is null, the comparer gets a null installed media and true as its
            // last argument, which is the case of a machine without the instance.
            var actions = comparer.CompareMedia(Media(wanted), installed == null ? null : Media(installed), starterConfig, installed == null);
            // The action types are joined in the order the comparer returns them, so the expected
            // strings also fix that order, for example EditionUpgrade before AddingFeature.
            return string.Join(",", actions.Select(a => a.SqlActionType));
        }

        /// <summary>
        /// Each row gives the installed media (null for none), the wanted media, the request
        /// keywords and the expected actions. The same version and edition yield AddingFeature,
        /// followed by ServicePackUpdate or HotFixInstall when requested. A higher edition or
        /// version puts its upgrade action first, and UninstallInstall gives Uninstall,Install
        /// instead.
        /// </summary>
        [Theory]
        [InlineData(null, "Express_2014_", "", "Install")]
        [InlineData("Express_2014_0", "Express_2014_0", "", "AddingFeature")]
        [InlineData("Express_2014_0", "Express_2014_2", "SP", "AddingFeature,ServicePackUpdate")]
        [InlineData("Express_2014_0", "Express_2014_0", "HotFix", "AddingFeature,HotFixInstall")]
        [InlineData("Express_2014_0", "Standard_2014_0", "", "EditionUpgrade,AddingFeature")]
        [InlineData("Express_2014_0", "Standard_2016_0", "", "VersionUpgrade,AddingFeature")]
        [InlineData("Standard_2016_0", "Standard_2016_0", "UninstallInstall", "Uninstall,Install")]
        public void Decisions(string installed, string wanted, string requests, string actions)
        {
            Assert.Equal(actions, Compare(installed, wanted, requests));
        }

        /// <summary>
        /// Each row pairs media that the comparer rejects: a lower version or service pack, a
        /// Standard-to-Express downgrade, 64-bit media over a 32-bit install, or a version upgrade
        /// from a service pack it does not accept.
        /// </summary>
        [Theory]
        [InlineData("Express_2016_0", "Standard_2014_0", "Higher version of SQL Server already installed.")]
        [InlineData("Express_2014_2", "Express_2014_1", "Higher version of SQL Server already installed.")]
        [InlineData("Standard_2014_0", "Express_2014_0", "Standard or Enterprise edition of Sql2014 found, hence upgrade to Sql2014 Express not possible.")]
        [InlineData("Express_2014_0_x86", "Express_2014_0", "Previous version of SQL is installed under WOW, hence to install the instance please provide 32 bit media..")]
        [InlineData("Express_2012_0", "Express_2014_0", "Sql2012 SP 0 is not supported for version upgrade")]
        [InlineData("Express_2005_4", "Express_2017_0", "Sql2005 SP 4 is not supported for version upgrade")]
        public void Refusals(string installed, string wanted, string message)
        {
            var refusal = Assert.Throws<SqlInstallationException>(() => Compare(installed, wanted, ""));

            // Only the start of the exit message is compared, so any text the comparer appends
            // after it does not fail the test.
            Assert.StartsWith(message, refusal.OperationResultState.ExitMessage);
            // A refusal still carries SetupSucceded set to 1 in its result state.
            Assert.Equal(1, refusal.OperationResultState.SetupSucceded);
        }
    }
}
