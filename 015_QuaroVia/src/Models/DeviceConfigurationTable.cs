/*
 * Defines a flat record of a uuid, machine, index, command, a UTC backup time, backup text and
 * changes. It answers the capability queries of COPIA_Object with fixed values, and its checksum
 * passes null for the child list, since the record holds no children.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaroVia.Models
{
    #region Floating Device Configuration

    public class DeviceConfigurationTable : RalriTor.COPIA_Object
    {


        #region static columns      

        public Guid uuid { get; set; }

        public string machine { get; set; }
        public int index { get; set; }
        public string command { get; set; }

        public DateTime BackupUtc { get; set; }
        public string backup { get; set; }
        public string changes { get; set; }


        #endregion

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, null);
        }

        /// <summary>
        /// All three capability flags return false and no unique keys are listed, which fits this
        /// record declaring no record_lock or record_header properties.
        /// </summary>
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

        public string[] GetUniqueKeys()
        {
            List<string> sKeys = new List<string>();
            return sKeys.ToArray();
        }
    }
    #endregion
}
