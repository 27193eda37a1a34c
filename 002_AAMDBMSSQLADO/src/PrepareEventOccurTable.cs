/*
 * Gives the shared preparer the dbo.VALNEVO_AAM_OCCUR table. The name for the schema check comes
 * from the EventOccurTable model type, and the script creates the table and then a composite index
 * on it.
 */
using RalriTor.MSSQL;
using System.Collections.Generic;

namespace AAM_DB_MSSQL.ADO
{
    public class PrepareEventOccurTable : AAM_DB_MSSQL.Common.PrepareSqlTables
    {
        public PrepareEventOccurTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_AAM_OCCUR")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives only the class name, without its namespace.
            return typeof(AAM_DATA.Models.EventOccurTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The index statement must stay after the table statement because it needs the table
            // to exist. Since RULE leads the composite index, the index also serves lookups on
            // RULE alone.
            return new List<string>
            {
                @"
CREATE TABLE [dbo].[VALNEVO_AAM_OCCUR](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[KEYWORD] [nvarchar](256) NULL,
	[KEYWORDS] [nvarchar](max) NULL,
	[OCCURRENCE] [int] NOT NULL
)
",

@"
CREATE INDEX [IX_RULE_NAME] ON [dbo].[VALNEVO_AAM_OCCUR] ([RULE] ASC, [MACHINE] ASC)
"

            }.ToArray();
        }
    }
}
