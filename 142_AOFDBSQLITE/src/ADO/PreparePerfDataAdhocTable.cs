/*
 * Declares the SQLite table for ad hoc data stored as column name/value pairs with table and row
 * identifiers, a write time and a rank, plus an index on TABLE_UUID. The constructor hands the
 * base class the table name and a null schema.
 */
using AOF_DATA.Models;
using AOF_DB_SQLITE.Common;
using System.Collections.Generic;

namespace AOF_DB_SQLITE.ADO
{
    public class PreparePerfDataAdhocTable : PrepareSqlTables
    {
        #region Constructor

        public PreparePerfDataAdhocTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_ADHOC_DATA")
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
            return typeof(PerfDataAdhocTable).Name;
        }

        #endregion
        #region Script preparations

        protected override string[] GetCreationScript()
        {
            // No foreign key is declared, so deleting another table's rows never removes rows
            // here. COLUMN_HINT is the only nullable column, and the index must follow the table
            // it names.
            return new List<string>
            {
                @"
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
",

                @"
CREATE INDEX [IX_TABLE_UUID_3451DCDD-EB61-4BDE-836E-B023A5658778] ON [PELVATRA_FORECASTER_ADHOC_DATA] ([TABLE_UUID] ASC)
",
            }.ToArray();
        }

        #endregion
        #endregion
    }
}
