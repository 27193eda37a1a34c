/*
 * Defines the root map table for the base PrepareSqlTables. It has no foreign key, while
 * VALNEVO_AAM_MAP_DOT and VALNEVO_AAM_MAP_LINK both cascade from its UUID, so this table must be
 * created before either of their constraints.
 */
using System.Collections.Generic;
using System.Linq;

using System.Data.SqlClient;
using System.Data.SqlTypes;

using AAM_DB_SCE.Common;

using AAM_DATA.Models;

namespace AAM_DB_SCE.ADO
{
    public class PrepareMapTable : Common.PrepareSqlTables
    {
        public PrepareMapTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MAP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "MapTable".
            return typeof(MapTable).Name;
        }

        protected override string[] GetCreationScript()
        {

            // Unlike the macro tables, it has no LOCK_ columns but adds a required DISCRIMINATOR.
            // DEFAULT_MAP, MAP_TYPE_ID, NAME_FORMAT and BUNDLED are NOT NULL. ROWVERSION is
            // server-generated, and IX_NAME rejects a second map with the same NAME.
            return new List<string>{@"
CREATE TABLE [VALNEVO_AAM_MAP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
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
	[WATERMARK] [ntext] NULL,
	[WATERMARK_POSITION] [int] NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[RESERVED_1] [nvarchar](256) NULL,
	[IGNORE_HOURS] [int] NULL
)
",@"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_AAM_MAP] ([NAME] ASC)
"}.ToArray();
        }
    }
}
