namespace AOF_DB_MSSQL.ADO
{
    using System.Collections.Generic;

    using AOF_DATA.Models;

    using AOF_DB_MSSQL.Common;

    /// <summary>
    /// The prepare perf aggregation interval data table.
    /// </summary>
    public class PreparePerfAggrDataIntervalTable : PrepareSqlTables
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="PreparePerfAggrDataIntervalTable"/> class.
        /// </summary>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        public PreparePerfAggrDataIntervalTable(string connectionString)
            : base(connectionString, "dbo", "PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL")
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
            return typeof(PerfAggrDataIntervalTable).Name;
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
CREATE TABLE [dbo].[PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INTERVAL] [int] NOT NULL,
	[INTERVAL_UNIT] [int] NOT NULL,
	[TOTAL] [int] NOT NULL,
	[AVERVAL] [float] NOT NULL,
	[MAXVAL] [float] NOT NULL,
	[MINVAL] [float] NOT NULL,
	[LASTVAL] [float] NOT NULL,
	[FIRST_DATA_POINT_UTC] [datetime2](7) NOT NULL,
	[UPDATE_UTC] [datetime2](7) NOT NULL
)
",
                @"
ALTER TABLE [dbo].[PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL] WITH CHECK ADD CONSTRAINT [FK_AOF_PERFAGGRDATAINTERVAL_PERFAGGRDATA_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[PELVATRA_FORECASTER_PRD_AGGR_DATA] ([UUID])
ON DELETE CASCADE
",
                @"
ALTER TABLE [dbo].[PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL] CHECK CONSTRAINT [FK_AOF_PERFAGGRDATAINTERVAL_PERFAGGRDATA_MOTHER_UUID]
",
                @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
