/*
 * Turns a comparison between the SQL Server media to be installed and an already installed
 * instance into an ordered list of installer actions, or stops setup by throwing
 * SqlInstallationException with an OperationResult. CompareMedia is the only public entry. It
 * checks OS bitness, honours a pending repair flag read from the registry, and falls back to a
 * plain install when no installed inventory is given. For a matching instance name it hands off to
 * ActionOnEqualMediaInstance, which compares edition, version and service pack, applies blocking
 * rules and the unsupported-upgrade tables, then picks actions through SqlMediaUpgradationDecider,
 * EditionCompareBasedUpgradeAction and ServicePackBasedAction. Service pack and hot fix actions
 * are appended at the end, and the result lives in the instance field m_ActionCollection, which
 * persists between calls.
 */
namespace Siemens.SQLStarter.Media
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.ObjectModel;
    using global::System.Linq;
    using global::System.Reflection;
    using Siemens.SQLStarter.Data;
    using Siemens.SQLStarter.Dependency.EnvironmentVariable;
    using Siemens.SQLStarter.Dependency.Logger;
    using Siemens.SQLStarter.Dependency.RegistryInfo;
    using Siemens.SQLStarter.Diagnostics;
    using Siemens.SQLStarter.ExceptionHandler;
    using Siemens.SQLStarter.InstallState;
    using Siemens.SQLStarter.Inventory;

    /// <summary>
    /// To compare edition, version, SP and architecture.
    /// </summary>
    public class SqlMediaComparer
    {
        /// <summary>
        /// Compared case-insensitively with the configured SqlUpgradeMode; a match makes
        /// ActionOnEqualMediaInstance swap the upgrade for an uninstall of the installed version
        /// followed by a fresh install, unless a reboot is pending.
        /// </summary>
        private const string UpgradeModeUninstallInstall = "UninstallInstall";

        private readonly ILogger m_Logger;

        /// <summary>
        /// Source of the Setup registry values (repair flag, instance name, reboot flag) and of the
        /// Reporting Services check made before a 2017 version upgrade.
        /// </summary>
        private readonly IRegistryAdapter m_RegistryAdapter;

        /// <summary>
        /// Only used to ask whether the operating system is 64-bit.
        /// </summary>
        private readonly ISystemAdapter m_EnvironmentVariable;

        /// <summary>
        /// Result list returned by CompareMedia. It is created once per instance, so the repair,
        /// install, service pack and hot fix branches add to whatever an earlier call left in it,
        /// while the equal-instance branch replaces it with a new collection.
        /// </summary>
        private ObservableCollection<InstallerAction> m_ActionCollection = new ObservableCollection<InstallerAction>();

        /// <summary>
        /// Minimum service pack, as a string, that an installed version needs before 2014 media may
        /// upgrade it; CheckUnsupportedList parses both sides as integers and throws when the
        /// installed service pack is below the entry. An installed version that is not a key is not
        /// restricted by the table.
        /// </summary>
        private readonly Dictionary<SqlMediaVersionEdition.Version, string> m_Unsupported2014Upgrade_VersionSp = new Dictionary<SqlMediaVersionEdition.Version, string>
            {
                { SqlMediaVersionEdition.Version.Sql2005, "4" },
                { SqlMediaVersionEdition.Version.Sql2008, "3" },
                { SqlMediaVersionEdition.Version.Sql2008R2, "2" },
                { SqlMediaVersionEdition.Version.Sql2012, "1" },
            };

        /// <summary>
        /// Same rule for 2016 media. 2005 is absent because CheckUnsupportedList rejects it
        /// outright for 2016 and 2017 media; the "0" for 2014 only blocks a service pack that
        /// parses below zero.
        /// </summary>
        private readonly Dictionary<SqlMediaVersionEdition.Version, string> m_Unsupported2016Upgrade_VersionSp = new Dictionary<SqlMediaVersionEdition.Version, string>
            {
                { SqlMediaVersionEdition.Version.Sql2008, "4" },
                { SqlMediaVersionEdition.Version.Sql2008R2, "3" },
                { SqlMediaVersionEdition.Version.Sql2012, "2" },
                { SqlMediaVersionEdition.Version.Sql2014, "0" },
            };

        /// <summary>
        /// Same rule for 2017 media, with 2016 added at "0"; as above, installed 2005 is rejected
        /// before this table is consulted.
        /// </summary>
        private readonly Dictionary<SqlMediaVersionEdition.Version, string> m_Unsupported2017Upgrade_VersionSp = new Dictionary<SqlMediaVersionEdition.Version, string>
            {
                { SqlMediaVersionEdition.Version.Sql2008, "4" },
                { SqlMediaVersionEdition.Version.Sql2008R2, "3" },
                { SqlMediaVersionEdition.Version.Sql2012, "2" },
                { SqlMediaVersionEdition.Version.Sql2014, "0" },
                { SqlMediaVersionEdition.Version.Sql2016, "0" },
            };

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlMediaComparer"/> class.
        /// </summary>
        /// <param name="logger">The Logger object.</param>
        public SqlMediaComparer(ILogger logger, ISystemAdapter environmentAdapter, IRegistryAdapter registryAdapter)
        {
            this.m_Logger = logger;
            this.m_EnvironmentVariable = environmentAdapter;
            this.m_RegistryAdapter = registryAdapter;
        }

        /// <summary>
        /// Comparision result of InstanceName
        /// </summary>
        private enum ComparisonResult
        {
            /// <summary>
            /// Equal, Greater and Lower come from the edition, version and service pack comparisons
            /// and describe the media relative to the installed instance, so Lower means the media
            /// has the lower enum value or service pack number.
            /// </summary>
            Equal = 0,
            Greater = 1,
            Lower = 2,
            /// <summary>
            /// Blank, SideBySide and Clean are produced only by InstanceCompare; EmptyParameter
            /// only by SpCompare, for a blank configured service pack or one that fails to parse.
            /// </summary>
            Blank = 3,
            SideBySide = 4,
            Clean = 5,
            EmptyParameter = 6
        }

        /// <summary>
        /// OS x86 or x64. The values are 0 if x86 and 1 if x64.
        /// </summary>
        private enum OsArchitecture
        {
            OsArch32 = 0,
            OsArch64 = 1
        }

        /// <summary>
        /// To compare the sql configuration instanceName and the installed instanceName
        /// </summary>
        /// <param name="sqlConfigurationInstance">Sql configuration InstanceName</param>
        /// <param name="systemInstance">Installed InstanceName</param>
        /// <returns>Comparator</returns>
        private ComparisonResult InstanceCompare(string sqlConfigurationInstance, string systemInstance, bool cleanMachine)
        {
            // Equal needs both names non-empty and matching ignoring case, so two blank names give
            // Blank, not Equal. A non-empty configured name that differs, or a blank installed
            // name, yields Clean when cleanMachine is set and SideBySide otherwise; CompareMedia
            // acts only on Equal.
            try
            {
                if (!string.IsNullOrEmpty(sqlConfigurationInstance) && !string.IsNullOrEmpty(systemInstance) &&
                    sqlConfigurationInstance.Equals(systemInstance, StringComparison.InvariantCultureIgnoreCase))
                {
                    return ComparisonResult.Equal;
                }

                if (string.IsNullOrEmpty(sqlConfigurationInstance))
                {
                    return ComparisonResult.Blank;
                }

                return cleanMachine ? ComparisonResult.Clean : ComparisonResult.SideBySide;
            }
            catch (ArgumentException e)
            {
                // Any ArgumentException from the comparison is rethrown as ArgumentSizeException
                // with the original as inner exception.
                throw new ArgumentSizeException("Instance comparison failed", e);
            }
        }

        /// <summary>
        /// To compare the sql configuration Edition and the installed Edition
        /// </summary>
        /// <param name="sqlConfigurationEdition">Sql configuration Edition</param>
        /// <param name="systemInventoryEdition">Installed Edition</param>
        /// <returns>Comparator</returns>
        private ComparisonResult EditionCompare(SqlMediaVersionEdition.Edition sqlConfigurationEdition, SqlMediaVersionEdition.Edition systemInventoryEdition)
        {
            // Ordering uses the numeric values of the Edition enum: after the equality check, a
            // configured edition whose value is below the installed one is Lower, otherwise
            // Greater. BlockInstallation treats Lower as a downgrade and stops setup.
            if (sqlConfigurationEdition == systemInventoryEdition)
            {
                return ComparisonResult.Equal;
            }

            return sqlConfigurationEdition <= systemInventoryEdition ? ComparisonResult.Lower : ComparisonResult.Greater;
        }

        /// <summary>
        /// To compare the sql configuration Version and the installed Version
        /// </summary>
        /// <param name="sqlConfigurationVersion">Sql configuration Version</param>
        /// <param name="systemVersion">Installed Version</param>
        /// <returns>Comparator</returns>
        private ComparisonResult VersionCompare(SqlMediaVersionEdition.Version sqlConfigurationVersion, SqlMediaVersionEdition.Version systemVersion)
        {
            // Same rule over the Version enum; Greater means a higher Version value, which
            // SqlMediaUpgradationDecider treats as a version upgrade.
            if (sqlConfigurationVersion == systemVersion)
            {
                return ComparisonResult.Equal;
            }

            return sqlConfigurationVersion <= systemVersion ? ComparisonResult.Lower : ComparisonResult.Greater;
        }

        /// <summary>
        /// To compare the sql configuration sp and the installed sp
        /// </summary>
        /// <param name="sqlConfigurationSp">Sql configuration Sp</param>
        /// <param name="systemSp">Installed sp</param>
        /// <returns>Comparator</returns>
        private ComparisonResult SpCompare(string sqlConfigurationSp, string systemSp)
        {
            bool sqlSpParsed;
            bool systemSpParsed;
            int sqlSp;
            int sqlSystemSp;
            // A null installed service pack becomes an empty string, so the equality test and the
            // parse below behave the same for null and empty.
            systemSp = string.IsNullOrEmpty(systemSp) ? string.Empty : systemSp;
            // A blank configured service pack means the media declares none;
            // ServicePackBasedAction handles EmptyParameter like Equal and only adds features.
            if (string.IsNullOrEmpty(sqlConfigurationSp))
            {
                return ComparisonResult.EmptyParameter;
            }
            // Text equality is tried before parsing, so two identical non-numeric values still
            // count as Equal.
            if (sqlConfigurationSp == systemSp)
            {
                return ComparisonResult.Equal;
            }
            // A numeric order is used only when both values parse: "2" against "1" gives Greater,
            // while "01" against "1" is not textually equal, parses to 1 and 1, and the <= test
            // reports Lower.
            sqlSpParsed = int.TryParse(sqlConfigurationSp, out sqlSp);
            systemSpParsed = int.TryParse(systemSp, out sqlSystemSp);
            if (sqlSpParsed && systemSpParsed)
            {
                return sqlSp <= sqlSystemSp ? ComparisonResult.Lower : ComparisonResult.Greater;
            }

            // An unparseable value on either side, such as an empty installed service pack against
            // a configured "1", is logged as an error and reported as EmptyParameter.
            m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Service pack parsing failed");
            return ComparisonResult.EmptyParameter;
        }

        /// <summary>
        /// Checks the architecture.
        /// </summary>
        /// <returns>Comparator</returns>
        private OsArchitecture CheckOsArchitecture()
        {
            // Asks the adapter on every call and logs the result; CheckOSArchitecture and
            // BlockInstallation each call this, so the bitness may be logged more than once per
            // comparison.
            if (m_EnvironmentVariable.CheckIs64BitOs())
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Installed OS architecture    :   64BIT");
                return OsArchitecture.OsArch64;
            }

            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Installed OS architecture    :   32BIT");
            return OsArchitecture.OsArch32;
        }

        /// <summary>
        /// Picks actions once the blocking checks have passed. A newer media version leads to a
        /// version upgrade plus feature addition, an equal version defers to the edition and then
        /// service pack rules, and any other combination gives an empty list. On the path from
        /// ActionOnEqualMediaInstance a Lower version or edition has already thrown in
        /// BlockInstallation.
        /// </summary>
        private ObservableCollection<InstallerAction> SqlMediaUpgradationDecider(ComparisonResult edition, ComparisonResult version, ComparisonResult servicePack, SqlMedia sqlConfigurationInventory, StarterConfig starterConfig)
        {
            ObservableCollection<InstallerAction> actionCollection = new ObservableCollection<InstallerAction>();
            // The service pack result is not consulted on this branch.
            if (edition != ComparisonResult.Lower && version == ComparisonResult.Greater)
            {
                // The Reporting Services check uses the media's instance name, which on this path
                // matches the installed instance ignoring case. Only 2017 media with Reporting
                // Services present is stopped, and the throw with ReturnCode.Fatal ends the whole
                // comparison instead of returning actions.
                if (m_RegistryAdapter.IsReportingServiceInstalled(sqlConfigurationInventory.Inventory.InventoryData.InstanceName, sqlConfigurationInventory.Inventory.InventoryData.IsX86)
                    && sqlConfigurationInventory.Inventory.InventoryData.Version == SqlMediaVersionEdition.Version.Sql2017)
                {
                    // There is no direct upgrade support for rs 2017 media from <2017 media version
                    OperationResult op = new OperationResult()
                    {
                        ExitCode = -1,
                        ExitMessage = "Reporting Services must be uninstalled. Make any necessary backup of your reports before upgrading to SQL Server 2017",
                        SetupSucceded = (int)GlobalData.InstallationResult.SetupSucceded,
                        ReturnCodeStatus = ReturnCode.Fatal,
                        IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired
                    };

                    throw new SqlInstallationException(op.ExitMessage, op);
                }
                // Both actions carry the media version, upgrade first and feature addition second.
                actionCollection.Add(new InstallerAction(ActionType.VersionUpgrade, sqlConfigurationInventory.Inventory.InventoryData.Version));
                actionCollection.Add(new InstallerAction(ActionType.AddingFeature, sqlConfigurationInventory.Inventory.InventoryData.Version));
            }
            else if (version == ComparisonResult.Equal)
            {
                actionCollection = this.EditionCompareBasedUpgradeAction(edition, servicePack, sqlConfigurationInventory.Inventory.InventoryData.Version, starterConfig);
            }

            return actionCollection;
        }

        /// <summary>
        /// Only called when versions are equal. A higher media edition gives an edition upgrade
        /// followed by feature addition; an equal edition hands the choice to
        /// ServicePackBasedAction; Lower falls through to an empty list, though BlockInstallation
        /// has already thrown for it on the normal path.
        /// </summary>
        private ObservableCollection<InstallerAction> EditionCompareBasedUpgradeAction(ComparisonResult edition, ComparisonResult servicePack, SqlMediaVersionEdition.Version sqlConfigurationVersion, StarterConfig starterConfig)
        {
            ObservableCollection<InstallerAction> actionCollection = new ObservableCollection<InstallerAction>();
            switch (edition)
            {
                case ComparisonResult.Greater:
                    actionCollection.Add(new InstallerAction(ActionType.EditionUpgrade, sqlConfigurationVersion));
                    actionCollection.Add(new InstallerAction(ActionType.AddingFeature, sqlConfigurationVersion));
                    break;
                case ComparisonResult.Equal:
                    actionCollection = this.ServicePackBasedAction(starterConfig, servicePack, sqlConfigurationVersion);
                    break;
            }

            return actionCollection;
        }

        /// <summary>
        /// To compare the Sql Configuration InventoryData versus Sql System InventoryData and takes Instance,Edition,Version,SP and x86/x64 into consideration
        /// </summary>
        /// <param name="sqlConfigurationInventory">Sql Configuration inventoryData</param>
        /// <param name="systemInventory">Installed Sql Instance inventoryData</param>
        /// <returns>Action List formed on the basis of comparison results</returns>
        public ObservableCollection<InstallerAction> CompareMedia(SqlMedia sqlConfigurationInventory, SqlMedia systemInventory, StarterConfig starterConfig, bool cleanMachine)
        {
            // Stays 0 unless the configured SqlUpgradeDisableState parses as an integer;
            // int.TryParse also leaves 0 on failure, and only the value 1 forces
            // uninstall-then-install later.
            int upgradeDisable = 0;
            try
            {
                // Architecture is checked first, so 64-bit media on a 32-bit OS throws even when a
                // repair is pending or nothing is installed.
                this.LogSqlMediaInventory(sqlConfigurationInventory);
                this.CheckOSArchitecture(sqlConfigurationInventory);
                // Both Setup registry values must be present; a repair is chosen only when
                // Repair_Required is exactly "1" and Instance_Name matches the media instance
                // ignoring case, and it wins over any comparison with the installed instance.
                string repairRequired = m_RegistryAdapter.CheckRegistryValue(@"HKEY_LOCAL_MACHINE", @"SOFTWARE\Siemens\SQLServerData" + @"\Setup", "Repair_Required");
                string setupInstanceName = m_RegistryAdapter.CheckRegistryValue(@"HKEY_LOCAL_MACHINE", @"SOFTWARE\Siemens\SQLServerData" + @"\Setup", "Instance_Name");

                if (!string.IsNullOrEmpty(repairRequired) && !string.IsNullOrEmpty(setupInstanceName)
                    && repairRequired.Equals("1") && setupInstanceName.Equals(sqlConfigurationInventory.Inventory.InventoryData.InstanceName, StringComparison.InvariantCultureIgnoreCase))
                {
                    m_ActionCollection.Add(new InstallerAction(ActionType.Repair, sqlConfigurationInventory.Inventory.InventoryData.Version));
                    // Standard media also gets a feature-addition step after the repair; other
                    // editions get the repair alone.
                    if (sqlConfigurationInventory.Inventory.InventoryData.Edition == SqlMediaVersionEdition.Edition.Standard)
                    {
                        m_ActionCollection.Add(new InstallerAction(ActionType.AddingFeature, sqlConfigurationInventory.Inventory.InventoryData.Version));
                    }
                }
                else if (systemInventory != null)
                {
                    // Only a case-insensitive instance name match leads to actions here; Blank,
                    // Clean and SideBySide add nothing, leaving only the later service pack or hot
                    // fix entries.
                    this.LogInstalledMediaInventory(systemInventory);
                    ComparisonResult mediaInstanceNameComparer = this.InstanceCompare(sqlConfigurationInventory.Inventory.InventoryData.InstanceName, systemInventory.Inventory.InventoryData.InstanceName, cleanMachine);
                    bool success;
                    if (!string.IsNullOrEmpty(starterConfig.MediaInfo.SqlUpgradeDisableState))
                    {
                        // A failed parse is logged as information and upgradeDisable stays 0.
                        success = int.TryParse(starterConfig.MediaInfo.SqlUpgradeDisableState, out upgradeDisable);
                        if (!success)
                        {
                            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Conversion of Sql Upgrade Disable State to integer failed");
                        }
                    }

                    if (mediaInstanceNameComparer == ComparisonResult.Equal)
                    {
                        // This replaces the whole instance collection with the newly built one
                        // rather than appending to it.
                        this.m_ActionCollection = this.ActionOnEqualMediaInstance(sqlConfigurationInventory, systemInventory, starterConfig, upgradeDisable);
                    }
                }
                else
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "---No Installed SQL Instances were found---");
                    m_ActionCollection.Add(new InstallerAction(ActionType.Install, sqlConfigurationInventory.Inventory.InventoryData.Version));
                }

                // Runs after every branch, including repair and install; the Any check prevents a
                // second ServicePackUpdate when ServicePackBasedAction has already added one for a
                // higher configured service pack.
                if (!string.IsNullOrEmpty(starterConfig.MediaInfo.SqlServicePackVersion) && !string.IsNullOrEmpty(starterConfig.MediaInfo.ServicePackSetupPath))
                {
                    if (!this.m_ActionCollection.Any(p => p.SqlActionType == ActionType.ServicePackUpdate))
                    {
                        this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Service Pack Update");
                        this.m_ActionCollection.Add(new InstallerAction(ActionType.ServicePackUpdate, sqlConfigurationInventory.Inventory.InventoryData.Version));
                    }
                }
                //To check hot fix is required to install, adding to action based on availability of hot fix
                if (!string.IsNullOrEmpty(starterConfig.MediaInfo.HotFixSetupFilePath) && !string.IsNullOrEmpty(starterConfig.MediaInfo.InstallHotFixState))
                {
                    // Added after everything else whenever both a setup path and an install state
                    // string are configured; the state's content is not examined and no duplicate
                    // check is made.
                    this.m_ActionCollection.Add(new InstallerAction(ActionType.HotFixInstall, sqlConfigurationInventory.Inventory.InventoryData.Version));
                }

                foreach (InstallerAction item in this.m_ActionCollection)
                {
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "SQL Action Type  :   " + item.SqlActionType);
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "SQL Version      :   " + item.Version);
                }

                // Returns the field itself, so the caller and later calls share the same
                // collection object.
                return this.m_ActionCollection;
            }
            catch (SqlInstallationException e)
            {
                // Any SqlInstallationException, whether a stop with exit code 0 or a fatal error,
                // is logged with its exit message and rethrown unchanged; other exception types
                // pass through without logging here.
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, e.OperationResultState.ExitMessage);
                throw;
            }
        }

        /// <summary>
        /// Builds actions for an installed instance whose name matches the media. All three
        /// comparisons are computed up front; an uninstall-and-reinstall request short-circuits
        /// everything else, otherwise the blocking rules and unsupported tables may throw before
        /// SqlMediaUpgradationDecider chooses the upgrade actions.
        /// </summary>
        private ObservableCollection<InstallerAction> ActionOnEqualMediaInstance(SqlMedia sqlConfigurationInventory, SqlMedia systemInventory, StarterConfig starterConfig, int upgradeDisable)
        {
            try
            {
                ObservableCollection<InstallerAction> actionCollection = new ObservableCollection<InstallerAction>();
                ComparisonResult mediaEditionComparer = this.EditionCompare(sqlConfigurationInventory.Inventory.InventoryData.Edition, systemInventory.Inventory.InventoryData.Edition);
                ComparisonResult mediaVersionComparer = this.VersionCompare(sqlConfigurationInventory.Inventory.InventoryData.Version, systemInventory.Inventory.InventoryData.Version);
                ComparisonResult mediaSpComparer = this.SpCompare(sqlConfigurationInventory.Inventory.InventoryData.ServicePack, systemInventory.Inventory.InventoryData.ServicePack);

                // A Reboot_Required value of "1" disables the uninstall-and-reinstall shortcut, so
                // the instance falls through to the ordinary upgrade checks.
                string rebootRequired = m_RegistryAdapter.CheckRegistryValue(@"HKEY_LOCAL_MACHINE", @"SOFTWARE\Siemens\SQLServerData" + @"\Setup", "Reboot_Required");

                if (!rebootRequired.Equals("1"))
                {
                    // Either upgradeDisable equal to 1 or an UninstallInstall mode triggers the
                    // shortcut. The uninstall carries the installed version and the install the
                    // media version, and the blocking checks below are skipped, so even a newer
                    // installed version is replaced.
                    if (upgradeDisable == 1 ||
                      (!string.IsNullOrEmpty(starterConfig.MediaInfo.SqlUpgradeMode) &&
                      starterConfig.MediaInfo.SqlUpgradeMode.Equals(UpgradeModeUninstallInstall, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        actionCollection.Add(new InstallerAction(ActionType.Uninstall, systemInventory.Inventory.InventoryData.Version));
                        actionCollection.Add(new InstallerAction(ActionType.Install, sqlConfigurationInventory.Inventory.InventoryData.Version));
                        return actionCollection;
                    }
                }

                // Blocking of programms for not satisfying testing criteria were done.
                this.BlockInstallation(sqlConfigurationInventory, systemInventory, mediaEditionComparer, mediaVersionComparer);

                // Checking unsupported a/c to table 5-2 in the design document for Version file configurator

                bool unsupportedReturn = this.CheckUnsupportedList(sqlConfigurationInventory, systemInventory, mediaEditionComparer);
                if (unsupportedReturn)
                {
                    return actionCollection;
                }

                // Reached once both checks have passed without throwing; the decider's list
                // replaces the one created above.
                actionCollection = this.SqlMediaUpgradationDecider(mediaEditionComparer, mediaVersionComparer, mediaSpComparer, sqlConfigurationInventory, starterConfig);
                return actionCollection;
            }
            catch (SqlInstallationException e)
            {
                // Logs and rethrows; CompareMedia's handler logs the same message again on the way
                // out.
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, e.OperationResultState.ExitMessage);
                throw;
            }
        }

        private void LogSqlMediaInventory(SqlMedia sqlConfigurationInventory)
        {
            // Runs before any check, so the log shows what was requested even when setup is
            // stopped.
            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "-----To Be Install SQL Configuration Inventory-----");
            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "INSTANCE NAME    :   " + sqlConfigurationInventory.Inventory.InventoryData.InstanceName);
            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "VERSION          :   " + sqlConfigurationInventory.Inventory.InventoryData.Version);
            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "EDITION          :   " + sqlConfigurationInventory.Inventory.InventoryData.Edition);
            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "SP               :   " + sqlConfigurationInventory.Inventory.InventoryData.ServicePack);
            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "x86              :   " + sqlConfigurationInventory.Inventory.InventoryData.IsX86);
        }

        private void LogInstalledMediaInventory(SqlMedia systemInventory)
        {
            // Logged only when an installed inventory is supplied and no repair was chosen.
            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "-----Installed SQL System Inventory-----");
            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Instance Name : " + systemInventory.Inventory.InventoryData.InstanceName);
            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Version : " + systemInventory.Inventory.InventoryData.Version);
            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Edition : " + systemInventory.Inventory.InventoryData.Edition);
            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "SP : " + systemInventory.Inventory.InventoryData.ServicePack);
            this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "x86 : " + systemInventory.Inventory.InventoryData.IsX86);
        }

        /// <summary>
        /// check Os orchitecture
        /// </summary>
        /// <param name="sqlConfigurationInventory"></param>
        private void CheckOSArchitecture(SqlMedia sqlConfigurationInventory)
        {
            // Validation counterpart of CheckOsArchitecture, whose name differs only in case. Only
            // a 32-bit OS paired with non-x86 media is rejected; x86 media passes on either OS.
            // The message is logged, then thrown with exit code -1.
            OperationResult opr = new OperationResult();
            if (this.CheckOsArchitecture() == OsArchitecture.OsArch32 && !sqlConfigurationInventory.Inventory.InventoryData.IsX86)
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Exiting Installation as Installed OS is 32Bit and to be Installed Media is 64Bit");
                opr.ExitCode = -1;
                opr.ExitMessage = "Exiting Installation as Installed OS is 32Bit and to be Installed Media is 64Bit";
                opr.SetupSucceded = (int)GlobalData.InstallationResult.SetupSucceded;
                opr.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
                throw new SqlInstallationException(opr.ExitMessage, opr);
            }
        }

        /// <summary>
        /// Blocking of programms for not satisfying testing criteria were done
        /// </summary>
        /// <param name="sqlConfigurationInventory"></param>
        /// <param name="systemInventory"></param>
        /// <param name="editionCompare"></param>
        /// <param name="versionCompare"></param>
        private void BlockInstallation(SqlMedia sqlConfigurationInventory, SqlMedia systemInventory, ComparisonResult editionCompare, ComparisonResult versionCompare)
        {
            // Checks run in a fixed order and the first failure throws: an older media version,
            // then a lower media edition, then a bitness mismatch. The first two use exit code 0
            // with messages saying nothing needs installing, the bitness case uses -1, and none of
            // them set ReturnCodeStatus.
            OperationResult opr = new OperationResult();
            if (versionCompare == ComparisonResult.Lower)
            {
                opr.ExitCode = 0;
                opr.ExitMessage = "Higher version of SQL Server already installed. No need to run the installation.";
                opr.SetupSucceded = (int)GlobalData.InstallationResult.SetupSucceded;
                opr.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
                throw new SqlInstallationException(opr.ExitMessage, opr);
            }

            if (editionCompare == ComparisonResult.Lower)
            {
                opr.ExitCode = 0;
                opr.ExitMessage = "Standard or Enterprise edition of " + systemInventory.Inventory.InventoryData.Version + " found, hence upgrade to " + sqlConfigurationInventory.Inventory.InventoryData.Version + " Express not possible.";
                opr.SetupSucceded = (int)GlobalData.InstallationResult.SetupSucceded;
                opr.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
                throw new SqlInstallationException(opr.ExitMessage, opr);
            }

            // The unary not binds to the media flag only, so the test reads (media is 64-bit) ==
            // (installed is x86), true exactly when the two flags differ. For example 64-bit media
            // (IsX86 false) against an x86 installation gives true == true and throws asking for
            // 32-bit media. On a 32-bit OS this check is skipped.
            if (this.CheckOsArchitecture() == OsArchitecture.OsArch64 && !sqlConfigurationInventory.Inventory.InventoryData.IsX86 == systemInventory.Inventory.InventoryData.IsX86)
            {
                opr.ExitCode = -1;
                opr.ExitMessage = systemInventory.Inventory.InventoryData.IsX86 ? "Previous version of SQL is installed under WOW, hence to install the instance please provide 32 bit media.." : "Previous version of SQL is installed under Native, hence to install the instance please provide 64 bit media..";
                opr.SetupSucceded = (int)GlobalData.InstallationResult.SetupSucceded;
                opr.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
                throw new SqlInstallationException(opr.ExitMessage, opr);
            }
        }

        /// <summary>
        /// Checking unsupported a/c to table 5-2 in the design document for Version file configurator
        /// </summary>
        /// <param name="sqlConfigurationInventory"></param>
        /// <param name="systemInventory"></param>
        /// <param name="editionComparisonResult"></param>
        private bool CheckUnsupportedList(SqlMedia sqlConfigurationInventory, SqlMedia systemInventory, ComparisonResult editionComparisonResult)
        {
            // Stays empty for media versions other than 2014, 2016 and 2017, so no table applies
            // and the method returns false. TryGetValue sets it to null when the installed version
            // is not a key, which the IsNullOrEmpty test below also treats as no restriction.
            string versionSp = string.Empty;
            if (sqlConfigurationInventory.Inventory.InventoryData.Version == SqlMediaVersionEdition.Version.Sql2014)
            {
                this.m_Unsupported2014Upgrade_VersionSp.TryGetValue(systemInventory.Inventory.InventoryData.Version, out versionSp);
            }
            else if (sqlConfigurationInventory.Inventory.InventoryData.Version == SqlMediaVersionEdition.Version.Sql2016 || sqlConfigurationInventory.Inventory.InventoryData.Version == SqlMediaVersionEdition.Version.Sql2017)
            {
                // Installed 2005 is rejected outright for 2016 and 2017 media, whatever its
                // service pack or edition, with a fatal result.
                if (systemInventory.Inventory.InventoryData.Version == SqlMediaVersionEdition.Version.Sql2005)
                {
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, systemInventory.Inventory.InventoryData.Version + " SP" + systemInventory.Inventory.InventoryData.ServicePack + " is not supported for version upgrade to " + sqlConfigurationInventory.Inventory.InventoryData.Version + " SP" + sqlConfigurationInventory.Inventory.InventoryData.ServicePack);
                    OperationResult op = new OperationResult()
                    {
                        ExitCode = -1,
                        ExitMessage = systemInventory.Inventory.InventoryData.Version + " SP " + systemInventory.Inventory.InventoryData.ServicePack + " is not supported for version upgrade",
                        SetupSucceded = (int)GlobalData.InstallationResult.SetupSucceded,
                        ReturnCodeStatus = ReturnCode.Fatal,
                        IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired
                    };
                    throw new SqlInstallationException(op.ExitMessage, op);
                }

                if (sqlConfigurationInventory.Inventory.InventoryData.Version == SqlMediaVersionEdition.Version.Sql2016)
                {
                    this.m_Unsupported2016Upgrade_VersionSp.TryGetValue(systemInventory.Inventory.InventoryData.Version, out versionSp);
                }
                else
                {
                    this.m_Unsupported2017Upgrade_VersionSp.TryGetValue(systemInventory.Inventory.InventoryData.Version, out versionSp);
                }
            }

            //// For sp Condition
            int parsedInventoryDataServicePack, parsedVersionSp;
            // Both the installed service pack and the table entry must parse, so a blank or
            // non-numeric installed service pack is not blocked by the table.
            bool successInventoryDataServicePack = int.TryParse(systemInventory.Inventory.InventoryData.ServicePack, out parsedInventoryDataServicePack);
            bool successVersionSp = int.TryParse(versionSp, out parsedVersionSp);
            // Example: 2016 media over installed 2012 with service pack "1" looks up "2", 1 < 2,
            // so setup stops; with service pack "2" the test 2 < 2 fails and the method returns
            // false. A Lower edition is excluded here, though BlockInstallation has already thrown
            // for it.
            if (!string.IsNullOrEmpty(versionSp) && successInventoryDataServicePack && successVersionSp && parsedInventoryDataServicePack < parsedVersionSp && editionComparisonResult != ComparisonResult.Lower)
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, systemInventory.Inventory.InventoryData.Version + " SP" + systemInventory.Inventory.InventoryData.ServicePack + " is not supported for version upgrade to " + sqlConfigurationInventory.Inventory.InventoryData.Version + " SP" + sqlConfigurationInventory.Inventory.InventoryData.ServicePack);
                OperationResult op = new OperationResult()
                {
                    ExitCode = -1,
                    ExitMessage = systemInventory.Inventory.InventoryData.Version + " SP " + systemInventory.Inventory.InventoryData.ServicePack + " is not supported for version upgrade",
                    SetupSucceded = (int)GlobalData.InstallationResult.SetupSucceded,
                    ReturnCodeStatus = ReturnCode.Fatal,
                    IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired
                };
                throw new SqlInstallationException(op.ExitMessage, op);
            }

            // False signals that no table rule stopped the upgrade.
            return false;
        }

        /// <summary>
        /// To Decide action on the basis of the choice of ServicePackId added in the Configfile
        /// </summary>
        /// <param name="starterConfig"></param>
        /// <param name="servicePack"></param>
        /// <param name="sqlConfigurationVersion"></param>
        private ObservableCollection<InstallerAction> ServicePackBasedAction(StarterConfig starterConfig, ComparisonResult servicePack, SqlMediaVersionEdition.Version sqlConfigurationVersion)
        {
            // Reached only with equal version and edition. Equal or EmptyParameter means no newer
            // service pack to apply, so only features are added.
            ObservableCollection<InstallerAction> actionCollection = new ObservableCollection<InstallerAction>();
            OperationResult opr = new OperationResult();
            switch (servicePack)
            {
                case ComparisonResult.Equal:
                case ComparisonResult.EmptyParameter:
                    actionCollection.Add(new InstallerAction(ActionType.AddingFeature, sqlConfigurationVersion));
                    break;
                // A higher media service pack adds features and, when both service pack version
                // and setup path are configured, a ServicePackUpdate; CompareMedia then sees it
                // and does not add a second one.
                case ComparisonResult.Greater:
                    actionCollection.Add(new InstallerAction(ActionType.AddingFeature, sqlConfigurationVersion));
                    if (!string.IsNullOrEmpty(starterConfig.MediaInfo.SqlServicePackVersion) && !string.IsNullOrEmpty(starterConfig.MediaInfo.ServicePackSetupPath))
                    {
                        actionCollection.Add(new InstallerAction(ActionType.ServicePackUpdate, sqlConfigurationVersion));
                    }

                    break;
                // An older media service pack stops setup with exit code 0 and the same message
                // BlockInstallation uses for an older version.
                case ComparisonResult.Lower:
                    opr.ExitCode = 0;
                    opr.ExitMessage = "Higher version of SQL Server already installed. No need to run the installation.";
                    opr.SetupSucceded = (int)GlobalData.InstallationResult.SetupSucceded;
                    opr.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
                    throw new SqlInstallationException(opr.ExitMessage, opr);
            }

            return actionCollection;
        }
    }
}
