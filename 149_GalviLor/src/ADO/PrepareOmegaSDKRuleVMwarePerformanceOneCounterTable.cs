/*
 * Prepares the SQLite child table that holds a VMware performance rule's counters, one row per
 * counter tied to its rule by MOTHER_UUID. The constructor hands the base class the table name,
 * and GetCreationScript supplies the statements that build the table. GetSchemaCheckObjectName
 * names the model type FenraBex.Models.OmegaSDKRuleVMwarePerformanceOneCounterTable, which
 * FenraBexContext maps to this same table, so column names and NOT NULL flags here must agree with
 * that mapping.
 */
using System.Collections.Generic;

using RalriTor;
using System.Linq;

using GalviLor.Common;

using FenraBex;
using FenraBex.Models;


namespace GalviLor.ADO
{
    public class PrepareOmegaSDKRuleVMwarePerformanceOneCounterTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Passes no schema and the table name, which must equal the name in the script below and
        /// in the FenraBex mapping of this entity.
        /// </summary>
        public PrepareOmegaSDKRuleVMwarePerformanceOneCounterTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {       
            return typeof(FenraBex.Models.OmegaSDKRuleVMwarePerformanceOneCounterTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key sits inside CREATE TABLE because SQLite cannot add a constraint with
            // ALTER TABLE. ON DELETE CASCADE removes a rule's counter rows along with the rule.
            // SQLite index names share one namespace per database, so this index name must differ
            // from every other index there.
            return new List<string>
            {
                "\r\nCREATE TABLE [VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER](\r\n" +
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
                "\t[VAR_NAME] [nvarchar](256) NULL,\r\n" +
                "\tCONSTRAINT [FK_FENTEZO_OMEGASDKRULEVMWAREPERFORMANCEONECOUNTER_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID]) REFERENCES [VALNEVO_OMEGA_VMWARE_RULE] ([UUID]) ON DELETE CASCADE\r\n" +
                ")\r\n",

                "\r\nCREATE INDEX [MOTHER_UUID_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER] ON [VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER] ([MOTHER_UUID] ASC)\r\n"
            }.ToArray();
        }
    }
}
