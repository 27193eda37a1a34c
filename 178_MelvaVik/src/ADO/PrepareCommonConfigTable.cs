namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for common configuration table and indexes
    /// </summary>
    public class PrepareCommonConfigTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareCommonConfigTable( string connectionString)
            : base( connectionString, null, "DRAREVEL_CONFIGURATION" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof ( ArgentGSO_DATA.Models.CommonConfigTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [DRAREVEL_CONFIGURATION](\r\n" +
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
            "\t[KEY_NAME] [nvarchar](256) NOT NULL,\r\n" +
            "\t[KEY_VALUE] [ntext] NULL,\r\n" +
            "\t[KEY_TYPE] [int] NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

			#region "Create indexes"
			var sqlCreateIndex =
			"\r\n" +
			"CREATE UNIQUE INDEX [IX_NAME]" +
			" ON [DRAREVEL_CONFIGURATION] ([KEY_NAME] ASC)" +
			"\r\n";
			#endregion

			return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
