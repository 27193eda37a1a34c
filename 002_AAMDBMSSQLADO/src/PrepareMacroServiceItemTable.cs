/*
 * Supplies the SQL Server DDL for the macro service item table and hands it, with connection
 * string, dbo schema and table name, to PrepareSqlTables. Each item holds a service name, a
 * display name and a required RANK. It belongs to one VALNEVO_AAM_MACRO_SERVICE row and is deleted
 * with it.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DB_MSSQL.Common;
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    public class PrepareMacroServiceItemTable : PrepareSqlTables
    {
        /// <summary>
        /// The same table name is hard-coded in every script statement.
        /// </summary>
        public PrepareMacroServiceItemTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_AAM_MACRO_SERVICE_ITEM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "MacroServiceItemTable", the simple class name.
            return typeof(MacroServiceItemTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key statement fails unless VALNEVO_AAM_MACRO_SERVICE, created by
            // PrepareMacroServiceTable, exists first.
            return new List<string>()
            {
// Table Columns
            @"
CREATE TABLE [dbo].[VALNEVO_AAM_MACRO_SERVICE_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL
)
",
// add [MOTHER_UUID] Constraints
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_MACRO_SERVICE_ITEM] WITH CHECK ADD CONSTRAINT [FK_AAM_MACROSERVICEITEM_MACROSERVICE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_MACRO_SERVICE] ([UUID])
ON DELETE CASCADE
",
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_MACRO_SERVICE_ITEM] CHECK CONSTRAINT [FK_AAM_MACROSERVICEITEM_MACROSERVICE_MOTHER_UUID]
",
// add [MOTHER_UUID] Index
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_MACRO_SERVICE_ITEM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
