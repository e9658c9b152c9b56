/*
 * Runs SQL Server setup for one requested action and turns its exit code into an OperationResult.
 * Install calls PreInstall and stops on Fatal. It then picks a runner by action type, which starts
 * the setup executable with a command line from m_DataSet, masks the exit code to its low byte and
 * hands it to PostInstall. Each runner returns -1 when its setup path or command line is empty,
 * and Install treats -1 as Fatal. The unmasked code stays in installationExitCode for
 * PostInstall's checks, and flags set by VerifyInstallation decide which setup path a service pack
 * uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Reflection;
using Siemens.SQLStarter.Dependency.ProcessInfo;
using Siemens.SQLStarter.Dependency.RegistryInfo;
using Siemens.SQLStarter.Dependency.FileSystem;
using Siemens.SQLStarter.ErrorHandler;
using Siemens.SQLStarter.Inventory;
using Siemens.SQLStarter.DataHandler;
using Siemens.SQLStarter.Diagnostics;
using Siemens.SQLStarter.InstallState;
using Siemens.SQLStarter.System;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Data;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.SampleWindow;


namespace Siemens.SQLStarter.Media
{
    public partial class SqlMedia
    {
        private readonly IErrorHandler m_ErrorHandler;
        private readonly IInventory m_SystemInventory;
        private readonly ILogger m_Logger;
        private readonly IRegistryAdapter m_RegistryAdapter;
        private readonly IIOAdapter m_IoAdapter;
        private readonly IProcessAdapter m_ProcessAdapter;
        private readonly IIni m_Ini;
        private readonly ISystemAdapter m_EnvironmentVariable;
        /// <summary>
        /// Extraction target folder, set by ExtractZippedMedia.
        /// </summary>
        private string m_ExtractPath;
        /// <summary>
        /// Static, so one extraction per process covers every SqlMedia instance.
        /// </summary>
        private static bool m_Extracted;
        /// <summary>
        /// Set by VerifyInstallation when the instance exists under the other bitness. Read by
        /// CheckServicePackEXEPath.
        /// </summary>
        private bool m_SpSetupFileChangeRequired;
        /// <summary>
        /// True once VerifyInstallation finds the expected instance with the same bitness.
        /// </summary>
        private bool m_RtmInstalled;
        /// <summary>
        /// True once that instance also has the expected service pack, or when no service pack is
        /// expected.
        /// </summary>
        private bool m_SpInstalled;
        /// <summary>
        /// Expected edition, version, instance, bitness and service pack. Must be set through
        /// Inventory before Install, because many methods dereference it.
        /// </summary>
        private IInventory m_Inventory;
        /// <summary>
        /// Supplies every setup command line. Must be set through DataSet before Install.
        /// </summary>
        private IDataSet m_DataSet;
        //Installation exit code will be updated on completing of the installation
        private int installationExitCode = -1;
        /// <summary>
        /// Maps each version to a set read as {registry version key, bootstrap subfolder}.
        /// CreateVersionPathDictionary refills it on each uninstall lookup.
        /// </summary>
        readonly Dictionary<SqlMediaVersionEdition.Version, HashSet<string>> versionPathDictionary = new Dictionary<SqlMediaVersionEdition.Version, HashSet<string>>();
        private BackgroundWorker m_WaitWindowWorker = new BackgroundWorker();
        
        /// <summary>
        /// default constructor
        /// </summary>
        public SqlMedia()
        {
        }

        /// <summary>
        /// Sql Media object containing all the interfaces
        /// </summary>
        /// <param name="processManager">Object contains all the operation related to process</param>
        /// <param name="registryManager">Object contains all the operations related to registry</param>
        /// <param name="ioManager">Object contains all the operations related to I/O</param>
        /// <param name="systemInventory">Object contains complete inventory object</param>
        /// <param name="errorHandler">Object containing all error handling operations</param>
        /// <param name="log">Log Module</param>
        /// <param name="ini">Ini module for file operations</param>
        /// <param name="fileIoAdapter">FileIoActions Operations</param>
        /// <param name="environmentVariable">Environment Variable</param>
        public SqlMedia(IProcessAdapter processManager, IRegistryAdapter registryManager, IIOAdapter ioManager, IInventory systemInventory, IErrorHandler errorHandler, ILogger log, IIni ini,IIOAdapter fileIoAdapter, ISystemAdapter environmentVariable)
        {
            m_ProcessAdapter = processManager;
            m_ErrorHandler = errorHandler;
            m_RegistryAdapter = registryManager;
            m_IoAdapter = ioManager;
            m_SystemInventory = systemInventory;
            m_Logger = log;
            m_Ini = ini;
            // m_IoAdapter is assigned twice, and fileIoAdapter, assigned last, is the one kept.
            m_IoAdapter = fileIoAdapter;
            m_EnvironmentVariable = environmentVariable;
        }

        /// <summary>
        /// Property to get inventory
        /// </summary>
        public IInventory Inventory { get { return m_Inventory; } set { m_Inventory = value; } }

        /// <summary>
        /// Property to get SQLMedia dataset
        /// </summary>
        public IDataSet DataSet { get { return m_DataSet; } set { m_DataSet = value; } }

        /// <summary>
        /// This method does the Sql Media installation. The Setup.exe file is called along with its corresponding parameters.
        /// Based on the type of the action (new installation/service pack update) associated methods are called.
        /// If setup.exe is not found or the parameters are incorrect the installation fails.
        /// </summary>
        /// <param name="action">installation type as installation or update </param>
        /// <param name="starterConfig">configuration details </param>
        /// <param name="initializer">initializer object containing initalization configurations</param>
        /// <returns>OperationResult, installation success/fail</returns>
        public OperationResult Install(InstallerAction action, StarterConfig starterConfig, SqlStarterInitializer initializer)
        {
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Calling Pre-installation for SQL Media");
            // PreInstall may rewrite initializer.SetUpFilePath and starterConfig before any runner
            // reads them.
            OperationResult returnCodeAfterPreInstall = PreInstall(action, starterConfig, initializer);
            if (returnCodeAfterPreInstall.ReturnCodeStatus == ReturnCode.Fatal)
                return returnCodeAfterPreInstall;
            // The PreInstall result becomes the running result. InstallerAction is set so the
            // error paths below report the action.
            returnCodeAfterPreInstall.InstallerAction = action;
            
            m_Logger.LogMessage("Executing Installation", true);

            switch (action.SqlActionType)
            {

                case ActionType.Install:
                    // The exit code is stored in the field, because PostInstall and UpdateExitCode
                    // read the unmasked value from there.
                    installationExitCode = ProcessInstallAction(initializer);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        installationExitCode != -1 ? "Installation Exit Code :   " + installationExitCode : "Installation failed because of invalid/NULL Setup File Path or Command Line parameters");
                    break;

                case ActionType.AddingFeature:
                    installationExitCode = ProcessAddingFeatureAction(initializer);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        installationExitCode != -1 ? "Adding Feature Exit Code :   " + installationExitCode : "Installation failed because of invalid/NULL Setup File Path or Command Line parameters");
                    break;

                case ActionType.ServicePackUpdate:
                    // Refreshes m_SpSetupFileChangeRequired before the path check. PostInstall
                    // later calls VerifyInstallation again on the same flags.
                    VerifyInstallation(returnCodeAfterPreInstall,false);
                    // Fatal when the service pack setup file does not exist, even after the
                    // x86/x64 swap.
                    ReturnCode checkServicePackEXEPath = CheckServicePackEXEPath(initializer);
                    if (checkServicePackEXEPath == ReturnCode.Fatal)
                    {
                        returnCodeAfterPreInstall.ExitMessage = "Service Pack exe not found";
                        returnCodeAfterPreInstall.SetupSucceded = (int)GlobalData.InstallationResult.SetupFailed;
                        returnCodeAfterPreInstall.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
                        returnCodeAfterPreInstall.ExitCode = -1;
                        returnCodeAfterPreInstall.ReturnCodeStatus = ReturnCode.Fatal;
                        return returnCodeAfterPreInstall;
                    }
                    installationExitCode = ServicePackUpdate(starterConfig, initializer);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        installationExitCode != -1 ? "Service pack update Exit code  : " + installationExitCode : "Installation failed because of invalid/NULL Setup File Path or Command Line parameters");
                    break;

                case ActionType.HotFixInstall:
                    // Hot fixes run the file from HotFixSetupFilePath with the service pack
                    // command line. There is no empty-path check here.
                    installationExitCode = m_ProcessAdapter.ExecuteCommandLine("\"" + starterConfig.MediaInfo.HotFixSetupFilePath + "\"", m_DataSet.GetServicePackUpdateCommand(starterConfig.Options.SqlServerInstanceName, initializer.InstallationMode));
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        installationExitCode != -1 ? "Hot fix install Exit code  : " + installationExitCode : "Installation failed because of invalid/NULL Setup File Path or Command Line parameters");
                    break;

                case ActionType.Uninstall:
                    // Uninstall runs the setup.exe of the installed version, found through the
                    // registry rather than on the media. Null means it was not found.
                    string setupFileName = GetSetupExePathForUninstallation(action.Version);
                    if (setupFileName == null)
                    {
                        returnCodeAfterPreInstall.ExitCode = -1;
                        returnCodeAfterPreInstall.ExitMessage = "UnInstallation of the SQL Server "+ returnCodeAfterPreInstall.InstallerAction.Version + " is not successful.";
                        returnCodeAfterPreInstall.IsRebootRequired = (int)GlobalData.RebootStatus.RebootRequestOnRepairOrReboot;
                        returnCodeAfterPreInstall.SetupSucceded = (int)GlobalData.InstallationResult.SetupSucceded;
                        returnCodeAfterPreInstall.ReturnCodeStatus = ReturnCode.Fatal;
                        return returnCodeAfterPreInstall;
                    }
                    // The command line is checked inside; an empty one gives -1.
                    installationExitCode = ProcessUninstallAction(starterConfig, setupFileName);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        installationExitCode != -1 ? "Un-Installation Exit Code :   " + installationExitCode : "Installation failed because of invalid/NULL Setup File Path or Command Line parameters");
                    break;

                case ActionType.EditionUpgrade:
                    installationExitCode = ProcessEditionUpgradeAction(starterConfig, initializer);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        installationExitCode != -1 ? "Edition Upgrade Exit Code :   " + installationExitCode : "Installation failed because of invalid/NULL Setup File Path or Command Line parameters");
                    break;

                case ActionType.VersionUpgrade:
                    installationExitCode = ProcessVersionUpgrade(starterConfig, initializer);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        installationExitCode != -1 ? "Version Upgrade Exit Code :   " + installationExitCode : "Installation failed because of invalid/NULL Setup File Path or Command Line parameters");
                    break;

                case ActionType.Repair:
                    installationExitCode = ProcessRepairAction(starterConfig, initializer);
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        installationExitCode != -1 ? "Repair Exit Code :   " + installationExitCode : "Installation failed because of invalid/NULL Setup File Path or Command Line parameters");
                    break;
            }
            // A Fatal status or the -1 sentinel from a runner ends the run here, without
            // PostInstall. An action type with no case leaves installationExitCode at its previous
            // value, which is -1 on a new object.
            if (returnCodeAfterPreInstall.ReturnCodeStatus == ReturnCode.Fatal || installationExitCode == -1)
            {
                returnCodeAfterPreInstall.ReturnCodeStatus = ReturnCode.Fatal;
                return returnCodeAfterPreInstall;
            }

            // PostInstall compares only the low byte. Example: 0x1234 & 0xff is 0x34 (52).
            int installationExitCodeAndBinary = installationExitCode & 0xff;
            // since binary value is not always 0,it cannot be added while checking the exit code value
            if (installationExitCode == GlobalData.ExitCodeIncompatibleNativeClientVersion1 || installationExitCode == GlobalData.ExitCodeIncompatibleNativeClientVersion2)
            {
                // These two codes are passed on unmasked, so PostInstall can recognise them.
                installationExitCodeAndBinary = installationExitCode;
            }
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "MSI return Code :   " + installationExitCodeAndBinary);
            // The instance name passed on comes from starterConfig, which PreInstall may have
            // changed.
            returnCodeAfterPreInstall = PostInstall(starterConfig.Options.SqlServerInstanceName, installationExitCodeAndBinary, action, starterConfig);
            return returnCodeAfterPreInstall;
        }

        /// <summary>
        /// Runs setup in repair mode for the configured instance. The command also depends on the
        /// expected edition.
        /// </summary>
        private int ProcessRepairAction(StarterConfig starterConfig,SqlStarterInitializer initializer)
        {
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "ACTION_TYPE :   Repair");
            int exitCode;
            string setupPath = initializer.SetUpFilePath;
            string commandLine = m_DataSet.GetRepairCommand(starterConfig.Options.SqlServerInstanceName, initializer.InstallationMode, m_Inventory.InventoryData.Edition);
            // An empty setup path or command line returns -1 without starting a process.
            if (!string.IsNullOrEmpty(commandLine) && !string.IsNullOrEmpty(setupPath))
            {
              exitCode = m_ProcessAdapter.ExecuteCommandLine("\"" + setupPath + "\"", commandLine);           
                return exitCode;
        }
            m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Setup File Path or framed command line  is NULL/empty");
            exitCode = -1;
            return exitCode;
        }

        // To check the Setup file path exist or not for Service pack installation case
        private ReturnCode CheckServicePackEXEPath(SqlStarterInitializer initializer)
        {           
            // Example: with the instance found only under the other bitness and m_Inventory x64,
            // "...\x86\setup.exe" becomes "...\x64\setup.exe". Replace changes every "x86" in the
            // path, not just the folder name.
            if (m_SpSetupFileChangeRequired)
            {
                if (initializer.SetUpPath.Contains("x86") && !(Inventory.InventoryData.IsX86))
                {
                    initializer.SetUpPath = initializer.SetUpPath.Replace("x86", "x64");
                    m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,"Required instance found under native and Setup File Modified to : " + initializer.SetUpPath);
                }
                if (initializer.SetUpPath.Contains("x64") && m_Inventory.InventoryData.IsX86)
                {
                    initializer.SetUpPath = initializer.SetUpPath.Replace("x64", "x86");
                    m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Required instance found under WOW and Setup File Modified to :" + initializer.SetUpPath);
                }
            }
            // The possibly rewritten SetUpPath is what ServicePackUpdate later runs.
            if (m_IoAdapter.IsFileExist(initializer.SetUpPath))
                return ReturnCode.Success;
            m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "!!! Setup File MISSING!!!");
            return ReturnCode.Fatal;
        }

        /// <summary>
        /// Runs setup with the install command built around the temporary control file, which
        /// UpdateConfigFile and UpdateStarterConfig may have edited.
        /// </summary>
        private int ProcessInstallAction(SqlStarterInitializer initializer)
        {
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "ACTION_TYPE :   Install");
            int exitCode;
            string setupPath = initializer.SetUpFilePath;
            string commandLine = m_DataSet.GetInstallCommand(initializer.InstallationMode, initializer.TempControlFile);
            if (!string.IsNullOrEmpty(commandLine) && !string.IsNullOrEmpty(setupPath))
            {
                exitCode = m_ProcessAdapter.ExecuteCommandLine("\"" + setupPath + "\"", commandLine);
                return exitCode;
            }
            m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Setup File Path or framed command line  is NULL/empty");
            exitCode = -1;
            return exitCode;
        }

        /// <summary>
        /// Uses GetInstallCommand exactly as ProcessInstallAction does. The two differ only in log
        /// text and in the order of the empty checks.
        /// </summary>
        private int ProcessAddingFeatureAction(SqlStarterInitializer initializer)
        {
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "ACTION_TYPE :   Adding Feature ");
            int exitCode;
            string setupPath = initializer.SetUpFilePath;
            string commandLine = m_DataSet.GetInstallCommand(initializer.InstallationMode, initializer.TempControlFile);
            if (!string.IsNullOrEmpty(setupPath) && !string.IsNullOrEmpty(commandLine))
            {
                exitCode = m_ProcessAdapter.ExecuteCommandLine("\"" + setupPath + "\"", commandLine);
                return exitCode;
            }
            m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Setup File Path or framed command line parameter is NULL/empty");
            exitCode = -1;
            return exitCode;
        }


        /// <summary>
        /// Reads SetUpPath, not SetUpFilePath: this is the value that CheckServicePackEXEPath
        /// checked and may have swapped.
        /// </summary>
        private int ServicePackUpdate(StarterConfig starterConfig, SqlStarterInitializer initializer)
        {
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, " Service pack");
            int exitCode;
            string setupPath = initializer.SetUpPath;
            string commandLine = m_DataSet.GetServicePackUpdateCommand(starterConfig.Options.SqlServerInstanceName, initializer.InstallationMode);
            if (!string.IsNullOrEmpty(setupPath) && !string.IsNullOrEmpty(commandLine))
            {
                var paramList = new List<string> { setupPath, commandLine };

                // MsgBoxWaitState is dereferenced, so it must not be null. The value "1" adds a
                // wait window while the service pack runs.
                if (starterConfig.MediaInfo.MsgBoxWaitState.Equals("1"))
                {
                    Task<int> taskReturnCode = Task.Factory.StartNew(() =>
                    {
                        return SpCommandLineExecution(paramList);
                    });
                    // Result blocks this thread until the task finishes, so both branches return
                    // only after setup exits.
                    exitCode = taskReturnCode.Result;
                }
                else
                {
                    // paramList holds exactly two entries: the setup path first, then the command
                    // line.
                    exitCode = m_ProcessAdapter.ExecuteCommandLine("\"" + paramList.First() + "\"", paramList.Last());
                }
                return exitCode;
            }
            m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Setup File Path or Command Line parameter is null/empty");
            exitCode = -1;
            return exitCode;
        }


        /// <summary>
        /// Shows a wait window on its own thread while the service pack runs, then signals it to
        /// close. The returned code comes straight from ExecuteCommandLine.
        /// </summary>
        private int SpCommandLineExecution(List<string> paramList)
        {
            try
            {
                // create a thread to show the SP open notification dialog to user, then close
                Thread t = new Thread(new ThreadStart(delegate
                {
                    // The window runs its own message loop on this new thread, apart from the
                    // thread that waits on setup.
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new WaitWindow("Setup is installing " + m_Inventory.InventoryData.Version + " SP "+ m_Inventory.InventoryData.ServicePack + ", your patience is appreciated...", m_Logger));
                }));
                t.Start();
            }
            catch (InvalidOperationException e)
            {
                // if exception is thrown, just skip the dialog configuration
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Unable to open Message Box " + e.Message);
            }
            // Runs whether or not the window thread started.
            int exitCode = m_ProcessAdapter.ExecuteCommandLine("\"" + paramList.First() + "\"", paramList.Last());    // save the installer return code, but don't take action yet

            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, (exitCode == -1 ? "***SP update command Line execution FAILED*** -- CALLING WAIT WINDOW to get close" : "SP update command Line execution SUCCESSFUL  -- CALLING WAIT WINDOW to get close"));
            // Static flag read by WaitWindow. The window thread is not joined, so this method
            // returns without waiting for the window to close.
            WaitWindow.waitWindowFlag = true;
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "SP update over with WAIT WINDOW execution completed");
            return exitCode;
        }


        /// <summary>
        /// setupFileName comes from GetSetupExePathForUninstallation. The command names the
        /// configured instance and the expected edition.
        /// </summary>
        private int ProcessUninstallAction(StarterConfig starterConfig ,string setupFileName)
        {
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "ACTION_TYPE :  UnInstall");
            int exitCode;
            string commandLine = m_DataSet.GetUninstallCommand(starterConfig.Options.SqlServerInstanceName,m_Inventory.InventoryData.Edition);
            if (!string.IsNullOrEmpty(setupFileName) && !string.IsNullOrEmpty(commandLine))
            {
                exitCode = m_ProcessAdapter.ExecuteCommandLine("\"" + setupFileName + "\"", commandLine);
                return exitCode;
            }
            m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Command Line parameter is null/empty");
            exitCode = -1;
            return exitCode;
        }

        /// <summary>
        /// The edition upgrade command is built from the whole starterConfig plus the installation
        /// mode.
        /// </summary>
        private int ProcessEditionUpgradeAction(StarterConfig starterConfig,SqlStarterInitializer initializer)
        {
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "ACTION_TYPE :  EditionUpgrade");
            int exitCode;
            string setupPath = initializer.SetUpFilePath;
            string commandLine = m_DataSet.GetEditionUpgradeCommand(initializer.InstallationMode, starterConfig);
            if (!string.IsNullOrEmpty(setupPath) && !string.IsNullOrEmpty(commandLine))
            {
                exitCode = m_ProcessAdapter.ExecuteCommandLine("\"" + setupPath + "\"", commandLine);
                return exitCode;
            }
            m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Setup File Path or Command Line parameter is null/empty");
            exitCode = -1;
            return exitCode;
        }

        private int ProcessVersionUpgrade(StarterConfig starterConfig, SqlStarterInitializer initializer)
        {
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "ACTION_TYPE :   Version Upgrade");
            int exitCode;
            string setupPath = initializer.SetUpFilePath;
            // The local system account name is passed to the version upgrade command.
            string localSystemAccount = m_EnvironmentVariable.GetLocalSystemAccountName();
            string commandLine = m_DataSet.GetVersionUpgradeCommand(initializer.InstallationMode, localSystemAccount, starterConfig);
            if (!string.IsNullOrEmpty(commandLine) && !string.IsNullOrEmpty(setupPath))
            {
                exitCode = m_ProcessAdapter.ExecuteCommandLine("\"" + setupPath + "\"", commandLine);
                return exitCode;
            }
            m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Setup File Path or Command Line parameter is null/empty");
            exitCode = -1;
            return exitCode;
        }

        private void CreateVersionPathDictionary()
        {
            // Cleared first because the map is refilled on every call, and Dictionary.Add throws
            // on a duplicate key.
            versionPathDictionary.Clear();
            // Sql2005 has an empty subfolder, so its setup.exe sits directly in BootstrapDir.
            // Sql2008 and Sql2008R2 share version key "100".
            versionPathDictionary.Add(SqlMediaVersionEdition.Version.Sql2005, new HashSet<string> { "90", "" });
            versionPathDictionary.Add(SqlMediaVersionEdition.Version.Sql2008, new HashSet<string> { "100", @"SQLServer2008\" });
            versionPathDictionary.Add(SqlMediaVersionEdition.Version.Sql2008R2, new HashSet<string> { "100", @"SQLServer2008R2\" });
            versionPathDictionary.Add(SqlMediaVersionEdition.Version.Sql2012, new HashSet<string> { "110", @"SQLServer2012\" });
            versionPathDictionary.Add(SqlMediaVersionEdition.Version.Sql2014, new HashSet<string> { "120", @"SQLServer2014\" });
            versionPathDictionary.Add(SqlMediaVersionEdition.Version.Sql2016, new HashSet<string> { "130", @"SQLServer2016\" });
            versionPathDictionary.Add(SqlMediaVersionEdition.Version.Sql2017, new HashSet<string> { "140", @"SQL2017\" });

        }

        /// <summary>
        /// Get Setup exe path for Un-Installation
        /// </summary>
        private string GetSetupExePathForUninstallation(SqlMediaVersionEdition.Version version)
        {
            string setupFilePath = null;
            string versionKeyName = string.Empty;
            string bootstrapSubFolder = string.Empty;
            CreateVersionPathDictionary();
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Fetching Setup exe path for Un-Installation");
            // Instances marked x86 are looked up under Wow6432Node.
            var sqlServerKeyPath = m_Inventory.InventoryData.IsX86 ? @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\" : @"Software\Microsoft\Microsoft SQL Server\";
            // For a version missing from the map, both parts stay empty.
            foreach (KeyValuePair<SqlMediaVersionEdition.Version, HashSet<string>> kvp in versionPathDictionary.Where(kvp => kvp.Key.Equals(version)))
            {
                versionKeyName = kvp.Value.First();
                bootstrapSubFolder = kvp.Value.Last();
            }
            // Example: Sql2016 on a 64-bit instance reads BootstrapDir from
            // "Software\Microsoft\Microsoft SQL Server\130\Bootstrap".
            string bootStrapDirectory = m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", sqlServerKeyPath + versionKeyName + @"\Bootstrap", "BootstrapDir");
            bootStrapDirectory = bootStrapDirectory + bootstrapSubFolder;
            // Parts are joined without separators, so BootstrapDir must end in a backslash. For
            // Sql2016 the result is BootstrapDir + "SQLServer2016\" + "Setup.exe".
            setupFilePath = bootStrapDirectory + @"Setup.exe";
            // A missing setup.exe records SQL_Uninstall_Fail=Yes in both views and returns null,
            // which Install reports as a failed uninstall with a reboot-or-repair request.
            if (!(m_IoAdapter.IsFileExist(setupFilePath)))
            {
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Siemens\SQLServerData\Setup", "SQL_Uninstall_Fail", "Yes");
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Wow6432Node\Siemens\SQLServerData\Setup", "SQL_Uninstall_Fail", "Yes");
                return null;
            }
            return setupFilePath;

        }
    }
}
