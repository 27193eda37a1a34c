/*
 * Supplies the SQL Server definition of dbo.VALNEVO_AAM_MAP_DOT to the PrepareSqlTables base.
 * These are positioned entries on a map, with device, type, X/Y coordinates, icon, text, display,
 * color and link columns.
 */
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    using System.Collections.Generic;
    using AAM_DB_MSSQL.Common;

    public class PrepareMapDotTable : PrepareSqlTables
    {
        public PrepareMapDotTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_AAM_MAP_DOT")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(MapDotTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // X and Y are SQL float, which maps to a .NET double. The foreign key to
            // VALNEVO_AAM_MAP needs that table to exist first and cascades deletes, and this table
            // is in turn the parent of the dot rule table.
            return new List<string>
            {
@"
CREATE TABLE [dbo].[VALNEVO_AAM_MAP_DOT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DEVICE] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[X] [float] NOT NULL,
	[Y] [float] NOT NULL,
	[ICON] [nvarchar](256) NULL,
	[CUSTOM_TEXT] [nvarchar](256) NULL,
	[DISPLAY] [int] NULL,
	[COLOR] [nvarchar](32) NULL,
	[LINK_TO] [nvarchar](256) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_AAM_MAP_DOT] WITH CHECK ADD CONSTRAINT [FK_AAM_MAPDOT_MAP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_MAP] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_AAM_MAP_DOT] CHECK CONSTRAINT [FK_AAM_MAPDOT_MAP_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_MAP_DOT] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
