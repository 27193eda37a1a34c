namespace AOF_DB_MSSQL.ADO
{
    using System.Collections.Generic;

    using AOF_DATA.Models;

    using AOF_DB_MSSQL.Common;

    /// <summary>
    /// The prepare perf data adhoc table.
    /// </summary>
    public class PreparePerfDataAdhocTable : PrepareSqlTables
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="PreparePerfDataAdhocTable"/> class.
        /// </summary>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        public PreparePerfDataAdhocTable(string connectionString)
            : base(connectionString, "dbo", "PELVATRA_FORECASTER_ADHOC_DATA")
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
            return typeof(PerfDataAdhocTable).Name;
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
CREATE TABLE [dbo].[PELVATRA_FORECASTER_ADHOC_DATA](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[TABLE_UUID] [uniqueidentifier] NOT NULL,
	[ROW_UUID] [uniqueidentifier] NOT NULL,
	[WRITE_TIME_UTC] [datetime2](7) NOT NULL,
	[RANK] [int] NOT NULL,
	[COLUMN_NAME] [nvarchar](256) NOT NULL,
	[COLUMN_VALUE] [nvarchar](256) NOT NULL,
	[COLUMN_HINT] [nvarchar](256) NULL
)
",
                @"
CREATE INDEX [IX_TABLE_UUID] ON [dbo].[PELVATRA_FORECASTER_ADHOC_DATA] ([TABLE_UUID] ASC)
"
            }.ToArray();
        }
    }
}
