/*
 * Concrete rule row that answers the four capability questions declared in OmegaSDKRuleTableBase
 * and computes a checksum over the row and its children. calculateCheckSum starts an empty list
 * and calls the virtual calculateCheckSumHelper. Each rule subtype overrides that helper to append
 * its children's checksums before hashing; here the list stays empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace RalriTor
{
    public class OmegaSDKRuleTable : OmegaSDKRuleTableBase
    {
        // The dependencies a product's seed file gives a rule, as JSON text: a field, so no column, checksum or empty export holds it.
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string dependency;

        /// <summary>
        /// A new list per call, so repeated calls never carry over checksums from an earlier one.
        /// </summary>
        public string calculateCheckSum()
        {
            List<string> childCheckSums = new List<string>();
            return calculateCheckSumHelper(childCheckSums);
        }

        virtual protected string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        #region ImplimentBaseObject

        public override bool UseBigIntId()
        {
            return false;
        }

        public override bool StandardHeaderSupported()
        {
            return true;
        }

        public override bool LockSupported()
        {
            return false;
        }

        /// <summary>
        /// Rules are told apart by name alone; a new array is built on each call, so a caller
        /// changing it affects nothing here.
        /// </summary>
        public override string[] GetUniqueKeys()
        {
            return new List<String> { "name" }.ToArray();
        }

        #endregion
    }
}
