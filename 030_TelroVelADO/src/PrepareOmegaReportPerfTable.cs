/*
 * Creates a report's performance counter selection table, named VALNEVO_OMEGA_REPORT_PERF_OBJECT
 * although the class and model names drop the OBJECT part. Each row picks an object and counter,
 * optionally an instance, with regex and exclusion flags plus scale, threshold and filter
 * settings. It is tied to a report by MOTHER_UUID with cascading delete.
 */
namespace TelroVel.ADO {
    
    public class PrepareOmegaReportPerfTable : Common.PrepareSqlTables {

		public PrepareOmegaReportPerfTable(string connectionString)
                : base(connectionString, "dbo", "VALNEVO_OMEGA_REPORT_PERF_OBJECT") {

		}

        public override string GetSchemaCheckObjectName() {
            return typeof(TorsaTor.Models.OmegaReportPerfTable).Name;
        }

		protected override string[] GetCreationScript() {

			// PERF_OBJECT and PERF_COUNTER are required while PERF_INSTANCE may be NULL.
			// FILTER_UPPER and FILTER_VALUE are both nullable, and no constraint makes them be set
			// together.
			return new System.Collections.Generic.List<string>() {

				@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_REPORT_PERF_OBJECT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[PERF_OBJECT] [nvarchar](256) NOT NULL,
	[PERF_COUNTER] [nvarchar](256) NOT NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[USE_REGEX] [bit] NOT NULL,
	[EXCLUDED] [bit] NOT NULL,
	[SCALE] [int] NULL,
	[THRESHOLD] [int] NULL,
	[FILTER_UPPER] [bit] NULL,
	[FILTER_VALUE] [int] NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_REPORT_PERF_OBJECT] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTPERF_OMEGAREPORT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_REPORT] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_REPORT_PERF_OBJECT] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTPERF_OMEGAREPORT_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_REPORT_PERF_OBJECT] ([MOTHER_UUID] ASC)
"
			}.ToArray();

		}

	}

}
