/*
 * Prepares the table of parameters for SQL-query rules. The constructor fixes the table name and
 * passes a null schema. The overrides return the name for the schema check and two ordered
 * scripts: the table, whose rows belong to a rule through MOTHER_UUID, and an index on that key.
 */
using RalriTor;
using System.Data.SqlClient;
using System.Collections.Generic;
using WellaFen.Models;
using DraleBex.Common;

namespace DraleBex.ADO
{
    /// <summary>
    /// Обеспечивает создание таблицы параметра для правила типа "Код SQL запроса"
    /// </summary>
    public class PrepareOmegaSDKRuleQueryParamTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Конструктор
        /// </summary>    
        public PrepareOmegaSDKRuleQueryParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM")
        {
        }
        #region Implementation of PrepareSqlTables
        /// <summary>
        /// Возвращает наименование объекта проверки схемы
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            // This returns the simple name of OmegaSDKRuleQueryParamTable, without its namespace,
            // as the object the schema check looks for.
            return typeof(OmegaSDKRuleQueryParamTable).Name;
        }
        /// <summary>
        /// Формирует и возвращает массив скриптов создания объекта(ов)
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            // Unlike the PowerShell parameter table, this one adds a DIRECTION column and limits
            // VALUE to 256 characters. TYPE and DIRECTION are NOT NULL with no default, so every
            // insert must set both. Rows are deleted by cascade with their parent rule. The table
            // script precedes the index script, which refers to the table.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](256) NULL,
	[DIRECTION] [int] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEQUERYPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_1547CB56-3294-4D35-9EAD-A606F2012225] ON [VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
        #endregion
    }
}
