namespace Siemens.SQLStarter.HelpProvider
{
    /// <summary>
    /// Constant values used by the SQL driver
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>
        /// Zero: success exit code, setup failed, no reboot
        /// </summary>
        public const int PLACEHOLDER_ZERO = 0;

        /// <summary>
        /// One: setup succeeded
        /// </summary>
        public const int PLACEHOLDER_ONE = 1;
    }
}
