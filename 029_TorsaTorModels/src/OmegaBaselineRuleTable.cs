/*
 * Models the baseline rule records and their per-kind variants (SLA, PS, WMI, Unix, Down, Service,
 * Proc, Perf), along with the child rows each kind owns, and computes a checksum over a rule and
 * its children. A caller starts at calculateCheckSum on the base type, which makes an empty list
 * and passes it to the virtual calculateCheckSumHelper. Each subclass override first appends one
 * checksum per child row from its collections, then calls the shared Utilities.calculateCheckSum
 * with its own type as the generic argument. Child rows compute their own checksum with the
 * one-argument overload, so the tree is two levels deep. The base answers the table-option methods
 * GetUniqueKeys, UseBigIntId, StandardHeaderSupported and LockSupported, and no variant here
 * overrides them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;

using TorsaTor;

using RalriTor.Helper;
using RalriTor;

namespace TorsaTor.Models
{
    /// <summary>
    /// Base for every rule variant below; derived types only add columns and a checksum override,
    /// so the table options declared here hold for all of them.
    /// </summary>
    public class OmegaBaselineRuleTable :  RalriTor.OmegaSDKRuleTableBase
    {
        /// <summary>
        /// Declared const, so the value is compiled into any code that references it, and changing
        /// it means rebuilding those callers.
        /// </summary>
        public const string TableName = "VALNEVO_OMEGA_BASELINE_RULE";

        /// <summary>
        /// Not virtual, so the per-kind behaviour comes entirely from the calculateCheckSumHelper
        /// override that the runtime type selects.
        /// </summary>
        public string calculateCheckSum()
        {
            // Starts empty and is filled only by a helper override, so a plain base instance or an
            // SLA rule reaches the utility with a zero-length list.
            List<String> childCheckSums = new List<string>();


            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// Used when the runtime type is exactly OmegaBaselineRuleTable; besides the child list,
        /// the generic argument is what distinguishes each override's call to the utility.
        /// </summary>
        protected virtual string calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaBaselineRuleTable>(this, childCheckSums); // 子check sum。
        }

        override public bool UseBigIntId ()
        {
            return false;
        }

        override public bool StandardHeaderSupported()
        {
            return true;
        }

        override public bool LockSupported()
        {
            return false;
        }

        /// <summary>
        /// Builds a new one-element array on each call, so a caller that modifies the returned
        /// array does not affect later calls.
        /// </summary>
        override public string[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<string> {"name"};
            return uniqueKeys.ToArray();
        }
    }
    /// <summary>
    /// SLA variant with no child collections; it still overrides the helper so that the utility
    /// receives OmegaRuleSLATable as the type argument instead of the base type.
    /// </summary>
    public class OmegaRuleSLATable : OmegaBaselineRuleTable
    {
        /// <summary>
        /// Nullable, so an unset timeout stays null and is distinct from 0.
        /// </summary>
        public int? timeout { get; set; }
        public int? retry_wait { get; set; }
        public bool use_snmp { get; set; }
        public bool save_response_time { get; set; }

        protected override string calculateCheckSumHelper(List<String> childCheckSums)
        {
            // 没有child
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleSLATable>(this, childCheckSums); // 子check sum。
        }
    }


    /// <summary>
    /// PS variant: script text plus a collection of parameter rows whose checksums are folded into
    /// the rule's checksum.
    /// </summary>
    public class OmegaRulePSTable : OmegaBaselineRuleTable
    {
        public int? timeout { get; set; }
        public bool broken_if_timeout { get; set; }
        public string title { get; set; }
        public bool hide_script { get; set; }
        public string script { get; set; }
        public string pre_script { get; set; }
        /// <summary>
        /// When this collection is null the helper skips it, which yields the same child list as an
        /// empty collection.
        /// </summary>
        public virtual ICollection<OmegaRulePSParamTable> omegarulepsparams { get; set; }


        /// <summary>
        /// Appends one checksum per parameter row in the collection's enumeration order, then calls
        /// the utility, so reordering the rows changes the order of the list passed on.
        /// </summary>
        protected override string calculateCheckSumHelper(List<String> childCheckSums)
        {
            // 取得child checksums
            if (omegarulepsparams != null) foreach (var item in omegarulepsparams) { childCheckSums.Add(item.calculateCheckSum()); }

            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRulePSTable>(this, childCheckSums); // 子check sum。
        }
    }

    /// <summary>
    /// Parameter row of a PS rule; it has no children of its own, so it uses the utility overload
    /// without a child list.
    /// </summary>
    public class OmegaRulePSParamTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public string value { get; set; }
        public virtual OmegaRulePSTable parent { get; set; }

        /// <summary>
        /// Called once per row in omegarulepsparams by OmegaRulePSTable.calculateCheckSumHelper.
        /// </summary>
        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRulePSParamTable>(this); // 子check sum。
        }


    }


    /// <summary>
    /// WMI variant, shaped like the PS variant but without a pre_script column; its rows are
    /// OmegaRuleWMIParamTable.
    /// </summary>
    public class OmegaRuleWMITable : OmegaBaselineRuleTable
    {

        public int? timeout { get; set; }
        public bool broken_if_timeout { get; set; }
        public string title { get; set; }
        public bool hide_script { get; set; }
        public string script { get; set; }
        public virtual ICollection<OmegaRuleWMIParamTable> omegarulewmiparams { get; set; }


        /// <summary>
        /// Uses the same collect-then-delegate pattern as the PS rule, over omegarulewmiparams.
        /// </summary>
        protected override string calculateCheckSumHelper(List<String> childCheckSums)
        {
            // 取得child checksums
            if (omegarulewmiparams != null) foreach (var item in omegarulewmiparams) { childCheckSums.Add(item.calculateCheckSum()); }

            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleWMITable>(this, childCheckSums); // 子check sum。
        }
    }

    /// <summary>
    /// Parameter row of a WMI rule and a leaf of the checksum tree.
    /// </summary>
    public class OmegaRuleWMIParamTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public string value { get; set; }
        public virtual OmegaRuleWMITable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleWMIParamTable>(this); // 子check sum。
        }


    }



    /// <summary>
    /// Unix variant; besides the script columns it carries category, retry and sla_instance, and it
    /// owns OmegaRuleUnixParamTable rows.
    /// </summary>
    public class OmegaRuleUnixTable : OmegaBaselineRuleTable
    {
        // category values, in the order of the Unix rule types (TellaVo.RuleUnixType: LINUX, SUNOS, AIX, HPUX, SCO)
        public enum type { eLinuxRule, eSolarisRule, eAIXRule, eHPUXRule, eSCORule }
        /// <summary>
        /// Stored as a plain int, not as the nested enum; the enum members have no explicit values,
        /// so eLinuxRule is 0 through eSCORule at 4, and (int)type.eAIXRule gives 2.
        /// </summary>
        public int category { get; set; }
        public int? timeout { get; set; }
        public int? retry { get; set; }
        public bool fina { get; set; }
        public string sla_instance { get; set; }
        public string title { get; set; }
        public bool hide_script { get; set; }
        public string script { get; set; }
        public virtual ICollection<OmegaRuleUnixParamTable> omegaruleunixparams { get; set; }

        /// <summary>
        /// Collects the Unix parameter row checksums, then delegates with OmegaRuleUnixTable as the
        /// type argument.
        /// </summary>
        protected override string calculateCheckSumHelper(List<String> childCheckSums)
        {
            // 取得child checksums
            if (omegaruleunixparams != null) foreach (var item in omegaruleunixparams) { childCheckSums.Add(item.calculateCheckSum()); }

            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleUnixTable>(this, childCheckSums); // 子check sum。
        }
    }

    /// <summary>
    /// Parameter row of a Unix rule and a leaf of the checksum tree.
    /// </summary>
    public class OmegaRuleUnixParamTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public string value { get; set; }
        public virtual OmegaRuleUnixTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleUnixParamTable>(this); // 子check sum。
        }


    }



    /// <summary>
    /// Down variant; it is the only rule here with two child collections, both of which feed the
    /// checksum.
    /// </summary>
    public class OmegaRuleDownTable : OmegaBaselineRuleTable
    {
        public int option { get; set; }
        public bool save_response_time { get; set; }
        public bool use_snmp { get; set; }
        public bool rpc_packet_privacy { get; set; }
        public bool ping_first { get; set; }
        public bool double_check { get; set; }
        public int? final_method { get; set; }
        public string final_unc_path { get; set; }
        public int? api_timeout { get; set; }
        public int? api_retry { get; set; }
        public string ignore_error_codes { get; set; }
        public int? ping_blast_count { get; set; }
        public int? ping_blast_buffer_size { get; set; }
        public int? ping_blast_ttl { get; set; }
        public int? ping_blast_loss { get; set; }
        public int? ping_blast_latency { get; set; }
        public string exist_file_path { get; set; }
        public int? tcp_port { get; set; }
        public int? ssl { get; set; }
        public bool query_hardware { get; set; }
        public int? query_hardware_hours { get; set; }
        public virtual ICollection<OmegaRuleDownScriptTable> omegaruledownscripts { get; set; }
        public virtual ICollection<OmegaRuleDownCascadeLogicTable> omegaruledowncascadelogics { get; set; }

        /// <summary>
        /// Adds script checksums first and cascade logic checksums second, so 2 scripts and 1 logic
        /// row give a 3-entry list in that order; a null collection contributes nothing while the
        /// other is still read.
        /// </summary>
        protected override string calculateCheckSumHelper(List<String> childCheckSums)
        {
            // 取得child checksums
            if (omegaruledownscripts != null) foreach (var item in omegaruledownscripts) { childCheckSums.Add(item.calculateCheckSum()); }
            if (omegaruledowncascadelogics != null) foreach (var item in omegaruledowncascadelogics) { childCheckSums.Add(item.calculateCheckSum()); }

            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleDownTable>(this, childCheckSums); // 子check sum。
        }
    }

    /// <summary>
    /// Script row of a Down rule; rank is an ordinary column and does not order the checksum list,
    /// which follows the collection's enumeration order.
    /// </summary>
    public class OmegaRuleDownScriptTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public int rank { get; set; }
        public bool send { get; set; }
        public string keywords { get; set; }
        public bool match_case { get; set; }
        public bool use_regexp { get; set; }
        public bool end_with_newline { get; set; }
        public virtual OmegaRuleDownTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleDownScriptTable>(this); // 子check sum。
        }

    }

    /// <summary>
    /// Cascade logic row of a Down rule and a leaf of the checksum tree; its checksum is added
    /// after all script rows.
    /// </summary>
    public class OmegaRuleDownCascadeLogicTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public int rank { get; set; }
        public int option { get; set; }
        public string parameters { get; set; }
        public int success { get; set; }
        public int failure { get; set; }

        public virtual OmegaRuleDownTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleDownCascadeLogicTable>(this); // 子check sum。
        }

    }

    /// <summary>
    /// Service variant; its OmegaRuleOneServiceTable rows each carry a display_name and a
    /// service_name.
    /// </summary>
    public class OmegaRuleServiceTable : OmegaBaselineRuleTable
    {
        public bool stalled { get; set; }
        public bool installed { get; set; }
        public bool not_installed { get; set; }
        public bool running { get; set; }
        public bool stopped { get; set; }
        public bool paused { get; set; }
        public bool start_pending { get; set; }
        public bool stop_pending { get; set; }
        public bool continue_pending { get; set; }
        public bool pause_pending { get; set; }
        public int method { get; set; }
        public int check_auto_start { get; set; }
        public string auto_name_pattern { get; set; }
        public bool auto_name_use_regexp { get; set; }
        public int action { get; set; }
        public bool fire_even_corrected { get; set; }
        public bool fire_individual { get; set; }
        public bool fina { get; set; }
        public bool ignore_disabled { get; set; }
        public bool ignore_delay_start { get; set; }
        public virtual ICollection<OmegaRuleOneServiceTable> omegaruleoneservices { get; set; }

        /// <summary>
        /// Uses the same collect-then-delegate pattern, over omegaruleoneservices.
        /// </summary>
        protected override string calculateCheckSumHelper(List<String> childCheckSums)
        {
            // 取得child checksums
            if (omegaruleoneservices != null) foreach (var item in omegaruleoneservices) { childCheckSums.Add(item.calculateCheckSum()); }

            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleServiceTable>(this, childCheckSums); // 子check sum。
        }
    }

    /// <summary>
    /// One service entry of a Service rule and a leaf of the checksum tree.
    /// </summary>
    public class OmegaRuleOneServiceTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string display_name { get; set; }
        public string service_name { get; set; }
        public bool use_regexp { get; set; }
        public bool use_macro { get; set; }
        public virtual OmegaRuleServiceTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleOneServiceTable>(this); // 子check sum。
        }

    }

    /// <summary>
    /// Proc variant; value_1 and value_2 are nullable, so either can be left null independently of
    /// op.
    /// </summary>
    public class OmegaRuleProcTable : OmegaBaselineRuleTable
    {
        public bool stopped { get; set; }
        public int op { get; set; }
        public int? value_1 { get; set; }
        public int? value_2 { get; set; }
        public int method { get; set; }
        public bool fire_individual { get; set; }
        public bool fina { get; set; }
        public virtual ICollection<OmegaRuleOneProcTable> omegaruleoneprocs { get; set; }

        /// <summary>
        /// Collects the OmegaRuleOneProcTable checksums, then delegates with OmegaRuleProcTable as
        /// the type argument.
        /// </summary>
        protected override string calculateCheckSumHelper(List<String> childCheckSums)
        {
            // 取得child checksums
            if (omegaruleoneprocs != null) foreach (var item in omegaruleoneprocs) { childCheckSums.Add(item.calculateCheckSum()); }

            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleProcTable>(this, childCheckSums); // 子check sum。
        }
    }

    /// <summary>
    /// One process entry of a Proc rule and a leaf of the checksum tree.
    /// </summary>
    public class OmegaRuleOneProcTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public string parameter { get; set; }
        public bool use_regexp { get; set; }
        public bool use_macro { get; set; }
        public virtual OmegaRuleProcTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleOneProcTable>(this); // 子check sum。
        }

    }

    /// <summary>
    /// Perf variant; many threshold columns are int? and may be null, and its only children are
    /// OmegaRuleOneCounterTable rows.
    /// </summary>
    public class OmegaRulePerfTable : OmegaBaselineRuleTable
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
        public int? volume_label_condition { get; set; }
        public string volume_label_value { get; set; }
        public bool volume_label_match_case { get; set; }
        public bool volume_label_match_whole_word { get; set; }
        public virtual ICollection<OmegaRuleOneCounterTable> omegaruleonecounters { get; set; }

        /// <summary>
        /// For this loop to compile, OmegaRuleOneCounterTable must expose a calculateCheckSum()
        /// that returns a string.
        /// </summary>
        protected override string calculateCheckSumHelper(List<String> childCheckSums)
        {
            // 取得child checksums
            if (omegaruleonecounters != null) foreach (var item in omegaruleonecounters) { childCheckSums.Add(item.calculateCheckSum()); }

            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRulePerfTable>(this, childCheckSums); // 子check sum。
        }
    }
}
