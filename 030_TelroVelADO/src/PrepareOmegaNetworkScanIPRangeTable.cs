/*
 * Holds the SQL Server script for a table of IP ranges, each row tied to one network scan row
 * through MOTHER_UUID. GetCreationScript returns four statements in a fixed order: create the
 * table, add a foreign key to VALNEVO_OMEGA_NETWORK_SCAN, enable that key, and index MOTHER_UUID.
 * The parent table must already exist when the foreign key statement runs.
 */
using System.Collections.Generic;
using System.Linq;
using TelroVel.Common;
using TorsaTor.Models;

namespace TelroVel.ADO
{
    public class PrepareOmegaNetworkScanIPRangeTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name passed to the base is repeated literally in all four scripts, so they
        /// must be kept in step.
        /// </summary>
        public PrepareOmegaNetworkScanIPRangeTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_NETWORK_SCAN_IP_RANGE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaNetworkScanIPRangeTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ON DELETE CASCADE deletes every range row whose MOTHER_UUID matches a deleted scan
            // row. WITH CHECK validates existing rows, and a newly created table has none.
            List<string> scripts = new List<string>()
            {
            @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_NETWORK_SCAN_IP_RANGE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[PING_START_IP_ADDRESS] [nvarchar](256) NULL,
	[PING_END_IP_ADDRESS] [nvarchar](256) NULL,
	[PING_MASK_IP_ADDRESS] [nvarchar](256) NULL,
	[PING_COMMENT_IP_ADDRESS] [nvarchar](256) NULL
)
"
           ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_NETWORK_SCAN_IP_RANGE] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGANETWORKSCANIPRANGE_OMEGANETWORKSCAN_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_NETWORK_SCAN] ([UUID])
ON DELETE CASCADE
"

        ,
            @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_NETWORK_SCAN_IP_RANGE] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGANETWORKSCANIPRANGE_OMEGANETWORKSCAN_MOTHER_UUID]
"

        ,
            @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_NETWORK_SCAN_IP_RANGE] ([MOTHER_UUID] ASC)
"

        }.ToList();

            // The array keeps list order, so CREATE TABLE comes before the statements that refer
            // to the table.
            return scripts.ToArray();
        }
    }
}
