/*
 * Holds the DDL for the network scan definition table, which the IP range table references as its
 * parent. The constructor names the table, GetSchemaCheckObjectName reports the model type
 * OmegaNetworkScanTable, and GetCreationScript returns two statements: the wide CREATE TABLE, then
 * a unique index on NAME.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaNetworkScanTable : PrepareSqlTables
    {
        /// <summary>
        /// The IP range table's foreign key points at this table name, so renaming it means
        /// changing that script as well.
        /// </summary>
        public PrepareOmegaNetworkScanTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_NETWORK_SCAN")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Reports the model type name, not the SQL table name.
            return typeof(OmegaNetworkScanTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The CREATE_ and MODIFY_ audit columns, MD5_CHECKSUM and ROWVERSION come first, then
            // DISCRIMINATOR and the scan settings. Most settings are nullable, but NAME,
            // USE_ENGINE_LOCATION, REPEAT_EVERY_UNIT, TESTMODE, RUNNOW, TRACE_FLAG and BUNDLED
            // must be supplied. START_TIME and REPEAT_UNTIL hold at most 8 characters. The unique
            // index that follows needs the table to exist first, and it makes an insert with a
            // duplicate NAME fail.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_NETWORK_SCAN](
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
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[EXCLUDE_NODES] [ntext] NULL,
	[SAVE_TO_GROUP] [nvarchar](256) NULL,
	[LICENSE_TO_PRODUCTS] [ntext] NULL,
	[RUN_ON_ENGINES] [ntext] NULL,
	[USE_ENGINE_LOCATION] [bit] NOT NULL,
	[CREDENTIAL] [nvarchar](256) NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[START_TIME] [nvarchar](8) NULL,
	[REPEAT_EVERY] [int] NULL,
	[REPEAT_EVERY_UNIT] [int] NOT NULL,
	[REPEAT_UNTIL] [nvarchar](8) NULL,
	[ALERT] [nvarchar](256) NULL,
	[TESTMODE] [bit] NOT NULL,
	[RUNNOW] [bit] NOT NULL,
	[TRACE_FLAG] [int] NOT NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[DOMAIN_CONTROLLER] [nvarchar](256) NULL,
	[AD_USER] [nvarchar](256) NULL,
	[AD_PASSWORD] [nvarchar](256) NULL,
	[OU] [nvarchar](256) NULL,
	[SERVER_ONLY] [bit] NULL,
	[LIVE_ONLY] [bit] NULL,
	[SCAN_PRINTER_QUEUE] [bit] NULL,
	[SAVE_PRINTER_QUEUE_ONLY] [bit] NULL,
	[AUTO_DELETE] [bit] NULL,
	[AUTO_DELETE_MOVE_TO] [nvarchar](256) NULL,
	[CLUSTER] [nvarchar](256) NULL,
	[PRINTER_MACHINES] [nvarchar](256) NULL,
	[PRINTER_LICENSED_ONLY] [bit] NULL,
	[PRINTER_METHOD] [int] NULL,
	[PING_START_IP_ADDRESS] [nvarchar](256) NULL,
	[PING_END_IP_ADDRESS] [nvarchar](256) NULL,
	[PING_MASK_IP_ADDRESS] [nvarchar](256) NULL,
	[PING_TIMEOUT] [int] NULL,
	[PING_RETRY] [int] NULL,
	[PING_THREAD_LIMIT] [int] NULL,
	[PORT] [int] NULL,
	[SNMP_TIMEOUT] [int] NULL,
	[SNMP_RETRY] [int] NULL,
	[SNMP_THREAD_LIMIT] [int] NULL,
	[POLL_NEIGHBORS] [bit] NULL,
	[SET_DOWNPORT_FLAG] [bit] NULL,
	[INCLUDE_LINKS] [bit] NULL,
	[CONSOLE_LOGON] [nvarchar](256) NULL,
	[CONSOLE_PASSWORD] [nvarchar](256) NULL,
	[VIM_USER] [nvarchar](256) NULL,
	[VIM_PASSWORD] [nvarchar](256) NULL,
	[VIM_PORT] [int] NULL,
	[NO_HTTPS] [bit] NULL,
	[VCENTER] [nvarchar](256) NULL,
	[INCLUDE_VM] [bit] NULL,
	[INCLUDE_ESX] [bit] NULL,
	[INCLUDE_DATACENTER] [bit] NULL,
	[INCLUDE_CLUSTER] [bit] NULL,
	[INCLUDE_RESOURCE_POOL] [bit] NULL,
	[APPLICATIONID] [nvarchar](256) NULL,
	[DIRECTORYID] [nvarchar](256) NULL,
	[CERTIFICATETHUMBPRINT] [nvarchar](256) NULL,
	[REGION] [nvarchar](256) NULL,
	[RESOURCE_GROUP] [nvarchar](256) NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_NAME_10269AFD-E0FA-5269-8FAA-96511466B415] ON [VALNEVO_OMEGA_NETWORK_SCAN] ([NAME] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
