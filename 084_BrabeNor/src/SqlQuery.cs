/*
 * Runs one non-query SQL statement or stored procedure per FireAlert call. It uses SqlClient for
 * SQL Server, or any ODBC source when bUseODBC is set. Both branches take the same steps: open the
 * connection, build the command, apply Timeout and the stored-procedure flag, bind ParameterNames
 * and ParameterValues pairwise by index, then execute and keep the affected-row count. The count
 * only picks the wording of an informational log line. Any exception is logged and yields false.
 */
using AAMCommon;
using DrareVel;
using log4net;
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Reflection;

namespace BrabeNor
{
    public class SqlQuery : PelvatraAlert
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);       // Logging

        /// <summary>
        /// Passed unchanged to whichever provider bUseODBC selects, so its syntax must match that
        /// provider.
        /// </summary>
        public string ConnectionString { get; set; }
        public bool bUseODBC { get; set; }
        public string Query { get; set; }
        /// <summary>
        /// Paired with ParameterValues by index, and bound only when both arrays are non-null. The
        /// loop runs over the names, so a shorter values array throws IndexOutOfRangeException,
        /// which is caught and returns false. Extra values are ignored.
        /// </summary>
        public string[] ParameterNames { get; set; }
        public object[] ParameterValues { get; set; }
        public bool bStoreProcedure { get; set; }
        /// <summary>
        /// Applied only when positive; zero or a negative value leaves the provider's default
        /// command timeout.
        /// </summary>
        public int Timeout { get; set; }

        public bool IsLongRunning()
        {
            return false;
        }

        public bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, LogLineCallback logger = null, object data = null)
        {
            try
            {
                int nRows;

                // The two branches differ only in provider types and in how parameters are added.
                if (!bUseODBC)
                {
                    using (SqlConnection conn = new SqlConnection(this.ConnectionString))
                    {
                        conn.Open();

                        SqlCommand cmd = new SqlCommand(this.Query, conn);
                        if (Timeout > 0)
                            cmd.CommandTimeout = Timeout;

                        if (bStoreProcedure)
                            cmd.CommandType = CommandType.StoredProcedure;

                        // A null on either side means the command runs with no parameters at all.
                        if (this.ParameterNames != null && this.ParameterValues != null)
                        {
                            for (int i = 0; i < this.ParameterNames.Length; i++)
                            {
                                SqlParameter param = new SqlParameter();
                                param.ParameterName = this.ParameterNames[i];
                                param.Value = this.ParameterValues[i];
                                cmd.Parameters.Add(param);
                            }
                        }

                        // Executed inside the using, so the connection closes before the result is
                        // logged.
                        nRows = cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    using (OdbcConnection conn = new OdbcConnection(ConnectionString))
                    {
                        conn.Open();

                        OdbcCommand cmd = new OdbcCommand(this.Query, conn);
                        if (Timeout > 0)
                            cmd.CommandTimeout = Timeout;

                        if (bStoreProcedure)
                            cmd.CommandType = CommandType.StoredProcedure;

                        if (this.ParameterNames != null && this.ParameterValues != null)
                        {
                            // ODBC binds parameters by position, so the array order must match the
                            // placeholders in Query.
                            for (int i = 0; i < this.ParameterNames.Length; i++)
                                cmd.Parameters.AddWithValue(this.ParameterNames[i], this.ParameterValues[i]);
                        }

                        nRows = cmd.ExecuteNonQuery();
                    }
                }

                // Counts of zero or below, including -1 for statements that report no count, share
                // the "no row" message.
                if (nRows <= 0)
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, string.Format("Successfully executed query with no row affected ({0})", this.Query));
                else if (nRows == 1)
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, String.Format("Successfully executed query with one row affected ({0})", Query));
                else
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, string.Format("Successfully executed query with {0} rows affected ({1})", nRows, this.Query));

                // Success here means only that the statement ran without throwing; the row count
                // does not affect the result.
                return true;

            }
            catch (Exception ex)
            {
                // Connection, SQL and binding failures all end here and give false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                if (logger != null)
                    logger(OmegaErrLevel.CRITICAL, ex.ExceptionToString(), data);
            }
            return false;
        }
    }
}
