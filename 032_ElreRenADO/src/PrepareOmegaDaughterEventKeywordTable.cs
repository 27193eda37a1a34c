/*
 * Gives PrepareSqlTables the name, schema-check type name and creation SQL of a keyword table.
 * Each of its rows belongs to one VALNEVO_OMEGA_DAUGHTER_EVENT row through MOTHER_UUID.
 */
using System.Collections.Generic;
using TorsaTor.Models;
using ElreRen.Common;

namespace ElreRen.ADO
{
	public class PrepareOmegaDaughterEventKeywordTable : PrepareSqlTables
	{
		public PrepareOmegaDaughterEventKeywordTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(OmegaDaughterEventKeywordTable).Name;
		}
		
		protected override string[] GetCreationScript()
		{
			// The foreign key needs VALNEVO_OMEGA_DAUGHTER_EVENT to exist before this runs. ON
			// DELETE CASCADE removes an event's keywords along with it, and KEYWORD may be NULL.
			return new List<string>
			{		
				@"
CREATE TABLE [VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[KEYWORD] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGADAUGHTEREVENTKEYWORD_OMEGADAUGHTEREVENT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_DAUGHTER_EVENT] ([UUID])
	ON DELETE CASCADE
)
",
				@"
CREATE INDEX [MOTHER_UUID_74981652-2413-46D3-8257-9C492182D73C] ON [VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD] ([MOTHER_UUID] ASC)
"
			}.ToArray();
		}
	}
}
