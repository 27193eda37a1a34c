/*
 * Supplies the DDL for VALNEVO_OMEGA_RELATOR_RULE, a child of VALNEVO_OMEGA_RELATOR.
 * GetCreationScript returns the table statement, then a cascading foreign key to the relator
 * table, then an index on MOTHER_UUID. Because of the foreign key, the relator table must exist
 * first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WelleRex.Common;
using log4net;
using TorsaTor.Models;

namespace WelleRex.ADO
{
	/// <summary>
	/// Persistence support for PrepareTable
    /// </summary>
    public class PrepareOmegaRelatorRuleTable : PrepareSqlTables
	{
		public PrepareOmegaRelatorRuleTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_RULE")
		{
		}

		public override String GetSchemaCheckObjectName()
		{
			// Returns "OmegaRelatorRuleTable".
			return typeof(OmegaRelatorRuleTable).Name;
		}

		protected override String[] GetCreationScript()
        {
            // The three bit flags are NOT NULL with no defaults, so every rule insert must set
            // FIRE_EVENT_ALWAYS, ACTION_OUTPUT_AS_RCA and PREREQUISITE.
            String send_sql = @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_RULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[ASSEMBLY_PREFIX] [nvarchar](256) NULL,
	[PARAMETERS] [ntext] NULL,
	[ACTION] [nvarchar](256) NULL,
	[FIRE_EVENT_ALWAYS] [bit] NOT NULL,
	[ACTION_OUTPUT_AS_RCA] [bit] NOT NULL,
	[PREREQUISITE] [bit] NOT NULL
)
";

            // Deleting a relator row cascades to all of its rule rows. A rule cannot point to a
            // relator UUID that does not exist.
            String send_foreign_key_0 = @"
ALTER TABLE [VALNEVO_OMEGA_RELATOR_RULE] ADD CONSTRAINT [FK_BRIBELIA_OMEGARELATORRULE_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID])
ON DELETE CASCADE
";

            String send_index_0 = @"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_RELATOR_RULE] ([MOTHER_UUID] ASC)
";

            // The order is table, constraint, then index.
            return (new List<String>(new String[]{send_sql, send_foreign_key_0, send_index_0})).ToArray();
        }
	}
}
