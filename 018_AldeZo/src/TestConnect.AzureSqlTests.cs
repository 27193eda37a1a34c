/*
 * Checks whether an Azure SQL database can be opened with the given logon settings, or records
 * that no such check is configured. Both methods pre-increment the shared test counter, append a
 * timestamped heading and an outcome line to the caller's report string, and end the entry with
 * three newlines so entries stay apart. Only the live test consults the status callback, so only
 * it can be cancelled.
 */
using System;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;
using Oracle.ManagedDataAccess.Client;
using NorviRa;

using nsoftware.IPWorksSSH;
using log4net;
using QuaroVia.Models;
using System.Timers;
using DrareVel;

namespace AldeZo
{
    /// <summary>
    /// TestConnect.cs - add abilities to test connectivity
    /// </summary>
    public static partial class TestConnect
    {
        #region Private Variables

        /// <summary>
        /// Logger obtained by reflection on the declaring type, so its entries are tagged with
        /// TestConnect; being static, it is visible to every partial part of the class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //Exchange Versions
        private static string[] EX_VERSIONS = new[] {"Exchange 2007 SP1",
                                                        "Exchange 2010",
                                                        "Exchange 2010 SP1",
                                                        "Exchange 2010 SP2",
                                                        "Exchange 2013",
                                                        "Exchange 2013 SP1",
                                                        "Exchange 2016",
                                                        "Exchange 2019"
                                                        };

        #endregion Private Variables

        /// <summary>
        /// Test Azure SQL DB connection
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="fqdn"></param>
        /// <param name="port"></param>
        /// <param name="method"></param>
        /// <param name="logon"></param>
        /// <param name="password"></param>
        /// <param name="database"></param>
        /// <param name="iTestCount"></param>
        /// <param name="reason"></param>
        /// <param name="fnUpdateTestConnectStatus"></param>
        /// <returns></returns>
        public static bool TestAzureSQLConnect(string machine, string fqdn, int port, SQLMILogonOption method, string logon, string password, string database, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // The counter is pre-incremented, so a caller starting at 0 sees "Test 1" and
            // iTestCount stays 1 afterwards, even if the test is then cancelled.
            string sMsg = string.Format("{0} - Test {1}: Access of Azure SQL Database" + Environment.NewLine,
                    DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            // A true reply means cancel. The throw happens before the try block, so nothing is
            // added to reason. A null callback yields null, which does not equal true, so the test
            // proceeds.
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sMsg, false) == true)
            {
                throw new MyUserException("User Cancelled");
            }
            reason += sMsg;

            try
            {
                // The using block disposes the connection as soon as Open returns.
                using (SqlConnection connection = new SqlConnection(Utilities.GetAzureSQLMIConnectionString(method, fqdn, port, logon, password, database, 30)))
                {

                    // Opening is the whole test; no query runs.
                    connection.Open();
                    reason += string.Format("{0} - [VALID]" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"));
                }
                return true;
            }
            catch (Exception ex)
            {
                reason += string.Format("{0} - *** Exception *** {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                // Runs after either the success line or the exception line, so every entry ends
                // with the same gap.
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }

        /// <summary>
        /// Azure SQL is not configured
        /// </summary>
        /// <param name="iTestCount"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public static bool TestAzureSQLNotConfigured(ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // The callback parameter is not used here, so this entry cannot be cancelled.
            reason += string.Format("{0} - Test {1}: Access of Azure SQL Database" + Environment.NewLine,
                    DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            reason += string.Format("{0} - *** Not Configured ***" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"));
            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;

            return false;
        }
    }
}
