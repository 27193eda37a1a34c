/*
 * Creates the node child table of VALNEVO_OMEGA_REPORT, holding a name and an integer TYPE per row
 * for the report given by MOTHER_UUID. Rows go away with their report through ON DELETE CASCADE,
 * and the MOTHER_UUID index covers per-report lookups.
 */
namespace TelroVel.ADO {
    
    public class PrepareOmegaReportNodeTable : Common.PrepareSqlTables {

		public PrepareOmegaReportNodeTable(string connectionString)
                : base(connectionString, "dbo", "VALNEVO_OMEGA_REPORT_NODE") {

		}

        public override string GetSchemaCheckObjectName() {
            return typeof(TorsaTor.Models.OmegaReportNodeTable).Name;
        }

		protected override string[] GetCreationScript() {

			// Nothing here makes NAME unique within a report, so one report may hold repeated node
			// names.
			return new System.Collections.Generic.List<string>() {

				@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_REPORT_NODE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[TYPE] [int] NOT NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_REPORT_NODE] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTNODE_OMEGAREPORT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_REPORT] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_REPORT_NODE] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTNODE_OMEGAREPORT_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_REPORT_NODE] ([MOTHER_UUID] ASC)
"
			}.ToArray();

		}

	}

}
