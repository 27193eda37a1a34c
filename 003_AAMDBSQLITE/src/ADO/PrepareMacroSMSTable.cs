/*
 * Describes the SMS macro parent table, with creation, modification and lock columns, a checksum,
 * a unique name and access fields, for the base class to check and build.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareMacroSMSTable : Common.PrepareSqlTables
    {
    	public PrepareMacroSMSTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_MACRO_SMS")
    	{
    	}
    	
    	/// <summary>
    	/// Returns "MacroSMSTable".
    	/// </summary>
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(MacroSMSTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// Its column list matches VALNEVO_AAM_MACRO_ALERT column for column; only the table
    		// and index names differ. Items in VALNEVO_AAM_MACRO_SMS_ITEM refer back to UUID, and
    		// the unique NAME index turns a duplicate name into a failed insert.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_MACRO_SMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
",@"
CREATE UNIQUE INDEX [IX_NAME_8792483F-9F5A-4ECF-BB29-FD879258A899] ON [VALNEVO_AAM_MACRO_SMS] ([NAME] ASC)
"};
    	}
    }
}
