/*
 * Supplies the base PrepareSqlTables with the delay-alert table's name, a schema-check name and
 * three DDL statements. Each delay-alert row points through MOTHER_UUID at a row in
 * VALNEVO_AAM_CONSOLE_INSTANCE.
 */
using System.Collections.Generic;
using System.Linq;

using System.Data.SqlClient;
using System.Data.SqlTypes;

using AAM_DB_SCE.Common;

using AAM_DATA.Models;

namespace AAM_DB_SCE.ADO
{
    public class PrepareEventDelayAlertTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Passes the connection string and the fixed SQL table name to the base. The second
        /// argument is null here, as it is in every class in this document.
        /// </summary>
        public PrepareEventDelayAlertTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_CONSOLE_DELAY_ALERT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields the model type's simple name, "EventDelayAlertTable", rather than the SQL
            // table name.
            return typeof(EventDelayAlertTable).Name;
        }

        protected override string[] GetCreationScript()
        {

            // The foreign key needs VALNEVO_AAM_CONSOLE_INSTANCE to exist already, and its cascade
            // removes delay alerts when their instance row is deleted. Both later statements refer
            // to the new table, so CREATE TABLE must come first.
            return new List<string>{@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_DELAY_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NEXT_TEST_TIME_UTC] [datetime] NOT NULL,
	[ALERT] [nvarchar](256) NULL,
	[PARAMETER_1] [nvarchar](256) NULL,
	[PARAMETER_2] [nvarchar](256) NULL
)
",@"
ALTER TABLE [VALNEVO_AAM_CONSOLE_DELAY_ALERT] ADD CONSTRAINT [FK_AAM_EVENTDELAYALERT_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_CONSOLE_DELAY_ALERT] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
