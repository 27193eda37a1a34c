/*
 * Supplies the DDL for the VALNEVO_OMEGA_WUS table to the shared PrepareSqlTables base as one
 * CREATE TABLE statement, with no foreign keys and no index beyond the primary key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;

namespace WelleRex.ADO
{
    public class PrepareWindowsUpdateManagerTable : PrepareSqlTables
    {
        public PrepareWindowsUpdateManagerTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_WUS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.WindowsUpdateManagerTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // In SQL Server, timestamp is rowversion: the server sets ROWVERSION itself on every
            // insert and update, so inserts must not supply it. MD5_CHECKSUM's 32 characters fit a
            // 16-byte MD5 digest written as two hex digits per byte.
            List<String> _creationLines = new List<String>();

            //Create the Table
            _creationLines.Add(@"
CREATE TABLE [VALNEVO_OMEGA_WUS](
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
	[TITLE] [nvarchar](256) NOT NULL,
	[SEVERITY] [nvarchar](256) NULL,
	[TYPE] [nvarchar](256) NULL,
	[LAST_DEPLOY_CHANGE_TIME_UTC] [datetime] NULL,
	[OPTIONAL] [bit] NOT NULL,
	[OK_TO_UPDATE] [bit] NULL,
	[TITLE_IS_REGEX] [bit] NULL
)
");

            return _creationLines.ToArray();
        }
    }
}
