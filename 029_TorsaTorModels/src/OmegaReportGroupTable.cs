/*
 * Represents a named group of reports with cover page, header, footer and logo layout settings,
 * plus item rows that each carry a rank. calculateCheckSum asks each OmegaReportGroupItemTable for
 * a checksum of its own fields and gathers them into a list. It passes that list, with the group,
 * to Utilities.calculateCheckSum through the protected virtual helper. The group supports the
 * standard header through record_header and uses name as its only unique key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Collections;
using RalriTor;
using RalriTor.Helper;

namespace TorsaTor.Models
{
    public class OmegaReportGroupTable : COPIA_Object
    {

        #region Copia_Object In/Out Mapping
        
        public Guid uuid { get; set; }
        public String name { get; set; }

        public Nullable<int> group_access { get; set; }

        public Nullable<int> other_access { get; set; }
        
        public bool bundled { get; set; }

        public String description { get; set; }

        public String folderPath { get; set; }
        public bool use_cover_page { get; set; }

        public String cover_rdl { get; set; }

        public int cover_content_type { get; set; }
        public String cover_title_1 { get; set; }
        public String cover_title_2 { get; set; }
        public String cover_title_3 { get; set; }
        public bool cover_landscape { get; set; }
        public String cover_header { get; set; }
        public String cover_footer { get; set; }
        public bool use_table_content { get; set; }
        public String header { get; set; }
        public String footer { get; set; }

        public String logo_name { get; set; }

        public Nullable<int> logo_position { get; set; }
        public bool logo_keep_ratio { get; set; }

        public Nullable<int> logo_width_per { get; set; }
        public Nullable<int> logo_height_per { get; set; }

        public String custom_file_name { get; set; }
        public Nullable<int> timeout { get; set; }

        public String easy_automator { get; set; }

        public byte[] RowVersion { get; set; }
        #endregion
        #region Navigation properties

        public virtual ICollection<OmegaReportGroupItemTable> omegareportgroupitems { get; set; }

        #endregion

        public string calculateCheckSum()
        {
            // Children list
            List<String> childCheckSums = new System.Collections.Generic.List<String>();
            // child table lists...
            if (omegareportgroupitems != null)
            {
                // The list follows the collection's enumeration order, not rank, because items are
                // not sorted before their checksums are taken. For example, items enumerated with
                // ranks 2 then 1 produce the checksum of rank 2 first, then the checksum of rank
                // 1.
                foreach (var child in omegareportgroupitems)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// Overriding this changes how the group's own fields combine with its item checksums.
        /// calculateCheckSum calls it only after every item has been visited.
        /// </summary>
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
                // The key is the property name as a string, so it has to change along with the
                // name property.
                keys.Add("name");
            }
            return keys.ToArray();
        }
        public STHeader record_header { get; set; } = new STHeader();
        #endregion
    }

    public class OmegaReportGroupItemTable
    {
        public Guid uuid { get; set; }

        public Guid mother_uuid { get; set; }

        public String name { get; set; }

        /// <summary>
        /// rank is a plain int defaulting to 0, so items created without setting it share the same
        /// rank.
        /// </summary>
        public int rank { get; set; }

        public virtual OmegaReportGroupTable parent { get; set; }

        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }
    }
}
