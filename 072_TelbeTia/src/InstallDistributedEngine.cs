/*
 * Serializable description of an engine to install, carrying its identity, path and account
 * credentials. The two helpers build the effective name and install path, and a non-empty alias
 * overrides or extends both.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace TelbeTia
{
    [DataContract]
    [Serializable]
    public class InstallDistributedEngine
    {
        [DataMember]
        public Guid uuid { get; set; }
        [DataMember]
        public string engine { get; set; }
        [DataMember]
        public string alias { get; set; }
        [DataMember]
        public string path { get; set; }
        [DataMember]
        public string account { get; set; }
        [DataMember]
        public string password { get; set; }

        /// <summary>
        /// Falls back to engine when alias is null or empty. Otherwise the alias wins.
        /// </summary>
        public string GetEngineName() {
            if (String.IsNullOrEmpty(alias))
                return engine;
            return alias;
        }

        /// <summary>
        /// For example, path "C:\x" with alias "b" gives "C:\x@b". A null or empty alias returns
        /// path unchanged.
        /// </summary>
        public string GetInstallPath()
        {
            if (String.IsNullOrEmpty(alias))
                return path;
            return path + "@" + alias;
        }
    }
}
