/*
 * A serializable request body with an optional uuid, a machine string and a context_names string.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using DrareVel;

namespace ATMWebApiData
{
[Serializable]
[DataContract]
public class OmegaConnectedDeviceReq
{
    [DataMember]
    public Guid? uuid { get; set; }
    [DataMember]
    public string machine { get; set; }
    [DataMember]
    public string context_names { get; set; }
}
}
