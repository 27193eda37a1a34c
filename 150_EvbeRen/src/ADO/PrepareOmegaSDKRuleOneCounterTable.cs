/*
 * Declares the SQL Server table for one-counter rule rows, each tied to a parent row in
 * VALNEVO_OMEGA_SQLSERVER_RULE through MOTHER_UUID. The constructor passes the connection string,
 * a null schema and the table name to the base class. The two overrides supply the type name for
 * the schema check and the ordered statements that build the table.
 */
using System.Collections.Generic;
using EvbeRen.Common;
using RalriTor;
using System.Data.Entity;

namespace EvbeRen.ADO
{
    public class PrepareOmegaSDKRuleOneCounterTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// The table name here must match the name used in every statement of GetCreationScript.
        /// </summary>
        public PrepareOmegaSDKRuleOneCounterTable(string connectionString) : 
            base(connectionString, null, "VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER") { }

        public override string GetSchemaCheckObjectName()
        {
            // Type.Name gives only the simple class name, without the namespace.
            return typeof(OmegaSDKRuleOneCounterTable).Name;
        }

        /// <summary>
        /// The statements are listed in the order they must run: the table first, then the foreign
        /// key, which needs both this table and VALNEVO_OMEGA_SQLSERVER_RULE to exist, then the
        /// index.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // ON DELETE CASCADE means deleting a rule row also deletes its counter rows, and the
            // separate MOTHER_UUID index covers lookups by parent.
            return new List<string>() {

            "\r\nCREATE TABLE [VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER](\r\n" +
            "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
	        "	[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n" +
	        "	[RANK] [int] NOT NULL,\r\n" +
	        "	[SUBRULE_TYPE] [int] NOT NULL,\r\n" +
	        "	[FORMULA] [ntext] NULL,\r\n" +
	        "	[PERF_OBJECT] [nvarchar](256) NULL,\r\n" +
	        "	[PERF_COUNTER] [nvarchar](256) NULL,\r\n" +
	        "	[PERF_INSTANCE_INCLUDE] [bit] NOT NULL,\r\n" +
	        "	[PERF_INSTANCE] [nvarchar](256) NULL,\r\n" +
	        "	[INSTANCE_USE_REGEXP] [bit] NOT NULL,\r\n" +
	        "	[ALGORITHM] [int] NOT NULL,\r\n" +
	        "	[CALCULATION] [int] NOT NULL,\r\n" +
	        "	[DELTA_INTERVAL] [int] NULL,\r\n" +
	        "	[SCALE] [int] NULL,\r\n" +
	        "	[COMPARE] [int] NOT NULL,\r\n" +
	        "	[VALUE_1] [int] NULL,\r\n" +
	        "	[VALUE_2] [int] NULL,\r\n" +
	        "	[VAR_NAME] [nvarchar](256) NULL\r\n" +
            ")\r\n",

            "\r\nALTER TABLE [VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER] ADD CONSTRAINT [FK_ARGENTOMEGAFORSQLSERVER_OMEGASDKRULEONECOUNTER_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\n" +
            "REFERENCES [VALNEVO_OMEGA_SQLSERVER_RULE] ([UUID])\r\n" +
            "ON DELETE CASCADE\r\n",

            "\r\nCREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER] ([MOTHER_UUID] ASC)\r\n",

            }.ToArray();
        }
    }
}
