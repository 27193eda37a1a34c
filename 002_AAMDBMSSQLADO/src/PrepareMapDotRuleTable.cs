/*
 * Supplies the SQL Server definition of dbo.VALNEVO_AAM_MAP_DOT_RULE to the PrepareSqlTables base;
 * these are TOOLSET and RULE rows attached to a map dot.
 */
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    using System.Collections.Generic;
    using AAM_DB_MSSQL.Common;

    public class PrepareMapDotRuleTable : PrepareSqlTables
    {
        public PrepareMapDotRuleTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_AAM_MAP_DOT_RULE")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(MapDotRuleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key points at VALNEVO_AAM_MAP_DOT, which itself cascades from
            // VALNEVO_AAM_MAP, so deleting a map removes its dots and then their rules. Both
            // parent tables must exist before this runs.
            return new List<string>
            {
@"
CREATE TABLE [dbo].[VALNEVO_AAM_MAP_DOT_RULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TOOLSET] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_AAM_MAP_DOT_RULE] WITH CHECK ADD CONSTRAINT [FK_AAM_MAPDOTRULE_MAPDOT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_MAP_DOT] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_AAM_MAP_DOT_RULE] CHECK CONSTRAINT [FK_AAM_MAPDOTRULE_MAPDOT_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_MAP_DOT_RULE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
