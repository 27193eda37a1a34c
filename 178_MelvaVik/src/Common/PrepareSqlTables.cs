namespace MelvaVik.Common
{
    /// <summary>
    /// A base class to create SQL-Server tables and check their structure
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareSqlTables( string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        /// Test SQL-Server table structure and update it if necessary
        /// </summary>
        public bool TestSqlTable( RalriTor.UpdateProgressMessage updateProgressMessage )
        {
            if (updateProgressMessage != null)
            {
                updateProgressMessage( "Prepared SQL table: " + FullSqlTable );
            }

            // If the Table doesn't exist, we should create it
            System.Collections.Generic.List<RalriTor.ColumnInfo> defaultSqlColumns;
            if (!CreateTable(out defaultSqlColumns, false, false))
            {
                return false;
            }

            if (defaultSqlColumns == null)
            {
                // The table already exist, no need to check it's structure
                return true;
            }

            // Create the missing fields & Indexes
            using (var context = new PelvatraGSO_DataContext(connectionString, false))
            {
                return base.CheckTableStructure(context, defaultSqlColumns);
            }
        }
    }
}
