/*
 * Builds the statements for the escalation alert child table for the PrepareSqlTables base.
 * GetCreationScript returns the table, then a foreign key from MOTHER_UUID to
 * VALNEVO_AAM_CONSOLE_INSTANCE, then an index on MOTHER_UUID. The key can only be added once the
 * instance table exists, so that table's preparation has to run first.
 */
namespace AAM_DB_SCE.ADO
{
#region Using Directives

    using System.Collections.Generic;
    using AAM_DATA.Models;
    using AAM_DB_SCE.Common;


#endregion

    public class PrepareEscalationAlertTable : Common.PrepareSqlTables
    {
        public PrepareEscalationAlertTable(string connectionString) : base(connectionString: connectionString, schema: null,
            sqlTable: "VALNEVO_AAM_CONSOLE_ESCALATION_ALERT") 
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(EscalationAlertTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var stringList = new List<string>();

            stringList.Add(@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ESCALATION_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NEXT_FIRE_TIME_UTC] [datetime] NOT NULL,
	[ALERTNAME] [nvarchar](256) NULL,
	[PARAMETER_1] [nvarchar](256) NULL,
	[PARAMETER_2] [nvarchar](256) NULL,
	[WITHIN_TIME_RANGE] [bit] NULL,
	[START_TIME] [datetime] NULL,
	[END_TIME] [datetime] NULL,
	[USE_UTC] [bit] NOT NULL,
	[FIRE_LATER] [bit] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[REPEATMINUTES] [int] NULL
)
");

            // With ON DELETE CASCADE, deleting an instance row deletes its escalation alerts.
            // Deleting a console row also reaches here, through the instance table's own cascade.
            stringList.Add(@"
ALTER TABLE [VALNEVO_AAM_CONSOLE_ESCALATION_ALERT] ADD CONSTRAINT [FK_AAM_ESCALATIONALERT_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
ON DELETE CASCADE
");

            // Speeds up lookups and cascading deletes by parent. It is not unique, so one instance
            // may own many escalation alerts.
            stringList.Add(@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_CONSOLE_ESCALATION_ALERT] ([MOTHER_UUID] ASC)
");

            return stringList.ToArray();
        }
    }
}
