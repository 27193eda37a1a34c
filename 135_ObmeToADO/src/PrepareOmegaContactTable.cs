/*
 * Supplies the SQL Server script for dbo.VALNEVO_OMEGA_CONTACT, a named record with audit, per-row
 * lock, access and folder columns, and names the OmegaContactTable model type for the
 * schema-update check. The constructor hands PrepareSqlTables the connection string, schema and
 * table name.
 */
using ArgentGSO_DATA.Models;
using ObmeTo.Common;
using System.Collections.Generic;
using System.Linq;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [VALNEVO_OMEGA_CONTACT] Table
    /// </summary>
    public class PrepareOmegaContactTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareOmegaContactTable Constructor
        /// </summary>
        public PrepareOmegaContactTable(string connectionString
        ) : base(connectionString, "dbo", "VALNEVO_OMEGA_CONTACT") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaContactTable).Name;
        }

        /// <summary>
        /// Get a script to create OmegaContactTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // The script defines no DEFAULT constraints, so every insert must give values for the
            // NOT NULL columns UUID, CREATE_TIME_UTC, MODIFY_TIME_UTC, MD5_CHECKSUM, NAME and
            // BUNDLED; ROWVERSION is the exception, since SQL Server generates timestamp values
            // itself.
            const string t_create = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_CONTACT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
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
	[LOCK_TIME_UTC] [datetime2](7) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[POINT_OF_CONTACT] [nvarchar](256) NULL,
	[SECURITY_OFFICER] [nvarchar](256) NULL,
	[SYSTEM_OWNER] [nvarchar](256) NULL,
	[EMAIL] [nvarchar](256) NULL,
	[PHONE] [nvarchar](256) NULL,
	[RDP] [nvarchar](256) NULL,
	[SUPPORT_URL] [nvarchar](256) NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
";

            // Unique on NAME, so two contacts cannot share a name; index names only need to be
            // unique within one table, so reusing IX_NAME across these tables is allowed.
            const string t_index = @"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_CONTACT] ([NAME] ASC)
";

            return new List<string>
            {
                t_create,
                t_index
            }.ToArray();
        }
    }
}
