/*
 * Supplies the SQL Server definition of dbo.VALNEVO_AAM_MAP to the PrepareSqlTables base; it is
 * the parent of the dot, link and sticker tables. Rows hold audit and checksum columns, a
 * DISCRIMINATOR, the map name, size, background, type, font, watermark, access and folder
 * settings.
 */
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    using System.Collections.Generic;
    using AAM_DB_MSSQL.Common;

    public class PrepareMapTable : PrepareSqlTables
    {
        /// <summary>
        /// This table has to be prepared before the dot, link and sticker tables, because their
        /// foreign keys reference its UUID.
        /// </summary>
        public PrepareMapTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_AAM_MAP")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(MapTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // NAME carries a unique index, so two maps cannot share a name. Deleting a map
            // cascades to its dots, links and stickers and, through the dots, to dot rules.
            return new List<string>
            {
@"
CREATE TABLE [dbo].[VALNEVO_AAM_MAP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[EAP] [nvarchar](256) NULL,
	[DEFAULT_MAP] [bit] NOT NULL,
	[BACKGROUND] [nvarchar](256) NULL,
	[MAP_WIDTH] [int] NULL,
	[MAP_HEIGHT] [int] NULL,
	[BACKGROUND_COLOR] [nvarchar](32) NULL,
	[MAP_TYPE_ID] [int] NOT NULL,
	[GEODESIC] [bit] NULL,
	[NAME_FORMAT] [int] NOT NULL,
	[FONT] [nvarchar](256) NULL,
	[WIDTH] [int] NULL,
	[WATERMARK] [nvarchar](max) NULL,
	[WATERMARK_POSITION] [int] NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[RESERVED_1] [nvarchar](256) NULL,
	[IGNORE_HOURS] [int] NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_AAM_MAP] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
