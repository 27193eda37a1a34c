/*
 * Holds the SQL Server script for the bookmark table. The constructor fixes schema dbo and the
 * table name, GetSchemaCheckObjectName names the BookmarkTable model type, and GetCreationScript
 * returns the CREATE TABLE statement and then a unique index on NAME. That order matters because
 * the index needs the table to exist.
 */
using System.Collections.Generic;
using System.Linq;
using TelroVel.Common;
using TorsaTor.Models;

namespace TelroVel.ADO
{
    public class PrepareBookmarkTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name given here is written out again in each script below, so a rename has to
        /// change both places.
        /// </summary>
        public PrepareBookmarkTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_REALTIME_BOOKMARK")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the type name without its namespace, here "BookmarkTable".
            return typeof(BookmarkTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ROWVERSION is a timestamp column that SQL Server sets by itself on each insert and
            // update. MD5_CHECKSUM holds 32 characters, the hex length of a 16-byte MD5 digest.
            // IX_NAME makes an insert fail when its NAME already exists.
            List<string> scripts = new List<string>()
            {
            @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_REALTIME_BOOKMARK](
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
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[USE_AS_DEFAULT] [bit] NOT NULL,
	[GROUP] [nvarchar](256) NULL,
	[MGROUPS] [nvarchar](max) NULL,
	[TAG] [nvarchar](256) NULL,
	[IS_MANAGED_DEVICE] [bit] NOT NULL,
	[IS_LICENSED] [bit] NOT NULL,
	[SHOW_IGNORED] [bit] NOT NULL,
	[SHOW_UP_PORT_ALWAYS] [bit] NOT NULL,
	[USE_GROUP] [int] NULL,
	[IGNORE_HOURS] [int] NOT NULL
)
"
           ,
            @"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_REALTIME_BOOKMARK] ([NAME] ASC)
"
        }.ToList();

            return scripts.ToArray();
        }
    }
}
