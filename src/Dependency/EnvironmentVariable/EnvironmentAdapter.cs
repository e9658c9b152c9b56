/*
 * Wraps Environment, security-identifier lookup and Guid creation behind ISystemAdapter, so
 * callers query the host through one object. Most methods catch the failures they expect, log them
 * through the constructor's logger and return null or an empty string instead of a value. The two
 * account-name methods wrap a successful result in double quotes, but their empty failure result
 * has no quotes.
 */
using System;
using System.Reflection;
using System.Security;
using Siemens.SQLStarter.Dependency.Logger;
using static Siemens.SQLStarter.Dependency.Logger.Log;
using Siemens.SQLStarter.ExceptionHandler;
using System.Security.Principal;
using System.ComponentModel;

namespace Siemens.SQLStarter.Dependency.EnvironmentVariable
{
    public class EnvironmentAdapter : ISystemAdapter
    {
        #region Private Members

        private readonly ILogger m_Logger;

        #endregion Private Members

        public EnvironmentAdapter()
        { }

        public EnvironmentAdapter(ILogger logger)
        {
            m_Logger = logger;
        }
        /// <summary>
        /// Checks if current system is a 64-bit operating system.
        /// </summary>
        /// <returns>true if system is a 64 bit operating system;otherwise false.</returns>
        public bool CheckIs64BitOs()
        {
            // Reports the bitness of the operating system, not of the process, so a 32-bit process
            // on 64-bit Windows still gets true.
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// Fetches the translation of a system variable into a string.
        /// </summary>
        /// <param name="environmentVariable"> Variable string</param>
        /// <returns> Fetched enviromnent variable value; Returns null if the variable is not passed.</returns>
        public string GetEnvironmentVariableValue(string environmentVariable)
        {
            try
            {
                // A null or empty name returns null without calling Environment. An unset variable
                // also returns null, so callers cannot tell the two cases apart.
                return (!string.IsNullOrEmpty(environmentVariable))
                    ? Environment.GetEnvironmentVariable(environmentVariable)
                    : null;
            }
            catch (SecurityException exception)
            {
                m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                                    "Getting EnvironmentVariable falied:" + environmentVariable +
                                    ExceptionInfo.GetFormattedExceptionMessage(exception));
                return null;
            }
        }

        /// <summary>
        /// Gets the OS service pack
        /// </summary>
        /// <returns>Os service pack as a string</returns>
        public string GetOsServicePackVersion()
        {
            try
            {
                // ServicePack is an empty string when no service pack is installed, which is the
                // same value returned after a logged failure.
                return Environment.OSVersion.ServicePack;
            }
            catch (InvalidOperationException exception)
            {
                m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                                    "Getting Os version falied:" + ExceptionInfo.GetFormattedExceptionMessage(exception));
            }
            return string.Empty;
        }

        public string GetSystemUserName()
        {
            try
            {
                // Example: machine HOST1 and user USER1 give "HOST1\USER1" with the quote
                // characters included in the string.
                return "\"" + Environment.MachineName + "\\" + Environment.UserName + "\"";
            }
            catch (InvalidOperationException exception)
            {
                m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                                    "Getting Machine Name falied:" + ExceptionInfo.GetFormattedExceptionMessage(exception));
            }
            return string.Empty;
        }

        public string GetLocalSystemAccountName()
        {
            try
            {
                // S-1-5-18 is the well-known SID of the local system account. Translate resolves
                // it to the account name in the system's language, for example NT AUTHORITY\SYSTEM
                // on English systems, so the name is looked up rather than written as a literal.
                var systemUserSecurityId = new SecurityIdentifier("S-1-5-18");
                var systemUserNtAccountName = (NTAccount)systemUserSecurityId.Translate(typeof(NTAccount));
                return "\"" + systemUserNtAccountName.Value + "\"";
            }

            catch (IdentityNotMappedException exception)
            {
                m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                    "Fetching Local System Account Name falied:" + ExceptionInfo.GetFormattedExceptionMessage(exception));
            }
            catch (Win32Exception exception)
            {
                m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                    "Fetching Local System Account Name falied:" + ExceptionInfo.GetFormattedExceptionMessage(exception));
            }

            return string.Empty;
        }

        public string GetFolderPath(Environment.SpecialFolder systemFolderName)
        {
            try
            {
                // Environment.GetFolderPath returns an empty string for a folder that does not
                // exist on this machine. It throws ArgumentException for a value outside the enum,
                // which is logged below and turned into null.
                return !string.IsNullOrEmpty(systemFolderName.ToString()) ? Environment.GetFolderPath(systemFolderName) : null;
            }
            catch (PlatformNotSupportedException pe)
            {
                m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                                    "Fetching folder path failed  " + ExceptionInfo.GetFormattedExceptionMessage(pe));
                return null;
            }
            catch (ArgumentException argException)
            {
                m_Logger.LogMessage(LogTypes.MSG_ERROR, MethodBase.GetCurrentMethod().Name,
                                    "Fetching folder path failed  " + ExceptionInfo.GetFormattedExceptionMessage(argException));
                return null;
            }
        }

        /// <summary>
        /// Generates a GUID
        /// </summary>
        /// <returns>A new GUID</returns>
        public Guid GetGuid()
        {
            // Each call returns a new random Guid, and nothing is cached.
            return Guid.NewGuid();
        }

    }


}
