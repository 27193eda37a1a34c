/*
 * Data contracts describing an import. ImportSelection names an engine and a zip path and lists
 * ImportObject entries. Each entry gives a name, the UTC modify time, and the user, machine and
 * domain of the change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using RalriTor;

namespace RalriTor
{
    [Serializable]
    [DataContract]
    public class ImportObject
    {
        [DataMember]
        public String name { get; set; }

        [DataMember]
        public DateTime modify_time_utc { get; set; }

        [DataMember]
        public String modify_user { get; set; }

        [DataMember]
        public String modify_machine { get; set; }

        [DataMember]
        public String modify_domain { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ImportSelection
    {
        [DataMember]
        public String engine { get; set; }

        [DataMember]
        public String zipPath { get; set; }

        /// <summary>
        /// No initializer, so this stays null until set.
        /// </summary>
        [DataMember]
        public List<ImportObject> objects { get; set; }
    }
}
