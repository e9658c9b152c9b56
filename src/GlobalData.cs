namespace Siemens.SQLStarter
{
    /// <summary>
    /// Contains the constants used in the sql starter
    /// </summary>
    public static class GlobalData
    {
        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_SERVER_STD_2005_SP3 = "Standard_2005_SP3";

        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_EXPRESS_2005_SP3 = "Express_2005_SP3";

        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_STD_2008_SP1 = "Standard_2008_SP1";

        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_EXPRESS_2008 = "EXPRESS_2008";

        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_EXPRESS_2008_R2 = "EXPRESS_2008_R2";

        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_STD_2008_R2 = "Standard_2008_R2";

        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_EXPRESS_2008_R2_SP1 = "EXPRESS_2008_R2_SP1";

        // 2012 Media Added
        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_STD_2012 = "Standard_2012";

        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_EXPRESS_2012 = "Express_2012";

        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_EXPRESS_2014 = "Express_2014";

        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_STD_2014 = "Standard_2014";

        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_EXPRESS_2016 = "Express_2016";

        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_STD_2016 = "Standard_2016";
        
        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_EXPRESS_2017 = "Express_2017";

        /// <summary>
        /// SQL Server Installation Type
        /// </summary>
        public const string SQL_INSTALL_TYPE_STD_2017 = "Standard_2017";

        /// <summary>
        /// Options
        /// </summary>
        public const string Options = "OPTIONS";

        /// <summary>
        /// String for Setup requests
        /// </summary>
        public const string SetupRequests = "SETUPREQUESTS";

        /// <summary>
        /// To say about Pfro
        /// </summary>
        public const string PfroMessage = "Previous program installation created pending file operations on the installation machine.";

        /// <summary>
        /// Uninstallation Success message
        /// </summary>
        public const string UninstallSuccessMessage = "Uninstallation of SQL Starter is successful";

        /// <summary>
        /// Post Install Start message
        /// </summary>
        public const string PostInstallStartMessage = "Starting Post-Install Operations";

        /// <summary>
        /// Installation Success message
        /// </summary>
        public const string SuccessfulInstallMessage = "Info: SQL Installation was successful ";

        /// <summary>
        /// Installationw ith pending file operations
        /// </summary>
        public const string SuccessfulInstallWithPfro = "Info: SQL Installation was successful with pending file";

        /// <summary>
        /// No new features to install message
        /// </summary>
        public const string NoFeatureInstalledMessage = "No features were updated during the setup execution. The requested features may not be installed or features are already at a higher patch level. Please review the summary.txt logs for further details.";

        /// <summary>
        /// Repair Mode Error Message
        /// </summary>
        public const string RepairModeErrorMessage = "Installation failed | Repair Required";

        /// <summary>
        /// Bad Return Code message
        /// </summary>
        public const string UnsuccessfulInstallationMessage = "Info: SQL Installation was not Successful";

        /// <summary>
        /// Requesting Reboot
        /// </summary>
        public const string RebootRequiredMessage = "Info: Reboot required to continue SQL Installation.";

        /// <summary>
        /// Previous version installed under WOW message
        /// </summary>
        public const string MediaPreviousVersioninWowMessage = "Previous version of SQL is installed under WOW, hence to install the instance please provide 32 bit media..";

        /// <summary>
        /// Previous version installed under Native message
        /// </summary>
        public const string MediaPreviousVersioninNativeMessage = "Previous version of SQL is installed under Native, hence to install the instance please provide 64 bit media..";

        /// <summary>
        /// Higher Version of SQL message
        /// </summary>
        public const string HigherSqlVersionMessage = "Higher version of SQL Server already installed. No need to run the installation.";

        /// <summary>
        /// Message for mismatching os with media
        /// </summary>
        public const string MediaMisMatchedMessage = "Exiting Installation as Installed OS is 32Bit and to be Installed Media is 64Bit";

        /// <summary>
        /// Message before execute installation
        /// </summary>
        public const string ExecuteInstallationMessage = "Executing Installation";

        /// <summary>
        /// Message for Null Parameters passed to Installation
        /// </summary>
        public const string NullParametersFailedInstallationMessage = "Installation failed because of invalid/NULL Setup File Path or Command Line parameters";

        /// <summary>
        /// Incompatible SQL native client version message
        /// </summary>
        public const string IncompatibleNativeClientVersion = "Incompatible version of SQL native Client is installed. Please review the summary.txt logs for further details.";

        // File Path
        /// <summary>
        /// File Path
        /// </summary>
        public const string WINCONFIGPATH = @"\Setup\SQLServerData\ConfigurationFile.ini";

        /// <summary>
        /// File Path
        /// </summary>
        public const string SUMMARYFILEPATH2014 = @"\Microsoft SQL Server\120\Setup Bootstrap\Log\Summary.txt";

        /// <summary>
        /// File Path
        /// </summary>
        public const string SUMMARYFILEPATH2016 = @"\Microsoft SQL Server\130\Setup Bootstrap\Log\Summary.txt";
        /// <summary>
        /// Like the 2014 and 2016 paths, this one starts with a backslash and only the numbered
        /// folder differs. It is meant to be appended to a base folder that has no trailing
        /// separator. For example, "C:\Program Files" plus this gives "C:\Program Files\Microsoft
        /// SQL Server\140\Setup Bootstrap\Log\Summary.txt". Path.Combine treats the leading
        /// backslash as rooted and would drop the base folder, so plain concatenation is needed.
        /// </summary>
        public const string SUMMARYFILEPATH2017 = @"\Microsoft SQL Server\140\Setup Bootstrap\Log\Summary.txt";

        /// <summary>
        /// Variable for required space
        /// </summary>
        public const int STD_2014_SP1_Clean_REQUIREDSPACE = 3271;

        /// <summary>
        /// Required space information
        /// </summary>
        public const int EXP_2014_SP1_Clean_REQUIREDSPACE = 1058;

        /// <summary>
        /// Installation exit code enum
        /// </summary>
        public enum InstallationExitCode
        {
            /// <summary>
            /// Success Exit Code
            /// </summary>
            ExitCodeSuccess = 0,

            /// <summary>
            /// Failure Exit Code
            /// </summary>
            ExitCodeFailure = -1,

            /// <summary>
            /// Success with PFRO exit code
            /// </summary>
            ExitCodeSuccessWithPendingFile = 194,

            /// <summary>
            /// Installation code for nothing installed
            /// </summary>
            ExitCodeNoFeatureInstalled = 2
        }

        /// <summary>
        /// Enum for reboot status
        /// </summary>
        public enum RebootStatus
        {
            /// <summary>
            /// RebootStatus as RebootNotRequired
            /// </summary>
            RebootNotRequired = 0,

            /// <summary>
            /// RebootRequired
            /// </summary>
            RebootRequired = 1,

            /// <summary>
            /// RebootRequest on repairOrReboot
            /// </summary>
            RebootRequestOnRepairOrReboot = 2
        }

        /// <summary>
        /// Installation result enum
        /// </summary>
        public enum InstallationResult
        {
            /// <summary>
            /// whether Setup failed
            /// </summary>
            SetupFailed = 0,

            /// <summary>
            /// whether Setup succeeded
            /// </summary>
            SetupSucceded = 1
        }

        // Reg path on Native
        /// <summary>
        /// const variable
        /// </summary>
        public const string MsRegNativeKeyPath = @"Software\Microsoft\Microsoft SQL Server\";

        // Reg path WoW64bit
        /// <summary>
        /// const variable
        /// </summary>
        public const string MsRegWowKeyPath = @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\";

        // Registry key path
        /// <summary>
        /// const variable
        /// </summary>
        public const string SiemensRegistryKeyPath = @"SOFTWARE\Siemens\SQLServerData";

        // Registry key path
        /// <summary>
        /// const variable
        /// </summary>
        public const string SiemensRegistryKeyOldPath = @"SOFTWARE\Wow6432Node\Siemens\SQLServerData";

        // Exit Code 
        /// <summary>
        /// const variable
        /// </summary>
        public const int ExitCodeIncompatibleNativeClientVersion1 = -2068052700;

        /// <summary>
        /// const variable
        /// </summary>
        public const int ExitCodeIncompatibleNativeClientVersion2 = -2068052310;
    }
}
