/*
 * Builds the schema for the single Oracle settings row an entity may have. The row is keyed by the
 * entity's UUID and deleted with it, and extra instances hang off it in
 * VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareEntityOracleTable : PrepareSqlTables
	{
		public PrepareEntityOracleTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(EntityOracleTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// This table must exist before the Oracle instance table adds its foreign key to it.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[PORT] [int] NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS] ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYORACLE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
"
}.ToArray();
		}
	}
}
