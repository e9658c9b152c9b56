/*
 * Writes timestamped, column-aligned lines to a text log file and decides where that file lives.
 * SetLogFilePath reads the log location from an INI file named on the command line, or from the
 * INI next to the executable, and writes a start or append banner. Init can instead set the path,
 * header text, OS version and level directly. LogMessage(type, ...) filters debug output, formats
 * the line and hands it to LogMessage(string, bool), which only appends to a file that already
 * exists. When that write returns a non-zero code, the logger switches itself to a fixed master
 * log path and retries once.
 */
using System;
using System.IO;
using Siemens.SQLStarter.Diagnostics;
using Siemens.SQLStarter.ExceptionHandler;
using System.Collections.Generic;
using System.Linq;
using Siemens.SQLStarter.Dependency.FileSystem;
using System.Text;
using System.Diagnostics;
using System.Reflection;

namespace Siemens.SQLStarter.Dependency.Logger
{
    public class Log : ILogger
    {
        /// <summary>
        /// Status meaning the write did not fail; LogMessage compares against it to decide whether
        /// to fall back to the master log.
        /// </summary>
        private const uint ERROR_SUCCESS = 0x00000000;
        /// <summary>
        /// Level value that lets MSG_DEBUG messages through LogMessage; any other level, including
        /// the default MIN_LOGGINGLEVEL, drops them.
        /// </summary>
        private const int MAX_LOGGINGLEVEL = 0;
        private const int MIN_LOGGINGLEVEL = 1;
        private const string HmiSqlServerDataFile = @"HMI_SQLServerData.txt";
        private const string HmiSqlStarterFile = @"HMI_SQLStarter.txt";
        private int m_iLoggingLevel = MIN_LOGGINGLEVEL;
        /// <summary>
        /// Column labels indexed by LogTypes value, so their order must match the enum; each is
        /// padded to 15 characters to keep the columns aligned.
        /// </summary>
        private string[] m_Prefix = { "ERROR          ", "WARNING        ", "HEADER         ", "INFORMATION    ", "TRACE          ", "DEBUG          " };
        private string m_LogFilePath = "";
        private string m_LogHeader = "SQL Starter Tool Install Log ";
        /// <summary>
        /// Filled by SetMasterLogFilePath; it becomes the active LogFilePath only through the Init
        /// call in LogMessage's fallback.
        /// </summary>
        private string m_MasterLogFilePath = string.Empty;
        /// <summary>
        /// Read by SetMasterLogFilePath to choose the master log folder; Init overwrites this
        /// default.
        /// </summary>
        private int m_OSMajorVersion = 5;
        /// <summary>
        /// Used to test for the INI file and to create the log folder; the parameterless
        /// constructor supplies a FileAdapter, the other constructor takes any replacement.
        /// </summary>
        private IFileAdapter m_FileAdapter;

        public enum LogTypes
        {
            MSG_ERROR = 0,
            MSG_WARNING = 1,
            MSG_HEADER = 2,
            MSG_INFORMATION = 3,
            MSG_TRACE = 4,
            MSG_DEBUG = 5
        }

        #region Properties
        public string LogFilePath
        {
            get { return m_LogFilePath; }
            set { m_LogFilePath = value; }
        }

        public string LogHeader
        {
            get { return m_LogHeader; }
            set { m_LogHeader = value; }
        }
        #endregion

        public Log()
        {
            m_FileAdapter = new FileAdapter();
        }

        public Log(IFileAdapter fileAdapter)
        {
            m_FileAdapter = fileAdapter;
        }

        /// <summary>
        /// Sets m_LogFilePath from the LOGFILE entry of the SETUPREQUESTS section in the INI chosen
        /// by GetIniFilePath, then writes a banner through LogHeaderMsg. Returns Success when no
        /// exception escapes; failures leave as LogFileException, either rethrown or wrapped around
        /// a SecurityException or PlatformNotSupportedException.
        /// </summary>
        public ReturnCode SetLogFilePath(IEnumerable<string> args)
        {
            ReturnCode ret;
            try
            {
                StringBuilder sbINIReadValue = new StringBuilder(255);

                string iniFilePath = GetIniFilePath(args);

                // Win32 read with an empty default, so a missing INI file or key yields an empty
                // buffer; longer values are truncated to fit the 255-character buffer.
                NativeMethods.GetPrivateProfileString("SETUPREQUESTS", "LOGFILE", "", sbINIReadValue, 255, iniFilePath);
                // Upper-cased so the folder keywords match in any case; the file name taken from
                // it is upper-cased as well.
                string logPathToParse = sbINIReadValue.ToString().ToUpperInvariant();
                if (m_FileAdapter.IsFileExist(iniFilePath) && !string.IsNullOrEmpty(logPathToParse))
                {
                    // The value is expected as a bracketed folder keyword followed by a file name,
                    // e.g. [COMMONAPPDATA]Setup.log becomes [COMMONAPPDATA]SETUP.LOG, splits at
                    // ']' into "[COMMONAPPDATA" and "SETUP.LOG", and yields the common application
                    // data folder plus \SETUP.LOG.
                    string[] ParsedFolder = logPathToParse.Split(']');
                    string fileName = ParsedFolder[1];
                    // Keywords are tested in this order; if none of them appears, m_LogFilePath
                    // keeps its previous value.
                    if (logPathToParse.Contains(@"WINDOWSFOLDER"))
                    {
                        m_LogFilePath = Environment.GetEnvironmentVariable("windir") + @"\" + fileName;
                    }
                    else if (logPathToParse.Contains(@"SYSTEMFOLDER"))
                    {
                        m_LogFilePath = Environment.SystemDirectory + @"\" + fileName;
                    }
                    else if (logPathToParse.Contains(@"COMMONAPPDATA") || logPathToParse.Contains(@"AUTINSTLOG"))
                    {
                        m_LogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + fileName;
                    }
                    // Creates the file and its folder with a start banner, or appends a date
                    // banner; LogMessage writes nothing until the file exists.
                    LogHeaderMsg("SQL Starter Logging");
                }
                else if (m_FileAdapter.IsFileExist(iniFilePath) && string.IsNullOrEmpty(logPathToParse))
                {
                    // INI present but without a LOGFILE entry: a fixed file name in the Windows
                    // folder, with a banner.
                    m_LogFilePath = Environment.GetEnvironmentVariable("windir") + @"\" + HmiSqlServerDataFile;
                    LogHeaderMsg("SQL Starter Logging");
                }
                else if (!m_FileAdapter.IsFileExist(iniFilePath))
                {
                    // Without the INI only the path is set and no banner is written, so the file
                    // is not created here and LogMessage(string, bool) skips writes until the file
                    // exists.
                    m_LogFilePath = Environment.GetEnvironmentVariable("windir") + @"\" + HmiSqlStarterFile;
                }
            }
            catch (LogFileException)
            {
                ret = ReturnCode.Fatal;
                throw;
            }
            catch (global::System.Security.SecurityException securityException)
            {
                ret = ReturnCode.Fatal;
                throw new LogFileException("Log File Creation Failed", securityException);
            }
            catch (PlatformNotSupportedException platFormNotsup)
            {
                ret = ReturnCode.Fatal;
                throw new LogFileException("Log File Creation Failed", platFormNotsup);
            }
            ret = ReturnCode.Success;
            return ret;
        }

        /// <summary>
        /// Sets the OS version first because SetMasterLogFilePath reads it. An empty logFilePath
        /// leaves LogFilePath empty and only records the master path; projectName replaces the
        /// header text used by GetLogStartHeader.
        /// </summary>
        public void Init(String logFilePath, String projectName, int osMajorVersion, int loggingLevel)
        {
            m_OSMajorVersion = osMajorVersion;
            LogFilePath = logFilePath;
            if (String.IsNullOrEmpty(logFilePath))
            {
                m_MasterLogFilePath = SetMasterLogFilePath();
            }
            m_LogHeader = projectName;
            m_iLoggingLevel = loggingLevel;
        }

        public UInt32 LogMessage(Log.LogTypes nType, string funcName, string logMessage)
        {
            UInt32 logFileStatus = ERROR_SUCCESS;
            // DEBUG passes only at MAX_LOGGINGLEVEL (0); every other type is always written. At
            // the default level 1, LogMessage(MSG_DEBUG, ...) writes nothing and returns
            // ERROR_SUCCESS.
            if ((m_iLoggingLevel == MAX_LOGGINGLEVEL && nType == Log.LogTypes.MSG_DEBUG) || nType != Log.LogTypes.MSG_DEBUG)
            {
                string consolidatedMsg = "";
                string funcNameWithFormat = "";
                // Setting the message to "NoNameFunction" if the funcName is null or empty
                if (funcName == "" || funcName == null)
                {
                    funcName = "NoNameFunction";
                }
                // Left-aligns to a minimum width of 30 and keeps longer names whole, e.g. "Init"
                // gets 26 trailing spaces.
                funcNameWithFormat = String.Format("{0,-30}", funcName);

                try
                {
                    // Builds time | prefix | function | message. The prefix is already 15 wide and
                    // the function name at least 30, so the -10 and -20 widths leave them
                    // unchanged; only a message shorter than 20 characters gets padded.
                    consolidatedMsg = GetTime() + " | " + String.Format("{0,-10}", GetPrefix(nType)) + " | " + String.Format("{0,-20}", funcNameWithFormat) + " | " + String.Format("{0,-20}", logMessage);
                }
                catch (ArgumentNullException)
                {
                    consolidatedMsg = GetTime() + " | " + GetPrefix(nType) + " | " + funcNameWithFormat + " | " + logMessage;
                }
                catch (FormatException)
                {
                    consolidatedMsg = GetTime() + " | " + GetPrefix(nType) + " | " + funcNameWithFormat + " | " + logMessage;
                } // formatting of the parameters could fail, as not all parameters might conform to required format

                // header false writes the line as-is, without banner rules.
                logFileStatus = LogMessage(consolidatedMsg, false);
                //writing to the log file failed, so the message goes to the master log file
                if (logFileStatus != ERROR_SUCCESS)
                {
                    m_MasterLogFilePath = SetMasterLogFilePath();
                    // Changes this instance for all later calls: LogFilePath becomes the master
                    // path and the header "Master Log File", while OS version and level stay the
                    // same. The returned status is still that of the first attempt.
                    Init(m_MasterLogFilePath, "Master Log File", m_OSMajorVersion, m_iLoggingLevel);
                    // The retry only writes if the master file already exists, since
                    // LogMessage(string, bool) never creates files.
                    LogMessage(consolidatedMsg, false);
                }
            }
            return logFileStatus;
        }

        /// <summary>
        /// Appends msgForLogFile to m_LogFilePath, or with header true wraps it in rule lines
        /// around a time-stamped, padded line. A missing file is not created: nothing is written
        /// and ERROR_SUCCESS is returned. Exceptions become ExceptionValues codes instead of being
        /// thrown, and the writer is closed in finally.
        /// </summary>
        public UInt32 LogMessage(string msgForLogFile, bool header)
        {
            UInt32 logFileStatus = ERROR_SUCCESS;

            StreamWriter logfile = null;
            try
            {
                FileInfo fileInfoObj = new FileInfo(m_LogFilePath);
                string fullFilePath = fileInfoObj.FullName;
                if (fileInfoObj.Exists)
                {
                    logfile = File.AppendText(fullFilePath);
                    // WriteLine on a lone "\n" adds a blank line.
                    if (msgForLogFile == "\n")
                    {
                        logfile.WriteLine(String.Format("{0}", msgForLogFile));
                    }
                    else
                    {
                        if (header)
                        {
                            logfile.WriteLine("==========================================================================================================");
                            string logHeaderWithTime = GetTime() + "  " + msgForLogFile;
                            string formattedString = string.Empty;
                            try
                            {
                                // Pads the time and text to at least 35 characters so short
                                // headers line up between the fixed "==========" borders.
                                formattedString = String.Format("{0,-35}", logHeaderWithTime);
                            }
                            catch (ArgumentNullException)
                            {
                                formattedString = logHeaderWithTime;
                            }                           
                            catch (FormatException)
                            {
                                formattedString = logHeaderWithTime;
                            }                           
                            string logHeaderAlligned = "==========                       " + formattedString + "                       ========== ";
                            logfile.WriteLine(logHeaderAlligned);
                        }
                        else
                        {
                            logfile.WriteLine(msgForLogFile);
                        }
                        if (header)
                        {
                            logfile.WriteLine("==========================================================================================================");
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Handler order matters: ArgumentNullException and EncoderFallbackException derive
                // from ArgumentException, and PathTooLongException and DirectoryNotFoundException
                // derive from IOException, so they must stay above those handlers to keep their
                // own codes.
                logFileStatus = (uint)Log.ExceptionValues.EXCEPTION_UNAUTHORIZEDACCESS;
            }
            catch (NotSupportedException)
            {
                logFileStatus = (uint)Log.ExceptionValues.EXCEPTION_NOTSUPPORTED;
            }
            catch (ArgumentNullException)
            {
                logFileStatus = (uint)Log.ExceptionValues.EXCEPTION_ARGUMENTNULL;
            }
            catch (PathTooLongException)
            {
                logFileStatus = (uint)Log.ExceptionValues.EXCEPTION_PATHTOOLONG;
            }
            catch (DirectoryNotFoundException)
            {
                logFileStatus = (uint)Log.ExceptionValues.EXCEPTION_DIRECTORYNOTFOUND;
            }
            catch (EncoderFallbackException)
            {
                logFileStatus = (uint)Log.ExceptionValues.EXCEPTION_ENCODERFALLBACK;
            }
            catch (ArgumentException)
            {
                logFileStatus = (uint)Log.ExceptionValues.EXCEPTION_ARGUMENT;
            }
            catch (FormatException)
            {
                // A FormatException sets no code; the message is written again only if the writer
                // was already opened.
                if (logfile != null)
                {
                    logfile.WriteLine(msgForLogFile);
                }
            }
            catch (ObjectDisposedException)
            {
                logFileStatus = (uint)Log.ExceptionValues.EXCEPTION_OBJECTDISPOSED;
            }
            catch (IOException)
            {
                logFileStatus = (uint)Log.ExceptionValues.EXCEPTION_IO;
            }
            finally
            {
                if (logfile != null)
                {
                    // Closing flushes the text and releases the file; every call opens the file
                    // again.
                    logfile.Close();
                }
            }
            return logFileStatus;
        }


        /// <summary>
        /// Writes the banner that opens a logging session. A missing file is created together with
        /// its folder and gets the start header (time plus m_LogHeader) and a "Created file on"
        /// date; an existing file gets an "Append file on" date block. startMessage is written only
        /// in the FormatException branch. Path and permission failures are rethrown as
        /// LogFileException.
        /// </summary>
        private void LogHeaderMsg(String startMessage)
        {
            string StartMessageToWrite = startMessage;
            StreamWriter logfile = null;
            try
            {
                FileInfo fileInfoObj = new FileInfo(m_LogFilePath);
                string fullFilePath = fileInfoObj.FullName;

                if (!fileInfoObj.Exists)
                {
                    // The folder is everything before the last separator, e.g. C:\Logs\a.txt gives
                    // C:\Logs, which the adapter creates before the StreamWriter opens the file.
                    int idx = fullFilePath.LastIndexOf(Path.DirectorySeparatorChar);
                    string filePath = fullFilePath.Substring(0, idx); //Get the folder path
                    m_FileAdapter.CreateFolder(filePath);

                    // The using block disposes the writer, so the new file is closed before any
                    // LogMessage call appends to it.
                    using (logfile = new StreamWriter(fullFilePath))
                    {
                        logfile.WriteLine("==========================================================================================================");
                        logfile.WriteLine(GetLogStartHeader());
                        logfile.WriteLine("==========================================================================================================");
                        logfile.WriteLine("==========================================================================================================");
                        logfile.WriteLine(GetFileDateMessage("Created file on"));
                        logfile.WriteLine("==========================================================================================================");
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(fullFilePath))
                    {
                        return;
                    }

                    logfile = File.AppendText(fullFilePath);

                    logfile.WriteLine("==========================================================================================================");
                    logfile.WriteLine(GetFileDateMessage("Append file on"));
                    logfile.WriteLine("==========================================================================================================");
                    logfile.Close();
                }
            }
            catch (UnauthorizedAccessException permErr)
            {
                throw new LogFileException("No permission to create/append log file", permErr);
            }
            catch (ArgumentException argEx)
            {
                throw new LogFileException("Invalid Characters in log file name path", argEx);
            }
            catch (PathTooLongException longException)
            {
                throw new LogFileException("Log File name path exceeded maximum limit ", longException);
            }
            catch (DirectoryNotFoundException notFoundEx)
            {
                throw new LogFileException("Invalid specified Log File path ", notFoundEx);
            }
            catch (NotSupportedException notSupported)
            {
                throw new LogFileException("Invalidformat of Log File path ", notSupported);
            }
            catch (FormatException)
            {
                if (logfile != null)
                {
                    logfile.WriteLine(StartMessageToWrite);
                }
            }
        }

        /// <summary>
        /// Frames the time and m_LogHeader between "==========" borders, padding the text to at
        /// least 35 characters; on a formatting exception the text is used unpadded.
        /// </summary>
        private string GetLogStartHeader()
        {
            string ret = string.Empty;
            string LogStartHeader = string.Empty;
            string formattedString = string.Empty;
            LogStartHeader = GetTime() + "  " + m_LogHeader;
            try
            {
                formattedString = String.Format("{0,-35}", LogStartHeader);
            }
            catch (ArgumentNullException)
            {
                formattedString = LogStartHeader;
            }
            catch (FormatException)
            {
                formattedString = LogStartHeader;
            }
            ret += "==========                       " + formattedString + "                       ========== ";
            return ret;
        }

        /// <summary>
        /// ToLongDateString follows the current culture; the method is static because it reads no
        /// instance state.
        /// </summary>
        private static string GetFileDateMessage(string fileAccessType)
        {
            string ret = string.Empty;
            string dateString = string.Empty;
            DateTime currentDateNTime = DateTime.Now;
            dateString = currentDateNTime.ToLongDateString();
            ret += "==========                       " + fileAccessType + " : " + dateString + "                       ========== ";
            return ret;
        }

        /// <summary>
        /// "T" is the current culture's long time pattern, so lines carry only the time of day; a
        /// formatting exception yields an empty timestamp.
        /// </summary>
        private string GetTime()
        {
            DateTime currentDateNTime = DateTime.Now;
            string timeStamp = string.Empty;
            try
            {
                timeStamp = String.Format("{0:T}", currentDateNTime);
            }
            catch (ArgumentNullException)
            {
                timeStamp = "";
            }
            catch (FormatException)
            {
                timeStamp = "";
            }
            return timeStamp;
        }

        /// <summary>
        /// MSG_ERROR is 0, so the subtraction leaves the enum value as the array index, e.g.
        /// MSG_TRACE (4) gives "TRACE          ". Only values 0 to 5 have a prefix.
        /// </summary>
        private string GetPrefix(Log.LogTypes nType)
        {
            return m_Prefix[nType - Log.LogTypes.MSG_ERROR];
        }

        /// <summary>
        /// Builds the fixed SQL_Starter.log location from m_OSMajorVersion: under ProgramData for
        /// major version 6 or above, under ALLUSERSPROFILE\Application Data otherwise. The path is
        /// only named here, not created.
        /// </summary>
        private string SetMasterLogFilePath()
        {
            string logFilePath = string.Empty;
            if (m_OSMajorVersion >= 6)//greaterthan WindowsXP
            {
                string appData = Environment.GetEnvironmentVariable(@"ProgramData");
                logFilePath = appData + @"\Siemens\automation\logfiles\SQL_Starter\SQL_Starter.log";
            }
            else //For WindowsXP
            {
                string appData = Environment.GetEnvironmentVariable(@"ALLUSERSPROFILE");
                logFilePath = appData + @"\Application Data\Siemens\SQL_Starter\SQL_Starter.log";
            }
            return logFilePath;
        }

        /// <summary>
        /// Takes the first argument of the form CONTROLFILE=path, matched without regard to case,
        /// and returns that path made absolute when the file exists. Otherwise it returns
        /// SQLStarter.ini in the entry assembly's folder, whether or not that file exists. Failures
        /// are wrapped in LogFileException.
        /// </summary>
        private string GetIniFilePath(IEnumerable<string> argList)
        {
            string derivedPath;
            try
            {
                derivedPath = string.Empty;
                // Arguments are upper-cased, so the returned path is upper-case too. Only the text
                // before the first '=' must equal CONTROLFILE: "controlFile=cfg\a.ini" matches and
                // yields CFG\A.INI, while "/controlfile=x" splits into "/CONTROLFILE" and is
                // skipped; text after a second '=' is dropped.
                foreach (string[] splitedArgument in argList.Select(cmdLineArguments => cmdLineArguments.ToUpperInvariant()).Where(cmdLineArgument => cmdLineArgument.Contains(@"CONTROLFILE") && cmdLineArgument.Contains(@"=")).Select(cmdLineArgument => cmdLineArgument.Split('=')).Where(splitStrings => splitStrings[0].Equals(@"CONTROLFILE", StringComparison.InvariantCultureIgnoreCase)))
                {
                    derivedPath = splitedArgument[1];
                    // Relative paths are resolved against the executable's folder, not the current
                    // directory.
                    if (!Path.IsPathRooted(derivedPath))
                    {
                        derivedPath = GetAbsolutePath(derivedPath);
                    }
                    break;
                }
                if (File.Exists(derivedPath) && !String.IsNullOrEmpty(derivedPath))
                {
                    return derivedPath;
                }
                //default INI file beside the executable
                string entryAssemblyPath = Assembly.GetEntryAssembly().Location;
                int idx = entryAssemblyPath.LastIndexOf(Path.DirectorySeparatorChar);
                derivedPath = entryAssemblyPath.Substring(0, idx) + @"\SQLStarter.ini";
                return derivedPath;
            }
            catch (ArgumentOutOfRangeException outOfRangeEx)
            {
                throw new LogFileException("Fetching starter.ini file failed ", outOfRangeEx);
            }
            catch (ArgumentException argEx)
            {
                throw new LogFileException("Fetching starter.ini file failed ", argEx);
            }
            catch (NotSupportedException notSupported)
            {
                throw new LogFileException("Fetching starter.ini file failed ", notSupported);
            }
            catch (global::System.ComponentModel.Win32Exception winError)
            {
                throw new LogFileException("Fetching starter.ini file failed ", winError);
            }
            catch (InvalidOperationException operationException)
            {
                throw new LogFileException("Fetching starter.ini file failed ", operationException);
            }
            catch (LogFileException)
            {
                throw;
            }
        }

        /// <summary>
        /// Resolves a relative path against the entry assembly's folder. Each leading "..\" removes
        /// three characters and moves one folder up. Example: exe in C:\App\Bin with "..\CFG\A.INI"
        /// gives count 1, remainder CFG\A.INI, folder C:\App and result C:\App\CFG\A.INI.
        /// </summary>
        private string GetAbsolutePath(string relativePath)
        {
            try
            {
                // Drive-rooted (X:\...) and UNC (\\...) paths longer than three characters are
                // already absolute and are returned unchanged.
                if ((relativePath.Length > 3 && relativePath[1] == ':' && relativePath[2] == '\\') || (relativePath.Length > 3 && relativePath[0] == '\\' && relativePath[1] == '\\'))
                {
                    return relativePath;
                }
                int countOfUpperDirectory = 0;
                while (!String.IsNullOrEmpty(relativePath))
                {
                    if (relativePath.Substring(0, 2) == "..")
                    {
                        countOfUpperDirectory++;
                        relativePath = relativePath.Substring(3, relativePath.Length - 3);
                        continue;
                    }
                    break;
                }
                int idx = Assembly.GetEntryAssembly().Location.LastIndexOf(Path.DirectorySeparatorChar);
                string filePath = Assembly.GetEntryAssembly().Location.Substring(0, idx);
                // The length check stops the climb at a drive root such as C:\; any further ".."
                // segments are ignored.
                while (countOfUpperDirectory != 0 && filePath.Length > 3)
                {
                    filePath = Directory.GetParent(filePath).FullName;
                    countOfUpperDirectory--;
                }
                return filePath + '\\' + relativePath;
            }
            catch (ArgumentOutOfRangeException outOfRangeEx)
            {
                throw new LogFileException("Framing aboslute Path failed ", outOfRangeEx);
            }
            catch (NotSupportedException notSupported)
            {
                throw new LogFileException("Framing aboslute Path failed ", notSupported);
            }
            catch (global::System.ComponentModel.Win32Exception winError)
            {
                throw new LogFileException("Framing aboslute Path failed ", winError);
            }
            catch (InvalidOperationException operationException)
            {
                throw new LogFileException("Framing aboslute Path failed ", operationException);
            }
            catch (DirectoryNotFoundException notFoundEx)
            {
                throw new LogFileException("Framing aboslute Path failed ", notFoundEx);
            }
            catch (PathTooLongException longException)
            {
                throw new LogFileException("Framing aboslute Path failed ", longException);
            }
            catch (UnauthorizedAccessException unauthorizedException)
            {
                throw new LogFileException("Framing aboslute Path failed ", unauthorizedException);
            }
        }

        /// <summary>
        /// Codes returned by LogMessage(string, bool), one per caught exception type; numbering
        /// starts at 1, so no code equals ERROR_SUCCESS.
        /// </summary>
        private enum ExceptionValues
        {
            EXCEPTION_IO = 1,
            EXCEPTION_SECUTITY,
            EXCEPTION_UNAUTHORIZEDACCESS,
            EXCEPTION_NOTSUPPORTED,
            EXCEPTION_ARGUMENTNULL,
            EXCEPTION_PATHTOOLONG,
            EXCEPTION_DIRECTORYNOTFOUND,
            EXCEPTION_ARGUMENT,
            EXCEPTION_OBJECTDISPOSED,
            EXCEPTION_ENCODERFALLBACK
        }
    }
}
