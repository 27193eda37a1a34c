/*
 * Supplies the SQL Server definition of dbo.VALNEVO_AAM_MACRO_ACCOUNT_ITEM to the PrepareSqlTables
 * base; these are child rows with NAME, TYPE and RANK. The script creates the table, adds and
 * enables a cascading foreign key to VALNEVO_AAM_MACRO_ACCOUNT, and then indexes MOTHER_UUID.
 */
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    using System.Collections.Generic;
    using AAM_DB_MSSQL.Common;

    public class PrepareMacroAccountItemTable : PrepareSqlTables
    {
        public PrepareMacroAccountItemTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_AAM_MACRO_ACCOUNT_ITEM")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(MacroAccountItemTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // VALNEVO_AAM_MACRO_ACCOUNT must already exist when this runs, or the foreign key
            // statement fails. ON DELETE CASCADE removes these rows when the parent row they
            // reference is deleted.
            return new List<string>
            {
@"
CREATE TABLE [dbo].[VALNEVO_AAM_MACRO_ACCOUNT_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[RANK] [int] NOT NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_AAM_MACRO_ACCOUNT_ITEM] WITH CHECK ADD CONSTRAINT [FK_AAM_MACROACCOUNTITEM_MACROACCOUNT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_MACRO_ACCOUNT] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_AAM_MACRO_ACCOUNT_ITEM] CHECK CONSTRAINT [FK_AAM_MACROACCOUNTITEM_MACROACCOUNT_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_MACRO_ACCOUNT_ITEM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
