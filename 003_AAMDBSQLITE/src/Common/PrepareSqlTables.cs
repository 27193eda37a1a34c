using System.Collections.Generic;
using System.Data.SqlClient;

using RalriTor;

namespace AAM_DB_SQLITE.Common
{
	/// <summary>
	/// Common base class for every table prepare classes in end SQL DLL
	/// </summary>
	public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
	{
		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="connectionString">Connection string</param>
		/// <param name="schema">Schema name or null. Note: MUST be null in the current implementation</param>
		/// <param name="sqlTable">SQL table</param>
		public PrepareSqlTables(string connectionString, string schema, string sqlTable)
			: base(connectionString, schema, sqlTable)
		{
		}

		/// <summary>
		/// Test if table exists
		/// </summary>
		/// <param name="updateProgressMessage">Callback to update progress message or null</param>
		/// <returns>Result: SQL table exists true or false</returns>
		public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
		{
			if (updateProgressMessage != null)
				updateProgressMessage.Invoke("Prepared SQL table: " + FullSqlTable);

			List<ColumnInfo> columnsInfo;

			if (!CreateTable(out columnsInfo, false, false))
				return false;

			// ..........................................................................................................
			// If table is created (and for some reason Prepared Sql Table does not founded it) execute DataContext
			// on the database base to check, if the table structure is equal with entity classes
			if (columnsInfo != null)
			{
				using (var dbContext = new AAM_DataContext(connectionString, false))
				{
					return CheckTableStructure(dbContext, columnsInfo);
				}
			}

			return true;
		}
	}
}
