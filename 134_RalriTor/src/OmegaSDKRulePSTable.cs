/*
 * Script rule row that adds timeout, title and script text to the common rule columns, with its
 * parameters as child rows.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalriTor;

namespace RalriTor
{
    public class OmegaSDKRulePSTable : OmegaSDKRuleTable
    {
        public Int32? timeout { get; set; }
        public Boolean broken_if_timeout { get; set; }
        public String title { get; set; }
        public Boolean hide_script { get; set; }
        public String script { get; set; }
        public String pre_script { get; set; }

        public virtual ICollection<OmegaSDKRulePSParamTable> omegasdkrulepsparams { get; set; }

        /// <summary>
        /// Appends each parameter's checksum, in the collection's enumeration order, to the list
        /// started by calculateCheckSum, then hashes this row with it. A null collection adds
        /// nothing, giving the same list as a rule with no parameters.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            if (omegasdkrulepsparams != null)
            {
                foreach (OmegaSDKRulePSParamTable item in omegasdkrulepsparams) { childCheckSums.Add(item.calculateCheckSum()); }  // add in checkSum of any children
            }

            return Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }

    }
}
