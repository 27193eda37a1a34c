/*
 * Supplies the SQLite creation script for the engine table VALNEVO_OMEGA_ENGINE through
 * PrepareSqlTables. The constructor hands over the connection string and table name,
 * GetSchemaCheckObjectName names the model type, and GetCreationScript returns the statements. The
 * columns mirror the OmegaMotorTable mapping in PelvatraGSO_DataContext, so a column added on one
 * side must be added on the other.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareOmegaMotorTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name given to the base must be spelled exactly as the script below creates it.
        /// </summary>
        public PrepareOmegaMotorTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_ENGINE")
        {
        }

        /// <summary>
        /// Gives the model class name, here "OmegaMotorTable", not the table name
        /// VALNEVO_OMEGA_ENGINE.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaMotorTable).Name;
        }

        /// <summary>
        /// Two statements that must run in this order, because the index refers to the table.
        /// SQLite reads the bracketed names and SQL Server-style types as declared types and does
        /// not enforce the nvarchar lengths. The UNIQUE index makes a second engine with an
        /// existing NAME fail on insert.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_ENGINE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[ACTIVE] [bit] NOT NULL,
	[RUNNING] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[CLUSTER] [nvarchar](256) NULL,
	[LOCATION] [nvarchar](256) NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[IP_ADDRESS] [nvarchar](256) NULL,
	[FQDN] [nvarchar](256) NULL,
	[HEARTBEAT] [datetime] NULL,
	[STOPTIME] [datetime] NULL,
	[WEIGHT] [int] NOT NULL,
	[PORT] [int] NOT NULL,
	[STATUS] [int] NOT NULL,
	[TZ] [nvarchar](256) NULL,
	[USE_DST] [bit] NOT NULL,
	[DR_BACKUP_ENGINE] [bit] NOT NULL,
	[DISPLAY_VERSION] [nvarchar](256) NULL,
	[VERSION] [nvarchar](256) NULL,
	[NETBIOS] [nvarchar](256) NULL,
	[HOME_PATH] [nvarchar](512) NULL,
	[SHARE] [nvarchar](256) NULL,
	[AAM_HOME_PATH] [nvarchar](512) NULL,
	[AAM_SHARE] [nvarchar](256) NULL,
	[AOF_HOME_PATH] [nvarchar](512) NULL,
	[AOF_SHARE] [nvarchar](256) NULL,
	[OS] [nvarchar](256) NULL,
	[CPU] [nvarchar](256) NULL,
	[CORE] [int] NULL,
	[MEMORY] [int] NULL,
	[TZ_BIAS] [int] NOT NULL,
	[CRT_PATH] [nvarchar](512) NULL,
	[CRT_SIZE] [int] NULL,
	[CRT_UTC] [datetime] NULL,
	[CRT_CHECKSUM] [nvarchar](64) NULL,
	[KEY_PATH] [nvarchar](512) NULL,
	[KEY_SIZE] [int] NULL,
	[KEY_UTC] [datetime] NULL,
	[KEY_CHECKSUM] [nvarchar](64) NULL,
	[PASS_PATH] [nvarchar](512) NULL,
	[PASS_SIZE] [int] NULL,
	[PASS_UTC] [datetime] NULL,
	[PASS_CHECKSUM] [nvarchar](64) NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_NAME_3AB79B8C-FBCA-504E-A245-158BE67BAC6E] ON [VALNEVO_OMEGA_ENGINE] ([NAME] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
