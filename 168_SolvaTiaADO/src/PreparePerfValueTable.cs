/*
 * Declares the mother table of performance values, one row per machine, object, counter and
 * optional instance, plus an index on MACHINE. Day-value rows reference this table by UUID.
 */
using RalriTor;
using NorveNex.Models;
using SolvaTia.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolvaTia.ADO
{
    public class PreparePerfValueTable : Common.PrepareSqlTables
    {
        public PreparePerfValueTable(String connectionString) : base(connectionString, null, "VALNEVO_SIEM_PERF_VALUE_MOTHER")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(PerfValueTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // This table must exist before VALNEVO_SIEM_PERF_DAY_VALUE is created, because that
            // table's foreign key references its UUID. INSTANCE is the only column that may be
            // NULL.
            return new List<String>
            {
@"
CREATE TABLE [VALNEVO_SIEM_PERF_VALUE_MOTHER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[OBJECT] [nvarchar](256) NOT NULL,
	[COUNTER] [nvarchar](256) NOT NULL,
	[INSTANCE] [nvarchar](256) NULL
)
",
@"
CREATE INDEX [IX_NAME_3C9B8865-8355-4EA1-978B-486827FB59F6] ON [VALNEVO_SIEM_PERF_VALUE_MOTHER] ([MACHINE] ASC)
"
            }.ToArray();
        }
    }
}
