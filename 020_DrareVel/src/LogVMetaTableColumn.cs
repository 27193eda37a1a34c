using System;
using System.Runtime.Serialization;

namespace DrareVel
{
    /// <summary>A column of a log-view table that a report can filter on: display name, SQL column and value type.</summary>
    [Serializable, DataContract]
    public class LogVMetaTableColumn
    {
        [DataMember] public string name { get; set; }
        [DataMember] public string column_name { get; set; }
        [DataMember] public string type { get; set; }
    }
}
