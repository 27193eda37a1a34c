/*
 * Holds one rule attached to a relator: the rule, an assembly prefix, its parameters and action,
 * and flags for firing always, action_output_as_rca and marking it a prerequisite. It links back
 * by mother_uuid and parent. Its checksum, taken without children, is the first group the relator
 * collects.
 */
using System;
using RalriTor;

namespace TorsaTor.Models
{
    public class OmegaRelatorRuleTable
    {
        //	id	
        public Guid uuid { get; set; }
        //	mom_id
        public Guid mother_uuid { get; set; }
        //	rule
        public String rule { get; set; }
        //	assembly_prefix
        public String assembly_prefix { get; set; }
        //	parameters
        public String parameters { get; set; }
        //	action
        public String action { get; set; }
        //	fire_event_always
        public Boolean fire_event_always { get; set; }
        //	action_output_as_rca
        public Boolean action_output_as_rca { get; set; }
        //	prerequisite
        public Boolean prerequisite { get; set; }
        //parent 
        public virtual OmegaRelatorTable parent { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, null);
        }
    }
}
