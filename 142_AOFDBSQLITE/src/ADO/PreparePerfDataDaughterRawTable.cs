/*
 * Declares the SQLite table of raw metric samples, each a float with a snapshot time, linked by
 * MOTHER_UUID to a row of PELVATRA_FORECASTER_PRD_MOTHER. The constructor gives the base class the
 * table name and a null schema. GetCreationScript returns the table statement followed by two
 * indexes.
 */
using AOF_DATA.Models;
using AOF_DB_SQLITE.Common;
using System.Collections.Generic;

namespace AOF_DB_SQLITE.ADO
{
    public class PreparePerfDataDaughterRawTable : PrepareSqlTables
    {
        #region Constructor

        public PreparePerfDataDaughterRawTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_PRD_DAUGHTER_RAW")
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
            return typeof(PerfDataDaughterRawTable).Name;
        }

        #endregion
        #region Script preparations

        protected override string[] GetCreationScript()
        {
            // The MOTHER_UUID index serves lookups by parent and the SNAP_TIME_UTC index serves
            // lookups by time. Both name the table, so they come after it. With foreign key
            // enforcement on, deleting a mother row also deletes its samples.
            return new List<string>
            {
                @"
CREATE TABLE [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW](
    [ID] [integer] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[METRIC] [float] NOT NULL,
	[SNAP_TIME_UTC] [datetime] NOT NULL,

	CONSTRAINT [FK_AOF_PERFDATADAUGHTERRAW_PERFDATAMOTHER_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [PELVATRA_FORECASTER_PRD_MOTHER] ([UUID])
	ON DELETE CASCADE
)
",

                @"
CREATE INDEX [MOTHER_UUID_4E782432-F85B-4725-8B8F-742A93ABE143] ON [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW] ([MOTHER_UUID] ASC)
",

                @"
CREATE INDEX [IX_SNAP_TIME_E8176927-0347-46F6-84B4-61C3ED988098] ON [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW] ([SNAP_TIME_UTC] ASC)
",
            }.ToArray();
        }

        #endregion
        #endregion
    }
}
