/*
 * Represents a workflow record with its settings and six child collections, and computes a
 * checksum over the workflow and all of its children. Unlike the rule tables, calculateCheckSum
 * collects the child checksums itself before calling the virtual calculateCheckSumHelper, so any
 * override of the helper receives a list that is already filled. The table options report
 * standard-header support, backed by record_header, and use name as the unique key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using TorsaTor;

using RalriTor.Helper;



namespace TorsaTor.Models
{
    public class OmegaWorkflowTable : RalriTor.COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folderPath { get; set; }
        public string engine { get; set; }
        public string assign_to { get; set; }
        public string console_comment { get; set; }
        public string url { get; set; }
        public string runbook { get; set; }
        public string application { get; set; }
        public bool testmode { get; set; }
        public int max_repition { get; set; }
        public int max_step_execution { get; set; }
        public int max_quiet_time { get; set; }
        public int step_timeout { get; set; }
        public int timeout { get; set; }
        public DateTime? suspend_start_time_utc { get; set; }
        public int? suspend_minutes { get; set; }
        public int? priority { get; set; }
        public string custom_priority_text { get; set; }
        public int trace_flag { get; set; }
        public string time_zone { get; set; }
        public bool DST { get; set; }
        public bool rerun_if_cancelled { get; set; }
        public bool? final_status_one_up_all_up { get; set; }
        public string PS { get; set; }
        public bool no_audit_database { get; set; }
        public string run_use_mgroups { get; set; }
        public string associate_node { get; set; }
        public bool save_sla { get; set; }
        public string category { get; set; }
        public string subcategory { get; set; }

        public byte[] RowVersion { get; set; }

        /// <summary>
        /// calculateCheckSum reads these six collections in their declaration order; a new child
        /// collection affects the checksum only if a matching line is added there.
        /// </summary>
        public virtual ICollection<OmegaWorkflowStepTable> omegaworkflowsteps { get; set; }
        public virtual ICollection<OmegaWorkflowAlertTable> omegaworkflowalerts { get; set; }
        public virtual ICollection<OmegaWorkflowEscalationTable> omegaworkflowescalations { get; set; }
        public virtual ICollection<OmegaWorkflowNotificationTable> omegaworkflownotifications { get; set; }
        public virtual ICollection<OmegaWorkflowScheduleTable> omegaworkflowschedules { get; set; }
        public virtual ICollection<OmegaWorkflowScheduleExcludeTable> omegaworkflowscheduleexcludes { get; set; }

        /// <summary>
        /// Builds the list in a fixed group order: steps, alerts, escalations, notifications,
        /// schedules, then schedule exclusions. With 2 steps, no alerts and 1 schedule, the list
        /// holds 3 entries: step, step, schedule. A null collection is skipped and yields the same
        /// list as an empty one.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<string>();

            // 取得child checksums
            if (omegaworkflowsteps != null) foreach (var item in omegaworkflowsteps) { childCheckSums.Add(item.calculateCheckSum()); }
            if (omegaworkflowalerts != null) foreach (var item in omegaworkflowalerts) { childCheckSums.Add(item.calculateCheckSum()); }
            if (omegaworkflowescalations != null) foreach (var item in omegaworkflowescalations) { childCheckSums.Add(item.calculateCheckSum()); }
            if (omegaworkflownotifications != null) foreach (var item in omegaworkflownotifications) { childCheckSums.Add(item.calculateCheckSum()); }
            if (omegaworkflowschedules != null) foreach (var item in omegaworkflowschedules) { childCheckSums.Add(item.calculateCheckSum()); }
            if (omegaworkflowscheduleexcludes != null) foreach (var item in omegaworkflowscheduleexcludes) { childCheckSums.Add(item.calculateCheckSum()); }

            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// Default helper; a derived class can override it to change the type argument, but it
        /// receives the child checksums exactly as calculateCheckSum assembled them.
        /// </summary>
        protected virtual string calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaWorkflowTable>(this, childCheckSums); // 子check sum。
        }

        public bool UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return true;
        }

        public bool LockSupported()
        {
            return false;
        }

        /// <summary>
        /// Builds a new one-element array on each call.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<string> { "name" };
            return uniqueKeys.ToArray();
        }



        /// <summary>
        /// Initialized when the object is constructed, so a new workflow already has a non-null
        /// header object to match StandardHeaderSupported returning true.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();
    }
}
