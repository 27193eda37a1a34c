/*
 * Supplies the definition of the VALNEVO_OMEGA_ENGINE table to the common preparation base; the
 * table name here differs from the class name. The constructor binds the connection string and
 * table name with a null schema. GetSchemaCheckObjectName points the structure check at the
 * OmegaMotorTable model, and GetCreationScript returns a CREATE TABLE followed by a unique index
 * on NAME. The inherited TestSqlTable calls CreateTable first and runs CheckTableStructure only
 * when CreateTable reports success and returns a non-null list of default columns.
 */
namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for engine table and indexes
    /// </summary>
    public class PrepareOmegaMotorTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareOmegaMotorTable( string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_ENGINE" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            // Only the simple type name OmegaMotorTable is returned, so the structure check is
            // tied to that class name rather than to the table name VALNEVO_OMEGA_ENGINE.
            return typeof ( ArgentGSO_DATA.Models.OmegaMotorTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            // Apart from the create and modify times and MD5_CHECKSUM, the NOT NULL columns
            // without defaults are NAME, ACTIVE, RUNNING, WEIGHT, PORT, STATUS, USE_DST,
            // DR_BACKUP_ENGINE and TZ_BIAS, so each insert must set all of them. ROWVERSION is
            // generated by SQL Server. The path columns allow 512 characters, while the three CRT,
            // KEY and PASS checksum columns allow 64. DESCRIPTION is ntext, which SQL Server
            // cannot use as an index key column.
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [VALNEVO_OMEGA_ENGINE](\r\n" +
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
            "\t[ACTIVE] [bit] NOT NULL,\r\n" +
            "\t[RUNNING] [bit] NOT NULL,\r\n" +
            "\t[DESCRIPTION] [ntext] NULL,\r\n" +
            "\t[CLUSTER] [nvarchar](256) NULL,\r\n" +
            "\t[LOCATION] [nvarchar](256) NULL,\r\n" +
            "\t[ACCOUNT] [nvarchar](256) NULL,\r\n" +
            "\t[IP_ADDRESS] [nvarchar](256) NULL,\r\n" +
            "\t[FQDN] [nvarchar](256) NULL,\r\n" +
            "\t[HEARTBEAT] [datetime] NULL,\r\n" +
            "\t[STOPTIME] [datetime] NULL,\r\n" +
            "\t[WEIGHT] [int] NOT NULL,\r\n" +
            "\t[PORT] [int] NOT NULL,\r\n" +
            "\t[STATUS] [int] NOT NULL,\r\n" +
            "\t[TZ] [nvarchar](256) NULL,\r\n" +
            "\t[USE_DST] [bit] NOT NULL,\r\n" +
            "\t[DR_BACKUP_ENGINE] [bit] NOT NULL,\r\n" +
            "\t[DISPLAY_VERSION] [nvarchar](256) NULL,\r\n" +
            "\t[VERSION] [nvarchar](256) NULL,\r\n" +
            "\t[NETBIOS] [nvarchar](256) NULL,\r\n" +
            "\t[HOME_PATH] [nvarchar](512) NULL,\r\n" +
            "\t[SHARE] [nvarchar](256) NULL,\r\n" +
            "\t[AAM_HOME_PATH] [nvarchar](512) NULL,\r\n" +
            "\t[AAM_SHARE] [nvarchar](256) NULL,\r\n" +
            "\t[AOF_HOME_PATH] [nvarchar](512) NULL,\r\n" +
            "\t[AOF_SHARE] [nvarchar](256) NULL,\r\n" +
            "\t[OS] [nvarchar](256) NULL,\r\n" +
            "\t[CPU] [nvarchar](256) NULL,\r\n" +
            "\t[CORE] [int] NULL,\r\n" +
            "\t[MEMORY] [int] NULL,\r\n" +
            "\t[TZ_BIAS] [int] NOT NULL,\r\n" +
            "\t[CRT_PATH] [nvarchar](512) NULL,\r\n" +
            "\t[CRT_SIZE] [int] NULL,\r\n" +
            "\t[CRT_UTC] [datetime] NULL,\r\n" +
            "\t[CRT_CHECKSUM] [nvarchar](64) NULL,\r\n" +
            "\t[KEY_PATH] [nvarchar](512) NULL,\r\n" +
            "\t[KEY_SIZE] [int] NULL,\r\n" +
            "\t[KEY_UTC] [datetime] NULL,\r\n" +
            "\t[KEY_CHECKSUM] [nvarchar](64) NULL,\r\n" +
            "\t[PASS_PATH] [nvarchar](512) NULL,\r\n" +
            "\t[PASS_SIZE] [int] NULL,\r\n" +
            "\t[PASS_UTC] [datetime] NULL,\r\n" +
            "\t[PASS_CHECKSUM] [nvarchar](64) NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

			#region "Create indexes"
			// The index makes NAME the natural key of an engine row, so two rows may not share a
			// name. Adding NULL to NAME is impossible because the column is NOT NULL.
			var sqlCreateIndex =
			"\r\n" +
			"CREATE UNIQUE INDEX [IX_NAME]" +
			" ON [VALNEVO_OMEGA_ENGINE] ([NAME] ASC)" +
			"\r\n";
			#endregion

			// The array holds the table statement before the index statement; reversing them would
			// make the index refer to a table that does not yet exist.
			return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
