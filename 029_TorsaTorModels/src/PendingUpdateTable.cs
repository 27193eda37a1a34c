/*
 * Records one pending update found on a machine, with title, severity, type and times. It has no
 * child tables, so calculateCheckSum always passes an empty list to the overridable helper, which
 * forwards it to Utilities.calculateCheckSum. The record declines the standard header, has no
 * record_header and declares no unique keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace TorsaTor.Models
{
    public class PendingUpdateTable : COPIA_Object
    {

        #region Copia_Object In/Out Mapping

        public Guid uuid { get; set; }

        public String machine { get; set; }

        /// <summary>
        /// Both timestamps are nullable, so a record can exist with no query time or deploy-change
        /// time set.
        /// </summary>
        public Nullable<DateTime> query_time_utc { get; set; }

        public String title { get; set; }

        public String severity { get; set; }

        public String type { get; set; }

        public Nullable<DateTime> last_deploy_change_time_utc { get; set; }
        public bool optional { get; set; }

        #endregion

        public string calculateCheckSum()
        {
            // Children list
            List<String> childCheckSums = new System.Collections.Generic.List<String>();
            // child table lists...
            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual string calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }


        #region Copia_Object OutSync Methods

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

        public String[] GetUniqueKeys()
        {
            // No unique keys for this item Class
            List<String> keys = new List<String>();
            // A fresh empty array is returned on every call.
            return keys.ToArray();
        }

        #endregion
    }
}
