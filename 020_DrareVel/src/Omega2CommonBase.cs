using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DrareVel {
    #region Web Api
    /// <summary>
    /// Used by MaintainedWOs
    /// </summary>
    public class OmegaRunSqlParameter {
        public string name;
        public string value;
        public string type; // string, int, bit, datetime, binary
    }

    #region "Request/Response Classes"

    public class ScriptUser {
        public string user { get; set; }
        public string password { get; set; }
    }

    public class VendorCMDBXProp {
        public string name { get; set; }
        public string type { get; set; } // string, int, float, boo, date
        public List<string> values { get; set; }
        public string depend_on { get; set; }
        public string enable_if_value { get; set; }
    }

    public class VendorInfoBase {
        public string name { get; set; }
        public string abbrev { get; set; }
        public string rule { get; set; }
        public List<string> supported_node_types { get; set; }
        public List<VendorCMDBXProp> cmdbx_props { get; set; }
        // Flags in Vendor.mde
        public bool? syslog { get; set; }
        public bool? snmptrap { get; set; }
        public bool? chromium { get; set; }
    }

    #endregion

    /// <summary>
    /// WebApi subclass returned in WebApiWORes against a restore call
    /// Also used by ImportRestoreManager to track each creation and allow
    /// duplicate naming
    /// </summary>
    public class OmegaRestoreResult {
        public string operation { get; set; } // New, Modified or Unchanged
        public string category { get; set; } // Report, ProbeType...
        public string name { get; set; }
        public string old_name { get; set; }
    }

    /// <summary>
    /// WebApi subclass returned in WebApiWORes: a machine under SLA
    /// </summary>
    public class OmegaManagedDevice {
        public string name { get; set; }
    }

    /// <summary>
    /// WebApi subclass returned in WebApiWORes against a seek call
    /// </summary>
    public class OmegaConnectedDevice {
        /// <summary>
        /// Device port, e.g. Ethernet 1, to connect from
        /// </summary>
        public string port { get; set; }
        /// <summary>
        /// IP address found when we couldn't resolve to a MAC address
        /// </summary>
        public string address { get; set; }
        public bool is_mac_address { get; set; }
        /// <summary>
        /// Far end port, e.g. ether1
        /// </summary>
        public string device_port { get; set; }
        /// <summary>
        /// First word of sys desc
        /// </summary>
        public string sysname { get; set; }
        /// <summary>
        /// If a node of this IP address exists in Omega and is managed
        /// </summary>
        public bool is_managed { get; set; }
        public ConnectedDeviceType type { get; set; }
    }

    /// <summary>
    /// A standard async response block when triggering a long call on WebApi
    /// </summary>
    public class WebApiWORes {
        public WEBAPI_WO_Status status { get; set; }
        public bool bStatusFinal { get; set; } = true;
        public bool bUseWO { get; set; }
        public List<Guid> woUuids { get; set; } = new List<Guid>();
        public string reqWO { get; set; }
        public DateTime dtLastUpdateUtc { get; set; }
        public bool bTouched { get; set; }
        public bool bCancelled { get; set; }
        public DateTime dtStartTime { get; set; }
        public List<string> messages { get; set; } = new List<string>();
        public List<string> all_messages { get; set; } = new List<string>();
        public string other_1 { get; set; }
        public string other_2 { get; set; }
        /// <summary>
        /// Results for a restore of a MaintainedProbes backup against the master db
        /// </summary>
        public List<OmegaRestoreResult> simulation { get; set; }
        /// <summary>
        /// Devices connected to a managed device
        /// </summary>
        public List<OmegaConnectedDevice> connected_devices { get; set; }
        /// <summary>
        /// SLA Machines
        /// </summary>
        public List<OmegaManagedDevice> sla_machines { get; set; }

        public void LogMessage(string user, string message) {
            bTouched = true;
            dtLastUpdateUtc = DateTime.UtcNow;
            messages.Add(message);
            all_messages.Add(DateTime.Now.ToString("dd MMM yyyy HH:mm:ss") + " " + message);
        }

        public int PurgeTimeout {
            get {
                if (status==WEBAPI_WO_Status.COMPLETED || status==WEBAPI_WO_Status.FAILED) {
                    return bTouched ? 5 : 30;
                }
                return 30;
            }
        }
    }
    
    /// <summary>
    /// WebApi response for immediately fired event on a target probe
    /// </summary>
    public class WebApiFireEventStatus {
        public WEBAPI_WO_Status status { get; set; }
        public List<string> messages { get; set; } = new List<string>();
    }

    #endregion
}
