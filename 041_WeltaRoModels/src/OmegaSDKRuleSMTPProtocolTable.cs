/*
 * Rule row type derived from OmegaSDKRuleTable with the same connection members as the POP rule
 * type plus Helo and AllowUseExtension, and a checksum from the shared helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor;
using RalriTor.Helper;

namespace WeltaRo.Models
{
    public class OmegaSDKRuleSMTPProtocolTable : OmegaSDKRuleTable
    {
        public Nullable<int> low { get; set; }
        public Nullable<int> medium { get; set; }
        public Nullable<int> critical { get; set; }
        public bool SavePredictorOnly { get; set; }
        public bool Fina { get; set; }
        public string Logon { get; set; }
        public string Password { get; set; }
        public Nullable<int> Port { get; set; }
        public string AuthMode { get; set; }
        public string SSLMode { get; set; }
        /// <summary>
        /// Free string, null until set; nothing here validates it.
        /// </summary>
        public string Helo { get; set; }
        public bool AllowUseExtension { get; set; }

        /// <summary>
        /// Hands this row and its child checksums to the shared helper, typed to this class.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleSMTPProtocolTable>(this, childCheckSums);
        }

    }

}
