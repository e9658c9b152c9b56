/*
 * Runs external programs and locates the folder of the running executable for IProcessAdapter
 * callers. ExecuteCommandLine starts a program hidden and without the shell, blocks until it exits
 * and returns its exit code. It returns -1 for bad input or a caught failure.
 * GetCurrentExecutablePath trims the file name off the entry assembly's location and returns null
 * on the failure it catches. Both methods log through the logger supplied at construction.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Siemens.SQLStarter.Dependency.Logger;
using static Siemens.SQLStarter.Dependency.Logger.Log;
using Siemens.SQLStarter.ExceptionHandler;

namespace Siemens.SQLStarter.Dependency.ProcessInfo
  {
      public class SqlProcessAdapter : IProcessAdapter
      {
          #region Private Members

          private readonly ILogger m_Logger;

          #endregion Private Members

          public SqlProcessAdapter(ILogger logger)
            {
                m_Logger = logger;
            }

          /// <summary>
          /// fileName - command line to be executed
          /// commandLineParams - arguments to be appended to the command line before execution
          /// </summary> 
          public int ExecuteCommandLine(string fileName, string commandLineParams)
            {
                try
                  {
                      // Both a file and arguments are required, so a program with no arguments is
                      // refused. It returns -1, the same value used for a failed start, so a
                      // program that itself exits with -1 looks the same to the caller.
                      if ((string.IsNullOrEmpty(fileName)) || (string.IsNullOrEmpty(commandLineParams)))
                        {
                            m_Logger.LogMessage(LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                            "Empty/NULL File Name or command line Parameters to frame command line");
                            return -1; //Failure
                        }
                      m_Logger.LogMessage(LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                        "CommandLine :   " + fileName);

                      using (var process = new Process())
                        {
                            // Surrounding double quotes are stripped because ProcessStartInfo
                            // takes a file name, not a quoted command line. For example, "C:\Setup
                            // Dir\setup.exe" in quotes becomes C:\Setup Dir\setup.exe. With
                            // UseShellExecute off, the file is started directly and must be an
                            // executable. CreateNoWindow keeps console programs from opening a
                            // window.
                            var startInfo = new ProcessStartInfo(fileName.Trim('"'))
                            {
                                Arguments = commandLineParams,
                                WindowStyle = ProcessWindowStyle.Hidden,
                                CreateNoWindow = true,
                                UseShellExecute = false
                            };
                            process.StartInfo = startInfo;

                            process.Start();
                            // Waits with no timeout, so this call blocks for as long as the
                            // started program runs.
                            process.WaitForExit();

                            m_Logger.LogMessage(LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                                "Process Exit Code  :   " + process.ExitCode);
                            // ExitCode has to be read before the using block disposes the Process.
                            return process.ExitCode;
                        }
                  }
                catch (global::System.ComponentModel.Win32Exception e)
                  {
                      // Start raises Win32Exception when the file cannot be found or launched.
                      m_Logger.LogMessage(LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                          "Win32 Exception occured" + ExceptionInfo.GetFormattedExceptionMessage(e) + e.Message);
                      return -1;
                  }
                catch (ObjectDisposedException e)
                  {
                      m_Logger.LogMessage(LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                          "Command Line Object Disposed exception ocured:" + ExceptionInfo.GetFormattedExceptionMessage(e) + e.Message);
                      return -1;
                  }
                catch (InvalidOperationException e)
                  {
                      m_Logger.LogMessage(LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                          "Invalid Command operation exception Failed:" + ExceptionInfo.GetFormattedExceptionMessage(e) + e.Message);
                      return -1;
                  }
                catch (NotSupportedException e)
                  {
                      m_Logger.LogMessage(LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                          "Command Not support exception occured:" + ExceptionInfo.GetFormattedExceptionMessage(e) + e.Message);
                      return -1;
                  }
            }

          /// <summary>
          /// Gets the folder of the current executable
          /// </summary>
          public string GetCurrentExecutablePath()
            {
                try
                  {
                      var executablePath = Assembly.GetEntryAssembly().Location;
                      // Example: C:\App\starter.exe gives C:\App. A location with no separator,
                      // such as an empty string, gives -1 here. Substring then throws
                      // ArgumentOutOfRangeException, which is logged and turned into null.
                      var lastIndex = executablePath.LastIndexOf(Path.DirectorySeparatorChar);
                      var folderName = executablePath.Substring(0, lastIndex);
                      return folderName;
                  }
                catch(ArgumentOutOfRangeException aore)
                  {
                      m_Logger.LogMessage(LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name,
                                         "GetCurrentExecutablePath Failed:" + ExceptionInfo.GetFormattedExceptionMessage(aore));
                      return null;
                  }
            }

        
      }
  }
