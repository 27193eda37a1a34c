namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for tag table and indexes
    /// </summary>
    public class PrepareOmegaTagTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareOmegaTagTable( string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_TAG" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof ( ArgentGSO_DATA.Models.OmegaTagTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [VALNEVO_OMEGA_TAG](\r\n" +
            "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
            "\t[CREATE_TIME_UTC] [datetime] NOT NULL,\r\n" +
            "\t[CREATE_USER] [nvarchar](256) NULL,\r\n" +
            "\t[CREATE_MACHINE] [nvarchar](256) NULL,\r\n" +
            "\t[CREATE_DOMAIN] [nvarchar](256) NULL,\r\n" +
            "\t[MODIFY_TIME_UTC] [datetime] NOT NULL,\r\n" +
            "\t[MODIFY_USER] [nvarchar](256) NULL,\r\n" +
            "\t[MODIFY_MACHINE] [nvarchar](256) NULL,\r\n" +
            "\t[MODIFY_DOMAIN] [nvarchar](256) NULL,\r\n" +
            "\t[MD5_CHECKSUM] [nvarchar](32) NOT NULL,\r\n" +
            "\t[ROWVERSION] [timestamp] NOT NULL,\r\n" +
            "\t[NAME] [nvarchar](256) NOT NULL,\r\n" +
            "\t[USED_IN_NODE] [bit] NOT NULL,\r\n" +
            "\t[USED_IN_PORT] [bit] NOT NULL,\r\n" +
            "\t[USED_IN_RULE] [bit] NOT NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

			#region "Create indexes"
			var sqlCreateIndex =
			"\r\n" +
			"CREATE UNIQUE INDEX [IX_NAME]" +
			" ON [VALNEVO_OMEGA_TAG] ([NAME] ASC)" +
			"\r\n";
			#endregion

			return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
