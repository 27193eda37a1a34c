/*
 * Holds the counts and name lists gathered during an import, plus a lookup of rule type ids to
 * names. The default constructor sets every counter to zero and creates every dictionary and list
 * empty, so callers can add to them without null checks. The copy constructor builds new
 * dictionaries and lists, so adding to or removing from the copy leaves the source untouched.
 * GetRuleTypeUUIF2Name reads its map from a JSON resource embedded in the running assembly rather
 * than from disk.
 */
using DrareVel;
using BrireVia;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TellaVo
{
    [Serializable]
    public class ImportBKUSummary
    {
        public int added { get; set; }
        public int updated { get; set; }
        public int skipped { get; set; }
        public int failed { get; set; }
        public int excluded { get; set; }
        public Dictionary<string, string> dictOld2NewRules { get; set; }
        public Dictionary<string, string> definedRules { get; set; }
        public Dictionary<string, string> repository { get; set; }
        public List<string> sla { get; set; }
        public List<string> down { get; set; }
        public List<string> perf { get; set; }
        public List<string> service { get; set; }
        public List<string> wmi { get; set; }
        public List<string> ps { get; set; }
        public List<string> eventlog { get; set; }
        public List<ImportBKUGSO> gso { get; set; }

        public ImportBKUSummary()
        {
            added = 0;
            updated = 0;
            skipped = 0;
            failed = 0;
            excluded = 0;
            dictOld2NewRules = new Dictionary<string, string>();
            definedRules = new Dictionary<string, string>();
            repository = new Dictionary<string, string>();
            sla = new List<string>();
            down = new List<string>();
            perf = new List<string>();
            service = new List<string>();
            wmi = new List<string>();
            ps = new List<string>();
            eventlog = new List<string>();
            gso = new List<ImportBKUGSO>();
        }

        /// <summary>
        /// Expects every collection on bku to be non-null, as the default constructor leaves them;
        /// a null one throws while copying.
        /// </summary>
        public ImportBKUSummary(ImportBKUSummary bku)
        {
            this.added = bku.added;
            this.updated = bku.updated;
            this.skipped = bku.skipped;
            this.failed = bku.failed;
            this.excluded = bku.excluded;
            // Each dictionary is copied key by key into a new instance, so later edits to either
            // summary's maps stay separate.
            this.dictOld2NewRules = new Dictionary<string, string>();
            foreach (string key in bku.dictOld2NewRules.Keys)
            {
                dictOld2NewRules[key] = bku.dictOld2NewRules[key];
            }
            this.definedRules = new Dictionary<string, string>();
            foreach (string key in bku.definedRules.Keys)
            {
                definedRules[key] = bku.definedRules[key];
            }
            this.repository = new Dictionary<string, string>();
            foreach (string key in bku.repository.Keys)
            {
                repository[key] = bku.repository[key];
            }
            this.sla = bku.sla.ToList();
            this.down = bku.down.ToList();
            this.perf = bku.perf.ToList();
            this.service = bku.service.ToList();
            this.wmi = bku.wmi.ToList();
            this.ps = bku.ps.ToList();
            this.eventlog = bku.eventlog.ToList();
            // ToList copies only the list, so both summaries still share the same ImportBKUGSO
            // objects.
            this.gso = bku.gso.ToList();
        }

        /// <summary>
        /// Each call reopens the resource and deserializes it again; nothing is cached, so callers
        /// get a fresh dictionary every time.
        /// </summary>
        public static Dictionary<Guid, string> GetRuleTypeUUIF2Name()
        {
            Assembly _assembly = Assembly.GetExecutingAssembly();
            // If the resource name does not match an embedded resource, the stream is null and the
            // StreamReader constructor throws.
            using (StreamReader reader = new StreamReader(_assembly.GetManifestResourceStream("TellaVo.JSON.ruletypes.json")))
            {
                return JsonConvert.DeserializeObject<Dictionary<Guid, string>>(reader.ReadToEnd());
            }
        }
    }
}
