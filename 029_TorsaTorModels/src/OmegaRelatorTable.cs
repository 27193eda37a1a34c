/*
 * Defines the relator record, a parent with many settings and seven child collections: rules,
 * monitoring groups, alerts, escalations, notifications, schedules and schedule excludes. Its
 * checksum is built bottom-up. calculateCheckSum asks every child in each collection for its own
 * checksum, puts them into one list in a fixed collection order, and passes that list with the
 * relator to calculateCheckSumHelper. The record has a standard header created at construction, no
 * lock and no big integer id, and is unique by name.
 */
using System;
using System.Collections.Generic;
using RalriTor;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace TorsaTor.Models
{
    /// <summary>
    /// Many optional settings are nullable, so an unset value such as suspend_minutes or
    /// post_relator_uuid stays distinct from zero or an empty Guid. The Boolean settings without ?
    /// start as false on a new object.
    /// </summary>
    public class OmegaRelatorTable : COPIA_Object
    {
        //	id	id	
        public Guid uuid { get; set; }
        //	name
        public String name { get; set; }
        //	group_access
        public Int32? group_access { get; set; }
        //	other_access
        public Int32? other_access { get; set; }
        //	bundled
        public Boolean bundled { get; set; }
        //	description
        public String description { get; set; }
        //	folderPath
        public String folderPath { get; set; }
        //	testmode
        public Boolean testmode { get; set; }
        //	suspend_start_time_utc
        public DateTime? suspend_start_time_utc { get; set; }
        //	suspend_minutes
        public Int32? suspend_minutes { get; set; }
        //	pool_id
        public Int32? pool_id { get; set; }
        //	auto_resolution
        public Boolean auto_resolution { get; set; }
        //	use_time_zone
        public Boolean use_time_zone { get; set; }
        //	time_zone
        public String time_zone { get; set; }
        //	DST
        public Boolean DST { get; set; }
        //	rerun_if_cancelled
        public Boolean rerun_if_cancelled { get; set; }
        //	sla_root_cause
        public Int32? sla_root_cause { get; set; }
        //	fire_group_alert_always
        public Boolean fire_group_alert_always { get; set; }
        //	fire_once_every
        public Int32? fire_once_every { get; set; }
        //	recheck_interval
        public Int32? recheck_interval { get; set; }
        //	priority
        public Int32? priority { get; set; }
        //	custom_priority_text
        public String custom_priority_text { get; set; }
        //	trace_flag
        public Int32 trace_flag { get; set; }
        //	post_relator_uuid
        public Guid? post_relator_uuid { get; set; }
        //	post_relator_every
        public Int32? post_relator_every { get; set; }
        //	post_relator_for
        public Int32? post_relator_for { get; set; }
        //	post_relator_broken_node_only
        public Boolean post_relator_broken_node_only { get; set; }
        //	not_run_rules_on_inaccessible_node
        public Boolean not_run_rules_on_inaccessible_node { get; set; }
        //	run_prereq_rule_on_custom_node
        public String run_prereq_rule_on_custom_node { get; set; }
        //	fire_event_on_prereq_rule
        public Boolean fire_event_on_prereq_rule { get; set; }
        //	prereq_rule_sla_status
        public Boolean? prereq_rule_sla_status { get; set; }
        //	prereq_rule_sla_instance
        public String prereq_rule_sla_instance { get; set; }
        //	category
        public String category { get; set; }
        //	subcategory
        public String subcategory { get; set; }
        //	timeout
        public Int32? timeout { get; set; }
        //	RowVersion
        public Byte[] RowVersion { get; set; }
        //child table(s)
        public virtual ICollection<OmegaRelatorRuleTable> omegarelatorrules { get; set; }
        /// <summary>
        /// The rule, monitoring group, alert, escalation and notification types each carry a parent
        /// property of this type, which pairs with these collections.
        /// </summary>
        public virtual ICollection<OmegaRelatorMGroupTable> omegarelatormgroups { get; set; }
        public virtual ICollection<OmegaRelatorAlertTable> omegarelatoralerts { get; set; }
        public virtual ICollection<OmegaRelatorEscalationTable> omegarelatorescalations { get; set; }
        public virtual ICollection<OmegaRelatorNotificationTable> omegarelatornotifications { get; set; }
        public virtual ICollection<OmegaRelatorScheduleTable> omegarelatorschedules { get; set; }
        public virtual ICollection<OmegaRelatorScheduleExcludeTable> omegarelatorscheduleexcludes { get; set; }

        /// <summary>
        /// The list order is fixed by the code, not by the data. Rules come first, then monitoring
        /// groups, alerts, escalations, notifications, schedules and schedule excludes, each in its
        /// collection's enumeration order. For example, two rules and one alert give [rule1, rule2,
        /// alert1]. Reordering these blocks, or the items inside a collection, reorders the list
        /// handed to the helper.
        /// </summary>
        public String calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            // Each null collection is skipped, so a relator whose collections are all null or
            // empty still yields an empty list.
            if(omegarelatorrules != null)
            {
                foreach (OmegaRelatorRuleTable child in omegarelatorrules)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            if (omegarelatormgroups != null)
            {
                foreach (OmegaRelatorMGroupTable child in omegarelatormgroups)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            if (omegarelatoralerts != null)
            {
                foreach (OmegaRelatorAlertTable child in omegarelatoralerts)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            if (omegarelatorescalations != null)
            {
                foreach (OmegaRelatorEscalationTable child in omegarelatorescalations)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            if (omegarelatornotifications != null)
            {
                foreach (OmegaRelatorNotificationTable child in omegarelatornotifications)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            if (omegarelatorschedules != null)
            {
                foreach (OmegaRelatorScheduleTable child in omegarelatorschedules)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            if (omegarelatorscheduleexcludes != null)
            {
                foreach (OmegaRelatorScheduleExcludeTable child in omegarelatorscheduleexcludes)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            // The helper always gets a list here, even an empty one, whereas the child tables pass
            // null.
            return calculateCheckSumHelper(childCheckSums);
        }
        /// <summary>
        /// Protected and virtual, so a derived relator can change how its own fields and the
        /// gathered child checksums are combined while calculateCheckSum keeps walking the
        /// collections.
        /// </summary>
        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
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
        /// Name alone identifies a relator; a new array is returned on each call.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            List<String> keys = new List<string>();
            keys.Add("name");
            return keys.ToArray();
        }

        /// <summary>
        /// Created inline so the header exists from construction, in line with
        /// StandardHeaderSupported returning true.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();
    }
}
