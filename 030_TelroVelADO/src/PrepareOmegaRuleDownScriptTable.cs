/*
 * Holds the SQL Server script for a child table of VALNEVO_OMEGA_BASELINE_RULE that stores ranked
 * keyword entries with several flags. GetCreationScript returns the CREATE TABLE statement, a
 * cascading foreign key on MOTHER_UUID, the statement that enables that key, and an index on
 * MOTHER_UUID, in that order. Each statement depends on the table made by the first one.
 */
using System.Collections.Generic;
using System.Linq;
using TelroVel.Common;
using TorsaTor.Models;

namespace TelroVel.ADO
{
    public class PrepareOmegaRuleDownScriptTable : PrepareSqlTables
    {
        /// <summary>
        /// The literal table name here must match the one written in each script below.
        /// </summary>
        public PrepareOmegaRuleDownScriptTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleDownScriptTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // SEND, MATCH_CASE, USE_REGEXP and END_WITH_NEWLINE are NOT NULL bits with no
            // defaults, so an insert that leaves one out fails. KEYWORDS is capped at 256
            // characters.
            List<string> scripts = new List<string>()
            {
            @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[SEND] [bit] NOT NULL,
	[KEYWORDS] [nvarchar](256) NULL,
	[MATCH_CASE] [bit] NOT NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[END_WITH_NEWLINE] [bit] NOT NULL
)
"
           ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEDOWNSCRIPT_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
"

        ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEDOWNSCRIPT_OMEGABASELINERULE_MOTHER_UUID]
"

        ,
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT] ([MOTHER_UUID] ASC)
"
        }.ToList();

            // Deleting a rule row removes its rows here through ON DELETE CASCADE.
            return scripts.ToArray();
        }
    }
}
