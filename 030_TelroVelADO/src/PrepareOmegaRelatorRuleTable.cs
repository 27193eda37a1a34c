/*
 * Builds the rule table, child rows of a VALNEVO_OMEGA_RELATOR row through MOTHER_UUID, and gives
 * the base class the schema, the table name and the DDL statements in run order.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareOmegaRelatorRuleTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorRuleTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_RELATOR_RULE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "OmegaRelatorRuleTable", the type's simple name.
            return typeof(OmegaRelatorRuleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The RULE column must stay bracketed because RULE is a T-SQL reserved word;
            // FIRE_EVENT_ALWAYS, ACTION_OUTPUT_AS_RCA and PREREQUISITE are NOT NULL bits with no
            // default, so each insert must set them to 0 or 1.
            return new List<string>()
                {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_RELATOR_RULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[ASSEMBLY_PREFIX] [nvarchar](256) NULL,
	[PARAMETERS] [nvarchar](max) NULL,
	[ACTION] [nvarchar](256) NULL,
	[FIRE_EVENT_ALWAYS] [bit] NOT NULL,
	[ACTION_OUTPUT_AS_RCA] [bit] NOT NULL,
	[PREREQUISITE] [bit] NOT NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_RELATOR_RULE] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARELATORRULE_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_RELATOR] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_RELATOR_RULE] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGARELATORRULE_OMEGARELATOR_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_RELATOR_RULE] ([MOTHER_UUID] ASC)
"
                }.ToArray();
        }
    }
}
