/*
 * Declares the SQLite table that holds per-interval aggregate figures (total, average, max, min,
 * last value, timestamps) for a parent row of PELVATRA_FORECASTER_PRD_AGGR_DATA, plus an index on
 * that parent key. The constructor gives the base class the table name and a null schema, and
 * GetCreationScript supplies the SQL statements.
 */
using AOF_DATA.Models;
using AOF_DB_SQLITE.Common;
using System.Collections.Generic;

namespace AOF_DB_SQLITE.ADO
{
    public class PreparePerfAggrDataIntervalTable : PrepareSqlTables
    {
        #region Constructor

        public PreparePerfAggrDataIntervalTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL")
        {
        }

        #endregion

        #region Abstract implementation
        #region SchemaCheck

        /// <summary>
        /// Override to get the type used to check for the schema.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            // Returns only the simple class name, without namespace, so the value here is
            // "PerfAggrDataIntervalTable".
            return typeof(PerfAggrDataIntervalTable).Name;
        }

        #endregion
        #region Script preparations

        protected override string[] GetCreationScript()
        {
            // The CREATE INDEX statement names this table, so it can only succeed after the CREATE
            // TABLE before it. ON DELETE CASCADE removes interval rows with their parent aggregate
            // row when SQLite foreign key enforcement is on.
            return new List<string>
            {
                @"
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
	[UPDATE_UTC] [datetime] NOT NULL,

	CONSTRAINT [FK_AOF_PERFAGGRDATAINTERVAL_PERFAGGRDATA_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [PELVATRA_FORECASTER_PRD_AGGR_DATA] ([UUID])
	ON DELETE CASCADE
)
",

                 @"
CREATE INDEX [MOTHER_UUID_9AA93201-A9B6-4F12-B057-0EBF7149C9B8] ON [PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL] ([MOTHER_UUID] ASC)
",

            }.ToArray();
        }

        #endregion
        #endregion
    }
}
