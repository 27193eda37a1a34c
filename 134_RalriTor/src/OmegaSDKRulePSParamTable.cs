/*
 * Row for one named parameter of a script rule, linked to its OmegaSDKRulePSTable; its checksum,
 * taken with no child list, becomes part of the parent's.
 */
using System;
using Newtonsoft.Json;
using RalriTor;
using RalriTor.Helper;

namespace RalriTor
{
    public class OmegaSDKRulePSParamTable 
    { 
        public enum OPT_PARAM_TYPE { STRING = 0 }
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public String name { get; set; }
        /// <summary>
        /// A plain Int32; OPT_PARAM_TYPE defines only STRING = 0.
        /// </summary>
        public Int32 type { get; set; }
        public String value { get; set; }

        public virtual OmegaSDKRulePSTable parent { get; set; }

        public String calculateCheckSum()
        {
            return Helper.Utilities.calculateCheckSum(this, null);
        }
    }
}
