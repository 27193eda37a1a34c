/*
 * Declares the SQLite table of aggregate performance figures keyed by machine, object, counter and
 * instance, with sharding settings, running statistics and timestamps, plus two indexes. The
 * constructor gives the base class the table name and a null schema. GetCreationScript returns the
 * table statement first and the index statements after it.
 */
using AOF_DATA.Models;
using AOF_DB_SQLITE.Common;
using System.Collections.Generic;

namespace AOF_DB_SQLITE.ADO
{
    public class PreparePerfAggrDataTable : PrepareSqlTables
    {
        #region Constructor

        public PreparePerfAggrDataTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_PRD_AGGR_DATA")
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
            return typeof(PerfAggrDataTable).Name;
        }

        #endregion
        #region Script preparations

        protected override string[] GetCreationScript()
        {
            // The unique index rejects a second row with equal MACHINE, OBJECT, COUNTER and
            // INSTANCE. SQLite treats NULLs as distinct, so two rows that match on the first three
            // columns and both have INSTANCE NULL are both accepted.
            // PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL references this table's UUID with a
            // cascading delete.
            return new List<string>
            {
                @"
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
",

                @"
CREATE UNIQUE INDEX [IX_MACHINE_6C059CEB-BA0E-4B13-B3B2-A9B0FEEF2A76] ON [PELVATRA_FORECASTER_PRD_AGGR_DATA] ([MACHINE] ASC, [OBJECT] ASC, [COUNTER] ASC, [INSTANCE] ASC)
",

                @"
CREATE INDEX [IX_ASSIGN_TO_90B9F4CE-4619-45E7-B007-B6954BCBC3C0] ON [PELVATRA_FORECASTER_PRD_AGGR_DATA] ([ASSIGN_TO] ASC)
",

            }.ToArray();
        }

        #endregion
        #endregion
    }
}
