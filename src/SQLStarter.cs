using System;
using System.IO;
using Siemens.SQLStarter.Diagnostics;
using Siemens.SQLStarter.System;

namespace Siemens.SQLStarter
{
    /// <summary>
    /// This is class where the Main function and the flow of control for the whole application starts
    /// </summary>
    class SqlStarter
    {
        /// <summary>
        /// This is the Main function for the application, where the flow of control starts and ends
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [STAThread]
        static int Main(string[] args)
        {
            //Creating instance of sql driver.
            //sql driver defines the flow in which the application runs
            SqlDriver sqlDriver = new SqlDriver();

            //if initialization of logerri failed meaning the log file exists, exit the application
            if (ReturnCode.Fatal == sqlDriver.InitializeLogFilePath(args))
            {
                // Each step runs only if every earlier one did not return Fatal. The first Fatal
                // ends the process with -1, and no later step is tried.
                return -1;
            }

            //if the path to the log file is not set /LF then exit the application
            if (ReturnCode.Fatal == sqlDriver.ValidateCommandLine(args))
            {
                return -1;
            }

            //if sqldriver log information fails then exit the application 
            if (ReturnCode.Fatal == sqlDriver.LogSysInfo())
            {
                return -1;
            }

            //reads the configuration file
            if (ReturnCode.Fatal == sqlDriver.ReadConfigurationFile())
            {
                return -1;
            }

            //validates if the configuration file is proper
            if (ReturnCode.Fatal == sqlDriver.ValidateConfigParameters())
            {
                return -1;
            }

            //Initializing the folder location.
            if (ReturnCode.Fatal == sqlDriver.InitializeFolderPath())
            {
                return -1;
            }
            //Initializing Setup File kapath.
            if (ReturnCode.Fatal == sqlDriver.InitializeSetupFilepaths())
            {
                return -1;
            }
            //Loads all the installed instances.
            if (ReturnCode.Fatal == sqlDriver.LoadAllInstalledInstances())
            {
                return -1;
            }
            //loading the inventory XML file contents
            if (ReturnCode.Fatal == sqlDriver.LoadInventory())
            {
                return -1;
            }

            // Only ReturnCode.Fatal stops the run here, as in every step. Any other code lets the
            // run go on.
            if (ReturnCode.Fatal == sqlDriver.CheckDriveSize())
            {
                return -1;
            }

            //sql configuration for the existing installation
            bool sqlConfigRequired = sqlDriver.CheckSQLConfiguration();

            // When configuration is required, the template, media, repair and install steps are
            // all skipped, and the run ends after SQLConfiguration.
            if (sqlConfigRequired)
            {
                if (ReturnCode.Fatal == sqlDriver.SQLConfiguration())
                {
                    return -1;
                }
            }
            else
            {
                //if initialization of the template file fails the app exits with 
                //specific return code stating incomplete standalone installer
                if (ReturnCode.Fatal == sqlDriver.InitializeTemplateFile())
                {
                    return -1;
                }
                // The media is created before the repair-or-install choice is made. Its result is
                // not checked, so this step never stops the run.
                sqlDriver.CreateMedia();

                //perform repair or install 
                bool sqlRepairRequired = sqlDriver.CheckRepairRequired();

                // Repair and install differ only in how the actions are set. Both paths then go
                // through the same InstallMedia step.
                if (sqlRepairRequired)
                {
                    //step1: setting a below action provided in the inventory file
                    if (ReturnCode.Fatal == sqlDriver.SetRepairAction())
                    {
                        return -1;
                    }
                }
                else
                {
                    //step1: setting a below action provided in the inventory file
                    if (ReturnCode.Fatal == sqlDriver.GetInstallActions())
                    {
                        return -1;
                    }
                }

                //step2: installing the sql media on the system
                if (ReturnCode.Fatal == sqlDriver.InstallMedia())
                {
                    return -1;
                }
            }

            // 0 is returned whichever path ran. -1 is the only failure code, so the exit code does
            // not show which step failed.
            return 0;
        }
    }
}
