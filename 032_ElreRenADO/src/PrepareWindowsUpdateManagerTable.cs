/*
 * Describes the update manager table: a name constant, the model type name used for schema checks,
 * and a single-statement creation script with no indexes or foreign keys. Rows carry creation and
 * modification audit columns alongside the update details.
 */
using TorsaTor.Models;
using ElreRen.Common;

namespace ElreRen.ADO
{
    /// <summary>
    /// Create the table that 'holds' the DATA for the 'table'
    /// </summary>
    public class PrepareWindowsUpdateManagerTable : PrepareSqlTables
    {
        private const string SqlTable = "VALNEVO_OMEGA_WUS";

        public PrepareWindowsUpdateManagerTable(string connectionString) : base(connectionString, null, SqlTable)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(WindowsUpdateManagerTable).Name;
        }

        /// <summary>
        /// Built as a plain array because there is only one statement; MD5_CHECKSUM allows up to 32
        /// characters, the length of an MD5 digest written in hex, and ROWVERSION is declared as a
        /// timestamp column.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new[]
            {
                @"
CREATE TABLE [" + SqlTable + @"](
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
	[TITLE] [nvarchar](256) NOT NULL,
	[SEVERITY] [nvarchar](256) NULL,
	[TYPE] [nvarchar](256) NULL,
	[LAST_DEPLOY_CHANGE_TIME_UTC] [datetime] NULL,
	[OPTIONAL] [bit] NOT NULL,
	[OK_TO_UPDATE] [bit] NULL,
	[TITLE_IS_REGEX] [bit] NULL
)
",
            };
        }
    }
}
