/*
 * Models a location with coordinates, address parts, time zone, contact and access fields, plus a
 * child collection of preferred-engine rows. Each child links back through mother_uuid and the
 * parent property. calculateCheckSum first computes each child's checksum, then passes that list
 * and the location to Utilities.calculateCheckSum through the overridable calculateCheckSumHelper.
 * The location reports standard header and record-lock support and declares no unique keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace ArgentGSO_DATA.Models
{
    /// <summary>
    /// A child row of a location that gives an engine name and a rank. It does not implement
    /// COPIA_Object.
    /// </summary>
    public class OmegaLocationPreferEngineTable
    {
		public Guid uuid { get; set; }
		public Guid mother_uuid { get; set; }
		public string engine { get; set; }
		public int rank { get; set; }


		//  Navigation property
		public virtual OmegaLocationTable parent { get; set; }


		//------------------------------------------------------------------
		// CheckSum
		//------------------------------------------------------------------
		public String calculateCheckSum()
		{
			// Computed over the child row alone; the parent location gathers these values into its
			// own checksum.
			return Utilities.calculateCheckSum(this);
		}

    }


    public class OmegaLocationTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public double longitude { get; set; }
        public double latitude { get; set; }
        public bool valid_geo { get; set; }
        public string address_1 { get; set; }
        public string address_2 { get; set; }
        public string city { get; set; }
        public string county { get; set; }
        public string region { get; set; }
        public string country { get; set; }
        public string TZ { get; set; }
        public string contact { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folderPath { get; set; }



        /// <summary>
        /// This collection has no initializer and can be null, which is why calculateCheckSum
        /// checks it before looping.
        /// </summary>
        public virtual ICollection<OmegaLocationPreferEngineTable> omegalocationpreferengines { get; set; }
        

		/// <summary>
		/// ROWVERSION, RECORD_HEADER, RECORD_LOCK
		/// </summary>
		public Byte[] RowVersion { get; set; }

		public STHeader record_header { get; set; } = new STHeader();
		public STLock record_lock { get; set; } = new STLock();


		//------------------------------------------------------------------
		// CheckSum
		//------------------------------------------------------------------
		public String calculateCheckSum()
		{
			// Calc the child object checksums first
			List<string> childCheckSums = new List<string>();
			// A location with no collection contributes an empty list instead of throwing. For
			// example, a location with two preferred engines passes a two-element list, one
			// checksum per child in enumeration order.
			if (this.omegalocationpreferengines is object)
			{ 
				foreach (OmegaLocationPreferEngineTable supported in this.omegalocationpreferengines)
				{
					childCheckSums.Add(supported.calculateCheckSum());
				}
			}

			// Then generate and return checksum
			return calculateCheckSumHelper(childCheckSums);
		}

        /// <summary>
        /// Protected virtual, so a subclass can change how the child list is combined; this version
        /// passes the location and the list to Utilities.calculateCheckSum.
        /// </summary>
        protected virtual String calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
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
