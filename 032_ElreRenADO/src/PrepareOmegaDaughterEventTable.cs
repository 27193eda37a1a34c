/*
 * Gives PrepareSqlTables the name, schema-check type name and creation SQL of the daughter event
 * table. The keyword table's foreign key points at this table.
 */
using System.Collections.Generic;
using TorsaTor.Models;
using ElreRen.Common;

namespace ElreRen.ADO
{
	public class PrepareOmegaDaughterEventTable : PrepareSqlTables
	{
		public PrepareOmegaDaughterEventTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_DAUGHTER_EVENT") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(OmegaDaughterEventTable).Name;
		}
		
		protected override string[] GetCreationScript()
		{
			// EVENT_TIME_UTC and FIRE_INDIVIDUAL are NOT NULL and have no default, so every insert
			// must set them. MACHINE gets a non-unique index.
			return new List<string>
			{		
				@"
CREATE TABLE [VALNEVO_OMEGA_DAUGHTER_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime] NOT NULL,
	[FIRE_INDIVIDUAL] [bit] NOT NULL
)
",
				@"
CREATE INDEX [IX_NAME_1CCF64C4-D45A-4112-BBD3-C9948496B805] ON [VALNEVO_OMEGA_DAUGHTER_EVENT] ([MACHINE] ASC)
"
			}.ToArray();
		}
	}
}
