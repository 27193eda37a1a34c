using System.Collections.Generic;
using QuaroVia.Models;
using CalleDex.Common;

namespace CalleDex.ADO
{
    /// <summary> This class prepares an SQL database for later read/write access.
    /// In particular, this class checks or creates the table of entity_sql_server_params 
    /// + part within ArgentAtlas database.
    /// </summary>
    public class PrepareEntitySQLTable : PrepareSqlTables
    {
        #region Constructor

        /// <summary> Initializes a new instance of the <see cref="PrepareEntitySQLTable"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string that will be used to
        /// access the remote database.</param>
        public PrepareEntitySQLTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS")
        {
        }

        #endregion

        #region Prepare Table

        /// <summary> Returns the database object name used to check if the database has been created
        /// or not.
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            return typeof (EntitySQLTable).Name;
        }

        /// <summary> Returns the creation script used to create the SQL table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[PORT] [int] NULL,
	[DATABASE] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL,
	[SQL_IMPERSONATION] [nvarchar](256) NULL,
	[TRUST_SERVER_CERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL
)
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYSQL_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS] CHECK CONSTRAINT [FK_ARGENTATLAS_ENTITYSQL_ENTITY_MOTHER_UUID]
",
            }.ToArray();
        }

        #endregion
    }
}
