/*
 * Supplies the SQL Server DDL for the macro email item table and hands it, with connection string,
 * dbo schema and table name, to PrepareSqlTables. Each item links to a VALNEVO_AAM_MACRO_EMAIL row
 * through MOTHER_UUID and is deleted with it. It stores an address with required IMPORTANCE,
 * OPTION and RANK values plus optional time-range settings.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DB_MSSQL.Common;
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    public class PrepareMacroEmailItemTable : PrepareSqlTables
    {
        /// <summary>
        /// This table name is also hard-coded into each script statement.
        /// </summary>
        public PrepareMacroEmailItemTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_AAM_MACRO_EMAIL_ITEM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "MacroEmailItemTable", the simple class name.
            return typeof(MacroEmailItemTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // OPTION is bracketed because it is a reserved T-SQL keyword. The foreign key
            // statement fails unless VALNEVO_AAM_MACRO_EMAIL, created by PrepareMacroEmailTable,
            // already exists.
            return new List<string>()
            {
// Table Columns
            @"
CREATE TABLE [dbo].[VALNEVO_AAM_MACRO_EMAIL_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[EMAIL_ADDRESS] [nvarchar](256) NULL,
	[IMPORTANCE] [int] NOT NULL,
	[OPTION] [int] NOT NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[WITHIN_TIME_RANGE] [bit] NULL,
	[START_TIME] [datetime2](7) NULL,
	[END_TIME] [datetime2](7) NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[USE_UTC] [bit] NOT NULL,
	[RANK] [int] NOT NULL
)
",
// add [MOTHER_UUID] Constraints
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_MACRO_EMAIL_ITEM] WITH CHECK ADD CONSTRAINT [FK_AAM_MACROEMAILITEM_MACROEMAIL_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_MACRO_EMAIL] ([UUID])
ON DELETE CASCADE
",
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_MACRO_EMAIL_ITEM] CHECK CONSTRAINT [FK_AAM_MACROEMAILITEM_MACROEMAIL_MOTHER_UUID]
",
// add [MOTHER_UUID] Index
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_MACRO_EMAIL_ITEM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
