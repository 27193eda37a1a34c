/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL. Rows attach to a VALNEVO_OMEGA_NETWORK_SCAN row
 * through MOTHER_UUID, so that table must exist first, and ON DELETE CASCADE removes a scan's
 * credentials with it.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareScanCredentialTable : PrepareSqlTables
    {
        public PrepareScanCredentialTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(ScanCredentialTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Only SNMPVER is required among the credential columns; community, user, passwords,
            // protocol and algorithm codes, and context names may all be NULL.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[SNMPVER] [int] NOT NULL,
	[COMMUNITY] [nvarchar](256) NULL,
	[USER] [nvarchar](256) NULL,
	[AUTHENTICATE_PASSWORD] [nvarchar](256) NULL,
	[AUTHENTICATE_PROTOCOL] [int] NULL,
	[ENCRYPT_PASSWORD] [nvarchar](256) NULL,
	[ENCRYPT_ALGORITHM] [int] NULL,
	[CONTEXT_NAMES] [ntext] NULL,
	CONSTRAINT [FK_ARGENTOMEGA_SCANCREDENTIAL_OMEGANETWORKSCAN_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_NETWORK_SCAN] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_E846110F-4E5E-5FD1-9E13-DB201B682F7C] ON [VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
