/*
 * Builds the schema for a child table of named, ranked dependencies of an entity. Rows link to
 * VALNEVO_CMDBX_ENTITY through MOTHER_UUID and are deleted along with their entity.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareEntityDependencyTable : PrepareSqlTables
	{
		public PrepareEntityDependencyTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_DEPENDENCY")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(EntityDependencyTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// RANK is NOT NULL with no default, so every insert must supply it. The last statement
			// indexes MOTHER_UUID, which SQL Server does not do by itself for a foreign key.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEPENDENCY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_DEPENDENCY] ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYDEPENDENCY_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_CMDBX_ENTITY_DEPENDENCY] ([MOTHER_UUID] ASC)
"
}.ToArray();
		}
	}
}
