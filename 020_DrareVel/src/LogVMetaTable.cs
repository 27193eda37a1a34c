using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DrareVel
{
    /// <summary>A log-view table that reports can filter on: its SQL table name and its columns (080 reads them from its meta JSON).</summary>
    [Serializable, DataContract]
    public class LogVMetaTable
    {
        [DataMember] public string table_name { get; set; }
        [DataMember] public List<LogVMetaTableColumn> columns { get; set; }
    }
}
