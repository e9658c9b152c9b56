/*
 * Turns an installer exit code into readable text for an SQL Server setup run. A fixed table of
 * known codes is filled once by the constructor, and codes found there return their text directly.
 * Any other code falls through to the setup Summary.txt log. Its folder is chosen from the OS
 * bitness, the configured X86 option and the SQL Server type, and the exit message found there is
 * returned. Null comes back when the config is null, the log is absent, or no failure is recorded
 * in it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Dependency.EnvironmentVariable;
using Siemens.SQLStarter.Dependency.FileSystem;
using Siemens.SQLStarter.Data;

namespace Siemens.SQLStarter.ErrorHandler
{
    public class ErrorHandler : IErrorHandler
    {
        /// <summary>
        /// Instance state reused by every ErrorMessages call, both as the TryGetValue target and as
        /// the stored result, so each call overwrites the previous value.
        /// </summary>
        private string m_ErrorMessage;
        /// <summary>
        /// Recomputed on each ReadMsSqlLogFile call before the summary path is built from it.
        /// </summary>
        private string m_ProgramFilesPath;
        private readonly ILogger m_Logger;
        private readonly ISystemAdapter m_EnvironmentVariable;
        private readonly IIOAdapter m_FileIoManager;
        /// <summary>
        /// Keyed by exit code; Dictionary.Add throws on a repeated key, so each code can be listed
        /// only once.
        /// </summary>
        private Dictionary<int, string> errorMessageDictionary = new Dictionary<int, string>();
     
        public ErrorHandler(ILogger logger, ISystemAdapter environmentVariable, IIOAdapter fileIoManager)
        {
            m_Logger = logger;
            m_EnvironmentVariable = environmentVariable;
            m_FileIoManager = fileIoManager;
            // The table must be filled here because ErrorMessages reads it without any check of
            // its own.
            CreateErrorDictionary();
        }

        private void CreateErrorDictionary()
        {
            // These codes and texts follow the standard Windows Installer exit codes. Any code not
            // listed here, such as 1601, falls through to the log file.
            errorMessageDictionary.Add(87, "One of the parameters was invalid.");
            errorMessageDictionary.Add(1602, "User cancels installation.");
            errorMessageDictionary.Add(1603, "Fatal error occurred during installation.");
            errorMessageDictionary.Add(1608, "This is an unknown property.");
            errorMessageDictionary.Add(1612, "Installation source for this product is not available. Verify the source exists and that you can access it.");
            errorMessageDictionary.Add(1619, "Installation package could not be opened. " +
                "Verify that the package exists and is accessible, or contact the application vendor to verify that this is a valid Windows Installer package.");
            errorMessageDictionary.Add(1620, "Installation package could not be opened. Contact the application vendor to verify that this is a valid Windows Installer package.");
            errorMessageDictionary.Add(1639, "Invalid command line argument. Consult the Windows Installer SDK for detailed command-line help.");
            // 3010 is listed even though it reports success, so it returns this text instead of
            // searching the log.
            errorMessageDictionary.Add(3010, "OS restart is required to complete the installation. This message is indicative of a success. " +
                "This does not include installs where the ForceReboot action is run.");            
        }

        public string ErrorMessages(int errorCode, StarterConfig starterConfig)
        { 
            // The null check runs before the table lookup, so even a known code such as 1603 gives
            // null when the config is null.
            if(starterConfig == null) 
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_ERROR,
                  MethodBase.GetCurrentMethod().Name, "Empty/NULL starter config");
                return null; 
            }
            // On a miss, TryGetValue sets the field to null, and the log-file result below then
            // replaces it.
            if (errorMessageDictionary.TryGetValue(errorCode, out m_ErrorMessage))
            {
                return m_ErrorMessage;
            }
            m_ErrorMessage = ReadMsSqlLogFile(starterConfig);            
            return m_ErrorMessage;
        }

        public string ReadMsSqlLogFile(StarterConfig starterConfig)
        {
            // On a 32-bit OS, ProgramFiles is used. On a 64-bit OS, PROGRAMFILES(X86) is used only
            // when X86 equals "TRUE" with the quote characters included, ignoring case. Every
            // other case uses ProgramW6432.
            if (!m_EnvironmentVariable.CheckIs64BitOs())
            {
                m_ProgramFilesPath = m_EnvironmentVariable.GetEnvironmentVariableValue("ProgramFiles");
            }
            else if (m_EnvironmentVariable.CheckIs64BitOs() && starterConfig.Options.X86 != null &&
                starterConfig.Options.X86.Equals("\"TRUE\"", StringComparison.InvariantCultureIgnoreCase))
            {
                m_ProgramFilesPath = m_EnvironmentVariable.GetEnvironmentVariableValue("PROGRAMFILES(X86)");
            }
            else
            {
                m_ProgramFilesPath = m_EnvironmentVariable.GetEnvironmentVariableValue("ProgramW6432");
            }
            string summaryTxtPath = string.Empty;
            m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION,
                MethodBase.GetCurrentMethod().Name, "Program file path   :   " + m_ProgramFilesPath);
            string sqlServertype = starterConfig.MediaInfo.SqlSvrType;           
            // Each SQL Server year maps to a setup folder number: 2014 to 120, 2016 to 130 and
            // 2017 to 140, for both Express and Standard. Any other type leaves summaryTxtPath as
            // the empty string.
            if (sqlServertype.Equals("Express_2014", StringComparison.InvariantCultureIgnoreCase) ||
                sqlServertype.Equals("Standard_2014", StringComparison.InvariantCultureIgnoreCase))
            {
                summaryTxtPath = m_ProgramFilesPath + "\\Microsoft SQL Server\\120\\Setup Bootstrap\\Log\\Summary.txt";                
            }
            else if (sqlServertype.Equals("Express_2016", StringComparison.InvariantCultureIgnoreCase) ||
                sqlServertype.Equals("Standard_2016", StringComparison.InvariantCultureIgnoreCase))
            {
                summaryTxtPath = m_ProgramFilesPath + "\\Microsoft SQL Server\\130\\Setup Bootstrap\\Log\\Summary.txt";
            }
            else if (sqlServertype.Equals("Express_2017", StringComparison.InvariantCultureIgnoreCase) ||
                sqlServertype.Equals("Standard_2017", StringComparison.InvariantCultureIgnoreCase))
            {
                summaryTxtPath = m_ProgramFilesPath + "\\Microsoft SQL Server\\140\\Setup Bootstrap\\Log\\Summary.txt";
            }
            m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION,
                MethodBase.GetCurrentMethod().Name, "Summary file path   :   " + summaryTxtPath);
            if (m_FileIoManager.IsFileExist(summaryTxtPath))
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION,
                    MethodBase.GetCurrentMethod().Name, "File Found, Reading summary.txt file");
            // Uses the text the file adapter returns for the keyword "Failed" as a probe. Only a
            // non-empty result means a failure was logged and goes on to the exit lines.
            string summaryErrorText = m_FileIoManager.ReadTextFile("Failed" , summaryTxtPath);
                if (!string.IsNullOrEmpty(summaryErrorText))
                {
                    m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION,
                        MethodBase.GetCurrentMethod().Name, "Summary.txt - Failed keyword Found ");
                    // Runs only for the log entry ReplaceErrorText writes; the exit message line
                    // below is the only result carried forward.
                    ReplaceErrorText("Exit error code:", summaryTxtPath);
                    summaryErrorText = ReplaceErrorText("Exit message:", summaryTxtPath);
                    if (!string.IsNullOrEmpty(summaryErrorText))
                    {
                        // Worked example: "Exit message:    Bar" with four spaces loses both space
                        // pairs in ReplaceErrorText, giving "Exit message:Bar". It then becomes
                        // "Bar" here.
                        summaryErrorText = summaryErrorText.Replace("Exit message:", string.Empty);
                        summaryErrorText = summaryErrorText.Trim();
                    }
                    return summaryErrorText;
                }
                else
                {
                    m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION,
                        MethodBase.GetCurrentMethod().Name, "Failed, string not found in the Summary.txt");
                    // A log with no "Failed" entry counts as no error text, so the caller gets
                    // null.
                    return null;
                }
            }
            else
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION,
                  MethodBase.GetCurrentMethod().Name, "Summary.txt file not found");
            }
            // Reached only when the summary file is not found.
            return null;
        }
        /// <summary>
        /// Reads the adapter's text for the given keyword, strips double spaces and logs the
        /// outcome. It returns null when nothing is found, so callers must check the result for
        /// null or empty.
        /// </summary>
        private string ReplaceErrorText(string message, string summaryTxtPath)
        {
            string summaryErrorText = m_FileIoManager.ReadTextFile(message, summaryTxtPath);
            if (!string.IsNullOrEmpty(summaryErrorText))
            {
                // Removes non-overlapping pairs of spaces, so a run of three spaces leaves one and
                // a run of four leaves none.
                string stringValue = summaryErrorText.Replace("  ", string.Empty);
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION,
                       MethodBase.GetCurrentMethod().Name, "Summary.txt - " + stringValue);
                return stringValue;
            }
            else
            {
                m_Logger.LogMessage(Siemens.SQLStarter.Dependency.Logger.Log.LogTypes.MSG_INFORMATION,
                      MethodBase.GetCurrentMethod().Name, " Empty/NULL replaceable string or errorText not found");
                return null;
            }
        }
    }
}
