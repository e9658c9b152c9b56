using System;

namespace Siemens.SQLStarter.ExceptionHandler
{
    public static class ExceptionInfo
    {
        public static string GetFormattedExceptionMessage(Exception ex)
        {
            string formattedExceptionMessage = string.Empty;
            if (ex != null)
            {
                formattedExceptionMessage = ex.StackTrace;
            }
            else
            {
                return "NULL exception object ";
            }
            return formattedExceptionMessage;
        }
    }

    public class SqlInstallationException : ExceptionBase
    {
        Siemens.SQLStarter.InstallState.OperationResult m_OperationResult;
        /// <summary>
        /// Expsoing Operationresult class to consumer class to get it at the 
        /// time we work with exception
        /// </summary>
        public Siemens.SQLStarter.InstallState.OperationResult OperationresultState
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
}
