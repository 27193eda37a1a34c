/*
 * Describes five SQL Server child tables, each tied to the VALNEVO_OMEGA_BASELINE_RULE table
 * through a MOTHER_UUID column. Each class passes its table name to the PrepareSqlTables base,
 * reports a model type name for the schema check through typeof(...).Name, and returns its DDL as
 * a string array. Every script has the same three steps: CREATE TABLE, then a foreign key from
 * MOTHER_UUID to the parent's UUID with ON DELETE CASCADE, then a non-unique index on MOTHER_UUID.
 * The ALTER statement can only succeed once the parent table exists.
 */
using WelleRex.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace WelleRex.ADO
{
    /// <summary>
    /// RANK is a plain int with no uniqueness rule, so the database does not stop two rows under
    /// one parent from sharing the same rank.
    /// </summary>
    public class PrepareOmegaRuleDownScriptTable : PrepareSqlTables
    {
        public PrepareOmegaRuleDownScriptTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT")
        { }

        /// <summary>
        /// Returns "OmegaRuleDownScriptTable", the simple class name; every class below follows the
        /// same pattern with its own model type.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleDownScriptTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The order matters: the ALTER and CREATE INDEX statements both refer to the table
            // that the first statement creates. Because of ON DELETE CASCADE, deleting a baseline
            // rule row also deletes all of its rows here.
            return new List<string> {

                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[SEND] [bit] NOT NULL,
	[KEYWORDS] [nvarchar](256) NULL,
	[MATCH_CASE] [bit] NOT NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[END_WITH_NEWLINE] [bit] NOT NULL
)
",

@"
ALTER TABLE [VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT] ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEDOWNSCRIPT_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
",
@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT] ([MOTHER_UUID] ASC)
"
}.ToArray();
        }
    }
    /// <summary>
    /// This class has the same three-step shape as the script table above. OPTION is bracketed in
    /// the DDL because it is a reserved T-SQL word and would not parse as a bare column name.
    /// </summary>
    public class PrepareOmegaRuleDownCascadeLogicTable : PrepareSqlTables
    {
        public PrepareOmegaRuleDownCascadeLogicTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC")
        { }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleDownCascadeLogicTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The index is again named [MOTHER_UUID]. SQL Server scopes index names to their
            // table, so this does not clash. Constraint names share one namespace per schema, so
            // each foreign key name must differ.
            return new List<string> {

                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[OPTION] [int] NOT NULL,
	[PARAMETERS] [ntext] NULL,
	[SUCCESS] [int] NOT NULL,
	[FAILURE] [int] NOT NULL
)
",

@"
ALTER TABLE [VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC] ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEDOWNCASCADELOGIC_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
",
@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC] ([MOTHER_UUID] ASC)
"
}.ToArray();
        }
    }
    /// <summary>
    /// Unlike the script, cascade-logic and counter tables, this table and the process table have
    /// no RANK column, so the database stores no ordering for their rows.
    /// </summary>
    public class PrepareOmegaRuleOneServiceTable : PrepareSqlTables
    {
        public PrepareOmegaRuleOneServiceTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE")
        { }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleOneServiceTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            return new List<string> {

                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL
)
",

@"
ALTER TABLE [VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE] ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEONESERVICE_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
",
@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"
}.ToArray();
        }
    }
    /// <summary>
    /// PARAMETER is ntext, so it has no length cap like the 256-character NAME. However, ntext
    /// columns cannot be part of an index key.
    /// </summary>
    public class PrepareOmegaRuleOneProcTable : PrepareSqlTables
    {
        public PrepareOmegaRuleOneProcTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS")
        { }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleOneProcTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            return new List<string> {

                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[PARAMETER] [ntext] NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL
)
",

@"
ALTER TABLE [VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS] ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEONEPROC_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
",
@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS] ([MOTHER_UUID] ASC)
"
}.ToArray();
        }
    }
    /// <summary>
    /// Besides UUID and MOTHER_UUID, the NOT NULL columns are RANK, SUBRULE_TYPE,
    /// PERF_INSTANCE_INCLUDE, INSTANCE_USE_REGEXP, ALGORITHM, CALCULATION and COMPARE. None of them
    /// has a default, so an insert that omits any of them fails.
    /// </summary>
    public class PrepareOmegaRuleOneCounterTable : PrepareSqlTables
    {
        public PrepareOmegaRuleOneCounterTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_ONE_COUNTER")
        { }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleOneCounterTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // VALUE_1, VALUE_2, DELTA_INTERVAL and SCALE are nullable ints, so they hold whole
            // numbers only. The foreign key and index follow the same order and cascade rule as
            // the other child tables.
            return new List<string> {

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
	[VAR_NAME] [nvarchar](256) NULL
)
",

@"
ALTER TABLE [VALNEVO_OMEGA_BASELINE_RULE_ONE_COUNTER] ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEONECOUNTER_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
",
@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_BASELINE_RULE_ONE_COUNTER] ([MOTHER_UUID] ASC)
"
}.ToArray();
        }
    }
}
