/*
 * Provides the DDL for a table of performance readings keyed by rule and machine, each with a
 * POLL_TIME_UTC time and a float METRIC alongside optional object, counter and instance names.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaPerfLastValueTable : PrepareSqlTables
    {
        public PrepareOmegaPerfLastValueTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_PERF_LASTVAL")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaPerfLastValueTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The index on RULE, then MACHINE, is not unique, so several rows may share a pair,
            // and it serves lookups by rule alone or by both columns.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_PERF_LASTVAL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[PERF_OBJECT] [nvarchar](256) NULL,
	[PERF_COUNTER] [nvarchar](256) NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[POLL_TIME_UTC] [datetime] NOT NULL,
	[METRIC] [float] NOT NULL
)
",
            @"
CREATE INDEX [IX_NAME_CC8328EC-ACFD-5682-B907-008BC9E8E0FE] ON [VALNEVO_OMEGA_PERF_LASTVAL] ([RULE] ASC, [MACHINE] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
