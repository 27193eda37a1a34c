/*
 * Defines the one console settings row an entity may have, keyed by the entity's UUID and removed
 * with it. The row stores the communication, port and logon options, timeouts, prompts and
 * elevation settings. It also holds the commands and column numbers paired with SHOW_MAC_ADDRESS
 * and SHOW_ARP.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareIpDeviceConsoleTable : PrepareSqlTables
	{
		public PrepareIpDeviceConsoleTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(IpDeviceConsoleTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// COMM_OPTION, LOGON_OPTION, SSH_TIMEOUT and the two bit flags are NOT NULL without
			// defaults, so inserts must give them. STEP_TIMEOUT and the port, by contrast, may be
			// NULL. Text columns stop at 256 characters.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[IP_CONSOLE_COMM_OPTION] [int] NOT NULL,
	[IP_CONSOLE_PORT] [int] NULL,
	[IP_CONSOLE_LOGON_OPTION] [int] NOT NULL,
	[IP_CONSOLE_STEP_TIMEOUT] [int] NULL,
	[IP_CONSOLE_SSH_TIMEOUT] [int] NOT NULL,
	[IP_CONSOLE_PPK] [nvarchar](256) NULL,
	[IP_CONSOLE_PLINK_OTHER_PARAMETERS] [nvarchar](256) NULL,
	[IP_CONSOLE_LOGON_PROMPT] [nvarchar](256) NULL,
	[IP_CONSOLE_PASSWORD_PROMPT] [nvarchar](256) NULL,
	[IP_CONSOLE_REQUIRE_ELEVATE] [bit] NOT NULL,
	[IP_CONSOLE_ELEVATE_COMMAND] [nvarchar](256) NULL,
	[IP_CONSOLE_TERMINAL_COMMAND] [nvarchar](256) NULL,
	[IP_CONSOLE_ELEVATE_PASSWORD] [nvarchar](256) NULL,
	[IP_CONSOLE_DISMISS_BANNER] [bit] NOT NULL,
	[IP_CONSOLE_SHOW_MAC_ADDRESS] [nvarchar](256) NULL,
	[IP_CONSOLE_SHOW_MAC_ADDRESS_MAC_COLUMN] [int] NULL,
	[IP_CONSOLE_SHOW_MAC_ADDRESS_PORT_COLUMN] [int] NULL,
	[IP_CONSOLE_SHOW_ARP] [nvarchar](256) NULL,
	[IP_CONSOLE_SHOW_ARP_MAC_COLUMN] [int] NULL,
	[IP_CONSOLE_SHOW_ARP_IP_COLUMN] [int] NULL,
	[IP_CONSOLE_TERMINAL_PROMPT] [nvarchar](256) NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE] ADD CONSTRAINT [FK_ARGENTATLAS_IPDEVICECONSOLE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
"
}.ToArray();
		}
	}
}
