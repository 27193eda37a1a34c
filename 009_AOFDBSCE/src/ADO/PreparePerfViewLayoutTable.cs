/*
 * Creates the performance view layout table as a key/value store. GetCreationScript returns the
 * table and a unique index on KEY_NAME, and GetSchemaCheckObjectName returns the
 * PerfViewLayoutTable type name.
 */
using System.Collections.Generic;
using AOF_DATA.Models;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PreparePerfViewLayoutTable : PrepareSqlTables
    {
        public PreparePerfViewLayoutTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_PERFVIEW_LAYOUT") { }

        public override string GetSchemaCheckObjectName() { return typeof(PerfViewLayoutTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // Has the same columns as the configuration table except KEY_TYPE. ROWVERSION is set
            // by SQL Server, and MD5_CHECKSUM is NOT NULL, so callers must compute it before
            // inserting.
            list.Add(@"
CREATE TABLE [PELVATRA_FORECASTER_PERFVIEW_LAYOUT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL
)
");

            list.Add(@"
CREATE UNIQUE INDEX [IX_NAME] ON [PELVATRA_FORECASTER_PERFVIEW_LAYOUT] ([KEY_NAME] ASC)
");

            return list.ToArray();
        }
    }
}
