/*
 * Sets up a SQL Server Compact database from a JSON settings string and removes the rows of a
 * table in it. Initialize deserializes the JSON into a SQLServerCompactInitJson and returns it as
 * the init extras, together with the connection string built from it. When the file named by
 * database does not exist, Initialize creates it through PrepareSqlTables.CreateDatabase.
 * ClearSqlTable opens its own connection on each call and deletes every row of one table. Concrete
 * subclasses supply TestSqlTable.
 */
namespace RalriTor.SCE
{
    using System;
    using System.Reflection;
    using log4net;
    using System.Data.SqlServerCe;
    using System.IO;
    using DrareVel;
    using Newtonsoft.Json;
    using RalriTor.SQLITE;

    public abstract class SCE_COPIA : COPIA_Interface
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UpdateProgressMessage updateProgressMessage { get; set; }

        public SCE_COPIA(UpdateProgressMessage updateProgressMessage)
        {
            this.updateProgressMessage = updateProgressMessage;
        }

        /// <summary>
        /// On a parse or build error this logs and returns false, leaving connectionString empty
        /// and parameters null. A file that already exists is neither opened nor checked before
        /// true is returned.
        /// </summary>
        public bool Initialize(string Json, out string connectionString, out COPIA_InitExtra parameters)
        {
            connectionString = String.Empty;
            parameters = null;

            try
            {
                SQLServerCompactInitJson o = JsonConvert.DeserializeObject<SQLServerCompactInitJson>(Json);

                parameters                      = o;
                connectionString                = o.MakeConnectionString();

                // The return value of CreateDatabase becomes the result, so a failure to create
                // the file makes Initialize return false.
                if (!File.Exists(o.database))
                    return PrepareSqlTables.CreateDatabase(connectionString);

                return true;        //// assume we are good to go
            }
            catch (Exception x)
            {
                log.Error("Initialize failed", x);
            }
            return false;
        }

        public abstract bool TestSqlTable(string connectionString, string sqlTable);

        public void ClearSqlTable(string connectionString, string sqlTable, bool bUseTruncate)
        {
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {
                    using (SqlCeCommand cmd = new SqlCeCommand(String.Format("DELETE FROM [{0}]", sqlTable), conn))
                    {
                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (SqlCeException x)
            {
                // Only SqlCeException is turned into MyUserException, with the table name and the
                // provider message. Any other exception reaches the caller unchanged.
                throw new MyUserException("Could not truncate SQL Table: {0} ({1})", sqlTable, x.Message);
            }
        }
    }
}
