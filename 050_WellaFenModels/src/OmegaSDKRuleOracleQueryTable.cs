using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace WellaFen.Models
{
    public class OmegaSDKRuleOracleQueryTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// SQL SELCT statement to execute. limit 1024 chars
        /// </summary>
        public string StatementToExecute { get; set; }

        /// <summary>
        /// number of millisecondsd Oracle to wait for SQL Statement to complete
        /// </summary>
        public int? SQLTimeout { get; set; }

        /// <summary>
        /// this is the oracle query result to compare
        /// </summary>
        public string CheckOption { get; set; }

        /// <summary>
        /// column number of the SQL Result to use for the result compare
        /// </summary>
        public int? ComparisonColumn { get; set; }

        /// <summary>
        /// 1 = scaler query; 3 = evaluate first row
        /// </summary>
        public int? ExecuteOption { get; set; }

        /// <summary>
        /// the column in the SQL result that tells the performance value of the query result
        /// </summary>
        public int? PerfColumn { get; set; }

        /// <summary>
        /// the condition that must be met, so that the RULE is broken. In other words, when the condition is met,
        /// the Query has returned a result that was not expected. The condition must be valid Visual Basic Script.
        /// this field is very restricted. do not interoduce fancy characters. avoid words  like and, or, not, ... they are meance from Script language and not related to SQL
        /// </summary>
        public string RuleCondition { get; set; }

        public bool BreakRuleWhenOracleNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }

        /// <summary>
        /// true to dump the entire result of the Query in the alarm result data
        /// </summary>
        public bool IncludeCompleteQueryResult { get; set; }

        /// <summary>
        /// true to dump the first row of the query result in the alarm result data
        /// </summary>
        public bool SaveFirstRow { get; set; }

        /// <summary>
        /// true to dump the last performance value in the alarm result data. true: needs one query to be executed regually to identify the trend.
        /// </summary>
        public bool SavePerfData { get; set; }

        /// <summary>
        /// true to write the query into the alarm result data output
        /// </summary>
        public bool ShowQueryInResult { get; set; }
        public bool ShowResultInTabularFormat { get; set; }
        public string Object { get; set; }
        public string Counter { get; set; }
        public string Instance { get; set; }
        public virtual ICollection<OmegaSDKRuleQueryParamTable> omegasdkrulequeryparams { get; set; }

        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            if (omegasdkrulequeryparams != null)
            {
                foreach (OmegaSDKRuleQueryParamTable p in omegasdkrulequeryparams)
                {
                    childCheckSums.Add(p.calculateCheckSum());
                }
            }
            return Utilities.calculateCheckSum<OmegaSDKRuleOracleQueryTable>(this, childCheckSums);
        }

    }
}
