using System;

namespace Siemens.SQLStarter.ExceptionHandler
{
    public static class ExceptionInfo
    {
        /// <summary>
        /// Puts the message and the stack trace on separate lines. For an exception that was never
        /// thrown, the stack trace is null, so only the message and an empty line remain. A null
        /// argument yields fixed placeholder text instead of throwing, so the result can always be
        /// appended to a log line.
        /// </summary>
        public static string GetFormattedExceptionMessage(Exception ex)
        {
            string formattedExceptionMessage = string.Empty;
            if (ex != null)
            {
                formattedExceptionMessage = ex.Message + Environment.NewLine + ex.StackTrace;
            }
            else
            {
                return "NULL exception object ";
            }
            return formattedExceptionMessage;
        }
    }

    /// <summary>
    /// Carries the OperationResult reached when the installation failed, so a catch block can read
    /// that state along with the message.
    /// </summary>
    public class SqlInstallationException : ExceptionBase
    {
        /// <summary>
        /// Set only by the constructor and exposed read-only, so the state cannot change after the
        /// exception is created.
        /// </summary>
        Siemens.SQLStarter.InstallState.OperationResult m_OperationResult;
        /// <summary>
        /// Expsoing Operationresult class to consumer class to get it at the 
        /// time we work with exception
        /// </summary>
        public Siemens.SQLStarter.InstallState.OperationResult OperationResultState
        {
            get { return m_OperationResult; }
        }

        /// <summary>
        /// Constructor of exception class taking arguments of message and operationresult
        /// </summary>
        public SqlInstallationException(string message, InstallState.OperationResult operationResult)
            : base(message)
        {
            this.m_OperationResult = operationResult;
        }
    }

    /// <summary>
    /// Base class of the exceptions thrown by SQL Starter
    /// </summary>
    public class ExceptionBase : Exception
    {
        /// <summary>
        /// Constructor taking the message of the exception
        /// </summary>
        public ExceptionBase(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor taking the message and the exception that caused it
        /// </summary>
        public ExceptionBase(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Thrown when the log file can not be created or written
    /// </summary>
    public class LogFileException : ExceptionBase
    {
        /// <summary>
        /// Constructor taking the message and the exception that caused it
        /// </summary>
        public LogFileException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Thrown when arguments do not have the expected size
    /// </summary>
    public class ArgumentSizeException : ExceptionBase
    {
        /// <summary>
        /// Constructor taking the message and the exception that caused it
        /// </summary>
        public ArgumentSizeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Thrown when the operating system information can not be read
    /// </summary>
    public class OsException : ExceptionBase
    {
        /// <summary>
        /// Constructor taking the message of the exception
        /// </summary>
        public OsException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when a registry operation fails
    /// </summary>
    public class RegistryOperationException : ExceptionBase
    {
        /// <summary>
        /// Constructor taking the message of the exception
        /// </summary>
        public RegistryOperationException(string message)
            : base(message)
        {
        }
    }
}
