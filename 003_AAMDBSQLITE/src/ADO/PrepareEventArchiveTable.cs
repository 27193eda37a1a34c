/*
 * Describes the VALNEVO_AAM_CONSOLE_ARCHIVE table for the shared base class. The constructor fixes
 * the table name with a null schema, and GetSchemaCheckObjectName returns the EventArchiveTable
 * model class name. GetCreationScript returns the CREATE TABLE statement followed by one
 * non-unique index.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareEventArchiveTable : Common.PrepareSqlTables
    {
    	public PrepareEventArchiveTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_CONSOLE_ARCHIVE")
    	{
    	}
    	
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(EventArchiveTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// There are no create/modify audit or checksum columns; besides UUID, only PRIORITY,
    		// STATUS, ALERT_TIME_UTC and RECORD_TIME_UTC are NOT NULL, so every insert must set
    		// them. The index keys MACHINE before RULE, so it serves lookups by machine alone or
    		// by machine and rule.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ARCHIVE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[PORT] [nvarchar](256) NULL,
	[KEYWORDS] [ntext] NULL,
	[PRIORITY] [int] NOT NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[APP_NAME] [nvarchar](256) NULL,
	[SCHEDULER] [ntext] NULL,
	[ENGINE] [ntext] NULL,
	[ALERT_TIME_UTC] [datetime] NOT NULL,
	[RECORD_TIME_UTC] [datetime] NOT NULL,
	[SHORT_DESCRIPTION] [ntext] NULL,
	[LONG_DESCRIPTION] [ntext] NULL,
	[SEVERITY] [int] NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[STATUS] [int] NOT NULL,
	[ALERT_MEMO] [ntext] NULL,
	[ANSWER_TIME_UTC] [datetime] NULL,
	[MEMO] [ntext] NULL,
	[OPERATOR] [nvarchar](256) NULL,
	[ALERT_FIRE_TIME_UTC] [datetime] NULL,
	[AGMONITORINGGROUP] [nvarchar](256) NULL,
	[OPERATOR_TIME_UTC] [datetime] NULL,
	[AGRECIPIENTS] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL
)
",@"
CREATE INDEX [IX_RULE_NAME_96994FE0-9B7A-496B-B30C-07C6555ACE81] ON [VALNEVO_AAM_CONSOLE_ARCHIVE] ([MACHINE] ASC, [RULE] ASC)
"};
    	}
    }
}
