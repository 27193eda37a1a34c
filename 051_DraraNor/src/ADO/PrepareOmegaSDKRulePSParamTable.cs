/*
 * Supplies the SQL Server script and schema-check name for the VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM
 * table, with a null schema. Each row is a named, typed value tied to one parent rule through
 * MOTHER_UUID. Deleting that rule cascades to its rows.
 */
using System.Collections.Generic;
using DraraNor.Common;

namespace DraraNor.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM")
        { }

        public override string GetSchemaCheckObjectName()
        {
            // Returns only the short name of the RalriTor model type.
            return typeof(RalriTor.OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // VALUE here allows 1024 characters, while the query-parameter table allows only 256.
            return new List<string> { @"
CREATE TABLE [VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL
)
", @"
ALTER TABLE [VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM] ADD CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
ON DELETE CASCADE
", @"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
