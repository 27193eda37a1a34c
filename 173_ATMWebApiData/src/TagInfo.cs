/*
 * A serializable holder for three tag strings and a description. Each of them is a plain string
 * that may be null.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace ATMWebApiData
{
[Serializable]
[DataContract]
public class TagInfo
{
    [DataMember]
    public string tag_1 { get; set; }
    [DataMember]
    public string tag_2 { get; set; }
    [DataMember]
    public string tag_3 { get; set; }
    [DataMember]
    public string description { get; set; }
}
}
