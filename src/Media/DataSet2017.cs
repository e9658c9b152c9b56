/*
 * Command set whose version upgrade command adds /IAcceptRSUninstall to the base class's string;
 * every other command is inherited unchanged.
 */
using Siemens.SQLStarter.Data;

namespace Siemens.SQLStarter.Media
{
    public class DataSet2017 : DataSet
    {
        private const string RemoveRsFeature = " /IAcceptRSUninstall";

        /// <summary>
        /// Same null checks and switch order as DataSet.GetVersionUpgradeCommand, with the extra
        /// switch always placed last.
        /// </summary>
        public override string GetVersionUpgradeCommand(string installationMode, string localSysName, StarterConfig starterConfig)
        {
            if (string.IsNullOrEmpty(installationMode) || string.IsNullOrEmpty(localSysName) || starterConfig == null)
                return null;

            return
                installationMode + ActionUpgrade + IsSvcAccount + localSysName + InstanceName +
                starterConfig.Options.SqlServerInstanceName
                + IacceptSqlServerLicenseTerms + starterConfig.Options.AckSqlSvrLicenseAcceptance + InstanceId
                + starterConfig.Options.SqlServerInstanceId + X86 + starterConfig.Options.X86 + RemoveRsFeature;
        }
    }
}
