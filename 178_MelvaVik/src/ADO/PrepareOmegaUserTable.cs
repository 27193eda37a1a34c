/*
 * Provides the SQL Server layout of VALNEVO_OMEGA_USER to the common preparation base. It does so
 * by overriding the model name used for the structure check and the creation statements. Creation
 * is a table followed by a unique index on NAME, and the flow through CreateTable and
 * CheckTableStructure comes from the inherited TestSqlTable.
 */
namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for user table and indexes
    /// </summary>
    public class PrepareOmegaUserTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareOmegaUserTable( string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_USER" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            // The returned string is the bare class name OmegaUserTable, without its namespace.
            return typeof ( ArgentGSO_DATA.Models.OmegaUserTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            // USER_TYPE, FAILURE_COUNT, LOCKED_OUT, NOT_ALLOWED and READONLY_ACCOUNT are NOT NULL
            // with no default, so inserts must set them. KEEP_ME_SIGN_IN is the only bit column
            // here that allows NULL, so code that reads it must handle a missing value.
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [VALNEVO_OMEGA_USER](\r\n" +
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
            "\t[ORIGINAL_NAME] [nvarchar](256) NULL,\r\n" +
            "\t[GROUP] [nvarchar](256) NULL,\r\n" +
            "\t[DESCRIPTION] [ntext] NULL,\r\n" +
            "\t[DEMO_PASSWORD] [nvarchar](256) NULL,\r\n" +
            "\t[USER_TYPE] [int] NOT NULL,\r\n" +
            "\t[EXPIRATION_UTC] [datetime] NULL,\r\n" +
            "\t[FAILURE_COUNT] [int] NOT NULL,\r\n" +
            "\t[LOCKED_OUT] [bit] NOT NULL,\r\n" +
            "\t[NOT_ALLOWED] [bit] NOT NULL,\r\n" +
            "\t[ALLOWED_IP_ADDRESS] [ntext] NULL,\r\n" +
            "\t[ROLES] [nvarchar](256) NULL,\r\n" +
            "\t[OPERATOR_SCOPE] [ntext] NULL,\r\n" +
            "\t[READONLY_ACCOUNT] [bit] NOT NULL,\r\n" +
            "\t[MFA_EMAIL] [nvarchar](256) NULL,\r\n" +
            "\t[MFA_SECRET] [nvarchar](256) NULL,\r\n" +
            "\t[KEEP_ME_SIGN_IN] [bit] NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

			#region "Create indexes"
			// A unique index on NAME ensures that each user name appears in only one row.
			var sqlCreateIndex =
			"\r\n" +
			"CREATE UNIQUE INDEX [IX_NAME]" +
			" ON [VALNEVO_OMEGA_USER] ([NAME] ASC)" +
			"\r\n";
			#endregion

			// Order matters: the CREATE TABLE statement comes first and the index second, because
			// the index can only be built on an existing table.
			return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
