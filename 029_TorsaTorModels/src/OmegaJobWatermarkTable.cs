/*
 * Models a job watermark row, keyed by relator and machine, together with the exec job rows held
 * in omegaexecjobs. Each OmegaExecJobTable points back through mother_uuid and parent. The parent
 * checksum is built in two steps: calculateCheckSum collects one checksum per child, then
 * calculateCheckSumHelper combines the parent object with that list. The watermark reports no
 * standard header, no lock and no big integer id.
 */
using System;
using System.Collections.Generic;
using RalriTor;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace TorsaTor.Models
{
    public class OmegaJobWatermarkTable : COPIA_Object
    {
        //	id
        public Guid uuid { get; set; }
        //	relator
        public String relator { get; set; }
        //	machine
        public String machine { get; set; }
        //	submitter
        public String submitter { get; set; }
        //	te
        public String te { get; set; }
        //	executor
        public String executor { get; set; }
        //	taskstatus
        public Int32? taskstatus { get; set; }
        //	lastruntime
        public DateTime? lastruntime { get; set; }
        //	nextruntime
        public DateTime? nextruntime { get; set; }
        //	taskstate
        public Int32 taskstate { get; set; }
        //  machines_of_workflow
        public String machines_of_workflow { get; set; }
        //exec jobs
        public virtual ICollection<OmegaExecJobTable> omegaexecjobs { get; set; }

        /// <summary>
        /// A null collection adds nothing, so in that case the helper gets an empty list rather
        /// than null. With three exec jobs it gets three strings, in the order the collection
        /// enumerates them.
        /// </summary>
        public String calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            if (omegaexecjobs != null)
            {
                foreach (OmegaExecJobTable child in omegaexecjobs)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// Protected and virtual so a subclass can change how the parent and child checksums are
        /// combined without touching the collection walk.
        /// </summary>
        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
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
        /// <summary>
        /// Returns the two-part key, relator first and then machine, as a new array on each call.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            List<String> keys = new List<string>();
            keys.Add("relator");
            keys.Add("machine");
            return keys.ToArray();
        }
    }
    /// <summary>
    /// A child row of a watermark, tied to it by mother_uuid and the parent navigation. It has none
    /// of the header or key methods, only a checksum taken with null children.
    /// </summary>
    public class OmegaExecJobTable /* no standard header, not locked */
    {
        //	id	
        public Guid uuid { get; set; }
        //	mom_id
        public Guid mother_uuid { get; set; }
        //	submitter
        public String submitter { get; set; }
        //	te
        public String te { get; set; }
        //	executor
        public String executor { get; set; }
        //	pool_id
        public Int32? pool_id { get; set; }
        //	executetime
        public DateTime? executetime { get; set; }
        //	taskstatus
        public Int32 ? taskstatus { get; set; }
        //	adhoc
        public Int32 adhoc { get; set; }
        //	job_number
        public Int32? job_number { get; set; }
        //	waterfall
        public Boolean? waterfall { get; set; }
        //parent table
        public virtual OmegaJobWatermarkTable parent { get; set; }

        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, null);
        }
    }
}
