/*
 * Holds the SQL Server script for a child table of VALNEVO_OMEGA_BASELINE_RULE that stores service
 * entries by display name and service name. GetCreationScript returns four statements in order:
 * create the table, add a foreign key with ON DELETE CASCADE, enable it, and index MOTHER_UUID.
 */
using System.Collections.Generic;
using System.Linq;
using TelroVel.Common;
using TorsaTor.Models;

namespace TelroVel.ADO
{
    public class PrepareOmegaRuleOneServiceTable : PrepareSqlTables
    {
        /// <summary>
        /// The literal table name here must match the name used in every script below.
        /// </summary>
        public PrepareOmegaRuleOneServiceTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives "OmegaRuleOneServiceTable".
            return typeof(OmegaRuleOneServiceTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // DISPLAY_NAME and SERVICE_NAME may both be null and neither is unique, so the schema
            // accepts a row with neither set. Only the two flag bits and the keys are required.
            List<string> scripts = new List<string>()
            {
            @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL
)
"
           ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEONESERVICE_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
"

        ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEONESERVICE_OMEGABASELINERULE_MOTHER_UUID]
"

        ,
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"

        }.ToList();

            // The foreign key statements need the rule table to exist already, and they come after
            // CREATE TABLE in this array.
            return scripts.ToArray();
        }
    }
}
