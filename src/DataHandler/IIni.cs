namespace Siemens.SQLStarter.DataHandler
{
    using global::System;
    using global::System.Collections.Generic;

    // Reading and writing *.ini files
    using Diagnostics;

    /// <summary>
    /// Ini file handling interface
    /// </summary>
    public interface IIni
    {
        /// <summary>
        /// Read the section.
        /// </summary>
        /// <param name="dataType">type of the object to deserialize to</param>
        /// <param name="starterFilePath">File path</param>
        /// <param name="index">index of the config collection item</param>
        /// <returns>object of specified type deserialized from ini file</returns>
        object ReadSection(Type dataType, string starterFilePath, int index);

        /// <summary>
        /// Reads the parameter value
        /// </summary>
        /// <param name="sectionName">Name of the section</param>
        /// <param name="parameterName">Name of the parameter</param>
        /// <param name="fileName">Fully qualified filename</param>
        /// <returns>Value of the given parameter from the given section of the given file</returns>
        string ReadParamValue(string sectionName, string parameterName, string fileName);

        /// <summary>
        /// Writes the parameter value to a file
        /// </summary>
        /// <param name="sectionName">Name of the section</param>
        /// <param name="parameterName">Name of the parameter</param>
        /// <param name="parameterValue">Value of the parameter</param>
        /// <param name="fileName">Fully qualified filename</param>
        /// <returns>Returns the number of characters written to the file</returns>
        int WriteParamValue(string sectionName, string parameterName, string parameterValue, string fileName);

        /// <summary>
        /// Writes the parameter info value.
        /// </summary>
        /// <param name="sectionName">Name of the section</param>
        /// <param name="parameterName">Name of the parameter</param>
        /// <param name="parameterValue">Value of the parameter</param>
        /// <param name="fileName">Fully qualified filename</param>
        /// <returns>Result of the info value write operation</returns>
        ReturnCode WriteParamInfoValue(string sectionName, string parameterName, string parameterValue, string fileName);

        /// <summary>
        ///  Writes the Information to the swup-opfile
        /// </summary>
        /// <param name="setupSucceeded">Succedded status of the action performed</param>
        /// <param name="errorNumber">The error number obtained following the action performed</param>
        /// <param name="errorMsg">The error message obtained following the action performed</param>
        /// <param name="rebootRequested">Whether requested for a reboot</param>
        /// <param name="opFilePath">General Request file path</param>
        /// <returns>Return code whether the writing is a success or not</returns>
        ReturnCode WriteToOpFile(int setupSucceeded, int errorNumber, string errorMsg, int rebootRequested, string opFilePath);
    }
}
