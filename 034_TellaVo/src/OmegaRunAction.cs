/*
 * Serializable data contracts for running an action. OmegaAction is a named list of OmegaOneAction
 * steps, each with a type, a JSON payload and an optional sleep value. OmegaRunAction binds one
 * action to a target node under a uuid, together with workflow, comment, link, runbook,
 * application and recipient macro data. Its only behaviour is building a per-run log file name.
 */
using NorviRa;
using BrireVia;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TellaVo
{
    [Serializable, DataContract]
    public class OmegaOneAction
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public string json { get; set; }
        [DataMember]
        public int? sleep { get; set; }
    }

    [Serializable, DataContract]
    public class OmegaAction
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public List<OmegaOneAction> actions { get; set; }
    }

    [Serializable, DataContract]
    public class OmegaRunAction
    {
        [DataMember]
        public Guid uuid { get; set; }
        [DataMember]
        public string workflow { get; set; }
        [DataMember]
        public string console_comment { get; set; }
        [DataMember]
        public string url { get; set; }
        [DataMember]
        public string runbook { get; set; }
        [DataMember]
        public string application { get; set; }
        [DataMember]
        public OmegaCMDBXEntity node { get; set; }
        [DataMember]
        public OmegaAction action { get; set; }
        [DataMember]
        public Dictionary<string, List<string>> recipient_macros { get; set; }

        /// <summary>
        /// Both action and node must be set, or reading their names throws. For example, action
        /// "Restart" on node "srv1" gives PELVATRA_OMEGA_ACTION_LOG.Restart.srv1.&lt;uuid&gt;.txt,
        /// with the uuid in the default hyphenated Guid form.
        /// </summary>
        public string GetLogFileName()
        {
            return string.Format("PELVATRA_OMEGA_ACTION_LOG.{0}.{1}.{2}.txt", action.name, node.name, this.uuid);
        }
    }
}
