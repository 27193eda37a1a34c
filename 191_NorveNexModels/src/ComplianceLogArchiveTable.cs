/*
 * Holds one archived event-log entry as flat nullable and string columns. calculateCheckSum sends
 * an empty child list through the virtual helper to Utilities.calculateCheckSum. The other
 * COPIA_Object methods report no big-integer id, no standard header, no lock and an empty
 * unique-key array.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorveNex.Models
{
    public class ComplianceLogArchiveTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String MACHINE_VC256 { get; set; }
        public String LOG_NAME_VC256 { get; set; }
        public Nullable<DateTime> EVENT_TIME_UTC { get; set; }
        public Nullable<int> EVENT_RECNUM_INT { get; set; }
        public Nullable<int> EVENT_ID_INT { get; set; }
        public String LOG_TYPE_VC256 { get; set; }
        public Nullable<int> EVENT_SEVERITY_INT { get; set; }
        public String EVENT_SEVERITY_VC256 { get; set; }
        public String EVENT_SOURCE_VC256 { get; set; }
        public String EVENT_CATEGORY_VC256 { get; set; }
        public String EVENT_USER_VC256 { get; set; }
        public String USER_DATA_TX1024 { get; set; }
        public String DESCRIPTION_TX1024 { get; set; }

        /// <summary>
        /// No collection on this class contributes child checksums, so the list stays empty. A
        /// subclass can still add entries by overriding the helper, which receives this list.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<string>();
            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        public Boolean UseBigIntId()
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
        /// Returns a zero-length array rather than null, so callers can iterate it without a null
        /// check.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<String>();
            return uniqueKeys.ToArray();
        }

    }
}
