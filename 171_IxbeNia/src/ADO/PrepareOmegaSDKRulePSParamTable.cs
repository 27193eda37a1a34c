using RalriTor;
using IxbeNia.Common;
using System.Collections.Generic;
using System.Data.Entity;

namespace IxbeNia.ADO
{
    /// <summary>
    /// Prepare OmegaSDKRulePSParam Table
    /// </summary>
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// initializing PrepareOmegaSDKRulePSParamTable
        /// </summary>
        public PrepareOmegaSDKRulePSParamTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_SNMP_RULE_PS_PARAM") { }

        /// <summary>
        /// Overrides PrepareSqlTables.GetSchemaCheckObjectName
        /// </summary>
        public override string GetSchemaCheckObjectName() => typeof(OmegaSDKRulePSParamTable).Name;

        /// <summary>
        /// Overrides PrepareSqlTables.GetCreationScript
        /// </summary>
        protected override string[] GetCreationScript() => new List<string>
        {
            @"
CREATE TABLE [VALNEVO_OMEGA_SNMP_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORSNMP_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_SNMP_RULE] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_F5610C3D-B327-4C5E-AC95-101F62C183B5] ON [VALNEVO_OMEGA_SNMP_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
",
        }.ToArray();
    }
}
