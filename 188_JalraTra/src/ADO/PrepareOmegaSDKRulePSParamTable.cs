/*
 * Supplies the SQL Server creation script for a rule's parameter table, which holds NAME, TYPE and
 * VALUE rows tied to a parent rule through MOTHER_UUID, with the schema check name taken from the
 * OmegaSDKRulePSParamTable type.
 */
using System.Collections.Generic;
using RalriTor;

namespace JalraTra.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString) :
            base(connectionString, null, "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // VALUE holds up to 1024 characters. Deletes on the parent rule cascade to these rows,
            // so the rule table must exist before this script runs.
            List<string> sl = new List<string>() {
@"
CREATE TABLE [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL
)
",
@"
ALTER TABLE [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM] ADD CONSTRAINT [FK_BRIBELIAFORACTIVEDIRECTORY_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE] ([UUID])
ON DELETE CASCADE
",
@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"
            };

            return sl.ToArray();
        }
    }
}
