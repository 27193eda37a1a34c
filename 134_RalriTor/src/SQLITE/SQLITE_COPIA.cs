/*
 * Sets up and clears the SQLite target of a table copy. Initialize parses the JSON settings into
 * SQLiteInitJson and builds the connection string from them. If the database file is missing, it
 * creates it; any exception is logged and returned as false. ClearSqlTable deletes every row of a
 * named table over a connection it opens and disposes itself. Derived classes supply TestSqlTable,
 * and the constructor stores the progress callback in a public property.
 */
using DrareVel;
using log4net;
using Newtonsoft.Json;
using System.Data.SQLite;
using System.IO;

namespace RalriTor.SQLITE
{
    public abstract class SQLITE_COPIA : COPIA_Interface
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public UpdateProgressMessage updateProgressMessage { get; set; }

        /// <summary>
        /// This routines initializes conditions necessary for a successful CopyFromDataTable call
        /// </summary>
        /// <param name="Json">Connection parameters</param>
        /// <param name="connectionString"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public bool Initialize(string Json, out string connectionString, out COPIA_InitExtra parameters)
        {
            connectionString = string.Empty;
            parameters = null;

            try
            {
                // Errors from parsing or from building the connection string are caught below,
                // logged and returned as false, so callers must check the result.
                SQLiteInitJson sqlParm = JsonConvert.DeserializeObject<SQLiteInitJson>(Json);
                // parameters is set before any later step can throw, so callers still get the
                // parsed settings when Initialize returns false.
                parameters = sqlParm;

                connectionString = sqlParm.MakeConnectionString();

                // Create the sqlite database if it does not exist.
                if (!File.Exists(sqlParm.database))
                {
                    // When the file is absent, the result of creating it becomes the return value;
                    // an existing file is reused without further checks here.
                    return PrepareSqlTables.CreateDatabase(connectionString);
                }
            }
            catch (System.Exception x)
            {
                log.Error("Initialize failed", x);
                return false;
            }

            return true;
        }


        public abstract bool TestSqlTable(string connectionString, string sqlTable);

        /// <summary>
        /// Clears SQL database
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="sqlTable"></param>
        /// <param name="bUseTruncate"></param>
        public void ClearSqlTable(string connectionString, string sqlTable, bool bUseTruncate)
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    // The statement has no WHERE clause, so all rows go. The brackets quote the
                    // table name so names with spaces are accepted.
                    using (SQLiteCommand cmd = new SQLiteCommand(string.Format("DELETE FROM [{0}]", sqlTable), conn))
                    {
                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SQLiteException e)
            {
                // Only SQLiteException is turned into MyUserException; other exceptions propagate
                // unchanged.
                throw new MyUserException("Could not truncate SQL Table: {0} ({1})", sqlTable, e.Message);
            }
        }

        public SQLITE_COPIA(UpdateProgressMessage updateProgressMessage)
        {
            this.updateProgressMessage = updateProgressMessage;
        }
    }
}
