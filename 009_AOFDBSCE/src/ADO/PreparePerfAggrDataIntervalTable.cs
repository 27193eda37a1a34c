/*
 * Describes the SQL Server table of per-interval aggregate rows, each tied by MOTHER_UUID to a row
 * of PELVATRA_FORECASTER_PRD_AGGR_DATA. It gives the base preparer the table name with a null
 * schema, the model type name used for the schema check, and the creation scripts in the order
 * they run.
 */
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO {
    public class PreparePerfAggrDataIntervalTable : PrepareSqlTables {
        public PreparePerfAggrDataIntervalTable(string connectionString) : base(connectionString, null, PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL) {
        }

        public override string GetSchemaCheckObjectName() {
            return typeof(AOF_DATA.Models.PerfAggrDataIntervalTable).Name;
        }

        protected override string[] GetCreationScript() {
            // The CREATE TABLE must come first because the foreign key and the index both name the
            // new table, and the foreign key also needs PELVATRA_FORECASTER_PRD_AGGR_DATA to exist
            // already.
            return new[] { PREPARE_TABLE_SCRIPT, FOREIGN_KEY_MOTHER, INDEX_SCRIPT };
        }

        #region Constants
        private const string PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL = "PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL";

        private const string PREPARE_TABLE_SCRIPT = @"
CREATE TABLE [PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INTERVAL] [int] NOT NULL,
	[INTERVAL_UNIT] [int] NOT NULL,
	[TOTAL] [int] NOT NULL,
	[AVERVAL] [float] NOT NULL,
	[MAXVAL] [float] NOT NULL,
	[MINVAL] [float] NOT NULL,
	[LASTVAL] [float] NOT NULL,
	[FIRST_DATA_POINT_UTC] [datetime] NOT NULL,
	[UPDATE_UTC] [datetime] NOT NULL
)
";

        /// <summary>
        /// With ON DELETE CASCADE, deleting an aggregate row also deletes every interval row whose
        /// MOTHER_UUID holds that row's UUID.
        /// </summary>
        private const string FOREIGN_KEY_MOTHER = @"
ALTER TABLE [PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL] ADD CONSTRAINT [FK_AOF_PERFAGGRDATAINTERVAL_PERFAGGRDATA_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [PELVATRA_FORECASTER_PRD_AGGR_DATA] ([UUID])
ON DELETE CASCADE
";

        private const string INDEX_SCRIPT = @"
CREATE INDEX [MOTHER_UUID] ON [PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL] ([MOTHER_UUID] ASC)
";
        #endregion
    }
}
