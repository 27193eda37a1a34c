/*
 * Gives the shared table-preparation base the SQL Server definition of the VALNEVO_OMEGA_CONTACT
 * table. The constructor fixes the table name and passes no schema. GetSchemaCheckObjectName names
 * the model class used to compare structure, and GetCreationScript returns the table and its index
 * as two separate statements. The work is driven by the inherited TestSqlTable in
 * Common.PrepareSqlTables, which calls CreateTable and then calls CheckTableStructure whenever
 * column information comes back.
 */
namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for contact table and indexes
    /// </summary>
    public class PrepareOmegaContactTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareOmegaContactTable( string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_CONTACT" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name yields only the simple class name, OmegaContactTable, with no
            // namespace, so renaming that model class changes the string returned here.
            return typeof ( ArgentGSO_DATA.Models.OmegaContactTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            // No column declares a DEFAULT, so an insert must supply every NOT NULL column except
            // ROWVERSION. SQL Server fills that timestamp column itself on each insert and update,
            // and a table can hold only one such column.
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [VALNEVO_OMEGA_CONTACT](\r\n" +
            "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
            "\t[CREATE_TIME_UTC] [datetime] NOT NULL,\r\n" +
            "\t[CREATE_USER] [nvarchar](256) NULL,\r\n" +
            "\t[CREATE_MACHINE] [nvarchar](256) NULL,\r\n" +
            "\t[CREATE_DOMAIN] [nvarchar](256) NULL,\r\n" +
            "\t[MODIFY_TIME_UTC] [datetime] NOT NULL,\r\n" +
            "\t[MODIFY_USER] [nvarchar](256) NULL,\r\n" +
            "\t[MODIFY_MACHINE] [nvarchar](256) NULL,\r\n" +
            "\t[MODIFY_DOMAIN] [nvarchar](256) NULL,\r\n" +
            "\t[LOCK_STATUS] [int] NULL,\r\n" +
            "\t[LOCK_COMPONENT] [int] NULL,\r\n" +
            "\t[LOCK_USER_TYPE] [int] NULL,\r\n" +
            "\t[LOCK_USER] [nvarchar](256) NULL,\r\n" +
            "\t[LOCK_DOMAIN] [nvarchar](256) NULL,\r\n" +
            "\t[LOCK_MACHINE] [nvarchar](256) NULL,\r\n" +
            "\t[LOCK_MODULE] [nvarchar](256) NULL,\r\n" +
            "\t[LOCK_PROCESS_ID] [int] NULL,\r\n" +
            "\t[LOCK_THREAD_ID] [int] NULL,\r\n" +
            "\t[LOCK_TIME_UTC] [datetime] NULL,\r\n" +
            "\t[MD5_CHECKSUM] [nvarchar](32) NOT NULL,\r\n" +
            "\t[ROWVERSION] [timestamp] NOT NULL,\r\n" +
            "\t[NAME] [nvarchar](256) NOT NULL,\r\n" +
            "\t[POINT_OF_CONTACT] [nvarchar](256) NULL,\r\n" +
            "\t[SECURITY_OFFICER] [nvarchar](256) NULL,\r\n" +
            "\t[SYSTEM_OWNER] [nvarchar](256) NULL,\r\n" +
            "\t[EMAIL] [nvarchar](256) NULL,\r\n" +
            "\t[PHONE] [nvarchar](256) NULL,\r\n" +
            "\t[RDP] [nvarchar](256) NULL,\r\n" +
            "\t[SUPPORT_URL] [nvarchar](256) NULL,\r\n" +
            "\t[GROUP_ACCESS] [int] NULL,\r\n" +
            "\t[OTHER_ACCESS] [int] NULL,\r\n" +
            "\t[BUNDLED] [bit] NOT NULL,\r\n" +
            "\t[DESCRIPTION] [ntext] NULL,\r\n" +
            "\t[FOLDER_PATH] [nvarchar](512) NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

			#region "Create indexes"
			// A second row with an equal NAME is rejected. An nvarchar(256) key uses at most 512
			// bytes, which fits within SQL Server's index key size limit.
			var sqlCreateIndex =
			"\r\n" +
			"CREATE UNIQUE INDEX [IX_NAME]" +
			" ON [VALNEVO_OMEGA_CONTACT] ([NAME] ASC)" +
			"\r\n";
			#endregion

			// Element 0 creates the table and element 1 builds the index on it; the index
			// statement names the table, so it can only succeed once the table exists.
			return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
