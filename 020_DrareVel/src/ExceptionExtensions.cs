/*
 * Turns exception chains into text, writes them to a log4net logger, and sorts SqlException error
 * numbers into connection-level failures and others. The string helpers recurse through
 * InnerException, and LogException uses the full-chain form.
 */
using System;
using System.Text;
using log4net;
using System.Reflection;
using System.Data.SqlClient;
using BrireVia;
using nsoftware.IPWorksZip;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace DrareVel
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The logger is named after the declaring class and shared by every call.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Recursively appends each message in the InnerException chain, outermost first, with a
        /// separator line before each inner part; stack traces are left out.
        /// </summary>
        public static string ExceptionToString(this Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(ex.Message);
            if (ex.InnerException != null)
            {
                sb.AppendLine("------------------------- Inner Exception: ----------------------------");
                sb.AppendLine(ex.InnerException.ExceptionToString());             
            }

            return sb.ToString();
        }

        /// <summary>
        /// Recurses to the innermost exception and returns only its message.
        /// </summary>
        public static string ExceptionSimpleToString(this Exception ex)
        {
            if (ex.InnerException == null)
            {
                return ex.Message;
            }
            else
            {
                return ex.InnerException.ExceptionSimpleToString();
            }
        }

        /// <summary>
        /// Thread aborts are lowered to Debug only while bExcludeThreadAbortException is true;
        /// everything else is logged at Fatal, followed by the outer exception's stack trace.
        /// </summary>
        public static void LogException(this Exception ex, string method, bool bExcludeThreadAbortException = true)
        {
            //ThreadAbortException is generated when the Exit process button is clicked, don't log it. 
            if (ex is System.Threading.ThreadAbortException && bExcludeThreadAbortException)
            {
                log.DebugFormat("Unhandled Exception in {0}: {1}", method, ex.ExceptionToString());
            }
            else
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", method, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }            
        }

        public static bool IsSQLConnectionException(this SqlException ex)
        {
            // Returns true for the listed numbers, which are treated as connection or availability
            // failures, and false for every other SQL error.
            switch (ex.Number)
            {
                case 53:                //Server not found              
                case 258:               //Sql timeout
                case 4060:              //DB doesn't exist    
                case 18456:             //Login error   
                case 10054:             //The remote system forcibly closed an existing connection.
                case 10053:             //The client forcibly closed an existing connection.  
                case 11001:
                    return true;
                default:
                    return false;
            }
        }
    }
}
