/*
 * Builds, for the PrepareSqlTables base, the statements for the keyword table. The table, a
 * cascading foreign key and a MOTHER_UUID index are returned in that order.
 */
namespace AAM_DB_SCE.ADO
{
#region Using Directives

    using System.Collections.Generic;
    using AAM_DATA.Models;
    using AAM_DB_SCE.Common;


#endregion

    public class PrepareEventKeywordTable : Common.PrepareSqlTables
    {
        public PrepareEventKeywordTable(string connectionString) : base(connectionString: connectionString, schema: null,
            sqlTable: "VALNEVO_AAM_CONSOLE_KEYWORD") 
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(EventKeywordTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var stringList = new List<string>();

            // RESOLVED must be set on each insert, while KEYWORD may be null. Only UUID is unique,
            // so a console row may hold the same keyword twice.
            stringList.Add(@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_KEYWORD](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[KEYWORD] [nvarchar](256) NULL,
	[RESOLVED] [bit] NOT NULL
)
");

            // This key points directly at VALNEVO_AAM_CONSOLE, not at the instance table. Keyword
            // rows are therefore removed only when their console row is deleted.
            stringList.Add(@"
ALTER TABLE [VALNEVO_AAM_CONSOLE_KEYWORD] ADD CONSTRAINT [FK_AAM_EVENTKEYWORD_EVENTCONSOLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_CONSOLE] ([UUID])
ON DELETE CASCADE
");

            stringList.Add(@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_CONSOLE_KEYWORD] ([MOTHER_UUID] ASC)
");

            return stringList.ToArray();
        }
    }
}
