using System;
using System.Runtime.Serialization;

namespace JalteDor
{
    // Summary:
    //     class OmegaDbObject
    [Serializable]
    [DataContract]
    public class OmegaDbObject
    {
        // Summary:
        //     Constructor
        public OmegaDbObject()
        {
        }

        // Summary:
        //     Db Object attributes
        [DataMember]
        public Guid uuid { get; set; }
        //
        // Summary:
        //     Creation time (UTC) of this object
        [DataMember]
        public DateTime create_time_utc { get; set; }
        //
        // Summary:
        //     Last modification time (UTC) of this object
        [DataMember]
        public DateTime modify_time_utc { get; set; }
        //
        // Summary:
        //     name of DB Object
        [DataMember]
        public string name { get; set; }
        //
        // Summary:
        //     description of DB Object
        [DataMember]
        public string description { get; set; }
        //
        // Summary:
        //     folder path. i.e., Location/Data Center 1/Cluster/ESX
        [DataMember]
        public string folderPath { get; set; }
        //
        // Summary:
        //     DB Object Type
        [DataMember]
        public string type { get; set; }
        //
        // Summary:
        //     Sub type is a special marker than can be assigned by the monitoring agent
        [DataMember]
        public string subtype { get; set; }
        //
        // Summary:
        //     don't mess up with production data if true
        [DataMember]
        public bool testmode { get; set; }
        //
        // Summary:
        //     generic setting option
        [DataMember]
        public string gso { get; set; }
        //
        // Summary:
        //     A small field from DB object to communicate extra message between DBMONITOR
        //     and Agents
        [DataMember]
        public string db_status_message { get; set; }
        //
        // Summary:
        //     Access status of the DB object
        [DataMember]
        public DbAccessStatus db_status { get; set; } = DbAccessStatus.RW;
    }
}
