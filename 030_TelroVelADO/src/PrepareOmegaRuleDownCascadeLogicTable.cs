/*
 * Holds the SQL Server script for a child table of VALNEVO_OMEGA_BASELINE_RULE, where rows are
 * ordered by RANK under a parent given by MOTHER_UUID. GetCreationScript returns four statements
 * in order: create the table, add a cascading foreign key, enable it, and index MOTHER_UUID. The
 * rule table must already exist before the foreign key statement runs.
 */
using System.Collections.Generic;
using System.Linq;
using TelroVel.Common;
using TorsaTor.Models;

namespace TelroVel.ADO
{
    public class PrepareOmegaRuleDownCascadeLogicTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name here ends in CASCADED_LOGIC, while the class and model names say
        /// CascadeLogic. The scripts repeat the table's spelling exactly.
        /// </summary>
        public PrepareOmegaRuleDownCascadeLogicTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleDownCascadeLogicTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // OPTION is a T-SQL reserved word, so its brackets are needed. RANK, OPTION, SUCCESS
            // and FAILURE are NOT NULL with no defaults, so inserts must set all four. No unique
            // constraint covers MOTHER_UUID and RANK, so the schema allows two rows of one rule to
            // share a rank.
            List<string> scripts = new List<string>()
            {
            @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[OPTION] [int] NOT NULL,
	[PARAMETERS] [nvarchar](max) NULL,
	[SUCCESS] [int] NOT NULL,
	[FAILURE] [int] NOT NULL
)
"
           ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEDOWNCASCADELOGIC_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
"

        ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEDOWNCASCADELOGIC_OMEGABASELINERULE_MOTHER_UUID]
"

        ,
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC] ([MOTHER_UUID] ASC)
"
        }.ToList();

            // The index named MOTHER_UUID speeds up lookups by parent. Its name only has to be
            // unique within this table.
            return scripts.ToArray();
        }
    }
}
