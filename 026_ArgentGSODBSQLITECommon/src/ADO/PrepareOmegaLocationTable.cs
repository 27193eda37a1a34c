/*
 * Supplies PrepareSqlTables with the VALNEVO_OMEGA_LOCATION table, the parent of the
 * preferred-engine rows. It gives the table name, the OmegaLocationTable model name for the schema
 * check, and the statements creating the table and its unique name index.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareOmegaLocationTable : PrepareSqlTables
    {
        public PrepareOmegaLocationTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_LOCATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaLocationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // LONGITUDE, LATITUDE and VALID_GEO are NOT NULL, so a location without coordinates
            // must still store numbers and a VALID_GEO value. The address, region, country, TZ and
            // CONTACT columns are optional text of up to 256 characters. The LOCK_ columns are
            // nullable. FOLDER_PATH allows 512 characters. BUNDLED and MD5_CHECKSUM must be
            // supplied. NAME is uniquely indexed, so two locations cannot share a name. Deleting a
            // row here cascades to the preferred-engine table that references its UUID.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_LOCATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[LONGITUDE] [float] NOT NULL,
	[LATITUDE] [float] NOT NULL,
	[VALID_GEO] [bit] NOT NULL,
	[ADDRESS_1] [nvarchar](256) NULL,
	[ADDRESS_2] [nvarchar](256) NULL,
	[CITY] [nvarchar](256) NULL,
	[COUNTY] [nvarchar](256) NULL,
	[REGION] [nvarchar](256) NULL,
	[COUNTRY] [nvarchar](256) NULL,
	[TZ] [nvarchar](256) NULL,
	[CONTACT] [nvarchar](256) NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_NAME_064B89EC-067B-5267-B9CF-FE00755E8C1D] ON [VALNEVO_OMEGA_LOCATION] ([NAME] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
