/*
 * Network scan variant that adds domain controller, user, password, ou, printer-queue and
 * auto-delete settings to the base scan fields.
 */
using System;
using System.Collections.Generic;
using static RalriTor.Helper.Utilities;

namespace TorsaTor.Models
{
    public class OmegaNetworkScanADTable : OmegaNetworkScanTable
    {
        public string domain_controller { get; set; }
        public string user { get; set; }
        public string password { get; set; }
        public string ou { get; set; }
        public bool server_only { get; set; }
        public bool live_only { get; set; }
        public bool scan_printer_queue { get; set; }
        public bool save_printer_queue_only { get; set; }
        public bool auto_delete { get; set; }
        public string auto_delete_move_to { get; set; }

        /// <summary>
        /// Adds no child checksums: the list, which is empty when reached through the base
        /// calculateCheckSum, goes straight to the shared helper with this object.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
