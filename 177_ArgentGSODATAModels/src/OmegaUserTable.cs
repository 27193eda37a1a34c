/*
 * Models a user account. It holds names, group, description and a type code, expiration, a failure
 * count, lock-out and not-allowed flags, an allowed IP address, roles, operator scope, a read-only
 * flag, and multi-factor email and secret fields. It reports a standard header but no record lock,
 * and name is its unique key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace ArgentGSO_DATA.Models
{
    public class OmegaUserTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        /// <summary>
        /// original_name sits beside name, which is the unique key, and nothing in this model keeps
        /// the two in step.
        /// </summary>
        public string original_name { get; set; }
        public string group { get; set; }
        public String description { get; set; }
        public String demo_password { get; set; }
        public int user_type { get; set; }
        public DateTime? expiration_utc { get; set; }
        /// <summary>
        /// A plain int, so it is 0 for a new user; this model does not change it.
        /// </summary>
        public int failure_count { get; set; }
        public bool locked_out { get; set; }
        public bool not_allowed { get; set; }
        public string allowed_ip_address { get; set; }
        public string roles { get; set; }
        public string operator_scope { get; set; }
        public bool readonly_account { get; set; }
        public string mfa_email { get; set; }
        public string mfa_secret { get; set; }
        /// <summary>
        /// A nullable bool, so unset differs from false.
        /// </summary>
        public bool? keep_me_sign_in { get; set; }

        /// <summary>
		/// ROWVERSION, RECORD_HEADER
		/// </summary>
		public Byte[] RowVersion { get; set; }
		public STHeader record_header { get; set; } = new STHeader();


        //------------------------------------------------------------------
        // Copia Methods
        //------------------------------------------------------------------

        public String calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }


        public bool UseBigIntId()
        {
            return false;
        }


        public bool StandardHeaderSupported()
        {
            return true;
        }


        public bool LockSupported()
        {
            return false;
        }

        public String[] GetUniqueKeys()
        {
            return new List<string>() { "name" }.ToArray();
        }
    }
}
