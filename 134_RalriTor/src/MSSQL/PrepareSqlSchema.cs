/*
 * Checks for and creates SQL Server schemas. The private ExistSchema overload runs the lookup on
 * an already-open connection and is shared by both public methods; CreateSchema reuses its own
 * connection to confirm the result. Every SQL or other exception is logged and turned into a false
 * return instead of propagating.
 */
using DrareVel;
using log4net;
using System;
using System.Reflection;
using System.Data.SqlClient;
using System.Transactions;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity;

namespace RalriTor.MSSQL {
    public class PrepareSqlSchema {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns true when at least one schema row matches the name. CloseConnection closes the
        /// passed connection once the reader is disposed, so the connection cannot be reused by the
        /// caller afterwards.
        /// </summary>
        static bool ExistSchema(SqlConnection connection, string schema) {
            try {
                using (SqlCommand command = new SqlCommand("SELECT schema_name FROM information_schema.schemata WHERE schema_name = @NAME", connection)) {
                    command.Parameters.Add(new SqlParameter("@NAME", schema));

                    using (SqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection)) {
                        return reader.HasRows;
                    }
                }
            } catch (SqlException ex) {
                log.ErrorFormat("Could not query info for SQL schema: {0} ({1})", schema, ex.Message); ;
            } catch (Exception ex) {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString()); ;
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace); ;
            }

            return false;
        }

        /// <summary>
        /// Opens its own connection, which the using block disposes even when the lookup closed it
        /// first.
        /// </summary>
        public static bool ExistSchema(string connectionString, string schema) {
            try {
                using (SqlConnection conn = new SqlConnection(connectionString)) {
                    conn.Open();
                    return ExistSchema(conn, schema);
                }
            } catch (System.Data.SqlClient.SqlException ex) {
                log.ErrorFormat("Could not query info for SQL schema: {0} ({1})", schema, ex.Message); ;
            } catch (Exception ex) {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString()); ;
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace); ;
            }

            return false;
        }

        public static bool CreateSchema(string connectionString, string schema) {
            try {
                using (SqlConnection conn = new SqlConnection(connectionString)) {
                    conn.Open();
                    // Doubling "]" keeps the name inside the brackets, so a]b becomes [a]]b]. A
                    // null schema throws here and ends in the general catch, returning false.
                    using (SqlCommand command = new SqlCommand(
                        string.Format("CREATE SCHEMA [{0}] AUTHORIZATION [dbo]", schema.Replace("]", "]]")),
                        conn)) {
                        command.ExecuteNonQuery();
                        // Confirms the schema is now visible. If CREATE SCHEMA fails, for instance
                        // because the schema already exists, the SqlException skips this and the
                        // method returns false.
                        return ExistSchema(conn, schema);
                    }
                }
            } catch (SqlException ex) {
                log.ErrorFormat("Could not query info for SQL schema: {0} ({1})", schema, ex.Message); ;
            } catch (Exception ex) {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString()); ;
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace); ;
            }

            return false;
        }
    }
}
