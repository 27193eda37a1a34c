/*
 * Gives PrepareSqlTables the name, schema-check type name and creation SQL of a node table. Each
 * node row belongs to one VALNEVO_OMEGA_REPORT row and holds a required NAME and an integer TYPE.
 */
using System.Collections.Generic;
using TorsaTor.Models;
using ElreRen.Common;

namespace ElreRen.ADO
{
	public class PrepareOmegaReportNodeTable : PrepareSqlTables
	{
		public PrepareOmegaReportNodeTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_REPORT_NODE") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(OmegaReportNodeTable).Name;
		}
		
		protected override string[] GetCreationScript()
		{
			// The report table must exist first for the foreign key to resolve. A deleted report
			// takes its nodes with it, and NAME is not unique in this table.
			return new List<string>
			{		
				@"
CREATE TABLE [VALNEVO_OMEGA_REPORT_NODE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[TYPE] [int] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTNODE_OMEGAREPORT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_REPORT] ([UUID])
	ON DELETE CASCADE
)
",
				@"
CREATE INDEX [MOTHER_UUID_3BA5DBDA-368E-4FDB-8EEA-FD73791738B5] ON [VALNEVO_OMEGA_REPORT_NODE] ([MOTHER_UUID] ASC)
"
			}.ToArray();
		}
	}
}
