/*
 * Supplies the DDL for the realtime bookmark table to the PrepareSqlTables base. The constructor
 * fixes the table name, GetSchemaCheckObjectName gives the model type's name, and
 * GetCreationScript returns the table statement followed by its index.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareBookmarkTable : PrepareSqlTables
    {
        /// <summary>
        /// The second base argument is null, and the third is the SQL table name that the scripts
        /// below also hard-code, so the two must change together.
        /// </summary>
        public PrepareBookmarkTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_REALTIME_BOOKMARK")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the CLR model name, BookmarkTable, rather than the SQL table name.
            return typeof(BookmarkTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The CREATE TABLE comes first because the unique index on NAME refers to it, and the
            // index makes a second bookmark with the same name fail on insert.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_REALTIME_BOOKMARK](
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
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[USE_AS_DEFAULT] [bit] NOT NULL,
	[GROUP] [nvarchar](256) NULL,
	[MGROUPS] [ntext] NULL,
	[TAG] [nvarchar](256) NULL,
	[IS_MANAGED_DEVICE] [bit] NOT NULL,
	[IS_LICENSED] [bit] NOT NULL,
	[SHOW_IGNORED] [bit] NOT NULL,
	[SHOW_UP_PORT_ALWAYS] [bit] NOT NULL,
	[USE_GROUP] [int] NULL,
	[IGNORE_HOURS] [int] NOT NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_NAME_D48C80D3-63C0-5A98-8E94-B0696152DC2B] ON [VALNEVO_OMEGA_REALTIME_BOOKMARK] ([NAME] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
