namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for last run table and indexes
    /// </summary>
    public class PrepareOmegaLastRunTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareOmegaLastRunTable( string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_LAST_RUN" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof ( ArgentGSO_DATA.Models.OmegaLastRunTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [VALNEVO_OMEGA_LAST_RUN](\r\n" +
            "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
            "\t[NAME] [nvarchar](256) NOT NULL,\r\n" +
            "\t[TASK] [nvarchar](256) NOT NULL,\r\n" +
            "\t[ENGINE] [ntext] NULL,\r\n" +
            "\t[USER] [ntext] NULL,\r\n" +
            "\t[LAST_RUNTIME_UTC] [datetime] NOT NULL,\r\n" +
            "\t[ASSIGN_TO] [nvarchar](256) NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

			#region "Create indexes"
			var sqlCreateIndex =
			"\r\n" +
			"CREATE UNIQUE INDEX [IX_NAME]" +
			" ON [VALNEVO_OMEGA_LAST_RUN] ([NAME] ASC, [TASK] ASC)" +
			"\r\n";
			#endregion

			return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
