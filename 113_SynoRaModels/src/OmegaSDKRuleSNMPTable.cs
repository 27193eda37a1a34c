/*
 * Models an SNMP rule and the sub-objects attached to it. OmegaSDKRuleSNMPTable holds the MIB, the
 * table and filter OIDs, comparison values, five threshold levels and subrule settings. Each
 * OmegaSDKRuleOneObjectTable repeats the per-OID fields, carries a rank and points back through
 * parent. The rule's checksum first collects one checksum per child, then passes that list with
 * the rule itself to Utilities.calculateCheckSum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Conventions;

using RalriTor;
using RalriTor.Helper;

namespace SynoRa.Models
{
    public class OmegaSDKRuleSNMPTable : OmegaSDKRuleTable
    {
        public string mib { get; set; }

        public int rule_option { get; set; }

        public string context_names { get; set; }
        public string table_oid { get; set; }
        public string table_object_name { get; set; }

        public string filter_oid { get; set; }
        public string filter_object_name { get; set; }
        public int? filter_oid_type { get; set; }

        public int? filter_text_compare { get; set; }
        public string filter_text_value { get; set; }

        public bool continue_checking { get; set; }

        public string oid { get; set; }
        public string object_name { get; set; }
        public string syntax { get; set; }
        public int? oid_type { get; set; }

        public string instance_oid { get; set; }
        public string instance_object_name { get; set; }
        public string instance_value_regex { get; set; }

        public int calculation { get; set; }
        public int? delta_interval { get; set; }
        public int? scale { get; set; }

        public int text_compare { get; set; }
        public string text_value { get; set; }

        public int compare { get; set; }
        public int? value_1 { get; set; }
        public int? value_2 { get; set; }

        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }

        public int? subrule_logic { get; set; }
        public bool fire_individual { get; set; }

        public bool fina { get; set; }
        public bool save_prd_only { get; set; }

        /// <summary>
        /// Because this navigation is virtual, Entity Framework can lazy-load the children when
        /// proxies are enabled, so enumerating it during the checksum may run a query.
        /// </summary>
        public virtual ICollection<OmegaSDKRuleOneObjectTable> omegasdkruleoneobjects { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            // A null collection, such as on an entity built in memory without children, adds
            // nothing, and the checksum then uses only the caller's entries.
            if (omegasdkruleoneobjects != null)
            {
                // Entries are appended to the caller's list in enumeration order, after any it
                // already held; for example, a list that arrives empty and a rule with two
                // children give a list of exactly those two checksums.
                foreach (var child in omegasdkruleoneobjects)
                    childCheckSums.Add(child.calculateCheckSum());
            }

            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Shares the oid, instance, calculation and comparison fields with its parent rule and adds
    /// rank, subrule_type, formula and var_name.
    /// </summary>
    public class OmegaSDKRuleOneObjectTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public int rank { get; set; }
        public int subrule_type { get; set; }
        public string formula { get; set; }
        public string oid { get; set; }
        public string object_name { get; set; }
        public string syntax { get; set; }
        public int? oid_type { get; set; }

        public string instance_oid { get; set; }
        public string instance_object_name { get; set; }
        public string instance_value_regex { get; set; }
        public int calculation { get; set; }
        public int? delta_interval { get; set; }
        public int? scale { get; set; }

        public int text_compare { get; set; }
        public string text_value { get; set; }

        public int compare { get; set; }
        public int? value_1 { get; set; }
        public int? value_2 { get; set; }

        public string var_name { get; set; }

        public virtual OmegaSDKRuleSNMPTable parent { get; set; }

        /// <summary>
        /// Passes null as its child list because an object has no children of its own; the parent
        /// rule calls this once for each child.
        /// </summary>
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this, null);
        }
    }
}
