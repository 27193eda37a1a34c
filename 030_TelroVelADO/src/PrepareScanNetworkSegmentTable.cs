/*
 * Holds the SQL Server script for a child table of VALNEVO_OMEGA_NETWORK_SCAN that stores address
 * segments with a mask and comment. GetCreationScript returns the CREATE TABLE statement, a
 * foreign key on MOTHER_UUID with ON DELETE CASCADE, the statement that enables it, and an index
 * on MOTHER_UUID, in that order.
 */
using System.Collections.Generic;
using System.Linq;
using TelroVel.Common;
using TorsaTor.Models;

namespace TelroVel.ADO
{
    public class PrepareScanNetworkSegmentTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name here is written out again in all four scripts.
        /// </summary>
        public PrepareScanNetworkSegmentTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(ScanNetworkSegmentTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // All four address columns may be null and are plain text of up to 256 characters, so
            // the schema does not check address format.
            List<string> scripts = new List<string>()
            {
            @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[START_IP_ADDRESS] [nvarchar](256) NULL,
	[END_IP_ADDRESS] [nvarchar](256) NULL,
	[NETWORK_MASK] [nvarchar](256) NULL,
	[COMMENT] [nvarchar](256) NULL
)
"
           ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_SCANNETWORKSEGMENT_OMEGANETWORKSCAN_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_NETWORK_SCAN] ([UUID])
ON DELETE CASCADE
"

        ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT] CHECK CONSTRAINT [FK_ARGENTOMEGA_SCANNETWORKSEGMENT_OMEGANETWORKSCAN_MOTHER_UUID]
"

        ,
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT] ([MOTHER_UUID] ASC)
"

        }.ToList();

            // The foreign key needs the scan table to exist already, and deleting a scan row
            // removes its segments.
            return scripts.ToArray();
        }
    }
}
