/*
 * Supplies the SQL for the performance data mother table. Its rows hold a machine, object, counter
 * and instance with snapshot start and end times and summary values (TOTAL, AVERVAL, MAXVAL,
 * MINVAL, LASTVAL). The class hands the PrepareSqlTables base its connection string and table
 * name, and names PerfDataMotherTable for the schema check. It returns CREATE TABLE and then
 * CREATE INDEX, in that order.
 */
using System.Linq;
using System.Security.Principal;
using System.Collections.Generic;

using AOF_DB_SQLITE.Common;
using AOF_DATA;
using AOF_DATA.Models;

namespace AOF_DB_SQLITE.ADO
{
    public class PreparePerfDataMotherTable : PrepareSqlTables
    {
        public PreparePerfDataMotherTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_PRD_MOTHER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(PerfDataMotherTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var result = new List<string>
            {
                SqlCreatePart1,
                SqlCreatePart2,
            };

            return result.ToArray();
        }

        #region Create Performance Data Table
        /// <summary>
        /// MACHINE, OBJECT and COUNTER are NOT NULL, while INSTANCE and all summary values may be
        /// NULL.
        /// </summary>
        string SqlCreatePart1 =
            @"
CREATE TABLE [PELVATRA_FORECASTER_PRD_MOTHER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[PORT] [nvarchar](256) NULL,
	[OBJECT] [nvarchar](256) NOT NULL,
	[COUNTER] [nvarchar](256) NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[START_SNAP_TIME_UTC] [datetime] NULL,
	[END_SNAP_TIME_UTC] [datetime] NULL,
	[TOTAL] [int] NULL,
	[AVERVAL] [float] NULL,
	[MAXVAL] [float] NULL,
	[MINVAL] [float] NULL,
	[LASTVAL] [float] NULL
)
";

        /// <summary>
        /// The index on MACHINE is not unique, so many rows may share a machine while lookups by
        /// machine can use the index.
        /// </summary>
        string SqlCreatePart2 =
            @"
CREATE INDEX [IX_NAME_AE7E4E30-B90E-44F8-9835-E68C03FBAAD5] ON [PELVATRA_FORECASTER_PRD_MOTHER] ([MACHINE] ASC)
";
        #endregion
    }
};
