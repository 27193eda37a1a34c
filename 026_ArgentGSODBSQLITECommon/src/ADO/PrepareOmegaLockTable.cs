/*
 * Supplies PrepareSqlTables with the VALNEVO_OMEGA_LOCK table: the table name, the OmegaLockTable
 * model name for the schema check, and its creation statements.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareOmegaLockTable : PrepareSqlTables
    {
        public PrepareOmegaLockTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_LOCK")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaLockTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The OBJECT_GUID index is not unique, so the schema allows several lock rows for one
            // object. Only UUID and OBJECT_GUID are required, while the user, machine, module,
            // process, thread and time columns may be null.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_LOCK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[OBJECT_GUID] [uniqueidentifier] NOT NULL,
	[USER] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[MODULE] [nvarchar](256) NULL,
	[PROCESS_ID] [int] NULL,
	[THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime] NULL
)
",
            @"
CREATE INDEX [IX_OBJECT_GUID_485A7A80-70EF-578F-9826-A8FFE22F6736] ON [VALNEVO_OMEGA_LOCK] ([OBJECT_GUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
