/*
 * Provides the DDL for IP range rows that belong to a network scan, through the same
 * PrepareSqlTables overrides as its sibling classes.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaNetworkScanIPRangeTable : PrepareSqlTables
    {
        public PrepareOmegaNetworkScanIPRangeTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_NETWORK_SCAN_IP_RANGE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaNetworkScanIPRangeTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // MOTHER_UUID must match a UUID in VALNEVO_OMEGA_NETWORK_SCAN, so that table has to
            // exist before this script runs. Deleting a scan cascades to its ranges, and because
            // the MOTHER_UUID index is not unique, one scan can own many ranges.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_NETWORK_SCAN_IP_RANGE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[PING_START_IP_ADDRESS] [nvarchar](256) NULL,
	[PING_END_IP_ADDRESS] [nvarchar](256) NULL,
	[PING_MASK_IP_ADDRESS] [nvarchar](256) NULL,
	[PING_COMMENT_IP_ADDRESS] [nvarchar](256) NULL,
	CONSTRAINT [FK_ARGENTOMEGA_OMEGANETWORKSCANIPRANGE_OMEGANETWORKSCAN_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_NETWORK_SCAN] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_C80A6AAA-6A63-5B24-8ECE-B3744D697954] ON [VALNEVO_OMEGA_NETWORK_SCAN_IP_RANGE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
