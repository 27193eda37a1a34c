/*
 * Defines VALNEVO_AAM_MAP_STICKER, rows tied to a VALNEVO_AAM_MAP parent. It gives the base the
 * table name, the MapStickerTable model name and a script of the table and an index on
 * MOTHER_UUID.
 */
using AAM_DATA.Models;
using System.Data.SqlClient;

using RalriTor;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    public class PrepareMapStickerTable : Common.PrepareSqlTables
    {
    	public PrepareMapStickerTable(string connectionString)
    		: base(connectionString, null, "VALNEVO_AAM_MAP_STICKER")
    	{
    	}
    	
    	public override string GetSchemaCheckObjectName()
    	{
    		return typeof(MapStickerTable).Name;
    	}
    	
   	    protected override string[] GetCreationScript()
    	{
    		// Cascading delete removes a map's stickers with it. X and Y are NOT NULL floats,
    		// while text, owner, color, font and write time may be null.
    		return new string[]{@"
CREATE TABLE [VALNEVO_AAM_MAP_STICKER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TEXT] [ntext] NULL,
	[OWNER] [ntext] NULL,
	[LAST_WRITE_TIME] [datetime] NULL,
	[X] [float] NOT NULL,
	[Y] [float] NOT NULL,
	[COLOR] [nvarchar](32) NULL,
	[FONT] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_MAPSTICKER_MAP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_MAP] ([UUID])
	ON DELETE CASCADE
)
",@"
CREATE INDEX [MOTHER_UUID_84DB1B0C-5892-47A9-978C-292B7C5214C9] ON [VALNEVO_AAM_MAP_STICKER] ([MOTHER_UUID] ASC)
"};
    	}
    }
}
