/*
 * Holds the SQL Server script for a child table of VALNEVO_OMEGA_BASELINE_RULE that stores name,
 * type and value entries. GetCreationScript returns the CREATE TABLE statement, a cascading
 * foreign key on MOTHER_UUID, the statement that enables it, and an index on MOTHER_UUID, each
 * needing the table from the first statement.
 */
using System.Collections.Generic;
using System.Linq;
using TelroVel.Common;
using TorsaTor.Models;

namespace TelroVel.ADO
{
    public class PrepareOmegaRuleUnixParamTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name here is repeated literally in all four scripts.
        /// </summary>
        public PrepareOmegaRuleUnixParamTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleUnixParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // TYPE is the only required int, with no default. NAME and VALUE may be null, and
            // VALUE holds at most 256 characters.
            List<string> scripts = new List<string>()
            {
            @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](256) NULL
)
"
           ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEUNIXPARAM_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
"

        ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEUNIXPARAM_OMEGABASELINERULE_MOTHER_UUID]
"

        ,
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM] ([MOTHER_UUID] ASC)
"

        }.ToList();

            // Removing a rule row deletes its rows here through ON DELETE CASCADE.
            return scripts.ToArray();
        }
    }
}
