/*
 * Defines the SQL Server setup for a parameter table whose rows belong to a row in
 * VALNEVO_OMEGA_COMPLIANCE_RULE. Each parameter row holds a name, an integer type and a text
 * value. The base class is given the connection string, the dbo schema and the table name.
 * GetCreationScript returns four statements that run in order: create the table, add the foreign
 * key, enable checking of that key, then index the parent column.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ZenteTra.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            // The schema-check name is taken from the model type's name, not from the SQL table
            // name given to the constructor.
            return typeof(RalriTor.OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> sqlScript = new List<string>();

            sqlScript.Add(@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL
)
");

            // With ON DELETE CASCADE, deleting a rule row also deletes its parameter rows. The
            // referenced rule table must already exist or this statement fails.
            sqlScript.Add(@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM] WITH CHECK ADD CONSTRAINT [FK_ARGENTCOMPLIANCEAUTOMATOR_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_COMPLIANCE_RULE] ([UUID])
ON DELETE CASCADE
");

            sqlScript.Add(@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM] CHECK CONSTRAINT [FK_ARGENTCOMPLIANCEAUTOMATOR_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID]
");

            sqlScript.Add(@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
");

            return sqlScript.ToArray();
        }
    }
}
