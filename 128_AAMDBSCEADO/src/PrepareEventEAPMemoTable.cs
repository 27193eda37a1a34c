/*
 * Builds, for the PrepareSqlTables base, the statements for the EAP memo table under
 * VALNEVO_AAM_CONSOLE_INSTANCE. They are returned in order: the table, a cascading foreign key on
 * MOTHER_UUID, and an index on that column.
 */
namespace AAM_DB_SCE.ADO
{
#region Using Directives

    using System.Collections.Generic;
    using AAM_DATA.Models;
    using AAM_DB_SCE.Common;


#endregion

    public class PrepareEventEAPMemoTable : Common.PrepareSqlTables
    {
        public PrepareEventEAPMemoTable(string connectionString) : base(connectionString: connectionString, schema: null,
            sqlTable: "VALNEVO_AAM_CONSOLE_EAP_MEMO") 
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(EventEAPMemoTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var stringList = new List<string>();

            // Apart from UUID, only MOTHER_UUID and SLA are required. Every other column,
            // including MACHINE and RULE, may be left null.
            stringList.Add(@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_EAP_MEMO](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[MACHINE] [nvarchar](256) NULL,
	[SLA] [bit] NOT NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[KEYWORDS] [ntext] NULL,
	[APP_NAME] [nvarchar](256) NULL,
	[SHORT_DESCRIPTION] [ntext] NULL,
	[LONG_DESCRIPTION] [ntext] NULL,
	[SEVERITY] [int] NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL
)
");

            // The instance table must exist before this runs. Removing an instance, directly or
            // through its console row's cascade, removes its EAP memo rows.
            stringList.Add(@"
ALTER TABLE [VALNEVO_AAM_CONSOLE_EAP_MEMO] ADD CONSTRAINT [FK_AAM_EVENTEAPMEMO_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
ON DELETE CASCADE
");

            stringList.Add(@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_CONSOLE_EAP_MEMO] ([MOTHER_UUID] ASC)
");

            return stringList.ToArray();
        }
    }
}
