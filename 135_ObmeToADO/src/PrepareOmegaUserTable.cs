/*
 * Supplies the SQL Server script for dbo.VALNEVO_OMEGA_USER, a named user account with audit
 * columns and login, role and sign-in settings, and names the OmegaUserTable model type for the
 * schema-update check.
 */
using ArgentGSO_DATA.Models;
using ObmeTo.Common;
using System.Collections.Generic;
using System.Linq;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [VALNEVO_OMEGA_USER] Table
    /// </summary>
    public class PrepareOmegaUserTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareOmegaUserTable Constructor
        /// </summary>
        public PrepareOmegaUserTable(string connectionString
        ) : base(connectionString, "dbo", "VALNEVO_OMEGA_USER") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            // Type.Name gives the class name without its namespace, here "OmegaUserTable".
            return typeof(OmegaUserTable).Name;
        }

        /// <summary>
        /// Get a script to create OmegaUserTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // [GROUP] needs brackets because GROUP is a reserved T-SQL word. USER_TYPE,
            // FAILURE_COUNT, LOCKED_OUT, NOT_ALLOWED and READONLY_ACCOUNT are NOT NULL with no
            // default, so inserts must set them; KEEP_ME_SIGN_IN is the only bit column that
            // allows NULL.
            const string t_create = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_USER](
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
	[ORIGINAL_NAME] [nvarchar](256) NULL,
	[GROUP] [nvarchar](256) NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[DEMO_PASSWORD] [nvarchar](256) NULL,
	[USER_TYPE] [int] NOT NULL,
	[EXPIRATION_UTC] [datetime2](7) NULL,
	[FAILURE_COUNT] [int] NOT NULL,
	[LOCKED_OUT] [bit] NOT NULL,
	[NOT_ALLOWED] [bit] NOT NULL,
	[ALLOWED_IP_ADDRESS] [nvarchar](max) NULL,
	[ROLES] [nvarchar](256) NULL,
	[OPERATOR_SCOPE] [nvarchar](max) NULL,
	[READONLY_ACCOUNT] [bit] NOT NULL,
	[MFA_EMAIL] [nvarchar](256) NULL,
	[MFA_SECRET] [nvarchar](256) NULL,
	[KEEP_ME_SIGN_IN] [bit] NULL
)
";

            // Unique on NAME, so two accounts cannot share a name; ORIGINAL_NAME has no such rule.
            const string t_index = @"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_USER] ([NAME] ASC)
";

            return new List<string>
            {
                t_create,
                t_index
            }.ToArray();
        }
    }
}
