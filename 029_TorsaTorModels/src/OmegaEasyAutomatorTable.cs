/*
 * Describes a named automation entry with scheduling, email-report and export settings, and
 * computes its checksum. It has no child tables, so calculateCheckSum always passes an empty child
 * list to the overridable helper. The helper forwards this object and that list to
 * Utilities.calculateCheckSum. The entry reports support for the standard header, carried in
 * record_header, and declares name as its single unique key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using RalriTor;
using RalriTor.Helper;



namespace TorsaTor.Models
{
    public class OmegaEasyAutomatorTable : COPIA_Object
    {

        #region Copia_Object In/Out Mapping

        public Guid uuid { get; set; }
        public String name { get; set; }

        public String description { get; set; }

        public Nullable<int> group_access { get; set; }

        public Nullable<int> other_access { get; set; }

        public bool bundled { get; set; }

        public String folderPath { get; set; }

        public String assign_to { get; set; }
        public String execute_time { get; set; }
        public Nullable<int> repeat_every { get; set; }
        /// <summary>
        /// repeat_every is nullable but repeat_every_unit is a plain int, so the unit still holds a
        /// value, 0 by default, when no repeat interval is set.
        /// </summary>
        public int repeat_every_unit { get; set; }

        public String repeat_until { get; set; }

        public string calendar { get; set; }

        public int EmailType { get; set; }

        public int Importance { get; set; }
        public string email_report_to { get; set; }

        public string email_report_cc { get; set; }
        public string email_report_bcc { get; set; }
        public string subject { get; set; }
        public string message { get; set; }

        public bool include_runtime_messages { get; set; }

        public bool send_as_attachment { get; set; }

        public string unc_path { get; set; }

        public int export_format { get; set; }
        public bool send_single_message { get; set; }
        public bool append_timestamp { get; set; }
        public bool use_plain_text { get; set; }
        public bool disabled { get; set; }

        public byte[] RowVersion { get; set; }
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
            // Returning true here goes with the record_header property below. The classes in these
            // models that return false declare no record_header.
            return true;
        }

        public bool LockSupported()
        {
            return false;
        }

        public String[] GetUniqueKeys()
        {
            // Single Column Unique Keys
            List<String> keys = new List<String>();
            {
                // The literal must match the property called name. Renaming that property without
                // changing this string leaves the key naming a property the class no longer has.
                keys.Add("name");
            }
            return keys.ToArray();
        }
        /// <summary>
        /// It is initialized per instance, so a new object never starts with a null header.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();
        #endregion
    }
}
