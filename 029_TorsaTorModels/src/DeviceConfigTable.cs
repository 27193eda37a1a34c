/*
 * Models a per-machine device configuration task and the execution jobs recorded under it, and
 * produces a checksum over both. DeviceConfigurationTaskTable.calculateCheckSum asks each job in
 * deviceconfigurationexecjobs for its own checksum and collects those strings. It then passes
 * them, with the task itself, through an overridable helper to Utilities.calculateCheckSum. Jobs
 * checksum only themselves. The task answers false to every COPIA_Object capability query and
 * declares no unique keys.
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
    public class DeviceConfigurationTaskTable : COPIA_Object
    {

        #region Copia_Object In/Out Mapping

        public Guid uuid { get; set; }

        public String machine { get; set; }

        public Nullable<DateTime> lastruntime { get; set; }

        public String relator { get; set; }

        public Nullable<Boolean> status { get; set; }

        /// <summary>
        /// backup_command_1 to _3 and config_size_1 to _3 are three fixed numbered slots rather
        /// than a collection. A fourth slot needs new properties here and a matching changed_N
        /// property on the job class.
        /// </summary>
        public String backup_command_1 { get; set; }
        public Nullable<int> config_size_1 { get; set; }

        public String backup_command_2 { get; set; }
        public Nullable<int> config_size_2 { get; set; }
        public String backup_command_3 { get; set; }
        public Nullable<int> config_size_3 { get; set; }

        #endregion
        #region Nav
        public virtual ICollection<DeviceConfigurationExecJobTable> deviceconfigurationexecjobs { get; set; }
        #endregion

        public string calculateCheckSum()
        {
            // Children list
            List<String> childCheckSums = new System.Collections.Generic.List<String>();
            // child table lists...
            if (deviceconfigurationexecjobs != null)
            {
                // A null collection is skipped, so it yields the same empty list as a task with no
                // jobs. Child checksums are appended in the collection's enumeration order.
                foreach (var child in deviceconfigurationexecjobs)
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

    public class DeviceConfigurationExecJobTable
    {

        public Guid uuid { get; set; }

        public Guid mother_uuid { get; set; }

        public DateTime executetime { get; set; }

        public String executor { get; set; }

        /// <summary>
        /// Unlike the task's nullable status, this is a plain Boolean, so a job cannot hold a
        /// missing status and defaults to false.
        /// </summary>
        public Boolean status { get; set; }

        public String backup_command_1 { get; set; }
        public Nullable<bool> changed_1 { get; set; }
        public String backup_command_2 { get; set; }
        public Nullable<bool> changed_2 { get; set; }
        public String backup_command_3 { get; set; }
        public Nullable<bool> changed_3 { get; set; }

        public virtual DeviceConfigurationTaskTable parent { get; set; }

        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }
    }

}
