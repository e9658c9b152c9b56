namespace Siemens.SQLStarter.Dependency.Logger
{
    /// <summary>
    /// IFileAdapter interface
    /// </summary>
    public interface IFileAdapter
    {
        /// <summary>
        /// Checks whether File exists or not.
        /// </summary>
        /// <param name="fileName">Fully qualified filename</param>
        /// <returns>True if file exists else it is false</returns>
        bool IsFileExist(string fileName);

        /// <summary>
        /// Create a folder, uses default Directory.CreateDirectory
        /// </summary>
        /// <param name="directoryPath">Directory of the folder to be created</param>
        /// <returns>true if folder is created</returns>
        bool CreateFolder(string directoryPath);
    }
}
