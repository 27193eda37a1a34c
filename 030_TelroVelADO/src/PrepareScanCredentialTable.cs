/*
 * Holds the SQL Server script for a child table of VALNEVO_OMEGA_NETWORK_SCAN that stores SNMP
 * credential settings. GetCreationScript returns four statements in order: create the table, add a
 * foreign key to the scan table with ON DELETE CASCADE, enable it, and index MOTHER_UUID. The scan
 * table must exist before the foreign key statement runs.
 */
using System.Collections.Generic;
using System.Linq;
using TelroVel.Common;
using TorsaTor.Models;

namespace TelroVel.ADO
{
    public class PrepareScanCredentialTable : PrepareSqlTables
    {
        /// <summary>
        /// The literal table name here must match every script below.
        /// </summary>
        public PrepareScanCredentialTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(ScanCredentialTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // USER is a T-SQL reserved word, so its brackets are needed. SNMPVER is the only
            // required setting. The protocol and algorithm ints may be null, and CONTEXT_NAMES is
            // nvarchar(max).
            List<string> scripts = new List<string>()
            {
            @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[SNMPVER] [int] NOT NULL,
	[COMMUNITY] [nvarchar](256) NULL,
	[USER] [nvarchar](256) NULL,
	[AUTHENTICATE_PASSWORD] [nvarchar](256) NULL,
	[AUTHENTICATE_PROTOCOL] [int] NULL,
	[ENCRYPT_PASSWORD] [nvarchar](256) NULL,
	[ENCRYPT_ALGORITHM] [int] NULL,
	[CONTEXT_NAMES] [nvarchar](max) NULL
)
"
           ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_SCANCREDENTIAL_OMEGANETWORKSCAN_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_NETWORK_SCAN] ([UUID])
ON DELETE CASCADE
"

        ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL] CHECK CONSTRAINT [FK_ARGENTOMEGA_SCANCREDENTIAL_OMEGANETWORKSCAN_MOTHER_UUID]
"

        ,
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL] ([MOTHER_UUID] ASC)
"

        }.ToList();

            // Deleting a scan row removes its credential rows through the cascading foreign key.
            return scripts.ToArray();
        }
    }
}
