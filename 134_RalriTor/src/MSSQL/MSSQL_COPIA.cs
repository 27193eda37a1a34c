/*
 * Turns JSON settings for a SQL Server target into a connection string, and makes sure the named
 * database exists. It first builds the working connection string. It then points the same settings
 * object at master, looks the name up in sys.databases and creates the database if no row comes
 * back. Subclasses share ClearSqlTable, which empties a table in the dbo schema. They must also
 * supply their own table check.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using Newtonsoft.Json;

namespace RalriTor.MSSQL
{
    using DrareVel;

    /// <summary>
    /// Settings read from the Initialize JSON. Json.NET fills these properties by matching JSON
    /// keys to their names.
    /// </summary>
    public class SQLServerInitJson : COPIA_InitExtra
    {
        public string sql_server { get; set; }
        public string database { get; set; }

        public string sql_logon { get; set; }
        public string sql_password { get; set; }
        public SQLMILogonOption? sqlmi { get; set; }

        public bool TrustServerCertificate { get; set; }
        public bool Encrypt { get; set; }

        /// <summary>
        /// Passes every setting here, plus connectStringExtra, to Utilities.MakeConnectionString as
        /// a SQLServer string. The result follows the current value of database, which Initialize
        /// swaps for a moment.
        /// </summary>
        public string MakeConnectionString()
        {
            return Utilities.MakeConnectionString(SQLType.SQLServer, sql_server, database, sqlmi, sql_logon, sql_password,
                                                    TrustServerCertificate, Encrypt, connectStringExtra);
        }
    }

    public abstract class MSSQL_COPIA : COPIA_Interface
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UpdateProgressMessage updateProgressMessage { get; set; }

        public MSSQL_COPIA(UpdateProgressMessage updateProgressMessage)
        {
            this.updateProgressMessage = updateProgressMessage;
        }

        /// <summary>
        /// Returns false only when deserializing the JSON or building the main connection string
        /// throws. If the master check or the CREATE DATABASE fails with a SqlException, that is
        /// only logged and the method still returns true. On success, parameters is the
        /// deserialized settings object itself.
        /// </summary>
        public bool Initialize(string Json, out string connectionString, out COPIA_InitExtra parameters)
        {
            connectionString = string.Empty;
            parameters = null;
            try
            {
                var settings = JsonConvert.DeserializeObject<SQLServerInitJson>(Json);

                parameters = settings;
                connectionString = settings.MakeConnectionString();

                string database = settings.database;

                //Check Database
                try
                {
                    // Builds the master connection string by changing the shared settings object.
                    // It then puts the original name back so the parameters handed to the caller
                    // keep it.
                    settings.database = "master";
                    string masterConnectionString = settings.MakeConnectionString();
                    settings.database = database;

                    bool bDatabaseExist = false;
                    using (var conn = new SqlConnection(masterConnectionString))
                    {
                        conn.Open();

                        using (var cmd = new SqlCommand("SELECT database_id FROM sys.databases WHERE Name = @name", conn))
                        {
                            // A null name is sent as DBNull, so the lookup finds no row.
                            cmd.Parameters.AddWithValue("@name", (object)database ?? DBNull.Value);
                            // ExecuteScalar gives null when no row matches. A value that fails to
                            // parse leaves i at 0, so only a database_id above zero counts as
                            // existing.
                            object val = cmd.ExecuteScalar();
                            if (val != null)
                            {
                                int i;
                                Int32.TryParse(val.ToString(), out i);
                                bDatabaseExist = i > 0;
                            }
                        }

                        if (!bDatabaseExist)
                        {
                            // Closing brackets in the name are doubled so the whole name stays one
                            // bracketed identifier, e.g. a]b becomes [a]]b].
                            using (var cmd = new SqlCommand(String.Format("CREATE DATABASE [{0}]", (database ?? String.Empty).Replace("]", "]]")), conn))
                            {
                                cmd.ExecuteNonQuery();
                                log.WarnFormat("*** CREATED DATABASE: {0}", database);
                            }
                        }
                    }
                }
                catch (SqlException sqlEx)
                {
                    log.ErrorFormat("*** Could not check existence of database: {0} ({1})", database, sqlEx.Message);
                }

                return true;
            }
            catch (Exception x)
            {
                log.Error("Initialize failed", x);
                return false;
            }
        }

        /// <summary>
        /// bUseTruncate picks TRUNCATE TABLE over DELETE FROM. Any SqlException, including one from
        /// opening the connection, is rethrown as MyUserException with the server's message.
        /// </summary>
        public void ClearSqlTable(string connectionString, string sqlTable, bool bUseTruncate)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    string sql;
                    if (bUseTruncate)
                        sql = string.Format("TRUNCATE TABLE [dbo].[{0}]", sqlTable);
                    else
                        sql = string.Format("DELETE FROM [dbo].[{0}]", sqlTable);

                    var cmd = new SqlCommand(sql, conn);
                    conn.Open();

                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqlException sqlEx)
            {
                throw new MyUserException("Could not truncate SQL Table: [dbo].{0} ({1})", sqlTable, sqlEx.Message);
            }
        }

        public abstract bool TestSqlTable(string connectionString, string sqlTable);
    }
}
