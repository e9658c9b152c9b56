namespace Siemens.SQLStarter.DataHandler
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Reflection;
    using global::System.Text;
    using Dependency.Logger;
    using Diagnostics;

    /// <summary>
    /// This class is used to read , write to INI File
    /// </summary>
    public class IniFileReaderWriter : IIniFileReaderWriter
    {
        /// <summary>
        /// HashTable to store the Section and key pair values
        /// </summary>
        private Hashtable inifilekeyPairs;
        /// <summary>
        /// Set by LoadIniFile even when the file is missing, and used as the target of the
        /// parameterless SaveParameters.
        /// </summary>
        private string iniFilePath;
        private Siemens.SQLStarter.Dependency.Logger.ILogger m_Logger;

        /// <summary>
        /// Initializes a new instance of the IniFileReaderWriter class
        /// </summary>
        public IniFileReaderWriter(Siemens.SQLStarter.Dependency.Logger.ILogger logger)
        {
            // The table is created only by LoadIniFile, so LoadIniFile must run before any lookup,
            // add or save, or those calls reach a null table.
            m_Logger = logger;
        }
        /// <summary>
        /// Load the INI file into a HashTable
        /// </summary>
        /// <param name="iniPath">Path of the file to be loaded in to the HashTable</param>
        /// <returns>
        /// Success if file loaded to Hash Table
        /// Fatal if there is an Exception
        /// </returns>
        public ReturnCode LoadIniFile(string iniPath)
        {
            TextReader tr = null;
            string line = null;
            string section = null;
            string[] keyPair = null;
            // Every load starts from a fresh table, so entries from an earlier file or added by
            // AddParameter are dropped.
            inifilekeyPairs = new Hashtable();
            iniFilePath = iniPath;

            ReturnCode returnCode = ReturnCode.Success;

            // A missing file is not an error: the table stays empty and Success is returned.
            if (File.Exists(iniPath))
            {
                try
                {
                    tr = new StreamReader(iniPath);
                    while ((line = tr.ReadLine()) != null)
                    {
                        line = line.Trim();
                        // Lines are trimmed first, so indented ';' comments and lines holding only
                        // spaces are skipped too.
                        if (line.Length == 0 || line.StartsWith(";") || line == "") continue;

                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            // Section names are stored uppercased, and lookups uppercase their
                            // arguments too, so '[Setup]' matches GetParameterValue("setup", ...).
                            // A line '[]' opens a section with an empty name.
                            section = line.Substring(1, line.Length - 2).ToUpperInvariant();
                            continue;
                        }

                        // Lines with neither a header nor '=' are ignored rather than treated as
                        // errors.
                        if (!line.Contains("=")) continue;

                        // The limit of 2 splits only at the first '=', so 'Path=a=b' gives key
                        // 'Path' and value 'a=b'.
                        keyPair = line.Split(new[] { '=' }, 2);

                        //Ignore Empty parameter names or values
                        if (string.IsNullOrEmpty(keyPair[0].Trim()) || string.IsNullOrEmpty(keyPair[1].Trim()))
                        {
                            continue;
                        }

                        if (section == null)
                        {
                            // Key lines before the first section header fall into SETUPREQUESTS.
                            section = "SETUPREQUESTS";
                        }

                        SectionPair sectionPair;
                        string value = null;

                        sectionPair.Section = section;
                        sectionPair.ParamName = keyPair[0].Trim().ToUpperInvariant();

                        // The line contains '=' and was split with a limit of 2, so there are
                        // always two parts here and value is never null.
                        if (keyPair.Length > 1)
                            value = keyPair[1].Trim();

                        // On a duplicate key in the same section the first occurrence wins and
                        // later ones are ignored; AddParameter, by contrast, replaces.
                        if (!inifilekeyPairs.Contains(sectionPair))
                            inifilekeyPairs.Add(sectionPair, value);

                    }
                }
                catch (IOException io)
                {
                    // Entries read before the failure stay in the table even though Fatal is
                    // returned.
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Couldn't load Ini file - " + iniPath + io);
                    returnCode = ReturnCode.Fatal;
                }
                catch(ArgumentException ae)
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Couldn't load Ini file - " + iniPath + ae);
                    returnCode = ReturnCode.Fatal;
                }
                finally
                {
                    // Closed in finally so the file handle is released after success and after the
                    // caught failures.
                    if (tr != null)
                        tr.Close();
                }
            }
            return returnCode;
        }

        /// <summary>
        /// Find SectionName + parameterName in the Hash Table and return the value 
        /// </summary>
        /// <param name="sectionName">Section name whose parameter has to be searched</param>
        /// <param name="parameterName">Parameter whose value has to be returned</param>
        /// <returns>empty string if the key is not found or it's matching value is null </returns>
        public string GetParameterValue(string sectionName, string parameterName)
        {
            if (string.IsNullOrEmpty(sectionName) || string.IsNullOrEmpty(parameterName))
                return string.Empty;
            SectionPair pair;
            // Uppercased to match how LoadIniFile and AddParameter store keys.
            pair.Section = sectionName.ToUpperInvariant();
            pair.ParamName = parameterName.ToUpperInvariant();
            if(inifilekeyPairs.Contains(pair))
            {
            return inifilekeyPairs[pair].ToString();
            }
            return string.Empty;

        }

        /// <summary>
        /// Returns List of parameter name and values under the given section
        /// </summary>
        /// <param name="sectionName">The name of the section to be enumerated</param>
        /// <returns>List of parameter name and values under the given section</returns>
        public List<string> EnumSection(string sectionName)
        {
            List<string> paramCollection = new List<string>();
            // Hashtable order is unspecified, so the list need not follow file order. Each entry
            // reads 'NAME=value' with NAME uppercased.
            foreach (SectionPair pair in inifilekeyPairs.Keys)
            {
                // A null sectionName throws here, unless the table is empty and the loop body
                // never runs.
                if (pair.Section == sectionName.ToUpperInvariant())
                {
                    paramCollection.Add(pair.ParamName + "=" + GetParameterValue(pair.Section, pair.ParamName));
                }
            }
            return paramCollection;
        }

        /// <summary>
        /// Add a section, parameter and value to the hashtable
        /// </summary>
        /// <param name="sectionName">Section name to be added to Hash Table</param>
        /// <param name="parameterName">Parameter name to be added to Hash Table</param>
        /// <param name="parameterValue">Value of the parameter to ne dded to Hash Table</param>
        /// <returns>
        /// 0 Success
        /// -1 if parameter value is Empty, when the parameter already exixts in the Hash Table or if the parameter Name is Empty
        /// </returns>
        public int AddParameter(string sectionName, string parameterName, string parameterValue)
        {
            // Empty values are rejected, matching LoadIniFile dropping lines with an empty value,
            // so a saved file reloads to the same entries.
            if (string.IsNullOrEmpty(parameterValue) || string.IsNullOrEmpty(sectionName) || string.IsNullOrEmpty(parameterName))
                return -1;

            SectionPair pair;
            pair.Section = sectionName.ToUpperInvariant();
            pair.ParamName = parameterName.ToUpperInvariant();

            // An existing value is replaced, so the last AddParameter for a key wins.
            if (inifilekeyPairs.ContainsKey(pair))
                inifilekeyPairs.Remove(pair);
            inifilekeyPairs.Add(pair, parameterValue);
            return 0;
        }

        /// <summary>
        /// Saves the ini file to the newFilePath specified
        /// </summary>
        /// <param name="newFilePath">File path for saving the Hash Table</param>
        /// <returns>
        /// 0 if Save is successful
        /// </returns>
        /// <exception cref="UnauthorizedAccessException">newFilePath is read only or related permissions required to create the file are not available</exception>
        /// <exception cref="IOException">newFilePath is invalid or can't be created</exception>
        /// <exception cref="ArgumentException">newFilePath is empty or in invalid format</exception>
        /// <exception cref="NotSupportedException">newFilePath is in invalid format</exception>
        /// <exception cref="SecurityException">Client doesn't have the required access permissions to the file</exception>
        public int SaveParameters(string newFilePath)
        {
            var sections = new ArrayList();
            string tmpVal = "";
            string strToSave = "";

            // Distinct sections are gathered first so each header is written once, with all its
            // keys under it.
            foreach (SectionPair pair in inifilekeyPairs.Keys)
            {
                if (!sections.Contains(pair.Section))
                    sections.Add(pair.Section);
            }

            try
            {
            foreach (string section in sections)
            {
                // Output per section, e.g. '[SETUP]\r\nKEY=value\r\n' and then a blank line. Names
                // come out uppercased; comments and the loaded file's order are not kept.
                strToSave += "[" + section + "]\r\n";
                foreach (SectionPair pair in inifilekeyPairs.Keys)
                {
                    if (pair.Section == section)
                    {
                        tmpVal = (string)inifilekeyPairs[pair];
                        // A null value writes the bare name without '='; values stored by
                        // LoadIniFile or AddParameter are never null.
                        if (tmpVal != null)
                            tmpVal = "=" + tmpVal;
                        strToSave += pair.ParamName + tmpVal + "\r\n";
                    }
                }
                strToSave += "\r\n";
            }
            // FileMode.Create truncates an existing file. Encoding.Unicode writes UTF-16 with a
            // byte order mark, which the StreamReader in LoadIniFile detects on reload.
            using (StreamWriter fileWriter = new StreamWriter(new FileStream(newFilePath, FileMode.Create, FileAccess.ReadWrite), Encoding.Unicode))
            {
                fileWriter.Write(strToSave);
            }
            }
            catch (UnauthorizedAccessException e)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Writing Parameter to file " + newFilePath + " failed - exception" + e +
                                    ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(e));
                return -1;
            }
            catch (IOException e)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Writing Parameter to file " + newFilePath + " failed - exception" + e +
                                    ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(e));
                return -1;
            }
            catch (ArgumentException e)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Writing Parameter to file " + newFilePath + " failed - exception" + e +
                                    ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(e));
                return -1;
            }
            catch (NotSupportedException e)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Writing Parameter to file " + newFilePath + " failed - exception" + e +
                                    ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(e));
                return -1;
            }
            catch (global::System.Security.SecurityException e)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                    "Writing Parameter to file " + newFilePath + " failed - exception" + e +
                                    ExceptionHandler.ExceptionInfo.GetFormattedExceptionMessage(e));
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Save the Hash Table with Section and key pair to the File Path used while creating the IniFileReaderWriter object
        /// </summary>
        /// <returns>
        /// See <see cref="SaveParameters(string)"/>
        /// </returns>

        public int SaveParameters()
        {
            // If LoadIniFile was never called the path is null; FileStream then throws
            // ArgumentNullException, which the ArgumentException handler catches, giving -1.
            return SaveParameters(iniFilePath);
        }

        /// <summary>
        /// structure to hold Ini File Key and Values
        /// </summary>
        private struct SectionPair
        {
            /// <summary>
            /// Used as the Hashtable key: the default struct Equals compares both string fields by
            /// value and GetHashCode agrees with it, so a new pair built from the same uppercased
            /// strings finds the stored entry.
            /// </summary>
            public string Section;
            public string ParamName;
        }
    }
}
