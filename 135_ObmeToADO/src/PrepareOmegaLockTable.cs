/*
 * Supplies the SQL Server script for dbo.VALNEVO_OMEGA_LOCK, whose rows tie lock details to an
 * object GUID, and names the OmegaLockTable model type for the schema-update check.
 */
using ArgentGSO_DATA.Models;
using ObmeTo.Common;
using System.Collections.Generic;
using System.Linq;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [VALNEVO_OMEGA_LOCK] Table
    /// </summary>
    public class PrepareOmegaLockTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareOmegaLockTable Constructor
        /// </summary>
        public PrepareOmegaLockTable(string connectionString
        ) : base(connectionString, "dbo", "VALNEVO_OMEGA_LOCK") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaLockTable).Name;
        }

        /// <summary>
        /// Get a script to create OmegaLockTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Only UUID and OBJECT_GUID are required; the user, machine, module, process, thread
            // and LOCK_TIME_UTC columns may all be NULL.
            const string t_create = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_LOCK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[OBJECT_GUID] [uniqueidentifier] NOT NULL,
	[USER] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[MODULE] [nvarchar](256) NULL,
	[PROCESS_ID] [int] NULL,
	[THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime2](7) NULL
)
";

            // Not unique, so several lock rows can point at the same OBJECT_GUID; the index serves
            // lookups by that value.
            const string t_index = @"
CREATE INDEX [IX_OBJECT_GUID] ON [dbo].[VALNEVO_OMEGA_LOCK] ([OBJECT_GUID] ASC)
";

            return new List<string>
            {
                t_create,
                t_index
            }.ToArray();
        }
    }
}
