/*
 * Holds one domain-policy change event: the common event header, the caller's identity and
 * privileges, and a set of password, lockout and domain settings, all as settable text. Its
 * checksum goes, with an empty child list, through a virtual helper to the shared Utilities
 * routine. The capability flags are fixed false and no unique keys are declared.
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
    public class CompliancePolicyChangeTable : RalriTor.COPIA_Object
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
        public string CALLER_USER_DOMAIN_VC256 { get; set; }
        public string CALLER_LOGON_ID_VC256 { get; set; }
        public string CALLER_USER_SID_VC256 { get; set; }
        public string PRIVILEGES_VC256 { get; set; }
        /// <summary>
        /// Password ages, lockout values, lengths and quotas are all held as strings, so none of
        /// them is range-checked or parsed as a number here.
        /// </summary>
        public string MIN_PASSWORD_AGE_VC256 { get; set; }
        public string MAX_PASSWORD_AGE_VC256 { get; set; }
        public string FORCE_LOGOFF_VC256 { get; set; }
        public string LOCKOUT_THRESHOLD_VC256 { get; set; }
        public string LOCKOUT_OBSERV_WINDOW_VC256 { get; set; }
        public string LOCKOUT_DURATION_VC256 { get; set; }
        public string PASSWORD_PROP_VC256 { get; set; }
        public string MIN_PASSWORD_LENGTH_VC256 { get; set; }
        public string PASSWORD_HIST_LENGTH_VC256 { get; set; }
        public string MACH_ACCOUNT_QUOTA_VC256 { get; set; }
        /// <summary>
        /// Text rather than bool, so any value form is stored without conversion.
        /// </summary>
        public string MIXED_DOMAIN_MODE_VC256 { get; set; }
        public string DOMAIN_BEHAV_VERSION_VC256 { get; set; }
        public string OEM_INFO_VC256 { get; set; }
        /// <summary>
        /// The wider text field for the list of changed properties, set apart from the shorter
        /// per-setting fields above.
        /// </summary>
        public string MODIFIED_PROPS_TX1024 { get; set; }

        /// <summary>
        /// No child records, so the empty list is what reaches the helper.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// Override point for the checksum; the base version calls
        /// RalriTor.Helper.Utilities.calculateCheckSum with this instance.
        /// </summary>
        protected virtual string calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }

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
        /// Empty array each call; no column is marked unique.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<string>();
            return uniqueKeys.ToArray();
        }
    }
}
