/*
 * Defines a child table whose rows each hang off one row of VALNEVO_AAM_MAP through MOTHER_UUID,
 * holding required X and Y float positions plus optional text, owner, colour and font, with its
 * creation script for the inherited TestSqlTable path.
 */
using AAM_DATA;
using AAM_DATA.Models;
using RalriTor;
using System.Collections.Generic;
using AAM_DB_SCE.Common;
using System.Linq;

namespace AAM_DB_SCE.ADO
{
    /// <summary>
    /// Prepare SQL Table
    /// </summary>
    public class PrepareMapStickerTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Schema is null; the table name is fixed.
        /// </summary>
        public PrepareMapStickerTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MAP_STICKER")
        {
        }
 
        #region Override methods
        /// <summary>
        /// Get schema check object name that the object is new added after Schema version takeover.
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            // Returns "MapStickerTable".
            return typeof(AAM_DATA.Models.MapStickerTable).Name;
        }

        // Get creation SQL script
        protected override string[] GetCreationScript()
        {
            // The foreign key needs VALNEVO_AAM_MAP to exist already, and ON DELETE CASCADE
            // deletes all rows pointing at a parent when that parent is deleted. The MOTHER_UUID
            // index serves fetching one parent's rows.
            return new List<string>() {
@"
CREATE TABLE [VALNEVO_AAM_MAP_STICKER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TEXT] [ntext] NULL,
	[OWNER] [ntext] NULL,
	[LAST_WRITE_TIME] [datetime] NULL,
	[X] [float] NOT NULL,
	[Y] [float] NOT NULL,
	[COLOR] [nvarchar](32) NULL,
	[FONT] [nvarchar](256) NULL
)
",

@"
ALTER TABLE [VALNEVO_AAM_MAP_STICKER] ADD CONSTRAINT [FK_AAM_MAPSTICKER_MAP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_MAP] ([UUID])
ON DELETE CASCADE
",

@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_MAP_STICKER] ([MOTHER_UUID] ASC)
"
                
            }.ToArray();
        }
#endregion
    }
}
