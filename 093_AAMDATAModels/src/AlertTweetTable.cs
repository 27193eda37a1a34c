/*
 * Adds UserAccessToken, UserAccessSecret, ConsumerKey, ConsumerSecret and Message to the alert
 * row. The checksum override hands this whole instance, including those four strings, to the
 * shared helper with the base's empty list.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertTweetTable : AlertTable
    {
        public string UserAccessToken { get; set; } // +-+-encrypted
        public string UserAccessSecret { get; set; } // +-+-encrypted
        public string ConsumerKey { get; set; } // +-+-encrypted
        public string ConsumerSecret { get; set; } // +-+-encrypted
        public string Message { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
