/*
 * Holds one escalation entry of a relator: an alert with rank and two parameters, the minutes
 * after which it fires, and an optional repeat interval. A null repeat_every_minutes stays
 * distinct from zero. It links back by mother_uuid and parent and checksums itself without
 * children, for OmegaRelatorTable to collect.
 */
using System;
using RalriTor;

namespace TorsaTor.Models
{
    public class OmegaRelatorEscalationTable
    {
        //	id	
        public Guid uuid { get; set; }
        //	mom_id
        public Guid mother_uuid { get; set; }
        //	alert
        public String alert { get; set; }
        //	rank
        public Int32 rank { get; set; }
        //	param_1
        public String param_1 { get; set; }
        //	param_2
        public String param_2 { get; set; }
        //  fire_after_minutes
        public Int32 fire_after_minutes { get; set; }
        //  repeat_every_minutes
        public Int32? repeat_every_minutes { get; set; }
        //parent 
        public virtual OmegaRelatorTable parent { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, null);
        }
    }
}
