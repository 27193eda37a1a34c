/*
 * Defines the service-rule child table, which is linked to a parent rule by MOTHER_UUID. It
 * follows the same pattern as the other Prepare classes: the table name goes to the base
 * constructor, a model type name is used for the schema check, and an ordered list of DDL
 * statements creates the table, its foreign key and its index.
 */
using RalriTor.MSSQL;
using RalriTor;
using WellaFen.Models;

namespace FenroTro.ADO
{
    public class PrepareOmegaSDKRuleOneServiceTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneServiceTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(RalriTor.OmegaSDKRuleOneServiceTable).Name;
        }
        protected override string[] GetCreationScript()
        {
            // The table is created first, then the cascading foreign key to the rule table is
            // added and enabled, and then the MOTHER_UUID index is built. Running these out of
            // order fails, because the constraint and the index refer to the new table.
            return new System.Collections.Generic.List<string>(new string[] {
                @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE] CHECK CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID]
", @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }
}
