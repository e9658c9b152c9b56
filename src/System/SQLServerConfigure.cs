/*
 * Runs the database configuration steps listed in a starter configuration and reports the outcome
 * as an OperationResult. Each configured application string has bracketed placeholder tokens
 * quoted and environment values substituted, then is dispatched as sqlcmd, as sc.exe, or as any
 * other existing executable. A sqlcmd step is located through the SQL Server ODBC tools registry
 * value and runs only when the installed instance version is at least the required one. Pending
 * file rename operations in the Session Manager key decide whether a reboot is requested, both
 * before any step runs and after all have run.
 */
namespace Siemens.SQLStarter.System
{
    #region Using Directives

    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Globalization;
    using global::System.Linq;
    using global::System.Reflection;
    using global::System.ServiceProcess;
    using global::System.Text;
    using Data;
    using Diagnostics;
    using Dependency.FileSystem;
    using Dependency.Logger;
    using Dependency.ProcessInfo;
    using Dependency.RegistryInfo;
    using Inventory;
    using InstallState;

    #endregion

    public class SQLServerConfigure
    {
        #region Private Constant Fields

        /// <summary>
        /// ExecuteSqlCommand fails when the last backslash in the resolved sqlcmd path lies beyond
        /// this index, so the directory part may be at most this many characters long.
        /// </summary>
        private const int MaxPathLength = 134;

        private const string SqlCommand = "sqlcmd.exe";

        private const string ClientSetupPath2014 = @"120\Tools\ClientSetup";

        private const string ClientSetupPath2016 = @"130\Tools\ClientSetup";

        private const string ClientSetupPath2017 = @"140\Tools\ClientSetup";

        private const string OdbcPath = "ODBCToolsPath";

        private const string RegistrySessionManager = @"System\CurrentControlSet\Control\Session Manager";

        /// <summary>
        /// Compared as text against MediaInfo.CheckPfro; only the value "1" makes pending file
        /// rename operations end the configuration early.
        /// </summary>
        private const int CheckPfro = 1;

        private const string PfroFoundMessage = "A previous program installation created pending file operations on the installation machine";

        private const string FailedDatabaseConfiguration = "Configuring the database failed. You will find more information in the log file.";

        /// <summary>
        /// Return values of CompareVersion; RunApplicationCommand runs sqlcmd only for
        /// EqualVersions or GreaterInstalledVersion.
        /// </summary>
        private const int LesserInstalledVersion = 0;

        private const int GreaterInstalledVersion = 1;

        private const int EqualVersions = 2;

        #endregion

        #region Private Fields

        private IRegistryAdapter m_RegistryAdapter;

        private ILogger m_Logger;

        private IIOAdapter m_FileAdapter;

        private IInventory m_SystemInventory;

        /// <summary>
        /// Runs every external command, for sqlcmd, sc.exe and plain executables alike.
        /// </summary>
        private IProcessAdapter m_SQLProcessAdapter;

        /// <summary>
        /// Instance name to installed version; RunApplicationCommand replaces the whole map from
        /// the inventory on each call, so the empty initial map is never read.
        /// </summary>
        private Dictionary<string, string> m_InstanceVersionDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Minimum installed version per SqlSvrType, looked up case-insensitively; a type missing
        /// here makes RunApplicationCommand skip sqlcmd and return -1. The keys match the types
        /// FetchRegistryPath maps to a registry path.
        /// </summary>
        private Dictionary<string, string> m_RequiredVersions = new Dictionary<string, string>
        {
            { "Express_2014", "12.0.2000.80" },
            { "Standard_2014", "12.0.2000.80" },
            { "Express_2016", "13.0.1601.5" },
            { "Standard_2016", "13.0.1601.5" },
            { "Express_2017", "14.0.1000.168" },
            { "Standard_2017", "14.0.1000.168" }
        };

        #endregion

        #region Public Methods

        /// <summary>
        /// Stores the collaborators as given; every later method reads them, and none of them
        /// checks for null.
        /// </summary>
        public SQLServerConfigure(ILogger logger, IRegistryAdapter registryAdapter, IIOAdapter fileAdapter, IProcessAdapter processAdapter, IInventory systemInventory)
        {
            m_RegistryAdapter = registryAdapter;
            m_FileAdapter = fileAdapter;
            m_Logger = logger;
            m_SQLProcessAdapter = processAdapter;
            m_SystemInventory = systemInventory;
        }

        /// <summary>
        /// Walks starterConfig.RunApplication in order and returns early only for a pending-rename
        /// reboot request or a sqlcmd step whose status is Success. Any other step just records its
        /// exit code, so the final check sees the code of the last step that set one. For example,
        /// a failed sc.exe run followed by an existing executable with parameters that exits 0 ends
        /// as success.
        /// </summary>
        public OperationResult SQLServerConfiguration(StarterConfig starterConfig, SqlStarterInitializer initializer)
        {
            // Stays -1, which later yields a fatal result, when no step assigns an exit code, e.g.
            // when every application is missing.
            int commandReturn = -1;
            if (starterConfig.RunApplication == null || starterConfig.RunApplication.Length == 0)
            {
                var operationRes = new OperationResult { ReturnCodeStatus = ReturnCode.Fatal, ExitCode = -1, ExitMessage = "Configration section is not found starter.ini", IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired, SetupSucceded = (int)GlobalData.InstallationResult.SetupFailed };
                return operationRes;
            }

            // Checked before running anything: if renames are already pending and CheckPfro is
            // "1", no step runs and the result is success with a reboot request.
            if (!string.IsNullOrEmpty(m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", RegistrySessionManager, "PendingFileRenameOperations")) && !string.IsNullOrEmpty(starterConfig.MediaInfo.CheckPfro))
            {
                if (starterConfig.MediaInfo.CheckPfro.Equals(CheckPfro.ToString(CultureInfo.InvariantCulture)))
                {
                    m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, PfroFoundMessage);
                    return this.UpdateOperationResult(PfroFoundMessage, 0, GlobalData.InstallationResult.SetupSucceded, GlobalData.RebootStatus.RebootRequestOnRepairOrReboot, ReturnCode.Success);
                }
            }

            foreach (var application in starterConfig.RunApplication)
            {
                // AddQuotes runs before substitution, so a token such as [DIR]\a.sql is quoted
                // while it still holds its placeholder and stays one quoted argument even if the
                // substituted value contains spaces. Keys are replaced in the dictionary's
                // enumeration order, everywhere in the string.
                var updatedAppName = new StringBuilder(AddQuotes(application.ApplicationServerName.Trim()));
                foreach (var environmentVarPair in initializer.EnvironmentVarDictionary)
                {
                    updatedAppName.Replace(environmentVarPair.Key, environmentVarPair.Value);
                }
                
                var appName = updatedAppName.ToString();
                var appParameter = application.ApplicationParameters.Trim();
                var updatedParamString = new StringBuilder(AddQuotes(appParameter));
                
                foreach (var environmentVarPair in initializer.EnvironmentVarDictionary)
                {
                    updatedParamString.Replace(environmentVarPair.Key, environmentVarPair.Value);
                }

                appParameter = updatedParamString.ToString();
                // appName is compared after quoting, so only an unquoted name exactly equal to
                // sqlcmd.exe, in any case, takes this branch.
                if (!string.IsNullOrEmpty(appName) && appName.Equals(SqlCommand, StringComparison.InvariantCultureIgnoreCase))
                {
                    var operationResult = ExecuteSqlCommand(starterConfig, appName, appParameter);
                    commandReturn = operationResult.ExitCode;
                    // A sqlcmd status of Success covers exit codes 0 and 1 and ends the loop; a
                    // Fatal status lets later applications run with its exit code kept.
                    if (operationResult.ReturnCodeStatus == ReturnCode.Success)
                    {
                        return operationResult;
                    }
                }
                else if (!string.IsNullOrEmpty(appName) && appName.Equals("sc.exe", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The raw sc.exe code is kept, so 1056, logged as "already running", still
                    // counts as nonzero here unless a later step overwrites it.
                    commandReturn = ExecuteServiceController(appName, appParameter);
                }
                else if (!string.IsNullOrEmpty(appName) && m_FileAdapter.IsFileExist(appName))
                {
                    // With no parameters the executable is not run and commandReturn keeps its
                    // previous value, yet success is still logged.
                    if (!string.IsNullOrEmpty(appParameter))
                    {
                        commandReturn = m_SQLProcessAdapter.ExecuteCommandLine("\"" + appName + "\"", appParameter);
                    }

                    m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, appName + " success");
                }
                else
                {
                    m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, appName + " is missing");
                }
            }

            // Any nonzero last exit code, including the initial -1, ends as a fatal setup failure
            // without a reboot request.
            if (commandReturn != 0)
            {
                return this.UpdateOperationResult(FailedDatabaseConfiguration, commandReturn, GlobalData.InstallationResult.SetupFailed, GlobalData.RebootStatus.RebootNotRequired, ReturnCode.Fatal);
            }

            // Repeated after the steps because they may have registered new pending renames; the
            // start-of-run check would already have returned for renames that existed before.
            if (!string.IsNullOrEmpty(m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", RegistrySessionManager, "PendingFileRenameOperations")) && !string.IsNullOrEmpty(starterConfig.MediaInfo.CheckPfro))
            {
                if (starterConfig.MediaInfo.CheckPfro.Equals(CheckPfro.ToString(CultureInfo.InvariantCulture)))
                {
                    m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, PfroFoundMessage);
                    return this.UpdateOperationResult(PfroFoundMessage, 0, GlobalData.InstallationResult.SetupSucceded, GlobalData.RebootStatus.RebootRequestOnRepairOrReboot, ReturnCode.Success);
                }
            }

            // With CheckPfro not "1", pending renames no longer end the run early but still
            // request a reboot in the success result.
            GlobalData.RebootStatus restartStatus = string.IsNullOrEmpty(m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", RegistrySessionManager, "PendingFileRenameOperations")) ? GlobalData.RebootStatus.RebootNotRequired : GlobalData.RebootStatus.RebootRequestOnRepairOrReboot;
            m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "Configuring database successfull.");
            return this.UpdateOperationResult("Configuring database successful.", 0, GlobalData.InstallationResult.SetupSucceded, restartStatus, ReturnCode.Success);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Starts the service and waits up to the timeout for Running; StartService(name, 30000)
        /// waits 30 seconds. The four caught exception types are only logged, so callers never
        /// learn whether the start worked, while any other exception propagates. The finally block
        /// closes the controller on every path.
        /// </summary>
        private void StartService(string serviceName, int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(serviceName);
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Win32Exception ex)
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "Couldn't start service" + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "Couldn't start service" + ex.Message);
            }
            catch (OverflowException ex)
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "Couldn't start service" + ex.Message);
            }
            catch (global::System.ServiceProcess.TimeoutException ex)
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "Couldn't start service" + ex.Message);
            }
            finally
            {
                service.Close();
            }
        }

        /// <summary>
        /// Builds a new OperationResult each time, storing the two enums as their integer values.
        /// </summary>
        private OperationResult UpdateOperationResult(string errorMessage, int exitCode, GlobalData.InstallationResult installationResult, GlobalData.RebootStatus rebootStatus, ReturnCode returnCodeStatus)
        {
            var operationRes = new OperationResult { ExitMessage = errorMessage, ExitCode = exitCode, SetupSucceded = (int)installationResult, IsRebootRequired = (int)rebootStatus, ReturnCodeStatus = returnCodeStatus };
            return operationRes;
        }

        /// A registry path will be fetched based on the odbc 
        /// and sql server version
        /// <param name="sqlStarterConfig">Represents a sql server starter</param>
        /// <returns>Returns the ODBC tools path of the sql server version</returns>
        private string FetchRegistryPath(StarterConfig sqlStarterConfig)
        {
            // SqlSvrType picks the versioned ClientSetup subkey; any type other than the six
            // listed returns null, which ExecuteSqlCommand reports as SQL not installed.
            string sqlVersionPath = string.Empty;
            if (sqlStarterConfig.MediaInfo.SqlSvrType.Equals("Express_2014", StringComparison.InvariantCultureIgnoreCase) || sqlStarterConfig.MediaInfo.SqlSvrType.Equals("Standard_2014", StringComparison.InvariantCultureIgnoreCase))
            {
                sqlVersionPath = ClientSetupPath2014;
            }
            else if (sqlStarterConfig.MediaInfo.SqlSvrType.Equals("Express_2016", StringComparison.InvariantCultureIgnoreCase) || sqlStarterConfig.MediaInfo.SqlSvrType.Equals("Standard_2016", StringComparison.InvariantCultureIgnoreCase))
            {
                sqlVersionPath = ClientSetupPath2016;
            }
            else if (sqlStarterConfig.MediaInfo.SqlSvrType.Equals("Express_2017", StringComparison.InvariantCultureIgnoreCase) || sqlStarterConfig.MediaInfo.SqlSvrType.Equals("Standard_2017", StringComparison.InvariantCultureIgnoreCase))
            {
                sqlVersionPath = ClientSetupPath2017;
            }
            else
            {
                return null;
            }

            // The comparison includes the quote characters, so only the literal text "true" with
            // its quotes selects the Wow6432Node view.
            string sqlInstancepath = sqlStarterConfig.Options.X86.Equals("\"true\"", StringComparison.InvariantCultureIgnoreCase) ? @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\" : @"Software\Microsoft\Microsoft SQL Server\";
            // The ODBCToolsPath value is used as a directory; ExecuteSqlCommand appends the file
            // name without adding a separator.
            return m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", sqlInstancepath + sqlVersionPath, OdbcPath);
        }

        /// Executes a command line.
        /// <param name="applPath"> The appl path.
        /// </param>
        /// <param name="applParameter"> The appl parameter.
        /// </param>
        /// <returns> The <see cref="int"/> execute command line return code.
        /// </returns>
        private int RunApplicationCommand(string applPath, string applParameter, StarterConfig starterConfig)
        {
            // Returned unchanged (-1) on every path where sqlcmd is not run: no instance name, no
            // installed version, no required version, a lower version or empty inputs.
            int commandreturn = -1;
            // Takes the second space-separated token of the parameters as the server argument; at
            // least one space is required or the index throws. With "-S .\SQLEXPRESS -i a.sql" the
            // token is ".\SQLEXPRESS".
            string instanceName = applParameter.Split(' ')[1];
            // Splits at the first backslash, so ".\SQLEXPRESS" gives "SQLEXPRESS"; a token without
            // a backslash leaves the instance unresolved and nothing runs.
            int lastInstanceSeperator = instanceName.IndexOf('\\');
            if (lastInstanceSeperator != -1)
            {
                instanceName = instanceName.Substring(lastInstanceSeperator + 1);
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "Instance Name : " + instanceName);
                string installedVersion = null;
                m_InstanceVersionDictionary = m_SystemInventory.GetVersions();
                // Instance keys match case-insensitively; if several match, the last one
                // enumerated supplies the version.
                foreach (var instanceVersion in m_InstanceVersionDictionary.Where(instanceVersion => instanceVersion.Key.Equals(instanceName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "Instance Name : " + instanceVersion.Key + " Installed version : " + instanceVersion.Value);
                    installedVersion = instanceVersion.Value;
                }

                if (string.IsNullOrEmpty(installedVersion))
                {
                    return commandreturn;
                }

                string reqVersion = null;
                // Looks up the minimum version for the configured SqlSvrType; with two matches the
                // last one enumerated would win.
                foreach (var requiredVersionEntry in m_RequiredVersions.Where(requiredVersion => requiredVersion.Key.Equals(starterConfig.MediaInfo.SqlSvrType, StringComparison.InvariantCultureIgnoreCase)))
                {
                    reqVersion = requiredVersionEntry.Value;
                }

                if (string.IsNullOrEmpty(reqVersion))
                {
                    return commandreturn;
                }

                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "Req version : " + reqVersion);
                // For example, installed 13.0.4001.0 against required 13.0.1601.5 gives
                // GreaterInstalledVersion, so sqlcmd runs.
                int result = this.CompareVersion(installedVersion, reqVersion);
                if (result == EqualVersions || result == GreaterInstalledVersion)
                {
                    if (string.IsNullOrEmpty(applPath) || string.IsNullOrEmpty(applParameter))
                    {
                        return commandreturn;
                    }
                    
                    commandreturn = m_SQLProcessAdapter.ExecuteCommandLine("\"" + applPath + "\"", applParameter);
                    // Keeps only the low eight bits of the exit code: -1 becomes 255 and 257
                    // becomes 1, so ExecuteSqlCommand sees a value from 0 to 255.
                    commandreturn &= 0xFF;
                }
                else
                {
                    m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, " Version found but lower ");
                }
            }
            else
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "Instance name not found");
            }

            return commandreturn;
        }

        /// Service Controller start
        /// <param name="applName">represents name </param>
        /// <param name="applParameter">represents parameter </param>
        /// <returns>The exit code of the service controller</returns>
        public int ExecuteServiceController(string applName, string applParameter)
        {
            int commandReturn = -1;
            // Reads the service name from the second space-separated token after its first
            // backslash, e.g. "start .\MSSQL" gives "MSSQL"; a parameter string without a space
            // makes the index throw.
            var serviceName = applParameter.Split(' ')[1];
            var servicePos = serviceName.IndexOf('\\');
            if (servicePos != -1)
            {
                serviceName = serviceName.Substring(servicePos + 1);
                if (!string.IsNullOrEmpty(serviceName))
                {
                    // The service is started directly, with a 30 second wait, before sc.exe runs
                    // with the same parameters.
                    StartService(serviceName, 30000);
                }
            }

            // sc.exe runs even when no service name was found; only empty name or parameters keep
            // the -1 return.
            if (!string.IsNullOrEmpty(applName) && !string.IsNullOrEmpty(applParameter))
            {
                commandReturn = m_SQLProcessAdapter.ExecuteCommandLine("\"" + applName + "\"", applParameter);
            }

            if (commandReturn == 0)
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "sc.exe is success");
            }
            else if (commandReturn == 1056)
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "An instance of the service is already running.");
            }
            else
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "sc.exe is failed");
            }

            return commandReturn;
        }

        /// <summary>
        /// SQL Server Configuration
        /// </summary>
        /// <param name="starterConfig"> Admin input starterConfig file . </param>
        /// <param name="applName"> Represents the sql application Name. </param>
        /// <param name="applParameter"> Represents the sql application parameter. </param>
        /// <returns>The result of the sql command</returns>
        public OperationResult ExecuteSqlCommand(StarterConfig starterConfig, string applName, string applParameter)
        {
            OperationResult operationResult = new OperationResult();
            // A null or empty path means the SqlSvrType is unknown or the registry value is
            // absent; both are reported as SQL not installed.
            string registryPath = this.FetchRegistryPath(starterConfig);

            if (!string.IsNullOrEmpty(registryPath))
            {
                // The registry directory and the application name are joined directly, e.g. a
                // value of C:\Tools\Binn\ gives C:\Tools\Binn\sqlcmd.exe.
                registryPath = registryPath + applName;
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "sqlcmd path : " + registryPath);

                // Checked before the file test, so an overlong directory fails even when the file
                // exists.
                if (registryPath.LastIndexOf('\\') > MaxPathLength)
                {
                    m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "Folder depth: " + registryPath + " is too large to run the setup. Please copy to another folder");
                    return this.UpdateOperationResult("Folder depth: " + registryPath + " is too large to run the setup. Please copy to another folder", -1, GlobalData.InstallationResult.SetupFailed, GlobalData.RebootStatus.RebootNotRequired, ReturnCode.Fatal);
                }

                if (m_FileAdapter.IsFileExist(registryPath))
                {
                    int returnValue = this.RunApplicationCommand(registryPath, applParameter, starterConfig);
                    // Each switch case overwrites this status, so Information never reaches the
                    // caller.
                    operationResult.ReturnCodeStatus = ReturnCode.Information;
                    switch (returnValue)
                    {
                        case 0:
                            m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "Sqlcmd: Success");
                            operationResult.ExitMessage = "Sqlcmd: Success.";
                            operationResult.ExitCode = returnValue;
                            operationResult.ReturnCodeStatus = ReturnCode.Success;
                            break;
                        // Exit code 1 is logged as a login timeout but reported with status
                        // Success, which makes SQLServerConfiguration return at once.
                        case 1:
                            m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "Sqlcmd Error: Microsoft SQL Native Client : Login timeout expired.");
                            operationResult.ExitMessage = "Sqlcmd Error: Microsoft SQL Native Client : Login timeout expired.";
                            operationResult.ExitCode = returnValue;
                            operationResult.ReturnCodeStatus = ReturnCode.Success;
                            break;
                        // Every other code, including 255 when RunApplicationCommand did not run
                        // sqlcmd, is fatal and lets SQLServerConfiguration go on to the next
                        // application.
                        default:
                            operationResult.ExitMessage = "Sqlcmd Error. Exit code : " + returnValue;
                            operationResult.ExitCode = returnValue;
                            operationResult.ReturnCodeStatus = ReturnCode.Fatal;
                            break;
                    }
                }
                else
                {
                    m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "File path: " + registryPath + " is missing");
                    return this.UpdateOperationResult("File path: " + registryPath + " is missing", -1, GlobalData.InstallationResult.SetupFailed, GlobalData.RebootStatus.RebootNotRequired, ReturnCode.Fatal);
                }
            }
            else
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION, MethodInfo.GetCurrentMethod().Name, "SQL is not installed ");
                return this.UpdateOperationResult("SQL is not installed ", -1, GlobalData.InstallationResult.SetupFailed, GlobalData.RebootStatus.RebootNotRequired, ReturnCode.Fatal);
            }

            return operationResult;
        }

        /// <summary>
        /// Compares dotted numeric versions part by part from the left and returns one of the three
        /// version constants. A null or empty argument counts as equal. Any part that is not an
        /// integer makes int.Parse throw a FormatException.
        /// </summary>
        public int CompareVersion(string installedVersion, string requiredVersion)
        {
            if (!string.IsNullOrEmpty(installedVersion) && !string.IsNullOrEmpty(requiredVersion))
            {
                var splittedInstalledVersion = installedVersion.Split('.');
                var splittedReqVersion = requiredVersion.Split('.');
                var integerInstalledVersion = Array.ConvertAll(splittedInstalledVersion, int.Parse);
                var integerReqVersion = Array.ConvertAll(splittedReqVersion, int.Parse);
                var loopCounter = 0;
                var shouldContinue = true;
                var isInstalledVersionIsNotEqual = false;
                var isInstalledVersionGreater = false;
                // With different part counts, only the shorter prefix is compared, and the longer
                // version counts as greater when that prefix matches.
                var minLength = integerInstalledVersion.Length;
                if (integerInstalledVersion.Length != integerReqVersion.Length)
                {
                    isInstalledVersionIsNotEqual = true;
                    minLength = integerInstalledVersion.Length > integerReqVersion.Length ? integerReqVersion.Length : integerInstalledVersion.Length;
                    isInstalledVersionGreater = integerInstalledVersion.Length > integerReqVersion.Length;
                }

                // Split never returns an empty array, so at least one part is always compared.
                while (loopCounter < minLength)
                {
                    shouldContinue = false;
                    if (integerInstalledVersion[loopCounter] < integerReqVersion[loopCounter])
                    {
                        return LesserInstalledVersion;
                    }
                    
                    if (integerInstalledVersion[loopCounter] > integerReqVersion[loopCounter])
                    {
                        return GreaterInstalledVersion;
                    }
                    
                    // Always true once the two checks above fail; it advances to the next part and
                    // marks the prefix as equal so far.
                    if (integerInstalledVersion[loopCounter] == integerReqVersion[loopCounter])
                    {
                        loopCounter++;
                        shouldContinue = true;
                    }
                }

                // Reached only when the whole shared prefix is equal. For example, 12.0 against
                // 12.0.2000.80 is lesser, and 12.0.0 against 12.0 is greater even though the extra
                // part is zero.
                if (shouldContinue && isInstalledVersionIsNotEqual)
                {
                    return isInstalledVersionGreater ? GreaterInstalledVersion : LesserInstalledVersion;
                }

                return EqualVersions;
            }

            return EqualVersions;
        }

        /// <summary>
        /// Wraps in double quotes each space-separated token that contains "[", "]" and "." but not
        /// [COMPUTERNAME]. For example, "-i [DIR]\a.sql" becomes "-i \"[DIR]\a.sql\"", while "-S
        /// [COMPUTERNAME]\INST" stays unchanged.
        /// </summary>
        private string AddQuotes(string pathParameter)
        {
            // Consecutive spaces produce empty tokens, which Join puts back, so the original
            // spacing is kept.
            var pathArray = pathParameter.Split(' ');
            for (var i = 0; i < pathArray.Length; i++)
            {
                if (pathArray[i].Contains("[") && pathArray[i].Contains("]") && pathArray[i].Contains(".") && !pathArray[i].Contains("[COMPUTERNAME]"))
                {
                    pathArray[i] = "\"" + pathArray[i] + "\"";
                }
            }

            pathParameter = string.Join(" ", pathArray.ToArray());
            return pathParameter;
        }
        #endregion
    }
}
