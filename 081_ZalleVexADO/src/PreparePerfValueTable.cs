/*
 * Describes the performance mother table, with one row per machine, object, counter and optional
 * instance; day-value rows point at it through MOTHER_UUID.
 */
using System.Collections.Generic;
using NorveNex.Models;
using ZalleVex.Common;

namespace ZalleVex.ADO
{
    public class PreparePerfValueTable : PrepareSqlTables
    {
        public PreparePerfValueTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_SIEM_PERF_VALUE_MOTHER")
        { 
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(PerfValueTable).Name;
        }


        protected override string[] GetCreationScript()
        {
            // INSTANCE is the only nullable column, and the index on MACHINE is not unique, so a
            // machine may have many rows.
            return new List<string> { @"
CREATE TABLE [dbo].[VALNEVO_SIEM_PERF_VALUE_MOTHER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[OBJECT] [nvarchar](256) NOT NULL,
	[COUNTER] [nvarchar](256) NOT NULL,
	[INSTANCE] [nvarchar](256) NULL
)
", @"
CREATE INDEX [IX_NAME] ON [dbo].[VALNEVO_SIEM_PERF_VALUE_MOTHER] ([MACHINE] ASC)
"}.ToArray();
        }
    }
}
