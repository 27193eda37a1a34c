/*
 * Builds the schema for the single SQL Server settings row an entity may have. The row is keyed by
 * the entity's UUID with cascading delete, and extra instances hang off it in
 * VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareEntitySQLTable : PrepareSqlTables
	{
		public PrepareEntitySQLTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(EntitySQLTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// The columns match those of the instance table plus SQL_IMPERSONATION.
			// TRUST_SERVER_CERTIFICATE and ENCRYPT have no defaults, so every insert must give
			// them.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[PORT] [int] NULL,
	[DATABASE] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL,
	[SQL_IMPERSONATION] [nvarchar](256) NULL,
	[TRUST_SERVER_CERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS] ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYSQL_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
"
}.ToArray();
		}
	}
}
