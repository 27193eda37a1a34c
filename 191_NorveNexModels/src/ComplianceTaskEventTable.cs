/*
 * Holds one scheduled-task event: the common event header, the account and logon, the task name
 * and content, file name, command, trigger, date, time, flags and target user. The checksum is
 * built from the instance alone, through an overridable helper into the shared Utilities routine,
 * with an empty child list. The capability flags return false.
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
    public class ComplianceTaskEventTable : RalriTor.COPIA_Object
    {
        public System.Guid uuid { get; set; }
        public Nullable<System.Guid> CORE_UUID { get; set; }
        public string MACHINE_VC256 { get; set; }
        public Nullable<System.DateTime> EVENT_TIME_UTC { get; set; }
        public Nullable<int> EVENT_ID_INT { get; set; }
        public Nullable<int> EVENT_SEVERITY_INT { get; set; }
        public string SOURCE_VC256 { get; set; }
        public string REMARKS_TX1024 { get; set; }
        public string ACCOUNT_NAME_VC256 { get; set; }
        public string ACCOUNT_DOMAIN_VC256 { get; set; }
        public string LOGON_ID_VC256 { get; set; }
        public string TASK_NAME_VC256 { get; set; }
        /// <summary>
        /// Task content uses the wider TX1024 field, while file name and command use VC1024.
        /// </summary>
        public string TASK_CONTENT_TX1024 { get; set; }
        public string FILE_NAME_VC1024 { get; set; }
        public string COMMAND_VC1024 { get; set; }
        public string TRIGGER_VC256 { get; set; }
        /// <summary>
        /// Date and time are two separate strings apart from EVENT_TIME_UTC, so no parsing or time
        /// zone is applied to them.
        /// </summary>
        public string DATE_VC256 { get; set; }
        public string TIME_VC256 { get; set; }
        public string FLAGS_VC256 { get; set; }
        public string TARGET_USER_VC256 { get; set; }

        /// <summary>
        /// The empty list reflects that this record has no child collection.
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
        /// Returns a new empty array each time.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<string>();
            return uniqueKeys.ToArray();
        }
    }
}
