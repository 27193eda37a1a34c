/*
 * Models a named entry with a description and three strings named denied, read_only and
 * read_write; nothing here parses their contents. It reports a standard header with RowVersion but
 * no record lock, and name is its only unique key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace ArgentGSO_DATA.Models
{
    public class OmegaGSOTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public String description { get; set; }
        public string denied { get; set; }
        public string read_only { get; set; }
        public string read_write { get; set; }

        /// <summary>
		/// ROWVERSION, RECORD_HEADER
		/// </summary>
		public Byte[] RowVersion { get; set; }
		public STHeader record_header { get; set; } = new STHeader();

		//------------------------------------------------------------------
		// Copia methods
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
			// Builds a new one-element array on every call.
			return new List<string>() { "name" }.ToArray();
		}
	}
}
