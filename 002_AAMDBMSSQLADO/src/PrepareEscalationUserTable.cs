/*
 * Supplies the SQL Server DDL for the escalation user table, and passes it with the connection
 * string, dbo schema and table name to PrepareSqlTables. Each row has a TYPE and an optional USER,
 * and is deleted along with its parent row in VALNEVO_AAM_CONSOLE_INSTANCE.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DB_MSSQL.Common;
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    public class PrepareEscalationUserTable : PrepareSqlTables
    {
        /// <summary>
        /// Keep this table name matched with the literal name inside each script statement.
        /// </summary>
        public PrepareEscalationUserTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_AAM_CONSOLE_ESCALATION_USER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "EscalationUserTable", the simple name of the model class.
            return typeof(EscalationUserTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // USER is bracketed because it is a reserved T-SQL keyword. The foreign key statement
            // needs the parent instance table to exist before it runs.
            return new List<string>()
            {
// Table Columns
            @"
CREATE TABLE [dbo].[VALNEVO_AAM_CONSOLE_ESCALATION_USER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TYPE] [int] NOT NULL,
	[USER] [nvarchar](256) NULL
)
",
// add [MOTHER_UUID] Constraints
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_ESCALATION_USER] WITH CHECK ADD CONSTRAINT [FK_AAM_ESCALATIONUSER_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
ON DELETE CASCADE
",
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_ESCALATION_USER] CHECK CONSTRAINT [FK_AAM_ESCALATIONUSER_EVENTINSTANCE_MOTHER_UUID]
",
// add [MOTHER_UUID] Index
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_CONSOLE_ESCALATION_USER] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
