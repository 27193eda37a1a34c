/*
 * Models one Kerberos authentication event: common event fields followed by user, service, client,
 * ticket, result, encryption and certificate details, all settable. Checksumming follows the same
 * two-step path as the other compliance records: an empty child list, then a virtual helper that
 * calls the shared Utilities routine. The flag methods and GetUniqueKeys return fixed values.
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
    public class ComplianceKerberosAuthTable : RalriTor.COPIA_Object
    {
        public System.Guid uuid { get; set; }
        /// <summary>
        /// Nullable, unlike uuid, so a record may exist without this reference being set.
        /// </summary>
        public Nullable<System.Guid> CORE_UUID { get; set; }
        public string MACHINE_VC256 { get; set; }
        public Nullable<System.DateTime> EVENT_TIME_UTC { get; set; }
        public Nullable<int> EVENT_ID_INT { get; set; }
        public Nullable<int> EVENT_SEVERITY_INT { get; set; }
        public string SOURCE_VC256 { get; set; }
        public string REMARKS_TX1024 { get; set; }
        public string USERNAME_VC256 { get; set; }
        public string REALM_NAME_VC256 { get; set; }
        public string USER_ID_VC256 { get; set; }
        public string SERVICE_NAME_VC256 { get; set; }
        public string SERVICE_ID_VC256 { get; set; }
        public string CLIENT_HOSTNAME_VC256 { get; set; }
        public string CLIENT_ADDRESS_VC256 { get; set; }
        /// <summary>
        /// Typed as string rather than a number, so no numeric range or parsing is enforced for the
        /// port at this layer.
        /// </summary>
        public string CLIENT_PORT_VC256 { get; set; }
        public string TICKET_OPTIONS_VC256 { get; set; }
        /// <summary>
        /// The result code and its text form are held separately as strings; nothing here keeps the
        /// two consistent.
        /// </summary>
        public string RESULT_CODE_VC256 { get; set; }
        public string RESULT_CODE_TEXT_VC256 { get; set; }
        public string ENCRYPTION_TYPE_VC256 { get; set; }
        public string PRE_AUTH_TYPE_VC256 { get; set; }
        public string CERT_ISSUER_VC256 { get; set; }
        public string CERT_SN_VC256 { get; set; }
        public string CERT_THUMBPRINT_VC256 { get; set; }

        /// <summary>
        /// Child list is always empty here; the helper receives it so the call shape matches types
        /// that do have children.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual string calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }

        /// <summary>
        /// Returns false on every call, independent of any property value; the same holds for the
        /// two flag methods below.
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
        /// A fresh empty array each time; nothing on this record is declared unique.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<string>();
            return uniqueKeys.ToArray();
        }
    }
}
