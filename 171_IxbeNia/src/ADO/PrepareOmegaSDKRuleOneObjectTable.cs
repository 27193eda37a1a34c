using RalriTor;
using SynoRa.Models;
using IxbeNia.Common;
using System.Collections.Generic;
using System.Data.Entity;

namespace IxbeNia.ADO
{
    /// <summary>
    /// Prepare OmegaSDKRuleOneObject Table
    /// </summary>
    public class PrepareOmegaSDKRuleOneObjectTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// initializing PrepareOmegaSDKRuleOneObjectTable
        /// </summary>
        public PrepareOmegaSDKRuleOneObjectTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_SNMP_RULE_ONE_OBJECT") { }

        /// <summary>
        /// Overrides PrepareSqlTables.GetSchemaCheckObjectName
        /// </summary>
        public override string GetSchemaCheckObjectName() => typeof(OmegaSDKRuleOneObjectTable).Name;

        /// <summary>
        /// Overrides PrepareSqlTables.GetCreationScript
        /// </summary>
        protected override string[] GetCreationScript() => new List<string>
        {
            @"
CREATE TABLE [VALNEVO_OMEGA_SNMP_RULE_ONE_OBJECT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[SUBRULE_TYPE] [int] NOT NULL,
	[FORMULA] [ntext] NULL,
	[OID] [nvarchar](256) NULL,
	[OBJECT_NAME] [nvarchar](256) NULL,
	[SYNTAX] [ntext] NULL,
	[OID_TYPE] [int] NULL,
	[INSTANCE_OID] [nvarchar](256) NULL,
	[INSTANCE_OBJECT_NAME] [nvarchar](256) NULL,
	[INSTANCE_VALUE_REGEX] [nvarchar](256) NULL,
	[CALCULATION] [int] NOT NULL,
	[DELTA_INTERVAL] [int] NULL,
	[SCALE] [int] NULL,
	[TEXT_COMPARE] [int] NOT NULL,
	[TEXT_VALUE] [nvarchar](256) NULL,
	[COMPARE] [int] NOT NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[VAR_NAME] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORSNMP_OMEGASDKRULEONEOBJECT_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_SNMP_RULE] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_920E1AB2-90FD-4984-B3C5-445254D6DA15] ON [VALNEVO_OMEGA_SNMP_RULE_ONE_OBJECT] ([MOTHER_UUID] ASC)
",
        }.ToArray();
    }
}
