/*
 * Plain serializable records for tasks: a scheduled task, one execution instance, a
 * machine/relator/rule cross-reference, and saved per-rule state. They hold no logic; nullable
 * members stay null when absent, while plain members read their defaults (0, false,
 * DateTime.MinValue).
 */
using System;
using System.Runtime.Serialization;

using DrareVel;

namespace TelbeTia
{
    [Serializable]
    [DataContract]
    public class OmegaWebApiTask
    {
        [DataMember]
        public Guid uuid { get; set; }
        [DataMember]
        public string relator { get; set; }
        [DataMember]
        public string machine { get; set; }
        [DataMember]
        public string machines_of_workflow { get; set; }
        [DataMember]
        public int? status { get; set; }
        [DataMember]
        public string submitter { get; set; }
        [DataMember]
        public string engine { get; set; }
        [DataMember]
        public DateTime? LastRunTime { get; set; }
        [DataMember]
        public DateTime? NextRunTime { get; set; }
        /// <summary>
        /// state is a plain int and reads 0 when absent, unlike the nullable status above it.
        /// </summary>
        [DataMember]
        public int state { get; set; }
        [DataMember]
        public string suspended { get; set; }
    }

    /// <summary>
    /// Has [DataMember] marks but no [DataContract], so DataContractSerializer treats it as a plain
    /// type and uses its public properties whatever the marks say.
    /// </summary>
    public class OmegaWebApiInstance
    {
        [DataMember]
        public Guid uuid { get; set; }
        [DataMember]
        public string submitter { get; set; }
        [DataMember]
        public string engine { get; set; }
        [DataMember]
        public int? status { get; set; }
        [DataMember]
        public DateTime? ExecutionTime { get; set; }
        [DataMember]
        public int adhoc { get; set; }
        [DataMember]
        public int? job_number { get; set; }
        [DataMember]
        public int? pool_id { get; set; }
        [DataMember]
        public bool? waterfall { get; set; }
    }

    [Serializable]
    [DataContract]
    public class OmegaWebApiTaskXref
    {
        [DataMember]
        public string machine { get; set; }
        [DataMember]
        public string relator { get; set; }
        [DataMember]
        public string rule { get; set; }
        [DataMember]
        public string toolset { get; set; }
        [DataMember]
        public DateTime? last_run_time { get; set; }
    }

    [Serializable]
    [DataContract]
    public class OmegaWebApiTaskState
    {

        [DataMember]
        public string rule { get; set; }
        [DataMember]
        public int seq { get; set; }
        [DataMember]
        public string json { get; set; }

        /// <summary>
        /// Plain DateTime, so an absent value gives DateTime.MinValue rather than null, unlike the
        /// nullable run times on OmegaWebApiTask.
        /// </summary>
        [DataMember]
        public DateTime lastruntime { get; set; }

        [DataMember]
        public bool bSaved { get; set; }
    }
}
