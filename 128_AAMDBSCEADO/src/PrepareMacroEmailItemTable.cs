/*
 * Lists the creation statements for the macro e-mail item table. Its rows belong to
 * VALNEVO_AAM_MACRO_EMAIL rows through MOTHER_UUID.
 */
using System.Collections.Generic;
using System.Linq;

using System.Data.SqlClient;
using System.Data.SqlTypes;

using AAM_DB_SCE.Common;

using AAM_DATA.Models;

namespace AAM_DB_SCE.ADO
{
    public class PrepareMacroEmailItemTable : Common.PrepareSqlTables
    {
        public PrepareMacroEmailItemTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MACRO_EMAIL_ITEM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "MacroEmailItemTable".
            return typeof(MacroEmailItemTable).Name;
        }

        protected override string[] GetCreationScript()
        {

            // IMPORTANCE, OPTION, USE_UTC and RANK are NOT NULL, while VALUE_1, VALUE_2 and the
            // time-range columns are optional. OPTION is a reserved word in T-SQL, so the column
            // name needs its brackets. VALNEVO_AAM_MACRO_EMAIL must already exist for the foreign
            // key, and deleting a parent row deletes its items.
            return new List<string>{@"
CREATE TABLE [VALNEVO_AAM_MACRO_EMAIL_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[EMAIL_ADDRESS] [nvarchar](256) NULL,
	[IMPORTANCE] [int] NOT NULL,
	[OPTION] [int] NOT NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[WITHIN_TIME_RANGE] [bit] NULL,
	[START_TIME] [datetime] NULL,
	[END_TIME] [datetime] NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[USE_UTC] [bit] NOT NULL,
	[RANK] [int] NOT NULL
)
",@"
ALTER TABLE [VALNEVO_AAM_MACRO_EMAIL_ITEM] ADD CONSTRAINT [FK_AAM_MACROEMAILITEM_MACROEMAIL_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_MACRO_EMAIL] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_MACRO_EMAIL_ITEM] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
