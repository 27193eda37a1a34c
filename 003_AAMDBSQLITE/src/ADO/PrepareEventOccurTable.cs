/*
 * Defines the VALNEVO_AAM_OCCUR table for the shared base class, with EventOccurTable as the
 * schema-check model name and a script of the table plus one index on RULE and MACHINE.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareEventOccurTable : Common.PrepareSqlTables
    {
    	public PrepareEventOccurTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_OCCUR")
    	{
    	}
    	
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(EventOccurTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// Apart from the UUID key, OCCURRENCE is the only NOT NULL column, so each insert must
    		// supply a value for it.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_OCCUR](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[KEYWORD] [nvarchar](256) NULL,
	[KEYWORDS] [ntext] NULL,
	[OCCURRENCE] [int] NOT NULL
)
",@"
CREATE INDEX [IX_RULE_NAME_278CE0D4-9715-4711-806D-345912C436A7] ON [VALNEVO_AAM_OCCUR] ([RULE] ASC, [MACHINE] ASC)
"};
    	}
    }
}
