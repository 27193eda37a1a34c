/*
 * Supplies the two scripts that create the service child table of the SQL Server rules and index
 * its parent key. They go to the PrepareSqlTables base, which is built from the connection string,
 * a null second argument and the table name.
 */
using RalriTor;
using System.Data.SqlClient;
using System.Collections.Generic;
using SolroZa.Common;

namespace SolroZa.ADO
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
            : base(connectionString, null, "VALNEVO_OMEGA_SQLSERVER_RULE_ONE_SERVICE")
        {
        }
        #region Implementation of PrepareSqlTables
        /// <summary>
        /// Возвращает наименование объекта проверки схемы
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            // Yields the simple class name of OmegaSDKRuleOneServiceTable, without its namespace,
            // so renaming that class changes this value.
            return typeof(OmegaSDKRuleOneServiceTable).Name;
        }
        /// <summary>
        /// Формирует и возвращает массив скриптов создания объекта(ов)
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            // The table script comes first because the index needs the table. The foreign key
            // needs VALNEVO_OMEGA_SQLSERVER_RULE to exist already, and its ON DELETE CASCADE
            // removes a rule's service rows when that rule row is deleted.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_SQLSERVER_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORSQLSERVER_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_SQLSERVER_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_0B6C2E55-7F11-4C8A-9E0D-3A1F6D2C9B41] ON [VALNEVO_OMEGA_SQLSERVER_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
        #endregion
    }
}
