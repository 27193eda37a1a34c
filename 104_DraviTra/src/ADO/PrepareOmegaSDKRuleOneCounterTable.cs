/*
 * Supplies the script for the table of performance counter entries belonging to a rule, one row
 * per entry, keyed to the parent rule through MOTHER_UUID. The three statements must run in list
 * order, and the foreign key step fails unless the rule table already exists.
 */
using System.Collections.Generic;
using System.Data.Entity;
using RalriTor;
using DraviTra.Common;

namespace DraviTra.ADO
{
    /// <summary>
    /// Prepare SQL tables for OmegaSDKRuleOneCounterTable
    /// </summary>
    public class PrepareOmegaSDKRuleOneCounterTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneCounterTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRuleOneCounterTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Unlike the matching columns on the rule table, PERF_INSTANCE_INCLUDE,
            // INSTANCE_USE_REGEXP, ALGORITHM, CALCULATION and COMPARE are NOT NULL here, so every
            // row must carry them. RANK is a NOT NULL int with no unique constraint, so two
            // entries of one rule may share a rank value. The index is named MOTHER_UUID like its
            // siblings, which is allowed because SQL Server scopes index names to their table.
            var mainScript = new List<string>
                {
                    "\r\nCREATE TABLE [VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER](\r\n" +
                    "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
                    "\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n" +
                    "\t[RANK] [int] NOT NULL,\r\n" +
                    "\t[SUBRULE_TYPE] [int] NOT NULL,\r\n" +
                    "\t[FORMULA] [ntext] NULL,\r\n" +
                    "\t[PERF_OBJECT] [nvarchar](256) NULL,\r\n" +
                    "\t[PERF_COUNTER] [nvarchar](256) NULL,\r\n" +
                    "\t[PERF_INSTANCE_INCLUDE] [bit] NOT NULL,\r\n" +
                    "\t[PERF_INSTANCE] [nvarchar](256) NULL,\r\n" +
                    "\t[INSTANCE_USE_REGEXP] [bit] NOT NULL,\r\n" +
                    "\t[ALGORITHM] [int] NOT NULL,\r\n" +
                    "\t[CALCULATION] [int] NOT NULL,\r\n" +
                    "\t[DELTA_INTERVAL] [int] NULL,\r\n" +
                    "\t[SCALE] [int] NULL,\r\n" +
                    "\t[COMPARE] [int] NOT NULL,\r\n" +
                    "\t[VALUE_1] [int] NULL,\r\n" +
                    "\t[VALUE_2] [int] NULL,\r\n" +
                    "\t[VAR_NAME] [nvarchar](256) NULL\r\n" +
                    ")\r\n",
                    "\r\nALTER TABLE [VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER] ADD CONSTRAINT [FK_RENVAVEL_OMEGASDKRULEONECOUNTER_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\n" +
                    "REFERENCES [VALNEVO_OMEGA_EXCHANGE_RULE] ([UUID])\r\n" +
                    "ON DELETE CASCADE\r\n",
                    "\r\nCREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER] ([MOTHER_UUID] ASC)\r\n"
                };


            return mainScript.ToArray();
        }
    }
}
