/*
 * Supplies the SQL Server definition of dbo.VALNEVO_AAM_MACRO_PROGRAM_ITEM to the PrepareSqlTables
 * base; these are child rows with NAME, PARAMETER and RANK. The script creates the table, adds and
 * enables a cascading foreign key on MOTHER_UUID to VALNEVO_AAM_MACRO_PROGRAM, and then indexes
 * that column.
 */
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    using System.Collections.Generic;
    using AAM_DB_MSSQL.Common;

    public class PrepareMacroProgramItemTable : PrepareSqlTables
    {
        public PrepareMacroProgramItemTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_AAM_MACRO_PROGRAM_ITEM")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(MacroProgramItemTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The parent table must exist before this script runs. The index name MOTHER_UUID also
            // appears on other tables, which SQL Server allows because index names are scoped per
            // table.
            return new List<string>
            {
@"
CREATE TABLE [dbo].[VALNEVO_AAM_MACRO_PROGRAM_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[PARAMETER] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_AAM_MACRO_PROGRAM_ITEM] WITH CHECK ADD CONSTRAINT [FK_AAM_MACROPROGRAMITEM_MACROPROGRAM_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_MACRO_PROGRAM] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_AAM_MACRO_PROGRAM_ITEM] CHECK CONSTRAINT [FK_AAM_MACROPROGRAMITEM_MACROPROGRAM_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_MACRO_PROGRAM_ITEM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
