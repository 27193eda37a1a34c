/*
 * Supplies the SQL Server DDL for the macro SMS item table and hands it, with connection string,
 * dbo schema and table name, to PrepareSqlTables. Each item links through MOTHER_UUID to a
 * VALNEVO_AAM_MACRO_SMS row and is removed when that row is deleted. Its columns match the email
 * item table, with PHONE_NUMBER where that table has EMAIL_ADDRESS.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DB_MSSQL.Common;
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    public class PrepareMacroSMSItemTable : PrepareSqlTables
    {
        /// <summary>
        /// The script statements repeat this table name literally.
        /// </summary>
        public PrepareMacroSMSItemTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_AAM_MACRO_SMS_ITEM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "MacroSMSItemTable", the simple class name.
            return typeof(MacroSMSItemTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // OPTION, RANK and IMPORTANCE are NOT NULL, so inserts must supply them. The foreign
            // key needs VALNEVO_AAM_MACRO_SMS, created by PrepareMacroSMSTable, to exist before
            // this runs.
            return new List<string>()
            {
// Table Columns
            @"
CREATE TABLE [dbo].[VALNEVO_AAM_MACRO_SMS_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[PHONE_NUMBER] [nvarchar](256) NULL,
	[OPTION] [int] NOT NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[WITHIN_TIME_RANGE] [bit] NULL,
	[START_TIME] [datetime2](7) NULL,
	[END_TIME] [datetime2](7) NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[USE_UTC] [bit] NOT NULL,
	[RANK] [int] NOT NULL,
	[IMPORTANCE] [int] NOT NULL
)
",
// add [MOTHER_UUID] Constraints
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_MACRO_SMS_ITEM] WITH CHECK ADD CONSTRAINT [FK_AAM_MACROSMSITEM_MACROSMS_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_MACRO_SMS] ([UUID])
ON DELETE CASCADE
",
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_MACRO_SMS_ITEM] CHECK CONSTRAINT [FK_AAM_MACROSMSITEM_MACROSMS_MOTHER_UUID]
",
// add [MOTHER_UUID] Index
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_MACRO_SMS_ITEM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
