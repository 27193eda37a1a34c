/*
 * Supplies the SQL Server DDL for the macro alert item table and hands it, with connection string,
 * dbo schema and table name, to PrepareSqlTables. Each item belongs to one VALNEVO_AAM_MACRO_ALERT
 * row through MOTHER_UUID and is deleted with it. It holds a required RANK and SLEEP_BEFORE_ACTION
 * plus optional time-range settings.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DB_MSSQL.Common;
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    public class PrepareMacroAlertItemTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name is duplicated inside every script statement and must be kept identical.
        /// </summary>
        public PrepareMacroAlertItemTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_AAM_MACRO_ALERT_ITEM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "MacroAlertItemTable", the model's simple class name.
            return typeof(MacroAlertItemTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The FK statement requires VALNEVO_AAM_MACRO_ALERT, the table PrepareMacroAlertTable
            // creates, to exist first. The index is named MOTHER_UUID like the other item tables;
            // that causes no clash, because SQL Server index names only need to be unique per
            // table.
            return new List<string>()
            {
// Table Columns
            @"
CREATE TABLE [dbo].[VALNEVO_AAM_MACRO_ALERT_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,
	[SLEEP_BEFORE_ACTION] [int] NOT NULL,
	[PARAMETER_1] [nvarchar](256) NULL,
	[PARAMETER_2] [nvarchar](256) NULL,
	[WITHIN_TIME_RANGE] [bit] NULL,
	[START_TIME] [datetime2](7) NULL,
	[END_TIME] [datetime2](7) NULL,
	[FIRE_LATER] [bit] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[USE_UTC] [bit] NOT NULL
)
",
// add [MOTHER_UUID] Constraints
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_MACRO_ALERT_ITEM] WITH CHECK ADD CONSTRAINT [FK_AAM_MACROALERTITEM_MACROALERT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_MACRO_ALERT] ([UUID])
ON DELETE CASCADE
",
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_MACRO_ALERT_ITEM] CHECK CONSTRAINT [FK_AAM_MACROALERTITEM_MACROALERT_MOTHER_UUID]
",
// add [MOTHER_UUID] Index
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_MACRO_ALERT_ITEM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
