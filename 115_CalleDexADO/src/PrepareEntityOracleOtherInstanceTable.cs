using System.Collections.Generic;
using QuaroVia.Models;
using CalleDex.Common;

namespace CalleDex.ADO
{
    /// <summary> This class prepares an SQL database for later read/write access.
    /// In particular, this class checks or creates the table of entity_oracle_instance 
    /// + part within ArgentAtlas database.
    /// </summary>
    public class PrepareEntityOracleOtherInstanceTable : PrepareSqlTables
    {
        #region Constructor

        /// <summary> Initializes a new instance of the <see cref="PrepareEntityOracleOtherInstanceTable"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string that will be used to
        /// access the remote database.</param>
        public PrepareEntityOracleOtherInstanceTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE")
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
            return typeof (EntityOracleOtherInstanceTable).Name;
        }

        /// <summary> Returns the creation script used to create the SQL table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[PORT] [int] NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL
)
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYORACLEOTHERINSTANCE_ENTITYORACLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS] ([UUID])
ON DELETE CASCADE
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE] CHECK CONSTRAINT [FK_ARGENTATLAS_ENTITYORACLEOTHERINSTANCE_ENTITYORACLE_MOTHER_UUID]
",
 @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }

        #endregion
    }
}
