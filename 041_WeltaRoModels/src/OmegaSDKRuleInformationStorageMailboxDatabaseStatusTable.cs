/*
 * Rule row type derived from OmegaSDKRuleTable that adds only the string extra and routes its
 * checksum through the shared generic helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor;
using RalriTor.Helper;

namespace WeltaRo.Models
{
    public class OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// May be null; nothing here checks it.
        /// </summary>
        public string extra { get; set; }

        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable>(this, childCheckSums);
        }

    }

}
