/*
 * Builds the creation DDL for the VALNEVO_SIEM_RUNTIME_STAT table for the PrepareSqlTables base,
 * as a CREATE TABLE and then a unique index on it.
 */
using ZalleVex.Common;
using System.Collections.Generic;

namespace ZalleVex.ADO
{
    public class PrepareSIEMCompleteRuntimeTable : PrepareSqlTables
    {
        public PrepareSIEMCompleteRuntimeTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_SIEM_RUNTIME_STAT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NorveNex.Models.SIEMCompleteRuntimeTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique key is MACHINE plus the exact DATE value, not the calendar day. Rows for
            // one machine at 00:00 and 00:01 can coexist, but two at 00:00 on the same day
            // collide.
            return new List<string> {
@"
CREATE TABLE [dbo].[VALNEVO_SIEM_RUNTIME_STAT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[DATE] [datetime2](7) NOT NULL,
	[EVENT_COUNT] [int] NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_SIEM_RUNTIME_STAT] ([MACHINE] ASC, [DATE] ASC)
",
            }.ToArray();
        }
    }
}
