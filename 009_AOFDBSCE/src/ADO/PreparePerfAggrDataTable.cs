/*
 * Describes the SQL Server table of aggregate performance rows, one per machine, object, counter
 * and instance, which the interval table points to through its foreign key. It supplies the table
 * name with a null schema, the model type name used for the schema check, and the creation scripts
 * in the order they must run.
 */
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO {
    public class PreparePerfAggrDataTable : PrepareSqlTables {
        public PreparePerfAggrDataTable(string connectionString) : base(connectionString, null, PELVATRA_FORECASTER_PRD_AGGR_DATA) {
        }

        public override string GetSchemaCheckObjectName() {
            return typeof(AOF_DATA.Models.PerfAggrDataTable).Name;
        }

        protected override string[] GetCreationScript() {
            // Both indexes name the table, so the CREATE TABLE script has to run before them.
            return new[] { PREPARE_TABLE_SCRIPT, INDEX_SCRIPT, INDEX_SCRIPT_ASSIGN_TO };
        }

        #region Constants
        private const string PELVATRA_FORECASTER_PRD_AGGR_DATA = "PELVATRA_FORECASTER_PRD_AGGR_DATA";

        private const string PREPARE_TABLE_SCRIPT = @"
CREATE TABLE [PELVATRA_FORECASTER_PRD_AGGR_DATA](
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
	[LAST_DATA_POINT_UTC] [datetime] NOT NULL,
	[FIRST_SAVED_DATA_POINT_UTC] [datetime] NOT NULL,
	[LAST_SAVED_DATA_POINT_UTC] [datetime] NOT NULL,
	[LAST_UPDATE_UTC] [datetime] NOT NULL
)
";

        /// <summary>
        /// INSTANCE may be NULL, and a SQL Server unique index treats NULLs as equal. So for any
        /// one machine, object and counter, only one row may have no instance.
        /// </summary>
        private const string INDEX_SCRIPT = @"
CREATE UNIQUE INDEX [IX_MACHINE] ON [PELVATRA_FORECASTER_PRD_AGGR_DATA] ([MACHINE] ASC, [OBJECT] ASC, [COUNTER] ASC, [INSTANCE] ASC)
";

        /// <summary>
        /// This index is not unique, so many rows may share one ASSIGN_TO value, including NULL.
        /// </summary>
        private const string INDEX_SCRIPT_ASSIGN_TO = @"
CREATE INDEX [IX_ASSIGN_TO] ON [PELVATRA_FORECASTER_PRD_AGGR_DATA] ([ASSIGN_TO] ASC)
";
        #endregion
    }
}
