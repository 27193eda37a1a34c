/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_BASELINE_RULE_ONE_COUNTER. Rows are children of VALNEVO_OMEGA_BASELINE_RULE via
 * MOTHER_UUID, so that table must exist before this one, and ON DELETE CASCADE deletes a rule's
 * rows along with the rule.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRuleOneCounterTable : PrepareSqlTables
    {
        public PrepareOmegaRuleOneCounterTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_ONE_COUNTER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleOneCounterTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Only UUID, MOTHER_UUID, RANK, SUBRULE_TYPE, the two bit flags, ALGORITHM,
            // CALCULATION and COMPARE are NOT NULL. Inserts must supply these, while the formula,
            // counter names, values and VAR_NAME may be left NULL.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_ONE_COUNTER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[SUBRULE_TYPE] [int] NOT NULL,
	[FORMULA] [ntext] NULL,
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
	[VAR_NAME] [nvarchar](256) NULL,
	CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEONECOUNTER_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_C46ED250-E5E5-5E68-8C24-012A0CBE2DD7] ON [VALNEVO_OMEGA_BASELINE_RULE_ONE_COUNTER] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
