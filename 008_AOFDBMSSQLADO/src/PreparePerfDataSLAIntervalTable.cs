namespace AOF_DB_MSSQL.ADO
{
    using System.Collections.Generic;

    using AOF_DATA.Models;

    using AOF_DB_MSSQL.Common;

    /// <summary>
    /// The prepare perf data SLA interval table.
    /// </summary>
    public class PreparePerfDataSLAIntervalTable : PrepareSqlTables
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="PreparePerfDataSLAIntervalTable"/> class.
        /// </summary>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        public PreparePerfDataSLAIntervalTable(string connectionString)
            : base(connectionString, "dbo", "PELVATRA_FORECASTER_PRD_SLA_INTERVAL")
        {
        }

        /// <summary>
        /// Get check schema object name.
        /// </summary>
        /// <returns>
        /// The schema object name.
        /// </returns>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(PerfDataSLAIntervalTable).Name;
        }

        /// <summary>
        /// Get creation script.
        /// </summary>
        /// <returns>
        /// The creation script split by table.
        /// </returns>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [dbo].[PELVATRA_FORECASTER_PRD_SLA_INTERVAL](
    [ID] [bigint] IDENTITY(1, 1) PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DOWN_TIME_UTC] [datetime2](7) NOT NULL,
	[UP_TIME_UTC] [datetime2](7) NULL,
	[LONG_DOWN_TIME] [bit] NOT NULL
)
",
                @"
ALTER TABLE [dbo].[PELVATRA_FORECASTER_PRD_SLA_INTERVAL] WITH CHECK ADD CONSTRAINT [FK_AOF_PERFDATASLAINTERVAL_PERFDATAMOTHER_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[PELVATRA_FORECASTER_PRD_MOTHER] ([UUID])
ON DELETE CASCADE
",
                @"
ALTER TABLE [dbo].[PELVATRA_FORECASTER_PRD_SLA_INTERVAL] CHECK CONSTRAINT [FK_AOF_PERFDATASLAINTERVAL_PERFDATAMOTHER_MOTHER_UUID]
",
                @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[PELVATRA_FORECASTER_PRD_SLA_INTERVAL] ([MOTHER_UUID] ASC)
",
                @"
CREATE INDEX [IX_SNAP_TIME] ON [dbo].[PELVATRA_FORECASTER_PRD_SLA_INTERVAL] ([DOWN_TIME_UTC] ASC)
"
            }.ToArray();
        }
    }
}
