/*
 * Describes the table of memos on console events, each row tied to a VALNEVO_AAM_CONSOLE row, and
 * supplies the base class with the table name, the model name for the schema check and a
 * table-plus-index script.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareEventUserMemoTable : Common.PrepareSqlTables
    {
    	public PrepareEventUserMemoTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_CONSOLE_USER_MEMO")
    	{
    	}
    	
    	/// <summary>
    	/// Yields "EventUserMemoTable", the model's simple name.
    	/// </summary>
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(EventUserMemoTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// Only MOTHER_UUID is a foreign key, to VALNEVO_AAM_CONSOLE with cascading delete;
    		// INSTANCE_UUID is nullable and unconstrained, so it can hold an id no instance row
    		// has. ANSWER_TIME_UTC and STATUS have no default and must be given on every insert.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_USER_MEMO](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INSTANCE_UUID] [uniqueidentifier] NULL,
	[ANSWER_TIME_UTC] [datetime] NOT NULL,
	[STATUS] [int] NOT NULL,
	[MEMO] [ntext] NULL,
	[RATING] [int] NULL,
	[OPERATOR] [nvarchar](256) NULL,
	[WORKSTATION] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_EVENTUSERMEMO_EVENTCONSOLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_2B0E8FCB-0B70-4919-9BB1-7EF6B133F811] ON [VALNEVO_AAM_CONSOLE_USER_MEMO] ([MOTHER_UUID] ASC)
"};
    	}
    }
}
