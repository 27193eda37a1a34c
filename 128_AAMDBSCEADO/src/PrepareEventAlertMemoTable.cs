/*
 * Builds, for the PrepareSqlTables base, the statements for the alert memo table under
 * VALNEVO_AAM_CONSOLE_INSTANCE. The table comes first, then a cascading foreign key on
 * MOTHER_UUID, then an index on that column.
 */
namespace AAM_DB_SCE.ADO
{
#region Using Directives

    using System.Collections.Generic;
    using AAM_DATA.Models;
    using AAM_DB_SCE.Common;


#endregion

    public class PrepareEventAlertMemoTable : Common.PrepareSqlTables
    {
        public PrepareEventAlertMemoTable(string connectionString) : base(connectionString: connectionString, schema: null,
            sqlTable: "VALNEVO_AAM_CONSOLE_ALERT_MEMO") 
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(EventAlertMemoTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var stringList = new List<string>();

            // ALERT_SUBMIT_TIME_UTC, STATUS, ESCALATION and RESOLVED are required on every insert.
            // ALERT_FIRE_TIME_UTC may stay null, so a row can be stored without a fire time.
            stringList.Add(@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ALERT_MEMO](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NULL,
	[ALERT_SUBMIT_TIME_UTC] [datetime] NOT NULL,
	[ALERT_FIRE_TIME_UTC] [datetime] NULL,
	[STATUS] [int] NOT NULL,
	[ESCALATION] [bit] NOT NULL,
	[RESOLVED] [bit] NOT NULL,
	[MEMO] [ntext] NULL
)
");

            // Deleting the parent instance deletes its memo rows. The referenced table must
            // already exist when this statement runs.
            stringList.Add(@"
ALTER TABLE [VALNEVO_AAM_CONSOLE_ALERT_MEMO] ADD CONSTRAINT [FK_AAM_EVENTALERTMEMO_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
ON DELETE CASCADE
");

            stringList.Add(@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_CONSOLE_ALERT_MEMO] ([MOTHER_UUID] ASC)
");

            return stringList.ToArray();
        }
    }
}
