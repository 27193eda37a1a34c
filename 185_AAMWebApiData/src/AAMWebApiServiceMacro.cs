/*
 * Stores a list of services, each a ServiceName and DisplayName pair, on an OmegaDbObject.
 * ServiceList starts empty when constructed, but it is null after DataContract deserialization if
 * the data omits it.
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
    public class AAMWebApiServiceMacro : OmegaDbObject
    {
        [DataMember]
        public List<AAMWebApiServiceMacroEntity> ServiceList { get; set; } = new List<AAMWebApiServiceMacroEntity>();
    }
    
    [Serializable]
    [DataContract]
    public class AAMWebApiServiceMacroEntity
    {
        [DataMember]
        public string ServiceName { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
    }
}
