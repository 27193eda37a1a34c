/*
 * Builds the schema for a child table of vendor-scoped key/value pairs. They are attached to an
 * entity through MOTHER_UUID and removed by cascade when the entity row is deleted.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareEntityExtendedPropertyTable : PrepareSqlTables
	{
		public PrepareEntityExtendedPropertyTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(EntityExtendedPropertyTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// No constraint makes VENDOR and KEY unique per entity, so repeated keys are accepted.
			// VALUE is ntext and unbounded, while VENDOR and KEY stop at 256 characters.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,
	[KEY] [nvarchar](256) NULL,
	[VALUE] [ntext] NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY] ADD CONSTRAINT [FK_ARGENTATLAS_ENTITYEXTENDEDPROPERTY_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY] ([MOTHER_UUID] ASC)
"
}.ToArray();
		}
	}
}
