/*
 * Adds LogPath, CustomFormat and the flags bRawLog and bEscapeNewLine to the alert row. The
 * checksum override hashes this subclass with the base's empty child list.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertHelpDeskTable : AlertTable
    {
        public string LogPath { get; set; }
        public bool bRawLog { get; set; }
        public bool bEscapeNewLine { get; set; }
        public string CustomFormat { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
