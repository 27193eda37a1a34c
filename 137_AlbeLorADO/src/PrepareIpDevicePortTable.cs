/*
 * Defines a child table of device ports, many per entity. Rows are linked by MOTHER_UUID and
 * removed by cascade when the entity row is deleted.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareIpDevicePortTable : PrepareSqlTables
	{
		public PrepareIpDevicePortTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_DEVICE_PORT")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(IpDevicePortTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// IGNORE_FLAG is the only required column besides the keys, so inserts must set it,
			// while IS_WAN_PORT may be NULL. IFINDEX and VLAN are text, not int. DESCRIPTION is
			// ntext, so it is free of the 256-character limit.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_PORT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[IFINDEX] [nvarchar](256) NULL,
	[PORT] [nvarchar](256) NULL,
	[MAC_ADDRESS] [nvarchar](256) NULL,
	[IFDESC] [nvarchar](256) NULL,
	[IFNAME] [nvarchar](256) NULL,
	[IFALIAS] [nvarchar](256) NULL,
	[LINE_SPEED] [int] NULL,
	[VLAN] [nvarchar](256) NULL,
	[TYPE] [nvarchar](256) NULL,
	[TIER] [int] NULL,
	[TAG_1] [nvarchar](256) NULL,
	[TAG_2] [nvarchar](256) NULL,
	[TAG_3] [nvarchar](256) NULL,
	[IGNORE_FLAG] [bit] NOT NULL,
	[IS_WAN_PORT] [bit] NULL,
	[DESCRIPTION] [ntext] NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_PORT] ADD CONSTRAINT [FK_ARGENTATLAS_IPDEVICEPORT_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_CMDBX_ENTITY_DEVICE_PORT] ([MOTHER_UUID] ASC)
"
}.ToArray();
		}
	}
}
