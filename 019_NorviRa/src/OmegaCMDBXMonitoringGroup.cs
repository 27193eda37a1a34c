/*
 * Data contract for a monitoring group that extends OmegaDbObject. It holds a SQL query with a
 * dynamic flag, node-name matching options and string and nullable-int filters. It also holds
 * explicit lists of nodes to include and to exclude.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DrareVel;
using BrireVia;

namespace NorviRa
{
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXMonitoringGroup : OmegaDbObject
    {
        [DataMember] public string sql_query { get; set; }
        [DataMember] public bool dynamic { get; set; }
        [DataMember] public int node_name_type { get; set; }
        [DataMember] public string node_name { get; set; }
        /// <summary>
        /// Nullable ints here and on tier, monitor_level, installed and hosting let an unset filter
        /// stay null, which differs from a real zero.
        /// </summary>
        [DataMember] public int? node_name_if_condition { get; set; }
        [DataMember] public bool node_name_match_case { get; set; }
        [DataMember] public bool node_name_match_whole_word { get; set; }
        [DataMember] public string toolset { get; set; }
        [DataMember] public string node_type { get; set; }
        [DataMember] public string location { get; set; }
        [DataMember] public string contact { get; set; }
        [DataMember] public string tag { get; set; }
        [DataMember] public string application { get; set; }
        [DataMember] public string role { get; set; }
        [DataMember] public int? tier { get; set; }
        [DataMember] public int? monitor_level { get; set; }
        [DataMember] public int? installed { get; set; }
        [DataMember] public int? hosting { get; set; }
        [DataMember] public bool exclude_ignored { get; set; }
        [DataMember] public bool critical_only { get; set; }
        /// <summary>
        /// Both node lists start empty when the object is built with new, so code can add to them
        /// without a null check; a deserializer that skips constructors does not run these
        /// initializers.
        /// </summary>
        [DataMember] public List<string> nodes { get; set; } = new List<string>();
        [DataMember] public List<string> exclude_nodes { get; set; } = new List<string>();
    }
}
