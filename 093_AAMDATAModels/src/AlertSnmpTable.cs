/*
 * Extends the alert row with trap settings: a message, the manager address, the version, the
 * enterprise OID and specific code, community, user and two stored passwords. The authentication
 * and encryption choices are held as integers.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertSnmpTable : AlertTable
    {
        public string TrapMessage { get; set; }
        public string SnmpManagerIpAddress { get; set; }
        public int SnmpVersion { get; set; }
        public string EnterpriseOid { get; set; }
        public int EnterpriseSpecific { get; set; }
        public string Community { get; set; }
        public string SnmpUser { get; set; }
        public string SnmpAuthPassword { get; set; }    // encrypted
        public string SnmpEncryptPassword { get; set; } // encrypted
        public int AuthenticationProtocol { get; set; }
        public int EncryptionAlgorithm { get; set; }

        /// <summary>
        /// Receives the empty list that AlertTable.calculateCheckSum creates.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
