/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT. Rows belong to a VALNEVO_OMEGA_NETWORK_SCAN row via
 * MOTHER_UUID and are deleted with it.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareScanNetworkSegmentTable : PrepareSqlTables
    {
        public PrepareScanNetworkSegmentTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the bare CLR type name, without its namespace.
            return typeof(ScanNetworkSegmentTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Addresses and mask are stored as nullable text of up to 256 characters, so the
            // database applies no IP format check and no start-before-end check.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[START_IP_ADDRESS] [nvarchar](256) NULL,
	[END_IP_ADDRESS] [nvarchar](256) NULL,
	[NETWORK_MASK] [nvarchar](256) NULL,
	[COMMENT] [nvarchar](256) NULL,
	CONSTRAINT [FK_ARGENTOMEGA_SCANNETWORKSEGMENT_OMEGANETWORKSCAN_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_NETWORK_SCAN] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_A3AF0CD4-9928-5683-9766-8F2FB76BCAF8] ON [VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
