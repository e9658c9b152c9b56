/*
 * Builds an inventory of the SQL Server instances installed on the machine by reading registry
 * keys through IRegistryAdapter, and compares it with a requested configuration. GetInventory
 * clears and refills m_ListSystemInventories from the native key on a 32-bit OS, or from both the
 * native and Wow6432Node keys on a 64-bit OS. GetAllInstalledInstances walks each instance and
 * records its CurrentVersion in m_InstanceCurrVersionDictionary, then FetchandAddSystemInventory
 * reads its Setup values and adds a child SystemInventory that UpdateSystemInventory builds
 * through the private constructor. CheckInstallationStatus and GetVersions call GetInventory
 * themselves, while LoadInventory uses whatever the last GetInventory call left in the list.
 */
using Log = Siemens.SQLStarter.Dependency.Logger.Log;
using Siemens.SQLStarter.Data;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Dependency.RegistryInfo;
using Siemens.SQLStarter.ExceptionHandler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Siemens.SQLStarter.Inventory
{
    public class SystemInventory : IInventory
    {
        private IRegistryAdapter m_RegistryManager;
        /// <summary>
        /// Maps the part of an internal instance name before the first dot to the version string
        /// used to build the "Sql" enum name; for example "MSSQL12.SQLEXPRESS" gives prefix
        /// "MSSQL12", then "2014", then Sql2014. "MSSQL10_50" stays one prefix because the split is
        /// on '.' only.
        /// </summary>
        private readonly Dictionary<string, string> m_InstanceVersionDictionary = new Dictionary<string, string>
                                        {
                                            {"MSSQL", "2005"},
                                            {"MSSQL10", "2008"},
                                            {"MSSQL10_50", "2008R2"},
                                            {"MSSQL11", "2012"},
                                            {"MSSQL12", "2014"},
                                            {"MSSQL13", "2016"},
                                            {"MSSQL14", "2017"},
                                        };

        /// <summary>
        /// On child entries this holds one installed instance's values; on the scanning object
        /// LoadInventory overwrites it with the matched instance.
        /// </summary>
        public InventoryData InventoryData
        {
            get { return m_InventoryData; }
            set { m_InventoryData = value; }
        }

        private InventoryData m_InventoryData = new InventoryData();

        // Dictionary to maintain instancename/version of all already installed instances on the system.
        private Dictionary<string, string> m_InstanceCurrVersionDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Filled only with SystemInventory objects from UpdateSystemInventory, which is what lets
        /// LoadInventory cast every entry. GetInventory returns this same list object, so a
        /// caller's reference changes on the next scan.
        /// </summary>
        private readonly List<IInventory> m_ListSystemInventories = new List<IInventory>();

        private ILogger m_Logger;

        private ISystemAdapter m_EnvironmentVariable;

        /// <summary>
        /// Only stores the adapters; no registry access happens until GetInventory is called.
        /// </summary>
        public SystemInventory(ILogger logger, IRegistryAdapter registryManager, ISystemAdapter environmentVariable)
        {
            m_Logger = logger;
            m_RegistryManager = registryManager;
            m_EnvironmentVariable = environmentVariable;
        }

        /// <summary>
        /// Used only for per-instance entries; logger and adapters stay null, so these objects
        /// serve purely as data carriers and must not be scanned with.
        /// </summary>
        private SystemInventory(SqlMediaVersionEdition.Version version, SqlMediaVersionEdition.Edition edition,
            bool isX86, string instancename, string servicePack)
        {
            m_InventoryData.Version = version;
            m_InventoryData.Edition = edition;
            m_InventoryData.IsX86 = isX86;
            m_InventoryData.InstanceName = instancename;
            m_InventoryData.ServicePack = servicePack;
        }

        /// <summary>
        /// Get system inventories and load inventory for Media compare
        /// </summary>
        public InventoryData LoadInventory(StarterConfig starterConfig)
        {
            try
            {
                if (m_ListSystemInventories == null)
                {
                    return null;
                }
                // Cast is deferred, so an InvalidCastException would surface while the loop
                // enumerates, still inside the try.
                var systemInventoriesCasted = m_ListSystemInventories.Cast<SystemInventory>();
                // Only the first case-insensitive name match is used. On a 64-bit OS native
                // entries are added before WOW ones, so a name found in both views returns the
                // native one.
                foreach (
                    SystemInventory newInventory in
                        systemInventoriesCasted.Where(
                            inventory =>
                                inventory.m_InventoryData.InstanceName.Equals(
                                    starterConfig.Options.SqlServerInstanceName,
                                    StringComparison.InvariantCultureIgnoreCase)))
                {
                    // Values are copied field by field, so m_InventoryData stays a separate object
                    // from the list entry.
                    m_InventoryData.Version = newInventory.m_InventoryData.Version;
                    m_InventoryData.Edition = newInventory.m_InventoryData.Edition;
                    m_InventoryData.IsX86 = newInventory.m_InventoryData.IsX86;
                    m_InventoryData.InstanceName = newInventory.m_InventoryData.InstanceName;
                    m_InventoryData.ServicePack = newInventory.m_InventoryData.ServicePack;
                    return m_InventoryData;
                }
                // Also reached when GetInventory has not run yet, because the list is then empty.
                return null;
            }
            catch (InvalidCastException exception)
            {
                // Both catches only log at information level and fall through to return null.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ("Loading Inventory for media compare failed"
                        + ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(exception)));
            }
            catch (ArgumentException exception)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ("Loading Inventory for media compare failed"
                        + ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(exception)));
            }
            return null;
        }

        /// <summary>
        /// Fetch Sql instances installed on system
        /// </summary>
        public List<IInventory> GetInventory(bool logValues)
        {
            bool is32BitInstance = true;
            // Clearing prevents duplicate entries across repeated scans;
            // m_InstanceCurrVersionDictionary is not cleared, so its entries accumulate across
            // scans.
            m_ListSystemInventories.Clear();

            // Getting sql instances (32 bit OS)
            if (!m_EnvironmentVariable.CheckIs64BitOs())
            {
                // A 32-bit OS has a single registry view, and every instance found there is marked
                // as 32-bit.
                if (GetAllInstalledInstances("Software\\Microsoft\\Microsoft SQL Server\\", is32BitInstance, logValues))
                {
                    if (logValues)
                    {
                        // The separator lines are written only when the scan did not fail and
                        // logging was requested.
                        m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                            " Above instances are in 32 bit OS");
                        m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                            "-------------------------------------------");
                    }
                }
            }
            else
            {
                // Getting sql instances (native on 64 bit OS)
                is32BitInstance = false;
                // The native view of a 64-bit OS is read first and its instances are marked as not
                // 32-bit.
                if (GetAllInstalledInstances("Software\\Microsoft\\Microsoft SQL Server\\", is32BitInstance, logValues))
                {
                    if (logValues)
                    {
                        m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                            "Above instances are in NATIVE area in 64 bit OS");
                        m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                            "-------------------------------------------");
                    }
                }
                // Getting sql instances (WOW 32bits on 64 bit OS)
                is32BitInstance = true;
                // The WOW view is read second and its instances are marked as 32-bit.
                if (GetAllInstalledInstances("SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SQL Server\\", is32BitInstance,
                    logValues))
                {
                    if (logValues)
                    {
                        m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                            "Above instances are in WOW area in 64 bit OS");
                        m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                            "-------------------------------------------");
                    }
                }
            }
            return m_ListSystemInventories;
        }

        /// <summary>
        /// Get all installed Sql instances on a system
        /// </summary>
        private bool GetAllInstalledInstances(string regKey, bool is32BitInstance, bool logValues)
        {
            try
            {
                // An empty key adds nothing and still reports success.
                if (!(String.IsNullOrEmpty(regKey)))
                {
                    // Keys are instance names and values are the internal names that form the
                    // registry subkeys below.
                    Dictionary<string, string> instanceNameDictionary = m_RegistryManager.GetSqlInstances(regKey);
                    // Returning false makes GetInventory skip its separator lines for this view.
                    if (instanceNameDictionary == null)
                    {
                        return false;
                    }
                    if (logValues)
                    {
                        m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                            "-------------------------------------------");
                    }
                    foreach (var instancename in instanceNameDictionary)
                    {
                        string instanceInternalName = instancename.Value;

                        if (logValues)
                        {
                            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                "Instance Name  :   " + instancename.Key);
                            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                "Internal instance name :   " + instanceInternalName);
                        }

                        // For example regKey + "MSSQL12.SQLEXPRESS\\Setup". Because regKey becomes
                        // part of the format string, a brace in it throws FormatException, which
                        // the catch below handles.
                        string instanceSetupNode = string.Format(regKey + "{0}\\Setup", instanceInternalName);

                        // Get the database version for the given sql instance from registry
                        string currVerRegKey = string.Format(
                            regKey + "{0}\\MSSQLServer\\CurrentVersion", instanceInternalName);
                        string dbVersion = m_RegistryManager.CheckRegistryValue("HKEY_LOCAL_MACHINE", currVerRegKey,
                            "CurrentVersion");

                        // An empty CurrentVersion leaves the dictionary untouched.
                        if (!string.IsNullOrEmpty(dbVersion))
                        {
                            // Keyed by instance name, so when a name appears in both the native
                            // and the WOW view, the version read last replaces an earlier
                            // differing one.
                            if (m_InstanceCurrVersionDictionary.ContainsKey(instancename.Key))
                            {
                                var found = m_InstanceCurrVersionDictionary.TryGetValue(instancename.Key,
                                    out var existingDbVersion);
                                if (found && !existingDbVersion.Equals(dbVersion))
                                {
                                    m_InstanceCurrVersionDictionary.Remove(instancename.Key);
                                    m_InstanceCurrVersionDictionary.Add(instancename.Key, dbVersion);
                                }
                            }
                            else
                            {
                                m_InstanceCurrVersionDictionary.Add(instancename.Key, dbVersion);
                            }
                        }

                        // The entry is attempted whether or not CurrentVersion was found.
                        FetchandAddSystemInventory(instanceInternalName, instanceSetupNode, is32BitInstance,
                            instancename.Key, logValues);
                    }
                }
            }
            catch (FormatException ex)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Fetching All Installed Instances FAILED"
                    + ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ex));
                // Only FormatException is turned into false; other exceptions propagate to the
                // caller.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetch Sql instance for given internal name and add it to system inventories
        /// </summary>
        private void FetchandAddSystemInventory(string internalName, string instanceSetupNode,
                                                bool is32BitInstance, string sqlInstanceName,
                                                bool logValues)
        {
            try
            {
                bool keyExists = false;
                if (!(String.IsNullOrEmpty(instanceSetupNode)))
                {
                    // Without an openable Setup key the instance is skipped and nothing is added.
                    keyExists = m_RegistryManager.RegistryOpenSubKey(instanceSetupNode);
                }
                if (String.IsNullOrEmpty(internalName) || !keyExists)
                {
                    return;
                }
                string edition = m_RegistryManager.CheckRegistryValue("HKEY_LOCAL_MACHINE",
                    instanceSetupNode, "Edition");
                string servicePack = m_RegistryManager.CheckRegistryValue("HKEY_LOCAL_MACHINE",
                    instanceSetupNode, "SP");
                string version = m_RegistryManager.CheckRegistryValue("HKEY_LOCAL_MACHINE",
                    instanceSetupNode, "Version");
                string patchLevel = m_RegistryManager.CheckRegistryValue("HKEY_LOCAL_MACHINE",
                    instanceSetupNode, "PatchLevel");
                if (logValues)
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        "Version    :   " + version);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        "Patch Level    :   " + patchLevel);
                }
                // TryGetValue overwrites version: on a known prefix it becomes the mapped year
                // string, and on an unknown prefix it becomes null, so the instance is then
                // rejected by UpdateSystemInventory. The registry Version value is only logged.
                string versionPrefix = internalName.Split('.')[0];
                if (!string.IsNullOrEmpty(versionPrefix) && m_InstanceVersionDictionary.TryGetValue(versionPrefix, out version))
                {
                    if (logValues)
                    {
                        m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                            "Version    :   " + version);
                    }
                }
                if (logValues)
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        "Edition    :   " + edition);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        "Service Pack   :   " + servicePack);
                }
                // Only the first word of the edition is kept, e.g. "Express Edition" becomes
                // "Express", to match an enum name.
                int index = edition.IndexOf(' ');
                if (index != -1)
                {
                    edition = edition.Substring(0, index);
                }
                // UpdateSystemInventory runs twice with the same arguments: the first result is
                // only null-checked, and the second, separately built object is the one stored.
                if (UpdateSystemInventory(edition, version, is32BitInstance,
                    sqlInstanceName, servicePack) != null)
                {
                    m_ListSystemInventories.Add(UpdateSystemInventory(edition, version, is32BitInstance,
                        sqlInstanceName, servicePack));
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // The instance is skipped after logging; scanning continues with the next one.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Fetching All Installed Instances FAILED"
                    + ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Creating object of System inventory 
        /// </summary>
        private SystemInventory UpdateSystemInventory(string edition, string version, bool is32BitInstance,
                                                        string sqlInstanceName, string servicePack)
        {
            try
            {
                // Missing edition or version rejects the instance without logging.
                if (String.IsNullOrEmpty(edition) || String.IsNullOrEmpty(version))
                {
                    return null;
                }
                // Parsing ignores case, and the version gets a "Sql" prefix, so "2008R2" must
                // match an enum member named like Sql2008R2.
                var editionSql = (SqlMediaVersionEdition.Edition)Enum.Parse(
                                        typeof(SqlMediaVersionEdition.Edition), edition, true);
                var versionSql = (SqlMediaVersionEdition.Version)Enum.Parse(
                                        typeof(SqlMediaVersionEdition.Version), "Sql" + version, true);
                return new SystemInventory(versionSql, editionSql, is32BitInstance, sqlInstanceName, servicePack);
            }
            catch (OverflowException exception)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Fetching All Installed Instances FAILED"
                    + ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(exception));
                // Both catches log and return null, so the instance is left out of the inventory.
                return null;
            }
            catch (ArgumentException exception)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Fetching All Installed Instances FAILED"
                    + ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(exception));
                return null;
            }
        }

        /// <summary>
        /// Rescans the registry without logging and returns true if any installed instance matches
        /// the given inventory in bitness, edition, version and case-insensitive instance name. The
        /// service pack must match exactly unless the given one is empty, in which case any
        /// installed service pack matches.
        /// </summary>
        public bool CheckInstallationStatus(IInventory sqlConfigInventory)
        {
            List<IInventory> systemInventoryAfterinstall = GetInventory(false);
            return systemInventoryAfterinstall.Any(systemInventoryAfterInstall => systemInventoryAfterInstall.InventoryData.IsX86.Equals(sqlConfigInventory.InventoryData.IsX86)
                && systemInventoryAfterInstall.InventoryData.Edition.Equals(sqlConfigInventory.InventoryData.Edition)
                && systemInventoryAfterInstall.InventoryData.Version.Equals(sqlConfigInventory.InventoryData.Version)
                && systemInventoryAfterInstall.InventoryData.InstanceName.Equals(sqlConfigInventory.InventoryData.InstanceName, StringComparison.InvariantCultureIgnoreCase)
                && (systemInventoryAfterInstall.InventoryData.ServicePack.Equals(sqlConfigInventory.InventoryData.ServicePack)
                || String.IsNullOrEmpty(sqlConfigInventory.InventoryData.ServicePack)));

        }

        /// <summary>
        /// Rescans first so the dictionary reflects the current registry, then returns the live
        /// dictionary of instance name to CurrentVersion; entries from earlier scans are never
        /// removed.
        /// </summary>
        public Dictionary<string, string> GetVersions()
        {
            GetInventory(false);
            return m_InstanceCurrVersionDictionary;
        }
    }
}
