/*
 * Builds, for the PrepareSqlTables base, the statements for a key and value child table of
 * VALNEVO_AAM_CONSOLE_INSTANCE. They are returned in order: the table, the foreign key, then the
 * MOTHER_UUID index.
 */
namespace AAM_DB_SCE.ADO
{
#region Using Directives

    using System.Collections.Generic;
    using AAM_DATA.Models;
    using AAM_DB_SCE.Common;


#endregion

    public class PrepareEscalationEnvironmentTable : Common.PrepareSqlTables
    {
        public PrepareEscalationEnvironmentTable(string connectionString) : base(connectionString: connectionString,
            schema: null, sqlTable: "VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT") 
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(EscalationEnvironmentTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var stringList = new List<string>();

            // Only UUID is unique, and KEY and VALUE may both be null, so one instance can hold
            // the same key twice.
            stringList.Add(@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[KEY] [nvarchar](256) NULL,
	[VALUE] [nvarchar](256) NULL
)
");

            // The instance table must already exist when this runs. Every MOTHER_UUID inserted
            // afterwards must match an instance UUID, and deleting that instance deletes its rows
            // here.
            stringList.Add(@"
ALTER TABLE [VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT] ADD CONSTRAINT [FK_AAM_ESCALATIONENVIRONMENT_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
ON DELETE CASCADE
");

            stringList.Add(@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT] ([MOTHER_UUID] ASC)
");

            return stringList.ToArray();
        }
    }
}
