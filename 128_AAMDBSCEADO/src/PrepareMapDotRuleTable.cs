/*
 * Provides the DDL for the map-dot rule table, whose rows belong to VALNEVO_AAM_MAP_DOT rows.
 */
using System.Collections.Generic;
using System.Linq;

using System.Data.SqlClient;
using System.Data.SqlTypes;

using AAM_DB_SCE.Common;

using AAM_DATA.Models;

namespace AAM_DB_SCE.ADO
{
    public class PrepareMapDotRuleTable : Common.PrepareSqlTables
    {
        public PrepareMapDotRuleTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MAP_DOT_RULE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "MapDotRuleTable".
            return typeof(MapDotRuleTable).Name;
        }

        protected override string[] GetCreationScript()
        {

            // RULE is a T-SQL reserved word, so the column name keeps its brackets. Deleting a map
            // dot cascades to its rules. Because dots also cascade from maps, deleting a map
            // removes its dots' rules too.
            return new List<string>{@"
CREATE TABLE [VALNEVO_AAM_MAP_DOT_RULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TOOLSET] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL
)
",@"
ALTER TABLE [VALNEVO_AAM_MAP_DOT_RULE] ADD CONSTRAINT [FK_AAM_MAPDOTRULE_MAPDOT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_MAP_DOT] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_MAP_DOT_RULE] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
