namespace Siemens.SQLStarter.DataHandler
{
    using global::System.Collections.Generic;
    using Diagnostics;

    /// <summary>
    /// Ini File handling interface
    /// </summary>
    public interface IIniFileReaderWriter
    {
        /// <summary>
        /// Reads the Ini file.
        /// </summary>
        /// <param name="iniPath">IniPath source</param>
        /// <returns>Save IniFile result</returns>
        ReturnCode LoadIniFile(string iniPath);

        /// <summary>
        /// Add Parameters to the ini file
        /// </summary>
        /// <param name="sectionName">config Section Name</param>
        /// <param name="parameterName">name of the paramter to be added</param>
        /// <param name="parameterValue">parameter value to be added</param>
        /// <returns> returns 1 when file saved with out any error</returns>
        int AddParameter(string sectionName, string parameterName, string parameterValue);

        /// <summary>
        /// Enumerate Section
        /// </summary>
        /// <param name="sectionName">Section Name</param>
        /// <returns>return list of strings</returns>
        List<string> EnumSection(string sectionName);

        /// <summary>
        /// Reads the section. And return the parameter
        /// </summary>
        /// <param name="sectionName">Name of the Section</param>
        /// <param name="parameterName">Name of the parameter</param>
        /// <returns>returns paarmeter Value</returns>
        string GetParameterValue(string sectionName, string parameterName);

        /// <summary>
        /// Save Paramter to ini file
        /// </summary>
        /// <returns>returns 1 when file saved with out any error</returns>
        int SaveParameters();
    }
}
