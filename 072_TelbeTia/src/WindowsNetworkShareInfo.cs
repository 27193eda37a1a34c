/*
 * Carries details of one Windows network share as seven string properties, each marked DataMember
 * so data-contract serializers include it under its property name exactly as written.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TelbeTia
{
    /// <summary>
    /// Every property stays null until it is set.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WindowsNetworkShareInfo
    {
        [DataMember]
        public String name { get; set; }
        [DataMember]
        public String path { get; set; }
        [DataMember]
        public String status { get; set; }
        [DataMember]
        public String sAllowMaximum { get; set; }
        [DataMember]
        public String Description { get; set; }
        [DataMember]
        public String sShareDACL { get; set; }
        [DataMember]
        public String sDirectoryDACL { get; set; }
    }
}
