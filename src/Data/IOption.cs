namespace Siemens.SQLStarter.Data
{
    /// <summary>
    /// Interface that exposes the Options in the starterConfig class
    /// With this attribute value type of the invoked property is passed
    /// and the value can as well be assigned.
    /// </summary>
    public interface IOption
    {
        /// <summary>
        /// Gets or sets sql setup action.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "Action")]
        string SqlSetupAction { get; set; }

        /// <summary>
        /// Gets or sets sql features.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "Features")]
        string SqlServerFeatures { get; set; }

        /// <summary>
        /// Gets or sets x86.
        /// </summary>
        string X86 { get; set; }

        /// <summary>
        /// Gets or sets sql server instance name.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "InstanceName")]
        string SqlServerInstanceName { get; set; }

        /// <summary>
        /// Gets or sets sql server instance id.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "InstanceId")]
        string SqlServerInstanceId { get; set; }

        /// <summary>
        /// Gets or sets sql update enable state.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "UpdateEnabled")]
        string SqlUpdateEnableState { get; set; }

        /// <summary>
        /// Gets or sets sql sa account pwd.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "SaPwd")]
        string SqlSaAccountPwd { get; set; }

        /// <summary>
        /// Gets or sets sql svr startup account.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "SqlSvcAccount")]
        string SqlSvrStartupAccount { get; set; }

        /// <summary>
        /// Gets or sets sql sysadmin account.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "SqlSysAdminAccounts")]
        string SqlSysAdminAccounts { get; set; }

        /// <summary>
        /// Gets or sets intgratn svc account.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "IsSvcAccount")]
        string IntgratnSvcAccount { get; set; }

        /// <summary>
        /// Gets or sets sql svr agt svc account.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "AgtSvcAccount")]
        string SqlSvrAgtSvcAccount { get; set; }

        /// <summary>
        /// Gets or sets analysis svc account.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "AsSvcAccount")]
        string AnalysisSvcAccount { get; set; }

        /// <summary>
        /// Gets or sets analysis sysadmin account.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "AsSysAdminAccounts")]
        string AnalysisSysAdminAccounts { get; set; }

        /// <summary>
        /// Gets or sets reporting svc startup account.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "RsSvcAccount")]
        string ReportingSvcStartupAccount { get; set; }

        /// <summary>
        /// Gets or sets sql svr error reporting state.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "ErrorReporting")]
        string SqlSvrErrorReportingState { get; set; }

        /// <summary>
        /// Gets or sets sql svr security mode.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "SecurityMode")]
        string SqlSvrSecurityMode { get; set; }

        /// <summary>
        /// Gets or sets tcp enable state.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "TCPEnabled")]
        string TcpEnableState { get; set; }

        /// <summary>
        /// Gets or sets ack sql svr license acceptance.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "IAcceptSqlServerLicenseTerms")]
        string AckSqlSvrLicenseAcceptance { get; set; }

        /// <summary>
        /// Gets or sets reporting svc install mode.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "RsInstallMode")]
        string ReportingSvcInstallMode { get; set; }

        /// <summary>
        /// Gets or sets sql browser svc startup type.
        /// </summary>
        [CustomAttributes.DisplayName(Name = "BrowserSvcStartupType")]
        string SqlBrowserSvcStartupType { get; set; }
    }
}
