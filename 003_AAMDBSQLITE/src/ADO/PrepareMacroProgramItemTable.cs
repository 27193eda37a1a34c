/*
 * Defines VALNEVO_AAM_MACRO_PROGRAM_ITEM, the child rows of the table set up by
 * PrepareMacroProgramTable. It uses MacroProgramItemTable as the schema-check model name and
 * returns a script of the table and an index on MOTHER_UUID.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareMacroProgramItemTable : Common.PrepareSqlTables
    {
    	public PrepareMacroProgramItemTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_MACRO_PROGRAM_ITEM")
    	{
    	}
    	
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(MacroProgramItemTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// Each row must name an existing VALNEVO_AAM_MACRO_PROGRAM UUID in MOTHER_UUID, and
    		// cascading delete drops the items with their parent; RANK is NOT NULL.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_MACRO_PROGRAM_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[PARAMETER] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_AAM_MACROPROGRAMITEM_MACROPROGRAM_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_MACRO_PROGRAM] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_69FDAD76-E7BF-4BD9-89C1-B73EC54CF8D3] ON [VALNEVO_AAM_MACRO_PROGRAM_ITEM] ([MOTHER_UUID] ASC)
"};
    	}
    }
}
