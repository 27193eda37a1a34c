using RalriTor;
using SynoRa.Models;
using QuariRix.Common;
using System.Collections.Generic;
using System.Data.Entity;

namespace QuariRix.ADO
{
    /// <summary>
    /// Prepare OmegaSDKRuleOneTrapVar Table
    /// </summary>
    public class PrepareOmegaSDKRuleOneTrapVarTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// initializing PrepareOmegaSDKRuleOneTrapVarTable
        /// </summary>
        public PrepareOmegaSDKRuleOneTrapVarTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_SNMP_RULE_TRAP_ONE_VARIABLE") { }

        /// <summary>
        /// Overrides PrepareSqlTables.GetSchemaCheckObjectName
        /// </summary>
        public override string GetSchemaCheckObjectName() => typeof(OmegaSDKRuleOneTrapVarTable).Name;

        /// <summary>
        /// Overrides PrepareSqlTables.GetCreationScript
        /// </summary>
        protected override string[] GetCreationScript() => new List<string>
        {
            @"
CREATE TABLE [VALNEVO_OMEGA_SNMP_RULE_TRAP_ONE_VARIABLE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RESOLVE] [bit] NOT NULL,
	[RANK] [int] NOT NULL,
	[SUBRULE_TYPE] [int] NOT NULL,
	[FORMULA] [ntext] NULL,
	[OID] [nvarchar](256) NULL,
	[OBJECT_NAME] [nvarchar](256) NULL,
	[SYNTAX] [ntext] NULL,
	[OID_TYPE] [int] NULL,
	[SCALE] [int] NULL,
	[TEXT_COMPARE] [int] NOT NULL,
	[TEXT_VALUE] [nvarchar](256) NULL,
	[COMPARE] [int] NOT NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[VAR_NAME] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORSNMP_OMEGASDKRULEONETRAPVAR_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_SNMP_RULE] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_F05D17EB-7449-40BB-8AF3-47340ABCCBCE] ON [VALNEVO_OMEGA_SNMP_RULE_TRAP_ONE_VARIABLE] ([MOTHER_UUID] ASC)
",
        }.ToArray();
    }
}
