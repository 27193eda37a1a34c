/*
 * Supplies the schema for rule rows that belong to a relator row. It passes the table name to the
 * base class, names the model type for the schema check, and returns the CREATE TABLE and then an
 * index. The foreign key means VALNEVO_OMEGA_RELATOR must exist before this table is created.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRelatorRuleTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorRuleTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_RULE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorRuleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Each rule must point to an existing relator UUID, and deleting a relator removes its
            // rules. FIRE_EVENT_ALWAYS, ACTION_OUTPUT_AS_RCA and PREREQUISITE have no defaults and
            // must be given.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_RULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[ASSEMBLY_PREFIX] [nvarchar](256) NULL,
	[PARAMETERS] [ntext] NULL,
	[ACTION] [nvarchar](256) NULL,
	[FIRE_EVENT_ALWAYS] [bit] NOT NULL,
	[ACTION_OUTPUT_AS_RCA] [bit] NOT NULL,
	[PREREQUISITE] [bit] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGARELATORRULE_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID])
	ON DELETE CASCADE
)
",

            @"
CREATE INDEX [MOTHER_UUID_FA8901BF-CEAE-4C23-9A33-F2B1772054E0] ON [VALNEVO_OMEGA_RELATOR_RULE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            // The MOTHER_UUID index is not unique, and no constraint covers RULE, so one relator
            // can hold the same rule more than once.
            return scripts;
        }
    }
}
