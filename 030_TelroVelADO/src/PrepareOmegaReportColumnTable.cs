/*
 * Creates the column child table of VALNEVO_OMEGA_REPORT. Each row describes one report column by
 * name, RANK, visibility and display settings, linked by MOTHER_UUID. The foreign key cascades
 * deletes from the report, and the MOTHER_UUID index serves per-report reads. The report table
 * must exist before this script runs.
 */
namespace TelroVel.ADO {
    
    public class PrepareOmegaReportColumnTable : Common.PrepareSqlTables {

		public PrepareOmegaReportColumnTable(string connectionString)
                : base(connectionString, "dbo", "VALNEVO_OMEGA_REPORT_COLUMN") {

		}

        public override string GetSchemaCheckObjectName() {
            return typeof(TorsaTor.Models.OmegaReportColumnTable).Name;
        }

		protected override string[] GetCreationScript() {

			// THRESHOLD_VALUE is NOT NULL while THRESHOLD_LESS_THAN and WIDTH may be NULL, so each
			// row carries a threshold number even when no comparison direction is set.
			return new System.Collections.Generic.List<string>() {

				@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_REPORT_COLUMN](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[HIDE] [bit] NOT NULL,
	[REMOVE_HTML_TAG] [bit] NOT NULL,
	[COLUMN_HEADER_TEXT] [nvarchar](256) NULL,
	[WIDTH] [float] NULL,
	[COLUMN_DISPLAY_FORMAT] [nvarchar](256) NULL,
	[THRESHOLD_LESS_THAN] [bit] NULL,
	[THRESHOLD_VALUE] [float] NOT NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_REPORT_COLUMN] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTCOLUMN_OMEGAREPORT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_REPORT] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_REPORT_COLUMN] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTCOLUMN_OMEGAREPORT_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_REPORT_COLUMN] ([MOTHER_UUID] ASC)
"
			}.ToArray();

		}

	}

}
