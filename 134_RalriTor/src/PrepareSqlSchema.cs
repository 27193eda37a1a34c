/*
 * Checks for and creates SQL Server schemas through SqlClient. Both public methods open their own
 * connection from a connection string, while the private ExistSchema runs a parameterised query on
 * information_schema.schemata and reports whether any row came back. CreateSchema issues CREATE
 * SCHEMA and then re-checks with that same query, so a true result means the schema is visible
 * afterwards. Each method logs and returns false on an exception instead of throwing.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using DrareVel;
using log4net;

namespace RalriTor
{
    public class PrepareSqlSchema
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// CloseConnection closes the passed connection when the reader is disposed, so the
        /// connection cannot be reused after this call.
        /// </summary>
        private static bool ExistSchema(SqlConnection connection, string schema)
        {
            try
            {
                // Create and Execute SqlCommand  
                using (var command = new SqlCommand("SELECT schema_name FROM information_schema.schemata WHERE schema_name = @NAME", connection))
                {
                    command.Parameters.Add(new SqlParameter("@NAME", schema));

                    using (SqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection))
                    {
                        return reader.HasRows;
                    }
                }
            }
            catch (SqlException ex)
            {
                log.ErrorFormat("Could not query info for SQL schema: {0} ({1})", schema, ex.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        public static bool ExistSchema(string connectionString, string schema)
        {
            try
            {
                // The comparison is exact and case-sensitive, so only the string "dbo" skips the
                // query and the connection.
                if (schema == "dbo")    // ignore "dbo" (always there)
                    return true;

                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    return ExistSchema(connection, schema);
                }
            }
            catch (SqlException ex)
            {
                log.ErrorFormat("Could not query info for SQL schema: {0} ({1})", schema, ex.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        public static bool CreateSchema(string connectionString, string schema)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();

                    // Open Connection, Create and Execute SqlCommand  
                    using (var command = new SqlCommand(String.Format("CREATE SCHEMA [{0}] AUTHORIZATION [dbo]", (schema ?? String.Empty).Replace("]", "]]")), connection))
                    {
                        // Example: schema a]b produces CREATE SCHEMA [a]]b] AUTHORIZATION [dbo],
                        // keeping the name inside the brackets; a null schema is sent as an empty
                        // name.
                        command.ExecuteNonQuery();

                        // The check reuses the open connection, which the reader then closes
                        // before the using block disposes it.
                        return ExistSchema(connection, schema);
                    }
                }
            }
            catch (SqlException ex)
            {
                // SqlExceptions, such as the one raised when the schema already exists, are logged
                // as errors and give false rather than propagating.
                log.ErrorFormat("Could not query info for SQL schema: {0} ({1})", schema, ex.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }
    }
}
