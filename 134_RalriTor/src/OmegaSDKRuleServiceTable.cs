/*
 * Service rule row: Boolean flags for service states, running, stopped, paused and the pending
 * ones, plus method, action and firing options, on top of the common rule columns. The services it
 * covers are OmegaSDKRuleOneServiceTable rows, and its checksum includes theirs.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalriTor
{
    public class OmegaSDKRuleServiceTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// Each state is its own Boolean, so several can be set at once; nothing here makes them
        /// exclusive.
        /// </summary>
        public Boolean stalled { get; set; }
        public Boolean installed { get; set; }
        public Boolean not_installed { get; set; }
        public Boolean running { get; set; }
        public Boolean stopped { get; set; }
        public Boolean paused { get; set; }
        public Boolean start_pending { get; set; }
        public Boolean stop_pending { get; set; }
        public Boolean continue_pending { get; set; }
        public Boolean pause_pending { get; set; }
        public Int32 method { get; set; }
        public Int32 action { get; set; }
        public Boolean fire_even_corrected { get; set; }
        public Boolean fire_individual { get; set; }
        public Boolean fina { get; set; }
        public Boolean ignore_disabled { get; set; }

        public virtual ICollection<OmegaSDKRuleOneServiceTable> omegasdkruleoneservices { get; set; }


        /// <summary>
        /// Child checksums are added in enumeration order, none for a null collection, then this
        /// row is hashed with that list.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            if (omegasdkruleoneservices != null)
            {
                foreach (OmegaSDKRuleOneServiceTable item in omegasdkruleoneservices) { childCheckSums.Add(item.calculateCheckSum()); }  // add in checkSum of any children
            }

            return Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }

    }
}
