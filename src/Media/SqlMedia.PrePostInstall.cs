/*
 * Decides what a SQL Server setup run means for the caller, both before and after setup runs.
 * PreInstall runs first. On a new install it empties the instance's old DATA folder. It stops with
 * a reboot request when pending file rename operations exist and the config asks for that check.
 * It then applies overrides from the options file to the temporary control file, requires an
 * existing instance for service pack updates, and extracts packed media once. PostInstall
 * refreshes the m_RtmInstalled and m_SpInstalled flags through VerifyInstallation, then passes the
 * result through action-specific checks and exit-code checks, and any of these can end the chain
 * with Success or Fatal. When none does, a missing instance raises a reboot counter kept in the
 * registry, and a found but failed install sets a repair-required marker.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Siemens.SQLStarter.Dependency.ProcessInfo;
using Siemens.SQLStarter.Dependency.FileSystem;
using Siemens.SQLStarter.Dependency.Logger;
using Siemens.SQLStarter.Dependency.RegistryInfo;
using System.Globalization;
using Siemens.SQLStarter.ErrorHandler;
using Siemens.SQLStarter.Inventory;
using Siemens.SQLStarter.DataHandler;
using Siemens.SQLStarter.Diagnostics;
using Siemens.SQLStarter.InstallState;
using Siemens.SQLStarter.System;
using Siemens.SQLStarter.Data;


namespace Siemens.SQLStarter.Media
{
    public partial class SqlMedia
    {
        /// <summary>
        /// Post Install operations are performed.If required , reboot will be 
        /// initiated.The type of the installation is checked and the corresponding
        /// operations are performed. This method is also responsible for the reading 
        /// this status.
        /// </summary>
        /// <param name="instanceName">New instance name</param>
        /// <param name="exitCode">exit code</param>
        /// <param name="installActionType">actionType</param>
        /// <param name="starterConfig">configuratio details</param>
        /// <returns>OperationResult, process exit code</returns>
		public OperationResult PostInstall(string instanceName, int exitCode, InstallerAction installActionType, StarterConfig starterConfig)
        {
			m_Logger.LogMessage("Starting Post-Install Operations", true);

            // Seed result carrying the raw inputs. Only VerifyInstallation uses it, and only for
            // its action type, because every later step builds a new result.
            OperationResult operationResult = new OperationResult()
            {
                ExitCode = exitCode,
                InstanceName = instanceName,
                InstallerAction = installActionType
            };

            // A null config ends post-install as Fatal with SetupFailed and no reboot, before any
            // inventory or registry work.
            if (starterConfig == null)
            {
                return UpdateOperationResult(exitCode, "Starter config object is NULL/Empty",
                     GlobalData.RebootStatus.RebootNotRequired, GlobalData.InstallationResult.SetupFailed, ReturnCode.Fatal, installActionType);
            }

            // Tests the field installationExitCode, which Install set to the unmasked setup code,
            // rather than the exitCode argument. Install skips masking for exactly these two
            // codes, so on this path both hold the same value. The result reports exit code -1 and
            // Fatal.
            if (installationExitCode == GlobalData.ExitCodeIncompatibleNativeClientVersion1 || installationExitCode == GlobalData.ExitCodeIncompatibleNativeClientVersion2)
            {
                return UpdateOperationResult(-1, "Incompatible version of SQL native Client is installed. Please review the summary.txt logs for further details.",
                   GlobalData.RebootStatus.RebootNotRequired, GlobalData.InstallationResult.SetupFailed, ReturnCode.Fatal, installActionType);
            }

            // Must run before the calls below. It sets m_RtmInstalled, m_SpInstalled and
            // m_SpSetupFileChangeRequired, which UpdateOperationResultOnActionType, UpdateExitCode
            // and the final branches read. Its bool result is not used here.
            VerifyInstallation(operationResult,true);
            // Per-action handling. It returns Information when it reaches no verdict, and only in
            // that case does the chain go on.
            operationResult = UpdateOperationResultOnActionType(operationResult.ExitCode, operationResult.InstallerAction, starterConfig);
            if (operationResult.ReturnCodeStatus == ReturnCode.Fatal || operationResult.ReturnCodeStatus == ReturnCode.Success)
            {
                return operationResult;
            }
            // Get More Information for failed installation
            if (operationResult.InstallerAction.SqlActionType != ActionType.Uninstall)
            {
                // An uninstall never arrives here with Information:
                // UpdateOperationResultOnActionType gives every uninstall exit code either Success
                // or Fatal. For other actions the exit code is classified against the inventory
                // flags.
                operationResult = UpdateExitCode(operationResult.ExitCode, operationResult.InstallerAction, starterConfig);
            }

            if (operationResult.ReturnCodeStatus == ReturnCode.Success || operationResult.ReturnCodeStatus == ReturnCode.Fatal)
                return operationResult;

            // Instance still not found after setup: the attempt is counted in the registry and a
            // reboot is requested, until the count reaches "00003" (see UpdateRebootCount).
            if (!m_RtmInstalled && operationResult.InstallerAction.SqlActionType != ActionType.Uninstall)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Calling SetReboot  " + operationResult.ExitCode);
                operationResult = UpdateRebootCount(operationResult.ExitCode, starterConfig);
            }
            else if (m_RtmInstalled && m_SpInstalled && operationResult.ExitCode != 0 && operationResult.ExitCode != (int)GlobalData.InstallationExitCode.ExitCodeSuccessWithPendingFile && operationResult.ExitCode != (int)GlobalData.InstallationExitCode.ExitCodeNoFeatureInstalled && operationResult.InstallerAction.SqlActionType != ActionType.Uninstall)
            {
                // Instance and service pack are both found, but the exit code is not 0, the
                // pending-file code or the no-feature code. The install counts as present but
                // broken and is marked for repair.
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Calling SetRepairModeStatus and ExitCode is " + operationResult.ExitCode);
                operationResult = SetRepairMode(operationResult.ExitCode, starterConfig);
            }
            // Reached when neither branch applies, for example when the instance is found but its
            // service pack did not match. The Information result from UpdateExitCode is then
            // returned as is.
            return operationResult;
            
        }

        #region Post Install Operations

        /// <summary>
        /// Method to check the error messages based on the exit code and updates
        /// with the corresponding error code status
        /// </summary>
        /// <param name="exitCode">setup exit code</param>
        /// <param name="currentInstallerAction">Action Type from config file</param>
        /// <param name="starterConfig">Starter Config File data</param>
        /// <returns>updated operation result</returns>
        private OperationResult UpdateExitCode(int exitCode, InstallerAction currentInstallerAction, StarterConfig starterConfig)
        {
            // Compared only with installationExitCode, the unmasked setup code. The no-feature
            // exit code counts as success only when the full code equals this value.
            const int combinedExitCode = -2068643838;
            // Default result is Information, so PostInstall keeps going unless a branch below
            // returns Success or Fatal.
            OperationResult operationResult = new OperationResult()
            {
                ReturnCodeStatus = ReturnCode.Information,
                ExitCode = exitCode,
                InstallerAction = currentInstallerAction
            };

            // EXIT Code should be corresponding with rtm or sp.. Uninstall should not trigger this
            if ((exitCode == 0 || ((exitCode == (int)GlobalData.InstallationExitCode.ExitCodeNoFeatureInstalled)
                                                      && (installationExitCode.CompareTo(combinedExitCode) == 0)
                                                      || exitCode == (int)GlobalData.InstallationExitCode.ExitCodeSuccessWithPendingFile)) && (m_RtmInstalled || starterConfig.Options.SqlServerFeatures.Equals("CONN", StringComparison.InvariantCultureIgnoreCase)))
            {
                // The block above is entered when both parts of its test hold. First, the masked
                // code is 0, or the pending-file code, or the no-feature code with the unmasked
                // code equal to combinedExitCode (&& binds tighter than ||). Second, the instance
                // was found or the feature list is exactly CONN. Example: exit code 0 with
                // m_RtmInstalled true yields Success with RebootNotRequired, while exit code 0
                // with the instance missing and features "SQLENGINE" skips the block.
                if (currentInstallerAction.SqlActionType != ActionType.Uninstall)
                {
                    operationResult = UpdateOperationResultOnSuccessfulInstallation(exitCode, currentInstallerAction);
                    operationResult.ReturnCodeStatus = ReturnCode.Success;
                    return operationResult;
                }
            }
            // Pending-file code while the instance is still missing is reported as a succeeded
            // setup with exit code 0, but as Fatal. PostInstall then stops and a reboot or repair
            // is requested.
            if (!m_RtmInstalled && exitCode == (int)GlobalData.InstallationExitCode.ExitCodeSuccessWithPendingFile)
            {
                return UpdateOperationResult(0, "Previous program installation created pending file operations on the installation machine.",
                    GlobalData.RebootStatus.RebootRequestOnRepairOrReboot, GlobalData.InstallationResult.SetupSucceded, ReturnCode.Fatal, currentInstallerAction);
            }
            // Exit code 0 without a found instance (and features other than CONN) stays
            // Information. PostInstall then goes on to UpdateRebootCount.
            if (exitCode == 0)
                return operationResult;

            //Validation check
            string errorMsg = m_ErrorHandler.ErrorMessages(exitCode, starterConfig);
            // A known error text from the error handler makes the failure final: Fatal,
            // SetupFailed and no reboot.
            if (!string.IsNullOrEmpty(errorMsg))
            {
                return UpdateOperationResult(exitCode, errorMsg, 
                    GlobalData.RebootStatus.RebootNotRequired, GlobalData.InstallationResult.SetupFailed, ReturnCode.Fatal,currentInstallerAction);
            }
            //return error code
            operationResult.ExitMessage = "There are pending rename operations";
            // Unknown error code: the result remains Information with this message, so PostInstall
            // moves on to its reboot-count or repair branch.
            return operationResult;
        }

        /// <summary>
        /// Method to update Operation Result based on ActionType
        /// </summary>
        /// <param name="exitCode">Setup Exit Code</param>
        /// <param name="currentInstallerAction">Action Type from config file</param>
        /// <param name="starterConfig">Starter Config File data</param>
        /// <returns>updated operation result</returns>
        private OperationResult UpdateOperationResultOnActionType(int exitCode, InstallerAction currentInstallerAction, StarterConfig starterConfig)
        {
            // CheckPfro must equal this string before a pending-file exit is handled here.
            var identifier = "1";
            string sqlRebootPath = @"SOFTWARE\Siemens\SQLServerData\Setup";
            OperationResult operationResult = new OperationResult()
            {
                ExitCode = exitCode,
                InstallerAction = currentInstallerAction,
                ReturnCodeStatus = ReturnCode.Information
            };

            if (currentInstallerAction.SqlActionType == ActionType.ServicePackUpdate)
            {
                // Service Pack Update
                if (!string.IsNullOrEmpty(m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", sqlRebootPath, "Reboot_Required")))
                {
                    // Only the native view is read. Any non-empty value, "0" included, leads to
                    // both views being set to "0", which undoes the "1" that
                    // UpdateOperationResultPFROFound writes for a service pack.
                    m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", sqlRebootPath, "Reboot_Required", "0");
                    m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Wow6432Node\Siemens\SQLServerData\Setup", "Reboot_Required", "0");
                }
                // When VerifyInstallation did not match the expected service pack, the result
                // becomes Fatal through the error handler. Otherwise it stays Information, and
                // PostInstall goes on to UpdateExitCode.
                if (!m_SpInstalled)
                {
                    operationResult = UpdateOperationResultOnAfterSpInstallation(exitCode, currentInstallerAction, starterConfig);
                }
            }
            else if (currentInstallerAction.SqlActionType == ActionType.VersionUpgrade ||
                     currentInstallerAction.SqlActionType == ActionType.Uninstall)
            {
                // A pending-file exit on upgrade or uninstall is special-cased only when the
                // config sets CheckPfro to "1". Without that, a version upgrade falls through as
                // Information.
                if (!string.IsNullOrEmpty(starterConfig.MediaInfo.CheckPfro)
                    && starterConfig.MediaInfo.CheckPfro.Equals(identifier) && exitCode == (int)GlobalData.InstallationExitCode.ExitCodeSuccessWithPendingFile)
                {
                    operationResult = VersionUpgradeOrUnInstallWithPendingFile(operationResult.InstallerAction);
                }
                else if (currentInstallerAction.SqlActionType == ActionType.Uninstall)
                {
                    // Any nonzero uninstall exit code fails the uninstall. This includes the
                    // pending-file code when the CheckPfro check is off.
                    if (exitCode != 0)
                    {
                        operationResult = UpdateOperationResultOnFailedUnInstallation(currentInstallerAction.Version);
                        return operationResult;
                    }
                    operationResult = UpdateOperationResultOnSuccessfulUnInstallation(operationResult.InstallerAction);
                }

            }
            else if (currentInstallerAction.SqlActionType == ActionType.Repair)
            {
                // Repair succeeds on exit code 0 or the pending-file code, and the pending-file
                // code also asks for a reboot. Any other repair exit code stays Information and
                // goes on to the later checks.
                if (exitCode == 0 || exitCode == (int)GlobalData.InstallationExitCode.ExitCodeSuccessWithPendingFile)
                {
                    operationResult = UpdateOperationResultOnSuccessfulRepair(operationResult.InstallerAction, exitCode);
                    return operationResult;
                }
            }
            return operationResult;
        }

        /// <summary>
        /// Method to update operation result for successful repair
        /// </summary>
        /// <param name="currentInstallerAction">action object</param>
        /// <param name="exitCode">exit code</param>
        /// <returns>operation result</returns>
        private OperationResult UpdateOperationResultOnSuccessfulRepair(InstallerAction currentInstallerAction, int exitCode)
        {
            // Example: exit code 0 gives RebootNotRequired. The pending-file code, the only other
            // value its caller passes, gives RebootRequired.
            GlobalData.RebootStatus isRebootRequired = exitCode == 0 ? GlobalData.RebootStatus.RebootNotRequired : GlobalData.RebootStatus.RebootRequired;

            // As repair success, no need for repair
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Siemens\SQLServerData\Setup", "Repair_Required", "0");
            // Resets the Repair_Required marker that SetRepairMode sets to "1", in both registry
            // views.
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Wow6432Node\Siemens\SQLServerData\Setup", "Repair_Required", "0");

            // The reported exit code is 0 even when setup returned the pending-file code.
            OperationResult operationResult = UpdateOperationResult(0, "SQL Server Repair was Successful", isRebootRequired,
                GlobalData.InstallationResult.SetupSucceded, ReturnCode.Success,currentInstallerAction);
            return operationResult;
        }

        /// <summary>
        /// Method to update operation result for version upgrade or Un-Installation with pending files
        /// </summary>
        /// <param name="currentInstallerAction">action object</param>
        /// <returns>Updated operation result</returns>
        private OperationResult VersionUpgradeOrUnInstallWithPendingFile(InstallerAction currentInstallerAction)
        {
            // Marks setup as succeeded with exit code 0 but Fatal, so PostInstall returns at once
            // with a reboot-or-repair request.
            OperationResult operationResult = UpdateOperationResult(0, "Previous program installation created pending file operations on the installation machine.", GlobalData.RebootStatus.RebootRequestOnRepairOrReboot,
                GlobalData.InstallationResult.SetupSucceded, ReturnCode.Fatal, currentInstallerAction);
            return operationResult;
        }

        /// <summary>
        /// Method to update operation result for successful uninstall
        /// </summary>
        /// <param name="currentInstallerAction">action object</param>
        /// <returns>operation result</returns>
        private OperationResult UpdateOperationResultOnSuccessfulUnInstallation(InstallerAction currentInstallerAction)
        {
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Uninstallation of SQL Starter is successful");

            // Exit code 0 and Success. PostInstall returns this result directly, without the
            // exit-code checks.
            OperationResult operationResult = UpdateOperationResult(0, "Uninstallation of SQL Starter is successful",
                GlobalData.RebootStatus.RebootNotRequired, GlobalData.InstallationResult.SetupSucceded, ReturnCode.Success, currentInstallerAction);
            return operationResult;
        }

        /// <summary>
        /// Method to update operation result for failed uninstall
        /// </summary>
        /// <param name="version">uninstalled version</param>
        /// <returns>Operation Result</returns>
        private OperationResult UpdateOperationResultOnFailedUnInstallation(SqlMediaVersionEdition.Version version)
        {
            OperationResult operationResult = new OperationResult();
            // Records the failed uninstall as SQL_Uninstall_Fail=Yes in both registry views.
            // GetSetupExePathForUninstallation writes the same marker when it cannot find
            // setup.exe.
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Siemens\SQLServerData\Setup", "SQL_Uninstall_Fail", "Yes");
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Wow6432Node\Siemens\SQLServerData\Setup", "SQL_Uninstall_Fail", "Yes");
            // The enum value prints as its name. Example: Sql2016 gives "UnInstallation of the SQL
            // Server Sql2016 is not successful."
            string msg = "UnInstallation of the SQL Server " + version + " is not successful.";
            // Exit code 0 with Fatal status and a reboot-or-repair request. The InstallerAction
            // passed on is the one of the new local object.
            operationResult = UpdateOperationResult(0, msg,
                GlobalData.RebootStatus.RebootRequestOnRepairOrReboot, GlobalData.InstallationResult.SetupSucceded, ReturnCode.Fatal, operationResult.InstallerAction);
            return operationResult;
        }

        /// <summary>
        /// Method to update operation result for successful installation
        /// </summary>
        /// <param name="exitCode">exit code</param>
        /// <param name="currentInstallerAction">Action Type from config file</param>
        /// <returns>operation result</returns>
        private OperationResult UpdateOperationResultOnSuccessfulInstallation(int exitCode, InstallerAction currentInstallerAction)
        {
            // Returned unchanged for any other exit code. Its only caller passes just 0, the
            // pending-file code or the no-feature code, and sets Success afterwards.
            OperationResult result = new OperationResult();

            switch (exitCode)
            {
                case 0:
                    result = UpdateOperationResult(0, "Info: SQL Installation was successful ",
                        GlobalData.RebootStatus.RebootNotRequired, GlobalData.InstallationResult.SetupSucceded, ReturnCode.Success,currentInstallerAction);
                    break;
                case (int)GlobalData.InstallationExitCode.ExitCodeSuccessWithPendingFile:
                    // Pending file: success, reported as exit code 0 with a reboot required.
                    result = UpdateOperationResult(0, "Info: SQL Installation was successful with pending file",
                        GlobalData.RebootStatus.RebootRequired, GlobalData.InstallationResult.SetupSucceded, ReturnCode.Success, currentInstallerAction);
                    break;
                case (int)GlobalData.InstallationExitCode.ExitCodeNoFeatureInstalled:
                    // No-feature: the code is kept as the reported exit code, yet it still counts
                    // as Success and as a succeeded setup.
                    result = UpdateOperationResult((int)GlobalData.InstallationExitCode.ExitCodeNoFeatureInstalled, "No features were updated during the setup execution. The requested features may not be installed or features are already at a higher patch level. Please review the summary.txt logs for further details.",
                        GlobalData.RebootStatus.RebootNotRequired, GlobalData.InstallationResult.SetupSucceded, ReturnCode.Success, currentInstallerAction);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Method to update operation result for version upgrade or Un-Installation after SP-RTM
        /// </summary>
        /// <param name="exitCode">Exit Code</param>
        /// <param name="currentInstallerAction">Action Type from config file</param>
        /// <param name="starterConfig">Starter Config File data</param>
        /// <returns>operation result</returns>
        private OperationResult UpdateOperationResultOnAfterSpInstallation(int exitCode, InstallerAction currentInstallerAction, StarterConfig starterConfig)
        {
            // Reached only for a service pack update whose expected service pack was not found
            // after setup.
            OperationResult operationResult = new OperationResult()
            {
                ExitCode = exitCode,
                InstallerAction = currentInstallerAction
            };
            string errorMsg = m_ErrorHandler.ErrorMessages(exitCode, starterConfig);

            // No known message for the code: Fatal with only ExitMessage set. IsRebootRequired and
            // SetupSucceded are not set here.
            if (string.IsNullOrEmpty(errorMsg))
            {
                operationResult.ExitMessage = "There are pending rename operations";
                operationResult.ReturnCodeStatus = ReturnCode.Fatal;
                return operationResult;
            }
            // Known message: Fatal, SetupFailed and a reboot required.
            operationResult = UpdateOperationResult(exitCode, errorMsg, GlobalData.RebootStatus.RebootRequired,
                GlobalData.InstallationResult.SetupFailed, ReturnCode.Fatal,currentInstallerAction);
            return operationResult;
        }
        
        /// <summary>
        /// Method to update operation result for installation repair
        /// </summary>
        /// <param name="exitCode">Exit Code</param>
        /// <param name="starterConfig">Starter Config file</param>
        /// <returns>operation result</returns>
        private OperationResult SetRepairMode(int exitCode, StarterConfig starterConfig)
        {
            // Marks repair as needed and stores the instance name, in both registry views.
            // UpdateOperationResultOnSuccessfulRepair resets Repair_Required to "0".
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Siemens\SQLServerData\Setup", "Repair_Required", "1");
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Siemens\SQLServerData\Setup", "Instance_Name", starterConfig.Options.SqlServerInstanceName);
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Wow6432Node\Siemens\SQLServerData\Setup", "Repair_Required", "1");
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Wow6432Node\Siemens\SQLServerData\Setup", "Instance_Name", starterConfig.Options.SqlServerInstanceName);
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Information is remembered in Repair_Required key under  \"HKLM\\Software\\Siemens\\SQLServerData\\Setup");

            // The real setup exit code is kept. Action is null, so InstallerAction keeps the value
            // the OperationResult constructor gives it.
            OperationResult operationResult = UpdateOperationResult(exitCode, "Installation failed | Repair Required",
                 GlobalData.RebootStatus.RebootRequestOnRepairOrReboot, GlobalData.InstallationResult.SetupSucceded,ReturnCode.Fatal, null);
            return operationResult;
        }

        /// <summary>
        /// Method to update operation result for reboot operations
        /// </summary>
        /// <param name="exitCode">Exit Code</param>
        /// <param name="starterConfig">Starter Config file</param>
        /// <returns>Operation Result</returns>
        private OperationResult UpdateRebootCount(int exitCode, StarterConfig starterConfig)
        {
            OperationResult operationResult = new OperationResult();
            string errorMsg;
            // SQL_Reboot_Count holds a five-digit counter. Only the native view is read, and both
            // views are written.
            string key = m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Siemens\SQLServerData\Setup", "SQL_Reboot_Count");
            // Count already at its limit: no more reboots are requested and the run fails with
            // text from the setup log. Example: a stored "00003" takes this branch, while "00002"
            // is raised to "00003" below and still asks for a reboot.
            if (!string.IsNullOrEmpty(key) && key.Equals("00003", StringComparison.InvariantCultureIgnoreCase))
            {
                operationResult = UpdateOperationResult(exitCode, m_ErrorHandler.ReadMsSqlLogFile(starterConfig), GlobalData.RebootStatus.RebootNotRequired,
                    GlobalData.InstallationResult.SetupFailed, ReturnCode.Information, operationResult.InstallerAction);
                errorMsg = m_ErrorHandler.ReadMsSqlLogFile(starterConfig);
                // Status is forced to Fatal although UpdateOperationResult was given Information,
                // so PostInstall ends with this result.
                operationResult.ReturnCodeStatus = ReturnCode.Fatal;
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    operationResult.ExitMessage = errorMsg;
                    return operationResult;
                }
                // Fallback text used when the log yields nothing.
                errorMsg = "Info: SQL Installation was not Successful";
                operationResult.ExitMessage = errorMsg;
                return operationResult;
            }

            // A missing value becomes the enum member's name, which int.TryParse rejects, so the
            // count starts from 0.
            if (string.IsNullOrEmpty(key))
            {
                key = GlobalData.RebootStatus.RebootNotRequired.ToString();
            }
            int keyValue;
            bool isInt = int.TryParse(key, out keyValue);
            if (!isInt)
            {
                keyValue = 0;
            }
            // Example: an empty value gives 0, which becomes 1 and is stored as "00001". "00002"
            // becomes "00003". Any non-numeric value also restarts at "00001".
            keyValue++;
            key = keyValue.ToString("D5");
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Siemens\SQLServerData\Setup", "SQL_Reboot_Count", key);
            m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", @"SOFTWARE\Wow6432Node\Siemens\SQLServerData\Setup", "SQL_Reboot_Count", key);
            errorMsg =  "There are pending rename operations";
            // Below the limit the run counts as succeeded but Fatal, with exit code 0 and a
            // reboot-or-repair request. Action is null, as in SetRepairMode.
            operationResult = UpdateOperationResult(0, errorMsg, GlobalData.RebootStatus.RebootRequestOnRepairOrReboot,
                GlobalData.InstallationResult.SetupSucceded, ReturnCode.Fatal,null);
            return operationResult;
        }



        #endregion

        /// <summary>
        /// Method to update operation result with given input data
        /// </summary>
        /// <param name="errorCode">Error Code</param>
        /// <param name="errormsg">Error Message</param>
        /// <param name="rebootStatus">Reboot Status</param>
        /// <param name="installationResult">Installation Result</param>
        /// <param name="returnCodeStatus">Return Code</param>
		/// <param name="action">Installation Action</param>
        /// <returns>operation result</returns>
		private OperationResult UpdateOperationResult(int errorCode, string errormsg, GlobalData.RebootStatus rebootStatus, GlobalData.InstallationResult installationResult, ReturnCode returnCodeStatus,InstallerAction action)
        {
            // Builds a new result every time, storing both enums as their int values. Callers only
            // receive what is set here plus the optional action.
            OperationResult operationResult = new OperationResult()
            {
                ExitCode = errorCode,
                ExitMessage = errormsg,
                IsRebootRequired = (int)rebootStatus,
                SetupSucceded = (int)installationResult,
                ReturnCodeStatus = returnCodeStatus
            };
			// A null action leaves InstallerAction at the constructor's value. SetRepairMode and
			// UpdateRebootCount pass null.
			if (action != null)
			{
				operationResult.InstallerAction = action;
			}
            return operationResult;
        }


        #region VerifyInstallation
        /// <summary>
        /// - To verify whether SQl is already installed
        /// - called inside PostInstall()
        /// </summary>
        /// <param name="operationResult">operation result</param>
        /// <param name="logValue">to print </param>
        /// <returns>True if SQl Instance is already installed</returns>
        private bool VerifyInstallation(OperationResult operationResult,bool logValue)
        {
            // logValue is passed through to GetInventory: PostInstall passes true, and Install's
            // service pack path passes false.
            var systemInventoriesAfterInstall = m_SystemInventory.GetInventory(logValue);
            // For an uninstall, or when there is no inventory, returns false and leaves the flags
            // untouched. They are fields, so values from an earlier call remain.
            if ((operationResult.InstallerAction.SqlActionType == ActionType.Uninstall) || systemInventoriesAfterInstall == null)
                return false;
            // Candidates must match the expected edition, version and instance name from
            // m_Inventory (the name compared case-insensitively). Bitness is checked for each
            // candidate inside the loop.
            foreach (var systemInventoryAfterInstallObj in systemInventoriesAfterInstall.Where(systemInventoryAfterInstall => systemInventoryAfterInstall.InventoryData.Edition.Equals(m_Inventory.InventoryData.Edition) && systemInventoryAfterInstall.InventoryData.Version.Equals(m_Inventory.InventoryData.Version) && systemInventoryAfterInstall.InventoryData.InstanceName.Equals(m_Inventory.InventoryData.InstanceName, StringComparison.InvariantCultureIgnoreCase)))
            {

                // Same bitness: the base instance counts as installed. The service pack also
                // counts when it matches, or when no service pack is expected.
                if (systemInventoryAfterInstallObj.InventoryData.IsX86.Equals(m_Inventory.InventoryData.IsX86))
                {
                    m_RtmInstalled = true;
                    if (systemInventoryAfterInstallObj.InventoryData.ServicePack.Equals(m_Inventory.InventoryData.ServicePack) || string.IsNullOrEmpty(m_Inventory.InventoryData.ServicePack))
                    {
                        m_SpInstalled = true;
                    }
                }
                else
                {
                    // Same instance under the other bitness: CheckServicePackEXEPath later swaps
                    // x86 and x64 in the setup path.
                    m_SpSetupFileChangeRequired = true;
                }
                // Stops at the first candidate that leaves both flags true. The flags are never
                // reset to false in this method.
                if (m_RtmInstalled && m_SpInstalled)
                    return true;
            }
            // No full match returns false, but m_RtmInstalled alone may already be true and is
            // still read by PostInstall.
            return false;
        }
        #endregion


        #region Pre Install

        /// <summary>
        /// Runs, in order, the steps that must come before setup: residue cleanup (install only),
        /// the pending-file check, overrides from the options file, the service pack instance
        /// check, and one-time media extraction. Any Fatal result makes Install return without
        /// running setup.
        /// </summary>
        public OperationResult PreInstall(InstallerAction action, StarterConfig starterConfig, SqlStarterInitializer initializer)
        {
            // Config switches are strings, compared with the invariant "1" built from these
            // constants.
            const int preInstallActionIdentifier = 1;
            const int useOpFileInstanceActions = 1;
            const int extractionInDoneState = 1;
            const string registryKey = @"System\CurrentControlSet\Control\Session Manager";
            bool isInstanceFound = false;
            OperationResult operationResult = new OperationResult();
            // Starts as Success. Only the pending-file, missing-instance and extraction steps
            // replace it.
            operationResult.ReturnCodeStatus = ReturnCode.Success;

            m_Logger.LogMessage("Starting Pre-Install Operations", true);

            if (action.SqlActionType == ActionType.Install)
            {
                // A cleanup that fails or finds nothing is only logged, and installation still
                // proceeds.
                bool ispreviousVersionResiduesCleaned = CleanUpResidualFiles(initializer);
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, ispreviousVersionResiduesCleaned ? "Successfully cleaned previous version residual files" : "Not able to clean residual files");
            }

            // Pending file rename operations in the Session Manager key stop pre-install only when
            // CheckPfro is "1".
            if ((m_RegistryAdapter.CheckRegistryValue("HKEY_LOCAL_MACHINE", registryKey, "PendingFileRenameOperations") != string.Empty) && !string.IsNullOrEmpty(starterConfig.MediaInfo.CheckPfro)
                && starterConfig.MediaInfo.CheckPfro.Equals(preInstallActionIdentifier.ToString(CultureInfo.InvariantCulture)))
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Pending file rename operations found ");
                // Returns Fatal, so Install stops before starting setup.
                operationResult = UpdateOperationResultPFROFound(action, initializer, starterConfig);
                return operationResult;
            }

            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Pending file rename operations not found ");

            if (!string.IsNullOrEmpty(starterConfig.MediaInfo.UseOpFilePath) && starterConfig.MediaInfo.UseOpFilePath.Equals(preInstallActionIdentifier.ToString(CultureInfo.InvariantCulture)))
            {
                // A Fatal result from UpdateConfigFile is only logged, and pre-install continues.
                if (UpdateConfigFile(initializer) == ReturnCode.Fatal)
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Failed to set the INSTANCEDIR so using default INSTANCEDIR");
                }
            }

            if (!string.IsNullOrEmpty(starterConfig.MediaInfo.UseOpFileInstance) && starterConfig.MediaInfo.UseOpFileInstance.Equals(useOpFileInstanceActions.ToString(CultureInfo.InvariantCulture)))
            {
                // The config object is changed in place, so Install and PostInstall also see the
                // new instance name and features.
                starterConfig = UpdateStarterConfig(starterConfig, initializer);
            }

            if (action.SqlActionType == ActionType.ServicePackUpdate)
            {
                // A service pack needs an existing instance of the same edition, version, name and
                // bitness. Without one, setup is not started.
                isInstanceFound = FindInstanceName();
                if (isInstanceFound == false)
                {
                    operationResult.ExitCode = -1;
                    operationResult.ExitMessage = "Instance name not found in the system for Service Pack installation ";
                    operationResult.ReturnCodeStatus = ReturnCode.Fatal;
                    operationResult.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
                    operationResult.SetupSucceded = (int)GlobalData.InstallationResult.SetupFailed;
                    return operationResult;
                }
            }
            
            // Extraction runs only when SqlMediaPackedState is "1" and no SqlMedia in this process
            // has extracted yet, because m_Extracted is static.
            if (!string.IsNullOrEmpty(starterConfig.MediaInfo.SqlMediaPackedState) && starterConfig.MediaInfo.SqlMediaPackedState.Equals(extractionInDoneState.ToString(CultureInfo.InvariantCulture)) && !m_Extracted)
            {
                // Its result replaces operationResult, so an extraction failure becomes the Fatal
                // result that is returned.
                operationResult = ExtractZippedMedia(initializer);
            }
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Exiting Pre-Install");
            return operationResult;
        }

        #endregion

        /// <summary>
        /// Method to clean up the residual folder
        /// </summary>
        /// <param name="initializer">env variable related properties are present</param>
        /// <returns>outcome true/false</returns>
        private bool CleanUpResidualFiles(SqlStarterInitializer initializer)
        {
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Checking for un-used residual files from previous installation");
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Microsoft SQL Server path : " + initializer.ProgramFiles);
            // Reads the Inventory property, which returns the same object as m_Inventory.
            string instanceName = Inventory.InventoryData.InstanceName;
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Microsoft Instance : " + instanceName);
            // Example: a ProgramFiles value of "C:\Program Files" gives "C:\Program
            // Files\Microsoft SQL Server".
            string microsoftSqlServerDir = initializer.ProgramFiles + @"\" + "Microsoft SQL Server";
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Microsoft SQL Server directory path  : " + microsoftSqlServerDir);

            if (string.IsNullOrEmpty(microsoftSqlServerDir) || !m_IoAdapter.IsDirectoryExists(microsoftSqlServerDir))
            {
                return false;
            }
            // Lists every subdirectory recursively. A null or empty list means nothing is cleaned.
            string[] subdirectoryEntries = m_IoAdapter.GetAllDirectories(microsoftSqlServerDir, "*", SearchOption.AllDirectories);

            if (subdirectoryEntries == null)
            {
                return false;
            }
            if (subdirectoryEntries.Length <= 0)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "No Sub directories found in Microsoft SQL Server folder" + microsoftSqlServerDir);
                return false;
            }
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Microsoft SQL Server subdirectoryEntries : " + subdirectoryEntries.Length);
            // Only a path containing ".<instance>\", "MSSQL" and "DATA" matches. Example: with
            // instance INST, "...\MSSQL13.INST\MSSQL\DATA" matches, but "...\MSSQL13.INST\MSSQL"
            // does not, because it lacks DATA. The first match is emptied by deleting and
            // recreating it, and the method returns true without looking at any further match.
            foreach (var subdirectory in subdirectoryEntries.Where(subdirectory => subdirectory.Contains("." + instanceName + Path.DirectorySeparatorChar) && subdirectory.Contains("MSSQL") && subdirectory.Contains("DATA")))
            {
                m_IoAdapter.DeleteFolder(subdirectory);
                m_IoAdapter.CreateFolder(subdirectory);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Method to Extract the sql media compressed files
        /// Update the install exe path to the extracted setup.exe
        /// </summary>
        /// <param name="initializer"> initializer object with splitted arguments of arguments text-box </param>
        /// <returns>status</returns>
        private OperationResult ExtractZippedMedia(SqlStarterInitializer initializer)
        {
            OperationResult operationResult = new OperationResult();
            operationResult.ReturnCodeStatus = ReturnCode.Success;
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Extracting zipped Media");
            // Set before extraction runs, so later PreInstall calls in this process do not extract
            // again, even after a failure.
            m_Extracted = true;
            int exitCode = -1;
            string setupPath = initializer.SetUpFilePath;
            m_ExtractPath = initializer.ExtractPath;
            string commandLine = m_DataSet.GetExtractMediaCommand();
            // Runs the current setup file with the dataset's extract command, followed by the
            // quoted target folder.
            exitCode = m_ProcessAdapter.ExecuteCommandLine("\"" + setupPath + "\"", commandLine + "\"" + m_ExtractPath + "\"");

            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Extraction Exit Code: " + exitCode);
            // Success needs both exit code 0 and a setup.exe in the extract folder.
            if (exitCode != 0 || !(m_IoAdapter.IsFileExist(m_ExtractPath + @"\setup.exe")))
            {
                operationResult.ExitCode = -1;
                operationResult.ExitMessage = "SQL Server installation not possible, extraction of SQL media failed ";
                operationResult.ReturnCodeStatus = ReturnCode.Fatal;
                operationResult.IsRebootRequired = (int)GlobalData.RebootStatus.RebootNotRequired;
                operationResult.SetupSucceded = (int)GlobalData.InstallationResult.SetupFailed;
                return operationResult;
            }
            // From here on, ProcessInstallAction and the other runners that read
            // initializer.SetUpFilePath start the extracted setup.exe.
            initializer.SetUpFilePath = m_ExtractPath + @"\setup.exe";
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Extraction New setup path: " + initializer.SetUpFilePath);
            return operationResult;
        }


        /// <summary>
        /// Method to update Operation result on PFRO found
        /// </summary>
        /// <param name="action">installer action</param>
        /// <param name="initializer">initializer object containing the registry keys</param>
        /// <param name="starterConfig">Starter Config File data</param>
        /// <returns>operation result</returns>
        private OperationResult UpdateOperationResultPFROFound(InstallerAction action, SqlStarterInitializer initializer, StarterConfig starterConfig)
        {

            OperationResult operationResult = new OperationResult();
            // Always Fatal, marked as succeeded, with a reboot-or-repair request, so Install stops
            // before setup runs.
            operationResult.ReturnCodeStatus = ReturnCode.Fatal;
            string warningMsg = "Previous program installation created pending file operations on the installation machine.";
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, warningMsg + "System restart required, Setup will start again after system restarts.");
            operationResult.SetupSucceded = (int)GlobalData.InstallationResult.SetupSucceded;
            operationResult.IsRebootRequired = (int)GlobalData.RebootStatus.RebootRequestOnRepairOrReboot;
            if (action.SqlActionType == ActionType.ServicePackUpdate)
            {
                warningMsg = "Info: Reboot required to continue SQL Installation.";
                // For a service pack, the pending reboot and the instance name are stored under
                // the initializer's key and under its Wow counterpart.
                // UpdateOperationResultOnActionType resets Reboot_Required to "0" after a later
                // service pack run.
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", initializer.RegistryKey + @"\Setup", "Reboot_Required", "1");
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", initializer.RegistryKey + @"\Setup", "Instance_Name", starterConfig.Options.SqlServerInstanceName);
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", initializer.RegistryKeyWow + @"\Setup", "Reboot_Required", "1");
                m_RegistryAdapter.SetRegistryValue("HKEY_LOCAL_MACHINE", initializer.RegistryKeyWow + @"\Setup", "Instance_Name", starterConfig.Options.SqlServerInstanceName);
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Information is remembered in Reboot_Required key under  \"HKLM\\Software\\Siemens\\SQLServerData\\Setup\\ ");
                // Exit code 0 for a service pack. Any other action gets -1.
                operationResult.ExitCode = 0;

              }
            else
            {
                operationResult.ExitCode = -1;
            }
            // For a service pack, the shorter reboot message has replaced the warning text.
            operationResult.ExitMessage = warningMsg;
            return operationResult;
        }


        /// <summary>
        /// Method to Update configuration files
        /// </summary>
        /// <param name="initializer">initializer object containing all environment related arguments</param>
        /// <returns>status</returns>
        private ReturnCode UpdateConfigFile(SqlStarterInitializer initializer)
        {
            // Reads the target drive and path from the SETUPREQUESTS section of the options file.
            string destinationDrive = m_Ini.ReadParamValue("SETUPREQUESTS", "DestinationDrive", initializer.OpFile);
            string destinationPath = m_Ini.ReadParamValue("SETUPREQUESTS", "DestinationPath", initializer.OpFile);
            // No drive: nothing is written, and the result is Information.
            if (string.IsNullOrEmpty(destinationDrive))
            {
                return ReturnCode.Information;
            }
            // Example: drive "D" with path "Data\SQL" gives "D:\Data\SQL". It is stored on
            // initializer.SQLDir and written in quotes.
            initializer.SQLDir = destinationDrive + @":\" + destinationPath;
            int status = m_Ini.WriteParamValue("OPTIONS", "INSTANCEDIR", "\"" + initializer.SQLDir + "\"", initializer.TempControlFile);
            // A negative status from the INSTANCEDIR write is the only Fatal outcome.
            if (status < 0)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Writting Param Value failed ");
                return ReturnCode.Fatal;
            }
            // Only the Express edition also gets INSTALLSHAREDDIR. A failed write of that value is
            // logged, but Information is still returned.
            if (m_Inventory.InventoryData.Edition != SqlMediaVersionEdition.Edition.Express)
            {
                return ReturnCode.Information;
            }
            status = m_Ini.WriteParamValue("OPTIONS", "INSTALLSHAREDDIR", "\"" + initializer.SQLDir + "\"", initializer.TempControlFile);
            if (status >= 0)
            {
                return ReturnCode.Information;
            }
            m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Writting Param Value failed ");
            return ReturnCode.Information;
        }

        /// <summary>
        /// Method to Update Starter config file
        /// </summary>
        /// <param name="starterConfig">staterconfig object</param>
        /// <param name="initializer">intitializer object</param>
        /// <returns>updated starter config file</returns>
        private StarterConfig UpdateStarterConfig(StarterConfig starterConfig, SqlStarterInitializer initializer)
        {
            int status;
            // A non-empty InstanceName in the options file overrides both the instance name and
            // the instance id, in the config object and in the temporary control file. Write
            // failures are only logged.
            string newInstanceName = m_Ini.ReadParamValue("SETUPREQUESTS", "InstanceName", initializer.OpFile);
            if (!string.IsNullOrEmpty(newInstanceName))
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "New instance name : " + newInstanceName);
                starterConfig.Options.SqlServerInstanceName = newInstanceName;
                starterConfig.Options.SqlServerInstanceId = newInstanceName;
                status = m_Ini.WriteParamValue("OPTIONS", "InstanceName", starterConfig.Options.SqlServerInstanceName, initializer.TempControlFile);
                if (status < 0)
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Writting to param file failed");
                }
                // InstanceId is written from the instance name, which equals the id that was just
                // set.
                status = m_Ini.WriteParamValue("OPTIONS", "InstanceId", starterConfig.Options.SqlServerInstanceName, initializer.TempControlFile);
                if (status < 0)
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Writting to param file failed");
                }
            }
            
            string reportInstallation = m_Ini.ReadParamValue("SETUPREQUESTS", "Reporting", initializer.OpFile);
            if (!string.IsNullOrEmpty(starterConfig.Options.SqlServerFeatures) && !string.IsNullOrEmpty(reportInstallation))
            {
                // Contains is a substring test, so a feature list already holding "RS" anywhere is
                // left as it is. Example: "SQLENGINE" with Reporting "1" becomes "SQLENGINE,RS".
                if (!starterConfig.Options.SqlServerFeatures.Contains("RS") && reportInstallation.Equals(1.ToString(CultureInfo.InvariantCulture)))
                {
                    m_Logger.LogMessage(Log.LogTypes.MSG_INFORMATION, MethodBase.GetCurrentMethod().Name, "Reporting feature has been added ");
                    starterConfig.Options.SqlServerFeatures = starterConfig.Options.SqlServerFeatures + ",RS";
                }
            }
            // Features are written back on every call, whether they changed or not.
            status = m_Ini.WriteParamValue("OPTIONS", "Features", starterConfig.Options.SqlServerFeatures, initializer.TempControlFile);
            if (status < 0)
            {
                m_Logger.LogMessage(Log.LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name, "Writting to param file failed");
            }
            return starterConfig;
        }





        /// <summary>
        /// Find whether the instance name is already present in case of Service pack updation
        /// </summary>
        /// <returns>returns true if the instance name is found</returns>
        private bool FindInstanceName()
        {
            // Uses the same match as VerifyInstallation but puts bitness in the filter. Any single
            // match returns true, and the service pack is not checked.
            var systemInventoryBeforeSPInstall = m_SystemInventory.GetInventory(false);
            foreach (var item in systemInventoryBeforeSPInstall.Where(item => item.InventoryData.Edition.Equals(m_Inventory.InventoryData.Edition) && item.InventoryData.Version.Equals(m_Inventory.InventoryData.Version) && item.InventoryData.InstanceName.Equals(m_Inventory.InventoryData.InstanceName, StringComparison.InvariantCultureIgnoreCase) && item.InventoryData.IsX86.Equals(m_Inventory.InventoryData.IsX86)))
            {
                return true;
            }
            return false;
        }
    }
}
