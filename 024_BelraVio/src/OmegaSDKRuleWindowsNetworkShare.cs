/*
 * Data contract holding the settings of a Windows network share rule on top of
 * TellaVo.OmegaRuleBase. All members are [DataMember] auto-properties serialized under their
 * property names. None is a nullable value type, so when a value is not supplied, bools default to
 * false, ints to 0 and strings to null. The class only carries data, and nothing here checks how
 * the options combine.
 */
using System;
using System.Runtime.Serialization;

namespace BelraVio
{
    [Serializable()]
    [DataContract()]
    public class OmegaSDKRuleWindowsNetworkShare : TellaVo.OmegaRuleBase
    {
        [DataMember()]
        public string share_name
        {
            get;
            set;
        }

        /// <summary>
        /// This is a plain int with no range check, so any integer deserializes; the same holds for
        /// share_test_type and check_perm_objects.
        /// </summary>
        [DataMember()]
        public int share_compare
        {
            get;
            set;
        }

        [DataMember()]
        public bool match_case
        {
            get;
            set;
        }

        [DataMember()]
        public bool match_whole_word
        {
            get;
            set;
        }

        [DataMember()]
        public bool ignore_admin_shares
        {
            get;
            set;
        }

        [DataMember()]
        public bool use_audit_log
        {
            get;
            set;
        }

        [DataMember()]
        public bool fina
        {
            get;
            set;
        }

        [DataMember()]
        public bool fire_individual
        {
            get;
            set;
        }

        [DataMember()]
        public int share_test_type
        {
            get;
            set;
        }

        /// <summary>
        /// The four test_ flags are independent bools, so all four can be true, or all false, at
        /// once.
        /// </summary>
        [DataMember()]
        public bool test_new_share
        {
            get;
            set;
        }

        [DataMember()]
        public bool test_delete_share
        {
            get;
            set;
        }

        [DataMember()]
        public bool test_share_perm_changes
        {
            get;
            set;
        }

        [DataMember()]
        public bool test_share_other_changes
        {
            get;
            set;
        }

        [DataMember()]
        public int check_perm_objects
        {
            get;
            set;
        }

        /// <summary>
        /// The read, write and execute entries and test_share_status are strings, not flags, and
        /// they are stored unparsed.
        /// </summary>
        [DataMember()]
        public string test_read_perm
        {
            get;
            set;
        }

        [DataMember()]
        public string test_write_perm
        {
            get;
            set;
        }

        [DataMember()]
        public string test_execute_perm
        {
            get;
            set;
        }

        [DataMember()]
        public string test_share_status
        {
            get;
            set;
        }

        [DataMember()]
        public bool ps_remoting
        {
            get;
            set;
        }

        [DataMember()]
        public bool save_archive_only
        {
            get;
            set;
        }

        [DataMember()]
        public string repository
        {
            get;
            set;
        }

    }
}
