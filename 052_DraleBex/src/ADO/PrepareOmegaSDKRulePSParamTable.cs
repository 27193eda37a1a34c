/*
 * Prepares the table of parameters for PowerShell-script rules. The constructor supplies the fixed
 * table name and no schema to the shared preparer. The overrides give the type name used in the
 * schema check and the creation scripts for the table and its MOTHER_UUID index.
 */
using RalriTor;
using System.Data.SqlClient;
using System.Collections.Generic;
using DraleBex.Common;

namespace DraleBex.ADO
{
    /// <summary>
    /// Обеспечивает создание таблицы параметра для правила типа "Скрипт Powershell"
    /// </summary>
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Конструктор
        /// </summary>    
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM")
        {
        }
        #region Implementation of PrepareSqlTables
        /// <summary>
        /// Возвращает наименование объекта проверки схемы
        /// </summary>
        /// <returns></returns>
        public override string GetSchemaCheckObjectName()
        {
            // Only the simple name of OmegaSDKRulePSParamTable is returned, without its namespace,
            // so renaming that type changes what the schema check looks for.
            return typeof(OmegaSDKRulePSParamTable).Name;
        }
        /// <summary>
        /// Формирует и возвращает массив скриптов создания объекта(ов)
        /// </summary>
        /// <returns></returns>
        protected override string[] GetCreationScript()
        {
            // VALUE holds up to 1024 characters here, four times the limit of the query-parameter
            // table. TYPE is NOT NULL with no default. Parameters are removed by cascade when
            // their rule is deleted. The index on MOTHER_UUID serves lookups of all parameters of
            // one rule.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_5FA122D5-9A64-469E-8138-499B77033AB0] ON [VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
        #endregion
    }
}
