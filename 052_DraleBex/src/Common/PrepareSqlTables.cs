using RalriTor;
using System.Collections.Generic;

namespace DraleBex.Common
{
    /// <summary>
    /// Базовый для всех "подготовителей" таблиц SQLite
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        /// <summary>
        /// Обеспечивает тестирование SQL таблицы
        /// </summary>
        /// <param name="updateProgressMessage"></param>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);
            List<ColumnInfo> aftercolumns;
            if (!CreateTable(out aftercolumns, false, false))
                return false;
            if (aftercolumns != null)
            {
                using (var context = new WellaFenContext(connectionString, false))
                {
                    // Проверяем структуру таблицы
                    return CheckTableStructure(context, aftercolumns);
                }
            }
            else
                return true;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="schema"></param>
        /// <param name="sqlTable"></param>
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }
    }
}
