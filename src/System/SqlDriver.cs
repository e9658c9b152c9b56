/*
 * Drives one SQL setup run as a series of steps, each returning a ReturnCode that the caller
 * checks before going on. The steps share state through fields: LoadInventory fills the
 * inventories, CreateMedia builds the media objects from them, GetInstallActions compares the
 * media into an action list, and InstallMedia carries those actions out. GetInstallActions also
 * reads the instance list that LoadAllInstalledInstances stores, and SetRepairAction appends to
 * the action list that GetInstallActions replaces. Fatal outcomes are described in an
 * OperationResult and passed to QuitSqlStarter.QuitStarter, which serves as the common exit path
 * and supplies the step's final return code.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using Siemens.SQLStarter.Data;
using Siemens.SQLStarter.DataHandler;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.Dependency.FileSystem;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Dependency.ProcessInfo;
using Siemens.SQLStarter.Dependency.RegistryInfo;
using Siemens.SQLStarter.Diagnostics;
using Siemens.SQLStarter.ErrorHandler;
using Siemens.SQLStarter.ExceptionHandler;
using Siemens.SQLStarter.Inventory;
using Siemens.SQLStarter.Media;
using Siemens.SQLStarter.MediaFactory;
using Siemens.SQLStarter.InstallState;

namespace Siemens.SQLStarter.System
{
    public class SqlDriver
    {
        /// <summary>
        /// Built only inside InitializeTemplateFile, so it is null until that step has run.
        /// </summary>
        private TemplateFile m_TemplateFile;

        /// <summary>
        /// Replaced with a fresh instance on each call to CheckDriveSize and LogSysInfo, so no
        /// state carries over between those calls.
        /// </summary>
        private PreRequisite m_PreRequisite;

        /// <summary>
        /// Holds the values the steps read from the run: the ini and op file paths, the current and
        /// Windows directories, the call type and the repair flag.
        /// </summary>
        private readonly SqlStarterInitializer m_Initializer;

        private readonly StarterConfig m_StarterConfig;

        private readonly SqlMediaComparer m_MediaComparer;

        /// <summary>
        /// Inventory of the media to be installed; its Edition and Version form the product key and
        /// the version used to dispatch install actions.
        /// </summary>
        private readonly IInventory m_SqlConfigurationInventory;

        /// <summary>
        /// Receives the installed-system data in LoadInventory and is handed to both SqlMedia
        /// objects and to the media factory for the installed media.
        /// </summary>
        private readonly IInventory m_SystemInventoryForCompare;

        /// <summary>
        /// Used to enumerate installed instances and to load system data. In the injecting
        /// constructor it is the same object as m_SystemInventoryForCompare.
        /// </summary>
        private readonly IInventory m_AllSystemInventory;

        /// <summary>
        /// Replaced as a whole by GetInstallActions; SetRepairAction only appends to it.
        /// </summary>
        private ObservableCollection<InstallerAction> m_InstallerActions;

        /// <summary>
        /// Null or empty after LoadAllInstalledInstances means no installed instances were found;
        /// GetInstallActions passes this to the comparer as the clean-machine case.
        /// </summary>
        private List<IInventory> m_SystemInventories;

        private readonly IDataHandler m_IniDataHandler;

        /// <summary>
        /// Every failing step and every finished install or configure run ends through this
        /// object's QuitStarter.
        /// </summary>
        private QuitSqlStarter m_QuitSqlStarter;

        /// <summary>
        /// Both media fields start as plain SqlMedia objects and are replaced by CreateMedia with
        /// what the factory returns for each inventory.
        /// </summary>
        private SqlMedia m_InstalledMedia;

        private SqlMedia m_InstallableMedia;

        private ILogger m_Logger;

        private IIni m_Ini;

        private ISystemAdapter m_EnvironmentAdapter;

        private IRegistryAdapter m_RegistryAdapter;

        private IIOAdapter m_FileAdapter;

        private IProcessAdapter m_ProcessAdapter;

        private IErrorHandler m_ErrorHandler;

        private SQLServerConfigure m_SQLServerConfigure;

        private IIniFileReaderWriter m_IniFileHandler;

        public SqlDriver()
        {
            // The logger is created first because every later dependency takes it; the rest follow
            // the same rule and are built after whatever they receive.
            m_Logger = new Log();
            m_IniFileHandler = new IniFileReaderWriter(m_Logger);
            m_EnvironmentAdapter = new EnvironmentAdapter(m_Logger);
            m_RegistryAdapter = new RegistryAdapter(m_Logger, m_EnvironmentAdapter);
            m_FileAdapter = new FileIOAdapter(m_Logger, m_IniFileHandler);
            m_ProcessAdapter = new SqlProcessAdapter(m_Logger);
            m_Initializer = new SqlStarterInitializer(m_Logger, m_FileAdapter, m_ProcessAdapter, m_EnvironmentAdapter);
            m_Ini = new Ini(m_Logger, m_FileAdapter, m_IniFileHandler);
            m_IniDataHandler = new IniFileHandler(m_Logger, m_Ini);
            m_StarterConfig = new StarterConfig(m_IniDataHandler, m_Logger, m_Ini);
            m_SqlConfigurationInventory = new SqlConfigurationInventory(m_Logger);
            // Two separate SystemInventory objects are made here and below, so loading one does
            // not change the other's data until LoadInventory copies it across.
            m_SystemInventoryForCompare = new SystemInventory(m_Logger, m_RegistryAdapter, m_EnvironmentAdapter);
            m_MediaComparer = new SqlMediaComparer(m_Logger, m_EnvironmentAdapter, m_RegistryAdapter);
            m_InstallerActions = new ObservableCollection<InstallerAction>();
            m_AllSystemInventory = new SystemInventory(m_Logger, m_RegistryAdapter, m_EnvironmentAdapter);
            m_QuitSqlStarter = new QuitSqlStarter(m_Logger, m_FileAdapter, m_ProcessAdapter, m_RegistryAdapter, m_Ini, m_EnvironmentAdapter);
            m_ErrorHandler = new ErrorHandler.ErrorHandler(m_Logger, m_EnvironmentAdapter, m_FileAdapter);
            // Installable and installed media get identical dependencies and differ only after
            // CreateMedia passes each through the factory with its own inventory.
            m_InstallableMedia = new SqlMedia(m_ProcessAdapter, m_RegistryAdapter, m_FileAdapter, m_SystemInventoryForCompare, m_ErrorHandler, m_Logger, m_Ini, m_FileAdapter, m_EnvironmentAdapter);
            m_InstalledMedia = new SqlMedia(m_ProcessAdapter, m_RegistryAdapter, m_FileAdapter, m_SystemInventoryForCompare, m_ErrorHandler, m_Logger, m_Ini, m_FileAdapter, m_EnvironmentAdapter);
            m_SQLServerConfigure = new SQLServerConfigure(m_Logger, m_RegistryAdapter, m_FileAdapter, m_ProcessAdapter, m_AllSystemInventory);
        }

        /// <summary>
        /// Takes most collaborators from the caller, but still builds the comparer, QuitSqlStarter
        /// and SQLServerConfigure itself from the supplied adapters.
        /// </summary>
        public SqlDriver(ILogger logger, ISystemAdapter environmentSystemAdapter, IRegistryAdapter registryAdapter, IIOAdapter fileIoAdapter, IProcessAdapter sqlProcessAdapter, SqlStarterInitializer sqlStarterInitializer, IIni iniFile, StarterConfig sqlStarterConfig, IDataHandler iniDataHandler, IInventory sqlInventory, IInventory systemInventory, IErrorHandler errorHandler, SqlMedia installableMedia, SqlMedia installedMedia)
        {
            m_Logger = logger;
            m_EnvironmentAdapter = environmentSystemAdapter;
            m_RegistryAdapter = registryAdapter;
            m_FileAdapter = fileIoAdapter;
            m_ProcessAdapter = sqlProcessAdapter;
            m_Initializer = sqlStarterInitializer;
            m_Ini = iniFile;
            m_IniDataHandler = iniDataHandler;
            m_StarterConfig = sqlStarterConfig;
            m_SqlConfigurationInventory = sqlInventory;
            m_SystemInventoryForCompare = systemInventory;
            m_MediaComparer = new SqlMediaComparer(m_Logger, m_EnvironmentAdapter, registryAdapter);
            m_InstallerActions = new ObservableCollection<InstallerAction>();
            // The same systemInventory fills both inventory fields, so in this form LoadInventory
            // stores loaded data back into the object it loaded from.
            m_AllSystemInventory = systemInventory;
            m_QuitSqlStarter = new QuitSqlStarter(m_Logger, m_FileAdapter, m_ProcessAdapter, m_RegistryAdapter, m_Ini, m_EnvironmentAdapter);
            m_ErrorHandler = errorHandler;
            m_InstallableMedia = installableMedia;
            m_InstalledMedia = installedMedia;
            m_SQLServerConfigure = new SQLServerConfigure(m_Logger, m_RegistryAdapter, m_FileAdapter, m_ProcessAdapter, m_AllSystemInventory);
        }

        /// <summary>
        /// Needs LoadInventory to have run, because the product key is read from the configuration
        /// inventory's data.
        /// </summary>
        public ReturnCode CheckDriveSize()
        {
            var returnCode = ReturnCode.Information;
            var operationResult = new OperationResult();
               
            m_PreRequisite = new PreRequisite(m_Logger, m_RegistryAdapter, m_EnvironmentAdapter, m_FileAdapter);
            // Joins edition and version with an underscore, e.g. Edition "Express" and Version
            // "15" give "Express_15".
            var activeProduct = m_SqlConfigurationInventory.InventoryData.Edition + "_" + m_SqlConfigurationInventory.InventoryData.Version;
            // Only a Fatal disk check ends the run; any other result leaves the return code at
            // Information.
            if (m_PreRequisite.CheckAvailableDiskFreeSpace(activeProduct) == ReturnCode.Fatal)
            {
                operationResult.SetupSucceded = (int)GlobalData.InstallationResult.SetupFailed;
                operationResult.ExitCode = -1;
                operationResult.ExitMessage = "Not enough diskspace found on System files drive";
                operationResult.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
                returnCode = m_QuitSqlStarter.QuitStarter(operationResult, m_StarterConfig, m_Initializer);
            }
            return returnCode;
        }

        /// <summary>
        /// Rejects a null or empty argument list before the logger sees it. Logger exceptions of
        /// the two caught types become Fatal instead of propagating.
        /// </summary>
        public ReturnCode InitializeLogFilePath(string[] args)
        {
            ReturnCode returnCode;
            try
            {
                if (args == null || args.Length == 0)
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                        "Empty/NULL argument list");
                    return ReturnCode.Fatal;
                }
                returnCode = m_Logger.SetLogFilePath(args);
            }
            catch (LogFileException logFileException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                    ExceptionInfo.GetFormattedExceptionMessage(logFileException));
                returnCode = ReturnCode.Fatal;
            }
            catch (OverflowException overFlowException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                    ExceptionInfo.GetFormattedExceptionMessage(overFlowException));
                returnCode = ReturnCode.Fatal;
            }
            return returnCode;
        }

        /// <summary>
        /// Logs the build version and the system configuration. The caught exceptions are only
        /// logged, so a failure here does not stop the run.
        /// </summary>
        public ReturnCode LogSysInfo()
        {
            var returnCode = ReturnCode.Information;
            try
            {
                // The build is the file version of the running assembly, read from its location on
                // disk.
                var build = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                    "SQL Starter - Build Version : " + build);
                
                m_PreRequisite = new PreRequisite(m_Logger, m_RegistryAdapter, m_EnvironmentAdapter, m_FileAdapter);
                    // If an exception is thrown before this assignment, the method still returns
                    // Information.
                    returnCode = m_PreRequisite.LogSystemConfiguration();
                
            }
            catch (OsException osException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                    ExceptionInfo.GetFormattedExceptionMessage(osException));

            }
            catch (RegistryOperationException registryOperationException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                    ExceptionInfo.GetFormattedExceptionMessage(registryOperationException));

            }
            catch (FileNotFoundException fileNotFoundException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                    ExceptionInfo.GetFormattedExceptionMessage(fileNotFoundException));
            }
            return returnCode;
        }
 
        /// <summary>
        /// Applies the same null-or-empty guard as InitializeLogFilePath and then hands validation
        /// to the initializer.
        /// </summary>
        public ReturnCode ValidateCommandLine(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                    "Empty/NULL argument list");
                return ReturnCode.Fatal;
            }

            var returnCode = m_Initializer.CommandLineValidation(args);
            return returnCode;
        }

        public ReturnCode ReadConfigurationFile()
        {
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "---Reading configuration file---");
            // Loads the parameters from the ini path the initializer holds, so the initializer
            // must have that path set before this call.
            return m_StarterConfig.LoadParametersFromSection(m_Initializer.SqlStarterIni);
        }

        public ReturnCode ValidateConfigParameters()
        {
            // Only a Fatal result leads to quitting; the returned value is then whatever
            // QuitStarter gives back, not Fatal itself.
            var returnCode = m_Initializer.ValidateParameters(m_StarterConfig);
            if (returnCode == ReturnCode.Fatal)
            {
                returnCode = ExceptionHandlerActions("ValidateConfigParameters failed");
            }
            return returnCode;
        }


        public bool CheckSQLConfiguration()
        {
            // True only when the initializer's call type equals the Configure action.
            return m_Initializer.SQLCallType == (int)ActionType.Configure;
        }

        /// <summary>
        /// Configuration always ends through QuitStarter, whether it succeeded or failed, so this
        /// path finishes the run.
        /// </summary>
        public ReturnCode SQLConfiguration()
        {
            var operationResult = m_SQLServerConfigure.SQLServerConfiguration(m_StarterConfig, m_Initializer);
            return m_QuitSqlStarter.QuitStarter(operationResult, m_StarterConfig, m_Initializer);
        }

        public ReturnCode InitializeFolderPath()
        {
            var returnCode = m_Initializer.InitializeDirectoryPath(m_StarterConfig);


            return returnCode;
        }

        /// <summary>
        /// The two results that end the run are Fatal, meaning the setup executable was not found,
        /// and Warning, meaning the media path is too long. Both use the same failed, no-reboot
        /// OperationResult with a different message.
        /// </summary>
        public ReturnCode InitializeSetupFilepaths()
        {
            var operationResult = new OperationResult();
            var returnCode = m_Initializer.SetSetupFilepath(m_StarterConfig);

            if (returnCode == ReturnCode.Fatal)
            {
                operationResult.SetupSucceded = (int)GlobalData.InstallationResult.SetupFailed;
                operationResult.ExitCode = -1;
                operationResult.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
                operationResult.ExitMessage = "Setup EXE not found";
                returnCode = m_QuitSqlStarter.QuitStarter(operationResult, m_StarterConfig, m_Initializer);
            }

            // Tests the value after the Fatal branch, so if that branch ran, this check sees what
            // QuitStarter returned.
            if (returnCode == ReturnCode.Warning)
            {
                operationResult.SetupSucceded = (int)GlobalData.InstallationResult.SetupFailed;
                operationResult.ExitCode = -1;
                operationResult.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
                operationResult.ExitMessage = "SQL Server installation media on a network share or in a custom folder can cause installation failure if the total length of the path exceeds";
                returnCode = m_QuitSqlStarter.QuitStarter(operationResult, m_StarterConfig, m_Initializer); 
                
            }

            return returnCode;
        }

        public ReturnCode LoadInventory()
        {
            var returnCode = ReturnCode.Information;
            // A null result stops the step with Fatal before the system inventory is loaded.
            m_SqlConfigurationInventory.InventoryData = m_SqlConfigurationInventory.LoadInventory(m_StarterConfig);
            if (m_SqlConfigurationInventory.InventoryData == null)
            {
                return ReturnCode.Fatal;
            }
            // The override applies only when the flag is exactly the string "1".
            if (m_StarterConfig.MediaInfo.UseOpFileInstance == "1")
            {
                // Reads INSTANCENAME from the SETUPREQUESTS section of the op file that the
                // initializer points to.
                var opFileInstanceName = m_Ini.ReadParamValue("SETUPREQUESTS", "INSTANCENAME", m_Initializer.OpFile);
                if (string.IsNullOrEmpty(opFileInstanceName))
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                        "OP File Instance Name is Empty so assigning DEFAULT value");
                    // An empty or missing name falls back to "MSSQLSERVER".
                    m_StarterConfig.Options.SqlServerInstanceName = "MSSQLSERVER";
                }
                else
                {
                    m_StarterConfig.Options.SqlServerInstanceName = opFileInstanceName;
                   
                }
                // The chosen name goes into the inventory and is also used as the instance id, so
                // the later steps all see the same instance.
                m_SqlConfigurationInventory.InventoryData.InstanceName = m_StarterConfig.Options.SqlServerInstanceName;
                m_StarterConfig.Options.SqlServerInstanceId = m_StarterConfig.Options.SqlServerInstanceName;
            }
            // Data loaded through m_AllSystemInventory is stored in the compare inventory, which
            // CreateMedia and the installed media then use.
            m_SystemInventoryForCompare.InventoryData = m_AllSystemInventory.LoadInventory(m_StarterConfig);

            return returnCode;
        }

        public ReturnCode InitializeTemplateFile()
        {
            var returnCode = ReturnCode.Information;
            m_TemplateFile = new TemplateFile(m_Logger, m_FileAdapter, m_EnvironmentAdapter, m_Ini, m_ProcessAdapter);
            // The special file is copied from the current directory to the Windows directory
            // first; a Fatal copy ends the step before the config file is written.
            if (m_TemplateFile.CopySpecialFile(m_Initializer.CurrentDirectory, m_Initializer.WinDir) == ReturnCode.Fatal)
            {
                return ReturnCode.Fatal;
            }
            returnCode = m_TemplateFile.WriteToConfigFile(m_StarterConfig, m_Initializer);
            return returnCode;
        }

        public ReturnCode CreateMedia()
        {
            // Each factory call gets an inventory and the existing media object, and its result
            // replaces the field.
            m_InstallableMedia = MediaFactory.MediaFactory.GetSqlMedia(m_SqlConfigurationInventory, m_InstallableMedia);
            m_InstalledMedia = MediaFactory.MediaFactory.GetSqlMedia(m_SystemInventoryForCompare, m_InstalledMedia);
            // Only the installable media decides the result; a null installed media still gives
            // Success.
            return m_InstallableMedia != null ? ReturnCode.Success : ReturnCode.Fatal;
        }

        public ReturnCode GetInstallActions()
        {
            var returnCode = ReturnCode.Information;

            try
            {
                //For Clean Machine
                var isListOfInstalledInstancesEmpty = (m_SystemInventories == null || m_SystemInventories.Count == 0);
                // Assigns a new collection, so any action added earlier by SetRepairAction is
                // dropped.
                m_InstallerActions = m_MediaComparer.CompareMedia(m_InstallableMedia, m_InstalledMedia, m_StarterConfig, isListOfInstalledInstancesEmpty);
            }
            catch (SqlInstallationException sqlInstallationException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, sqlInstallationException.OperationResultState.ExitMessage);
                returnCode = m_QuitSqlStarter.QuitStarter(sqlInstallationException.OperationResultState, m_StarterConfig, m_Initializer);
                // Whatever QuitStarter returns, the method reports Fatal after an installation
                // exception.
                returnCode = ReturnCode.Fatal;
            }
        
            return returnCode;
        }

        public ReturnCode InstallMedia()
        {
            var returnCode = ReturnCode.Information;
            var operationResult = new OperationResult();
            bool checkInstallationComplete = false;
            // Writes a SetupFailed state with a success exit code and no reboot to the op file
            // before any action runs.
            m_Ini.WriteToOpFile((int)GlobalData.InstallationResult.SetupFailed, (int)GlobalData.InstallationExitCode.ExitCodeSuccess, "", (int)GlobalData.RebootStatus.RebootNotRequired, m_Initializer.OpFile);
            foreach (InstallerAction installerAction in m_InstallerActions)
            {
                // An action goes to the installable media when its version matches that media's
                // version and it is not an uninstall. Example: an Uninstall for version V, with
                // both media at version V, skips this branch and goes to the installed media
                // below.
                if (installerAction.Version == m_InstallableMedia.Inventory.InventoryData.Version && m_InstallableMedia.Inventory != null && m_InstallableMedia.DataSet != null && installerAction.SqlActionType != ActionType.Uninstall)
                {
                    operationResult = m_InstallableMedia.Install(installerAction, m_StarterConfig, m_Initializer);
                }
                else if (installerAction.Version == m_InstalledMedia.Inventory.InventoryData.Version && m_InstalledMedia.Inventory != null && m_InstalledMedia.DataSet != null)
                {
                    operationResult = m_InstalledMedia.Install(installerAction, m_StarterConfig, m_Initializer);
                }
                // The loop stops at the first Fatal result, so later actions are not attempted.
                if (operationResult.ReturnCodeStatus == ReturnCode.Fatal)
                {
                    break;
                }
            }
            if (operationResult.ReturnCodeStatus == ReturnCode.Fatal)
            {
                returnCode = m_QuitSqlStarter.QuitStarter(operationResult, m_StarterConfig, m_Initializer);
                return returnCode;
            }
            // A new SystemInventory is used to check whether the installable inventory is now
            // present on the system.
            var systemInventory = new SystemInventory(m_Logger, m_RegistryAdapter, m_EnvironmentAdapter);
            checkInstallationComplete = systemInventory.CheckInstallationStatus(m_InstallableMedia.Inventory);
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                "Installed completely =" +
                                checkInstallationComplete);
            // Accepted exit codes are plain success, success with a pending file, and no feature
            // installed.
            var isExitCodeAccepted = operationResult.ExitCode == (int)GlobalData.InstallationExitCode.ExitCodeSuccess || operationResult.ExitCode == (int)GlobalData.InstallationExitCode.ExitCodeSuccessWithPendingFile || operationResult.ExitCode == (int)GlobalData.InstallationExitCode.ExitCodeNoFeatureInstalled;
            // Features equal to "CONN", in any case, count as complete without the inventory
            // check; otherwise the check must pass, and in both cases the exit code must be
            // accepted.
            if ((checkInstallationComplete || m_StarterConfig.Options.SqlServerFeatures.Equals("CONN", StringComparison.InvariantCultureIgnoreCase)) && isExitCodeAccepted)
            {
                operationResult.ReturnCodeStatus = ReturnCode.Success;
                operationResult.SetupSucceded = (int)GlobalData.InstallationResult.SetupSucceded;
            }
            else if (!checkInstallationComplete && isExitCodeAccepted)
            {
                operationResult.ExitCode = -1;
                operationResult.ReturnCodeStatus = ReturnCode.Fatal;
                operationResult.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
                operationResult.SetupSucceded = (int)GlobalData.InstallationResult.SetupFailed;
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Exit Message before calling Quit : " + operationResult.ExitMessage);
                // The earlier exit message is logged first because this line overwrites it.
                operationResult.ExitMessage = "Info: SQL Installation was not successful";
            }
            else
            {
                // Here the exit code is outside the accepted set, which excludes plain success, so
                // this block marks the result as failed and Fatal.
                if (operationResult.ExitCode != (int)GlobalData.InstallationExitCode.ExitCodeSuccess || operationResult.SetupSucceded != (int)GlobalData.InstallationResult.SetupSucceded || operationResult.ReturnCodeStatus != ReturnCode.Success)
                {
                    operationResult.SetupSucceded = (int)GlobalData.InstallationResult.SetupFailed;
                    operationResult.ReturnCodeStatus = ReturnCode.Fatal;
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                       "Exit Message before calling Quit : " + operationResult.ExitMessage);
                }
            }
            // This QuitStarter overload also receives the completion flag from the inventory
            // check.
            returnCode = m_QuitSqlStarter.QuitStarter(operationResult, m_StarterConfig, m_Initializer, checkInstallationComplete);
            return returnCode;
        }


        public ReturnCode LoadAllInstalledInstances()
        {
            var returnCode = ReturnCode.Information;
            try
            {
                // A null result is not an error and only logs a clean machine; only a registry
                // exception makes the step Fatal.
                m_SystemInventories = m_AllSystemInventory.GetInventory(true);
                if (m_SystemInventories == null)
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Clean Machine");
                }
            }
            catch (RegistryOperationException registryOperationException)
            {
                returnCode = ReturnCode.Fatal;
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Loading Installed Instances Failed - " + ExceptionInfo.GetFormattedExceptionMessage(registryOperationException));
            }
            
            return returnCode;
        }

        /// <summary>
        /// Builds a failed, no-reboot result with exit code -1 and the given message, then quits.
        /// ValidateConfigParameters uses this overload.
        /// </summary>
        private ReturnCode ExceptionHandlerActions(string message)
        {
            var operationResult = new OperationResult();
            operationResult.ExitCode = -1;
            operationResult.ExitMessage = message;
            operationResult.SetupSucceded = (int)GlobalData.InstallationResult.SetupFailed;
            operationResult.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
            var returnCode = m_QuitSqlStarter.QuitStarter(operationResult, m_StarterConfig, m_Initializer);
            return returnCode;
        }

        /// <summary>
        /// With a null result or a null exception it returns Fatal without quitting; otherwise it
        /// uses the exception's message as the exit message and logs the formatted exception.
        /// </summary>
        private ReturnCode ExceptionHandlerActions(OperationResult operationResult, Exception exception)
        {
            if (operationResult == null || exception == null)
            {
                return ReturnCode.Fatal;
            }
            operationResult.ExitCode = -1;
            operationResult.ExitMessage = exception.Message;
            operationResult.SetupSucceded = (int)GlobalData.InstallationResult.SetupFailed;
            operationResult.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
            m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, ExceptionInfo.GetFormattedExceptionMessage(exception));
            var returnCode = m_QuitSqlStarter.QuitStarter(operationResult, m_StarterConfig, m_Initializer);
            return returnCode;
        }

        public bool CheckRepairRequired()
        {
            // Reads the repair flag straight from the initializer.
            return m_Initializer.RepairMode;
        }

        internal ReturnCode SetRepairAction()
        {
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Explicit repair action has been added ");
            // The action carries the configuration inventory's version, so InstallMedia sends it
            // to the installable media. It has to be added after GetInstallActions, which replaces
            // the list.
            m_InstallerActions.Add(new InstallerAction(ActionType.Repair, m_SqlConfigurationInventory.InventoryData.Version));          
           
            return ReturnCode.Success;
        }
    }
}
