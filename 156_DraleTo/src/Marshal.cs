/*
 * Implements the rule marshal interface for VMware rules. GetWrap loads a stored rule by name and
 * wraps its translated form, while Wrap, Unwrap and ConvertWrap pass the conversion to
 * OmegaRuleConvert. The Use* queries all answer false and set their lists to null.
 */
using DrareVel;
using TellaVo;
using EvdeNix;
using CyneTec;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DraleTo
{
    /// <summary>
    /// The VMware rule marshal plug-in: wraps VMware rules for the engine and unwraps them back.
    /// </summary>
    [Serializable]
    public class Marshal : MyMarshalByRefObject, OmegaRuleMarshalInterface
    {
        public static string GetProductName()
        {
            // With no AssemblyProductAttribute on the executing assembly, the array is empty and
            // indexing [0] throws IndexOutOfRangeException.
            var productAttribs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            return (productAttribs[0] as AssemblyProductAttribute).Product;
        }

        public OmegaRuleMarshal GetWrap(string name, bool bCallFromEngine)
        {
            // The context is disposed at the end of the block, so the rule is translated and
            // wrapped inside it. An unknown name throws instead of returning null.
            using (var ctx = FenteZo_COPIA.GetDbContext(null))
            {
                var rule = ctx.GetRuleByName(name);

                if (rule == null)
                    throw new Exception(String.Format("Rule '{0}' does not exist", name));

                return OmegaRuleConvert.Wrap(rule.TranslateDbObject());
            }
        }

        public void UpdateParameters(ref OmegaRuleMarshal rule)
        {
        }

        public void UpdateWrapExtra(OmegaRuleMarshal rule, string machine)
        {
        }

        public bool UseDelta(OmegaRuleMarshal rule)
        {
            return false;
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
            // Copies assemblyPrefix from the marshal object onto the unwrapped rule after
            // conversion, so the result keeps its source's prefix.
            var result = OmegaRuleConvert.Unwrap(rule);
            result.assemblyPrefix = rule.assemblyPrefix;
            return result;
        }
    }
}
