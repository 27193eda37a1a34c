/*
 * Supplies the schema for saved task state kept per rule and machine. It passes the table name to
 * the base class, names the model type for the schema check, and returns the CREATE TABLE and then
 * a unique index.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaTaskStateTable : PrepareSqlTables
    {
        public PrepareOmegaTaskStateTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_TASK_STATE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaTaskStateTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // TASK_STATE_JSON is ntext, so the stored state has no width cap. The unique index on
            // (RULE, MACHINE) holds one state row per rule per machine.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_TASK_STATE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[LASTRUNTIME] [datetime] NULL,
	[TASK_STATE_JSON] [ntext] NULL
)
",

            @"
CREATE UNIQUE INDEX [IX_NAME_705ADDD1-37F0-4226-924E-EF388C80F76B] ON [VALNEVO_OMEGA_TASK_STATE] ([RULE] ASC, [MACHINE] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
