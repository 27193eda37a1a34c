/*
 * Supplies the SQL Server script for dbo.VALNEVO_OMEGA_ENGINE, a named record with audit columns
 * plus network, status, timezone, version, path and hardware columns and three groups of file
 * path, size, time and checksum columns, and names the OmegaMotorTable model type for the
 * schema-update check. Only NAME is made unique.
 */
using ArgentGSO_DATA.Models;
using ObmeTo.Common;
using System.Collections.Generic;
using System.Linq;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [VALNEVO_OMEGA_ENGINE] Table
    /// </summary>
    public class PrepareOmegaMotorTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareOmegaMotorTable Constructor
        /// </summary>
        public PrepareOmegaMotorTable(string connectionString
        ) : base(connectionString, "dbo", "VALNEVO_OMEGA_ENGINE") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaMotorTable).Name;
        }

        /// <summary>
        /// Get a script to create OmegaMotorTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // With no DEFAULT constraints, inserts must set every NOT NULL column: UUID,
            // CREATE_TIME_UTC, MODIFY_TIME_UTC, MD5_CHECKSUM, NAME, ACTIVE, RUNNING, WEIGHT, PORT,
            // STATUS, USE_DST, DR_BACKUP_ENGINE and TZ_BIAS. The CRT, KEY and PASS groups share
            // one shape, nvarchar(512) path, int size, datetime2 time and nvarchar(64) checksum,
            // twice the width of MD5_CHECKSUM.
            const string t_create = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_ENGINE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[ACTIVE] [bit] NOT NULL,
	[RUNNING] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[CLUSTER] [nvarchar](256) NULL,
	[LOCATION] [nvarchar](256) NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[IP_ADDRESS] [nvarchar](256) NULL,
	[FQDN] [nvarchar](256) NULL,
	[HEARTBEAT] [datetime2](7) NULL,
	[STOPTIME] [datetime2](7) NULL,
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
	[CRT_UTC] [datetime2](7) NULL,
	[CRT_CHECKSUM] [nvarchar](64) NULL,
	[KEY_PATH] [nvarchar](512) NULL,
	[KEY_SIZE] [int] NULL,
	[KEY_UTC] [datetime2](7) NULL,
	[KEY_CHECKSUM] [nvarchar](64) NULL,
	[PASS_PATH] [nvarchar](512) NULL,
	[PASS_SIZE] [int] NULL,
	[PASS_UTC] [datetime2](7) NULL,
	[PASS_CHECKSUM] [nvarchar](64) NULL
)
";

            // Unique on NAME, so two engine rows cannot share a name.
            const string t_index = @"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_ENGINE] ([NAME] ASC)
";

            return new List<string>
            {
                t_create,
                t_index
            }.ToArray();
        }
    }
}
