/*
 * Provides the query-parameter table for rules. Each parameter has a name, type, value and
 * direction, and VALUE is limited to 256 characters. The class fits into the shared preparation
 * flow: the table name goes to the base class, the schema check uses a model type name, and the
 * DDL is returned as ordered statements.
 */
using RalriTor.MSSQL;
using RalriTor;
using WellaFen.Models;

namespace FenroTro.ADO
{
    public class PrepareOmegaSDKRuleQueryParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleQueryParamTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
            // This type is taken from WellaFen.Models, while the sibling classes use types from
            // RalriTor. Only the simple type name is returned.
            return typeof(WellaFen.Models.OmegaSDKRuleQueryParamTable).Name;
        }
        protected override string[] GetCreationScript()
        {
            // The cascading foreign key ties each parameter's lifetime to its rule. The
            // MOTHER_UUID index supports looking up all parameters of one rule.
            return new System.Collections.Generic.List<string>(new string[] {
                @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](256) NULL,
	[DIRECTION] [int] NOT NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEQUERYPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM] CHECK CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEQUERYPARAM_OMEGASDKRULE_MOTHER_UUID]
", @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }
}
