/*
 * Converts rules between the wrapped OmegaRuleMarshal form and OmegaRuleBase, and passes rule
 * lookup, delta checks and per-machine extra data to a new Api instance on each call. UseDelta and
 * UpdateWrapExtra both unwrap the rule through Unwrap, which carries the assemblyPrefix over,
 * before calling Api. The location, EID and group queries return false with null lists.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using TellaVo;
using ObnoLia;
using TorsaTor;
using RalriTor;
using AAMHelper;
using BrireVia;
using TelbeTia;
using AAMWebApiData;

namespace DalvoTia
{
    [Serializable]
    public class Marshal : OmegaRuleMarshalInterface
    {
        /// <summary>
        /// The bCallFromEngine flag is not read, and the rule fetched by name is wrapped directly.
        /// </summary>
        public OmegaRuleMarshal GetWrap(string name, bool bCallFromEngine)
        {
            Api m = new Api();
            
            return OmegaRuleConvert.Wrap(m.GetRule(name));
        }

        public void UpdateParameters(ref OmegaRuleMarshal rule)
        {
        }

        public bool UseDelta(OmegaRuleMarshal rule)
        {
            // Any exception from unwrapping or from Api is caught and reported as false instead of
            // being thrown.
            try
            {
                OmegaRuleBase replaceRule = Unwrap(rule);
                Api m = new Api();
                return m.UseDelta(replaceRule);
            }
            catch
            {
                return false;
            }
        }

        public bool UseLocation(OmegaRuleMarshal rule, out List<string> locations)
        {
            locations = null;
            return false;
        }

        public bool UseEID(OmegaRuleMarshal rule, out List<string> EIDs)
        {
            EIDs = null;
            return false;
        }

        public bool UseMGroup(OmegaRuleMarshal rule, out List<string> groups)
        {
            groups = null;
            return false;
        }

        public void UpdateWrapExtra(OmegaRuleMarshal rule, string machine)
        {
            try
            {
                OmegaRuleBase replaceRule = Unwrap(rule);
                Api m = new Api();
                // The dictionary is created on first use, and keys are upper-cased, so "host1" and
                // "HOST1" write the same entry.
                if (rule.extraJsons == null)
                {
                    rule.extraJsons = new Dictionary<string, TellaVo.RuleExtraJson>();
                }
                rule.extraJsons[machine.ToUpper()] = m.GetRuleUsedExtra(replaceRule, machine);
            }
            catch
            {
                throw;
            }
        }

        public void HandleResExtra(string machine, string json)
        {
        }

        public OmegaRuleBase ConvertWrap(string type, string json)
        {
            return OmegaRuleConvert.Convertwrap(type, json);
        }

        public OmegaRuleMarshal Wrap(OmegaRuleBase rule)
        {
            return OmegaRuleConvert.Wrap(rule);
        }

        public OmegaRuleBase Unwrap(OmegaRuleMarshal rule)
        {
            OmegaRuleBase result = OmegaRuleConvert.Unwrap(rule);
            // The wrapper's prefix is written last, so it replaces whatever value the conversion
            // left on the result.
            result.assemblyPrefix = rule.assemblyPrefix;
            return result;
        }
    }
    

}
