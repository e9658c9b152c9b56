/*
 * Collects the startup state needed to launch a setup run: the command line is parsed into a
 * quiet-mode switch string, an output file path, a call type, a repair flag and a control-file
 * path; system folders and a bracketed-token-to-path dictionary are resolved through the injected
 * adapters; and media paths and default instance names are checked against a StarterConfig. Every
 * result lives in a mutable field exposed by a plain property, so readers see whatever the last
 * method wrote. Each public method reads only its argument, the injected adapters and fields it
 * sets itself, so the class enforces no call order. Methods report outcomes as ReturnCode values
 * plus log messages, and catch the argument exceptions they expect instead of letting them escape.
 */
namespace Siemens.SQLStarter.System
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Linq;
    using global::System.Reflection;

    using Siemens.SQLStarter.Data;
    using Siemens.SQLStarter.Dependency.EnvironmentVariable;
    using Siemens.SQLStarter.Dependency.FileSystem;
    using Siemens.SQLStarter.Dependency.Logger;
    using Siemens.SQLStarter.Dependency.ProcessInfo;
    using Siemens.SQLStarter.Diagnostics;
    using Siemens.SQLStarter.ExceptionHandler;

    /// <summary>
    /// Initialize all the class to execute the main program
    /// </summary>
    public class SqlStarterInitializer
    {
        /// <summary>
        /// Max Path Length
        /// </summary>
        private const int MaxPathLength = 134;

        /// <summary>
        /// MaxExtractPathLength is 250.
        /// </summary>
        private const int MaxExtractPathLength = 250;

        /// <summary>
        /// Constants indicating the SQL call type - MANAGER or CONFIG.
        /// </summary>
        private const int SqlCallTypeConfig = 1002;

        /// <summary>
        /// The command line args validation.
        /// </summary>
        private const string CommandLineUsage = "Invalid number of Arguments! Usage: SQLStarter.exe <<ControlFile>> /q or /qs /OF:<<OPFile>> Setupmode=Install/Repair/Undef/Modify/Upgrade/Remove";

        /// <summary>
        /// CMD line args
        /// </summary>
        private const string ArgOf = "/OF";

        /// <summary>
        /// QS
        /// </summary>
        private const string ArgQs = "/QS";

        /// <summary>
        /// Q
        /// </summary>
        private const string ArgQn = "/Q";

        /// <summary>
        /// TYPE
        /// </summary>
        private const string ArgType = "TYPE";

        /// <summary>
        /// CONTROLFILE
        /// </summary>
        private const string ArgControlFile = "CONTROLFILE";

        /// <summary>
        /// "\\SQLStarter.ini"
        /// </summary>
        private const string SqlStarterIniFile = "\\SQLStarter.ini";

        /// <summary>
        /// SetupMode is Repair.
        /// </summary>
        private const string SetupModeRepair = "SETUPMODE=REPAIR";

        /// <summary>
        /// SetupMode is Install.
        /// </summary>
        private const string SetupModeInstall = "SETUPMODE=INSTALL";

        /// <summary>
        /// SetupMode is UnSpecified.
        /// </summary>
        private const string SetupModeUndef = "SETUPMODE=UNDEF";

        /// <summary>
        /// SetupMode is Modify.
        /// </summary>
        private const string SetupModeModify = "SETUPMODE=MODIFY";

        /// <summary>
        /// SetupMode is Upgrade.
        /// </summary>
        private const string SetupModeUpgrade = "SETUPMODE=UPGRADE";

        /// <summary>
        /// SetupMode is Remove.
        /// </summary>
        private const string SetupModeRemove = "SETUPMODE=REMOVE";

        /// <summary>
        /// Logging 
        /// </summary>
        private readonly ILogger m_Logger;

        /// <summary>
        /// IO Operations
        /// </summary>
        private readonly IIOAdapter m_FileIoAdapter;

        /// <summary>
        /// For instance instruiment current executable and environment variables
        /// </summary>
        private readonly IProcessAdapter m_ProcessManager;

        /// <summary>
        /// For retriving environment variables and other system details
        /// </summary>
        private readonly ISystemAdapter m_EnvironmentVariable;

        /// <summary>
        /// Dictionary containing the Environment Variable Names & Values
        /// </summary>
        private Dictionary<string, string> m_EnvironmentVarDictionary;

        /// <summary>
        /// Contains the SQLStarter.ini Path
        /// </summary>
        private string m_SqlStarterIni;

        /// <summary>
        /// To hold the SQL Server Installation Mode.
        /// </summary>
        private string m_InstallationMode;

        /// <summary>
        /// To hold the SQL Server OP File Mode.
        /// </summary>
        private string m_OpFile;

        /// <summary>
        /// Flags the SQLCallType
        /// </summary>
        private int m_nSQLCallType;

        /// <summary>
        /// Handle Explicit Repair
        /// </summary>
        private bool m_RepairMode;

        /// <summary>
        /// Contains the Current directory
        /// </summary>
        private string m_CurrentDirectory = string.Empty;

        /// <summary>
        /// Contains the Temp directory
        /// </summary>
        private string m_SupportDir = string.Empty;

        /// <summary>
        /// Contains the Program file path
        /// </summary>
        private string m_ProgramFiles = string.Empty;

        /// <summary>
        /// Contains the Winddow path
        /// </summary>
        private string m_WinDir = string.Empty;

        /// <summary>
        /// Contains the Sys Folder Path
        /// </summary>
        private string m_SysFolder = string.Empty;

        /// <summary>
        /// Contains the SQL File Path
        /// </summary>
        private string m_SQLDir = string.Empty;

        /// <summary>
        /// Contains the UserProfilePath
        /// </summary>
        private string m_UserProfilePath = string.Empty;

        /// <summary>
        /// Contains the Source Directory
        /// </summary>
        private string m_SrcDir = string.Empty;

        /// <summary>
        /// Contains the Control File Path
        /// </summary>
        private string m_TempControlFile = string.Empty;

        /// <summary>
        /// Registery key in string
        /// </summary>
        private string m_RegistryKey = @"Software\Siemens\SQLServerData";

        /// <summary>
        /// Registry key for wow
        /// </summary>
        private string m_RegistryKeyWow = @"Software\Wow6432Node\Siemens\SQLServerData";

        /// <summary>
        /// Contains the SetUpFile Path
        /// </summary>
        private string m_SetUpFilePath = string.Empty;

        /// <summary>
        /// Contains the SP file Path
        /// </summary>
        private string m_SetUpPath = string.Empty;

        /// <summary>
        /// Contains the extract File Path
        /// </summary>
        private string m_ExtractPath = string.Empty;

        /// <summary>
        /// Initializes a new instance of the SqlStarterInitializer class.
        /// </summary>
        /// <param name="logger">Contains the Implementation of Message logger for Logging Purpose.</param>
        /// <param name="fileIoAdapter">Handling FileIO Operations.</param>
        /// <param name="processManager">Handle any operation related to processes inside our system.</param>
        /// <param name="environmentAdapter">Handle system operations like to get or set environment variables etc.</param>
        public SqlStarterInitializer(ILogger logger, IIOAdapter fileIoAdapter, IProcessAdapter processManager, ISystemAdapter environmentAdapter)
        {
            // The four adapters are stored as given with no null check, so a null adapter only
            // surfaces as an exception in the first method that calls it.
            this.m_Logger = logger;
            this.m_FileIoAdapter = fileIoAdapter;
            this.m_ProcessManager = processManager;
            this.m_EnvironmentVariable = environmentAdapter;
        }

        /// <summary>
        /// Gets or sets EnvironmentVarDictionary value.
        /// </summary>
        /// <value>This stores Key/Value pair of environment variables</value>
        public Dictionary<string, string> EnvironmentVarDictionary
        {
            // Stays null until InitializeDirectoryPath runs, because the field has no initializer;
            // each call of that method replaces the whole dictionary, and the setter replaces the
            // reference.
            get
            {
                return this.m_EnvironmentVarDictionary;
            }

            set
            {
                this.m_EnvironmentVarDictionary = value;
            }
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets SqlStarterIni Path. 
        /// </summary>
        public string SqlStarterIni
        {
            // After ActionsOnControlFileCommand this holds either the argument's path, made
            // absolute when not rooted, or the fallback SQLStarter.ini beside the entry assembly;
            // it stays null when no CONTROLFILE= argument was given.
            get
            {
                return this.m_SqlStarterIni;
            }

            set
            {
                this.m_SqlStarterIni = value;
            }
        }

        /// <summary>
        /// Gets or sets the SQL Server Installation Mode.
        /// </summary>
        public string InstallationMode
        {
            // Holds a switch string with a leading space, either " /HIDECONSOLE /qs" or "
            // /HIDECONSOLE /q"; CommandLineValidation fills in the /q form when no argument set
            // it.
            get
            {
                return this.m_InstallationMode;
            }

            set
            {
                this.m_InstallationMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the SQL Server OP File Mode.
        /// </summary>
        public string OpFile
        {
            // Holds the text after the first colon of an /OF: argument, in upper case because
            // every argument is upper-cased before parsing.
            get
            {
                return this.m_OpFile;
            }

            set
            {
                this.m_OpFile = value;
            }
        }

        /// <summary>
        /// Gets or sets the SQLCallType.
        /// </summary>
        public int SQLCallType
        {
            // Is 0 until ActionsOnTypeConfig accepts TYPE=CONFIGURATION, which sets it to 1002; no
            // other value is assigned in this class.
            get
            {
                return this.m_nSQLCallType;
            }

            set
            {
                this.m_nSQLCallType = value;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets Current directory
        /// </summary>
        public string CurrentDirectory
        {
            // Filled by InitializeDirectoryPath from the process adapter's executable path, which
            // the class treats as a directory when it takes its parent and when GetAbsolutePath
            // checks it with IsDirectoryExists.
            get
            {
                return this.m_CurrentDirectory;
            }

            set
            {
                this.m_CurrentDirectory = value;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets SupportDir
        /// </summary>
        public string SupportDir
        {
            get
            {
                return this.m_SupportDir;
            }

            set
            {
                this.m_SupportDir = value;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets ProgramFiles
        /// </summary>
        public string ProgramFiles
        {
            get
            {
                return this.m_ProgramFiles;
            }

            set
            {
                this.m_ProgramFiles = value;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets WinDir
        /// </summary>
        public string WinDir
        {
            get
            {
                return this.m_WinDir;
            }

            set
            {
                this.m_WinDir = value;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets SysFolder
        /// </summary>
        public string SysFolder
        {
            get
            {
                return this.m_SysFolder;
            }

            set
            {
                this.m_SysFolder = value;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets SQLDir
        /// </summary>
        public string SQLDir
        {
            get
            {
                return this.m_SQLDir;
            }

            set
            {
                this.m_SQLDir = value;
            }
        }

        #endregion

        #region public properties 

        /// <summary>
        /// Gets or sets UserProfilePath
        /// </summary>
        public string UserProfilePath
        {
            get
            {
                return this.m_UserProfilePath;
            }

            set
            {
                this.m_UserProfilePath = value;
            }
        }

        #endregion

        #region public properties 

        /// <summary>
        /// Gets or sets SrcDir
        /// </summary>
        public string SrcDir
        {
            // Remains string.Empty when the executable path was null, because
            // InitializeDirectoryPath only takes the parent of a non-null path.
            get
            {
                return this.m_SrcDir;
            }

            set
            {
                this.m_SrcDir = value;
            }
        }

        #endregion

        #region public properties 

        /// <summary>
        /// Gets or sets TempControlFile
        /// </summary>
        public string TempControlFile
        {
            // Built by InitializeDirectoryPath from the windir value plus a fixed relative file
            // path, with no check that the file exists.
            get
            {
                return this.m_TempControlFile;
            }

            set
            {
                this.m_TempControlFile = value;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets RegistryKey
        /// </summary>
        public string RegistryKey
        {
            get
            {
                return this.m_RegistryKey;
            }

            set
            {
                this.m_RegistryKey = value;
            }
        }
        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets RegistryKeyWow
        /// </summary>
        public string RegistryKeyWow
        {
            get
            {
                return this.m_RegistryKeyWow;
            }

            set
            {
                this.m_RegistryKeyWow = value;
            }
        }
        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets SetUpFilePath
        /// </summary>
        public string SetUpFilePath
        {
            get
            {
                return this.m_SetUpFilePath;
            }

            set
            {
                this.m_SetUpFilePath = value;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets SetUpPath
        /// </summary>
        public string SetUpPath
        {
            get
            {
                return this.m_SetUpPath;
            }

            set
            {
                this.m_SetUpPath = value;
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets ExtractPath
        /// </summary>
        public string ExtractPath
        {
            // Rebuilt on every InitializeDirectoryPath call and ends with whatever the adapter's
            // GetGuid returns, so two calls can yield different folders.
            get
            {
                return this.m_ExtractPath;
            }

            set
            {
                this.m_ExtractPath = value;
            }
        }

        /// <summary>
        /// Gets or sets RepairMode Variable
        /// </summary>
        public bool RepairMode
        {
            // Becomes true only when a SETUPMODE=REPAIR argument is seen; nothing in the class
            // sets it back to false.
            get
            {
                return this.m_RepairMode;
            }

            set
            {
                this.m_RepairMode = value;
            }
        }

        #endregion

        #region Initialization methods
        
        /// <summary>
        /// InitializeDirectoryPath util class with directory information
        /// </summary>
        /// <param name="starterConfig">Starter Config</param>
        /// <returns>value of Return Code</returns>
        public ReturnCode InitializeDirectoryPath(StarterConfig starterConfig)
        {
            // Read first because TempControlFile and the [WindowsFolder] and [Windisk] entries
            // below are all derived from it.
            this.m_WinDir = this.m_EnvironmentVariable.GetEnvironmentVariableValue("windir");

            // Three cases choose the program-files folder: a 64-bit OS whose Options.X86 equals
            // the quoted text "TRUE", quotes included and case ignored, takes the x86 folder; a
            // 32-bit OS takes ProgramFiles; a 64-bit OS without that flag takes ProgramW6432. On a
            // 32-bit OS the && short-circuits, so Options is not read there.
            if (this.m_EnvironmentVariable.CheckIs64BitOs() && starterConfig.Options.X86 != null && starterConfig.Options.X86.Equals("\"TRUE\"", StringComparison.InvariantCultureIgnoreCase))
            {
                this.m_ProgramFiles = this.m_EnvironmentVariable.GetEnvironmentVariableValue("PROGRAMFILES(X86)");
            }
            else if (!this.m_EnvironmentVariable.CheckIs64BitOs())
            {
                this.m_ProgramFiles = this.m_EnvironmentVariable.GetEnvironmentVariableValue("ProgramFiles");
            }
            else
            {
                this.m_ProgramFiles = this.m_EnvironmentVariable.GetEnvironmentVariableValue("ProgramW6432");
            }

            this.m_Logger.LogMessage(
                Log.LogTypes.MSG_INFORMATION,
                MethodBase.GetCurrentMethod().Name,
                "ProgramFiles Path    :   " + this.m_ProgramFiles);

            // Built by plain concatenation onto the chosen program-files value, so it always ends
            // with a backslash.
            this.m_SQLDir = this.m_ProgramFiles + "\\Microsoft SQL Server\\";
            this.m_SysFolder = this.m_EnvironmentVariable.GetFolderPath(Environment.SpecialFolder.System);
            this.m_UserProfilePath = this.m_EnvironmentVariable.GetFolderPath(Environment.SpecialFolder.UserProfile);
            this.m_CurrentDirectory = this.m_ProcessManager.GetCurrentExecutablePath();
            this.m_SupportDir = this.m_FileIoAdapter.GetTempFolderPath();

            // Guards GetParentDirectory against a null executable path.
            if (this.m_CurrentDirectory != null)
            {
                this.m_SrcDir = this.m_FileIoAdapter.GetParentDirectory(this.m_CurrentDirectory);
            }

            this.m_TempControlFile = this.m_WinDir + "\\Setup\\SQLServerData\\ConfigurationFile.ini";
            // CommonApplicationData is read from the adapter here and read again for two
            // dictionary entries below, rather than cached.
            this.m_ExtractPath = this.m_EnvironmentVariable.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Siemens\\Automation\\" + this.m_EnvironmentVariable.GetGuid();

            // Maps bracketed tokens to raw folder paths; [WindowsFolder]/[Windisk] and
            // [ProgramFilesFolder]/[ProgramFilesDir] are pairs that share a value, and
            // [CommonAppData]/[AUTINSTLOG] share one too.
            this.m_EnvironmentVarDictionary = new Dictionary<string, string>
            {
                { "[WindowsFolder]", this.m_WinDir },
                { "[SystemFolder]", this.m_SysFolder },
                { "[CommonAppData]", this.m_EnvironmentVariable.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) },
                { "[AUTINSTLOG]", this.m_EnvironmentVariable.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)},
                { "[CONTROLFILEFOLDER]", this.m_CurrentDirectory },
                { "[ProgramFilesFolder]", this.m_ProgramFiles },
                { "[Windisk]", this.m_WinDir },
                { "[ProgramFilesDir]", this.m_ProgramFiles }
            };

            // The loop reads from this snapshot while writing into the original dictionary, so
            // overwriting values never touches the collection being enumerated.
            Dictionary<string, string> clonedDictionary = new Dictionary<string, string>(this.m_EnvironmentVarDictionary);

            foreach (KeyValuePair<string, string> value in clonedDictionary)
            {
                // Normalizes each value to exactly one trailing backslash: "C:\Windows\\" is
                // trimmed to "C:\Windows" and then becomes "C:\Windows\". Every value must be
                // non-null here because TrimEnd is called on it.
                this.m_EnvironmentVarDictionary[value.Key] = value.Value.TrimEnd(new char[] { '\\' });
                this.m_EnvironmentVarDictionary[value.Key] = this.m_EnvironmentVarDictionary[value.Key] + "\\";
            }

            // Added after the loop, so the machine name gets no trailing backslash; it comes
            // straight from Environment rather than from the system adapter.
            this.m_EnvironmentVarDictionary["[COMPUTERNAME]"] = Environment.MachineName;
            // Every path through this method reaches this line, so it has no failing return code.
            return ReturnCode.Success;
        }

        /// <summary>
        /// Validates in Arguments used.
        /// </summary>
        /// <param name="argList">List Ar Argument</param>
        /// <returns>Return Result of the Operation</returns>
        public ReturnCode CommandLineValidation(string[] argList)
        {
            // A null or empty argument array is the only case rejected before parsing; it logs the
            // usage text and returns Fatal.
            if (argList == null || argList.Length < 1)
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, CommandLineUsage);

                return ReturnCode.Fatal;
            }

            // Each argument is upper-cased with invariant culture before matching, so the
            // upper-case constants match any user casing. Arguments are handled left to right and
            // later ones overwrite earlier ones; for example "/QS /Q" ends with " /HIDECONSOLE
            // /q".
            foreach (string cmdLineArgument in argList.Select(cmdLineArgument => cmdLineArgument.ToUpperInvariant()))
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, cmdLineArgument);

                var returnValue = this.CheckCommandLine(cmdLineArgument);

                // Only Fatal stops the loop; an Information result from CheckCommandLine's
                // exception handler lets the remaining arguments still be processed.
                if (returnValue == ReturnCode.Fatal)
                {
                    return returnValue;
                }
            }

            // Supplies the quiet /q form when neither /Q nor /QS appeared. Success here does not
            // require a CONTROLFILE= argument, so SqlStarterIni can still be null afterwards.
            if (string.IsNullOrEmpty(this.m_InstallationMode))
            {
                this.m_InstallationMode = " /HIDECONSOLE /q";
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Checks the cmd line.
        /// </summary>
        /// <param name="commandLineArgumentMode">The cmd line arg mode.</param>
        /// <returns>Return Result of the Operation</returns>
        private ReturnCode CheckCommandLine(string commandLineArgumentMode)
        {
            try
            {
                // The branches are tested in order and the first match wins. This one is a
                // substring match, so any argument containing "/QS" anywhere is taken as the quiet
                // switch before the other tests are tried.
                if (commandLineArgumentMode.Contains(ArgQs))
                {
                    this.m_InstallationMode = " /HIDECONSOLE /qs";
                }
                else if (commandLineArgumentMode.Contains(ArgOf + ":"))
                {
                    // Splits on the first colon only, so a drive letter survives: "/OF:C:\OUT.TXT"
                    // becomes "/OF" and "C:\OUT.TXT".
                    string[] argumentArray = commandLineArgumentMode.Split(new char[] { ':' }, 2);

                    // The part before the colon must be exactly "/OF"; an argument such as
                    // "X/OF:..." passes the Contains test but is rejected as Fatal here.
                    if (argumentArray[0] != ArgOf)
                    {
                        return ReturnCode.Fatal;
                    }

                    this.m_OpFile = argumentArray[1];

                    // A missing output file is only logged; OpFile is still set and the argument
                    // counts as valid.
                    this.m_Logger.LogMessage(
                        Log.LogTypes.MSG_INFORMATION,
                        MethodBase.GetCurrentMethod().Name,
                        !this.m_FileIoAdapter.IsFileExist(this.m_OpFile) ? "*** OP File MISSING ***" : "OP File path :   " + this.m_OpFile);
                }
                else if (commandLineArgumentMode.Equals(ArgQn))
                {
                    // Unlike /QS, /Q must match the whole argument, so "/QUIET" falls through to
                    // the later branches.
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, " /HIDECONSOLE /q");

                    this.m_InstallationMode = " /HIDECONSOLE /q";
                }
                else if (commandLineArgumentMode.Contains(ArgType) && commandLineArgumentMode.Contains('='))
                {
                    // The TYPE test comes before the CONTROLFILE test, so an argument containing
                    // both words plus '=' is handled as a type argument.
                    return this.ActionsOnTypeConfig(commandLineArgumentMode);
                }
                else if (commandLineArgumentMode.Contains(ArgControlFile) && commandLineArgumentMode.Contains('='))
                {
                    return this.ActionsOnControlFileCommand(commandLineArgumentMode);
                }
                else if (commandLineArgumentMode.Equals(SetupModeRepair))
                {
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, " Explicit Repair has been set ");
                    // Of all the setup modes only REPAIR changes state; the other accepted modes
                    // below are just logged.
                    this.m_RepairMode = true;
                }
                else if (commandLineArgumentMode.Equals(SetupModeInstall) || commandLineArgumentMode.Equals(SetupModeUndef) || commandLineArgumentMode.Equals(SetupModeUpgrade) || commandLineArgumentMode.Equals(SetupModeModify) || commandLineArgumentMode.Equals(SetupModeRemove))
                {
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, commandLineArgumentMode + " has been set ");
                }
                else
                {
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, CommandLineUsage);

                    // Any argument that matches no branch makes the whole command line Fatal.
                    return ReturnCode.Fatal;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, CommandLineUsage);

                // An ArgumentOutOfRangeException from any branch is logged with the usage text but
                // returned as Information, which CommandLineValidation treats as non-fatal.
                return ReturnCode.Information;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Method to Perform actions based on the input ControlFile.
        /// </summary>
        /// <param name="commandLineArgumentMode">The CMD Line arg mode.</param>
        /// <returns>value of Return Code</returns>
        private ReturnCode ActionsOnControlFileCommand(string commandLineArgumentMode)
        {
            try
            {
                // Splits on every '=', so "CONTROLFILE=A=B" yields three parts and only "A" is
                // kept as the path.
                string[] argumentArray = commandLineArgumentMode.Split('=');

                // The path is stored before the key is checked, so the field already holds it even
                // when the check below returns Fatal.
                this.m_SqlStarterIni = argumentArray[1];

                // The key must equal CONTROLFILE exactly, case ignored; "MYCONTROLFILE=X" reaches
                // this method through the Contains test but is rejected here.
                if (!argumentArray[0].Equals(ArgControlFile, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, CommandLineUsage);

                    return ReturnCode.Fatal;
                }

                if (!this.m_FileIoAdapter.IsFilePathRooted(this.m_SqlStarterIni))
                {
                    // A relative path is resolved against the executable path; the result can be
                    // null when FrameAbsolutePath fails, which the next test covers.
                    this.m_SqlStarterIni = this.GetAbsolutePath(this.m_SqlStarterIni);
                }

                if (string.IsNullOrEmpty(this.m_SqlStarterIni) || !this.m_FileIoAdapter.IsFileExist(this.m_SqlStarterIni))
                {
                    // If the given path is empty, null or missing, it is replaced by
                    // SQLStarter.ini in the entry assembly's folder; for an assembly at
                    // D:\TOOLS\APP.EXE the cut at the last separator gives D:\TOOLS and then
                    // D:\TOOLS\SQLStarter.ini.
                    int index = Assembly.GetEntryAssembly().Location.LastIndexOf(global::System.IO.Path.DirectorySeparatorChar);

                    this.m_SqlStarterIni = Assembly.GetEntryAssembly().Location.Substring(0, index)
                                            + SqlStarterIniFile;
                }
                else
                {
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Control File path :   " + this.m_SqlStarterIni);
                }

                // Checked again after the possible fallback, so Fatal means neither the given file
                // nor the fallback exists.
                if (!this.m_FileIoAdapter.IsFileExist(this.m_SqlStarterIni))
                {
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Starter.ini not found");
                    return ReturnCode.Fatal;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, CommandLineUsage);
                return ReturnCode.Fatal;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Perform actions based on the input ControlFile.
        /// </summary>
        /// <param name="commandLineArgumentMode">The CMD LIne Arg Mode.</param>
        /// <returns>value of Return Code</returns>
        private ReturnCode ActionsOnTypeConfig(string commandLineArgumentMode)
        {
            try
            {
                // The argument arrives upper-cased, and the case-insensitive comparisons below
                // accept it either way.
                string[] argumentArray = commandLineArgumentMode.Split('=');

                // Only TYPE=CONFIGURATION is accepted; parts after a second '=' are ignored, and
                // any other key or value is Fatal.
                if (argumentArray[0].Equals(ArgType, StringComparison.InvariantCultureIgnoreCase)
                    && argumentArray[1].Equals("configuration", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.m_nSQLCallType = SqlCallTypeConfig;
                }
                else
                {
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, CommandLineUsage);

                    return ReturnCode.Fatal;
                }
            }
            catch (ArgumentException)
            {
                // This clause also catches ArgumentOutOfRangeException, a subclass of
                // ArgumentException, so such exceptions from here are turned into Fatal and never
                // reach the Information handler in CheckCommandLine.
                this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, CommandLineUsage);

                return ReturnCode.Fatal;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Converts the relative path to absolute path.
        /// </summary>
        /// <param name="relativePath">The relative path which is been given.</param>
        /// <returns>The converted absolute path.</returns>
        private string GetAbsolutePath(string relativePath)
        {
            const char Delimiter = '\\';
            // The base for relative paths is the executable path from the process adapter, not the
            // process's working directory.
            var absolutePath = this.m_ProcessManager.GetCurrentExecutablePath();

            // check whether relative path is fully qualified path.
            if (relativePath.Length > 3 && relativePath[1] == ':' && relativePath[2] == '\\' ||
                relativePath.Length > 3 && relativePath[0] == '\\' && relativePath[1] == '\\')
            {
                return relativePath;
            }

            // Leading ".." segments are only resolved when the base path is non-empty and exists
            // as a directory.
            if (!string.IsNullOrEmpty(absolutePath) && this.m_FileIoAdapter.IsDirectoryExists(absolutePath))
            {
                return this.FrameAbsolutePath(relativePath, absolutePath);
            }
            else
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Current executable path is null");
            }

            // Fallback concatenation for a missing or absent base; a null base concatenates as
            // empty, so the result starts with a backslash.
            return absolutePath + Delimiter + relativePath;
        }

        /// <summary>
        /// Converts the relative path to absolute path.
        /// </summary>
        /// <param name="relativePath">The relative path which is been given.</param>
        /// <param name="absolutePath">The absolute path which is been given.</param>
        /// <returns>To return the converted absolute path</returns>
        private string FrameAbsolutePath(string relativePath, string absolutePath)
        {
            const char Delimiter = '\\';

            try
            {
                // Counts leading "..\" segments; the loop strips each one as three characters,
                // "..\..\CFG\S.INI" giving a count of 2 and the rest "CFG\S.INI".
                int countOfUpperDirectory = 0;

                while (!(string.IsNullOrEmpty(relativePath)))
                {
                    // Substring(0, 2) throws on a one-character path, and a bare ".." throws in
                    // Substring(3, ...); both land in the catch below, which returns null.
                    string dir = relativePath.Substring(0, 2);

                    if (!(dir == ".."))
                    {
                        break;
                    }

                    countOfUpperDirectory++;
                    relativePath = relativePath.Substring(3, relativePath.Length - 3);
                }

                // The directory is tested again here, and null is returned if it no longer exists.
                if (!this.m_FileIoAdapter.IsDirectoryExists(absolutePath))
                {
                    return null;
                }

                // Climbs one parent per counted segment but stops once the path is three
                // characters or shorter, as with "C:\", so extra ".." segments past the root are
                // dropped.
                while (!(countOfUpperDirectory == 0) && absolutePath.Length > 3)
                {
                    absolutePath = this.m_FileIoAdapter.GetParentDirectory(absolutePath);
                    countOfUpperDirectory--;
                }

                // For base C:\TOOLS\BIN and "..\CFG.INI", if GetParentDirectory yields C:\TOOLS,
                // the result is C:\TOOLS\CFG.INI.
                return absolutePath + Delimiter + relativePath;
            }
            catch (ArgumentOutOfRangeException)
            {
                // Returns null instead of a path; ActionsOnControlFileCommand covers that through
                // its IsNullOrEmpty check and then uses the fallback file.
                this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Framing Absolute Path Failed -");
                return null;
            }
        }
        #endregion

        #region Parameters Validation

        /// <summary>
        /// Set SetupFilepath.
        /// </summary>
        /// <param name="starterConfig">Call Config for setup file path.</param>
        /// <returns>value of Return Code</returns>
        public ReturnCode SetSetupFilepath(StarterConfig starterConfig)
        {
            // The setup file path is required; when it is null or empty the method logs and
            // returns Fatal without touching the service-pack fields.
            if (!string.IsNullOrEmpty(starterConfig.MediaInfo.SetupFilePath))
            {
                this.m_SetUpFilePath = starterConfig.MediaInfo.SetupFilePath;
                if (!this.m_FileIoAdapter.IsFilePathRooted(this.m_SetUpFilePath))
                {
                    this.m_SetUpFilePath = this.GetAbsolutePath(this.m_SetUpFilePath);
                }
            }
            else
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "SetupFile Path Parameter is NULL in Configuration File");
                return ReturnCode.Fatal;
            }

            // The index of the last backslash equals the length of the folder part, and the
            // unpacked-media limit below is measured on it rather than on the whole path.
            int index = this.m_SetUpFilePath.LastIndexOf('\\');
            // Packed media ("1") are limited on the full path length (250) and unpacked media
            // ("0") on the folder length (134); for "0" with the last backslash at position 140
            // the method warns. Other states skip both checks. A Warning returns at once, so the
            // existence check and the service-pack fields are skipped.
            if (starterConfig.MediaInfo.SqlMediaPackedState == "1" &&
                this.m_SetUpFilePath.Length > MaxExtractPathLength)
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "SQL Server installation media on a network share or in a custom folder can cause installation failure if the total length of the path exceeds 250 and length is:" + this.m_SetUpFilePath.Length);
                return ReturnCode.Warning;
            }
            else if (starterConfig.MediaInfo.SqlMediaPackedState == "0" && index > MaxPathLength)
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "SQL Server installation media on a network share or in a custom folder can cause installation failure if the total length of the path exceeds 134 and length is:" + index);
                return ReturnCode.Warning;
            }

            // Only after the length checks pass does a missing setup file make the result Fatal.
            if (!this.m_FileIoAdapter.IsFileExist(this.m_SetUpFilePath))
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "SetUpFile path is missing in path provided by starter.ini File>>:" + this.m_SetUpFilePath);
                return ReturnCode.Fatal;
            }

            this.m_Logger.LogMessage(
                Log.LogTypes.MSG_INFORMATION,
                MethodBase.GetCurrentMethod().Name,
                "Setup File Path    :   " + this.m_SetUpFilePath);

            // Find ServicePack Path Information
            if (!string.IsNullOrEmpty(starterConfig.MediaInfo.ServicePackSetupPath))
            {
                // The service-pack path is optional; without it SetUpPath keeps its previous
                // value, string.Empty on a new instance.
                this.m_SetUpPath = starterConfig.MediaInfo.ServicePackSetupPath;
                if (!this.m_FileIoAdapter.IsFilePathRooted(this.m_SetUpPath))
                {
                    this.m_SetUpPath = this.GetAbsolutePath(this.m_SetUpPath);
                }
            }
            else
            {
                this.m_Logger.LogMessage(
                    Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Setup Parameter un-defined/NULL in Configuration File");
            }

            // Existence of the service-pack file only changes what is logged; it never changes the
            // return code.
            if (!this.m_FileIoAdapter.IsFileExist(this.m_SetUpPath))
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "*** Setup(SP) is MISSING ***");
            }
            else
            {
                this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Setup(SP) Present  :   " + this.m_SetUpPath);

                // Reuses the folder-length rule with the same 134 limit, but here an overlong
                // folder is only a logged warning and the method still returns Success.
                index = this.m_SetUpPath.LastIndexOf('\\');
                if (index > MaxPathLength)
                {
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_WARNING, MethodBase.GetCurrentMethod().Name, "SQL Server installation media on a network share or in a custom folder can cause installation failure if the total length of the path exceeds 134");
                }
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Validating Control file(starter.ini) parameters
        /// </summary>
        /// <param name="starterConfig">Starter Config</param>
        /// <returns>the ReturnCode</returns>
        public ReturnCode ValidateParameters(StarterConfig starterConfig)
        {
            try
            {
                // A missing server type is Fatal before anything else is checked.
                if (string.IsNullOrEmpty(starterConfig.MediaInfo.SqlSvrType))
                {
                    this.m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Un-defined TYPE Parameters");
                    return ReturnCode.Fatal;
                }

                // An explicit instance name wins regardless of type, and the instance ID is left
                // as configured.
                if (!string.IsNullOrEmpty(starterConfig.Options.SqlServerInstanceName))
                {
                    return ReturnCode.Success;
                }

                // A type containing EXPRESS or Standard anywhere, case ignored, gets the default
                // name MSSQLSERVER written for both name and ID into the caller's StarterConfig.
                // The two branches assign the same values.
                if (starterConfig.MediaInfo.SqlSvrType.IndexOf("EXPRESS", 0, StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    this.m_Logger.LogMessage(
                        Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Configuration File Instance Name/ID Parameter is NULL/Un-Defined so assigning DEFAULT value");

                    starterConfig.Options.SqlServerInstanceName = "MSSQLSERVER";
                    starterConfig.Options.SqlServerInstanceId = "MSSQLSERVER";
                    return ReturnCode.Success;
                }
                else if (starterConfig.MediaInfo.SqlSvrType.IndexOf("Standard", 0, StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    this.m_Logger.LogMessage(
                        Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Configuration File Instance Name/ID Parameter is NULL/Un-Defined so assigning DEFAULT value");

                    starterConfig.Options.SqlServerInstanceName = "MSSQLSERVER";
                    starterConfig.Options.SqlServerInstanceId = "MSSQLSERVER";
                    return ReturnCode.Success;
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // C# requires this derived ArgumentOutOfRangeException clause to come before the
                // ArgumentException clause below; both log the formatted exception and return
                // Fatal.
                this.m_Logger.LogMessage(
                    Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Parameters validation failed" + ExceptionInfo.GetFormattedExceptionMessage(ex));
                return ReturnCode.Fatal;
            }
            catch (ArgumentException argumentException)
            {
                this.m_Logger.LogMessage(
                    Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Parameters validation failed" + ExceptionInfo.GetFormattedExceptionMessage(argumentException));
                return ReturnCode.Fatal;
            }

            // Reached when no instance name is set and the type matches neither keyword, for
            // example "ENTERPRISE", which is Fatal.
            return ReturnCode.Fatal;
        }

        #endregion
    }
}
