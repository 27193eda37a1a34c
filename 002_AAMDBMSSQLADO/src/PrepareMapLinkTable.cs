/*
 * Supplies the SQL Server definition of dbo.VALNEVO_AAM_MAP_LINK to the PrepareSqlTables base;
 * each row pairs two dot, device and port names on a map, with a type, an ignore flag and
 * comments.
 */
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    using System.Collections.Generic;
    using AAM_DB_MSSQL.Common;

    public class PrepareMapLinkTable : PrepareSqlTables
    {
        public PrepareMapLinkTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_AAM_MAP_LINK")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(MapLinkTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // DOT_1 and DOT_2 are plain names rather than foreign keys, so deleting a dot does not
            // touch these rows. Only MOTHER_UUID is bound, cascading from VALNEVO_AAM_MAP, which
            // must exist before this runs.
            return new List<string>
            {
@"
CREATE TABLE [dbo].[VALNEVO_AAM_MAP_LINK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[LINK] [nvarchar](256) NULL,
	[DOT_1] [nvarchar](256) NULL,
	[DEVICE_1] [nvarchar](256) NULL,
	[PORT_1] [nvarchar](256) NULL,
	[DOT_2] [nvarchar](256) NULL,
	[DEVICE_2] [nvarchar](256) NULL,
	[PORT_2] [nvarchar](256) NULL,
	[DEVICES_IN_BETWEEN] [nvarchar](max) NULL,
	[TYPE] [int] NOT NULL,
	[IGNORE_FLAG] [bit] NOT NULL,
	[COMMENT] [nvarchar](max) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_AAM_MAP_LINK] WITH CHECK ADD CONSTRAINT [FK_AAM_MAPLINK_MAP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_MAP] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_AAM_MAP_LINK] CHECK CONSTRAINT [FK_AAM_MAPLINK_MAP_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_MAP_LINK] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
