using System;
using System.Runtime.Serialization;

namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting an Active Directory user
    /// </summary>
    public class OmegaADUser {
        [DataMember]
        public string samAccountName { get; set; }
        [DataMember]
        public string userPrincipalName { get; set; }
    }
}
