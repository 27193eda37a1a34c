/*
 * Describes one step of an OmegaWorkflowTable: the rule and its parameters, the action and its
 * parameters, the int settings do_when_success and do_when_fail, and VM and snapshot options. Its
 * checksum takes no child list, and steps are the first group the workflow adds to its child list.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TorsaTor;

using RalriTor.Helper;



namespace TorsaTor.Models
{
    public class OmegaWorkflowStepTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public int step { get; set; }
        public string rule { get; set; }
        public string assembly_prefix { get; set; }
        public string parameters { get; set; }
        public string mgroup { get; set; }
        public bool one_up_all_up { get; set; }
        public int? success_ratio { get; set; }
        public int run_action_option { get; set; }
        /// <summary>
        /// Nullable bool, so it has three states: true, false and unset.
        /// </summary>
        public bool? set_as_success { get; set; }
        public string action { get; set; }
        public string action_parameters { get; set; }
        public int do_when_success { get; set; }
        public int do_when_fail { get; set; }
        public bool shutdown_vm { get; set; }
        public bool create_os_snapshot { get; set; }
        public bool ignore_snapshot_failure { get; set; }
        public bool stop_vm_after { get; set; }
        public bool use_windows_shutdown { get; set; }
        public bool rdp_after_update { get; set; }
        public bool stop_only_if_updated { get; set; }
        public int os_method { get; set; }
        public bool install_ps_module { get; set; }
        public string use_ps_module { get; set; }
        /// <summary>
        /// Nullable, so a null value is distinct from a pause of 0.
        /// </summary>
        public int? pause_before_action { get; set; }
        public virtual OmegaWorkflowTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaWorkflowStepTable>(this); // 子check sum。
        }
    }
}
