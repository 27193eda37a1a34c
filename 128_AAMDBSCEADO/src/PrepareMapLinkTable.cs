/*
 * Lists the statements that create the map-link table. Each link is tied to a VALNEVO_AAM_MAP row
 * through MOTHER_UUID.
 */
using System.Collections.Generic;
using System.Linq;

using System.Data.SqlClient;
using System.Data.SqlTypes;

using AAM_DB_SCE.Common;

using AAM_DATA.Models;

namespace AAM_DB_SCE.ADO
{
    public class PrepareMapLinkTable : Common.PrepareSqlTables
    {
        public PrepareMapLinkTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MAP_LINK")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "MapLinkTable".
            return typeof(MapLinkTable).Name;
        }

        protected override string[] GetCreationScript()
        {

            // The DOT_, DEVICE_ and PORT_ columns are plain text with no foreign key, so the
            // database does not check them against map dots. TYPE and IGNORE_FLAG are NOT NULL.
            // Deleting a map deletes its links along with its dots.
            return new List<string>{@"
CREATE TABLE [VALNEVO_AAM_MAP_LINK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[LINK] [nvarchar](256) NULL,
	[DOT_1] [nvarchar](256) NULL,
	[DEVICE_1] [nvarchar](256) NULL,
	[PORT_1] [nvarchar](256) NULL,
	[DOT_2] [nvarchar](256) NULL,
	[DEVICE_2] [nvarchar](256) NULL,
	[PORT_2] [nvarchar](256) NULL,
	[DEVICES_IN_BETWEEN] [ntext] NULL,
	[TYPE] [int] NOT NULL,
	[IGNORE_FLAG] [bit] NOT NULL,
	[COMMENT] [ntext] NULL
)
",@"
ALTER TABLE [VALNEVO_AAM_MAP_LINK] ADD CONSTRAINT [FK_AAM_MAPLINK_MAP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_MAP] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_MAP_LINK] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
