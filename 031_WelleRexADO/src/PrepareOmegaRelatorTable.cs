/*
 * Supplies the DDL for the VALNEVO_OMEGA_RELATOR table, which VALNEVO_OMEGA_RELATOR_RULE
 * references by foreign key. The base class gets the connection string and table name, and the
 * schema-check name comes from OmegaRelatorTable. GetCreationScript returns the table statement
 * and then a unique index on NAME. This table must be created before the rule table's constraint
 * can be added.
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
    public class PrepareOmegaRelatorTable : PrepareSqlTables
	{
		public PrepareOmegaRelatorTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_RELATOR")
		{
		}

		public override String GetSchemaCheckObjectName()
		{
			// Returns "OmegaRelatorTable".
			return typeof(OmegaRelatorTable).Name;
		}

		protected override String[] GetCreationScript()
        {
            // FOLDER_PATH allows 512 characters, while most nvarchar columns here allow 256.
            // POST_RELATOR_UUID is a nullable uniqueidentifier with no foreign key, so the
            // database does not check that it names an existing relator. Many bit columns
            // (BUNDLED, TESTMODE, AUTO_RESOLUTION, USE_TIME_ZONE, DST, RERUN_IF_CANCELLED,
            // FIRE_GROUP_ALERT_ALWAYS, POST_RELATOR_BROKEN_NODE_ONLY,
            // NOT_RUN_RULES_ON_INACCESSIBLE_NODE, FIRE_EVENT_ON_PREREQ_RULE), plus TRACE_FLAG, are
            // NOT NULL with no defaults, so every insert must supply them.
            String send_sql = @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR](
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
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[TESTMODE] [bit] NOT NULL,
	[SUSPEND_START_TIME_UTC] [datetime] NULL,
	[SUSPEND_MINUTES] [int] NULL,
	[POOL_ID] [int] NULL,
	[AUTO_RESOLUTION] [bit] NOT NULL,
	[USE_TIME_ZONE] [bit] NOT NULL,
	[TIME_ZONE] [nvarchar](256) NULL,
	[DST] [bit] NOT NULL,
	[RERUN_IF_CANCELLED] [bit] NOT NULL,
	[SLA_ROOT_CAUSE] [int] NULL,
	[FIRE_GROUP_ALERT_ALWAYS] [bit] NOT NULL,
	[FIRE_ONCE_EVERY] [int] NULL,
	[RECHECK_INTERVAL] [int] NULL,
	[PRIORITY] [int] NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[TRACE_FLAG] [int] NOT NULL,
	[POST_RELATOR_UUID] [uniqueidentifier] NULL,
	[POST_RELATOR_EVERY] [int] NULL,
	[POST_RELATOR_FOR] [int] NULL,
	[POST_RELATOR_BROKEN_NODE_ONLY] [bit] NOT NULL,
	[NOT_RUN_RULES_ON_INACCESSIBLE_NODE] [bit] NOT NULL,
	[RUN_PREREQ_RULE_ON_CUSTOM_NODE] [nvarchar](256) NULL,
	[FIRE_EVENT_ON_PREREQ_RULE] [bit] NOT NULL,
	[PREREQ_RULE_SLA_STATUS] [bit] NULL,
	[PREREQ_RULE_SLA_INSTANCE] [nvarchar](256) NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL,
	[TIMEOUT] [int] NULL
)
";

            // Relator names must be unique. Inserting a duplicate NAME fails.
            String send_index_0 = @"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_OMEGA_RELATOR] ([NAME] ASC)
";

            // Table first, then index.
            return (new List<String>(new String[]{send_sql, send_index_0})).ToArray();
        }
	}
}
