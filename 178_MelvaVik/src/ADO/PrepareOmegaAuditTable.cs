namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for audit table and indexes
    /// </summary>
    public class PrepareOmegaAuditTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareOmegaAuditTable( string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_AUDIT" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof ( ArgentGSO_DATA.Models.OmegaAuditTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [VALNEVO_OMEGA_AUDIT](\r\n" +
            "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
            "\t[NAME] [nvarchar](256) NOT NULL,\r\n" +
            "\t[OBJECTNAME] [nvarchar](256) NULL,\r\n" +
            "\t[BATCH_UUID] [uniqueidentifier] NOT NULL,\r\n" +
            "\t[USER] [nvarchar](256) NULL,\r\n" +
            "\t[WORKSTATION] [nvarchar](256) NULL,\r\n" +
            "\t[EVENT_TIME_UTC] [datetime] NOT NULL,\r\n" +
            "\t[OPERATION] [nvarchar](256) NOT NULL,\r\n" +
            "\t[PRIMARY_KEY] [uniqueidentifier] NOT NULL,\r\n" +
            "\t[VALUES] [ntext] NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

			#region "Create indexes"
			var sqlCreateIndex =
			"\r\n" +
			"CREATE INDEX [IX_AUDIT_NAME]" +
			" ON [VALNEVO_OMEGA_AUDIT] ([NAME] ASC)" +
			"\r\n";
			#endregion

			return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
