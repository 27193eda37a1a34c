/*
 * Creates the parameter child table of VALNEVO_OMEGA_REPORT. Each row stores a NAME, an optional
 * display name, a TYPE of at most 16 characters and an unbounded VALUE for the report in
 * MOTHER_UUID. Cascading deletes and the MOTHER_UUID index follow the other report child tables.
 */
namespace TelroVel.ADO {
    
    public class PrepareOmegaReportParamTable : Common.PrepareSqlTables {

		public PrepareOmegaReportParamTable(string connectionString)
                : base(connectionString, "dbo", "VALNEVO_OMEGA_REPORT_PARAM") {

		}

        public override string GetSchemaCheckObjectName() {
            return typeof(TorsaTor.Models.OmegaReportParamTable).Name;
        }

		protected override string[] GetCreationScript() {

			// VALUE is nvarchar(max) text, so whatever TYPE a row names, its value is stored as a
			// string.
			return new System.Collections.Generic.List<string>() {

				@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_REPORT_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[TYPE] [nvarchar](16) NULL,
	[VALUE] [nvarchar](max) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_REPORT_PARAM] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTPARAM_OMEGAREPORT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_REPORT] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_REPORT_PARAM] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTPARAM_OMEGAREPORT_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_REPORT_PARAM] ([MOTHER_UUID] ASC)
"
			}.ToArray();

		}

	}

}
