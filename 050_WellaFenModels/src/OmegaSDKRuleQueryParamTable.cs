using RalriTor.Helper;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WellaFen.Models
{
    /// <summary>
    /// represents a parameter of type = {Image, Number, Text} to bind the query
    /// </summary>
    public class OmegaSDKRuleQueryParamTable
    {
        /// <summary>
        /// internall identifier of the param
        /// </summary>
        public Guid uuid { get; set; }

        /// <summary>
        /// reference to the sqlQuery
        /// </summary>
        public Guid mother_uuid { get; set; }

        /// <summary>
        /// name of the param. will be replaced in the sql
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// image, text, number
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// the value of the parameter
        /// </summary>
        public string value { get; set; }

        /// <summary>
        /// 1: In, 2: Out
        /// </summary>
        public int direction { get; set; }

        public virtual OmegaSDKRuleOracleQueryTable parent { get; set; }

        public String calculateCheckSum()
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleQueryParamTable>(this, null);
        }

    }
}
