/*
 * Defines extra SQL Server instances under a SQL Server settings row. MOTHER_UUID points at
 * VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS, so deleting an entity cascades to its settings row and
 * on to these rows.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareEntitySQLOtherInstanceTable : PrepareSqlTables
	{
		public PrepareEntitySQLOtherInstanceTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(EntitySQLOtherInstanceTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// The two bit flags are NOT NULL without defaults, so inserts must set them. The
			// foreign key needs the settings table to exist first, so this table must be prepared
			// after it.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[PORT] [int] NULL,
	[DATABASE] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL,
	[TRUST_SERVER_CERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE] ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYSQLOTHERINSTANCE_ENTITYSQL_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE] ([MOTHER_UUID] ASC)
"
}.ToArray();
		}
	}
}
