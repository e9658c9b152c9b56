namespace Siemens.SQLStarter.Dependency.EnvironmentVariable
{
    using global::System;

    /// <summary>
    /// interface for environment variable
    /// </summary>
    public interface ISystemAdapter
    {
        /// <summary>
        /// Determines whether thd Operrating System is 64 bit or not
        /// </summary>
        bool CheckIs64BitOs();

        /// <summary>
        ///  Gets the value of environment variable
        /// </summary>
        /// <param name="environmentVariable"> returns the value of environment variable</param>        
        /// <returns>returns the value of given variable</returns>
        string GetEnvironmentVariableValue(string environmentVariable);

        /// <summary>
        /// Gets the system user name.
        /// </summary>
        /// <returns> returns system user name</returns>
        string GetSystemUserName();

        /// <summary>
        /// Gets the Local Name of the System.
        /// </summary>
        /// <returns> returns System user name</returns>
        string GetLocalSystemAccountName();

        /// <summary>
        /// Gets the Path of the given System Folder
        /// </summary>
        /// <param name="systemFolderName">the special folder</param>
        /// <returns>returns full path of the folder</returns>
        string GetFolderPath(Environment.SpecialFolder systemFolderName);

        /// <summary>
        /// Gets the GUID
        /// </summary>
        /// <returns>returns GUID</returns>
        Guid GetGuid();

        /// <summary>
        /// Get the OS service pack Version
        /// </summary>
        /// <returns>returns OS version</returns>
        string GetOsServicePackVersion();
    }
}
