/*
 * Defines the SQLite table VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM, holding named parameters owned by
 * a parent rule through MOTHER_UUID. Deleting the parent row cascades to its parameters.
 */
using System.Collections.Generic;
using RalriTor;

namespace TorvoRia.ADO
{
    /// <summary>
    /// Creates and checks the SQLite table VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM (columns as in the SQL Server Compact script of DraviTra).
    /// </summary>
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // NAME and VALUE may be null, but TYPE is NOT NULL with no default, so every parameter
            // row carries a type. The two statements run in this order so the index finds its
            // table.
            return new List<string> {
@"
CREATE TABLE [VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM](
	[UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL,
	CONSTRAINT [FK_RENVAVEL_OMEGASDKRULEPSPARAM_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID]) REFERENCES [VALNEVO_OMEGA_EXCHANGE_RULE] ([UUID]) ON DELETE CASCADE
)
",
@"
CREATE INDEX [IX_VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM_MOTHER_UUID] ON [VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
