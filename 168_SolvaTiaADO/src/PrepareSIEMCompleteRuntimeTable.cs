/*
 * Defines the SQL Server table of per-machine event counts and its creation DDL, for the
 * PrepareSqlTables base. GetCreationScript creates the table before its unique index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvaTia.Common;

namespace SolvaTia.ADO {
    public class PrepareSIEMCompleteRuntimeTable : PrepareSqlTables
    {
        public PrepareSIEMCompleteRuntimeTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_RUNTIME_STAT") { }

        public override string GetSchemaCheckObjectName()
        {
            // Returns only the model class's simple name.
            return typeof(NorveNex.Models.SIEMCompleteRuntimeTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // The unique index on MACHINE and DATE permits one row per exact pair. Because DATE is
            // a datetime, values that differ by one second count as distinct pairs, while a repeat
            // of the same value for the same machine is rejected.
            return new List<string> {
@"
CREATE TABLE [VALNEVO_SIEM_RUNTIME_STAT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[DATE] [datetime] NOT NULL,
	[EVENT_COUNT] [int] NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME_790659EC-D993-411C-923B-23CAFF7D18FB] ON [VALNEVO_SIEM_RUNTIME_STAT] ([MACHINE] ASC, [DATE] ASC)
"
            }.ToArray();
        }
    }
}
