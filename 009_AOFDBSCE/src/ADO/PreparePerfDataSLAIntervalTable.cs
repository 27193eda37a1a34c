/*
 * Describes the SQL Server table of down intervals tied to a row of
 * PELVATRA_FORECASTER_PRD_MOTHER. Each interval has a down time, an up time that may stay NULL,
 * and a LONG_DOWN_TIME flag. It passes the table name with a null schema, the model type name for
 * the schema check and the ordered creation scripts to the base preparer.
 */
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO {
    public class PreparePerfDataSLAIntervalTable : PrepareSqlTables {
        public PreparePerfDataSLAIntervalTable(string connectionString) : base(connectionString, null, PELVATRA_FORECASTER_PRD_SLA_INTERVAL) {
        }

        public override string GetSchemaCheckObjectName() {
            return typeof(AOF_DATA.Models.PerfDataSLAIntervalTable).Name;
        }

        protected override string[] GetCreationScript() {
            // The table must exist before its foreign key and indexes are added.
            // PELVATRA_FORECASTER_PRD_MOTHER must already exist, or adding the foreign key fails.
            return new[] { PREPARE_TABLE_SCRIPT, FOREIGN_KEY_MOTHER, INDEX_SCRIPT, INDEX_INTERVAL };
        }

        #region Constants
        private const string PELVATRA_FORECASTER_PRD_SLA_INTERVAL = "PELVATRA_FORECASTER_PRD_SLA_INTERVAL";

        private const string PREPARE_TABLE_SCRIPT = @"
CREATE TABLE [PELVATRA_FORECASTER_PRD_SLA_INTERVAL](
    [ID] [bigint] IDENTITY(1, 1) PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DOWN_TIME_UTC] [datetime] NOT NULL,
	[UP_TIME_UTC] [datetime] NULL,
	[LONG_DOWN_TIME] [bit] NOT NULL
)
";

        /// <summary>
        /// ON DELETE CASCADE removes a mother row's intervals when that mother row is deleted.
        /// </summary>
        private const string FOREIGN_KEY_MOTHER = @"
ALTER TABLE [PELVATRA_FORECASTER_PRD_SLA_INTERVAL] ADD CONSTRAINT [FK_AOF_PERFDATASLAINTERVAL_PERFDATAMOTHER_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [PELVATRA_FORECASTER_PRD_MOTHER] ([UUID])
ON DELETE CASCADE
";

        private const string INDEX_SCRIPT = @"
CREATE INDEX [MOTHER_UUID] ON [PELVATRA_FORECASTER_PRD_SLA_INTERVAL] ([MOTHER_UUID] ASC)
";

        /// <summary>
        /// IX_SNAP_TIME orders the rows by DOWN_TIME_UTC.
        /// </summary>
        private const string INDEX_INTERVAL = @"
CREATE INDEX [IX_SNAP_TIME] ON [PELVATRA_FORECASTER_PRD_SLA_INTERVAL] ([DOWN_TIME_UTC] ASC)
";
        #endregion
    }
}
