namespace Siemens.SQLStarter.Dependency.FileSystem
{
    using global::System.Runtime.InteropServices;
    using global::System.Text;

    /// <summary>
    /// This class handles all the untamanged methods
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Writes the entry to the private profile string.
        /// </summary>
        /// <param name="section"> Section Handle</param>
        /// <param name="key"> Key Handle</param>
        /// <param name="val"> val to be updated</param>
        /// <param name="filePath">Config Ini FilePath </param>
        /// <returns> returns nonzero if successful</returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern int WritePrivateProfileString(
        string section,
        string key,
        string val,
        string filePath);

        /// <summary>
        /// Gets the Private Profile String of the .ini file passed
        /// </summary>
        /// <param name="section"> Section to be read</param>
        /// <param name="key"> key Handle</param>
        /// <param name="def"> Default value</param>
        /// <param name="retVal"> Return Value</param>
        /// <param name="size"> Size of the file</param>
        /// <param name="filePath"> File Path</param>
        /// <returns> returns the number of characters copied to the buffer</returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern int GetPrivateProfileString(
        string section,
        string key,
        string def,
        StringBuilder retVal,
        int size,
        string filePath);

        /// <summary>
        /// Gets all keys and values of a section of the .ini file passed
        /// </summary>
        [DllImport("kernel32.dll", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern int GetPrivateProfileSection(
        string lpAppName,
        byte[] lpReturnedString,
        int nSize,
        string lpFileName);

        /// <summary>
        /// method to get Free and Total disk space
        /// </summary>
        /// <param name="lpDirectoryName">Drive name of the OS</param>
        /// <param name="lpFreeBytesAvailable">Free bytes available</param>
        /// <param name="lpTotalNumberOfBytes">Total No.of bytes</param>
        /// <param name="lpTotalNumberOfFreeBytes">Total free bytes</param>
        /// <returns>true or false</returns>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);
    }
}
