/*
 * Holds the outcome of an install operation as plain settable properties: exit code, exit message,
 * return code status, installer action, target instance name, and integer flags for reboot, repair
 * and setup success. It has no logic of its own; SqlInstallationException carries an instance
 * through OperationResultState so handlers can read the result.
 */
using Siemens.SQLStarter.Diagnostics;

namespace Siemens.SQLStarter.InstallState
{
    public class OperationResult
    {
        private int m_ExitCode;
        /// <summary>
        /// The string fields start as empty strings rather than null, but the setters accept null.
        /// </summary>
        private string m_InstanceName = string.Empty;
        private ReturnCode m_ReturnCodeStatus;
        /// <summary>
        /// These flags are stored as int rather than bool, and nothing here gives meaning to their
        /// values.
        /// </summary>
        private int m_IsRebootRequired;
        private int m_IsRepairRequired;
        private string m_ExitMessage = string.Empty;
        private Media.InstallerAction m_InstallerAction;
        private int m_SetupSucceded;
        public int ExitCode
        {
            get { return m_ExitCode; }
            set { m_ExitCode = value; }
        }

        public ReturnCode ReturnCodeStatus
        {
            get { return m_ReturnCodeStatus; }
            set { m_ReturnCodeStatus = value; }
        }

        public string InstanceName
        {
            get { return m_InstanceName; }
            set { m_InstanceName = value; }
        }

        public int IsRebootRequired
        {
            get { return m_IsRebootRequired; }
            set { m_IsRebootRequired = value; }
        }

        public int IsRepairRequired
        {
            get { return m_IsRepairRequired; }
            set { m_IsRepairRequired = value; }
        }

        public Media.InstallerAction InstallerAction
        {
            get { return m_InstallerAction; }
            set { m_InstallerAction = value; }
        }

        public int SetupSucceded
        {
            get { return m_SetupSucceded; }
            set { m_SetupSucceded = value; }
        }

        public string ExitMessage
        {
            get { return m_ExitMessage; }
            set { m_ExitMessage = value; }
        }
    }
}
