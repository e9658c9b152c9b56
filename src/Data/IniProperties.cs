/*
 * Plain data shapes for the starter ini file: each class stands for one ini section named by its
 * class-level DisplayName, and each property's DisplayName names the key it is tied to, as the
 * direct MaxCount read in StarterConfig shows. StarterConfig fills them through
 * IDataHandler.Deserialize, which finds a class by joining this namespace with a class-name
 * string, so renaming a class or moving it to another namespace breaks that lookup. Every value
 * stays as raw text, and any parsing happens in the caller. MediaInfo and Option are read once per
 * file, while RunApplication is read once per index up to MaxCount.
 */
using Siemens.SQLStarter.CustomAttributes;
using System;

namespace Siemens.SQLStarter.Data
{
    /// <summary>
    /// Read once per load, with repeat index 0, into StarterConfig.MediaInfo; the loader logs it as
    /// the [SetupRequests] section. No defaults are set here, so properties stay null until the
    /// reader fills them. If Deserialize returns null for this type, the whole load reports Fatal.
    /// </summary>
    [DisplayName(Name = "SetupRequests")]
    public class MediaInfo
    {
        [DisplayName(Name = "Type")]
        public string SqlSvrType { get; set; }
        [DisplayName(Name = "SetupFile")]
        public string SetupFilePath { get; set; }
        [DisplayName(Name = "Sp")]
        public string SqlExpressServicePackVersion { get; set; }
        [DisplayName(Name = "Setup")]
        public string ServicePackSetupPath { get; set; }
        [DisplayName(Name = "Sp_Ver")]
        public string SqlServicePackVersion { get; set; }
        [DisplayName(Name = "Packed")]
        public string SqlMediaPackedState { get; set; }
        [DisplayName(Name = "HotFix")]
        public string HotFixSetupFilePath { get; set; }
        [DisplayName(Name = "Setup64Native")]
        public string Setup64Native { get; set; }
        [DisplayName(Name = "LogFile")]
        public string LogFilePath { get; set; }
        [DisplayName(Name = "CheckSqlInstalls")]
        public string CheckSqlInstalls { get; set; }
        [DisplayName(Name = "CheckReboot")]
        public string CheckPfro { get; set; }
        [DisplayName(Name = "MsgBox_Wait")]
        public string MsgBoxWaitState { get; set; }
        [DisplayName(Name = "Use_OpFilePath")]
        public string UseOpFilePath { get; set; }
        [DisplayName(Name = "InstallSqlDirDlg")]
        public string InstallSqlDirDlg { get; set; }
        [DisplayName(Name = "LogLevel")]
        public string LogLevel {get; set;}

        [DisplayName(Name = "InstallHotFix")]
        public string InstallHotFixState { get; set; }
        [DisplayName(Name = "Use_OpFile_Instance")]
        public string UseOpFileInstance { get; set; }
        [DisplayName(Name = "UpgradeMode")]
        public string SqlUpgradeMode { get; set; }
        [DisplayName(Name = "Upgrade_Disable")]
        public string SqlUpgradeDisableState { get; set; }
        [DisplayName(Name = "DynamicInstance_KeyName")]
        public string DynamicInstanceKeyName {get; set;}
    }

    /// <summary>
    /// Read once per load into StarterConfig.Options, and a null result also makes the load report
    /// Fatal. Implementing IOption lets other code take these values through that interface. The
    /// key names mix casing, for example AGTSVCSTARTUPTYPE beside Action, so keep each Name exactly
    /// as written, because changing it changes which key the property is tied to.
    /// </summary>
    [DisplayName(Name = "OPTIONS")]
    public class Option : IOption
    {
        [DisplayName(Name = "Action")]
        public string SqlSetupAction { get; set; }

        [DisplayName(Name = "IndicateProgress")]
        public string IndicateSetupProgress { get; set; }

        [DisplayName(Name = "Features")]
        public string SqlServerFeatures { get; set; }

        [DisplayName(Name = "X86")]
        public string X86 { get; set; }

        [DisplayName(Name = "quietSimple")]
        public string SqlquietSimpleInstall { get; set; }

        [DisplayName(Name = "InstanceName")]
        public string SqlServerInstanceName { get; set; }

        [DisplayName(Name = "UpdateEnabled")]
        public string SqlUpdateEnableState { get; set; }

        [DisplayName(Name = "quiet")]
        public string SqlQuietInstall { get; set; }

        [DisplayName(Name = "SaPwd")]
        public string SqlSaAccountPwd { get; set; }

        [DisplayName(Name = "RsSvcStartupType")]
        public string ReportingSvcStartupType { get; set; }

        [DisplayName(Name = "SqlSvcAccount")]
        public string SqlSvrStartupAccount { get; set; }

        [DisplayName(Name = "SqlSysAdminAccounts")]
        public string SqlSysAdminAccounts { get; set; }

        [DisplayName(Name = "IsSvcAccount")]
        public string IntgratnSvcAccount { get; set; }

        [DisplayName(Name = "AgtSvcAccount")]
        public string SqlSvrAgtSvcAccount { get; set; }

        [DisplayName(Name = "AsSysAdminAccounts")]
        public string AnalysisSysAdminAccounts { get; set; }

        [DisplayName(Name = "RsSvcAccount")]
        public string ReportingSvcStartupAccount { get; set; }

        [DisplayName(Name = "ErrorReporting")]
        public string SqlSvrErrorReportingState { get; set; }

        [DisplayName(Name = "TCPEnabled")]
        public string TcpEnableState { get; set; }

        [DisplayName(Name = "IAcceptSqlServerLicenseTerms")]
        public string AckSqlSvrLicenseAcceptance { get; set; }

        [DisplayName(Name = "RsInstallMode")]
        public string ReportingSvcInstallMode { get; set; }

        [DisplayName(Name = "SkipRules")]
        public string SkipInstallationRules { get; set; }

        [DisplayName(Name = "BrowserSvcStartupType")]
        public string SqlBrowserSvcStartupType { get; set; }

        [DisplayName(Name = "AsSvcAccount")]
        public string AnalysisSvcAccount { get; set; }

        [DisplayName(Name = "SecurityMode")]
        public string SqlSvrSecurityMode { get; set; }

        [DisplayName(Name = "InstanceId")]
        public string SqlServerInstanceId { get; set; }

        [DisplayName(Name = "AGTSVCSTARTUPTYPE")]
        public string AutoStartService { get; set; }

        [DisplayName(Name = "SQLSVCSTARTUPTYPE")]
        public string SqlServerStartup { get; set; }

        [DisplayName(Name = "NPENABLED")]
        public string NamedPipeEnable { get; set; }

        [DisplayName(Name = "SQLCOLLATION")]
        public string SqlServerCollation { get; set; }

        [DisplayName(Name = "INSTANCEDIR")]
        public string SqlServerInstanceDir { get; set; }

        [DisplayName(Name = "INSTALLSHAREDDIR")]
        public string SqlServerInstallSharedDir { get; set; }

    }

    /// <summary>
    /// One repeated [Configuration] entry. StarterConfig reads MaxCount on its own, then
    /// deserializes this type once for each index from 1 to MaxCount. For example, MaxCount=3
    /// builds an array of three instances, read with indexes 1, 2 and 3.
    /// </summary>
    [DisplayName(Name = "Configuration")]
    public class RunApplication
    {
        /// <summary>
        /// Static, so one value is shared by every RunApplication instance rather than stored per
        /// entry. LoadParametersFromSection does not read this property and instead reads the
        /// MaxCount key itself through IIni.ReadParamValue.
        /// </summary>
        [DisplayName(Name = "MaxCount")]
        public static string SqlServerMaxCount { get; set; }

        [DisplayName(Name = "Appl")]
        public string ApplicationServerName { get; set; }

        [DisplayName(Name = "Param")]
        public string ApplicationParameters { get; set; }

        [DisplayName(Name = "WDir")]
        public string WorkingDirectory { get; set; }
    }
}
