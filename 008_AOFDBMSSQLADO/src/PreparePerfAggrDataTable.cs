namespace AOF_DB_MSSQL.ADO
{
    using System.Collections.Generic;

    using AOF_DATA.Models;

    using AOF_DB_MSSQL.Common;

    /// <summary>
    /// The prepare perf aggregation data table.
    /// </summary>
    public class PreparePerfAggrDataTable : PrepareSqlTables
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="PreparePerfAggrDataTable"/> class.
        /// </summary>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        public PreparePerfAggrDataTable(string connectionString)
            : base(connectionString, "dbo", "PELVATRA_FORECASTER_PRD_AGGR_DATA")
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
            return typeof(PerfAggrDataTable).Name;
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
CREATE TABLE [dbo].[PELVATRA_FORECASTER_PRD_AGGR_DATA](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[OBJECT] [nvarchar](256) NOT NULL,
	[COUNTER] [nvarchar](256) NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[ASSIGN_TO] [nvarchar](256) NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[SHARDING] [int] NOT NULL,
	[SHARDING_UNIT] [int] NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TOTAL] [int] NOT NULL,
	[AVERVAL] [float] NOT NULL,
	[MAXVAL] [float] NOT NULL,
	[MINVAL] [float] NOT NULL,
	[LASTVAL] [float] NOT NULL,
	[LAST_DATA_POINT_UTC] [datetime2](7) NOT NULL,
	[FIRST_SAVED_DATA_POINT_UTC] [datetime2](7) NOT NULL,
	[LAST_SAVED_DATA_POINT_UTC] [datetime2](7) NOT NULL,
	[LAST_UPDATE_UTC] [datetime2](7) NOT NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_MACHINE] ON [dbo].[PELVATRA_FORECASTER_PRD_AGGR_DATA] ([MACHINE] ASC, [OBJECT] ASC, [COUNTER] ASC, [INSTANCE] ASC)
",
                @"
CREATE INDEX [IX_ASSIGN_TO] ON [dbo].[PELVATRA_FORECASTER_PRD_AGGR_DATA] ([ASSIGN_TO] ASC)
"
            }.ToArray();
        }
    }
}
