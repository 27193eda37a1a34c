/*
 * Turns performance rule settings into counter requests and decides which counter instances they
 * cover. GetCounterList expands a rule into one or more PerfCounterReq objects. Each request can
 * build its instance string and counter path, and can test a concrete instance name through
 * MatchInstance. UseWildcard and bUseWildcard apply the same test to a sub-counter and to a
 * request, telling whether the instance setting can cover more than one instance. ParsePrevVals
 * reads a JSON list of previous values, and GetSavePrdOption reduces two flags to one
 * SavePrdOption.
 */
namespace TellaVo
{
    using DrareVel;
    using DrasaRex;
    using TalbeVo;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using System.Runtime.CompilerServices;
    using System.Security;

    public static class PerfRuleExtension
    {
        /// <summary>
        /// True when the instance setting may select several instances: any exclusion list, any
        /// regular expression, or an include list holding '*' or '?'. For example, an included
        /// "_Total" gives false, an included "sql*" gives true and an excluded "_Total" gives true;
        /// a null or empty instance always gives false.
        /// </summary>
        public static bool UseWildcard(this OmegaRuleOneCounter counter)
        {
            if ((counter.perf_instance == null) || (counter.perf_instance.Length == 0))
            {
                return false;
            }
            if (!counter.perf_instance_include)
            {
                return true;
            }
            if (counter.instance_use_regexp)
            {
                return true;
            }
            return (counter.perf_instance.IndexOf('*') >= 0) || (counter.perf_instance.IndexOf('?') >= 0);
        }

        /// <summary>
        /// save_prd_only is checked first, so it wins when both flags are set; with neither set the
        /// result is NO_SAVE_PRD.
        /// </summary>
        public static SavePrdOption GetSavePrdOption(this OmegaBaselineRulePerf rule)
        {
            if (rule.save_prd_only)
            {
                return SavePrdOption.SAVE_PRD_ONLY;
            }
            if (rule.save_to_apu)
            {
                return SavePrdOption.SAVE_PRD;
            }
            return SavePrdOption.NO_SAVE_PRD;
        }

        /// <summary>
        /// Always assigns a new list, which is empty only when rule_option is 2 and there are no
        /// sub-counters or only skipped ones.
        /// </summary>
        public static void GetCounterList(this OmegaBaselineRulePerf rule, out List<PerfCounterReq> counters)
        {
            counters = new List<PerfCounterReq>();
            // Option 2 takes counters from the sub-rule list; every other value, named or not,
            // builds a single request from the rule's own fields.
            switch (rule.rule_option)
            {
                case 0:
                case 1:
                default:
                {
                    PerfCounterReq req = new PerfCounterReq {
                        perf_object = rule.perf_object,
                        perf_counter = rule.perf_counter,
                        perf_instance_include = rule.perf_instance_include,
                        perf_instance = rule.perf_instance,
                        instance_use_regexp = rule.instance_use_regexp
                    };
                    counters.Add(req);
                    break;
                }
                case 2:
                    if (rule.omegaruleonecounters != null)
                    {
                        foreach (OmegaRuleOneCounter counter in rule.omegaruleonecounters)
                        {
                            // Sub-counters with subrule_type 1 are left out of the request list.
                            if (counter.subrule_type != 1)
                            {
                                PerfCounterReq item = new PerfCounterReq {
                                    perf_object = counter.perf_object,
                                    perf_counter = counter.perf_counter,
                                    perf_instance_include = counter.perf_instance_include,
                                    perf_instance = counter.perf_instance,
                                    instance_use_regexp = counter.instance_use_regexp
                                };
                                counters.Add(item);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Any exception during parsing, such as malformed JSON, is swallowed and returned as null,
        /// so callers must test for null. TypeNameHandling.None stops type names in the JSON from
        /// choosing which .NET types get built.
        /// </summary>
        public static List<PerfLastValue> ParsePrevVals(this string extraJson)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<PerfLastValue>>(extraJson, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None });
            }
            catch
            {
                return null;
            }
        }
    }

    public class PerfCounterReq
    {
        public string perf_object { get; set; }

        public string perf_counter { get; set; }

        public bool perf_instance_include { get; set; }

        public string perf_instance { get; set; }

        public bool instance_use_regexp { get; set; }

        public string counterInstance
        {
            get
            {
                return PerfHelper.ComposeCounterInstance(this.perf_instance_include, this.perf_instance, this.instance_use_regexp);
            }
        }

        public string counterPath
        {
            get
            {
                return Utilities.ComposeCounterPath(null, this.perf_object, this.perf_counter, this.counterInstance);
            }
        }

        public bool bUseWildcard
        {
            get
            {
                if ((this.perf_instance == null) || (this.perf_instance.Length == 0))
                {
                    return false;
                }
                if (!this.perf_instance_include)
                {
                    return true;
                }
                if (this.instance_use_regexp)
                {
                    return true;
                }
                return (this.perf_instance.IndexOf('*') >= 0) || (this.perf_instance.IndexOf('?') >= 0);
            }
        }

        /// <summary>
        /// An empty pattern matches only a null or empty instance. Otherwise the pattern test is
        /// inverted when perf_instance_include is false, so the list names instances to skip. For
        /// example, pattern "_Total" with include false rejects "_total" and accepts "sqlservr".
        /// </summary>
        public bool MatchInstance(string instance)
        {
            if ((this.perf_instance == null) || (this.perf_instance.Length == 0))
            {
                return (instance == null) || (instance.Length == 0);
            }
            bool flag = this.MatchInstanceHelper(instance);
            if (!this.perf_instance_include)
            {
                flag = !flag;
            }
            return flag;
        }

        private bool MatchInstanceHelper(string instance)
        {
            // In regex mode the whole pattern is one case-insensitive expression and is not split
            // on '|'.
            if (this.instance_use_regexp)
            {
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(this.perf_instance, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                return regex.IsMatch(instance);
            }
            // A lone "*" matches every instance without building any pattern.
            if (this.perf_instance == "*")
            {
                return true;
            }
            // Otherwise the pattern is a '|'-separated list whose trimmed parts are tried in turn.
            // Parts holding '*' or '?' go through the like-pattern helper; other parts need a
            // case-insensitive exact match. For "sql* | _Total", instance "_TOTAL" fails the first
            // part and equals the second, so the result is true.
            string[] collection = this.perf_instance.Split(new char[] { '|' });
            List<string> list = Array.ConvertAll<string, string>(collection, (Converter<string, string>) (p => p.Trim())).ToList<string>();
            foreach (string str in list)
            {
                if ((str.IndexOf('*') >= 0) || (str.IndexOf('?') >= 0))
                {
                    if (Utilities.IsLikeRegEx(str, false, false, false).IsMatch(instance))
                    {
                        return true;
                    }
                }
                else if (string.Compare(instance, str, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
