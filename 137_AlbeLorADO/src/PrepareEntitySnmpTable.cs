/*
 * Defines the one SNMP settings row an entity may have. The row shares the entity's UUID as its
 * key and is deleted with it.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareEntitySnmpTable : PrepareSqlTables
	{
		public PrepareEntitySnmpTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_SNMP_PARAMS")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(EntitySnmpTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// SNMP_NOT_USE_DOT1DBASEBRIDGEPORT must be set on insert. SNMP_SUPPORT_RFC2233 may
			// stay NULL, so readers can meet a third state besides true and false.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_SNMP_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[SYSOBJECTID] [nvarchar](256) NULL,
	[HOSTING] [nvarchar](256) NULL,
	[SNMP_DEFAULT_CONTEXT_NAME] [nvarchar](256) NULL,
	[SNMP_ARP_TABLE_IP_OID] [nvarchar](256) NULL,
	[SNMP_ARP_TABLE_MAC_OID] [nvarchar](256) NULL,
	[SNMP_NOT_USE_DOT1DBASEBRIDGEPORT] [bit] NOT NULL,
	[SNMP_SUPPORT_RFC2233] [bit] NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_SNMP_PARAMS] ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYSNMP_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
"
}.ToArray();
		}
	}
}
