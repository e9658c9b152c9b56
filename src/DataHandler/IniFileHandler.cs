/*
 * Implements IDataHandler over an IIni reader. It turns a class name into a type in the Data
 * namespace, asks IIni.ReadSection to build an instance of it from the given file and repeat
 * index, and casts the result to the requested type. The exception types it catches are logged
 * rather than thrown, and the caller then gets default(T), which is null for the section classes.
 */
using System;
using System.Reflection;
using static Siemens.SQLStarter.Dependency.Logger.Log;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Diagnostics;
using Siemens.SQLStarter.ExceptionHandler;

namespace Siemens.SQLStarter.DataHandler
  {
    public class IniFileHandler : IDataHandler
      {
          private IIni m_Ini;
          private ILogger m_Logger;

          public IniFileHandler(ILogger logger, IIni iniFile)
            {
                m_Ini = iniFile;
                m_Logger = logger;
            }

          /// <summary>
          /// This method returns data from the ini file in the ini section
          /// </summary>
          /// <typeparam name="T">The type of data that is needed</typeparam>
          /// <param name="className">Name of section class from which data to be deserilaized</param>
          /// <param name="configfilePath">Starter ini file path</param>
          /// <param name="repeatSectionParam">NUmber of repeated section/parameter </param>
          /// <returns>Section to be deserilaized</returns>
          public T Deserialize<T>(string className, string configfilePath, int repeatSectionParam)
            {
                object section = null;
                try
                  {
                      if (!string.IsNullOrEmpty(configfilePath))
                        {
                            // Type.GetType with a name that is not assembly-qualified searches
                            // only the calling assembly and the core library. The class must
                            // therefore live in this assembly. Example: "Option" resolves to the
                            // Option class. className and T must name the same class, or the cast
                            // below fails.
                            section = m_Ini.ReadSection(Type.GetType("Siemens.SQLStarter.Data." + className), configfilePath, repeatSectionParam);
                            if (section != null)
                                return (T)section;

                            // Reached when ReadSection yields null, and that null is then returned
                            // as T.
                            m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "DataType/Section Name is NULL");

                            return (T)section;
                        }

                      m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Config file path is NULL/Empty");

                      return (T)section;
                  }
                catch (TargetInvocationException e)
                  {
                      m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "IniFile Exception - Deserilaizing of Section Parameters Failed - " + ExceptionInfo.GetFormattedExceptionMessage(e));
                  }
                catch (ArgumentException e)
                  {
                      m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "IniFile Exception - Deserilaizing of Section Parameters Failed - " + ExceptionInfo.GetFormattedExceptionMessage(e));
                  }

                catch (TypeLoadException e)
                  {
                      m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "IniFile Exception - Deserilaizing of Section Parameters Failed - " + ExceptionInfo.GetFormattedExceptionMessage(e));
                  }

                catch (global::System.IO.FileLoadException e)
                  {
                      m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "IniFile Exception - Deserilaizing of Section Parameters Failed - " + ExceptionInfo.GetFormattedExceptionMessage(e));
                  }
                catch (BadImageFormatException e)
                  {
                      m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "IniFile Exception - Deserilaizing of Section Parameters Failed - " + ExceptionInfo.GetFormattedExceptionMessage(e));
                  }
                catch (InvalidCastException e)
                  {
                      // Raised when ReadSection builds a type that is not T, for example when
                      // className and T name different classes.
                      m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "IniFile Exception - Deserilaizing of Section Parameters Failed - " + ExceptionInfo.GetFormattedExceptionMessage(e));
                  }
                // Reached only after a caught exception. section is non-null only if the cast
                // itself failed, and then "is T" is false, so default(T) is returned in every
                // caught case.
                return section is T ? (T)section : default(T);
            }
      }
  }
