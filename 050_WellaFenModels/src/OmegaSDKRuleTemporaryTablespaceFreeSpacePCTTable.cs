/*
 * Stores a rule's three nullable integer thresholds and two boolean flags as a subclass of
 * OmegaSDKRuleTable. Its checksum is computed through the shared Utilities helper.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WellaFen.Models
{
    public class OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// single text value threshold
        /// </summary>
        public int? low { get; set; }

        /// <summary>
        /// single text value threshold
        /// </summary>
        public int? medium { get; set; }

        /// <summary>
        /// single text value threshold
        /// </summary>
        public int? critical { get; set; }

        /// <summary>
        /// These plain bools default to false, while the thresholds above stay null until they are
        /// set.
        /// </summary>
        public bool BreakRuleWhenOracleNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }


        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            // Forwards this object and the unchanged list, with no child checksums added here.
            return Utilities.calculateCheckSum<OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable>(this, childCheckSums);
        }

    }
}
