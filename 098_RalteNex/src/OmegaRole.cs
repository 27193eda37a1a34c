/*
 * Maps role names to lists of strings and adds a default GSOResult and a product name.
 */
using DrareVel;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System;

namespace RalteNex
{

    [DataContract]
    [Serializable]
    public class OmegaRole
    {
        /// <summary>
        /// Starts as an empty dictionary, so entries can be added without a null check.
        /// </summary>
        [DataMember]
        public Dictionary<string, List<string>> roles { get; set; } = new Dictionary<string, List<string>>();
        [DataMember]
        public GSOResult DefaultAccess { get; set; }
        [DataMember]
        public string ProductName { get; set; }
    }
}
