/*
 * Defines VALNEVO_AAM_MACRO_ACCOUNT_ITEM, the child rows of the table set up by
 * PrepareMacroAccountTable. It gives the base the table name, the MacroAccountItemTable model name
 * and a script of the table and an index on MOTHER_UUID.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareMacroAccountItemTable : Common.PrepareSqlTables
    {
    	public PrepareMacroAccountItemTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_MACRO_ACCOUNT_ITEM")
    	{
    	}
    	
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(MacroAccountItemTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// MOTHER_UUID must match a UUID in VALNEVO_AAM_MACRO_ACCOUNT, and ON DELETE CASCADE
    		// removes a parent's items when that parent row is deleted.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_MACRO_ACCOUNT_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_AAM_MACROACCOUNTITEM_MACROACCOUNT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_MACRO_ACCOUNT] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_E6F5CF19-9D40-42A7-9A28-9525DC2450F7] ON [VALNEVO_AAM_MACRO_ACCOUNT_ITEM] ([MOTHER_UUID] ASC)
"};
    	}
    }
}
