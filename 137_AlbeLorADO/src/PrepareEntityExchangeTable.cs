/*
 * Defines a table holding one row of Exchange connection settings per entity. It is keyed by the
 * entity's own UUID, with cascading delete from VALNEVO_CMDBX_ENTITY.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareEntityExchangeTable : PrepareSqlTables
	{
		public PrepareEntityExchangeTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(EntityExchangeTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// VERSION is the one required value besides UUID. The cluster node list sits in an
			// ntext column, so it has no 256-character cap like CONNECTION_URI.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[VERSION] [int] NOT NULL,
	[CONNECTION_URI] [nvarchar](256) NULL,
	[EXCHANGE_AUTH] [int] NULL,
	[EXCHANGE_SSL] [bit] NULL,
	[EXCHANGE_CLUSTER_NODES] [ntext] NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS] ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYEXCHANGE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
"
}.ToArray();
		}
	}
}
