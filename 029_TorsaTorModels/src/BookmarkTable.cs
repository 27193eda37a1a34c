/*
 * Bookmark record holding identity, access, grouping, tagging and display flags, plus the
 * COPIA_Object members that report id size, header support, lock support and unique keys. Its
 * checksum comes from passing the whole object to the shared Utilities.calculateCheckSum helper
 * with no child list, so it depends only on what that helper reads from this object.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using static RalriTor.Helper.Utilities;

namespace TorsaTor.Models
{
    public class BookmarkTable : COPIA_Object
    {
        public System.Guid uuid { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Both access values are nullable, so either can stay unset instead of defaulting to zero.
        /// </summary>
        public Nullable<int> group_access { get; set; }
        public Nullable<int> other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public bool use_as_default { get; set; }
        public string group { get; set; }
        public string mgroups { get; set; }
        public string tag { get; set; }
        public bool bManagedSwitch { get; set; }
        public bool bLicensed { get; set; }
        public bool bShowIgnored { get; set; }
        public bool bShowUpPortAlwasy { get; set; }
        public Nullable<int> UseGroup { get; set; }
        public int ignoreHours { get; set; }

        /// <summary>
        /// No initializer, so it is null until something assigns it.
        /// </summary>
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Starts as a new header, so a freshly built bookmark never has a null header.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this);
        }


        // ============================== MCC Interface Implementation =============================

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

        public string[] GetUniqueKeys()
        {
            // The list holds exactly one entry, naming the name property as the record's unique
            // key.
            List<String> myList = new List<String>
            {
                "name"
            };

            return myList.ToArray();
        }

    }
}
