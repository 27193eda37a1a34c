/*
 * Builds the SQL Server schema for a child table of application names. Each row points at an
 * entity row through MOTHER_UUID, so one entity can own many rows, and deleting the entity deletes
 * them.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareEntityApplicationTable : PrepareSqlTables
	{
		public PrepareEntityApplicationTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_APPLICATION")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(EntityApplicationTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// These statements must run in this order, because the constraint and the index both
			// need the table that the first statement creates.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_APPLICATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_APPLICATION] ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYAPPLICATION_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_CMDBX_ENTITY_APPLICATION] ([MOTHER_UUID] ASC)
"
}.ToArray();
		}
	}
}
