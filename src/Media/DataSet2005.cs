/*
 * Command set for Version.Sql2005 media that replaces only the uninstall command, using
 * property-style REMOVE= syntax with /qn; all other commands come from DataSet.
 */
using Siemens.SQLStarter.Inventory;

namespace Siemens.SQLStarter.Media
{
    public class DataSet2005 : DataSet
    {
        private const string UnInstallCommandStandard = " /qn REMOVE=SQL_Engine,Analysis_Server INSTANCENAME=";
        private const string UnInstallCommandExpress = " /qn REMOVE=SQL_Engine INSTANCENAME=";

        /// <summary>
        /// As in the base class, only Standard also removes Analysis_Server.
        /// </summary>
        public override string GetUninstallCommand(string instanceName, SqlMediaVersionEdition.Edition installedEdition)
        {
            if (string.IsNullOrEmpty(instanceName))
                return null;

            if (installedEdition != SqlMediaVersionEdition.Edition.Standard)
                return UnInstallCommandExpress + instanceName;

            return UnInstallCommandStandard + instanceName;
        }
    }
}
