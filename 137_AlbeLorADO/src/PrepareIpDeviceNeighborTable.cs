/*
 * Builds the schema for a child table of neighbor records, many per entity. Rows are linked by
 * MOTHER_UUID and deleted by cascade with the entity row.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareIpDeviceNeighborTable : PrepareSqlTables
	{
		public PrepareIpDeviceNeighborTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(IpDeviceNeighborTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// Every column except the keys is nullable text, LOCAL_IFINDEX included, so a row can
			// be stored with any subset of neighbor details. The closing index serves lookups and
			// cascade deletes by MOTHER_UUID.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NEIGHBOR_SYSNAME] [nvarchar](256) NULL,
	[NEIGHBOR_MAC_ADDRESS] [nvarchar](256) NULL,
	[NEIGHBOR_IP_ADDRESS] [nvarchar](256) NULL,
	[NEIGHBOR_PORT_NAME] [nvarchar](256) NULL,
	[LOCAL_IFINDEX] [nvarchar](256) NULL,
	[NEIGHBOR_POLLING_METHOD] [nvarchar](256) NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR] ADD CONSTRAINT [FK_ARGENTATLAS_IPDEVICENEIGHBOR_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR] ([MOTHER_UUID] ASC)
"
}.ToArray();
		}
	}
}
