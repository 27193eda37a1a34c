namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for security table and indexes
    /// </summary>
    public class PrepareOmegaSecurityTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareOmegaSecurityTable( string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_SECURITY" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof ( ArgentGSO_DATA.Models.OmegaSecurityTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [VALNEVO_OMEGA_SECURITY](\r\n" +
            "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
            "\t[OBJECT_GUID] [uniqueidentifier] NOT NULL,\r\n" +
            "\t[FOLDER_PATH] [nvarchar](512) NULL,\r\n" +
            "\t[GROUP_ACCESS] [int] NULL,\r\n" +
            "\t[OTHER_ACCESS] [int] NULL,\r\n" +
            "\t[GSO] [nvarchar](256) NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

			#region "Create indexes"
			var sqlCreateIndex =
			"\r\n" +
			"CREATE INDEX [IX_OBJECT_GUID]" +
			" ON [VALNEVO_OMEGA_SECURITY] ([OBJECT_GUID] ASC)" +
			"\r\n";
			#endregion

			return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
