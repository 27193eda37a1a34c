/*
 * Holds a mail round-trip rule's settings, including logon and password strings for several mail
 * protocols, and computes its checksum by passing itself to the shared utility.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace PriveRa.Models
{
    public class OmegaSDKRuleMailRoundTripTable : OmegaSDKRuleTable
    {
        public int method { get; set; }
        public string send_to { get; set; }
        public bool send_message_only { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// These five limit properties are nullable, so each can stay unset rather than defaulting
        /// to zero.
        /// </summary>
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }
        public string mapi_profile { get; set; }
        public string mapi_password { get; set; }
        public string smtp_logon { get; set; }
        public string smtp_password { get; set; }
        public int? pop3_or_imap { get; set; }
        public string pop3_imap_logon { get; set; }
        public string pop3_imap_password { get; set; }

        /// <summary>
        /// Returns whatever Utilities.calculateCheckSum yields for this instance and
        /// childCheckSums.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
