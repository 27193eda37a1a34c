/*
 * Supplies the SQLite creation script for the account table VALNEVO_OMEGA_USER. PrepareSqlTables
 * receives the connection string and table name. GetCreationScript returns the table and a unique
 * name index, and the table's columns match the OmegaUserTable mapping in PelvatraGSO_DataContext.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareOmegaUserTable : PrepareSqlTables
    {
        public PrepareOmegaUserTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_USER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaUserTable).Name;
        }

        /// <summary>
        /// Table first, then the index that depends on it. The UNIQUE index on NAME makes an insert
        /// or rename onto an existing name fail. Of the bit columns only KEEP_ME_SIGN_IN may be
        /// NULL, while DESCRIPTION, ALLOWED_IP_ADDRESS and OPERATOR_SCOPE are ntext for text of any
        /// length.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_USER](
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
	[ORIGINAL_NAME] [nvarchar](256) NULL,
	[GROUP] [nvarchar](256) NULL,
	[DESCRIPTION] [ntext] NULL,
	[DEMO_PASSWORD] [nvarchar](256) NULL,
	[USER_TYPE] [int] NOT NULL,
	[EXPIRATION_UTC] [datetime] NULL,
	[FAILURE_COUNT] [int] NOT NULL,
	[LOCKED_OUT] [bit] NOT NULL,
	[NOT_ALLOWED] [bit] NOT NULL,
	[ALLOWED_IP_ADDRESS] [ntext] NULL,
	[ROLES] [nvarchar](256) NULL,
	[OPERATOR_SCOPE] [ntext] NULL,
	[READONLY_ACCOUNT] [bit] NOT NULL,
	[MFA_EMAIL] [nvarchar](256) NULL,
	[MFA_SECRET] [nvarchar](256) NULL,
	[KEEP_ME_SIGN_IN] [bit] NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_NAME_FB2F0530-1909-5C64-A7C9-20A392280CCE] ON [VALNEVO_OMEGA_USER] ([NAME] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
