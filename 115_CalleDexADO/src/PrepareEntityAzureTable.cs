using System.Collections.Generic;
using QuaroVia.Models;
using CalleDex.Common;

namespace CalleDex.ADO
{
    /// <summary> This class prepares an SQL database for later read/write access.
    /// In particular, this class checks or creates the table of entity_azure_params 
    /// + part within ArgentAtlas database.
    /// </summary>
    public class PrepareEntityAzureTable : PrepareSqlTables
    {
        #region Constructor

        /// <summary> Initializes a new instance of the <see cref="PrepareEntityAzureTable"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string that will be used to
        /// access the remote database.</param>
        public PrepareEntityAzureTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_AZURE_PARAMS")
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
            return typeof (EntityAzureTable).Name;
        }

        /// <summary> Returns the creation script used to create the SQL table.
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_AZURE_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[AZ_VPC] [bit] NOT NULL,
	[AZ_SUBSCRIPTION] [nvarchar](256) NULL,
	[AZ_SUBSCRIPTION_NAME] [nvarchar](256) NULL,
	[AZ_RESOURCE_GROUP] [nvarchar](256) NULL,
	[AZ_AZ_LOCATION] [nvarchar](256) NULL
)
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_AZURE_PARAMS] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYAZURE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",
                    @"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_AZURE_PARAMS] CHECK CONSTRAINT [FK_ARGENTATLAS_ENTITYAZURE_ENTITY_MOTHER_UUID]
",
            }.ToArray();
        }

        #endregion
    }
}
