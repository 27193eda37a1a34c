/*
 * Data contracts for a workflow definition. OmegaWorkflow extends OmegaDbObject with scheduling,
 * limit and audit settings. It holds lists of steps, alerts, escalations, notifications, schedules
 * and schedule exclusions. The only logic is OmegaWorkflowStep.IsGoto, which classifies an int as
 * either a jump target or one of four reserved values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BrireVia;

namespace TelbeTia
{
	[Serializable()]
	[DataContract()]
	public class OmegaWorkflowStep
	{
		[DataMember]
		public int step { get; set; }

		[DataMember]
		public string rule { get; set; }

		/// <summary>
		/// Returns false for -1, 0, 9998 and 9999 and true for every other value, including other
		/// negatives such as -2 and numbers above 9999. For example, IsGoto(3) is true and
		/// IsGoto(9998) is false.
		/// </summary>
		public static bool IsGoto(int number)
		{
			switch (number)
			{
				case -1:
				case 0:
					return false;

				// terminated step
				case 9998:
				case 9999:
					return false;

				default:
					return true;
			}
		}

		[DataMember]
		public string assembly_prefix { get; set; }

		[DataMember]
		public string parameters { get; set; }

		[DataMember]
		public string mgroup { get; set; }

		[DataMember]
		public bool one_up_all_up { get; set; }

		/// <summary>
		/// Nullable members in a step keep "not given" distinct from 0 or false; set_as_success is
		/// a three-state bool for that reason.
		/// </summary>
		[DataMember]
		public int? success_ratio { get; set; }

		[DataMember]
		public int run_action_option { get; set; }

		[DataMember]
		public bool? set_as_success { get; set; }

		[DataMember]
		public int? pause_before_action { get; set; }

		[DataMember]
		public string action { get; set; }

		[DataMember]
		public int do_when_success { get; set; }

		[DataMember]
		public int do_when_fail { get; set; }

		[DataMember]
		public bool create_os_snapshot { get; set; }

		[DataMember]
		public bool ignore_snapshot_failure { get; set; }

		[DataMember]
		public bool stop_vm_after { get; set; }

		[DataMember]
		public bool use_windows_shutdown { get; set; }

		[DataMember]
		public bool rdp_after_update { get; set; }

		[DataMember]
		public bool stop_only_if_updated { get; set; }

		[DataMember]
		public OS_Update_Method os_method { get; set; }

		[DataMember]
		public bool install_ps_module { get; set; }

		[DataMember]
		public string use_ps_module { get; set; }
	}

	/// <summary>
	/// Alert and notification have identical members but stay separate types, so each serializes
	/// under its own data-contract name and the two cannot be swapped in serialized data.
	/// </summary>
	[Serializable()]
	[DataContract()]
	public class OmegaWorkflowAlert
	{
		[DataMember]
		public string alert { get; set; }

		[DataMember]
		public string param_1 { get; set; }

		[DataMember]
		public string param_2 { get; set; }
	}

	[Serializable()]
	[DataContract()]
	public class OmegaWorkflowEscalation
	{
		[DataMember]
		public string alert { get; set; }

		[DataMember]
		public string param_1 { get; set; }

		[DataMember]
		public string param_2 { get; set; }

		/// <summary>
		/// fire_after_minutes defaults to 0 when absent, while repeat_every_minutes can be null to
		/// mean no value was given.
		/// </summary>
		[DataMember]
		public int fire_after_minutes { get; set; }

		[DataMember]
		public int? repeat_every_minutes { get; set; }
	}

	[Serializable()]
	[DataContract()]
	public class OmegaWorkflowNotification
	{
		[DataMember]
		public string alert { get; set; }

		[DataMember]
		public string param_1 { get; set; }

		[DataMember]
		public string param_2 { get; set; }
	}

	[Serializable()]
	[DataContract()]
	public class OmegaWorkflow : OmegaDbObject
	{
		[DataMember]
		public string engine { get; set; }

		[DataMember]
		public string console_comment { get; set; }

		[DataMember]
		public string url { get; set; }

		[DataMember]
		public string runbook { get; set; }

		[DataMember]
		public string application { get; set; }

		/// <summary>
		/// Both suspend values are nullable and nothing here requires them to be set together.
		/// </summary>
		[DataMember]
		public DateTime? suspend_start_time_utc { get; set; }

		[DataMember]
		public int? suspend_minutes { get; set; }

		[DataMember]
		public int? priority { get; set; }

		[DataMember]
		public string custom_priority_text { get; set; }

		/// <summary>
		/// Name kept as it stands; renaming it would change the data-member name used in serialized
		/// data.
		/// </summary>
		[DataMember]
		public int max_repition { get; set; }

		[DataMember]
		public int max_step_execution { get; set; }

		[DataMember]
		public int max_quiet_time { get; set; }

		[DataMember]
		public int step_timeout { get; set; }

		[DataMember]
		public int timeout { get; set; }

		[DataMember]
		public int trace_flag { get; set; }

		[DataMember]
		public string time_zone { get; set; }

		[DataMember]
		public bool DST { get; set; }

		[DataMember]
		public bool rerun_if_cancelled { get; set; }

		[DataMember]
		public bool? final_status_one_up_all_up { get; set; }

		[DataMember]
		public string PS { get; set; }

		[DataMember]
		public string run_use_mgroups { get; set; }

		[DataMember]
		public bool no_audit_database { get; set; }

		[DataMember]
		public string associate_node { get; set; }

		[DataMember]
		public bool save_sla { get; set; }

		[DataMember]
		public string category { get; set; }

		[DataMember]
		public string subcategory { get; set; }

		/// <summary>
		/// None of these lists is initialised, so each may be null on a new or deserialized
		/// workflow and needs a check before use.
		/// </summary>
		[DataMember]
		public List<OmegaWorkflowStep> steps { get; set; }

		[DataMember]
		public List<OmegaWorkflowAlert> alerts { get; set; }

		[DataMember]
		public List<OmegaWorkflowEscalation> escalations { get; set; }

		[DataMember]
		public List<OmegaWorkflowNotification> notifications { get; set; }

		[DataMember]
		public List<OmegaRelatorSchedule> schedules { get; set; }

		[DataMember]
		public List<OmegaRelatorScheduleExclude> scheduleexcludes { get; set; }
	}
}
