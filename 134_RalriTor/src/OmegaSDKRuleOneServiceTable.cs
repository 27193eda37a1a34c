/*
 * Row for one service inside a service rule, with regex and macro switches and a navigation to its
 * OmegaSDKRuleServiceTable. Its checksum, taken with no child list, is added to the parent's by
 * OmegaSDKRuleServiceTable.calculateCheckSumHelper.
 */
using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using RalriTor.Helper;


namespace RalriTor
{
    public class OmegaSDKRuleOneServiceTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public String display_name { get; set; }
        public String service_name { get; set; }
        public Boolean use_regexp { get; set; }
        public Boolean use_macro { get; set; }
        
        public virtual OmegaSDKRuleServiceTable parent { get; set; }


        public String calculateCheckSum() { return Helper.Utilities.calculateCheckSum(this, null); }

    }
}
