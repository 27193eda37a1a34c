/*
 * Supplies the SQL Server DDL for the escalation alert table, and passes the connection string,
 * the dbo schema and the table name to PrepareSqlTables. The statements create the table and link
 * every row to a row of VALNEVO_AAM_CONSOLE_INSTANCE through MOTHER_UUID. That link uses cascading
 * delete, and the script then indexes MOTHER_UUID.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DB_MSSQL.Common;
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    public class PrepareEscalationAlertTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name given here is repeated literally in each statement of GetCreationScript,
        /// so a rename has to touch both places.
        /// </summary>
        public PrepareEscalationAlertTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_AAM_CONSOLE_ESCALATION_ALERT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "EscalationAlertTable", the model's simple class name without namespace;
            // renaming that model class changes this string.
            return typeof(EscalationAlertTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The order matters: the foreign key needs the new table, and
            // VALNEVO_AAM_CONSOLE_INSTANCE must already exist, or the ALTER fails.
            return new List<string>()
            {
// Table Columns
            @"
CREATE TABLE [dbo].[VALNEVO_AAM_CONSOLE_ESCALATION_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NEXT_FIRE_TIME_UTC] [datetime2](7) NOT NULL,
	[ALERTNAME] [nvarchar](256) NULL,
	[PARAMETER_1] [nvarchar](256) NULL,
	[PARAMETER_2] [nvarchar](256) NULL,
	[WITHIN_TIME_RANGE] [bit] NULL,
	[START_TIME] [datetime2](7) NULL,
	[END_TIME] [datetime2](7) NULL,
	[USE_UTC] [bit] NOT NULL,
	[FIRE_LATER] [bit] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[REPEATMINUTES] [int] NULL
)
",
// add [MOTHER_UUID] Constraints
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_ESCALATION_ALERT] WITH CHECK ADD CONSTRAINT [FK_AAM_ESCALATIONALERT_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
ON DELETE CASCADE
",
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_ESCALATION_ALERT] CHECK CONSTRAINT [FK_AAM_ESCALATIONALERT_EVENTINSTANCE_MOTHER_UUID]
",
// add [MOTHER_UUID] Index
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_CONSOLE_ESCALATION_ALERT] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
