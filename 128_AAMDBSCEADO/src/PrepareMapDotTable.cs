/*
 * Gives the map-dot table's definition. Each dot belongs to a VALNEVO_AAM_MAP row and is itself
 * the parent of VALNEVO_AAM_MAP_DOT_RULE rows, so it sits between those two tables in creation
 * order.
 */
using System.Collections.Generic;
using System.Linq;

using System.Data.SqlClient;
using System.Data.SqlTypes;

using AAM_DB_SCE.Common;

using AAM_DATA.Models;

namespace AAM_DB_SCE.ADO
{
    public class PrepareMapDotTable : Common.PrepareSqlTables
    {
        public PrepareMapDotTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MAP_DOT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "MapDotTable".
            return typeof(MapDotTable).Name;
        }

        protected override string[] GetCreationScript()
        {

            // X and Y are float columns and required, and TYPE is required too. Deleting a map
            // deletes its dots through the cascading foreign key.
            return new List<string>{@"
CREATE TABLE [VALNEVO_AAM_MAP_DOT](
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
",@"
ALTER TABLE [VALNEVO_AAM_MAP_DOT] ADD CONSTRAINT [FK_AAM_MAPDOT_MAP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_MAP] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_MAP_DOT] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
