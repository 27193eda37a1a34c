using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace WellaFen.Models
{
    public class OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// single text value threshold par of omegaSDKRulePattern.pattner used when pattern is submitted. defines the LOW warning threshold
        /// </summary>
        public int? low { get; set; }

        /// <summary>
        /// single text value threshold par of omegaSDKRulePattern.pattern used when pattern is submitted. defines the MEDIUM warning threshold
        /// </summary>
        public int? medium { get; set; }

        /// <summary>
        /// single text value threshold par of omegaSDKRulePattern.pattern used when pattern is submitted. defines the CRITICAL warning threshold
        /// </summary>
        public int? critical { get; set; }

        /// <summary>
        /// Tablespace name of the undo tablespace to investigate 
        /// </summary>
        public string UndoTablespaceName { get; set; }

        /// <summary>
        /// Obsolete - exclude expired undo segments from investigation
        /// </summary>
        public bool SkipExpiredTablespaces { get; set; }

        /// <summary>
        /// exclude offline undo tablespaces
        /// </summary>
        public bool SkipOfflineTablespaces { get; set; }

        /// <summary>
        /// exclude Tablespace by name, provided in the UndoTablespaceName
        /// </summary>
        public bool ExcludeSpecified { get; set; }

        public bool BreakRuleWhenOracleNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }


        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable>(this, childCheckSums);
        }
    }
}
