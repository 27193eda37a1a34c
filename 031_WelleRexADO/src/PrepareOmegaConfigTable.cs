/*
 * Supplies the DDL for the VALNEVO_OMEGA_CONFIGURATION key/value table. The base class gets the
 * connection string and table name, the schema-check name comes from OmegaConfigTable, and
 * GetCreationScript returns the table statement followed by its unique key index.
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
    public class PrepareOmegaConfigTable : PrepareSqlTables
	{
		public PrepareOmegaConfigTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_CONFIGURATION")
		{
		}

		public override String GetSchemaCheckObjectName()
		{
			// Returns "OmegaConfigTable", the bare class name.
			return typeof(OmegaConfigTable).Name;
		}

		protected override String[] GetCreationScript()
        {
            // KEY_NAME is required, while KEY_VALUE and KEY_TYPE may be NULL, so a key can exist
            // without a value.
            String send_sql = @"
CREATE TABLE [VALNEVO_OMEGA_CONFIGURATION](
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
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL,
	[KEY_TYPE] [int] NULL
)
";

            // The index is named IX_NAME but covers KEY_NAME, so each configuration key can appear
            // only once.
            String send_index_0 = @"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_OMEGA_CONFIGURATION] ([KEY_NAME] ASC)
";

            return (new List<String>(new String[]{send_sql, send_index_0})).ToArray();
        }
	}
}
