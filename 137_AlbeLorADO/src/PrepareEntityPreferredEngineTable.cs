/*
 * Defines a ranked list of preferred engine names per entity. Rows are linked through MOTHER_UUID
 * and removed by cascade with the entity.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareEntityPreferredEngineTable : PrepareSqlTables
	{
		public PrepareEntityPreferredEngineTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(EntityPreferredEngineTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// Unlike the name columns of sibling tables, ENGINE is NOT NULL, and RANK has no
			// default, so inserts must supply both. Nothing stops two rows from sharing a rank.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ENGINE] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE] ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYPREFERREDENGINE_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE] ([MOTHER_UUID] ASC)
"
}.ToArray();
		}
	}
}
