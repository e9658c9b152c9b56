/*
 * Holds the parsed contents of the starter ini file and loads them in one pass.
 * LoadParametersFromSection reads the two single sections through the injected IDataHandler, then
 * reads the MaxCount key directly through IIni and deserializes that many repeated Configuration
 * entries. The results replace the objects the constructors created, so the properties reflect the
 * file only after a load has run. The parameterless constructor only creates an empty MediaInfo
 * and an empty Option.
 */
using System.Reflection;
using Siemens.SQLStarter.DataHandler;
using Siemens.SQLStarter.Diagnostics;
using Siemens.SQLStarter.ExceptionHandler;
using static Siemens.SQLStarter.Dependency.Logger.Log;
using Siemens.SQLStarter.Dependency.Logger;

namespace Siemens.SQLStarter.Data
  {
    public class StarterConfig
      {
          #region Constants

          /// <summary>
          /// Repeat index passed for the single sections. It is also the array size used when
          /// MaxCount is missing or not a number, which gives an empty RunApplication array.
          /// </summary>
          private const int noRepeatParam = 0;

          #endregion Constants

          #region Private Members

          private ILogger m_Logger;
          private IIni m_Ini;
          private MediaInfo m_MediaInfo;
          private RunApplication[] m_RunApplication;
          private Option m_Options;
          private IDataHandler m_DataHandler;

          #endregion Private Members

          #region public props

          public MediaInfo MediaInfo { get { return m_MediaInfo; } set { m_MediaInfo = value; } }

          public RunApplication[] RunApplication { get { return m_RunApplication; } set { m_RunApplication = value; } }

          public Option Options { get { return m_Options; } set { m_Options = value; } }

          public IDataHandler DataHandler { get { return m_DataHandler; } set { m_DataHandler = value; } }

          #endregion public props

          public StarterConfig()
            {
                m_MediaInfo = new MediaInfo();
                m_Options = new Option();
            }

          public StarterConfig(IDataHandler dataHandler, ILogger logger, IIni ini)
            {
                m_DataHandler = dataHandler;
                m_MediaInfo = new MediaInfo();
                m_Options = new Option();
                m_Logger = logger;
                m_Ini = ini;
            }

          /// <summary>
          /// Loads instance and paramters into current starter
          /// </summary>
          /// <param name="starterIniFilePath">Starter ini file path</param>
          public ReturnCode LoadParametersFromSection(string starterIniFilePath)
            {
                // Starts as Fatal and turns to Success only when both single sections come back
                // non-null.
                var readReturnCode = ReturnCode.Fatal;
                if (string.IsNullOrEmpty(starterIniFilePath))
                  {
                      m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Starter Ini File path is NULL/Empty");
                      readReturnCode = ReturnCode.Fatal;
                  }
                else if (m_DataHandler != null)
                  {
                      m_Logger.LogMessage(LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Reading [SetupRequests] Section ");
                      // Replaces the constructor's empty object, and Deserialize returns null on
                      // failure, so after a failed read this property is null, not empty.
                      m_MediaInfo = m_DataHandler.Deserialize<MediaInfo>("MediaInfo", starterIniFilePath, noRepeatParam);
                      m_Logger.LogMessage(LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Reading [OPTION] Section ");
                      m_Options = m_DataHandler.Deserialize<Option>("Option", starterIniFilePath, noRepeatParam);
                      m_Logger.LogMessage(LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Reading [Configuration] Section ");
                      var maxCountParam = m_Ini.ReadParamValue("Configuration", "MaxCount", starterIniFilePath);
                      int maxCount;
                      // Example: "3" parses to 3 entries, while a missing key or text such as
                      // "abc" fails to parse and falls back to 0 entries.
                      var tryParseResult = int.TryParse(maxCountParam, out maxCount);
                      if (!tryParseResult)
                        {
                            m_Logger.LogMessage(LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "MaxCount is not found in Starter.ini");
                            maxCount = noRepeatParam;
                        }

                      m_RunApplication = new RunApplication[maxCount];
                      for (var sectionCount = 0; sectionCount < maxCount; sectionCount++)
                        {
                            // Indexes run from 1 to maxCount, unlike the 0 used for the single
                            // sections. An entry that fails to read is stored as null and does not
                            // change the return code.
                            m_RunApplication[sectionCount] = m_DataHandler.Deserialize<RunApplication>(
                                "RunApplication", starterIniFilePath, repeatSectionParam: sectionCount + 1);
                        }

                      // RunApplication entries are not checked, so Success can come with null
                      // entries or an empty array.
                      if (m_MediaInfo != null && m_Options != null)
                            readReturnCode = ReturnCode.Success;
                  }
                else
                  {
                      m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Empty/Null Data handler");
                      readReturnCode = ReturnCode.Fatal;
                  }
                return readReturnCode;
            }
      }
  }
