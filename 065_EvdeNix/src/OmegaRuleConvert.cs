/*
 * Converts rule objects to and from OmegaRuleMarshal, which carries a type tag and a JSON body.
 * Wrap maps the runtime class to one of the Constants type strings, or to PS for script rules,
 * copies name and description, and serializes the whole rule with Json.NET. Unwrap reads the tag
 * back, ignoring case, and deserializes the JSON into the matching class with the same settings.
 * Convertwrap does the same dispatch from a bare tag and JSON string but uses default serializer
 * settings. Every path throws a plain Exception for a class or tag it does not know, so a new rule
 * class must be added to all three tables.
 */
using System;
using TellaVo;

using Newtonsoft.Json;

namespace EvdeNix
{
    public static class OmegaRuleConvert
    {
        /// <summary>
        /// Builds a marshal from a non-null rule, which is dereferenced at once. The class test
        /// uses exact type equality, so a subclass of a listed rule, or a base such as
        /// OmegaSDKRuleVMwareStatus itself, reaches the final throw before anything is serialized.
        /// </summary>
        public static OmegaRuleMarshal Wrap(OmegaRuleBase rule)
        {
            OmegaRuleMarshal marshal = new OmegaRuleMarshal();
            marshal.name = rule.name;
            marshal.description = rule.description;
            // Every marshal gets the same fixed prefix and starts with bUseTaskState false; only
            // the script branch below can set it to true.
            marshal.assemblyPrefix = "FenteZo";
            marshal.bUseTaskState = false;

            // The runtime class, not the declared OmegaRuleBase, decides the tag.
            Type t = rule.GetType();
            if (t == typeof(OmegaBaselineRulePS))
            {
                marshal.ruleType = "PS";
                OmegaBaselineRulePS script = rule as OmegaBaselineRulePS;
                // bUseTaskState turns true only when the script text contains SetTaskState or
                // DiscoverSFTPChanges, and IndexOf here is case-sensitive. A script containing
                // "SetTaskState -Value 1" sets the flag, one containing only "settaskstate" does
                // not, and a null script leaves it false.
                if (script.script != null && 
                    ((script.script.IndexOf("SetTaskState") >= 0) || 
                     (script.script.IndexOf("DiscoverSFTPChanges") >= 0)))
                {
                    marshal.bUseTaskState = true;
                }
            }
            else if (t == typeof(OmegaSDKRuleHostPerformance)) marshal.ruleType = Constants.RuleHostPerformanceTypeString;// "HOSTPERFORMANCE";
            else if (t == typeof(OmegaSDKRuleVMPerformance)) marshal.ruleType = Constants.RuleVMPerformanceTypeString;// "VMPERFORMANCE";
            else if (t == typeof(OmegaSDKRuleResourcePoolPerformance)) marshal.ruleType = Constants.RuleResourcePoolPerformanceTypeString;// "RESOURCEPOOLPERFORMANCE";
            else if (t == typeof(OmegaSDKRuleClusterPerformance)) marshal.ruleType = Constants.RuleClusterPerformanceTypeString;// "CLUSTERPERFORMANCE";
            else if (t == typeof(OmegaSDKRuleDatacenterPerformance)) marshal.ruleType = Constants.RuleDatacenterPerformanceTypeString;// "DATACENTERPERFORMANCE";

            else if (t == typeof(OmegaSDKRuleHostSummary)) marshal.ruleType = Constants.RuleHostSummaryTypeString;// "HOSTSUMMARY";
            else if (t == typeof(OmegaSDKRuleVMSummary)) marshal.ruleType = Constants.RuleVMSummaryTypeString;// "VMSUMMARY";
            else if (t == typeof(OmegaSDKRuleResourcePoolSummary)) marshal.ruleType = Constants.RuleResourcePoolSummaryTypeString;// "RESOURCEPOOLSUMMARY";
            else if (t == typeof(OmegaSDKRuleClusterSummary)) marshal.ruleType = Constants.RuleClusterSummaryTypeString;// "CLUSTERSUMMARY";

            else if (t == typeof(OmegaSDKRuleHostStatus)) marshal.ruleType = Constants.RuleHostStatusTypeString;// "HOSTSTATUS";
            else if (t == typeof(OmegaSDKRuleVMStatus)) marshal.ruleType = Constants.RuleVMStatusTypeString;// "VMSTATUS";
            else if (t == typeof(OmegaSDKRuleDatacenterStatus)) marshal.ruleType = Constants.RuleDatacenterStatusTypeString;// "DATACENTERSTATUS";
            else if (t == typeof(OmegaSDKRuleClusterStatus)) marshal.ruleType = Constants.RuleClusterStatusTypeString;// "CLUSTERSTATUS";
            else if (t == typeof(OmegaSDKRuleResourcePoolStatus)) marshal.ruleType = Constants.RuleResourcePoolStatusTypeString;// "RESOURCEPOOLSTATUS";

            else if (t == typeof(OmegaSDKRuleHardwareStatus)) marshal.ruleType = Constants.RuleHardwareStatusTypeString;// "HARDWARESTATUS";
            else if (t == typeof(OmegaSDKRuleSnapshot)) marshal.ruleType = Constants.RuleSnapshotTypeString;// "SNAPSHOT";
            else if (t == typeof(OmegaSDKRuleVersionAndPatch)) marshal.ruleType = Constants.RuleVersionAndPatchTypeString;// "VERSIONANDPATCH";
            else if (t == typeof(OmegaSDKRulevCenterIdleSession)) marshal.ruleType = Constants.RulevCenterIdleSessionTypeString;// "VCENTERIDLESESSION";
            else if (t == typeof(OmegaSDKRuleGuestTool)) marshal.ruleType = Constants.RuleGuestToolTypeString;// "GUESTTOOL";
            else if (t == typeof(OmegaSDKRuleDatastoreVolume)) marshal.ruleType = Constants.RuleDatastoreVolumeTypeString;// "DATASTOREVOLUME";
            else if (t == typeof(OmegaSDKRuleDatastoreVisibility)) marshal.ruleType = Constants.RuleDatastoreVisibilityTypeString;// "DATASTOREVISIBILITY";
            
            else throw new Exception("Unknown Rule type: " + rule.GetType().ToString());

            // Serialization runs only after a tag has been chosen. TypeNameHandling.Auto adds
            // $type entries for members whose runtime type differs from their declared type, and
            // Unwrap uses the same setting so such members come back as their original classes.
            JsonSerializerSettings jss = new JsonSerializerSettings();
            jss.TypeNameHandling = TypeNameHandling.Auto;
            // Unwrap later rebuilds the rule from json alone and does not read the marshal's name
            // and description fields.
            marshal.json = Newtonsoft.Json.JsonConvert.SerializeObject(rule, jss);

            return marshal;
        }

        /// <summary>
        /// Restores a rule by comparing ruleType with each tag while ignoring case, so "vmstatus"
        /// and "VMSTATUS" both yield OmegaSDKRuleVMStatus. A null ruleType compares unequal to
        /// every tag and ends in the throw. The tests run in a different order from Wrap, but order
        /// does not matter because every tag is distinct.
        /// </summary>
        public static OmegaRuleBase Unwrap(OmegaRuleMarshal rule)
        {
            // These settings must match Wrap's so that the $type entries written there are honored
            // when reading.
            JsonSerializerSettings jss = new JsonSerializerSettings();
            jss.TypeNameHandling = TypeNameHandling.Auto;

            // PS is tested first and deserialized as OmegaBaselineRulePS. bUseTaskState is not
            // read back, because it lives on the marshal rather than in the rule.
            if (string.Compare(rule.ruleType, "PS", true) == 0)
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(rule.json, jss);

            // Each branch deserializes into the concrete class named by the tag. Under Json.NET
            // defaults, JSON fields with no matching member are skipped and absent members keep
            // their class defaults, for example null for int? and 0 for int.
            if (string.Compare(rule.ruleType, Constants.RuleHostPerformanceTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleHostPerformance>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleHostSummaryTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleHostSummary>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleVMSummaryTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleVMSummary>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleResourcePoolSummaryTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleResourcePoolSummary>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleClusterSummaryTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleClusterSummary>(rule.json, jss);

            if (string.Compare(rule.ruleType, Constants.RuleVMPerformanceTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleVMPerformance>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleResourcePoolPerformanceTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleResourcePoolPerformance>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleClusterPerformanceTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleClusterPerformance>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleDatacenterPerformanceTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleDatacenterPerformance>(rule.json, jss);

            if (string.Compare(rule.ruleType, Constants.RuleHostStatusTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleHostStatus>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleVMStatusTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleVMStatus>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleDatacenterStatusTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleDatacenterStatus>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleClusterStatusTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleClusterStatus>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleResourcePoolStatusTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleResourcePoolStatus>(rule.json, jss);
            
            if (string.Compare(rule.ruleType, Constants.RuleHardwareStatusTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleHardwareStatus>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleSnapshotTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleSnapshot>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleVersionAndPatchTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleVersionAndPatch>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RulevCenterIdleSessionTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRulevCenterIdleSession>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleGuestToolTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleGuestTool>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleDatastoreVolumeTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleDatastoreVolume>(rule.json, jss);
            if (string.Compare(rule.ruleType, Constants.RuleDatastoreVisibilityTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleDatastoreVisibility>(rule.json, jss);

            // Reached when no tag matches, including an empty or null ruleType; the message
            // carries the tag exactly as given.
            throw new Exception(string.Format("Unknown type: {0}", rule.ruleType));
        }

        /// <summary>
        /// Same dispatch as Unwrap, but from a separate tag and JSON string and with Json.NET
        /// default settings. TypeNameHandling is therefore None, and polymorphic nested members are
        /// built from their declared types rather than from any $type entries.
        /// </summary>
        public static OmegaRuleBase Convertwrap(string type, string json)
        {
            // The comparison ignores case as in Unwrap, so "ps" also selects the script rule
            // class.
            if (string.Compare(type, "PS", true) == 0)
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(json);

            // Summary tags are tested before performance ones here, the reverse of Unwrap; the
            // order is free because no two tags are equal when case is ignored.
            if (string.Compare(type, Constants.RuleHostSummaryTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleHostSummary>(json);
            if (string.Compare(type, Constants.RuleVMSummaryTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleVMSummary>(json);
            if (string.Compare(type, Constants.RuleResourcePoolSummaryTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleResourcePoolSummary>(json);
            if (string.Compare(type, Constants.RuleClusterSummaryTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleClusterSummary>(json);
            if (string.Compare(type, Constants.RuleHostPerformanceTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleHostPerformance>(json);
            if (string.Compare(type, Constants.RuleVMPerformanceTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleVMPerformance>(json);
            if (string.Compare(type, Constants.RuleResourcePoolPerformanceTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleResourcePoolPerformance>(json);
            if (string.Compare(type, Constants.RuleClusterPerformanceTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleClusterPerformance>(json);
            if (string.Compare(type, Constants.RuleDatacenterPerformanceTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleDatacenterPerformance>(json);

            if (string.Compare(type, Constants.RuleHostStatusTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleHostStatus>(json);
            if (string.Compare(type, Constants.RuleVMStatusTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleVMStatus>(json);
            if (string.Compare(type, Constants.RuleDatacenterStatusTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleDatacenterStatus>(json);
            if (string.Compare(type, Constants.RuleClusterStatusTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleClusterStatus>(json);
            if (string.Compare(type, Constants.RuleResourcePoolStatusTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleResourcePoolStatus>(json);

            if (string.Compare(type, Constants.RuleHardwareStatusTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleHardwareStatus>(json);
            if (string.Compare(type, Constants.RuleSnapshotTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleSnapshot>(json);
            if (string.Compare(type, Constants.RuleVersionAndPatchTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleVersionAndPatch>(json);
            if (string.Compare(type, Constants.RulevCenterIdleSessionTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRulevCenterIdleSession>(json);
            if (string.Compare(type, Constants.RuleGuestToolTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleGuestTool>(json);
            if (string.Compare(type, Constants.RuleDatastoreVolumeTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleDatastoreVolume>(json);
            if (string.Compare(type, Constants.RuleDatastoreVisibilityTypeString, true) == 0) return JsonConvert.DeserializeObject<OmegaSDKRuleDatastoreVisibility>(json);

            // An unrecognized or null type ends here with a plain Exception naming it.
            throw new Exception(string.Format("Unknown type: {0}", type));
        }
    }
}
