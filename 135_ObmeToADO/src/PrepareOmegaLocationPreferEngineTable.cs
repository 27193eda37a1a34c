/*
 * Supplies the SQL Server scripts for dbo.VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE, a child table
 * of ranked engine entries under a location row, and names the model type for the schema-update
 * check. The foreign key points at dbo.VALNEVO_OMEGA_LOCATION, so that table must already exist
 * when these scripts run.
 */
using ArgentGSO_DATA.Models;
using ObmeTo.Common;
using System.Collections.Generic;
using System.Linq;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE] Table
    /// </summary>
    public class PrepareOmegaLocationPreferEngineTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareOmegaLocationPreferEngineTable Constructor
        /// </summary>
        public PrepareOmegaLocationPreferEngineTable(string connectionString
        ) : base(connectionString, "dbo", "VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaLocationPreferEngineTable).Name;
        }

        /// <summary>
        /// Get a script to create OmegaLocationPreferEngineTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            const string t_create = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ENGINE] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL
)
";

            // WITH CHECK validates existing rows as the constraint is added; ON DELETE CASCADE
            // removes every row whose MOTHER_UUID matches a deleted location UUID.
            const string t_key = @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE] WITH CHECK ADD CONSTRAINT [FK_ARGENTGSO_OMEGALOCATIONPREFERENGINE_OMEGALOCATION_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_LOCATION] ([UUID])
ON DELETE CASCADE
";

            // Enables the constraint added by the previous script, which must run first because
            // this statement names it.
            const string t_key_check = @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE] CHECK CONSTRAINT [FK_ARGENTGSO_OMEGALOCATIONPREFERENGINE_OMEGALOCATION_MOTHER_UUID]
";

            // Not unique, since one location can own several engine rows; SQL Server does not
            // index foreign key columns by itself, so this index serves lookups by parent and the
            // cascading delete.
            const string t_index = @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE] ([MOTHER_UUID] ASC)
";

            return new List<string>
            {
                t_create,
                t_key,
                t_key_check,
                t_index
            }.ToArray();
        }
    }
}
