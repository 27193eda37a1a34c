/*
 * Loads SIEM rule definitions from JSON. The built-in list comes from an embedded resource, and
 * rules from a SIEMLogic.json file beside the assembly are then laid over it, matched by uuid. A
 * user rule with a known uuid replaces the built-in one, and a rule with an unknown uuid is added.
 * A copy of the built-in JSON is written out as SIEMLogic.json.tmpl. If the embedded resource
 * can't be read or parsed, the result is an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrareVel;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using System.IO;

namespace DalveTra
{
    public class SIEMLogic
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Key used to match a user rule against a built-in rule during the merge.
        /// </summary>
        public Guid uuid { get; set; }

        public string DisplayName { get; set; }
        public string Sql { get; set; }
        public string Sql2 { get; set; }
        public string MachineColumn { get; set; }
        public string InstanceColumn { get; set; }
        public string MetricColumn { get; set; }
        public string TimeColumn { get; set; }
        public string ObjectName { get; set; }
        public string CounterName { get; set; }
        public string InstanceName { get; set; }
        public string[] InstanceNames { get; set; }
        public string PS { get; set; }
        /// <summary>
        /// Stays true when the JSON omits the property, because deserialization keeps the
        /// initializer value.
        /// </summary>
        public bool UseUtc { get; set; } = true;
        public bool? LessThan { get; set; }
        public string ConditionText { get; set; }
        public string UnitText { get; set; }
        public PAST_UNIT unit { get; set; }
        public string Summary { get; set; }
        public string Comment { get; set; }
        public bool? NoSaveData { get; set; }
        public string ConsoleComment { get; set; }
        public bool? hardcodeLogic { get; set; }

        public List<SIEMLogicParam> Params { get; set; }

        /// <summary>
        /// Prefers a file of this name in the assembly directory and falls back to the embedded
        /// resource DalveTra.JSON.{json}. The caller must dispose the reader.
        /// </summary>
        private static StreamReader GetJsonStreamReader(string json)
        {
            string strPath = Utilities.GetCurrentAssemblyDirectory() + $@"\{json}";
            if (File.Exists(strPath))
            {
                return new StreamReader(strPath);
            }

            Assembly _assembly = Assembly.GetExecutingAssembly();
            // If no resource has this name, the stream is null and the StreamReader constructor
            // throws.
            return new StreamReader(_assembly.GetManifestResourceStream($"DalveTra.JSON.{json}"));
        }

        public static List<SIEMLogic> GetLogicTemplate()
        {
            List<SIEMLogic> rules = new List<SIEMLogic>();
            try
            {
                string json;
                using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("DalveTra.JSON.SIEMLogic.json")))
                {
                    json = reader.ReadToEnd();
                }

                rules = JsonConvert.DeserializeObject<List<SIEMLogic>>(json);
                try
                {
                    // A failed write is only logged, so loading goes on.
                    File.WriteAllText(Utilities.GetCurrentAssemblyDirectory() + @"\SIEMLogic.json.tmpl", json);
                }
                catch (Exception ex)
                {
                    log.Warn("Unable to write SIEM logic template copy", ex);
                }

                // Merge what the user has customized
                try
                {
                    // A missing or unparsable user file throws here, and the empty catch keeps the
                    // list as merged so far.
                    json = File.ReadAllText(Utilities.GetCurrentAssemblyDirectory() + @"\SIEMLogic.json");
                    List<SIEMLogic> logic = JsonConvert.DeserializeObject<List<SIEMLogic>>(json);
                    foreach (var userLogic in logic)
                    {
                        // For example, built-in rules A, B, C merged with user rules B' and D give
                        // A, C, B', D.
                        var rule = rules.Where(m => m.uuid == userLogic.uuid).FirstOrDefault();
                        if (rule == null)
                        {
                            rules.Add(userLogic);
                            log.InfoFormat("*** ADDED Custom SIEM Logic: {0}", userLogic.DisplayName);
                        }
                        else
                        {
                            // Remove followed by Add moves the replacement to the end instead of
                            // keeping the old position.
                            rules.Remove(rule);
                            rules.Add(userLogic);
                            log.InfoFormat("*** REPLACED Custom SIEM Logic: {0}", userLogic.DisplayName);
                        }
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                log.Error("Failed to load SIEM logic template", ex);
                // Discards any partly built list so callers get an empty one.
                rules = new List<SIEMLogic>();
            }

            return rules;
        }
    }
}
