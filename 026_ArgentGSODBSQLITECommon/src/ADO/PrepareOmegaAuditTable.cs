/*
 * Supplies PrepareSqlTables with the VALNEVO_OMEGA_AUDIT table: the table name, the
 * OmegaAuditTable model name for the schema check, and its creation statements.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareOmegaAuditTable : PrepareSqlTables
    {
        public PrepareOmegaAuditTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_AUDIT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaAuditTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The NAME index is not unique, so many audit rows can share a name. BATCH_UUID,
            // PRIMARY_KEY, OPERATION and EVENT_TIME_UTC are required for every row, while VALUES
            // may be null.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[OBJECTNAME] [nvarchar](256) NULL,
	[BATCH_UUID] [uniqueidentifier] NOT NULL,
	[USER] [nvarchar](256) NULL,
	[WORKSTATION] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime] NOT NULL,
	[OPERATION] [nvarchar](256) NOT NULL,
	[PRIMARY_KEY] [uniqueidentifier] NOT NULL,
	[VALUES] [ntext] NULL
)
",
            @"
CREATE INDEX [IX_AUDIT_NAME_71EF58B8-1D84-5D92-B9BA-FF84D29F02FB] ON [VALNEVO_OMEGA_AUDIT] ([NAME] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
