/*
 * Describes the item rows of an alert macro, each pointing at its parent macro through
 * MOTHER_UUID, as a table plus an index for the base class to check.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareMacroAlertItemTable : Common.PrepareSqlTables
    {
    	public PrepareMacroAlertItemTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_MACRO_ALERT_ITEM")
    	{
    	}
    	
    	/// <summary>
    	/// Model name used for the check: "MacroAlertItemTable".
    	/// </summary>
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(MacroAlertItemTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// RANK, SLEEP_BEFORE_ACTION, FIRE_LATER and USE_UTC are NOT NULL with no default, so
    		// each insert supplies them, while the time-range columns may all be null. Deleting a
    		// VALNEVO_AAM_MACRO_ALERT row deletes its items, and the MOTHER_UUID index serves
    		// lookups of items by parent.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_MACRO_ALERT_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,
	[SLEEP_BEFORE_ACTION] [int] NOT NULL,
	[PARAMETER_1] [nvarchar](256) NULL,
	[PARAMETER_2] [nvarchar](256) NULL,
	[WITHIN_TIME_RANGE] [bit] NULL,
	[START_TIME] [datetime] NULL,
	[END_TIME] [datetime] NULL,
	[FIRE_LATER] [bit] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[USE_UTC] [bit] NOT NULL,

	CONSTRAINT [FK_AAM_MACROALERTITEM_MACROALERT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_MACRO_ALERT] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_922CDA4A-F0A1-4901-86D2-A3C53C6C7C14] ON [VALNEVO_AAM_MACRO_ALERT_ITEM] ([MOTHER_UUID] ASC)
"};
    	}
    }
}
