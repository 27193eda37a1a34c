/*
 * Defines the keyword child table of the daughter event table. Each row holds one optional keyword
 * of up to 256 characters, tied to a parent event by MOTHER_UUID. The script adds a foreign key
 * with ON DELETE CASCADE, so deleting an event deletes its keywords. It also indexes MOTHER_UUID
 * for per-event lookups.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelroVel.ADO {
	public class PrepareOmegaDaughterEventKeywordTable : Common.PrepareSqlTables {
		
		public PrepareOmegaDaughterEventKeywordTable(string connectionString)
			: base(connectionString, "dbo", "VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD") {

		}
		
		public override string GetSchemaCheckObjectName() {
            return typeof(TorsaTor.Models.OmegaDaughterEventKeywordTable).Name;
        }

		protected override string[] GetCreationScript() {

			// The table must be created before the ALTERs and the index, and
			// VALNEVO_OMEGA_DAUGHTER_EVENT must already exist when the foreign key statement runs.
			return new System.Collections.Generic.List<string>() {

				@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[KEYWORD] [nvarchar](256) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGADAUGHTEREVENTKEYWORD_OMEGADAUGHTEREVENT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_DAUGHTER_EVENT] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGADAUGHTEREVENTKEYWORD_OMEGADAUGHTEREVENT_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD] ([MOTHER_UUID] ASC)
"
			}.ToArray();

		}
		
	}
	
}
