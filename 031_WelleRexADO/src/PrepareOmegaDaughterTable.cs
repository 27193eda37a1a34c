/*
 * Supplies the DDL for the VALNEVO_OMEGA_DAUGHTER table. It follows the same pattern as the agent
 * table: the base class gets the connection string and table name, the schema-check name comes
 * from OmegaDaughterTable, and the script creates the table and then a unique index on NAME. The
 * column set is close to the agent table's and adds MOTHER, CLUSTER, STATUS, DR_BACKUP_ENGINE and
 * WEIGHT.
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
    public class PrepareOmegaDaughterTable : PrepareSqlTables
	{
		public PrepareOmegaDaughterTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_DAUGHTER")
		{
		}

		public override String GetSchemaCheckObjectName()
		{
			// Returns "OmegaDaughterTable", the bare class name.
			return typeof(OmegaDaughterTable).Name;
		}

		protected override String[] GetCreationScript()
        {
            // MOTHER is a plain nvarchar column with no foreign key, so the database does not
            // check its value against any other table. STATUS, DR_BACKUP_ENGINE and WEIGHT are NOT
            // NULL and have no defaults, so every insert must supply them.
            String send_sql = @"
CREATE TABLE [VALNEVO_OMEGA_DAUGHTER](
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
	[NAME] [nvarchar](256) NOT NULL,
	[MOTHER] [nvarchar](256) NULL,
	[REMOTE] [bit] NOT NULL,
	[PROTOCOL] [nvarchar](256) NULL,
	[CLUSTER] [nvarchar](256) NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[LOCATION] [nvarchar](256) NULL,
	[DESCRIPTION] [ntext] NULL,
	[DISPLAY_VERSION] [nvarchar](256) NULL,
	[VERSION] [nvarchar](256) NULL,
	[NETBIOS] [nvarchar](256) NULL,
	[HOME_PATH] [nvarchar](256) NULL,
	[SHARE] [nvarchar](256) NULL,
	[OS] [nvarchar](256) NULL,
	[CPU] [nvarchar](256) NULL,
	[CORE] [int] NULL,
	[MEMORY] [int] NULL,
	[TZ] [nvarchar](256) NULL,
	[USE_DST] [bit] NOT NULL,
	[TZ_BIAS] [int] NOT NULL,
	[IP_ADDRESS] [nvarchar](256) NULL,
	[FQDN] [nvarchar](256) NULL,
	[POOL_SIZE] [int] NOT NULL,
	[STATUS] [int] NOT NULL,
	[DR_BACKUP_ENGINE] [bit] NOT NULL,
	[WEIGHT] [int] NOT NULL,
	[HEARTBEAT] [datetime] NULL,
	[CHECKSUM] [nvarchar](32) NULL
)
";

            // A second daughter row with an existing NAME is rejected by this index.
            String send_index_0 = @"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_OMEGA_DAUGHTER] ([NAME] ASC)
";

            // Table first, index second.
            return (new List<String>(new String[]{send_sql, send_index_0})).ToArray();
        }
	}
}
