using System.Collections.Generic;
using QuaroVia.Models;
using CalleDex.Common;

namespace CalleDex.ADO
{
    /// <summary> This class prepares an SQL database for later read/write access.
    /// In particular, this class checks or creates the table of entity_sql_server_instance 
    /// + part within ArgentAtlas database.
    /// </summary>
    public class PrepareEntitySQLOtherInstanceTable : PrepareSqlTables
    {
        #region Constructor

        /// <summary> Initializes a new instance of the <see cref="PrepareEntitySQLOtherInstanceTable"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string that will be used to
        /// access the remote database.</param>
        public PrepareEntitySQLOtherInstanceTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE")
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
            return typeof (EntitySQLOtherInstanceTable).Name;
        }

        /// <summary> Returns the creation script used to create the SQL table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[PORT] [int] NULL,
	[DATABASE] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL,
	[TRUST_SERVER_CERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL
)
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYSQLOTHERINSTANCE_ENTITYSQL_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS] ([UUID])
ON DELETE CASCADE
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE] CHECK CONSTRAINT [FK_ARGENTATLAS_ENTITYSQLOTHERINSTANCE_ENTITYSQL_MOTHER_UUID]
",
 @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }

        #endregion
    }
}
