/*
 * Prepares the SQL setup configuration file for a package and fills its OPTIONS section from the
 * starter configuration. CopySpecialFile places ConfigurationFile.ini under
 * targetDir\Setup\SQLServerData. It takes the file from sourceDir, falls back to the executable's
 * folder, and writes a one-line placeholder when neither has it. WriteToConfigFile writes option
 * values and account defaults into the initializer's TempControlFile. All file, ini, log and
 * process work goes through the adapters injected in the constructor.
 */
namespace Siemens.SQLStarter.System
{
    using Dependency.EnvironmentVariable;
    using Dependency.FileSystem;
    using Dependency.Logger;
    using Dependency.ProcessInfo;
    using Data;
    using DataHandler;
    using Diagnostics;
    using global::System;
    using global::System.Security.Principal;
    using global::System.ComponentModel;
    using global::System.Reflection;
    using ExceptionHandler;

    /// <summary>
    /// Class to handle Template.ini File
    /// </summary>
    public class TemplateFile
    {
        /// <summary>
        /// Configuration File Name
        /// </summary>
        private const string ConfigurationFile = "\\ConfigurationFile.ini";
        /// <summary>
        /// _logger instance of type ILogger
        /// </summary>
        private ILogger m_Logger;

        /// <summary>
        /// _fileIOAdapter instance of type IOAdapter
        /// </summary>
        private IIOAdapter m_FileIoAdapter;

        /// <summary>
        /// _iNI instance of type Ini
        /// </summary>
        private IIni m_Ini;

        /// <summary>
        /// _environmentVariable instance of type SystemAdapter
        /// </summary>
        private ISystemAdapter m_EnvironmentVariable;

        /// <summary>
        /// _processManager instance of type ProcessAdapter
        /// </summary>
        private readonly IProcessAdapter m_ProcessManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateFile"/> class.
        /// </summary>
        public TemplateFile(ILogger logger, IIOAdapter fileIoAdapter, ISystemAdapter environmentVariable, IIni ini, IProcessAdapter processManager)
        {
            // Adapters are stored as given, and each method reaches the file system, ini files,
            // log and process information only through these fields.
            m_Logger = logger;
            m_FileIoAdapter = fileIoAdapter;
            m_EnvironmentVariable = environmentVariable;
            m_Ini = ini;
            m_ProcessManager = processManager;
        }

        /// <summary>
        /// Handles the Template file.
        /// Creates the folder setup\SQLServerData below the target directory if needed
        /// Copies the ConfigurationFile.ini from the source directory or the current executable path into that folder,
        /// or creates a new one if neither exists
        /// </summary>
        /// <param name="sourceDir">Configuration.file source path</param>
        /// <param name="targetDir">Package source path</param>
        public ReturnCode CopySpecialFile(string sourceDir, string targetDir)
        {
            string targetConfigFilePath = string.Empty;
            string sourceConfigFilePath = string.Empty;
            // The folder path is built by plain concatenation, e.g. targetDir "C:\Pkg" gives
            // "C:\Pkg\Setup\SQLServerData".
            string winDirSqlStarterTemplatePath = targetDir + "\\Setup\\SQLServerData";
            if (!this.m_FileIoAdapter.IsDirectoryExists(winDirSqlStarterTemplatePath))
            {
                this.m_Logger.LogMessage(Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Creating folder in " + winDirSqlStarterTemplatePath);
                // Only a Fatal result from CreateFolder aborts; any other result carries on to the
                // copy step.
                if (this.m_FileIoAdapter.CreateFolder(winDirSqlStarterTemplatePath) == ReturnCode.Fatal)
                {
                    return ReturnCode.Fatal;
                }
            }

            // ConfigurationFile starts with a backslash, so it joins directly, e.g. sourceDir
            // "D:\Src" gives "D:\Src\ConfigurationFile.ini".
            targetConfigFilePath = winDirSqlStarterTemplatePath + ConfigurationFile;
            sourceConfigFilePath = sourceDir + ConfigurationFile;
            if (!this.m_FileIoAdapter.IsFileExist(sourceConfigFilePath))
            {
                // This is the second candidate source, tried only when sourceDir has no
                // ConfigurationFile.ini.
                string currentSqlStarterTemplatePath = this.m_ProcessManager.GetCurrentExecutablePath() + ConfigurationFile;
                if (!this.m_FileIoAdapter.IsFileExist(currentSqlStarterTemplatePath))
                {
                    this.m_Logger.LogMessage(Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Configuration.ini file doesn't exist so creating");
                    // With no source file found, the placeholder's write result is returned at
                    // once, so neither the copy nor the read-only removal runs.
                    return this.m_FileIoAdapter.CreateFileAndWrite(targetConfigFilePath, "//This Template file is Created by SQLStarter");
                }

                sourceConfigFilePath = currentSqlStarterTemplatePath;
            }

            this.m_Logger.LogMessage(Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "copying file from " + sourceConfigFilePath + " to " + targetConfigFilePath);
            // A failed copy returns before the attribute step, leaving whatever is at the target
            // untouched by that step.
            if (this.m_FileIoAdapter.CopyFile(sourceConfigFilePath, targetConfigFilePath) == ReturnCode.Fatal)
            {
                return ReturnCode.Fatal;
            }

            // The attribute-removal result becomes the method's result, so a successful copy can
            // still end as Fatal here.
            return this.m_FileIoAdapter.RemoveReadOnlyAttributeOfFile(targetConfigFilePath);
        }

        /// <summary>
        /// Writes the SqlStarter data to the Configuration.ini file present in product.
        /// </summary>
        public ReturnCode WriteToConfigFile(StarterConfig starterConfig, SqlStarterInitializer initializer)
        {
            try
            {
                // The current Windows account is wrapped in double quotes and later placed first
                // in both sysadmin lists.
                string userAccountforInstallation = "\"" + WindowsIdentity.GetCurrent().Name + "\"";
                string localSystemAccountName = this.m_EnvironmentVariable.GetLocalSystemAccountName();
                // A missing control file returns Fatal before any option is changed or written.
                if (!this.m_FileIoAdapter.IsFileExist(initializer.TempControlFile))
                {
                    return ReturnCode.Fatal;
                }

                // If either field is set, both are cleared on the caller's starterConfig object.
                // They stay null after return, and the loop below skips them.
                if (!string.IsNullOrEmpty(starterConfig.Options.SqlSvrSecurityMode) || !string.IsNullOrEmpty(starterConfig.Options.SqlSaAccountPwd))
                {
                    starterConfig.Options.SqlSvrSecurityMode = null;
                    starterConfig.Options.SqlSaAccountPwd = null;
                    this.m_Logger.LogMessage(Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "SQL Starter Supports only the Windows Authentication mode. Other Authentication modes will be Enforced to Windows Authentication mode.");
                }

                // Properties are found on the runtime type of Options. Each non-null value is
                // written under its property name upper-cased, e.g. SqlServerInstanceName becomes
                // SQLSERVERINSTANCENAME. The DisplayName attributes play no part in this, and the
                // write results are not checked.
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(starterConfig.Options))
                {
                    string propName = property.Name;
                    object value = property.GetValue(starterConfig.Options);
                    if (value != null)
                    {
                        this.m_Ini.WriteParamInfoValue(GlobalData.Options, propName.ToUpperInvariant(), value.ToString(), initializer.TempControlFile);
                    }
                }

                this.m_Ini.WriteParamValue(GlobalData.Options, "SQLSYSADMINACCOUNTS", !string.IsNullOrEmpty(starterConfig.Options.SqlSysAdminAccounts) ? userAccountforInstallation + " \"" + starterConfig.Options.SqlSysAdminAccounts + "\"" : userAccountforInstallation, initializer.TempControlFile);
                this.m_Ini.WriteParamValue(GlobalData.Options, "ASSYSADMINACCOUNTS", !string.IsNullOrEmpty(starterConfig.Options.AnalysisSysAdminAccounts) ? userAccountforInstallation + " \"" + starterConfig.Options.AnalysisSysAdminAccounts + "\"" : userAccountforInstallation, initializer.TempControlFile);
                // Each service account left null or empty gets the local system account name under
                // these setup key names; non-empty ones get no entry here.
                if (string.IsNullOrEmpty(starterConfig.Options.SqlSvrStartupAccount))
                {
                    this.m_Ini.WriteParamValue(GlobalData.Options, "SQLSVCACCOUNT", localSystemAccountName, initializer.TempControlFile);
                }

                if (string.IsNullOrEmpty(starterConfig.Options.IntgratnSvcAccount))
                {
                    this.m_Ini.WriteParamValue(GlobalData.Options, "ISSVCACCOUNT", localSystemAccountName, initializer.TempControlFile);
                }

                if (string.IsNullOrEmpty(starterConfig.Options.SqlSvrAgtSvcAccount))
                {
                    this.m_Ini.WriteParamValue(GlobalData.Options, "AGTSVCACCOUNT", localSystemAccountName, initializer.TempControlFile);
                }

                if (string.IsNullOrEmpty(starterConfig.Options.AnalysisSvcAccount))
                {
                    this.m_Ini.WriteParamValue(GlobalData.Options, "ASSVCACCOUNT", localSystemAccountName, initializer.TempControlFile);
                }

                if (string.IsNullOrEmpty(starterConfig.Options.ReportingSvcStartupAccount))
                {
                    this.m_Ini.WriteParamValue(GlobalData.Options, "RSSVCACCOUNT", localSystemAccountName, initializer.TempControlFile);
                }

                // Success is returned regardless of the return codes of the individual ini writes
                // above.
                return ReturnCode.Success;
            }
            catch (NotSupportedException ex)
            {
                // Only NotSupportedException is caught; it is logged as information and the method
                // falls through to Fatal, while other exceptions propagate to the caller.
                this.m_Logger.LogMessage(Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Write to Config file path failed " + ExceptionInfo.GetFormattedExceptionMessage(ex));
            }

            return ReturnCode.Fatal;
        }
    }
}
