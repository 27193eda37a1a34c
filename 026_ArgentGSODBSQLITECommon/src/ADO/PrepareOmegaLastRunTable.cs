/*
 * Supplies PrepareSqlTables with the VALNEVO_OMEGA_LAST_RUN table: the table name, the
 * OmegaLastRunTable model name for the schema check, and its creation statements.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareOmegaLastRunTable : PrepareSqlTables
    {
        public PrepareOmegaLastRunTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_LAST_RUN")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaLastRunTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique index on NAME plus TASK keeps one last-run row per pair. For example,
            // name A can have tasks X and Y, but not X twice. LAST_RUNTIME_UTC is required.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_LAST_RUN](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[TASK] [nvarchar](256) NOT NULL,
	[ENGINE] [ntext] NULL,
	[USER] [ntext] NULL,
	[LAST_RUNTIME_UTC] [datetime] NOT NULL,
	[ASSIGN_TO] [nvarchar](256) NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_NAME_7FD91D42-1338-5B90-91B6-D7422542C63D] ON [VALNEVO_OMEGA_LAST_RUN] ([NAME] ASC, [TASK] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
