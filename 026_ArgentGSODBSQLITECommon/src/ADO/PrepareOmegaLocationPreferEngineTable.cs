/*
 * Supplies PrepareSqlTables with the VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE table, whose rows
 * list engines for a location row. It gives the table name, the OmegaLocationPreferEngineTable
 * model name for the schema check, and the creation statements.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareOmegaLocationPreferEngineTable : PrepareSqlTables
    {
        public PrepareOmegaLocationPreferEngineTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaLocationPreferEngineTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // MOTHER_UUID must name a VALNEVO_OMEGA_LOCATION UUID, and ON DELETE CASCADE removes a
            // location's engine rows with it. Its index is not unique, so a location can hold
            // several engines, each with a required RANK.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ENGINE] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,
	CONSTRAINT [FK_ARGENTGSO_OMEGALOCATIONPREFERENGINE_OMEGALOCATION_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_LOCATION] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_E5911281-01F6-5683-B027-CA925CECF48E] ON [VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
