namespace Siemens.SQLStarter.Dependency.ProcessInfo
{
    /// <summary>
    /// IProcessAdapter interface
    /// </summary>
    public interface IProcessAdapter
    {
        /// <summary>
        /// Execute given Cmd.
        /// </summary>
        /// <param name="fileName">file name value</param>
        /// <param name="commandLineParams">command line param</param>
        /// <returns>process result 0 success else 1 for failure</returns>
        int ExecuteCommandLine(string fileName, string commandLineParams);

        /// <summary>
        /// Get Current Executable Path.
        /// </summary>
        /// <returns>Current Executable Path</returns>
        string GetCurrentExecutablePath();
    }
}
