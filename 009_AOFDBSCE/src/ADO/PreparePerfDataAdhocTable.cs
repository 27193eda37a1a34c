/*
 * Describes the SQL Server table of ad hoc values stored one column per row, keyed by TABLE_UUID
 * and ROW_UUID with a rank, a column name, a value and an optional hint. It passes the table name,
 * the model type name and the creation scripts to the base preparer.
 */
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO {
    public class PreparePerfDataAdhocTable : PrepareSqlTables {
        public PreparePerfDataAdhocTable(string connectionString) : base(connectionString, null, PELVATRA_FORECASTER_ADHOC_DATA) {
        }

        public override string GetSchemaCheckObjectName() {
            return typeof(AOF_DATA.Models.PerfDataAdhocTable).Name;
        }

        protected override string[] GetCreationScript() {
            return new[] { PREPARE_TABLE_SCRIPT, INDEX_SCRIPT };
        }

        #region Constants
        private const string PELVATRA_FORECASTER_ADHOC_DATA = "PELVATRA_FORECASTER_ADHOC_DATA";

        private const string PREPARE_TABLE_SCRIPT = @"
CREATE TABLE [PELVATRA_FORECASTER_ADHOC_DATA](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[TABLE_UUID] [uniqueidentifier] NOT NULL,
	[ROW_UUID] [uniqueidentifier] NOT NULL,
	[WRITE_TIME_UTC] [datetime] NOT NULL,
	[RANK] [int] NOT NULL,
	[COLUMN_NAME] [nvarchar](256) NOT NULL,
	[COLUMN_VALUE] [nvarchar](256) NOT NULL,
	[COLUMN_HINT] [nvarchar](256) NULL
)
";

        /// <summary>
        /// This index is not unique, so many value rows can share one TABLE_UUID.
        /// </summary>
        private const string INDEX_SCRIPT = @"
CREATE INDEX [IX_TABLE_UUID] ON [PELVATRA_FORECASTER_ADHOC_DATA] ([TABLE_UUID] ASC)
";
        #endregion
    }
}
