/*
 * Gives the creation statements for the macro service item table, whose rows hang off
 * VALNEVO_AAM_MACRO_SERVICE rows.
 */
using System.Collections.Generic;
using System.Linq;

using System.Data.SqlClient;
using System.Data.SqlTypes;

using AAM_DB_SCE.Common;

using AAM_DATA.Models;

namespace AAM_DB_SCE.ADO
{
    public class PrepareMacroServiceItemTable : Common.PrepareSqlTables
    {
        public PrepareMacroServiceItemTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MACRO_SERVICE_ITEM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "MacroServiceItemTable".
            return typeof(MacroServiceItemTable).Name;
        }

        protected override string[] GetCreationScript()
        {

            // Only RANK and the two keys are required; SERVICE_NAME and DISPLAY_NAME may be null.
            // The ALTER and index statements refer to the new table, and the foreign key also
            // needs VALNEVO_AAM_MACRO_SERVICE to be present. Deleting a service row deletes its
            // items.
            return new List<string>{@"
CREATE TABLE [VALNEVO_AAM_MACRO_SERVICE_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL
)
",@"
ALTER TABLE [VALNEVO_AAM_MACRO_SERVICE_ITEM] ADD CONSTRAINT [FK_AAM_MACROSERVICEITEM_MACROSERVICE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_MACRO_SERVICE] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_MACRO_SERVICE_ITEM] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
