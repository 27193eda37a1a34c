/*
 * Supplies the SQL Server definition of dbo.VALNEVO_AAM_EVENT_FIRED to the PrepareSqlTables base;
 * its rows carry event and instance identifiers, rule and machine names, UTC times and OK/failed
 * counts. The script creates the table and then two indexes: one unique and one for rule lookups.
 */
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    using System.Collections.Generic;
    using AAM_DB_MSSQL.Common;

    public class PrepareEventFiredTable : PrepareSqlTables
    {
        public PrepareEventFiredTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_AAM_EVENT_FIRED")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(EventFiredTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // INSTANCE_UUID is unique, so a second insert with the same instance fails, while
            // EVENT_UUID has no index and may repeat. IX_RULE puts RULE first, the reverse of the
            // archive table's MACHINE-then-RULE index, so it serves searches by rule alone.
            return new List<string>
            {
@"
CREATE TABLE [dbo].[VALNEVO_AAM_EVENT_FIRED](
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
	[EVENT_UUID] [uniqueidentifier] NOT NULL,
	[INSTANCE_UUID] [uniqueidentifier] NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[KEYWORDS] [nvarchar](max) NULL,
	[SLA] [bit] NOT NULL,
	[ALERT_TIME_UTC] [datetime2](7) NOT NULL,
	[RECORD_TIME_UTC] [datetime2](7) NOT NULL,
	[ALERT_FIRE_TIME_UTC] [datetime2](7) NULL,
	[ALERT_OK_COUNT] [int] NULL,
	[ALERT_FAILED_COUNT] [int] NULL,
	[VENDOR] [nvarchar](256) NULL
)
",
@"
CREATE UNIQUE INDEX [IX_INSTANCE_UUID] ON [dbo].[VALNEVO_AAM_EVENT_FIRED] ([INSTANCE_UUID] ASC)
",
@"
CREATE INDEX [IX_RULE] ON [dbo].[VALNEVO_AAM_EVENT_FIRED] ([RULE] ASC, [MACHINE] ASC)
"
            }.ToArray();
        }
    }
}
