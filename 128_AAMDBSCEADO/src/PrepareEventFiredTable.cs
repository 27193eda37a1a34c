/*
 * Defines the fired-event table and a creation script of one CREATE TABLE and two indexes for the
 * inherited TestSqlTable path. Each row requires an EVENT_UUID, an INSTANCE_UUID, an SLA flag and
 * alert and record times, and carries create/modify columns, a checksum and a timestamp column
 * that SQL Server updates on every write.
 */
using AAM_DATA;
using AAM_DATA.Models;
using RalriTor;
using System.Collections.Generic;
using AAM_DB_SCE.Common;
using System.Linq;

namespace AAM_DB_SCE.ADO
{
    /// <summary>
    /// Prepare SQL Table
    /// </summary>
    public class PrepareEventFiredTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// The table name is fixed here and the schema passed on as null.
        /// </summary>
        public PrepareEventFiredTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_EVENT_FIRED")
        {
        }
 
        #region Override methods
        /// <summary>
        /// Get schema check object name that the object is new added after Schema version takeover.
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            // Yields "EventFiredTable" through Type.Name.
            return typeof(AAM_DATA.Models.EventFiredTable).Name;
        }

        // Get creation SQL script
        protected override string[] GetCreationScript()
        {
            // The unique index on INSTANCE_UUID rejects a second row for the same instance, while
            // the non-unique (RULE, MACHINE) index allows many rows per rule and machine and
            // supports lookups that start with the rule. Both index statements refer to the table,
            // so they must follow CREATE TABLE.
            return new List<string>() {
@"
CREATE TABLE [VALNEVO_AAM_EVENT_FIRED](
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
	[ROWVERSION] [timestamp] NOT NULL,
	[EVENT_UUID] [uniqueidentifier] NOT NULL,
	[INSTANCE_UUID] [uniqueidentifier] NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[KEYWORDS] [ntext] NULL,
	[SLA] [bit] NOT NULL,
	[ALERT_TIME_UTC] [datetime] NOT NULL,
	[RECORD_TIME_UTC] [datetime] NOT NULL,
	[ALERT_FIRE_TIME_UTC] [datetime] NULL,
	[ALERT_OK_COUNT] [int] NULL,
	[ALERT_FAILED_COUNT] [int] NULL,
	[VENDOR] [nvarchar](256) NULL
)
",

@"
CREATE UNIQUE INDEX [IX_INSTANCE_UUID] ON [VALNEVO_AAM_EVENT_FIRED] ([INSTANCE_UUID] ASC)
"
,

@"
CREATE INDEX [IX_RULE] ON [VALNEVO_AAM_EVENT_FIRED] ([RULE] ASC, [MACHINE] ASC)
"
                
            }.ToArray();
        }
#endregion
    }
}
