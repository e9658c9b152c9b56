namespace Siemens.SQLStarter.Diagnostics
{
    /// <summary>
    /// Result of an operation
    /// </summary>
    public enum ReturnCode
    {
        /// <summary>
        /// Operation failed
        /// </summary>
        Fatal = 0,

        /// <summary>
        /// Operation ended with a warning
        /// </summary>
        Warning = 1,

        /// <summary>
        /// Operation ended with an information
        /// </summary>
        Information = 2,

        /// <summary>
        /// Operation succeeded
        /// </summary>
        Success = 3
    }
}
