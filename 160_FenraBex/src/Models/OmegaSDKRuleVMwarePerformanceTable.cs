/*
 * Entity classes for VMware monitoring rules, each a subclass of OmegaSDKRuleTable that adds its
 * own settings columns. Every subclass overrides calculateCheckSumHelper and forwards itself, with
 * the child checksum list it was given, to Utilities.calculateCheckSum, naming its own concrete
 * type as the generic argument. The performance rule is the only one with child rows. It first
 * appends one checksum per child counter to the list and then hashes itself, so a change to a
 * child also changes the parent's result. The counter class does not derive from the rule base and
 * computes its own checksum, with no children.
 */
using RalriTor;
using RalriTor.Helper;
using System.Collections.Generic;

namespace FenraBex.Models
{
    /// <summary>
    /// Rule that carries a collection of per-counter subrules in addition to its own counter
    /// settings.
    /// </summary>
    public class OmegaSDKRuleVMwarePerformanceTable : OmegaSDKRuleTable
    {
        public int rule_option { get; set; }
        public int method { get; set; }
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public bool perf_instance_include { get; set; }
        public string perf_instance { get; set; }
        public bool instance_use_regexp { get; set; }
        public int algorithm { get; set; }
        public int calculation { get; set; }
        public int? delta_interval { get; set; }
        public int? scale { get; set; }
        public int compare { get; set; }
        /// <summary>
        /// The nullable numeric settings here and below can stay unset, which is different from
        /// holding 0.
        /// </summary>
        public int? value_1 { get; set; }
        public int? value_2 { get; set; }
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }
        public int? continue_check { get; set; }
        public int? subrule_logic { get; set; }
        public bool fire_individual { get; set; }
        public bool fina { get; set; }
        public bool match_instance { get; set; }
        public bool save_prd_only { get; set; }
        /// <summary>
        /// Declared virtual so Entity Framework can lazy-load the child counters through a proxy.
        /// </summary>
        public virtual ICollection<OmegaSDKRuleVMwarePerformanceOneCounterTable> omegasdkrulevmwareperformanceonecounters { get; set; }

        /// <summary>
        /// Adds to the caller's list rather than building a new one, so any entries already in
        /// childCheckSums stay ahead of the counter checksums.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            // A rule with no counters, or with the collection not loaded, is hashed with only the
            // entries the caller passed in.
            if (omegasdkrulevmwareperformanceonecounters != null)
            {
                // Children are appended in the order the collection enumerates them. With counters
                // A and B, the list grows by two entries, the checksum of A and then the checksum
                // of B, before the parent is hashed.
                foreach (var o in omegasdkrulevmwareperformanceonecounters)
                {
                    childCheckSums.Add(o.calculateCheckSum());
                }
            }
            // Runs after the loop so that the child checksums are already in the list when this
            // rule's own checksum is computed.
            return Utilities.calculateCheckSum<OmegaSDKRuleVMwarePerformanceTable>(this, childCheckSums);
        }
    }

    /// <summary>
    /// Child row of a performance rule, linked to its parent through mother_uuid and the parent
    /// navigation property.
    /// </summary>
    public class OmegaSDKRuleVMwarePerformanceOneCounterTable
    {
        public System.Guid uuid { get; set; }
        /// <summary>
        /// Holds the uuid of the owning performance rule. It pairs with the parent property below.
        /// </summary>
        public System.Guid mother_uuid { get; set; }
        public int rank { get; set; }
        public int subrule_type { get; set; }
        public string formula { get; set; }
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public bool perf_instance_include { get; set; }
        public string perf_instance { get; set; }
        public bool instance_use_regexp { get; set; }

        public int algorithm { get; set; }
        public int calculation { get; set; }
        public int? delta_interval { get; set; }
        public int? scale { get; set; }
        public int compare { get; set; }
        public int? value_1 { get; set; }
        public int? value_2 { get; set; }
        public string var_name { get; set; }
        /// <summary>
        /// Virtual for the same lazy-loading reason as the parent's collection. It is not passed
        /// into the checksum as a child.
        /// </summary>
        public virtual OmegaSDKRuleVMwarePerformanceTable parent { get; set; }

        /// <summary>
        /// Public rather than an override because this class has no checksum base. It is called by
        /// the parent's calculateCheckSumHelper.
        /// </summary>
        public string calculateCheckSum()
        {
            // Passes null for the child list because a counter has no rows of its own to fold in.
            return Utilities.calculateCheckSum<OmegaSDKRuleVMwarePerformanceOneCounterTable>(this, null);
        }
    }
    
    /// <summary>
    /// Summary-counter rule. Unlike the performance rule, its compare field is nullable and it has
    /// no child rows.
    /// </summary>
    public class OmegaSDKRuleVMwareSummaryTable : OmegaSDKRuleTable
    {
        public string counter_name { get; set; }
        public int? scale { get; set; }
        public int rule_option { get; set; }
        public int? compare { get; set; }
        public int? value_1 { get; set; }
        public int? value_2 { get; set; }
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }
        public bool ignore_total { get; set; }
        public bool fire_individual { get; set; }
        public bool save_prd_only { get; set; }
        public bool fina { get; set; }
        /// <summary>
        /// Has no children, so the caller's list is forwarded unchanged.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleVMwareSummaryTable>(this, childCheckSums);
        }
    }


    
    /// <summary>
    /// Host connection-state rule made of boolean flags only, hashed with no additional child
    /// checksums.
    /// </summary>
    public class OmegaSDKRuleHostStatusTable : OmegaSDKRuleTable
    {
        public bool connected { get; set; }
        public bool disconnected { get; set; }
        public bool unresponsive { get; set; }
        public bool maintenance { get; set; }
        public bool fina { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleHostStatusTable>(this, childCheckSums);
        }
    }

    /// <summary>
    /// Status rule built from boolean colour and power-state flags. Its checksum covers only its
    /// own fields and the caller's list.
    /// </summary>
    public class OmegaSDKRuleVMwareStatusTable : OmegaSDKRuleTable
    {
        public bool green { get; set; }
        public bool yellow { get; set; }
        public bool red { get; set; }
        public bool gray { get; set; }
        public bool poweron { get; set; }
        public bool poweroff { get; set; }
        public bool suspended { get; set; }

        public bool fina { get; set; }
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleVMwareStatusTable>(this, childCheckSums);
        }
    }

    /// <summary>
    /// Hardware status rule that combines colour flags with name-matching options for sensors and
    /// NICs.
    /// </summary>
    public class OmegaSDKRuleHardwareStatusTable : OmegaSDKRuleTable
    {
        public bool green { get; set; }
        public bool yellow { get; set; }
        public bool red { get; set; }
        public bool gray { get; set; }
        public string sensor { get; set; }
        public int? sensor_condition { get; set; }
        public string sensor_name { get; set; }
        public bool sensor_match_case { get; set; }
        public bool sensor_match_whole_word { get; set; }
        public int? nic_condition { get; set; }
        public string nic_name { get; set; }
        public bool nic_match_case { get; set; }
        public bool nic_match_whole_word { get; set; }
        public bool fire_individual { get; set; }
        public bool fina { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleHardwareStatusTable>(this, childCheckSums);
        }
    }

    
    /// <summary>
    /// Snapshot rule. The age and size limits are nullable, while their unit fields are plain ints
    /// and so always hold a value.
    /// </summary>
    public class OmegaSDKRuleSnapshotTable : OmegaSDKRuleTable
    {
        public int? vm_condition { get; set; }
        public string vm_name { get; set; }
        public bool vm_match_case { get; set; }
        public bool vm_match_whole_word { get; set; }
        public int? older_than { get; set; }
        public int older_than_unit { get; set; }
        public int? exceed_count { get; set; }
        public int? exceed_size { get; set; }
        public int exceed_size_unit { get; set; }

        public bool fina { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleSnapshotTable>(this, childCheckSums);
        }
    }
    /// <summary>
    /// Version and build rule with two string fields. Its checksum follows the same pattern as the
    /// other leaf rules.
    /// </summary>
    public class OmegaSDKRuleVersionAndPatchTable : OmegaSDKRuleTable
    {
        public string version { get; set; }
        public string build { get; set; }
        public bool fina { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleVersionAndPatchTable>(this, childCheckSums);
        }
    }

    /// <summary>
    /// Idle-session rule. idle_more_than_minutes is required, while exceed_count and the user
    /// condition are nullable.
    /// </summary>
    public class OmegaSDKRulevCenterIdleSessionTable : OmegaSDKRuleTable
    {
        public int? exceed_count { get; set; }
        public int idle_more_than_minutes { get; set; }
        public int? terminate_user_condition { get; set; }
        public string terminate_user_name { get; set; }
        public bool terminate_user_match_case { get; set; }
        public bool terminate_user_match_whole_word { get; set; }
        public bool fina { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRulevCenterIdleSessionTable>(this, childCheckSums);
        }
    }

    /// <summary>
    /// Guest tool rule. Its three nullable test fields can each be left unset independently of the
    /// colour flags.
    /// </summary>
    public class OmegaSDKRuleGuestToolTable : OmegaSDKRuleTable
    {
        public int? test_version { get; set; }
        public int? test_state { get; set; }
        public int? test_just_boot_minutes { get; set; }
        public bool green { get; set; }
        public bool yellow { get; set; }
        public bool red { get; set; }
        public bool gray { get; set; }
        public bool fina { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleGuestToolTable>(this, childCheckSums);
        }
    }
    /// <summary>
    /// Datastore volume rule that pairs datastore name matching with the threshold fields also
    /// found on the summary rule.
    /// </summary>
    public class OmegaSDKRuleDatastoreVolumeTable : OmegaSDKRuleTable
    {
        public string datastore { get; set; }
        public int datastore_if_condition { get; set; }
        public bool datastore_match_case { get; set; }
        public bool datastore_match_whole_word { get; set; }
        public int counter { get; set; }
        public bool test_delta { get; set; }
        public bool only_monitored_object { get; set; }
        public bool ignore_offline { get; set; }
        public int? scale { get; set; }
        public int rule_option { get; set; }
        public int? compare { get; set; }
        public int? value_1 { get; set; }
        public int? value_2 { get; set; }
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }
        public bool save_prd_only { get; set; }
        public bool fire_individual { get; set; }
        public bool fina { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleDatastoreVolumeTable>(this, childCheckSums);
        }
    }

    /// <summary>
    /// Datastore visibility rule that keeps only the datastore name-matching fields and the firing
    /// flags.
    /// </summary>
    public class OmegaSDKRuleDatastoreVisibilityTable : OmegaSDKRuleTable
    {
        public string datastore { get; set; }
        public int datastore_if_condition { get; set; }
        public bool datastore_match_case { get; set; }
        public bool datastore_match_whole_word { get; set; }
        public bool fire_individual { get; set; }
        public bool fina { get; set; }

        /// <summary>
        /// Like the other leaf rules, it contributes no children and forwards the caller's list
        /// unchanged.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleDatastoreVisibilityTable>(this, childCheckSums);
        }
    }    
}
