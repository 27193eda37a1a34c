/*
 * Supplies the SQL Server DDL for the user memo table and passes it, with connection string, dbo
 * schema and table name, to PrepareSqlTables. Unlike the escalation and delay tables, its foreign
 * key points at VALNEVO_AAM_CONSOLE, not at the instance table.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DB_MSSQL.Common;
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    public class PrepareEventUserMemoTable : PrepareSqlTables
    {
        /// <summary>
        /// This name also appears hard-coded in each statement of the script.
        /// </summary>
        public PrepareEventUserMemoTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_AAM_CONSOLE_USER_MEMO")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "EventUserMemoTable", the simple class name of the model.
            return typeof(EventUserMemoTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Only MOTHER_UUID is constrained: deleting a VALNEVO_AAM_CONSOLE row removes its
            // memos, while INSTANCE_UUID is nullable and has no foreign key, so deleting an
            // instance leaves memos in place. MEMO is nvarchar(max) and is therefore not
            // length-limited like the other text columns.
            return new List<string>()
            {
// Table Columns
            @"
CREATE TABLE [dbo].[VALNEVO_AAM_CONSOLE_USER_MEMO](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INSTANCE_UUID] [uniqueidentifier] NULL,
	[ANSWER_TIME_UTC] [datetime2](7) NOT NULL,
	[STATUS] [int] NOT NULL,
	[MEMO] [nvarchar](max) NULL,
	[RATING] [int] NULL,
	[OPERATOR] [nvarchar](256) NULL,
	[WORKSTATION] [nvarchar](256) NULL
)
",
// add [MOTHER_UUID] Constraints
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_USER_MEMO] WITH CHECK ADD CONSTRAINT [FK_AAM_EVENTUSERMEMO_EVENTCONSOLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_CONSOLE] ([UUID])
ON DELETE CASCADE
",
            @"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_USER_MEMO] CHECK CONSTRAINT [FK_AAM_EVENTUSERMEMO_EVENTCONSOLE_MOTHER_UUID]
",
// add [MOTHER_UUID] Index
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_CONSOLE_USER_MEMO] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
