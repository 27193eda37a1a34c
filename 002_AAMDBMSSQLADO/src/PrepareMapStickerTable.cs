/*
 * Supplies the SQL Server definition of dbo.VALNEVO_AAM_MAP_STICKER to the PrepareSqlTables base;
 * these are text notes placed at X/Y positions on a map, with owner, color, font and last write
 * time.
 */
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    using System.Collections.Generic;
    using AAM_DB_MSSQL.Common;

    public class PrepareMapStickerTable : PrepareSqlTables
    {
        public PrepareMapStickerTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_AAM_MAP_STICKER")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(MapStickerTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The cascading foreign key to VALNEVO_AAM_MAP removes stickers along with their map,
            // and WITH CHECK validates any existing rows when the constraint is added. The parent
            // table must be created first.
            return new List<string>
            {
@"
CREATE TABLE [dbo].[VALNEVO_AAM_MAP_STICKER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TEXT] [nvarchar](max) NULL,
	[OWNER] [nvarchar](max) NULL,
	[LAST_WRITE_TIME] [datetime2](7) NULL,
	[X] [float] NOT NULL,
	[Y] [float] NOT NULL,
	[COLOR] [nvarchar](32) NULL,
	[FONT] [nvarchar](256) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_AAM_MAP_STICKER] WITH CHECK ADD CONSTRAINT [FK_AAM_MAPSTICKER_MAP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_MAP] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_AAM_MAP_STICKER] CHECK CONSTRAINT [FK_AAM_MAPSTICKER_MAP_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_MAP_STICKER] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
