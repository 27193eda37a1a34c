namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for cluster lock table and indexes
    /// </summary>
    public class PrepareClusterLockTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareClusterLockTable( string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_CLUSTER" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof ( ArgentGSO_DATA.Models.ClusterLockTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [VALNEVO_OMEGA_CLUSTER](\r\n" +
            "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
            "\t[PRODUCT] [nvarchar](256) NOT NULL,\r\n" +
            "\t[LOCK_NAME] [nvarchar](256) NOT NULL,\r\n" +
            "\t[LOCK_OWNER] [ntext] NULL,\r\n" +
            "\t[LOCK_UTC] [datetime] NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

			#region "Create indexes"
			var sqlCreateIndex =
			"\r\n" +
			"CREATE UNIQUE INDEX [IX_NAME]" +
			" ON [VALNEVO_OMEGA_CLUSTER] ([PRODUCT] ASC, [LOCK_NAME] ASC)" +
			"\r\n";
			#endregion

			return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
