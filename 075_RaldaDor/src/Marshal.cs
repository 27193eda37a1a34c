/*
 * Converts rules between their base and marshaled forms and loads stored rules by name from a
 * database context. For web session rules it can expand parameters that mention file, CSV or ODBC
 * sources. GetWrap looks a rule up, translates it, expands it only for engine calls, then wraps
 * it. UpdateParameters does the same expansion on an already wrapped rule. The Use queries all
 * answer false with null lists, and the two Extra handlers do nothing.
 */
namespace RaldaDor
{
    using DrareVel;
    using static JalteDor.StringExtensions;
    using RalriTor;
    using TellaVo;
    using FenvoTor;
    using SyvaVia;
    using ObmeTo;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Xml.Serialization;

    [Serializable]
    public class Marshal : MyMarshalByRefObject, OmegaRuleMarshalInterface
    {
        public static string GetProductName()
        {
            // Reads the product attribute declared on the executing assembly itself, not on any
            // inherited attribute.
            AssemblyProductAttribute attribute = (AssemblyProductAttribute) Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false);
            return attribute.Product;
        }

        private void ExpandRuleParameters(OmegaRuleBase data)
        {
            // Only web session rules carry parameters; every other rule type passes through
            // unchanged.
            if (data is OmegaSDKRuleWebSession)
            {
                OmegaSDKRuleWebSession session = data as OmegaSDKRuleWebSession;
                if (!string.IsNullOrEmpty(session.parameters))
                {
                    List<string> strings = new List<string>();
                    strings.Add("<FILE>");
                    strings.Add("<CSV>");
                    strings.Add("<ODBC>");
                    // Upper-casing first lets the markers match whatever their case; with no
                    // marker present, expanded_parameters is left as it was.
                    if (session.parameters.ToUpper().ContainsAny(strings, true))
                    {
                        // Splits on CR and LF with empty entries dropped, then trims, so
                        // "a\r\n\r\n b" becomes ["a", "b"].
                        List<string> source = session.parameters.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList<string>().ConvertAll<string>(delegate (string p) {
                            return p.Trim();
                        });
                        source = RTPParam.Parse(source);
                        // The expanded lines go into a separate field, so the raw parameters stay
                        // intact.
                        session.expanded_parameters = string.Join(Environment.NewLine, source);
                    }
                }
            }
        }

        public OmegaRuleMarshal GetWrap(string name, bool bCallFromEngine)
        {
            OmegaRuleMarshal marshal;
            // The context is disposed when this block ends, so translation and wrapping both
            // finish while it is open.
            using (ObmeToContext context = PelvatraOmegaWebDefender_COPIA.GetDbContext(null))
            {
                OmegaSDKRuleTable rule = context.GetRuleByName(name);
                if (rule == null)
                {
                    throw new Exception(string.Format("Rule '{0}' does not exist", name));
                }
                OmegaRuleBase data = rule.TranslateDbObject();
                if (bCallFromEngine)
                {
                    // Expansion happens only for engine calls; other callers get the parameters
                    // unexpanded.
                    this.ExpandRuleParameters(data);
                }
                marshal = OmegaRuleConvert.Wrap(data);
            }
            return marshal;
        }

        public void HandleResExtra(string machine, string json)
        {
        }

        public OmegaRuleBase Unwrap(OmegaRuleMarshal rule)
        {
            OmegaRuleBase result = OmegaRuleConvert.Unwrap(rule);
            // Copies the prefix from the marshaled rule, overwriting any value the conversion
            // produced.
            result.assemblyPrefix = rule.assemblyPrefix;
            return result;
        }

        public void UpdateParameters(ref OmegaRuleMarshal rule)
        {
            OmegaRuleBase data = OmegaRuleConvert.Unwrap(rule);
            this.ExpandRuleParameters(data);
            // The caller's reference is replaced by a newly wrapped rule built from the expanded
            // data.
            rule = OmegaRuleConvert.Wrap(data);
        }

        public void UpdateWrapExtra(OmegaRuleMarshal rule, string machine)
        {
        }

        public OmegaRuleMarshal Wrap(OmegaRuleBase rule)
        {
            return OmegaRuleConvert.Wrap(rule);
        }

        public OmegaRuleBase ConvertWrap(string type, string json)
        {
            return OmegaRuleConvert.Convertwrap(type, json);
        }

        public bool UseDelta(OmegaRuleMarshal rule)
        {
            return false;
        }

        public bool UseEID(OmegaRuleMarshal rule, out List<string> EIDs)
        {
            EIDs = null;
            return false;
        }

        public bool UseLocation(OmegaRuleMarshal rule, out List<string> locations)
        {
            locations = null;
            return false;
        }

        public bool UseMGroup(OmegaRuleMarshal rule, out List<string> groups)
        {
            groups = null;
            return false;
        }
    }
}
