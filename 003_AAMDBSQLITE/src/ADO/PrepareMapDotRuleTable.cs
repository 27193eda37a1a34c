/*
 * Describes the rules attached to a map dot, one toolset and rule name per row, tied to the dot
 * through MOTHER_UUID.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareMapDotRuleTable : Common.PrepareSqlTables
    {
    	public PrepareMapDotRuleTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_MAP_DOT_RULE")
    	{
    	}
    	
    	/// <summary>
    	/// Returns "MapDotRuleTable".
    	/// </summary>
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(MapDotRuleTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// A grandchild of VALNEVO_AAM_MAP: deleting a map cascades to its dots, and each
    		// deleted dot cascades to its rules here.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_MAP_DOT_RULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TOOLSET] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_MAPDOTRULE_MAPDOT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_MAP_DOT] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_22CDA90F-6295-4F0F-B3F1-E706FF54E998] ON [VALNEVO_AAM_MAP_DOT_RULE] ([MOTHER_UUID] ASC)
"};
    	}
    }
}
