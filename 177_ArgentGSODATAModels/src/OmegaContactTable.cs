/*
 * Models a contact record: named roles, email, phone, RDP and support URL, plus group and other
 * access values, a bundled flag and a folder path. It is one of two models here that report both a
 * standard header and record-lock support, carrying RowVersion, an STHeader and an STLock. It
 * declares no unique keys, so GetUniqueKeys yields an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace ArgentGSO_DATA.Models
{
    public class OmegaContactTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public string PointOfContact { get; set; }
        public string SecurityOfficer { get; set; }
        public string SystemOwner { get; set; }
        public string ContactEmail { get; set; }
        public string ContactPhone { get; set; }
        public string RDP { get; set; }
        public string SupportUrl { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folderPath { get; set; }



		/// <summary>
		/// ROWVERSION, RECORD_HEADER, RECORD_LOCK
		/// </summary>
		public Byte[] RowVersion { get; set; }

		public STHeader record_header { get; set; } = new STHeader();
		/// <summary>
		/// Like record_header, this starts as a new instance, so a freshly built contact has a lock
		/// object, which fits LockSupported returning true.
		/// </summary>
		public STLock record_lock { get; set; } = new STLock();


		//------------------------------------------------------------------
		// CheckSum
		//------------------------------------------------------------------
		public String calculateCheckSum()
		{			
			return Utilities.calculateCheckSum(this);
		}

		//------------------------------------------------------------------
		// Copia methods
		//------------------------------------------------------------------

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
            return true;
        }

        public String[] GetUniqueKeys()
        {
            List<String> keys = new List<string>();
            return keys.ToArray();
        }
    }
}
