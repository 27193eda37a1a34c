/*
 * Supplies the SQL Server creation script for a child table of per-counter subrule rows, each tied
 * to a row of VALNEVO_OMEGA_SQLSERVER_RULE through MOTHER_UUID. The constructor hands the table
 * name to the base PrepareSqlTables with no schema. The two overrides give the base the name used
 * for schema checks and the statements to run.
 */
using RalriTor;
using SolroZa.Common;
using System.Collections.Generic;

namespace SolroZa.ADO
{
    public class PrepareOmegaSDKRuleOneCounterTable
        : Common.PrepareSqlTables
    {
        //=============================================
        /// <summary>
        ///     Constructor, main initializations
        /// </summary>
        public PrepareOmegaSDKRuleOneCounterTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER")
        {
        }

        //=============================================
        public override string GetSchemaCheckObjectName()
        {
            // The schema check name comes from the OmegaSDKRuleOneCounterTable type, not from the
            // SQL table name passed to the constructor.
            return typeof(OmegaSDKRuleOneCounterTable).Name;
        }

        //=============================================
        protected override string[] GetCreationScript()
        {
            // The statements are returned in run order, because the MOTHER_UUID index needs this
            // table to exist first. The foreign key needs VALNEVO_OMEGA_SQLSERVER_RULE to exist
            // already. With ON DELETE CASCADE, deleting a rule row also removes its counter rows.
            return new List<string> {            
@"
CREATE TABLE [VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER](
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

	CONSTRAINT [FK_ARGENTOMEGAFORSQLSERVER_OMEGASDKRULEONECOUNTER_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_SQLSERVER_RULE] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_29CAE794-3003-4C7E-BF20-A456C83966AC] ON [VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER] ([MOTHER_UUID] ASC)
"                     
                }.ToArray();
        }


    }
}
