namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for location preferred engine table, foreign key and indexes
    /// </summary>
    public class PrepareOmegaLocationPreferEngineTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareOmegaLocationPreferEngineTable( string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof ( ArgentGSO_DATA.Models.OmegaLocationPreferEngineTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE](\r\n" +
            "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
            "\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n" +
            "\t[ENGINE] [nvarchar](256) NULL,\r\n" +
            "\t[RANK] [int] NOT NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

            #region "Create foreign key"
            var sqlForeignKey =
            "\r\n" +
            "ALTER TABLE [VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE] ADD CONSTRAINT [FK_ARGENTGSO_OMEGALOCATIONPREFERENGINE_OMEGALOCATION_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])" +
            "\r\n" +
            "REFERENCES [VALNEVO_OMEGA_LOCATION] ([UUID])" +
            "\r\n"
            + "ON DELETE CASCADE" +
            "\r\n";
            #endregion

			#region "Create indexes"
			var sqlCreateIndex =
			"\r\n" +
			"CREATE INDEX [MOTHER_UUID]" +
			" ON [VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE] ([MOTHER_UUID] ASC)" +
			"\r\n";
			#endregion

			return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlForeignKey,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
