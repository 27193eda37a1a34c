/*
 * Gives PrepareSqlTables the name, schema-check type name and creation SQL of a parameter table
 * tied to VALNEVO_OMEGA_REPORT through MOTHER_UUID. It stores NAME, DISPLAY_NAME, a TYPE of at
 * most 16 characters and a VALUE of any length.
 */
using System.Collections.Generic;
using TorsaTor.Models;
using ElreRen.Common;

namespace ElreRen.ADO
{
	public class PrepareOmegaReportParamTable : PrepareSqlTables
	{
		public PrepareOmegaReportParamTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_REPORT_PARAM") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(OmegaReportParamTable).Name;
		}
		
		protected override string[] GetCreationScript()
		{
			// Creating this table needs the report table to exist first, and deleting a report
			// cascades to its parameters. Apart from the keys, NAME is the only required column.
			return new List<string>
			{		
				@"
CREATE TABLE [VALNEVO_OMEGA_REPORT_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[TYPE] [nvarchar](16) NULL,
	[VALUE] [ntext] NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTPARAM_OMEGAREPORT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_REPORT] ([UUID])
	ON DELETE CASCADE
)
",
				@"
CREATE INDEX [MOTHER_UUID_396047DC-6CEC-44C2-80E6-F21F7C6BD940] ON [VALNEVO_OMEGA_REPORT_PARAM] ([MOTHER_UUID] ASC)
"
			}.ToArray();
		}
	}
}
