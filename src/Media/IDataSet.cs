namespace Siemens.SQLStarter.Media
{
    using Data;
    using Siemens.SQLStarter.Inventory;

    /// <summary>
    /// Interface that mentions the methods that are to be used to initiate the action
    /// </summary>
    public interface IDataSet
    {
        /// <summary>
        /// Produces the command to initiate the installation
        /// </summary>
        /// <param name="installationMode">quiet or gui</param>
        /// <param name="tempControlFile">ini file location</param>
        /// <returns>Scmd for installation</returns>
        string GetInstallCommand(string installationMode, string tempControlFile);

        /// <summary>
        /// Get ServicePackUpdateCommand
        /// </summary>
        /// <param name="instanceName">given instance name</param>
        /// <param name="installationMode">quiet or gui</param>
        /// <returns>Service pack update command</returns>
        string GetServicePackUpdateCommand(string instanceName, string installationMode);

        /// <summary>
        /// Get ExtractMedia Command
        /// </summary>
        /// <returns>MssqlCmd to extract sql media</returns>
        string GetExtractMediaCommand();

        /// <summary>
        /// Get UninstallCommand
        /// </summary>
        /// <param name="instanceName">instance name</param>
        /// <param name="installedEdition">installed Edition</param>
        /// <returns>Mssqlcmd of uninstall command</returns>
        string GetUninstallCommand(string instanceName, SqlMediaVersionEdition.Edition installedEdition);

        /// <summary>
        /// Get versionUpgradeCommand
        /// </summary>
        /// <param name="installationMode">installation Mode</param>
        /// <param name="localSysName">system name</param>
        /// <param name="starterConfig">starterConfig data</param>
        /// <returns>version upgrade command</returns>
        string GetVersionUpgradeCommand(string installationMode, string localSysName, StarterConfig starterConfig);

        /// <summary>
        /// Get RepairCommand
        /// </summary>
        /// <param name="instanceName">instance name</param>
        /// <param name="installationMode">installation Mode</param>
        /// <param name="repairEdition">repair Edition</param>
        /// <returns>repair command</returns>
        string GetRepairCommand(string instanceName, string installationMode, SqlMediaVersionEdition.Edition repairEdition);

        /// <summary>
        /// Get EditionUpgradeCommand
        /// </summary>
        /// <param name="installationMode">installation Mode</param>
        /// <param name="starterConfig">starterConfig data</param>
        /// <returns>edition upgrade command</returns>
        string GetEditionUpgradeCommand(string installationMode, StarterConfig starterConfig);
    }
}
