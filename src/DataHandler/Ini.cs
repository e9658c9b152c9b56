/*
 * Maps INI file content onto objects through DisplayName attributes, and writes single parameters
 * and setup results back to INI files. ReadSection takes the section name from the target type's
 * class-level DisplayName. It reads that section's raw lines through the IO adapter, turns them
 * into a key/value dictionary, and copies each value onto the property whose DisplayName matches
 * the key. The write methods and ReadParamValue instead work through the shared
 * IIniFileReaderWriter: each first calls LoadIniFile, then adds or looks up entries, then saves.
 * Failures are logged at information level and reported as null, -1 or ReturnCode.Fatal rather
 * than thrown.
 */
namespace Siemens.SQLStarter.DataHandler
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Globalization;
    using global::System.Linq;
    using global::System.Reflection;
    using Dependency.FileSystem;
    using Dependency.Logger;
    using Diagnostics;
    using ExceptionHandler;

    public class Ini : IIni
    {
        /// <summary>
        /// Section name for which ReadSection strips the numeric suffix given by
        /// repeatSectionParams from the keys.
        /// </summary>
        private const string ConfigSectionName = "Configuration";
        /// <summary>
        /// Used for file existence checks and for reading a section's raw lines in
        /// CreateDictionary.
        /// </summary>
        private readonly IIOAdapter m_FileIoAdapter;
        private readonly ILogger m_Logger;
        /// <summary>
        /// Shared by ReadParamValue and the write methods; each of them reloads it with
        /// LoadIniFile, so its table always reflects the file loaded by the most recent call.
        /// </summary>
        private IIniFileReaderWriter m_IniFileHandler;

        /// <summary>
        /// Utility to read SystemHealth.ini
        /// </summary>
        /// <param name="logger">Instance of ILogger</param>
        /// <param name="fileManager">Instance of IIOAdapter</param>
        /// <param name="iniFileHadler">Instance of IIniFileReaderWriter</param>
        public Ini(ILogger logger, IIOAdapter fileManager, IIniFileReaderWriter iniFileHadler)
        {
            m_FileIoAdapter = fileManager;
            m_Logger = logger;
            m_IniFileHandler = iniFileHadler;
        }

        /// <summary>
        /// Overwritten by every ReadSection call that gets past its input checks, so it holds the
        /// section of the latest read.
        /// </summary>
        private string DisplaySectionName { get; set; }

        #region IIni Members


        /// <summary>
        /// Reads a section from the INI file into an object of the instance of type specified 
        /// The Key name and the property names must be same for the values to be assigned
        /// </summary>
        /// <param name="dataType"> Instance of the type whose properties need to be set. should not be null</param>
        /// <param name="starterFilePath">The SystemHealth file path.</param>
        /// <param name="repeatSectionParams">The repeat section params (if the section has repeated keys by appending the numeric to the key name).</param>
        /// <returns>Object containing section's parameters</returns>
        public object ReadSection(Type dataType, string starterFilePath, int repeatSectionParams)
        {
            try
            {
                // Returns null without logging when the path is empty, the file does not exist or
                // no type is given.
                if (string.IsNullOrEmpty(starterFilePath) || !m_FileIoAdapter.IsFileExist(starterFilePath) || dataType == null)
                {
                    return null;
                }

                // First throws InvalidOperationException when the type carries no DisplayName
                // attribute; that exception is caught below, logged, and null is returned.
                var classAttributes = TypeDescriptor.GetAttributes(dataType).OfType<CustomAttributes.DisplayName>();
                DisplaySectionName = classAttributes.First().Name;

                var sectionDictionary = CreateDictionary(DisplaySectionName, starterFilePath);
                if(DisplaySectionName.Equals(ConfigSectionName))
                {
                    // Loops over a copy because entries of sectionDictionary are removed and added
                    // inside the loop, and changing a Dictionary while enumerating it throws.
                    var configSectionDictionary = new Dictionary<string, string>(sectionDictionary);
                    // Example with repeatSectionParams 2 and index "2": "SERVER2" is longer than
                    // "2", ends with it, and has 'R' before it, so it becomes "SERVER". "SERVER12"
                    // has the digit '1' before "2" and is left as it is. "SERVER" and "2" are
                    // unchanged.
                    var index = repeatSectionParams.ToString(CultureInfo.InvariantCulture);
                    foreach (var p in configSectionDictionary)
                    {
                        if(p.Key.Length > index.Length && p.Key.EndsWith(index) && !char.IsDigit(p.Key[p.Key.Length - index.Length - 1]))
                        {
                            var val = p.Value;
                            sectionDictionary.Remove(p.Key);
                            // Because the indexer overwrites, a suffixed entry replaces an
                            // unsuffixed key of the same name already in the section.
                            sectionDictionary[p.Key.Substring(0, p.Key.Length - index.Length)] = val;
                        }
                    }
                }

                return sectionDictionary == null ? null : LoadSectionParameterToObject(dataType, sectionDictionary);
            }
            catch (global::System.Runtime.InteropServices.InvalidComObjectException invalidComObjectException)
            {
                // Every handler here logs the formatted exception and returns null, so a caller
                // cannot tell a failed read from a missing file.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Failed to read Section Parameters - " + ExceptionInfo.GetFormattedExceptionMessage(invalidComObjectException));
                return null;
            }
            catch (TypeLoadException typeLoadException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Failed to read Section Parameters - " + ExceptionInfo.GetFormattedExceptionMessage(typeLoadException));
                return null;
            }
            catch (global::System.Runtime.InteropServices.COMException comException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Failed to read Section Parameters - " + ExceptionInfo.GetFormattedExceptionMessage(comException));
                return null;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Failed to read Section Parameters - " + ExceptionInfo.GetFormattedExceptionMessage(invalidOperationException));
                return null;
            }
            catch (NotSupportedException notSupportedException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Failed to read Section Parameters - " + ExceptionInfo.GetFormattedExceptionMessage(notSupportedException));
                return null;
            }
            catch (MemberAccessException memberAccessException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Failed to read Section Parameters - " + ExceptionInfo.GetFormattedExceptionMessage(memberAccessException));
                return null;
            }
        }

        /// <summary>
        /// Creates an instance of dataType and, for each dictionary entry, scans all public
        /// properties. Any property whose DisplayName matches the key, ignoring case, is set to the
        /// raw string value. Properties without a DisplayName are never set, and keys with no
        /// matching property are dropped. Returns null after logging if creation or assignment
        /// fails.
        /// </summary>
        private object LoadSectionParameterToObject(Type dataType, Dictionary<string, string> sectionDictionary)
        {
            object sectionDataList;
            try
            {
                // A type without a public parameterless constructor makes this throw
                // MissingMethodException, which is a MemberAccessException and is caught below.
                sectionDataList = Activator.CreateInstance(dataType);
                var sectionProperties = sectionDataList.GetType().GetProperties();
                foreach (var p_Section in sectionDictionary)
                {
                    foreach (var p_ExistingFields in sectionProperties)
                    {
                        var customAttributes = p_ExistingFields.GetCustomAttributes(true);
                        // Stays empty when the property has no DisplayName, and the check below
                        // then skips the property.
                        var customDisplayName = string.Empty;
                        foreach (var o in customAttributes.OfType<CustomAttributes.DisplayName>())
                        {
                            customDisplayName = o.Name;
                        }
                        if (!string.IsNullOrEmpty(customDisplayName) && customDisplayName.Equals(p_Section.Key, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The loop does not stop at the first hit, so every property sharing
                            // the display name receives the value.
                            p_ExistingFields.SetValue(sectionDataList, p_Section.Value, null);
                        }
                    }
                }
            }
            catch (TargetException targetException)
            {
                // As in ReadSection, each handler logs and returns null instead of a partly filled
                // object.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                 "Reading Section Parameters Failed -" + ExceptionInfo.GetFormattedExceptionMessage(targetException));
                return null;
            }
            catch (TargetParameterCountException targetParameterCountException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                 "Reading Section Parameters Failed -" + ExceptionInfo.GetFormattedExceptionMessage(targetParameterCountException));
                return null;
            }
            catch (MethodAccessException methodAccessException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                 "Reading Section Parameters Failed -" + ExceptionInfo.GetFormattedExceptionMessage(methodAccessException));
                return null;
            }
            catch (TargetInvocationException targetInvocationException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                 "Reading Section Parameters Failed -" + ExceptionInfo.GetFormattedExceptionMessage(targetInvocationException));
                return null;
            }
            catch (TypeLoadException typeLoadException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                 "Reading Section Parameters Failed -" + ExceptionInfo.GetFormattedExceptionMessage(typeLoadException));
                return null;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                 "Reading Section Parameters Failed -" + ExceptionInfo.GetFormattedExceptionMessage(invalidOperationException));
                return null;
            }
            catch (NotSupportedException notSupportedException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                 "Reading Section Parameters Failed -" + ExceptionInfo.GetFormattedExceptionMessage(notSupportedException));
                return null;
            }
            catch (MemberAccessException memberAccessException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                 "Reading Section Parameters Failed -" + ExceptionInfo.GetFormattedExceptionMessage(memberAccessException));
                return null;
            }
            catch (global::System.Runtime.InteropServices.InvalidComObjectException invalidComObjectException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                 "Reading Section Parameters Failed -" + ExceptionInfo.GetFormattedExceptionMessage(invalidComObjectException));
                return null;
            }
            catch (global::System.Runtime.InteropServices.COMException comException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                 "Reading Section Parameters Failed -" + ExceptionInfo.GetFormattedExceptionMessage(comException));
                return null;
            }
            return sectionDataList;
        }

        /// <summary>
        /// Builds a key/value dictionary from the raw lines the IO adapter returns for the section,
        /// and returns null when the adapter returns null. Each line is cut at its first '=', and
        /// the key and value are trimmed of spaces only. For example, "Name = a=b" gives key "Name"
        /// and value "a=b". Keys are compared case-sensitively.
        /// </summary>
        private Dictionary<string, string> CreateDictionary(string sectionName, string configFile)
        {
            try
            {
                var iniContent = m_FileIoAdapter.ReadSection(sectionName, configFile);
                if (iniContent == null)
                {
                    return null;
                }
                var sectionDictionary = new Dictionary<string, string>();
                foreach (var line in iniContent)
                {
                    var key = line.Split('=')[0];
                    var trimmedKey = key.Trim(' ');
                    // When a key appears more than once, the first occurrence is kept and later
                    // ones are skipped.
                    if (trimmedKey == null || sectionDictionary.ContainsKey(trimmedKey)) continue;
                    sectionDictionary.Add(trimmedKey, line.Split(new[] { '=' }, 2)[1].Trim(' '));
                }
                return sectionDictionary;
            }
            catch (ArgumentOutOfRangeException argumentOutOfRangeException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                 "Dictionary Creation Failed - " + ExceptionInfo.GetFormattedExceptionMessage(argumentOutOfRangeException));
                return null;
            }
            catch (ArgumentException argumentException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                 "Dictionary Creation Failed - " + ExceptionInfo.GetFormattedExceptionMessage(argumentException));
                return null;
            }
        }

        /// <summary>
        /// Reads the parameter value of the specified parameter name in the specified section
        /// </summary>
        /// <param name="sectionName">The name of the section.</param>
        /// <param name="parameterName">The name of the parameter.</param>
        /// <param name="starterFile">The SystemHealth file path eg: c:\msdia\sqlstarterfiles\prstarter.ini</param>
        /// <returns>The parameter value</returns>
        public string ReadParamValue(string sectionName, string parameterName, string starterFile)
        {
            // Logs and returns null when the file is missing or the section or parameter name is
            // empty.
            if (!m_FileIoAdapter.IsFileExist(starterFile) || string.IsNullOrEmpty(sectionName) ||
                string.IsNullOrEmpty(parameterName))
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, " Read Param's input parameter is NULL/Empty");
                return null;
            }

            // The load has to come first because the lookup searches only the table built by the
            // last LoadIniFile. The handler upper-cases both names, so the lookup ignores case.
            m_IniFileHandler.LoadIniFile(starterFile);
            return m_IniFileHandler.GetParameterValue(sectionName, parameterName);
        }


        /// <summary>
        /// Writes a paramter in the SystemHealth file
        /// </summary>
        /// <param name="sectionName">The name of the section.</param>
        /// <param name="parameterName">The name of the parameter.</param>
        /// <param name="parameterValue">The parameter value.</param>
        /// <param name="fileName">The SystemHealth File Path eg: c:\msdia\sqlstarterfiles\systemhealth.ini</param>
        /// <returns>
        /// 0 if success
        /// -1 If unsuccessful
        /// </returns>
        public int WriteParamValue(string sectionName, string parameterName, string parameterValue, string fileName)
        {
            try
            {
                // Returns -1 without logging when the file is missing or the section or parameter
                // name is empty.
                if (!m_FileIoAdapter.IsFileExist(fileName) || string.IsNullOrEmpty(sectionName) ||
                string.IsNullOrEmpty(parameterName))
                {
                    return -1;
                }
                // Only non-empty values are logged. The handler's AddParameter rejects an empty
                // value with -1, so nothing is written for it.
                if(!string.IsNullOrEmpty(parameterValue))
                {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Writing " + parameterName + "=" + parameterValue + " [" + sectionName + "] to " + fileName);
                }
                m_IniFileHandler.LoadIniFile(fileName);
                // Matches parameterName, ignoring case, against the DisplayName of each
                // Data.Option property and writes the display name in upper case. Example:
                // "server" matching a DisplayName "Server" calls AddParameter(section, "SERVER",
                // value), which yields 0. Because the query is lazy, First stops at the first
                // match, so at most one AddParameter runs. DefaultIfEmpty gives -1 when no
                // property matches.
                var sectionProperties = typeof(Data.Option).GetProperties();
                var result = (from property in sectionProperties
                              let customAttributes = property.GetCustomAttributes(true)
                              from propertyName in customAttributes
                              let customDisplayName = propertyName is CustomAttributes.DisplayName
                                                          ? ((CustomAttributes.DisplayName)(propertyName)).Name
                                                          : null
                              where parameterName.Equals(customDisplayName, StringComparison.InvariantCultureIgnoreCase)
                              select m_IniFileHandler.AddParameter(sectionName, customDisplayName.ToUpperInvariant(), parameterValue)).
                    DefaultIfEmpty(-1).First();
                // Rewrites the whole file from the loaded table even when nothing matched. The
                // table holds only what LoadIniFile kept, so lines it skipped, such as comments
                // and empty-valued keys, are not written back.
                m_IniFileHandler.SaveParameters();
                return result;
            }
            catch (ArgumentException argumentException)
            {
                // Exceptions of these three kinds are logged with the parameter and file name, and
                // the method returns -1.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Writing Parameter " + parameterName + " to file " + fileName + " failed - exception" + ExceptionInfo.GetFormattedExceptionMessage(argumentException));
                return -1;
            }
            catch(InvalidOperationException invalidOperationException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                     "Writing Parameter " + parameterName + " to file " + fileName + " failed - exception" +
                                     ExceptionInfo.GetFormattedExceptionMessage(invalidOperationException));
                return -1;
            }
            catch (TypeLoadException typeLoadException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                     "Writing Parameter " + parameterName + " to file " + fileName + " failed - exception" +
                                     ExceptionInfo.GetFormattedExceptionMessage(typeLoadException));
                return -1;
            }
        }

        /// <summary>
        /// Writes a paramter in the SystemHealth file
        /// </summary>
        /// <param name="sectionName">The name of the section.</param>
        /// <param name="parameterName">The name of the parameter.</param>
        /// <param name="parameterValue">The parameter value.</param>
        /// <param name="fileName">The SystemHealth File Path eg: c:\msdia\sqlstarterfiles\systemhealth.ini</param>
        /// <returns>
        /// Success if success
        /// Fatal If unsuccessful
        /// </returns>
        public ReturnCode WriteParamInfoValue(string sectionName, string parameterName, string parameterValue, string fileName)
        {
            // Unlike WriteParamValue, this matches parameterName against the property name rather
            // than its DisplayName, then writes under that property's DisplayName in upper case.
            // Example: "servername" matches a property ServerName whose DisplayName is "Server",
            // and the method writes SERVER=value.
            try
            {
                // Missing file or empty names give Fatal with nothing logged.
                if (!m_FileIoAdapter.IsFileExist(fileName) || string.IsNullOrEmpty(sectionName) || string.IsNullOrEmpty(parameterName))
                {
                    return ReturnCode.Fatal;
                }
                m_IniFileHandler.LoadIniFile(fileName);
                string propertyName = string.Empty;
                var sectionProperties = typeof(Data.Option).GetProperties();
                // The loop body always returns, so only the first property whose name matches is
                // handled.
                foreach (var customAttributes in from propertyInfo in sectionProperties
                                                 where propertyInfo.Name.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase)
                                                 select propertyInfo.GetCustomAttributes(true))
                {
                    foreach (var o in customAttributes.OfType<CustomAttributes.DisplayName>())
                    {
                        propertyName = o.Name;
                    }
                    // A matching property without a DisplayName has no key to write under, so the
                    // method reports Fatal.
                    if (string.IsNullOrEmpty(propertyName))
                    {
                        return ReturnCode.Fatal;
                    }
                    // An empty value writes and saves nothing, yet the method still returns
                    // Success.
                    if(!string.IsNullOrEmpty(parameterValue))
                    {
                        m_IniFileHandler.AddParameter(sectionName, propertyName.ToUpperInvariant(), parameterValue);
                        m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                            "Writing " + propertyName.ToUpperInvariant() + "=" + parameterValue + " [" + sectionName + "] to " + fileName);
                        m_IniFileHandler.SaveParameters();
                    }
                    return ReturnCode.Success;
                }
                // Reached only when no Data.Option property has the given name.
                return ReturnCode.Fatal;
            }
            catch (ArgumentException argumentException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Writing Parameter " + parameterName + " to file " + fileName + " failed - exception" + ExceptionInfo.GetFormattedExceptionMessage(argumentException));
                return ReturnCode.Fatal;
            }
        }
        /// <summary>
        /// Writes the setup status to op file.
        /// </summary>
        /// <param name="setupSucceeded">The setup succeeded.</param>
        /// <param name="errorNumber">The error number.</param>
        /// <param name="errorMsg">The error MSG.</param>
        /// <param name="rebootRequested">The reboot requested.</param>
        /// <param name="opFilePath">The op file path.</param>
        /// <returns>
        /// Success
        /// Fatal
        /// Information 
        /// </returns>
        public ReturnCode WriteToOpFile(int setupSucceeded, int errorNumber,string errorMsg, int rebootRequested, string opFilePath)
        {
            // Logged before the existence check, so the message appears even when the method goes
            // on to return Fatal.
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                   "Writing results to OPFile  :   " + opFilePath);
            try
            {

                if (!m_FileIoAdapter.IsFileExist(opFilePath))
                {
                    return ReturnCode.Fatal;
                }
                // Loads the file before adding, so the existing entries are kept and the four
                // RESULTS keys are added or replaced. An empty errorMsg makes AddParameter return
                // -1 before it removes anything, so any earlier ErrorMessage stays in the file.
                m_IniFileHandler.LoadIniFile(opFilePath);
                m_IniFileHandler.AddParameter("RESULTS", "SetupSucceeded",
                                              setupSucceeded.ToString(CultureInfo.InvariantCulture));
                m_IniFileHandler.AddParameter("RESULTS", "ErrorNumber",
                                              errorNumber.ToString(CultureInfo.InvariantCulture));
                m_IniFileHandler.AddParameter("RESULTS", "ErrorMessage", errorMsg);
                m_IniFileHandler.AddParameter("RESULTS", "RebootRequested",
                                              rebootRequested.ToString(CultureInfo.InvariantCulture));
                m_IniFileHandler.SaveParameters();
            }
            catch (FormatException)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
    "OPFile Error : Failed to Write [Results]");
                // A FormatException is reported as Information rather than Fatal, and the file is
                // not saved.
                return ReturnCode.Information;
            }
            return ReturnCode.Success;
        }


        #endregion
    }
}
