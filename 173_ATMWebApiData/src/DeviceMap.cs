/*
 * Data contracts for the device map. ManagedDeviceLink describes one connection between two device
 * ports, possibly through devices in between, and MapDot places one device at X and Y coordinates
 * with display settings. GetDistinctKey turns a link into a case-insensitive key, so two records
 * of the same link listed in opposite order give equal keys.
 */
using System.Collections.Generic;
using System;

namespace ATMWebApiData
{
    #region ManagedDeviceLink
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class ManagedDeviceLink
    {
        [System.Runtime.Serialization.DataMember]
        public string device_1 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string port_1 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string system_name_1 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string device_2 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string port_2 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string system_name_2 { get; set; }
        /// <summary>
        /// The order of devices_in_between does not matter to GetDistinctKey, which sorts a copy
        /// before joining.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string[] devices_in_between { get; set; }
        [System.Runtime.Serialization.DataMember]
        public ManagedDeviceLinkType type { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool neighbor { get; set; } //hint client's map graph not to draw it, just provide information
        /// <summary>
        /// Builds the key from the two ends, putting the smaller device name first by
        /// case-insensitive compare and joining the parts with tabs. It then appends the sorted
        /// in-between devices and upper-cases the whole key. Example: device_1 sw2 port 1 and
        /// device_2 sw1 port 5 compare greater, so the key is SW1, 5, SW2, 1 separated by tabs, and
        /// the reversed record gives the same key. When both names are equal ignoring case,
        /// device_2 always goes first, so swapping the ends of such a link changes the key.
        /// </summary>
        public string GetDistinctKey()
        {
            string strKey = string.Empty;
            if (string.Compare(this.device_1, this.device_2, true) < 0)
            {
                strKey = this.device_1 + "\t" + this.port_1 + "\t" + this.device_2 + "\t" + this.port_2;
            }
            else
            {
                strKey = this.device_2 + "\t" + this.port_2 + "\t" + this.device_1 + "\t" + this.port_1;
            }
            if (this.devices_in_between != null && this.devices_in_between.Length > 0)
            {
                // Sorting a copy leaves the link's own array untouched. The sorted names are
                // joined with commas and appended after one tab.
                List<string> lstInbetweens = new List<string>(devices_in_between);
                lstInbetweens.Sort();
                strKey += ("\t" + string.Join(",", lstInbetweens));
            }
            return strKey.ToUpper();
        }
    }
    #endregion

    #region MapDot

    /// <summary>
    /// One device's spot on the map with its icon, custom text, display value, color and link
    /// target. Nothing here checks the coordinates or values.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class MapDot
    {
        [System.Runtime.Serialization.DataMember]
        public string device { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double X { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double Y { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string icon { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string custom_text { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? display { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string color { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string link_to { get; set; }
    }
    #endregion
}
