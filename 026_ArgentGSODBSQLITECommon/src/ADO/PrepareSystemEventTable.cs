/*
 * Supplies the SQLite creation script for VALNEVO_OMEGA_SYSTEM_EVENT, the table of
 * SystemEventTable rows. PrepareSqlTables receives the connection string and table name.
 * GetCreationScript returns the table, with the full record header, and an index on event time.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareSystemEventTable : PrepareSqlTables
    {
        public PrepareSystemEventTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_SYSTEM_EVENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(SystemEventTable).Name;
        }

        /// <summary>
        /// Table first, then its index. PRODUCT, MACHINE, EVENT_TIME_UTC and FIRST_EVENT_TIME_UTC
        /// are NOT NULL, while RESOLUTION_TIME_UTC may stay NULL. The EVENT_TIME_UTC index is not
        /// unique, so several events may share one time.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_SYSTEM_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[PRODUCT] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NOT NULL,
	[EVENT_TYPE] [nvarchar](256) NULL,
	[SEVERITY] [int] NULL,
	[FIRST_EVENT_TIME_UTC] [datetime] NOT NULL,
	[RESOLUTION_TIME_UTC] [datetime] NULL,
	[DETAIL] [ntext] NULL
)
",
            @"
CREATE INDEX [IX_EVENT_TIME_UTC_8A41F15F-3A02-5C96-9158-854B93DAB6F1] ON [VALNEVO_OMEGA_SYSTEM_EVENT] ([EVENT_TIME_UTC] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
