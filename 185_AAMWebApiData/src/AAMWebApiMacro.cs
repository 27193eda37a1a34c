/*
 * Stores a macro as an ordered list of text lines on an OmegaDbObject, serialized through
 * DataContract.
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
    public class AAMWebApiMacro : OmegaDbObject
    {
        [DataMember]
        public List<string> lines { get; set; } = new List<string>();
    }
}
