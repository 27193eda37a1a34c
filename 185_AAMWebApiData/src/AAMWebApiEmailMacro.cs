/*
 * Defines an email macro as a DataContract object derived from OmegaDbObject, whose ItemList holds
 * one entry per address and whose other strings and flags name a query, server, database, logon
 * and connection options. Only members marked DataMember are written by DataContractSerializer.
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
    public class AAMWebApiEmailMacro : OmegaDbObject
    {
        [DataMember]
        public int option { get; set; }
        /// <summary>
        /// DataContractSerializer does not run initializers when reading, so input without ItemList
        /// leaves this property null rather than an empty list.
        /// </summary>
        [DataMember]
        public List<AAMWebApiEmailMacroEntity> ItemList { get; set; } = new List<AAMWebApiEmailMacroEntity>();
        [DataMember]
        public string ps { get; set; }

        [DataMember]
        public string Query { get; set; }
        [DataMember]
        public bool bStoredProcedure { get; set; }
        [DataMember]
        public string SqlServer { get; set; }
        [DataMember]
        public string Database { get; set; }
        [DataMember]
        public string SqlLogon { get; set; }
        [DataMember]
        public string SqlPassword { get; set; }

        [DataMember]
        public bool TrustServerCertificate { get; set; }

        [DataMember]
        public bool Encrypt { get; set; }
    }
    
    [Serializable]
    [DataContract]
    public class AAMWebApiEmailMacroEntity
    {
        [DataMember]
        public string EmailAddress { get; set; }
        [DataMember]
        public int importance { get; set; }
        [DataMember]
        public int option { get; set; }
        /// <summary>
        /// value_1 and value_2 are nullable, so null means unset and is kept apart from 0.
        /// </summary>
        [DataMember]
        public System.Nullable<int> value_1 { get; set; }
        [DataMember]
        public System.Nullable<int> value_2 { get; set; }
        [DataMember]
        public Use_Time_Range UseTimeRange { get; set; }
    }
}
