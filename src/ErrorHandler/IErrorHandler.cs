namespace Siemens.SQLStarter.ErrorHandler
{
    using Data;

    /// <summary>
    /// information of exception occurred during staterup is stored.
    /// </summary>
    public interface IErrorHandler
    {
        /// <summary>
        /// Handles the exit codes returned by various sql starter operations
        /// </summary>
        /// <param name="errorCode">Error code returned from function</param>
        /// <param name="starterConfig">starter config data passed</param>
        /// <returns>error message</returns>
        string ErrorMessages(int errorCode, StarterConfig starterConfig);

        /// <summary>
        /// Picking up errors from log summary file in case of error
        /// </summary>
        /// <param name="starterConfig">star config details</param>
        /// <returns>string log message details</returns>
        string ReadMsSqlLogFile(StarterConfig starterConfig);
    }
}
