/*
 * Supplies the SQL Server script that creates the dbo.VALNEVO_OMEGA_CLUSTER table and its unique
 * index, and names the ClusterLockTable model type for the schema-update check. Both are overrides
 * of PrepareSqlTables, whose constructor receives the connection string, the "dbo" schema and the
 * table name.
 */
using System.Collections.Generic;
using System.Linq;
using ObmeTo.Common;
using ArgentGSO_DATA.Models;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [VALNEVO_OMEGA_CLUSTER] Table
    /// </summary>
    public class PrepareClusterLockTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareClusterLockTable Constructor
        /// </summary>
        public PrepareClusterLockTable(string connectionString
        ) : base(connectionString, "dbo", "VALNEVO_OMEGA_CLUSTER") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            // Type.Name gives the class name without its namespace, here "ClusterLockTable", so
            // renaming the model class changes this value while the SQL table name stays the same.
            return typeof(ClusterLockTable).Name;
        }

        /// <summary>
        /// Get a script to create ClusterLockTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            const string t__create = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_CLUSTER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[PRODUCT] [nvarchar](256) NOT NULL,
	[LOCK_NAME] [nvarchar](256) NOT NULL,
	[LOCK_OWNER] [nvarchar](max) NULL,
	[LOCK_UTC] [datetime2](7) NULL
)
";

            // Allows one row per PRODUCT and LOCK_NAME pair: a second insert of the same pair is
            // rejected, while the same LOCK_NAME under another PRODUCT is accepted.
            const string t__index = @"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_CLUSTER] ([PRODUCT] ASC, [LOCK_NAME] ASC)
";

            return new List<string>
            {
                t__create,
                t__index
            }.ToArray();
        }
    }
}
