/*
 * Supplies the SQLite creation script for VALNEVO_OMEGA_USER_EVENT, the table of UserEventTable
 * rows, which has no record header or ROWVERSION. PrepareSqlTables receives the connection string
 * and table name.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareUserEventTable : PrepareSqlTables
    {
        public PrepareUserEventTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_USER_EVENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(UserEventTable).Name;
        }

        /// <summary>
        /// Table first, then a non-unique index on EVENT_TIME_UTC. Apart from UUID, only
        /// EVENT_TIME_UTC is NOT NULL, so every other column may be left empty.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_USER_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[PRODUCT] [nvarchar](256) NULL,
	[USER] [nvarchar](256) NULL,
	[WORKSTATION] [nvarchar](256) NULL,
	[SEVERITY] [int] NULL,
	[SOURCE] [nvarchar](256) NULL,
	[ENTITY] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime] NOT NULL,
	[MESSAGE] [ntext] NULL
)
",
            @"
CREATE INDEX [IX_EVENT_TIME_UTC_A78C3CFA-C0F7-5A24-9B3E-AC77550D8F08] ON [VALNEVO_OMEGA_USER_EVENT] ([EVENT_TIME_UTC] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
