/*
 * Records one NPS operation event: the common event header plus caller and account identity, NAS
 * addressing and port, client names, request and network policy names, authentication provider and
 * type, result and reason fields, and health and quarantine values. All members are plain settable
 * properties. The checksum passes an empty child list through an overridable helper to
 * RalriTor.Helper.Utilities.calculateCheckSum. The remaining contract members return constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Cryptography;
using RalriTor.Helper;

namespace NorveNex.Models
{
    public class ComplianceNPSOperationTable : RalriTor.COPIA_Object
    {
        public Guid uuid { get; set; }
        public Nullable<Guid> CORE_UUID { get; set; }
        public string MACHINE_VC256 { get; set; }
        public Nullable<DateTime> EVENT_TIME_UTC { get; set; }
        public Nullable<int> EVENT_ID_INT { get; set; }
        public Nullable<int> EVENT_SEVERITY_INT { get; set; }
        public string SOURCE_VC256 { get; set; }
        public string REMARKS_TX1024 { get; set; }
        public string CALLER_USER_NAME_VC256 { get; set; }
        public string CALLER_USER_SID_VC256 { get; set; }
        /// <summary>
        /// Held alongside the name and SID, so the same caller can appear in three forms on one
        /// row.
        /// </summary>
        public string CALLER_CANONICAL_NAME_VC256 { get; set; }
        public string ACCOUNT_NAME_VC256 { get; set; }
        public string ACCOUNT_DOMAIN_VC256 { get; set; }
        public string ACCOUNT_SID_VC256 { get; set; }
        public string CANONICAL_NAME_VC256 { get; set; }
        public string OS_VERSION_VC256 { get; set; }
        public string CALLED_STATION_VC256 { get; set; }
        public string CALLING_STATION_VC256 { get; set; }
        /// <summary>
        /// IPv4 and IPv6 addresses are kept in two separate string fields; either, both or neither
        /// may be set, since nothing here checks them.
        /// </summary>
        public string NAS_IPV4_ADDRESS_VC256 { get; set; }
        public string NAS_IPV6_ADDRESS_VC256 { get; set; }
        public string NAS_IDENTIFIER_VC256 { get; set; }
        public string NAS_PORT_TYPE_VC256 { get; set; }
        /// <summary>
        /// Port and port type are strings, so no numeric range applies here.
        /// </summary>
        public string NAS_PORT_VC256 { get; set; }
        public string CLIENT_MC_NAME_VC256 { get; set; }
        public string CLIENT_HOST_NAME_VC256 { get; set; }
        public string REQUEST_POLICY_NAME_VC256 { get; set; }
        public string NETWORK_POLICY_NAME_VC256 { get; set; }
        public string AUTHENTICATION_PROVIDER_VC256 { get; set; }
        public string AUTHENTICATION_SERVER_VC256 { get; set; }
        public string AUTHENTICATION_TYPE_VC256 { get; set; }
        public string EAP_TYPE_VC256 { get; set; }
        public string ACCOUNT_SESSION_ID_VC256 { get; set; }
        public string RESULT_VC256 { get; set; }
        public string SESSION_IDENTIFIER_VC256 { get; set; }
        /// <summary>
        /// The reason code is a short string, while REASON_TX1024 holds the longer text beside it.
        /// </summary>
        public string REASON_CODE_VC256 { get; set; }
        public string REASON_TX1024 { get; set; }
        public string EXTENDED_RESULT_VC256 { get; set; }
        /// <summary>
        /// A text field like the other TX1024 members rather than a URI type, so its format is not
        /// checked.
        /// </summary>
        public string HELP_URL_TX1024 { get; set; }
        public string SYSTEM_HEALTH_VLD_RESULT_VC256 { get; set; }
        /// <summary>
        /// Kept as a string; no time unit or parsing is applied at this layer.
        /// </summary>
        public string QUARANTINE_GRACE_TIME_VC256 { get; set; }

        /// <summary>
        /// Always starts from an empty list, as this record owns no child collection.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// The base implementation passes this instance and the list unchanged to the shared
        /// Utilities routine.
        /// </summary>
        protected virtual string calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }

        /// <summary>
        /// Constant false, like the two flag methods that follow.
        /// </summary>
        public bool UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        /// <summary>
        /// No unique keys; a new empty array is returned on each call.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<string>();
            return uniqueKeys.ToArray();
        }
    }
}
