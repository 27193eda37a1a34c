/*
 * Describes a query-based rule: statement text, an optional timeout, column and option values,
 * result display flags, three counter-naming strings and a list of OmegaSDKRuleQueryParam entries,
 * all DataMembers, so the whole graph serializes together.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace JalreTec
{
    [Serializable, DataContractAttribute()]
    public class OmegaSDKRuleOracleQuery : TellaVo.OmegaRuleBase
    { 
        [DataMember()]
        public string StatementToExecute { get; set; }

        /// <summary>
        /// Nullable, so an absent timeout stays distinct from zero.
        /// </summary>
        [DataMember()]
        public Nullable<int> SQLTimeout { get; set; }

        [DataMember()]
        public string CheckOption { get; set; }

        [DataMember()]
        public Nullable<int> ComparisonColumn { get; set; }

        [DataMember()]
        public Nullable<int> ExecuteOption { get; set; }

        [DataMember()]
        public Nullable<int> PerfColumn { get; set; }

        [DataMember()]
        public string RuleCondition { get; set; }

        [DataMember()]
        public bool BreakRuleWhenOracleNotAvailable { get; set; }

        [DataMember()]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }

        [DataMember()]
        public bool IncludeCompleteQueryResult { get; set; }

        [DataMember()]
        public bool SaveFirstRow { get; set; }

        [DataMember()]
        public bool SavePerfData { get; set; }

        [DataMember()]
        public bool ShowQueryInResult { get; set; }

        [DataMember()]
        public bool ShowResultInTabularFormat { get; set; }

        [DataMember()]
        public string Object { get; set; }

        [DataMember()]
        public string Counter { get; set; }

        [DataMember()]
        public string Instance { get; set; }

        /// <summary>
        /// No initializer, so the list is null until assigned, and also after deserializing data
        /// that omits it.
        /// </summary>
        [DataMember()]
        public List<OmegaSDKRuleQueryParam> omegasdkrulequeryparams { get; set; }
    }

    /// <summary>
    /// One parameter entry: a name, a value kept as a string, and two integer codes.
    /// </summary>
    [Serializable, DataContractAttribute()]
    public class OmegaSDKRuleQueryParam
    {
        [DataMember()]
        public string name { get; set; }

        /// <summary>
        /// Plain int, unlike the nullable fields of the rule class, so it always has a value and
        /// defaults to 0.
        /// </summary>
        [DataMember()]
        public int type { get; set; }

        [DataMember()]
        public string value { get; set; }

        [DataMember()]
        public int direction { get; set; }
    }
}
