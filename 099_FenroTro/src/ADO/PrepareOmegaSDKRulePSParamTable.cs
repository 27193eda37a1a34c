/*
 * Creates the table of named, typed parameters attached to a rule. Values can be up to 1024
 * characters. Each row points to its parent rule through MOTHER_UUID, and the rows are removed
 * automatically when that rule is deleted. The base class gets the table name, and the schema
 * check is done against the model type's name.
 */
using RalriTor.MSSQL;
using RalriTor;
using WellaFen.Models;

namespace FenroTro.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(RalriTor.OmegaSDKRulePSParamTable).Name;
        }
        protected override string[] GetCreationScript()
        {
            // The statements run as one ordered batch: create the table, add the foreign key, turn
            // on its check, then add the index. The parent rule table must already exist, or the
            // second statement fails.
            return new System.Collections.Generic.List<string>(new string[] {
                @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM] CHECK CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID]
", @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }
}
