/*
 * Supplies the SQL Server script for dbo.VALNEVO_OMEGA_USER_EVENT, a log of user events with a
 * time and message, and names the UserEventTable model type for the schema-update check.
 */
using System.Collections.Generic;
using System.Linq;
using ObmeTo.Common;
using ArgentGSO_DATA.Models;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [VALNEVO_OMEGA_USER_EVENT] Table
    /// </summary>
    public class PrepareUserEventTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareUserEventTable Constructor
        /// </summary>
        public PrepareUserEventTable(string connectionString
        ) : base(connectionString, "dbo", "VALNEVO_OMEGA_USER_EVENT") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(UserEventTable).Name;
        }

        /// <summary>
        /// Get a script to create UserEventTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Unlike the system event table, every column except UUID and EVENT_TIME_UTC accepts
            // NULL, and there are no audit, checksum or rowversion columns to fill.
            const string t__create = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_USER_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[PRODUCT] [nvarchar](256) NULL,
	[USER] [nvarchar](256) NULL,
	[WORKSTATION] [nvarchar](256) NULL,
	[SEVERITY] [int] NULL,
	[SOURCE] [nvarchar](256) NULL,
	[ENTITY] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime2](7) NOT NULL,
	[MESSAGE] [nvarchar](max) NULL
)
";

            // Not unique, so several events can share a time; the index serves range queries over
            // EVENT_TIME_UTC.
            const string t__index = @"
CREATE INDEX [IX_EVENT_TIME_UTC] ON [dbo].[VALNEVO_OMEGA_USER_EVENT] ([EVENT_TIME_UTC] ASC)
";

            return new List<string>
            {
                t__create,
                t__index
            }.ToArray();
        }
    }
}
