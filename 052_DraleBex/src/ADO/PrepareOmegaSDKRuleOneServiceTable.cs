/*
 * Prepares the child table for service rules, following the same pattern as the counter preparer.
 * The constructor fixes the table name and passes no schema. The overrides return the schema-check
 * name and two scripts: the table, linked to its rule by MOTHER_UUID, and an index on that column.
 */
using RalriTor;
using System.Data.SqlClient;
using System.Collections.Generic;
using DraleBex.Common;

namespace DraleBex.ADO
{
    /// <summary>
    /// Обеспечивает создание таблицы правила типа "Сервисы"
    /// </summary>
    public class PrepareOmegaSDKRuleOneServiceTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Конструктор
        /// </summary>    
        public PrepareOmegaSDKRuleOneServiceTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE")
        {
        }
        #region Implementation of PrepareSqlTables
        /// <summary>
        /// Возвращает наименование объекта проверки схемы
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            // This is the simple type name of OmegaSDKRuleOneServiceTable, without its namespace,
            // and it is used as the object name for the schema check.
            return typeof(OmegaSDKRuleOneServiceTable).Name;
        }
        /// <summary>
        /// Формирует и возвращает массив скриптов создания объекта(ов)
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            // The index script refers to the table, so the table script comes first. Deleting a
            // parent rule also removes its service rows through the cascading foreign key.
            // USE_REGEXP and USE_MACRO are NOT NULL with no default, so every insert must set
            // them.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_621DB4D4-AB9D-4025-9131-74CBAF8F79DB] ON [VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
        #endregion
    }
}
