/*
 * Tracks the state of one port on one machine, unique by machine and port. It holds a Boolean
 * status, the last alive and last poll times, traffic rates and byte totals, wifi client and guest
 * counts, and a poll count. Most measurements are nullable, so a missing value stays distinct from
 * zero. It has no standard header or RowVersion and checksums itself with no children.
 */
using System;
using System.Collections.Generic;
using RalriTor;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace TorsaTor.Models
{
    /// <summary>
    /// last_poll_time_utc is the only non-nullable time here, so a new object holds
    /// DateTime.MinValue there until it is set. last_alive_time_utc starts as null.
    /// </summary>
    public class OmegaSLAStatusTable : COPIA_Object
    {
        //id	
        public Guid uuid { get; set; }
        //	machine	
        public String machine {get;set;}
        //	port	
        public String port {get;set;}
        //	status	
        public Boolean status {get;set;}
        //	relator
        public String relator { get; set; }
        //	last_alive_time_utc
        public DateTime? last_alive_time_utc { get; set; }
        //	use_fina
        public Boolean use_fina { get; set; }
        //	description
        public String description { get; set; }
        //	port_status_value
        public Int32? port_status_value { get; set; }
        //	port_stpstate_value
        public Int32? port_stpstate_value { get; set; }
        //	port_disabled
        public Boolean? port_disabled { get; set; }
        //	in_mbps
        public Double? in_mbps { get; set; }
        //	out_mbps
        public Double? out_mbps { get; set; }
        //	in_mbytes
        public Double? in_mbytes { get; set; }
        //	out_mbytes
        public Double? out_mbytes { get; set; }
        //  wifi_clients
        public Int32? wifi_clients { get; set; }
        //  wifi_guests
        public Int32? wifi_guests { get; set; }
        //	total_polls
        public Double? total_polls { get; set; }
        //	last_poll_time_utc
        public DateTime last_poll_time_utc { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, null);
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
        public String[] GetUniqueKeys()
        {
            List<String> keys = new List<string>();
            keys.Add("machine");
            keys.Add("port");
            return keys.ToArray();
        }
    }
}
