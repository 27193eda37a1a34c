/*
 * Describes the item rows of a service macro, each naming one service with a display name and
 * rank, tied to the parent through MOTHER_UUID.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareMacroServiceItemTable : Common.PrepareSqlTables
    {
    	public PrepareMacroServiceItemTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_MACRO_SERVICE_ITEM")
    	{
    	}
    	
    	/// <summary>
    	/// Returns "MacroServiceItemTable".
    	/// </summary>
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(MacroServiceItemTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// Only RANK and the two ids are required; SERVICE_NAME and DISPLAY_NAME may be null.
    		// Deleting the VALNEVO_AAM_MACRO_SERVICE parent deletes its items through the cascade.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_MACRO_SERVICE_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_AAM_MACROSERVICEITEM_MACROSERVICE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_MACRO_SERVICE] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_8D11EEEF-97F8-4240-85F2-AC04D1A4AE6A] ON [VALNEVO_AAM_MACRO_SERVICE_ITEM] ([MOTHER_UUID] ASC)
"};
    	}
    }
}
