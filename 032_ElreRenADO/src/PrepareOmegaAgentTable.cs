/*
 * Supplies the schema for the agent table. The constructor hands the base class a connection
 * string, a null second argument and the table name. GetSchemaCheckObjectName names the model type
 * for the schema check. GetCreationScript returns the SQL that builds the table and its index,
 * with the CREATE TABLE placed before the CREATE INDEX because the index refers to the table and
 * can only be built once the table exists.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaAgentTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name given here is the same one the scripts below create and index.
        /// </summary>
        public PrepareOmegaAgentTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_AGENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the bare type name without its namespace, here
            // "OmegaAgentTable".
            return typeof(OmegaAgentTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // SQL Server fills the [timestamp] ROWVERSION column itself and changes it on every
            // update of the row, so inserts leave it out. NOT NULL columns with no default, such
            // as REMOTE, USE_DST, TZ_BIAS and POOL_SIZE, must be given on every insert.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_AGENT](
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
	[REMOTE] [bit] NOT NULL,
	[PROTOCOL] [nvarchar](256) NULL,
	[DESCRIPTION] [ntext] NULL,
	[SCHEDULER] [nvarchar](256) NULL,
	[LOCATION] [nvarchar](256) NULL,
	[DISPLAY_VERSION] [nvarchar](256) NULL,
	[VERSION] [nvarchar](256) NULL,
	[NETBIOS] [nvarchar](256) NULL,
	[ACCOUNT] [nvarchar](256) NULL,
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
	[HEARTBEAT] [datetime] NULL,
	[CHECKSUM] [nvarchar](32) NULL
)
",

            @"
CREATE UNIQUE INDEX [IX_NAME_FA902EF0-06E4-4F55-8FDA-95A180DDC313] ON [VALNEVO_OMEGA_AGENT] ([NAME] ASC)
"
            }.ToArray();
            // The unique index on NAME admits one agent per name, and an insert or update that
            // repeats a name fails with a duplicate key error.
            return scripts;
        }
    }
}
