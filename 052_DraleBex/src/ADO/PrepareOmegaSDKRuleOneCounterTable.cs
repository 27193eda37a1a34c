/*
 * Prepares the child table that stores counter rules. The constructor passes the connection
 * string, a null schema and the fixed table name to the shared preparer in Common. The two
 * overrides give the preparer a name for the schema check and the SQL scripts that build the table
 * and its index. Each row belongs to one rule row through MOTHER_UUID.
 */
using RalriTor;
using System.Data.SqlClient;
using System.Collections.Generic;
using DraleBex.Common;

namespace DraleBex.ADO
{
    /// <summary>
    /// Обеспечивает создание таблицы правила типа "Счетчик"
    /// </summary>
    public class PrepareOmegaSDKRuleOneCounterTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Конструктор
        /// </summary>    
        public PrepareOmegaSDKRuleOneCounterTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_ORACLE_RULE_ONE_COUNTER")
        {
        }
        #region Implementation of PrepareSqlTables
        /// <summary>
        /// Возвращает наименование объекта проверки схемы
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives only the simple class name, without its namespace, so
            // renaming OmegaSDKRuleOneCounterTable changes the name the schema check looks for.
            return typeof(OmegaSDKRuleOneCounterTable).Name;
        }
        /// <summary>
        /// Формирует и возвращает массив скриптов создания объекта(ов)
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            // The CREATE TABLE script comes before the index script because the index refers to
            // that table. ON DELETE CASCADE means deleting a rule also deletes its counter rows.
            // The NOT NULL columns with no default, such as the two bit flags, ALGORITHM,
            // CALCULATION and COMPARE, must be given a value on every insert. A new List and array
            // are built on each call.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_ORACLE_RULE_ONE_COUNTER](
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

	CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEONECOUNTER_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_C556FBAD-145B-4302-B411-5FA500335FC8] ON [VALNEVO_OMEGA_ORACLE_RULE_ONE_COUNTER] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
        #endregion
    }
}
