using System.Collections.Generic;
using QuaroVia.Models;
using CalleDex.Common;

namespace CalleDex.ADO
{
    /// <summary> This class prepares an SQL database for later read/write access.
    /// In particular, this class checks or creates the table of entity_exchange_params 
    /// + part within ArgentAtlas database.
    /// </summary>
    public class PrepareEntityExchangeTable : PrepareSqlTables
    {
        #region Constructor

        /// <summary> Initializes a new instance of the <see cref="PrepareEntityExchangeTable"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string that will be used to
        /// access the remote database.</param>
        public PrepareEntityExchangeTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS")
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
            return typeof (EntityExchangeTable).Name;
        }

        /// <summary> Returns the creation script used to create the SQL table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[VERSION] [int] NOT NULL,
	[CONNECTION_URI] [nvarchar](256) NULL,
	[EXCHANGE_AUTH] [int] NULL,
	[EXCHANGE_SSL] [bit] NULL,
	[EXCHANGE_CLUSTER_NODES] [nvarchar](max) NULL
)
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYEXCHANGE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS] CHECK CONSTRAINT [FK_ARGENTATLAS_ENTITYEXCHANGE_ENTITY_MOTHER_UUID]
",
            }.ToArray();
        }

        #endregion
    }
}
