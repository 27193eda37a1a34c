/*
 * Describes the item rows of an SMS macro, one phone number per row, tied to the parent through
 * MOTHER_UUID and indexed on it.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareMacroSMSItemTable : Common.PrepareSqlTables
    {
    	public PrepareMacroSMSItemTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_MACRO_SMS_ITEM")
    	{
    	}
    	
    	/// <summary>
    	/// Returns "MacroSMSItemTable".
    	/// </summary>
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(MacroSMSItemTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// IMPORTANCE sits last here but fourth in the e-mail item table, so code inserting by
    		// column position cannot share one order between the two. Deleting the
    		// VALNEVO_AAM_MACRO_SMS parent deletes its items.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_MACRO_SMS_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[PHONE_NUMBER] [nvarchar](256) NULL,
	[OPTION] [int] NOT NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[WITHIN_TIME_RANGE] [bit] NULL,
	[START_TIME] [datetime] NULL,
	[END_TIME] [datetime] NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[USE_UTC] [bit] NOT NULL,
	[RANK] [int] NOT NULL,
	[IMPORTANCE] [int] NOT NULL,

	CONSTRAINT [FK_AAM_MACROSMSITEM_MACROSMS_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_MACRO_SMS] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_D37AFCFE-6D6A-4471-8F12-A75F67D95686] ON [VALNEVO_AAM_MACRO_SMS_ITEM] ([MOTHER_UUID] ASC)
"};
    	}
    }
}
