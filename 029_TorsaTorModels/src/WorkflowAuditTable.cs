/*
 * Records the audit trail of a workflow run as a four-level tree: the run, its steps, per-machine
 * rows under each step, and update rows under each machine. Checksums are built bottom-up. Each
 * level collects its children's checksums into a list and passes it, with itself, to
 * Utilities.calculateCheckSum, while update rows checksum only themselves. Only the top-level
 * WorkflowAuditTable routes this through an overridable helper and answers the COPIA_Object
 * queries. It returns false for each query and declares no unique keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using RalriTor;
using RalriTor.Helper;
using TorsaTor.Models;


namespace TorsaTor.Models
{
    public class WorkflowAuditTable : COPIA_Object
    {
        #region Copia_Object In/Out Mapping

        public Guid uuid { get; set; }
        public String workflow { get; set; }

        public Nullable<int> job_number { get; set; }

        public String generator { get; set; }
        /// <summary>
        /// start_time_utc and end_time_utc are nullable, so a run with no end time set can still be
        /// stored.
        /// </summary>
        public Nullable<DateTime> start_time_utc { get; set; }
        public Nullable<DateTime> end_time_utc { get; set; }

        public String status { get; set; }

        public String notifications { get; set; }

        public String warnings_and_errors { get; set; }

        public string task_log { get; set; }

        #endregion

        #region Navigation properties

        public virtual ICollection<WorkflowStepAuditTable> workflowstepaudits { get; set; }
        #endregion

        public string calculateCheckSum()
        {
            // Children list
            List<String> childCheckSums = new System.Collections.Generic.List<String>();
            // child table lists...
            if (workflowstepaudits != null)
            {
                // Each step's checksum already folds in its machines and their updates, so this
                // list has one entry per step however many rows lie below. For example, 2 steps,
                // each with 1 machine holding 3 updates, give a list of 2 strings here, 1 in each
                // step and 3 in each machine.
                foreach (var child in workflowstepaudits)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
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

        /// <summary>
        /// You must implement the property 'record_header' if you use standard headers
        /// </summary>
        /// <returns></returns>
        public bool StandardHeaderSupported()
        {
            // Returning false matches the absence of a record_header property in this class.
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
    public class WorkflowStepAuditTable
    {

        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public int step { get; set; }
        public String status { get; set; }
        public String logic { get; set; }
        public int success { get; set; }
        public int failure { get; set; }

        public virtual WorkflowAuditTable parent { get; set; }
        public virtual ICollection<WorkflowStepMachineAuditTable> workflowstepmachineaudits { get; set; }

        /// <summary>
        /// Unlike the top-level class, this computes the combined checksum inline with no virtual
        /// hook. So a subclass cannot change how a step's own fields combine with its machines'
        /// checksums.
        /// </summary>
        public string calculateCheckSum()
        {
            // Children list
            List<String> childCheckSums = new System.Collections.Generic.List<String>();
            // A null machine collection is skipped, giving the same result as an empty one.
            if (workflowstepmachineaudits != null)
            {
                foreach (var child in workflowstepmachineaudits)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
    public class WorkflowStepMachineAuditTable
    {
        public Guid uuid { get; set; }

        public Guid mother_uuid { get; set; }

        public String machine { get; set; }

        public String action { get; set; }

        public String status { get; set; }
        public Nullable<DateTime> start_time_utc { get; set; }
        public Nullable<DateTime> end_time_utc { get; set; }

        public String summary { get; set; }

        public virtual WorkflowStepAuditTable parent { get; set; }
        public virtual ICollection<WorkflowStepMachineUpdateAuditTable> workflowstepmachineupdateaudits { get; set; }
        public string calculateCheckSum()
        {
            // Children list
            List<String> childCheckSums = new System.Collections.Generic.List<String>();
            // The same pattern applies one level down. Update checksums are collected in
            // enumeration order, a null collection adds none, and the machine's own checksum
            // includes them.
            if (workflowstepmachineupdateaudits != null)
            {
                foreach (var child in workflowstepmachineupdateaudits)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
    public class WorkflowStepMachineUpdateAuditTable
    {

        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }

        public String title { get; set; }
        public String revision { get; set; }
        public String id { get; set; }
        public Nullable<int> result_code { get; set; }
        public String status { get; set; }

        public virtual WorkflowStepMachineAuditTable parent { get; set; }

        /// <summary>
        /// This is the leaf of the tree; it has no child list, so the single-argument overload is
        /// used.
        /// </summary>
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }
    }

}
