/*
 * Defines extra Oracle instances under an Oracle settings row. MOTHER_UUID points at
 * VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS, not at the entity table, so deleting an entity cascades to
 * its Oracle settings row and from there to these rows.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareEntityOracleOtherInstanceTable : PrepareSqlTables
	{
		public PrepareEntityOracleOtherInstanceTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(EntityOracleOtherInstanceTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// The constraint can only be added once VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS exists, so
			// this table must be prepared after the Oracle settings table.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[PORT] [int] NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE] ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYORACLEOTHERINSTANCE_ENTITYORACLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE] ([MOTHER_UUID] ASC)
"
}.ToArray();
		}
	}
}
