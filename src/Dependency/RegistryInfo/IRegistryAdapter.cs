namespace Siemens.SQLStarter.Dependency.RegistryInfo
{
    using global::System.Collections.Generic;

    /// <summary>
    /// registry information interface
    /// </summary>
    public interface IRegistryAdapter
    {
        /// <summary>
        ///  Reads registry.
        /// </summary>
        /// <param name="rootReg">Handle to Registry key</param>
        /// <param name="subKey">Creates or opens the specified subKey</param>
        /// <param name="regKey">Reads form registry key</param>
        /// <returns>results to regKey value.</returns>
        string CheckRegistryValue(string rootReg, string subKey, string regKey);

        /// <summary>
        /// Sets registry value.
        /// </summary>
        /// <param name="rootReg">Handle to Registry key</param>
        /// <param name="subKey">Creates or opens the specified subKey</param>
        /// <param name="regKey">registry key</param>
        /// <param name="regValue">registry value</param>
        void SetRegistryValue(string rootReg, string subKey, string regKey, string regValue);

        /// <summary>
        /// Let's obtain all SQL instances installed
        /// Call it only from x64 process to obtain all SQL instances (both x32 and x64).
        /// </summary>
        /// <param name="regKey"> registry key value </param>
        /// <returns>Dictionary of instance name along with its ID.</returns>
        Dictionary<string, string> GetSqlInstances(string regKey);

        /// <summary>
        /// Registry sub key is opened or not
        /// </summary>
        /// <param name="regKey">regKey value</param>
        /// <returns>returns true if it is successful else false</returns>
        bool RegistryOpenSubKey(string regKey);

        /// <summary>
        /// Deletes the specified registry subTree
        /// </summary>
        /// <param name="subKeyPath">sub Key Path</param>
        /// <param name="keyName">name of the key</param>
        /// <returns>returns true if it is successful else false</returns>
        bool DeleteRegistrySubTree(string subKeyPath, string keyName);

        /// <summary>
        /// Queries the registry whether the Reporting services is installed or not.
        /// </summary>
        /// <param name="instanceName">instance name of the sql product installed</param>
        /// <param name="isX86">Registry to be verified</param>
        /// <returns>returns true if installed false otherwise</returns>
        bool IsReportingServiceInstalled(string instanceName, bool isX86);
    }
}
