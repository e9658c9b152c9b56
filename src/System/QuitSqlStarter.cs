/*
 * Finishes a SQL Server setup run by turning the operation result into a return code, removing
 * temporary files, writing the outcome to the op file and logging it. When a fully installed run
 * succeeded with exit code 0 and no pending reboot, it first fills a version table and then copies
 * details of the installed instance from Microsoft SQL Server's setup keys into the product's own
 * SQLServerData keys, in both the native and the Wow6432Node registry view. The version table maps
 * a SQL Server year to the instance-key prefixes for the database engine and Reporting Services,
 * and the copy routine needs it to build the paths it reads. QuitStarter keeps that order by
 * filling the table before any copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Siemens.SQLStarter.DataHandler;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.Dependency.FileSystem;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Dependency.ProcessInfo;
using Siemens.SQLStarter.Dependency.RegistryInfo;
using Siemens.SQLStarter.Diagnostics;
using Siemens.SQLStarter.Data;
using Siemens.SQLStarter.ExceptionHandler;
using Siemens.SQLStarter.InstallState;
using Siemens.SQLStarter.Media;

namespace Siemens.SQLStarter.System
{
    /// <summary>
    /// The version table lives on the instance, so a second successful QuitStarter call on the same
    /// object finds it already filled from the first call.
    /// </summary>
    public class QuitSqlStarter
    {
        private readonly ILogger m_Logger;
        /// <summary>
        /// Used by QuitStarter to delete the temporary control file and the extraction folder.
        /// </summary>
        private readonly IIOAdapter m_IoAdapter;
        /// <summary>
        /// Receives the final result fields that QuitStarter writes to the op file.
        /// </summary>
        private readonly IIni m_Ini;
        private readonly IProcessAdapter m_ProcessAdapter;
        private readonly IRegistryAdapter m_RegistryAdapter;
        /// <summary>
        /// Used in the shown code just to ask whether the OS is 64-bit when choosing the Microsoft
        /// SQL Server registry root.
        /// </summary>
        private readonly ISystemAdapter m_EnvironmentAdapter;

        // To hold the RS installation paths.
        private readonly Dictionary<string, HashSet<string>> versionRegPathRsDictionary = new Dictionary<string, HashSet<string>>(); 

        /// <summary>
        /// Stores the adapters without checking them, so a null adapter fails only when it is first
        /// used.
        /// </summary>
        public QuitSqlStarter(ILogger logger, IIOAdapter fileAdapter, IProcessAdapter processAdapter, IRegistryAdapter registryAdapter, IIni iniFile, ISystemAdapter environmentAdapter)
        {
            m_Logger = logger;
            m_IoAdapter = fileAdapter;
            m_Ini = iniFile;
            m_ProcessAdapter = processAdapter;
            m_RegistryAdapter = registryAdapter;
            m_EnvironmentAdapter = environmentAdapter;
        }

        /// <summary>
        /// Returns Success or Fatal. Because isFullyInstalled defaults to false, a caller must pass
        /// true for the registry copy to happen at all.
        /// </summary>
        public ReturnCode QuitStarter(OperationResult operationResult, StarterConfig starterConfig, SqlStarterInitializer initializer, bool isFullyInstalled = false)
        {
            var retCode = ReturnCode.Fatal;
            // set instance registry only for succeeded installation or repair, repair set ExitCode 0
            if (operationResult.SetupSucceded == (int)GlobalData.InstallationResult.SetupSucceded && operationResult.ExitCode == 0 && operationResult.IsRebootRequired != (int)GlobalData.RebootStatus.RebootRequired && isFullyInstalled != false)
            {
                // SetRegistry builds its setup key paths from this table, so it must be filled
                // first. On a repeated call the first Add throws on the existing key, the
                // exception is caught inside, and the earlier entries stay in place.
                CreateVersionRegistryRsPathDictionary();
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Setting Registry");
                // The result of SetRegistry is discarded here, so values missing from the
                // Microsoft keys never change retCode.
                this.SetRegistry(starterConfig, starterConfig.Options.SqlServerInstanceName);

                if (!string.IsNullOrEmpty(starterConfig.MediaInfo.DynamicInstanceKeyName))
                {
                    // The dynamic-instance key receives the same data, because SetRegistry always
                    // stores and looks up Options.SqlServerInstanceName and uses its instanceName
                    // argument only as the key name.
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Setting Registry for Dynamic Instance");

                    // While repair current instance is overwriten by dynamic instance. 
                    this.SetRegistry(starterConfig, starterConfig.MediaInfo.DynamicInstanceKeyName);
                }

                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, operationResult.ExitMessage);
                retCode = ReturnCode.Success;
            }
            else if(initializer.SQLCallType == (int)ActionType.Configure && operationResult.ExitCode == 0)
            {
                // Reached only when the first test failed, so a Configure run with exit code 0
                // counts as success without any registry write, even if SetupSucceded is not set.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, operationResult.ExitMessage);
                retCode = ReturnCode.Success;
            }
            else
            {
                // Covers every other case, for example exit code 0 with a reboot required, or a
                // non-Configure call where isFullyInstalled is false.
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, operationResult.ExitMessage);
                retCode = ReturnCode.Fatal;
            }

            // Cleanup and the op file write run after every branch, so the temporary files are
            // removed even when the run failed.
            m_IoAdapter.DeleteFile(initializer.TempControlFile);
            m_IoAdapter.DeleteFolder(initializer.ExtractPath);

            // The raw operation result fields are written, not retCode, so the op file holds the
            // same values that are logged below.
            m_Ini.WriteToOpFile(operationResult.SetupSucceded, operationResult.ExitCode, operationResult.ExitMessage, operationResult.IsRebootRequired, initializer.OpFile);

            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Exit code        :   " + operationResult.ExitCode);
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Exit message     :   " + operationResult.ExitMessage);
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "SetupSucceeded   :   " + operationResult.SetupSucceded);
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Reboot Requested :   " + operationResult.IsRebootRequired);
            m_Logger.LogMessage(" ********END OF SQLStarter*******", true);

            return retCode;
        }

        /// <summary>
        /// Clears earlier product keys for an instance, working in the Wow6432Node view only: the
        /// instance's own subtree, the dynamic-instance subtree if it points to the same instance,
        /// and the Setup subtree in every case.
        /// </summary>
        private void RemoveOldRegistryEntry(string sqlServerInstanceName)
        {
            // An empty or missing value leaves the instance subtree untouched.
            string oldInstanceName = m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", "SOFTWARE\\Wow6432Node\\Siemens\\SQLServerData" + "\\" + sqlServerInstanceName, "Instance Name");

            // The match ignores case, so a stored "sqlexpress" matches a requested "SQLEXPRESS"
            // and the subtree is deleted.
            if (!string.IsNullOrEmpty(oldInstanceName) && string.Equals(oldInstanceName, sqlServerInstanceName, StringComparison.InvariantCultureIgnoreCase))
            {
                //found the instance Name registry setting.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Old registry entires are found");
                //remove the old registry entries
                m_RegistryAdapter.DeleteRegistrySubTree("SOFTWARE\\Wow6432Node\\Siemens\\SQLServerData", sqlServerInstanceName);
            }

            // The dynamic-instance key is removed only when its stored Instance Name equals this
            // instance, so an entry that belongs to another instance survives.
            string oldDynamicInstanceName = m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", "SOFTWARE\\Wow6432Node\\Siemens\\SQLServerData" + "\\DynamicInstance_ISPH", "Instance Name");

            if (!string.IsNullOrEmpty(oldDynamicInstanceName) && string.Equals(oldDynamicInstanceName, sqlServerInstanceName, StringComparison.InvariantCultureIgnoreCase))
            {
                m_RegistryAdapter.DeleteRegistrySubTree("SOFTWARE\\Wow6432Node\\Siemens\\SQLServerData", "DynamicInstance_ISPH");
            }

            // always remove the Setup registry entires if exist
            m_RegistryAdapter.DeleteRegistrySubTree("SOFTWARE\\Wow6432Node\\Siemens\\SQLServerData", "Setup");
        }
        /// <summary>
        /// To create Version registry and RS path relationship.
        /// Will be useful when new version added in future.
        /// </summary>
        private void CreateVersionRegistryRsPathDictionary()
        {
            // Dictionary.Add throws ArgumentException on a key that is already there. The catch
            // logs it at information level and keeps whatever entries were added before the throw.
            try
            {
                // Each set is added with the database-engine prefix first and the Reporting
                // Services prefix second, and SetRegistry reads them back with First() and Last().
                versionRegPathRsDictionary.Add("2017", new HashSet<string>() { "\\MSSQL14.", "\\MSRS14." });
                versionRegPathRsDictionary.Add("2016", new HashSet<string>() { "\\MSSQL13.", "\\MSRS13." });
                versionRegPathRsDictionary.Add("2014", new HashSet<string>() { "\\MSSQL12.", "\\MSRS12." });
                versionRegPathRsDictionary.Add("2012", new HashSet<string>() { "\\MSSQL11.", "\\MSRS11." });
                // SetRegistry has no explicit branch for this entry. It is found only through the
                // suffix lookup, for example Express_2008_R2 gives 2008_R2 and then \MSSQL10_50.
                versionRegPathRsDictionary.Add("2008_R2", new HashSet<string>() { "\\MSSQL10_50.", "\\MSRS10_50." });
            }
            catch (ArgumentException ex)
            {
                //Log the message if any exception occurs.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "CreateVersionRegistryRsPathDictionary creation failed " + ExceptionInfo.GetFormattedExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Writes the instance's details under the two product keys named by instanceName. It
        /// returns Warning when any value read from the Microsoft setup keys, or the Reporting
        /// Services path, is empty. The other values are still written.
        /// </summary>
        private ReturnCode SetRegistry(StarterConfig starterConfig, string instanceName)
        {
            var retCode = ReturnCode.Success;
            // set Siemens keys in the native and the WOW64 registry view
            string regSiemensInstanceName = "SOFTWARE\\Siemens\\SQLServerData" + "\\" + instanceName;
            // Both views get the same values, so a 32-bit or a 64-bit reader finds identical data.
            string regSiemensWowInstanceName = "SOFTWARE\\Wow6432Node\\Siemens\\SQLServerData" + "\\" + instanceName;
            string edition = starterConfig.MediaInfo.SqlSvrType;
            // Underscores become spaces, so Standard_2017 gives "SQL Server Standard 2017".
            edition = "SQL Server " + edition.Replace('_', ' ');
            // The stored Instance Name is always the configured instance, even when instanceName
            // is the dynamic-instance key.
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensInstanceName, "Instance Name", starterConfig.Options.SqlServerInstanceName);
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensInstanceName, "Installation Type", starterConfig.MediaInfo.SqlSvrType);
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensInstanceName, "Edition", edition);

            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensWowInstanceName, "Instance Name", starterConfig.Options.SqlServerInstanceName);
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensWowInstanceName, "Installation Type", starterConfig.MediaInfo.SqlSvrType);
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensWowInstanceName, "Edition", edition);

            // The Wow6432Node root is chosen only when the X86 option equals "true" including the
            // literal double quotes and the OS is 64-bit. Any other value uses the native root.
            string rootInstance = starterConfig.Options.X86.Equals("\"true\"", StringComparison.InvariantCultureIgnoreCase) && m_EnvironmentAdapter.CheckIs64BitOs() ? "SOFTWARE\\Wow6432Node\\Microsoft\\Microsoft SQL Server\\" : "Software\\Microsoft\\Microsoft SQL Server\\";
            string version = string.Empty;
            string versionRs = string.Empty;
            // Example: Express_2014 or Standard_2014 selects the 2014 entry, giving \MSSQL12. and
            // \MSRS12.
            if (starterConfig.MediaInfo.SqlSvrType.Equals("Express_2014", StringComparison.InvariantCultureIgnoreCase)
                || starterConfig.MediaInfo.SqlSvrType.Equals("Standard_2014", StringComparison.InvariantCultureIgnoreCase))
            {
                // Keys are unique, so the Where yields at most one pair. If the table has no such
                // key, version stays empty.
                foreach (var keyValuePair in versionRegPathRsDictionary.Where(kvp=>kvp.Key.Equals("2014")))
                {
                    version = keyValuePair.Value.First();
                    versionRs = keyValuePair.Value.Last();
                }
            }
            else if (starterConfig.MediaInfo.SqlSvrType.Equals("Express_2016", StringComparison.InvariantCultureIgnoreCase)
                || starterConfig.MediaInfo.SqlSvrType.Equals("Standard_2016", StringComparison.InvariantCultureIgnoreCase))
            {
                foreach (var keyValuePair in versionRegPathRsDictionary.Where(kvp => kvp.Key.Equals("2016")))
                {
                    version = keyValuePair.Value.First();
                    versionRs = keyValuePair.Value.Last();
                }
            }
            else if (starterConfig.MediaInfo.SqlSvrType.Equals("Express_2017", StringComparison.InvariantCultureIgnoreCase)
               || starterConfig.MediaInfo.SqlSvrType.Equals("Standard_2017", StringComparison.InvariantCultureIgnoreCase))
            {
                foreach (var keyValuePair in versionRegPathRsDictionary.Where(kvp => kvp.Key.Equals("2017")))
                {
                    version = keyValuePair.Value.First();
                    versionRs = keyValuePair.Value.Last();
                }
            }

            // With an empty version segment the path falls back to the root followed directly by
            // the instance name and \setup.
            string regCheckIfInstance = rootInstance + version + starterConfig.Options.SqlServerInstanceName + "\\setup";
            string regRsCheckIfInstance = rootInstance + versionRs + starterConfig.Options.SqlServerInstanceName + "\\setup";

            if (!string.IsNullOrEmpty(starterConfig.MediaInfo.SqlSvrType))
            {
                // The text after the first underscore is the year key. Example: Express_2008_R2
                // gives 2008_R2, and a value with no underscore gives IndexOf -1, so Substring(0)
                // keeps the whole string, which matches a key only if it is exactly a year.
                string compareVersion = starterConfig.MediaInfo.SqlSvrType.Substring(starterConfig.MediaInfo.SqlSvrType.IndexOf('_')+1);
                // Added to handle the internal RefID MediaFile
                foreach (var keyValuePair in versionRegPathRsDictionary.Where(kvp => kvp.Key.Equals(compareVersion)))
                {
                    // Replaces the paths built above whenever the suffix matches a key. For 2014
                    // to 2017 the result is the same, and for 2012 and 2008_R2 this loop is the
                    // only source of the prefix.
                    regCheckIfInstance = rootInstance + keyValuePair.Value.First() + starterConfig.Options.SqlServerInstanceName + "\\setup";
                    regRsCheckIfInstance = rootInstance + keyValuePair.Value.Last() + starterConfig.Options.SqlServerInstanceName + "\\setup";
                }
            }
            
            string sqlVersion = m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", regCheckIfInstance, "Version");
            // EditionType is missing in SQL Server 2008 R2 installation.
            string editionType = m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", regCheckIfInstance, "EditionType");
            string patchLevel = m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", regCheckIfInstance, "PatchLevel");
            string sqlBinRoot = m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", regCheckIfInstance, "SQLBinRoot");
            string sqlProgramDir = m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", regCheckIfInstance, "SQLProgramDir");

            // Each of the five values is handled on its own: an empty one is skipped in both views
            // and sets Warning, and the rest are still copied.
            if (!string.IsNullOrEmpty(sqlVersion))
            {
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensInstanceName, "Version", sqlVersion);
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensWowInstanceName, "Version", sqlVersion);
            }
            else
            {
                retCode = ReturnCode.Warning;
            }

            if (!string.IsNullOrEmpty(editionType))
            {
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensInstanceName, "EditionType", editionType);
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensWowInstanceName, "EditionType", editionType);
            }
            else
            {
                retCode = ReturnCode.Warning;
            }

            if (!string.IsNullOrEmpty(patchLevel))
            {
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensInstanceName, "PatchLevel", patchLevel);
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensWowInstanceName, "PatchLevel", patchLevel);
            }
            else
            {
                retCode = ReturnCode.Warning;
            }

            if (!string.IsNullOrEmpty(sqlBinRoot))
            {
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensInstanceName, "SQLBinRoot", sqlBinRoot);
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensWowInstanceName, "SQLBinRoot", sqlBinRoot);
            }
            else
            {
                retCode = ReturnCode.Warning;
            }

            if (!string.IsNullOrEmpty(sqlProgramDir))
            {
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensInstanceName, "SQLProgramDir", sqlProgramDir);
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensWowInstanceName, "SQLProgramDir", sqlProgramDir);
            }
            else
            {
                retCode = ReturnCode.Warning;
            }

            // to indicate dynamic instanceName whether It's used or not
            // Value Yes or No
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensInstanceName, "INFSERVER_INSTANCE (Dynamic Instance Name Used)", !string.IsNullOrEmpty(starterConfig.MediaInfo.UseOpFileInstance) && starterConfig.MediaInfo.UseOpFileInstance.Equals("1") ? "Yes" : "No");
            // Only the exact string "1" gives Yes. Null, empty or any other value, "true"
            // included, gives No.
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensWowInstanceName, "INFSERVER_INSTANCE (Dynamic Instance Name Used)", !string.IsNullOrEmpty(starterConfig.MediaInfo.UseOpFileInstance) && starterConfig.MediaInfo.UseOpFileInstance.Equals("1")? "Yes" : "No");
            // ReportService path setting
            string sqlPath = m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", regRsCheckIfInstance, "SQLPath");
            // SQLPath is read from the Reporting Services key built with the MSRS prefix, not from
            // the database-engine key.
            if (!string.IsNullOrEmpty(sqlPath))
            {
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensInstanceName, "SQLPath", sqlPath);
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensWowInstanceName, "SQLPath", sqlPath);
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "Reporting Service is installed - SQLPath : " + sqlPath);
            }
            else
            {
                // An empty string is written rather than skipping the value, so a path left by an
                // earlier install is overwritten.
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensInstanceName, "SQLPath", "");
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", regSiemensWowInstanceName, "SQLPath", "");

                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, 
                    "Reporting Service not installed");

                // A missing Reporting Services install counts as a warning, like the missing setup
                // values above.
                retCode = ReturnCode.Warning;
            }
            return retCode;
        }
    }
}
