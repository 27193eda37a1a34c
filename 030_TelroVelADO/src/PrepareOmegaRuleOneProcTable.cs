/*
 * Holds the SQL Server script for a child table of VALNEVO_OMEGA_BASELINE_RULE. Each row has a
 * name, a parameter text and two flags. GetCreationScript returns the CREATE TABLE statement, a
 * cascading foreign key on MOTHER_UUID, the statement that enables it, and an index on
 * MOTHER_UUID, in that order.
 */
using System.Collections.Generic;
using System.Linq;
using TelroVel.Common;
using TorsaTor.Models;

namespace TelroVel.ADO
{
    public class PrepareOmegaRuleOneProcTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name is written out again in each script, so both places must be kept in step.
        /// </summary>
        public PrepareOmegaRuleOneProcTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleOneProcTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Unlike the bookmark and network scan tables, NAME here may be null and has no unique
            // index, so the schema allows duplicate names. USE_REGEXP and USE_MACRO are NOT NULL
            // with no defaults.
            List<string> scripts = new List<string>()
            {
            @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[PARAMETER] [nvarchar](max) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL
)
"
           ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEONEPROC_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
"

        ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEONEPROC_OMEGABASELINERULE_MOTHER_UUID]
"

        ,
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS] ([MOTHER_UUID] ASC)
"
        }.ToList();

            // Deleting a rule row removes its rows here through the cascading foreign key.
            return scripts.ToArray();
        }
    }
}
