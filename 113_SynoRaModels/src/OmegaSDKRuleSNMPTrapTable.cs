/*
 * Models an SNMP trap rule that keeps match and resolve settings side by side: the trap name,
 * generic and specific types, subrule logic and trap variables each have a resolve_ counterpart.
 * OmegaSDKRuleOneTrapVarTable rows are linked to the rule through omegasdkruleonetrapvars and
 * parent. Their checksums are collected into the rule's list before Utilities.calculateCheckSum
 * runs on the rule.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.ModelConfiguration.Conventions;

using RalriTor;
using RalriTor.Helper;

namespace SynoRa.Models
{
    public class OmegaSDKRuleSNMPTrapTable : OmegaSDKRuleTable
    {
        public string mib { get; set; }

        public string enterprise_oid { get; set; }
        public string enterprise_id_name { get; set; }
        public string trap_name { get; set; }
        /// <summary>
        /// generic_type is a required int, while specific_type and the resolve_ types are nullable
        /// and may be left empty.
        /// </summary>
        public int generic_type { get; set; }
        public int? specific_type { get; set; }

        public int? subrule_logic { get; set; }

        public string resolve_trap_name { get; set; }
        public int? resolve_generic_type { get; set; }
        public int? resolve_specific_type { get; set; }

        public int? resolve_subrule_logic { get; set; }

        public string id_variable_name { get; set; }
        public string id_variable_oid { get; set; }

        public int message_option { get; set; }
        public int format_option { get; set; }

        public string trap_variables { get; set; }
        public string resolve_trap_variables { get; set; }

        /// <summary>
        /// This is a virtual navigation property, so Entity Framework may lazy-load it the first
        /// time the checksum enumerates it.
        /// </summary>
        public virtual ICollection<OmegaSDKRuleOneTrapVarTable> omegasdkruleonetrapvars { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            // With no loaded children the list stays as the caller passed it; otherwise each
            // variable's checksum is appended in enumeration order.
            if (omegasdkruleonetrapvars != null)
            {
                foreach (var child in omegasdkruleonetrapvars)
                    childCheckSums.Add(child.calculateCheckSum());
            }

            return Utilities.calculateCheckSum(this, childCheckSums);
        }        
    }

    /// <summary>
    /// Each variable carries its own oid, comparison and scale fields plus a resolve flag, and its
    /// checksum passes null because it has no children.
    /// </summary>
    public class OmegaSDKRuleOneTrapVarTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public bool resolve { get; set; }
        public int rank { get; set; }
        public int subrule_type { get; set; }
        public string formula { get; set; }
        public string oid { get; set; }
        public string object_name { get; set; }
        public string syntax { get; set; }
        public int? oid_type { get; set; }
        public int? scale { get; set; }

        public int text_compare { get; set; }
        public string text_value { get; set; }

        public int compare { get; set; }
        public int? value_1 { get; set; }
        public int? value_2 { get; set; }

        public string var_name { get; set; }

        public virtual OmegaSDKRuleSNMPTrapTable parent { get; set; }

        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this, null);
        }
    }
}
