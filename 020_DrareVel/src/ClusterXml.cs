/*
 * Maps a cluster XML document for XmlSerializer: a CLUSTER root holds an ENGINES list of ENGINE
 * elements, and each ENGINE is read into a ClusterEngineInfo. ClusterEngineInfo also offers a
 * property-by-property copy, a property-by-property equality test and a choice of host string to
 * connect to.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

namespace DrareVel {
    /// <summary>
    /// Xml data used by search cluster
    /// Whole file - cluster.xml
    /// </summary>
    [XmlRoot("CLUSTER")]
    public class ClusterXml {
        /// <summary>
        /// Each ENGINE child of the ENGINES element becomes one list entry.
        /// </summary>
        [XmlArray("ENGINES")]
        [XmlArrayItem("ENGINE")]
        public List<ClusterEngineInfo> engines { get; set; }
    }

    public class ClusterEngineInfo {
        [XmlElement("NAME")]
        public string name { get; set; }

        /// <summary>
        /// The element name is matched exactly as 'CLUSETR', so a file must use that spelling for
        /// cluster to be filled.
        /// </summary>
        [XmlElement("CLUSETR")]
        public string cluster { get; set; }

        /// <summary>
        /// Numeric elements must hold text that parses as int, or deserialization fails.
        /// </summary>
        [XmlElement("WEIGHT")]
        public int weight { get; set; }

        [XmlElement("IPADDRESS")]
        public string ip_address { get; set; }

        [XmlElement("STATUS")]
        public int status { get; set; }

        [XmlElement("FQDN")]
        public string fqdn { get; set; }

        [XmlElement("HOME_PATH")]
        public string home_path { get; set; }

        [XmlElement("NETBIOS")]
        public string netbios { get; set; }
        
        [XmlElement("SHARE")]
        public string share { get; set; }

        [XmlElement("AAM_HOME_PATH")]
        public string aam_home_path { get; set; }
        
        [XmlElement("AAM_SHARE")]
        public string aam_share { get; set; }

        [XmlElement("AOF_HOME_PATH")]
        public string aof_home_path { get; set; }
        
        [XmlElement("AOF_SHARE")]
        public string aof_share { get; set; }

        [XmlElement("PORT")]
        public int port { get; set; }

        [XmlElement("VERSION")]
        public string version { get; set; }

        [XmlElement("LOCATION")]
        public string location { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances.
        /// </summary>
        public ClusterEngineInfo() { 
        }
        /// <summary>
        /// Copies all sixteen properties one by one. A property added to the class must also be
        /// added here and in IsEqual to keep copies and comparisons complete. A null engine throws
        /// NullReferenceException.
        /// </summary>
        public ClusterEngineInfo(ClusterEngineInfo engine) {
            this.name = engine.name;
            this.cluster = engine.cluster;
            this.weight = engine.weight;
            this.ip_address = engine.ip_address;
            this.fqdn = engine.fqdn;
            this.home_path = engine.home_path;
            this.netbios = engine.netbios;
            this.share = engine.share;
            this.aam_home_path = engine.aam_home_path;
            this.aam_share = engine.aam_share;
            this.aof_home_path = engine.aof_home_path;
            this.aof_share = engine.aof_share;
            this.port = engine.port;
            this.version = engine.version;
            this.location = engine.location;
            this.status = engine.status;
        }
        /// <summary>
        /// Compares the same sixteen properties and returns false at the first difference. Strings
        /// use ordinal, case-sensitive equality, and two nulls count as equal.
        /// </summary>
        public bool IsEqual(ClusterEngineInfo engine) {
            if (this.name != engine.name) {
                return false;
            }
            if (this.cluster != engine.cluster) {
                return false;
            }
            if (this.weight != engine.weight) {
                return false;
            }
            if (this.ip_address != engine.ip_address) {
                return false;
            }
            if (this.fqdn != engine.fqdn) {
                return false;
            }
            if (this.home_path != engine.home_path) {
                return false;
            }
            if (this.netbios != engine.netbios) {
                return false;
            }
            if (this.share != engine.share) {
                return false;
            }
            if (this.aam_home_path != engine.aam_home_path) {
                return false;
            }
            if (this.aam_share != engine.aam_share) {
                return false;
            }
            if (this.aof_home_path != engine.aof_home_path) {
                return false;
            }
            if (this.aof_share != engine.aof_share) {
                return false;
            }
            if (this.port != engine.port) {
                return false;
            }
            if (this.version != engine.version) {
                return false;
            }
            if (this.location != engine.location) {
                return false;
            }
            if (this.status != engine.status) {
                return false;
            }          
            return true;
        }
        /// <summary>
        /// Returns the first non-empty value of fqdn (only when bUseFQDN is true), ip_address and
        /// netbios, and otherwise name, even if name is empty. E.g. with bUseFQDN true, fqdn empty
        /// and ip_address set, the address is returned.
        /// </summary>
        public string UseIPAddress(bool bUseFQDN) {
            if (bUseFQDN && !string.IsNullOrEmpty(this.fqdn)) {
                return this.fqdn;
            }
            if (!string.IsNullOrEmpty(this.ip_address)) {
                return this.ip_address;
            }
            if (!string.IsNullOrEmpty(this.netbios)) {
                return this.netbios;
            }
            return this.name;            
        }
    }
}
