/*
 * Stores the settings of one Windows network share rule as an OmegaSDKRuleTable subclass. It holds
 * share matching options, change and permission tests, and archive settings, and computes its
 * checksum by passing this object and the caller's list to the shared helper.
 */
using System.Collections.Generic;

using RalriTor;
using RalriTor.Helper;

namespace GarteTra.Models
{
    public class OmegaSDKRuleWindowsNetworkShareTable : OmegaSDKRuleTable
    { 
        /// <summary>
        /// share_name is a single string with one share_compare number and two match flags, not the
        /// if-condition and value groups used by the log rule tables.
        /// </summary>
        public string share_name { get; set; }
        public int share_compare { get; set; }

        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }

        public bool ignore_admin_shares { get; set; }
        public bool use_audit_log { get; set; }

        public bool fina { get; set; }
        public bool fire_individual { get; set; }

        public int share_test_type { get; set; }

        public bool test_new_share { get; set; }
        public bool test_delete_share { get; set; }
        public bool test_share_perm_changes { get; set; }
        public bool test_share_other_changes { get; set; }
        public int check_perm_objects { get; set; }

        /// <summary>
        /// The read, write and execute permission tests and the share status are stored as strings,
        /// not booleans.
        /// </summary>
        public string test_read_perm { get; set; }
        public string test_write_perm { get; set; }

        public string test_execute_perm { get; set; }

        public string test_share_status { get; set; }

        public bool ps_remoting { get; set; }

        public bool save_archive_only { get; set; }

        public string repository { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleWindowsNetworkShareTable>(this, childCheckSums);
        }
    }
}
