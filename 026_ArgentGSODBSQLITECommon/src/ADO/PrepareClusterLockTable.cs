/*
 * Supplies PrepareSqlTables with the VALNEVO_OMEGA_CLUSTER table: its name, the ClusterLockTable
 * model name for the schema check, and the statements that create it.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareClusterLockTable : PrepareSqlTables
    {
        public PrepareClusterLockTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_CLUSTER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(ClusterLockTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique index on PRODUCT plus LOCK_NAME allows one row per lock name per product,
            // so a second row with the same pair is rejected. The index statement follows CREATE
            // TABLE because it names that table.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_CLUSTER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[PRODUCT] [nvarchar](256) NOT NULL,
	[LOCK_NAME] [nvarchar](256) NOT NULL,
	[LOCK_OWNER] [ntext] NULL,
	[LOCK_UTC] [datetime] NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_NAME_56648E9C-A7FA-5831-8D52-01FD6ACF5923] ON [VALNEVO_OMEGA_CLUSTER] ([PRODUCT] ASC, [LOCK_NAME] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
