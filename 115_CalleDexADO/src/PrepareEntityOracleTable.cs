using System.Collections.Generic;
using QuaroVia.Models;
using CalleDex.Common;

namespace CalleDex.ADO
{
    /// <summary> This class prepares an SQL database for later read/write access.
    /// In particular, this class checks or creates the table of entity_oracle_params 
    /// + part within ArgentAtlas database.
    /// </summary>
    public class PrepareEntityOracleTable : PrepareSqlTables
    {
        #region Constructor

        /// <summary> Initializes a new instance of the <see cref="PrepareEntityOracleTable"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string that will be used to
        /// access the remote database.</param>
        public PrepareEntityOracleTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS")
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
            return typeof (EntityOracleTable).Name;
        }

        /// <summary> Returns the creation script used to create the SQL table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[PORT] [int] NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL
)
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYORACLE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS] CHECK CONSTRAINT [FK_ARGENTATLAS_ENTITYORACLE_ENTITY_MOTHER_UUID]
",
            }.ToArray();
        }

        #endregion
    }
}
