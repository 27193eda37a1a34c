/*
 * Supplies the DDL for VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH, the parent table of the license
 * product table. The base class gets the connection string and table name, and the schema-check
 * name comes from OmegaLicenseTable. GetCreationScript returns only one statement, so this table
 * has no secondary index.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WelleRex.Common;
using log4net;
using TorsaTor.Models;

namespace WelleRex.ADO
{
	/// <summary>
	/// Persistence support for PrepareTable
    /// </summary>
    public class PrepareOmegaLicenseTable : PrepareSqlTables
	{
		public PrepareOmegaLicenseTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH")
		{
		}

		public override String GetSchemaCheckObjectName()
		{
			// Returns "OmegaLicenseTable".
			return typeof(OmegaLicenseTable).Name;
		}

		protected override String[] GetCreationScript()
        {
            // MD5_CHECKSUM is nvarchar(32), which fits a 128-bit MD5 digest written as 32 hex
            // characters. APPLY_LICENSE_TIME_UTC, EXPIRATION_UTC, IS_LITE_LICENSE,
            // IS_PRODUCTION_LICENSE, DISABLE_CALLBACK and LICENSE are NOT NULL with no defaults,
            // so an insert must supply all of them. LICENSED_SERVER, LICENSED_TIER and LICENSE use
            // ntext, so their length is not capped at 256 characters like the nvarchar fields.
            String send_sql = @"
CREATE TABLE [VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH](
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
	[ROWVERSION] [timestamp] NOT NULL,
	[LICENSE_STATUS] [int] NULL,
	[LICENSED_MESSAGE] [ntext] NULL,
	[APPLY_LICENSE_TIME_UTC] [datetime] NOT NULL,
	[LICENSE_FILE_NAME] [nvarchar](256) NULL,
	[LICENSED_DOMAIN] [nvarchar](256) NULL,
	[LICENSED_SERVER] [ntext] NULL,
	[EXPIRATION_UTC] [datetime] NOT NULL,
	[LICENSED_PACKAGE] [nvarchar](256) NULL,
	[LICENSED_TIER] [ntext] NULL,
	[IS_LITE_LICENSE] [bit] NOT NULL,
	[IS_PRODUCTION_LICENSE] [bit] NOT NULL,
	[IS_ARGENT_REPORTER_LICENSED] [bit] NULL,
	[IS_ARGENT_SIEM_COMPLETE_LICENSED] [bit] NULL,
	[IS_TOTAL_APPLICATION_ASSURANCE_LICENSED] [bit] NULL,
	[CLOUD_SUBSCRIPTION_SIZE] [nvarchar](256) NULL,
	[DISABLE_CALLBACK] [bit] NOT NULL,
	[COMPANY] [nvarchar](256) NULL,
	[CONTACT] [nvarchar](256) NULL,
	[EMAIL] [nvarchar](256) NULL,
	[PHONE] [nvarchar](256) NULL,
	[ADDRESS_1] [nvarchar](256) NULL,
	[ADDRESS_2] [nvarchar](256) NULL,
	[CITY] [nvarchar](256) NULL,
	[STATE] [nvarchar](256) NULL,
	[ZIPCODE] [nvarchar](256) NULL,
	[COUNTRY] [nvarchar](256) NULL,
	[SALEREP] [nvarchar](256) NULL,
	[LICENSE] [ntext] NOT NULL
)
";

            // Returns a one-element array holding just the CREATE TABLE statement.
            return (new List<String>(new String[]{send_sql})).ToArray();
        }
	}
}
