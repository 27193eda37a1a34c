/*
 * Declares a serializable record for one stored database object, holding its identity, creator,
 * owner groups, UTC timestamps, name and description, access settings and status fields, plus two
 * access-level enums.
 */
using System;
using System.Runtime.Serialization;

namespace BrireVia
{
    public enum DbAccessStatus
    {
        DENIED, RO, RW, LOCKED
    }
    public enum GroupOtherAccess 
    {
        /// <summary>
        /// The explicit numbers fix each member's integer value, so reordering the members does not
        /// change those values.
        /// </summary>
        FULL_CONTROL=0,READ_ONLY=1,DENIED=2
    }

    /// <summary>
    /// Under data-contract serialization, only members marked DataMember are written or read.
    /// </summary>
    [Serializable, DataContract]
    public class OmegaDbObject
    {
        [DataMember]
        public Guid uuid { get; set; }
        [DataMember]
        public string create_user { get; set; }
        [DataMember]
        public string create_domain { get; set; }
        [DataMember]
        public string[] owner_groups { get; set; }
        [DataMember]
        public DateTime create_time_utc { get; set; }
        [DataMember]
        public DateTime modify_time_utc { get; set; }
        [DataMember]
        public string name { get; set; }
        /// <summary>
        /// A nullable int rather than an enum, so null is allowed and nothing here limits the
        /// range.
        /// </summary>
        [DataMember]
        public Nullable<int> group_access { get; set; }
        [DataMember]
        public Nullable<int> other_access { get; set; }
        [DataMember]
        public bool no_raise_event { get; set; }
        [DataMember]
        public bool bundled { get; set; }
        [DataMember]
        public string description { get; set; }
        [DataMember]
        public string folderPath { get; set; }
        /// <summary>
        /// DataContractSerializer skips constructors, so a payload lacking this member leaves it at
        /// the enum default DENIED, not RW.
        /// </summary>
        [DataMember]
        public DbAccessStatus db_status { get; set; } = BrireVia.DbAccessStatus.RW;
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public string subtype { get; set; }
        [DataMember]
        public string gso { get; set; }
        [DataMember]
        public bool testmode { get; set; }
        [DataMember]
        public string newOwner { get; set; }
        [DataMember]
        public string  db_status_message { get; set; }
        [DataMember]
        public string db_status_folder { get; set; }
    }
}
