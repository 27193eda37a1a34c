/*
 * Describes the table of delayed alerts, rows tied to a console instance that carry a
 * NEXT_TEST_TIME_UTC, an alert name and two parameters, and hands the base class the table name,
 * the model name for its schema check and the statements that build it.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareEventDelayAlertTable : Common.PrepareSqlTables
    {
    	/// <summary>
    	/// The second base argument is null here, as in each table class of this module that is
    	/// shown.
    	/// </summary>
    	public PrepareEventDelayAlertTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_CONSOLE_DELAY_ALERT")
    	{
    	}
    	
    	/// <summary>
    	/// Gives the simple name "EventDelayAlertTable", without namespace, as typeof(...).Name
    	/// does.
    	/// </summary>
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(EventDelayAlertTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// The table statement comes first because the index statement names the table.
    		// Deleting a VALNEVO_AAM_CONSOLE_INSTANCE row removes its delay alerts through ON
    		// DELETE CASCADE.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_DELAY_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NEXT_TEST_TIME_UTC] [datetime] NOT NULL,
	[ALERT] [nvarchar](256) NULL,
	[PARAMETER_1] [nvarchar](256) NULL,
	[PARAMETER_2] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_EVENTDELAYALERT_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_6E6B2E64-6203-4FDC-987A-0407A29A6AC1] ON [VALNEVO_AAM_CONSOLE_DELAY_ALERT] ([MOTHER_UUID] ASC)
"};
    	}
    }
}
