/*
 * Prepares the VALNEVO_AAM_CONFIGURATION table of key/value rows. It hands the table name and a
 * null schema to the shared base class, returns the model class name through
 * GetSchemaCheckObjectName, and supplies two SQL statements: the table first, then the unique
 * KEY_NAME index that depends on it.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareConfigTable : Common.PrepareSqlTables
    {
    	public PrepareConfigTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_CONFIGURATION")
    	{
    	}
    	
    	public override string GetSchemaCheckObjectName()
    	{
    		// typeof(...).Name yields the bare class name without its namespace, here
    		// "ConfigTable".
    		return typeof(ConfigTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_CONFIGURATION](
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
	[ROWVERSION] [timestamp] NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL,
	[KEY_TYPE] [int] NOT NULL
)
",@"
CREATE UNIQUE INDEX [IX_KEY_NAME_D6EC9250-3413-4FBD-8330-362082520069] ON [VALNEVO_AAM_CONFIGURATION] ([KEY_NAME] ASC)
"};
    	}
    }
}
