/*
 * Defines a policy record with its parameter rows, a performance-value record with its daily
 * summaries, and a watermark record tied to a policy by POLICY_UUID. PolicyTable and
 * PerfValueTable fold their children into their own checksum: each child's calculateCheckSum
 * result is collected into a list, which is then passed with the parent to
 * RalriTor.Helper.Utilities.calculateCheckSum. The child types use the one-argument overload and
 * do not take part in the COPIA_Object contract. PolicyTable is the only type here that reports
 * standard-header support, and PolicyTable and WaterMarkTable each declare one unique key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Cryptography;
using RalriTor.Helper;

namespace NorveNex.Models
{
    public class PolicyTable : RalriTor.COPIA_Object
    {
        public Guid uuid { get; set; }
        public String name { get; set; }
        public Guid logic_uuid { get; set; }
        /// <summary>
        /// Plain int paired with past_unit, so both always hold a value and default to zero when
        /// unset.
        /// </summary>
        public int ignore_past { get; set; }
        public int past_unit { get; set; }
        public String repository { get; set; }
        public Nullable<int> threshold { get; set; }
        public Nullable<int> work_hour_threshold { get; set; }
        public Nullable<int> off_hour_threshold { get; set; }
        public bool use_past_average { get; set; }
        public String instances { get; set; }
        public Nullable<int> instance_condition { get; set; }
        public bool instance_match_case { get; set; }
        public bool instance_match_whole_word { get; set; }
        public bool save_all_instance { get; set; }
        public String monitoring_groups { get; set; }
        public Nullable<int> group_access { get; set; }
        public Nullable<int> other_access { get; set; }
        public bool bundled { get; set; }
        public String description { get; set; }
        public String folderPath { get; set; }
        public String console_comment { get; set; }
        public bool save_to_apu { get; set; }
        public String data_store { get; set; }
        public bool logeach { get; set; }
        public Nullable<int> logeach_after { get; set; }
        public bool check_occurrence { get; set; }
        public Nullable<int> occurrence { get; set; }
        public Nullable<int> reset_after { get; set; }
        public Nullable<int> ignore_same_event_lookback { get; set; }
        public String url { get; set; }
        public String runbook { get; set; }
        public String application { get; set; }
        public String calendar { get; set; }
        public String start_time { get; set; }
        public Nullable<int> repeat_every { get; set; }
        public int repeat_every_unit { get; set; }
        public String repeat_until { get; set; }
        public String alert { get; set; }
        public bool testmode { get; set; }
        public int trace_flag { get; set; }
        public String servicenow_extra { get; set; }
        public String category { get; set; }
        public String subcategory { get; set; }
        /// <summary>
        /// Byte array set from outside; nothing in this class reads or changes it.
        /// </summary>
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Initialized at construction, so a new policy always has a non-null header object.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();
        /// <summary>
        /// Null and empty are both allowed; calculateCheckSum treats either as having no children.
        /// </summary>
        public virtual ICollection<PolicyParamTable> policyparams { get; set; }

        /// <summary>
        /// Child sums are added in the collection's own enumeration order; for example, two
        /// parameters p1 and p2 give the list [sum(p1), sum(p2)], and a null collection gives an
        /// empty list, the same as an empty one.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            if (policyparams != null)
            {
                foreach (PolicyParamTable v in policyparams)
                {
                    childCheckSums.Add(v.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// Virtual, so a subclass can change how the parent and child sums are combined.
        /// </summary>
        protected virtual string calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }

        public bool UseBigIntId()
        {
            return false;
        }

        /// <summary>
        /// The only true answer among the types here, matching the record_header property this
        /// class carries.
        /// </summary>
        public bool StandardHeaderSupported()
        {
            return true;
        }

        public bool LockSupported()
        {
            return false;
        }

        /// <summary>
        /// Names the name property as the single unique key, so the array always has exactly one
        /// entry.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<string>() {
                    "name"
            };
            return uniqueKeys.ToArray();
        }

    }

    /// <summary>
    /// A child row of PolicyTable, linked both by mother_uuid and by the parent navigation
    /// property; nothing here keeps the two in step.
    /// </summary>
    public class PolicyParamTable
    {
        public System.Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public string value { get; set; }
        public virtual PolicyTable parent { get; set; }

        /// <summary>
        /// Uses the one-argument overload, so a parameter's sum covers only itself and passes no
        /// child list.
        /// </summary>
        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this);
        }
    }

    /// <summary>
    /// Identified by machine, object, counter and instance strings, and owns a collection of daily
    /// summaries that feed its checksum.
    /// </summary>
    public class PerfValueTable : RalriTor.COPIA_Object
    {
        public System.Guid uuid { get; set; }
        public String machine { get; set; }
        public String perf_object { get; set; }
        public String perf_counter { get; set; }
        public String perf_instance { get; set; }
        public virtual ICollection<PerfDayValueTable> perfdayvalues { get; set; }

        /// <summary>
        /// Same pattern as PolicyTable: each day value's sum is added in enumeration order, and a
        /// null collection leaves the list empty.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            if (perfdayvalues != null)
            {
                foreach (PerfDayValueTable v in perfdayvalues)
                {
                    childCheckSums.Add(v.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual string calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }

        public bool UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        /// <summary>
        /// Returns an empty array; unlike PolicyTable, no unique key is declared here.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<string>();
            return uniqueKeys.ToArray();
        }
    }

    /// <summary>
    /// One summary per date, with overall, work-hour and off-hour blocks that each hold a count and
    /// four double statistics; no code here keeps the three blocks consistent with one another.
    /// </summary>
    public class PerfDayValueTable
    {
        public System.Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public System.DateTime date_utc { get; set; }
        public int total { get; set; }
        public double averval { get; set; }
        public double maxval { get; set; }
        public double minval { get; set; }
        public double lastval { get; set; }
        public int workhours_total { get; set; }
        public double workhours_averval { get; set; }
        public double workhours_maxval { get; set; }
        public double workhours_minval { get; set; }
        public double workhours_lastval { get; set; }
        public int offhours_total { get; set; }
        public double offhours_averval { get; set; }
        public double offhours_maxval { get; set; }
        public double offhours_minval { get; set; }
        public double offhours_lastval { get; set; }
        /// <summary>
        /// Non-nullable, like date_utc, so it always holds a value even when never set.
        /// </summary>
        public System.DateTime last_data_point_utc { get; set; }
        public virtual PerfValueTable parent { get; set; }

        /// <summary>
        /// Sums only this object, with no children, through the one-argument overload.
        /// </summary>
        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this);
        }
    }

    /// <summary>
    /// Ties a single last_data_point string to one policy through POLICY_UUID.
    /// </summary>
    public class WaterMarkTable : RalriTor.COPIA_Object
    {
        public System.Guid uuid { get; set; }
        public Guid POLICY_UUID { get; set; }
        public string last_data_point { get; set; }

        /// <summary>
        /// Has no child collection and no virtual helper, so the checksum goes straight to the
        /// one-argument overload and offers no override point.
        /// </summary>
        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this);
        }

        public bool UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        /// <summary>
        /// Names POLICY_UUID as the unique key, so each policy maps to at most one watermark
        /// wherever these keys are enforced.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<string>() {
                    "POLICY_UUID"
            };
            return uniqueKeys.ToArray();
        }
    }
}
