/*
 * Supplies the SQL Server definition of the table that holds one-counter performance subrules of a
 * VALNEVO_OMEGA_VMWARE_RULE row, handing the schema and table name to the shared preparation base.
 * The statements create the table, link MOTHER_UUID to the parent rule with a cascading delete,
 * enable that constraint and index MOTHER_UUID.
 */
using System;
using RalriTor;
using System.Collections.Generic;
using TelleFen.Common;

namespace TelleFen.ADO
{
    public class PrepareOmegaSDKRuleVMwarePerformanceOneCounterTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleVMwarePerformanceOneCounterTable(string connectionString)
            :base(connectionString, "dbo", "VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER")
        {
        }

        /// <summary>
        /// Returns the name of the model type from FenraBex.Models rather than the SQL table name.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(FenraBex.Models.OmegaSDKRuleVMwarePerformanceOneCounterTable).Name;
        }

        /// <summary>
        /// The statements must stay in this order, since each later one refers to the table or
        /// constraint made before it; WITH CHECK makes SQL Server validate existing rows when the
        /// key is added.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<String>() {

@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[SUBRULE_TYPE] [int] NOT NULL,
	[FORMULA] [nvarchar](max) NULL,
	[PERF_OBJECT] [nvarchar](256) NULL,
	[PERF_COUNTER] [nvarchar](256) NULL,
	[PERF_INSTANCE_INCLUDE] [bit] NOT NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[INSTANCE_USE_REGEXP] [bit] NOT NULL,
	[ALGORITHM] [int] NOT NULL,
	[CALCULATION] [int] NOT NULL,
	[DELTA_INTERVAL] [int] NULL,
	[SCALE] [int] NULL,
	[COMPARE] [int] NOT NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[VAR_NAME] [nvarchar](256) NULL
)
",

@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER] WITH CHECK ADD CONSTRAINT [FK_FENTEZO_OMEGASDKRULEVMWAREPERFORMANCEONECOUNTER_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_VMWARE_RULE] ([UUID])
ON DELETE CASCADE
",

@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER] CHECK CONSTRAINT [FK_FENTEZO_OMEGASDKRULEVMWAREPERFORMANCEONECOUNTER_OMEGASDKRULE_MOTHER_UUID]
",

@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER] ([MOTHER_UUID] ASC)
"
}.ToArray();
        }
    }
}
