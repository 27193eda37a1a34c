/*
 * Defines a monitoring group as an OmegaDbObject with a sql_query, a nodes list and an
 * exclude_nodes list. Both lists start empty, but DataContractSerializer skips initializers, so a
 * list missing from the data reads back as null.
 */
using DrareVel;
using BrireVia;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace AAMWebApiData
{
    [Serializable]
    [DataContract]
    public class AAMWebApiMonitoringGroup : OmegaDbObject
    {
        [DataMember]
        public string sql_query { get; set; }
        [DataMember]
        public List<string> nodes { get; set; } = new List<string>();
        [DataMember]
        public List<string> exclude_nodes { get; set; } = new List<string>();
    }
}
