namespace Siemens.SQLStarter.Dependency.FileSystem
{
    using global::System.IO;
    using global::System.Collections.Generic;
    using Diagnostics;

    /// <summary>
    /// The interface IIOAdapter
    /// </summary>
    public interface IIOAdapter
    {
        /// <summary>
        /// Read all content in a section of ConfigIini
        /// </summary>
        /// <param name="sectionName">Name of the section to be read</param>
        /// <param name="fileName">configIni path</param>
        /// <returns>List of section contents</returns>
        List<string> ReadSection(string sectionName, string fileName);

        /// <summary>
        /// Delete a file.
        /// </summary>
        /// <param name="filePath">Fully qualified filename</param>
        /// <returns>ReturnCode</returns>
        ReturnCode DeleteFile(string filePath);

        /// <summary>
        /// Deletes the folder
        /// </summary>
        /// <param name="folderPath">folder path value</param>
        /// <returns>ReturnCode</returns>
        ReturnCode DeleteFolder(string folderPath);

        /// <summary>
        /// File exists or not.
        /// </summary>
        /// <param name="fileName">Fully qualified filename</param>
        /// <returns>True if file exists else it is false</returns>
        bool IsFileExist(string fileName);

        /// <summary>
        /// Read the file at the given listedPath
        /// </summary>
        /// <param name="text">status summary file path</param>
        /// <param name="summaryTxtFilePath">summary file path</param>
        /// <returns>content of the summary file</returns>
        string ReadTextFile(string text, string summaryTxtFilePath);

        /// <summary>
        /// Determines whether the specified path is a full path.
        /// </summary>
        /// <param name="fileName">config ini path</param>
        /// <returns>true if file path is rooted</returns>
        bool IsFilePathRooted(string fileName);

        /// <summary>
        /// Determines whether the specified Directory exists.
        /// </summary>
        /// <param name="directoryPath">The Directory path.</param>
        /// <returns>return true if path exists</returns>
        bool IsDirectoryExists(string directoryPath);

        /// <summary>
        /// Gets the parent directory based on the connfig.ini file path
        /// </summary>
        /// <param name="directoryPath">config.ini file path</param>
        /// <returns>Parent Directory</returns>
        string GetParentDirectory(string directoryPath);

        /// <summary>
        /// Return all directories.
        /// </summary>
        /// <param name="directoryPath">directory path</param>
        /// <param name="pattern">search pattern</param>
        /// <param name="searchOption">Search Option</param>
        /// <returns>Gets all the Directories</returns>
        string[] GetAllDirectories(string directoryPath, string pattern, SearchOption searchOption);

        /// <summary>
        /// Gets the count of all the files
        /// </summary>
        /// <param name="path">file path</param>
        /// <returns>count of sql media files</returns>
        string[] GetAllFiles(string path);

        /// <summary>
        /// Gets the count of all the files
        /// </summary>
        /// <param name="path">file path</param>
        /// <param name="searchPattern">The search pattern</param>
        /// <returns>count of sql media files</returns>
        string[] GetAllFilesWithSearchPattern(string path, string searchPattern);

        /// <summary>
        /// Create a folder.
        /// </summary>
        /// <param name="directoryPath">Directory of the folder to be created</param>
        /// <returns>ReturnCode</returns>
        ReturnCode CreateFolder(string directoryPath);

        /// <summary>
        /// Creates the file and write.
        /// </summary>
        /// <param name="filePath">filepath</param>
        /// <param name="fileContent">Content of the File specified</param>
        /// <returns>whether the call was success or not</returns>
        ReturnCode CreateFileAndWrite(string filePath, string fileContent);

        /// <summary>
        /// Copies the file present in the source path to the destination
        /// </summary>
        /// <param name="sourceFilePath">source file path</param>
        /// <param name="destinationFilePath">target file path</param>
        /// <returns>whether the call was success or not</returns>
        ReturnCode CopyFile(string sourceFilePath, string destinationFilePath);

        /// <summary>
        /// Removes the Read only Attribute of the ConfigIni
        /// </summary>
        /// <param name="filePath">configIni path</param>
        /// <returns>returnCode</returns>
        ReturnCode RemoveReadOnlyAttributeOfFile(string filePath);

        /// <summary>
        /// Checks whether the media drive exists or not
        /// </summary>
        /// <returns>return true if the path exists else returns false</returns>
        bool CheckCdDvdDriveExist();

        /// <summary>
        /// Returns the logical drive contained in the machine
        /// </summary>
        /// <returns> Gets the logical drives</returns>
        IEnumerable<string> GetLogicalDrives();

        /// <summary>
        /// Gets the Temp Folder Path.
        /// </summary>
        /// <returns>Returns the path of Temporary folder based on the runner mode</returns>
        string GetTempFolderPath();
    }
}
