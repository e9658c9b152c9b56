namespace Siemens.SQLStarter.Dependency.Logger
{
    using global::System.Collections.Generic;
    using Diagnostics;

    /// <summary>
    /// ILogger interface
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Gets or sets the path of the log file
        /// </summary>
        string LogFilePath { get; set; }

        /// <summary>
        ///  Gets or sets the LogHeader to be logged
        /// </summary>
        string LogHeader { get; set; }

        /// <summary>
        /// Sets the log file path.
        /// </summary>
        /// <param name="args">enumerable string value</param>
        /// <returns>result of the setting</returns>
        ReturnCode SetLogFilePath(IEnumerable<string> args);

        /// <summary>
        /// Initializes the Logger.
        /// </summary>
        /// <param name="logFilePath">LogFile Path</param>
        /// <param name="projectName">Name of the project</param>
        /// <param name="OSMajotVersion">Major version of the OS</param>
        /// <param name="loggingLevel">logging level</param>
        void Init(string logFilePath, string projectName, int OSMajotVersion, int loggingLevel);

        /// <summary>
        /// LogMessage giving more granuality
        /// </summary>
        /// <param name="nType">enum type to decide type of log message</param>
        /// <param name="funcName">Name of the function in which the error was encountered.</param>
        /// <param name="logMessage">Message to be logged</param>
        uint LogMessage(Log.LogTypes nType, string funcName, string logMessage);

        /// <summary>
        /// The log message.
        /// </summary>
        /// <param name="msgForLogFile"> message to be logged in log file</param>
        /// <param name="header">Whether to log the header</param>
        /// <returns> 1 in all cases</returns>
        uint LogMessage(string msgForLogFile, bool header);
    }
}
