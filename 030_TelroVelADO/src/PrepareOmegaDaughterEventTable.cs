/*
 * Describes the daughter event table: one row per event, with a required machine name, UTC event
 * time and FIRE_INDIVIDUAL flag, plus optional relator, rule and vendor text. The keyword table's
 * MOTHER_UUID points at this table's UUID, so this table has to be created first.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelroVel.ADO {
	public class PrepareOmegaDaughterEventTable : Common.PrepareSqlTables {
		
		public PrepareOmegaDaughterEventTable(string connectionString)
			: base(connectionString, "dbo", "VALNEVO_OMEGA_DAUGHTER_EVENT") {

		}
		
		public override string GetSchemaCheckObjectName() {
            return typeof(TorsaTor.Models.OmegaDaughterEventTable).Name;
        }

		protected override string[] GetCreationScript() {
			
			// [RULE] is bracketed because RULE is a reserved T-SQL word, and queries must bracket
			// it too. IX_NAME is not unique, so many events may share one MACHINE.
			return new List<string>() {
				
				@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_DAUGHTER_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime2](7) NOT NULL,
	[FIRE_INDIVIDUAL] [bit] NOT NULL
)
",
@"
CREATE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_DAUGHTER_EVENT] ([MACHINE] ASC)
"
			}.ToArray();

		}
		
	}
	
}
