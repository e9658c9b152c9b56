/*
 * Builds argument strings for setup actions: install from a configuration file, service pack
 * update, media extraction, edition upgrade, uninstall, version upgrade and repair. Most switch
 * constants start with a space, so commands are built by plain concatenation onto installationMode
 * or the instance name. Methods return null when a required argument is null or empty. Subclasses
 * override edition- or version-specific commands and reuse the protected switch constants.
 */
using System;
using System.CodeDom;
using Siemens.SQLStarter.Data;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Inventory;

namespace Siemens.SQLStarter.Media
{
    public class DataSet : IDataSet
    {

        private const string ConfigurationFile = " /ConfigurationFile=";
        private const string ActionEditionUpgrade = " /ACTION=EditionUpgrade";
        private const string Features = " /FEATURES=";
        private const string IacceptSqlServerLicenseTermsTrue = " /IACCEPTSQLSERVERLICENSETERMS=True";
        private const string UnInstalCommandStandard = " /q /Action=Uninstall /FEATURES=SQLENGINE,RS,AS /INSTANCENAME=";
        private const string UnInstalCommandExpress = " /q /Action=Uninstall /FEATURES=SQLENGINE,REPLICATION /INSTANCENAME=";
        /// <summary>
        /// Unlike the other switches, this one has no leading space and ends at the colon.
        /// </summary>
        private const string ExtractionCommand = @"/q /x:";
        private const string ActionRepair = " /ACTION=Repair";

        protected const string InstanceName = " /INSTANCENAME=";
        protected const string InstanceId = " /INSTANCEID=";
        protected const string X86 = " /x86=";
        protected const string ActionUpgrade = " /ACTION=Upgrade";
        protected const string IsSvcAccount = " /ISSVCACCOUNT=";
        protected const string IacceptSqlServerLicenseTerms = " /IACCEPTSQLSERVERLICENSETERMS=";
        /// <summary>
        /// Set only by the ILogger constructor; the parameterless constructor leaves it null.
        /// </summary>
        private readonly ILogger m_Logger;

        #region Constructor

        public DataSet()
        {
        }

        public DataSet(ILogger log)
        {
            m_Logger = log;
        }

        #endregion

        #region Interface Methods

        /// <summary>
        /// Example: mode M and file F.ini give "M /ConfigurationFile=F.ini".
        /// </summary>
        public string GetInstallCommand(string installationMode, string tempControlFile)
        {
            if (string.IsNullOrEmpty(installationMode) || string.IsNullOrEmpty(tempControlFile))
                return null;

            return installationMode + ConfigurationFile + tempControlFile;
        }

        public string GetServicePackUpdateCommand(string instanceName, string installationMode)
        {
            if (string.IsNullOrEmpty(instanceName) || string.IsNullOrEmpty(installationMode))
                return null;

            return installationMode + InstanceName + instanceName + IacceptSqlServerLicenseTermsTrue;
        }

        public string GetExtractMediaCommand()
        {
            return ExtractionCommand;
        }

        /// <summary>
        /// Optional parts are appended only when non-empty, always in the order features, instance
        /// name, license acceptance, x86.
        /// </summary>
        public string GetEditionUpgradeCommand(string installationMode, StarterConfig starterConfig)
        {
            if (string.IsNullOrEmpty(installationMode) || starterConfig == null)
                return null;

            string installCmd = installationMode + ActionEditionUpgrade;

            if (!string.IsNullOrEmpty(starterConfig.Options.SqlServerFeatures))
                installCmd = installCmd + Features + starterConfig.Options.SqlServerFeatures;
            if (!string.IsNullOrEmpty(starterConfig.Options.SqlServerInstanceName))
                installCmd = installCmd + InstanceName + starterConfig.Options.SqlServerInstanceName;
            if (!string.IsNullOrEmpty(starterConfig.Options.AckSqlSvrLicenseAcceptance))
                installCmd = installCmd + IacceptSqlServerLicenseTerms + starterConfig.Options.AckSqlSvrLicenseAcceptance;
            if (!string.IsNullOrEmpty(starterConfig.Options.X86))
                installCmd = installCmd + X86 + starterConfig.Options.X86;

            return installCmd;
        }

        /// <summary>
        /// Standard removes SQLENGINE, RS and AS; every other edition gets the
        /// SQLENGINE,REPLICATION list. The command runs quietly (/q) and has no installationMode
        /// prefix.
        /// </summary>
        public virtual string GetUninstallCommand(string instanceName, SqlMediaVersionEdition.Edition installedEdition)
        {
            if (string.IsNullOrEmpty(instanceName))
                return null;
            if (installedEdition != SqlMediaVersionEdition.Edition.Standard)
                return UnInstalCommandExpress + instanceName;

            return UnInstalCommandStandard + instanceName;
        }

        /// <summary>
        /// Unlike the edition upgrade, every switch is appended even when its option value is
        /// empty, e.g. an empty X86 leaves a trailing " /x86=".
        /// </summary>
        public virtual string GetVersionUpgradeCommand(string installationMode, string localSysName, StarterConfig starterConfig)
        {
            if (string.IsNullOrEmpty(installationMode) || string.IsNullOrEmpty(localSysName) || starterConfig == null)
                return null;

            return installationMode + ActionUpgrade + IsSvcAccount + localSysName + InstanceName + starterConfig.Options.SqlServerInstanceName 
                + IacceptSqlServerLicenseTerms + starterConfig.Options.AckSqlSvrLicenseAcceptance + InstanceId
                + starterConfig.Options.SqlServerInstanceId + X86 + starterConfig.Options.X86;
        }

        /// <summary>
        /// Express omits the license acceptance switch; every other edition adds
        /// IACCEPTSQLSERVERLICENSETERMS=True.
        /// </summary>
        public virtual string GetRepairCommand(string instanceName, string installationMode, SqlMediaVersionEdition.Edition repairEdition)
        {
            if ((string.IsNullOrEmpty(instanceName) || string.IsNullOrEmpty(installationMode)))
                return null;

            if (repairEdition == SqlMediaVersionEdition.Edition.Express)
                return installationMode + ActionRepair + InstanceName + instanceName;
            
            return installationMode + ActionRepair + InstanceName + instanceName + IacceptSqlServerLicenseTermsTrue;
        }
        #endregion
    }
}
