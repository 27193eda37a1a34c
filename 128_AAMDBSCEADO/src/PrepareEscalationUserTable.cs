/*
 * Builds, for the PrepareSqlTables base, the statements for a per-instance user list. The table, a
 * cascading foreign key to VALNEVO_AAM_CONSOLE_INSTANCE and a MOTHER_UUID index are returned in
 * that order.
 */
namespace AAM_DB_SCE.ADO
{
#region Using Directives

    using System.Collections.Generic;
    using AAM_DATA.Models;
    using AAM_DB_SCE.Common;


#endregion

    public class PrepareEscalationUserTable : Common.PrepareSqlTables
    {
        public PrepareEscalationUserTable(string connectionString) : base(connectionString: connectionString, schema: null,
            sqlTable: "VALNEVO_AAM_CONSOLE_ESCALATION_USER") 
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(EscalationUserTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var stringList = new List<string>();

            // TYPE must be given on each insert, while USER may be null. Nothing besides UUID is
            // unique, so one instance can list the same user more than once.
            stringList.Add(@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ESCALATION_USER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TYPE] [int] NOT NULL,
	[USER] [nvarchar](256) NULL
)
");

            // Requires the instance table to exist first. Deleting an instance, or the console row
            // above it, removes its user rows.
            stringList.Add(@"
ALTER TABLE [VALNEVO_AAM_CONSOLE_ESCALATION_USER] ADD CONSTRAINT [FK_AAM_ESCALATIONUSER_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
ON DELETE CASCADE
");

            stringList.Add(@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_CONSOLE_ESCALATION_USER] ([MOTHER_UUID] ASC)
");

            return stringList.ToArray();
        }
    }
}
