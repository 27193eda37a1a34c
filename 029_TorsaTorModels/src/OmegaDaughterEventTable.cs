/*
 * Holds a machine event record with rule, vendor and time fields, together with its keyword rows,
 * and computes a checksum over the event and its keywords. The event gathers one checksum string
 * per keyword in omegadaughtereventkeywords. It hands that list, with itself, to
 * Utilities.calculateCheckSum through the protected virtual helper. Each keyword checksums only
 * its own fields. The event answers false to every COPIA_Object capability query and has no unique
 * keys.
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
    public class OmegaDaughterEventTable : COPIA_Object
    {

        #region Copia_Object In/Out Mapping

        public Guid uuid { get; set; }

        public String machine { get; set; }

        public String relator { get; set; }

        public String rule { get; set; }

        public String vendor { get; set; }

        public DateTime event_time_utc { get; set; }

        public bool Fire_Individual { get; set; }

        #endregion
        #region Navigation properties

        public virtual ICollection<OmegaDaughterEventKeywordTable> omegadaughtereventkeywords { get; set; }

        #endregion

        public string calculateCheckSum()
        {
            // Children list
            List<String> childCheckSums = new System.Collections.Generic.List<String>();
            // child table lists...
            if (omegadaughtereventkeywords != null)
            {
                // A null keyword collection is skipped and gives the same empty child list as an
                // event with no keywords.
                foreach (var child in omegadaughtereventkeywords)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// Because this is protected virtual, a subclass can replace how the event's own fields
        /// combine with the keyword checksums. calculateCheckSum calls it last, after the list is
        /// complete.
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
            return keys.ToArray();
        }

        #endregion
    }

    public class OmegaDaughterEventKeywordTable
    {

        public Guid uuid { get; set; }

        public Guid mother_uuid { get; set; }

        public String Keyword { get; set; }

        public virtual OmegaDaughterEventTable parent { get; set; }

        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }
    }
}
