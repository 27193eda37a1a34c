using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace WellaFen.Models
{
    public class OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable : OmegaSDKRuleTable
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
        /// this is the name of the tablespace to check the size when the pattern contains %
        /// </summary>
        public String TempTablespaceName { get; set; }

        /// <summary>
        /// exclude table, index and lobPartition from check because they are segments
        /// </summary>
        public bool ExcludeSpecified { get; set; }

        /// <summary>
        /// if true, no alarm is generated for offline tablespace
        /// </summary>
        public bool SkipOfflineTablespaces { get; set; }

        public bool BreakRuleWhenOracleNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }


        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable>(this, childCheckSums);
        }

    }
}
