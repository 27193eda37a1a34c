/*
 * Builds the schema for a table of Azure settings kept beside an entity. Its UUID is both primary
 * key and foreign key to VALNEVO_CMDBX_ENTITY, so each entity has at most one such row and loses
 * it when the entity is deleted.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareEntityAzureTable : PrepareSqlTables
	{
		public PrepareEntityAzureTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_AZURE_PARAMS")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(EntityAzureTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// AZ_VPC is the only NOT NULL column besides UUID and has no default, so every insert
			// must give it a value.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_AZURE_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[AZ_VPC] [bit] NOT NULL,
	[AZ_SUBSCRIPTION] [nvarchar](256) NULL,
	[AZ_SUBSCRIPTION_NAME] [nvarchar](256) NULL,
	[AZ_RESOURCE_GROUP] [nvarchar](256) NULL,
	[AZ_AZ_LOCATION] [nvarchar](256) NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_AZURE_PARAMS] ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYAZURE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
"
}.ToArray();
		}
	}
}
