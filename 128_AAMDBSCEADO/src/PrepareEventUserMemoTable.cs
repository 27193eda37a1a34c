/*
 * Gives the base PrepareSqlTables the user-memo table's name, a schema-check name and three DDL
 * statements. Each memo row points through MOTHER_UUID at a VALNEVO_AAM_CONSOLE row.
 */
using System.Collections.Generic;
using System.Linq;

using System.Data.SqlClient;
using System.Data.SqlTypes;

using AAM_DB_SCE.Common;

using AAM_DATA.Models;

namespace AAM_DB_SCE.ADO
{
    public class PrepareEventUserMemoTable : Common.PrepareSqlTables
    {
        public PrepareEventUserMemoTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_CONSOLE_USER_MEMO")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "EventUserMemoTable", the model class name, which differs from the SQL name
            // passed to the base.
            return typeof(EventUserMemoTable).Name;
        }

        protected override string[] GetCreationScript()
        {

            // MOTHER_UUID is required and cascades from VALNEVO_AAM_CONSOLE. INSTANCE_UUID is
            // nullable and has no constraint, so the database does not check it. The ALTER and the
            // index both refer to the table, so the CREATE TABLE statement must run first.
            return new List<string>{@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_USER_MEMO](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INSTANCE_UUID] [uniqueidentifier] NULL,
	[ANSWER_TIME_UTC] [datetime] NOT NULL,
	[STATUS] [int] NOT NULL,
	[MEMO] [ntext] NULL,
	[RATING] [int] NULL,
	[OPERATOR] [nvarchar](256) NULL,
	[WORKSTATION] [nvarchar](256) NULL
)
",@"
ALTER TABLE [VALNEVO_AAM_CONSOLE_USER_MEMO] ADD CONSTRAINT [FK_AAM_EVENTUSERMEMO_EVENTCONSOLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_CONSOLE] ([UUID])
ON DELETE CASCADE
",@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_CONSOLE_USER_MEMO] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
