/*
 * Converts rules to and from an OmegaRuleMarshal envelope that carries the rule's JSON together
 * with a type string. Wrap copies name and description, picks the type string from the runtime
 * type and serializes the whole rule. Unwrap and Convertwrap read the type string back, ignoring
 * case, to choose the class to deserialize into. The six type strings must stay matched across all
 * three methods, or a wrapped rule cannot be read back.
 */
using TellaVo;
using Newtonsoft.Json;
using System;

namespace CyraLix
{
    public static class OmegaRuleConvert
    {
        /// <summary>
        /// Uses exact type equality, so a subclass of a listed rule type reaches the exception; a
        /// null rule throws at rule.name before any check.
        /// </summary>
        public static OmegaRuleMarshal Wrap(this OmegaRuleBase rule)
        {
            OmegaRuleMarshal ret = new OmegaRuleMarshal();
            ret.name = rule.name;
            ret.description = rule.description;
            ret.assemblyPrefix = "PelvatraOmegaforActiveDirectory";
            // Starts false; only a PS rule whose script contains one of two marker names turns it
            // on.
            ret.bUseTaskState = false;

            Type type = rule.GetType();
            if (type == typeof(OmegaBaselineRuleService))
            {
                ret.ruleType = "SERVICE";
            }
            else if (type == typeof(OmegaBaselineRulePerf))
            {
                ret.ruleType = "PERFORMANCE";
            }
            else if (type == typeof(OmegaBaselineRulePS))
            {
                ret.ruleType = "PS";
                OmegaBaselineRulePS rulePS = rule as OmegaBaselineRulePS;
                // IndexOf is case-sensitive, so a script containing only settaskstate does not
                // match; a null script makes both lifted comparisons false (null >= 0), leaving
                // the flag false.
                if ((rulePS.script?.IndexOf("SetTaskState") >= 0) || (rulePS.script?.IndexOf("DiscoverSFTPChanges") >= 0))
                {
                    ret.bUseTaskState = true;
                }
            }
            else if (type == typeof(OmegaSDKRuleLDAPQuery))
            {
                ret.ruleType = Constants.RuleLDAPQueryTypeString;
            }
            else if (type == typeof(OmegaSDKRuleDNS))
            {
                ret.ruleType = Constants.RuleDNSTypeString;
            }
            else if (type == typeof(OmegaSDKRuleActiveDirectory))
            {
                ret.ruleType = Constants.RuleActiveDirectoryTypeString;
            }
            else
            {
                // A new rule class needs a branch here and matching branches in Unwrap and
                // Convertwrap.
                throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
            }

            // Auto writes $type only where a value's runtime type differs from its declared type;
            // the root rule gets none because no declared type is passed.
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
            };
            ret.json = JsonConvert.SerializeObject(rule, settings);
            return ret;
        }

        /// <summary>
        /// The target class comes from ruleType alone; for example "dns" matches DNS, while a null
        /// ruleType matches nothing and reaches the exception.
        /// </summary>
        public static OmegaRuleBase Unwrap(OmegaRuleMarshal rule)
        {
            // None means any $type properties in the JSON are not used to pick types.
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.None,
            };
            if (string.Compare(rule.ruleType, "SERVICE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleService>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "PERFORMANCE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePerf>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "PS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, Constants.RuleLDAPQueryTypeString, true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleLDAPQuery>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, Constants.RuleDNSTypeString, true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDNS>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, Constants.RuleActiveDirectoryTypeString, true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleActiveDirectory>(rule.json, settings);
            }
            else
                throw new Exception(string.Format("Unknown type: {0}", rule.ruleType));
        }

        /// <summary>
        /// Same mapping as Unwrap but from a bare type string and JSON, passing no settings object,
        /// so TypeNameHandling is left at its default.
        /// </summary>
        public static OmegaRuleBase Convertwrap(string type, string json)
        {
            if (string.Compare(type, "SERVICE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleService>(json);
            }
            else if (string.Compare(type, "PERFORMANCE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePerf>(json);
            }
            else if (string.Compare(type, "PS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(json);
            }
            else if (string.Compare(type, Constants.RuleLDAPQueryTypeString, true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleLDAPQuery>(json);
            }
            else if (string.Compare(type, Constants.RuleDNSTypeString, true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDNS>(json);
            }
            else if (string.Compare(type, Constants.RuleActiveDirectoryTypeString, true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleActiveDirectory>(json);
            }
            else
                throw new Exception(string.Format("Unknown type: {0}", type));
        }
    }
}
