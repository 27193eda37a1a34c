/*
 * Turns monitoring rule objects into an OmegaRuleMarshal envelope and back, keyed by an uppercase
 * type tag plus a Json.NET string. Wrap reads the rule's exact runtime type, picks its tag, copies
 * name and description, fixes assemblyPrefix and bUseTaskState, and serializes the whole rule into
 * json. Unwrap matches the tag without regard to case to choose the concrete class that json is
 * deserialized into, using the same settings as Wrap. Convertwrap does that same dispatch from a
 * bare tag and JSON string, with default serializer settings. The tag list is repeated in all
 * three methods, so a rule class added to only some of them makes the others throw.
 */
using BrireVia;
using TellaVo;
using Newtonsoft.Json;
using System;
using System.Data;

namespace FenvoTor
{
    /// <summary>
    /// Holds no state: each method builds its result from its arguments alone, and the serializer
    /// settings are created fresh inside each call.
    /// </summary>
    public static class OmegaRuleConvert
    {
        /// <summary>
        /// Builds a new envelope for one rule. The rule must be non-null, because its name is read
        /// before any check, and its class must be one of those in the chain below.
        /// </summary>
        public static OmegaRuleMarshal Wrap(OmegaRuleBase rule)
        {
            //  The PSC is set up to serialize using a $Type header, so to deserialize using just
            //  "Json.NET", we need to do the same.

            var m = new OmegaRuleMarshal { name = rule.name, description = rule.description, assemblyPrefix = "PelvatraOmegaWebDefender", bUseTaskState = false };

            // The chain compares types with == rather than is, so only these exact classes match;
            // an instance of a class derived from, say, OmegaSDKRuleFTPSite reaches the throw
            // instead of getting FTPSITE.
            var t = rule.GetType();

            // Each branch sets the tag that Unwrap and Convertwrap test against. For example, an
            // OmegaBaselineRulePerf gets PERFORMANCE here, and Unwrap later turns PERFORMANCE back
            // into an OmegaBaselineRulePerf.
            if (t == typeof(OmegaBaselineRuleService))
                m.ruleType = "SERVICE";
            else if (t == typeof(OmegaBaselineRulePerf))
                m.ruleType = "PERFORMANCE";
            else if (t == typeof(OmegaSDKRuleWebsiteAvailability))
                m.ruleType = "WEBSITEAVAILABILITY";
            else if (t == typeof(OmegaSDKRuleWebsiteResponseTime))
                m.ruleType = "WEBSITERESPONSETIME";
            else if (t == typeof(OmegaSDKRuleWebsiteReliability))
                m.ruleType = "WEBSITERELIABILITY";
            else if (t == typeof(OmegaSDKRuleEmailPerformance))
                m.ruleType = "EMAILPERFORMANCE";
            else if (t == typeof(OmegaSDKRuleFTPSite))
                m.ruleType = "FTPSITE";
            else if (t == typeof(OmegaSDKRuleWebSession))
                m.ruleType = "WEBSESSION";
            else if (t == typeof(OmegaSDKRuleIISWebsiteAvailability))
                m.ruleType = "IISWEBSITEAVAILABILITY";
            else if (t == typeof(OmegaSDKRuleIISWebsiteResponseTime))
                m.ruleType = "IISWEBSITERESPONSETIME";
            else if (t == typeof(OmegaSDKRuleIISWebsiteErrorCodeCheck))
                m.ruleType = "IISWEBSITEERRORCODECHECK";
            else if (t == typeof(OmegaSDKRuleIISApplicationPoolAvailability))
                m.ruleType = "IISAPPLICATIONPOOLAVAILABILITY";
            else if (t == typeof(OmegaSDKRuleIISWorkerProcessCPUUsage))
                m.ruleType = "IISWORKERPROCESSCPUUSAGE";
            else if (t == typeof(OmegaSDKRuleIISWorkerProcessCount))
                m.ruleType = "IISWORKERPROCESSCOUNT";
            else if (t == typeof(OmegaSDKRuleIISWorkerProcessStatus))
                m.ruleType = "IISWORKERPROCESSSTATUS";
            else if (t == typeof(OmegaSDKRuleServerUptime))
                m.ruleType = "SERVERUPTIME";
            else if (t == typeof(OmegaSDKRuleIdleWorkers))
                m.ruleType = "IDLEWORKERS";
            else if (t == typeof(OmegaSDKRuleBusyWorkers))
                m.ruleType = "BUSYWORKERS";
            else if (t == typeof(OmegaSDKRuleTotalAccess))
                m.ruleType = "TOTALACCESS";
            else if (t == typeof(OmegaSDKRuleRequestPerSecond))
                m.ruleType = "REQUESTPERSECOND";
            else if (t == typeof(OmegaSDKRuleBytesPerSecond))
                m.ruleType = "BYTESPERSECOND";
            else
                throw new Exception("Unknown Rule type: " + rule.GetType().ToString());

            // TypeNameHandling.Auto makes Json.NET write a $type property wherever a value's
            // runtime type differs from the type declared for it. The rule's own class is carried
            // by ruleType, which Unwrap reads to pick the class.
            var settings =  new JsonSerializerSettings{TypeNameHandling = TypeNameHandling.Auto};

            // Serialization runs only after a tag has been found, so an unsupported type throws
            // before any JSON is produced. The string stored here is what Unwrap later hands back
            // to Json.NET.
            m.json = Newtonsoft.Json.JsonConvert.SerializeObject(rule, settings);

            return m;
        }

        /// <summary>
        /// Rebuilds a rule from an envelope made by Wrap. Tags are matched with string.Compare
        /// ignoring case, so ftpsite or FtpSite selects OmegaSDKRuleFTPSite just as FTPSITE does. A
        /// null ruleType equals no tag and ends at the throw.
        /// </summary>
        public static OmegaRuleBase Unwrap( OmegaRuleMarshal rule)
        {
            // Must match the settings in Wrap, so that the $type properties written there are read
            // back into the same nested runtime types.
            var settings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.Auto};

            // The first matching tag returns at once. The object is of the concrete class but is
            // typed as OmegaRuleBase, so its own settings can only be reached after a cast.
            if (string.Compare(rule.ruleType, "SERVICE", true) == 0)
                return JsonConvert.DeserializeObject<OmegaBaselineRuleService>(rule.json, settings);

            if (string.Compare(rule.ruleType, "PERFORMANCE", true) == 0)
                return JsonConvert.DeserializeObject<OmegaBaselineRulePerf>(rule.json, settings);

            if (string.Compare(rule.ruleType, "WEBSITEAVAILABILITY", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleWebsiteAvailability>(rule.json, settings);

            if (string.Compare(rule.ruleType, "WEBSITERESPONSETIME", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleWebsiteResponseTime>(rule.json, settings);

            if (string.Compare(rule.ruleType, "WEBSITERELIABILITY", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleWebsiteReliability>(rule.json, settings);

            if (string.Compare(rule.ruleType, "EMAILPERFORMANCE", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleEmailPerformance>(rule.json, settings);

            if (string.Compare(rule.ruleType, "FTPSITE", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleFTPSite>(rule.json, settings);

            if (string.Compare(rule.ruleType, "WEBSESSION", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleWebSession>(rule.json, settings);

            if (string.Compare(rule.ruleType, "IISWEBSITEAVAILABILITY", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISWebsiteAvailability>(rule.json, settings);

            if (string.Compare(rule.ruleType, "IISWEBSITERESPONSETIME", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISWebsiteResponseTime>(rule.json, settings);

            if (string.Compare(rule.ruleType, "IISWEBSITEERRORCODECHECK", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISWebsiteErrorCodeCheck>(rule.json, settings);

            if (string.Compare(rule.ruleType, "IISAPPLICATIONPOOLAVAILABILITY", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISApplicationPoolAvailability>(rule.json, settings);

            if (string.Compare(rule.ruleType, "IISWORKERPROCESSCPUUSAGE", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISWorkerProcessCPUUsage>(rule.json, settings);

            if (string.Compare(rule.ruleType, "IISWORKERPROCESSCOUNT", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISWorkerProcessCount>(rule.json, settings);

            if (string.Compare(rule.ruleType, "IISWORKERPROCESSSTATUS", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISWorkerProcessStatus>(rule.json, settings);

            if (string.Compare(rule.ruleType, "SERVERUPTIME", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleServerUptime>(rule.json, settings);

            if (string.Compare(rule.ruleType, "IDLEWORKERS", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIdleWorkers>(rule.json, settings);

            if (string.Compare(rule.ruleType, "BUSYWORKERS", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleBusyWorkers>(rule.json, settings);

            if (string.Compare(rule.ruleType, "TOTALACCESS", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleTotalAccess>(rule.json, settings);

            if (string.Compare(rule.ruleType, "REQUESTPERSECOND", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleRequestPerSecond>(rule.json, settings);

            if (string.Compare(rule.ruleType, "BYTESPERSECOND", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleBytesPerSecond>(rule.json, settings);

            // Reached when ruleType is null or matches none of the tags; the message shows the tag
            // as it was given.
            throw new Exception(string.Format("Unknown type: {0}", rule.ruleType));
        }

        /// <summary>
        /// Uses the same tag-to-class table as Unwrap, but takes the tag and JSON string separately
        /// and uses default serializer settings. Without TypeNameHandling, $type properties do not
        /// choose classes, so nested members come back as their declared types.
        /// </summary>
        public static OmegaRuleBase Convertwrap(string type, string json)
        {
            // The comparison ignores case, so for example the type string service yields an
            // OmegaBaselineRuleService.
            if (string.Compare(type, "SERVICE", true) == 0)
                return JsonConvert.DeserializeObject<OmegaBaselineRuleService>(json);

            if (string.Compare(type, "PERFORMANCE", true) == 0)
                return JsonConvert.DeserializeObject<OmegaBaselineRulePerf>(json);

            if (string.Compare(type, "WEBSITEAVAILABILITY", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleWebsiteAvailability>(json);

            if (string.Compare(type, "WEBSITERESPONSETIME", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleWebsiteResponseTime>(json);

            if (string.Compare(type, "WEBSITERELIABILITY", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleWebsiteReliability>(json);

            if (string.Compare(type, "EMAILPERFORMANCE", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleEmailPerformance>(json);

            if (string.Compare(type, "FTPSITE", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleFTPSite>(json);

            if (string.Compare(type, "WEBSESSION", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleWebSession>(json);

            if (string.Compare(type, "IISWEBSITEAVAILABILITY", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISWebsiteAvailability>(json);

            if (string.Compare(type, "IISWEBSITERESPONSETIME", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISWebsiteResponseTime>(json);

            if (string.Compare(type, "IISWEBSITEERRORCODECHECK", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISWebsiteErrorCodeCheck>(json);

            if (string.Compare(type, "IISAPPLICATIONPOOLAVAILABILITY", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISApplicationPoolAvailability>(json);

            if (string.Compare(type, "IISWORKERPROCESSCPUUSAGE", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISWorkerProcessCPUUsage>(json);

            if (string.Compare(type, "IISWORKERPROCESSCOUNT", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISWorkerProcessCount>(json);

            if (string.Compare(type, "IISWORKERPROCESSSTATUS", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIISWorkerProcessStatus>(json);

            if (string.Compare(type, "SERVERUPTIME", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleServerUptime>(json);

            if (string.Compare(type, "IDLEWORKERS", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleIdleWorkers>(json);

            if (string.Compare(type, "BUSYWORKERS", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleBusyWorkers>(json);

            if (string.Compare(type, "TOTALACCESS", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleTotalAccess>(json);

            if (string.Compare(type, "REQUESTPERSECOND", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleRequestPerSecond>(json);

            if (string.Compare(type, "BYTESPERSECOND", true) == 0)
                return JsonConvert.DeserializeObject<OmegaSDKRuleBytesPerSecond>(json);

            // Thrown when type is null or matches no tag, as in Unwrap.
            throw new Exception(string.Format("Unknown type: {0}", type));
        }


    }
}
