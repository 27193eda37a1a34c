/*
 * Supplies the SQL Server script for dbo.VALNEVO_OMEGA_SYSTEM_EVENT, an event log with audit
 * columns, event times and a detail text, and names the SystemEventTable model type for the
 * schema-update check.
 */
using System.Collections.Generic;
using System.Linq;
using ObmeTo.Common;
using ArgentGSO_DATA.Models;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [VALNEVO_OMEGA_SYSTEM_EVENT] Table
    /// </summary>
    public class PrepareSystemEventTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareSystemEventTable Constructor
        /// </summary>
        public PrepareSystemEventTable(string connectionString
        ) : base(connectionString, "dbo", "VALNEVO_OMEGA_SYSTEM_EVENT") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(SystemEventTable).Name;
        }

        /// <summary>
        /// Get a script to create SystemEventTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // PRODUCT, MACHINE, EVENT_TIME_UTC and FIRST_EVENT_TIME_UTC are required along with
            // the audit times and MD5_CHECKSUM, while RESOLUTION_TIME_UTC may stay NULL;
            // datetime2(7) keeps time to 100 nanoseconds.
            const string t__create = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_SYSTEM_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[PRODUCT] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime2](7) NOT NULL,
	[EVENT_TYPE] [nvarchar](256) NULL,
	[SEVERITY] [int] NULL,
	[FIRST_EVENT_TIME_UTC] [datetime2](7) NOT NULL,
	[RESOLUTION_TIME_UTC] [datetime2](7) NULL,
	[DETAIL] [nvarchar](max) NULL
)
";

            // Not unique, since many events can share one time; ordering by EVENT_TIME_UTC lets
            // range queries over a time window read a contiguous part of the index.
            const string t__index = @"
CREATE INDEX [IX_EVENT_TIME_UTC] ON [dbo].[VALNEVO_OMEGA_SYSTEM_EVENT] ([EVENT_TIME_UTC] ASC)
";

            // The table is created before the index that refers to it.
            return new List<string>
            {
                t__create,
                t__index
            }.ToArray();
        }
    }
}
