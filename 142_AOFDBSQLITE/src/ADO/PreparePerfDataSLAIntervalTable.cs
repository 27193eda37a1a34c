/*
 * Declares the SQLite table of down and up times for a parent row of
 * PELVATRA_FORECASTER_PRD_MOTHER, with a flag for long down time. The constructor passes the table
 * name and a null schema to the base class. GetCreationScript lists the table statement and then
 * its indexes.
 */
using AOF_DATA.Models;
using AOF_DB_SQLITE.Common;
using System.Collections.Generic;

namespace AOF_DB_SQLITE.ADO
{
    public class PreparePerfDataSLAIntervalTable : PrepareSqlTables
    {
        #region Constructor

        public PreparePerfDataSLAIntervalTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_PRD_SLA_INTERVAL")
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
            return typeof(PerfDataSLAIntervalTable).Name;
        }

        #endregion
        #region Script preparations

        protected override string[] GetCreationScript()
        {
            // UP_TIME_UTC is the only nullable column, so an interval can be stored with a down
            // time and no up time yet. The index named IX_SNAP_TIME covers DOWN_TIME_UTC, since
            // this table has no snapshot column. When foreign keys are enforced, deleting a mother
            // row cascades to its intervals.
            return new List<string>
            {
                @"
CREATE TABLE [PELVATRA_FORECASTER_PRD_SLA_INTERVAL](
    [ID] [integer] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DOWN_TIME_UTC] [datetime] NOT NULL,
	[UP_TIME_UTC] [datetime] NULL,
	[LONG_DOWN_TIME] [bit] NOT NULL,

	CONSTRAINT [FK_AOF_PERFDATASLAINTERVAL_PERFDATAMOTHER_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [PELVATRA_FORECASTER_PRD_MOTHER] ([UUID])
	ON DELETE CASCADE
)
",

                @"
CREATE INDEX [MOTHER_UUID_0F986BF2-D570-4162-BC3E-C229F59CD60A] ON [PELVATRA_FORECASTER_PRD_SLA_INTERVAL] ([MOTHER_UUID] ASC)
",

                @"
CREATE INDEX [IX_SNAP_TIME_A3DEDA48-DCCF-47A2-9B94-67664012F085] ON [PELVATRA_FORECASTER_PRD_SLA_INTERVAL] ([DOWN_TIME_UTC] ASC)
",

            }.ToArray();
        }

        #endregion
        #endregion
    }
}
