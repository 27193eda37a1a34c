namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for lock table and indexes
    /// </summary>
    public class PrepareOmegaLockTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareOmegaLockTable( string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_LOCK" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof ( ArgentGSO_DATA.Models.OmegaLockTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [VALNEVO_OMEGA_LOCK](\r\n" +
            "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
            "\t[OBJECT_GUID] [uniqueidentifier] NOT NULL,\r\n" +
            "\t[USER] [nvarchar](256) NULL,\r\n" +
            "\t[MACHINE] [nvarchar](256) NULL,\r\n" +
            "\t[MODULE] [nvarchar](256) NULL,\r\n" +
            "\t[PROCESS_ID] [int] NULL,\r\n" +
            "\t[THREAD_ID] [int] NULL,\r\n" +
            "\t[LOCK_TIME_UTC] [datetime] NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

			#region "Create indexes"
			var sqlCreateIndex =
			"\r\n" +
			"CREATE INDEX [IX_OBJECT_GUID]" +
			" ON [VALNEVO_OMEGA_LOCK] ([OBJECT_GUID] ASC)" +
			"\r\n";
			#endregion

			return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
