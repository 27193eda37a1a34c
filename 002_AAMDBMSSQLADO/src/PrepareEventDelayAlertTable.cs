/*
 * Supplies the SQL Server DDL for the event delay alert table and hands it, with the connection
 * string, dbo schema and table name, to PrepareSqlTables. Each row carries a required
 * NEXT_TEST_TIME_UTC and an optional alert with two parameters. Rows are removed when their parent
 * VALNEVO_AAM_CONSOLE_INSTANCE row is deleted.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DB_MSSQL.Common;
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    public class PrepareEventDelayAlertTable : PrepareSqlTables
    {
        /// <summary>
        /// The same table name is written literally into every script statement, so both must
        /// change together.
        /// </summary>
        public PrepareEventDelayAlertTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_AAM_CONSOLE_DELAY_ALERT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "EventDelayAlertTable", the model's simple class name.
            return typeof(EventDelayAlertTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // NEXT_TEST_TIME_UTC is NOT NULL, so an insert without a time is rejected. The FK
            // statement fails unless VALNEVO_AAM_CONSOLE_INSTANCE exists already.
            return new List<string>()
            {
// Table Columns
            @"
CREATE TABLE [dbo].[VALNEVO_AAM_CONSOLE_DELAY_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NEXT_TEST_TIME_UTC] [datetime2](7) NOT NULL,
	[ALERT] [nvarchar](256) NULL,
	[PARAMETER_1] [nvarchar](256) NULL,
	[PARAMETER_2] [nvarchar](256) NULL
)
",
// add [MOTHER_UUID] Constraints
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_DELAY_ALERT] WITH CHECK ADD CONSTRAINT [FK_AAM_EVENTDELAYALERT_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
ON DELETE CASCADE
",
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_DELAY_ALERT] CHECK CONSTRAINT [FK_AAM_EVENTDELAYALERT_EVENTINSTANCE_MOTHER_UUID]
",
// add [MOTHER_UUID] Index
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_CONSOLE_DELAY_ALERT] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
