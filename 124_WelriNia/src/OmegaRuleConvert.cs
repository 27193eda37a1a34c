/*
 * Converts rule objects into a transport record and back again. Wrap copies the name and
 * description, picks a ruleType tag from the rule's exact runtime class, flags script rules that
 * use task-state markers, and stores the whole rule as JSON text. Unwrap and Convertwrap go the
 * other way: they compare a tag case-insensitively against the same fifteen names and deserialize
 * the JSON into that concrete class. A rule passed through Wrap therefore comes back from Unwrap
 * as the same class.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using TellaVo;
using BrireVia;

namespace WelriNia
{
    /// <summary>
    /// Each tag appears in three chains: Wrap, Unwrap and Convertwrap. Adding a rule class means
    /// adding it to all three. If one is missed, Wrap throws for the class or the other two reject
    /// its tag.
    /// </summary>
    public static class OmegaRuleConvert
    {
        /// <summary>
        /// A null rule throws NullReferenceException, because name is read first. Any class not
        /// listed below gets a plain Exception.
        /// </summary>
        public static OmegaRuleMarshal Wrap(OmegaRuleBase rule)
        {
            OmegaRuleMarshal result = new OmegaRuleMarshal();

            result.name = rule.name;
            result.description = rule.description;
            // Every wrapped rule gets this fixed value; it does not depend on the rule's class.
            result.assemblyPrefix = "PelvatraOmegaforMicrosoft365";
            // Starts false and becomes true only for a PS rule whose script contains one of two
            // marker names. Every SDK rule keeps false.
            result.bUseTaskState = false;

            Type type = rule.GetType();

            // The checks use exact Type equality, not is or as. A subclass of any listed rule
            // class therefore falls through to the unknown-type exception.
            if (type == typeof(OmegaBaselineRulePS))
            {
                result.ruleType = "PS";
                OmegaBaselineRulePS psrule = rule as OmegaBaselineRulePS;
                // The ?. operator makes a null script yield a null int?, and null >= 0 is false,
                // so a PS rule with no script keeps the flag false. IndexOf is case-sensitive
                // here, so a lower-case settaskstate does not set the flag.
                if (psrule.script?.IndexOf("SetTaskState") >= 0 || psrule.script?.IndexOf("DiscoverSFTPChanges") >= 0)
                {
                    result.bUseTaskState = true;
                }
            }
            else if (type == typeof(OmegaSDKRuleTeamStorUsage))
            {
                result.ruleType = "TEAMSTORUSAGE";
            }
            else if (type == typeof(OmegaSDKRuleOneDriveUsage))
            {
                result.ruleType = "ONEDRIVEUSAGE";
            }
            else if (type == typeof(OmegaSDKRuleSPUrlSize))
            {
                result.ruleType = "SPURLSIZE";
            }
            else if (type == typeof(OmegaSDKRuleSPSiteChange))
            {
                result.ruleType = "SPSITECHANGE";
            }
            else if (type == typeof(OmegaSDKRuleSPSiteSize))
            {
                result.ruleType = "SPSITESIZE";
            }
            else if (type == typeof(OmegaSDKRuleSPSiteHealth))
            {
                result.ruleType = "SPSITEHEALTH";
            }
            else if (type == typeof(OmegaSDKRuleMailRoundTrip))
            {
                result.ruleType = "MAILROUNDTRIP";
            }
            else if (type == typeof(OmegaSDKRuleMailboxInactive))
            {
                result.ruleType = "MAILBOXINACTIVE";
            }
            else if (type == typeof(OmegaSDKRuleMailboxItem))
            {
                result.ruleType = "MAILBOXITEM";
            }
            else if (type == typeof(OmegaSDKRuleMailboxSize))
            {
                result.ruleType = "MAILBOXSIZE";
            }
            else if (type == typeof(OmegaSDKRuleMessageCenter))
            {
                result.ruleType = "MESSAGECENTER";
            }
            else if (type == typeof(OmegaSDKRuleServiceHealth))
            {
                result.ruleType = "SERVICEHEALTH";
            }
            else if (type == typeof(OmegaSDKRuleExpiringLicense))
            {
                result.ruleType = "EXPIRINGLICENSE";
            }
            else if (type == typeof(OmegaSDKRuleServiceConnectivity))
            {
                result.ruleType = "SERVICECONNECTIVITY";
            }
            else
            {
                // Nothing is serialized for an unrecognised class, so the caller never receives a
                // partly filled marshal.
                throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
            }

            // With Auto, Json.NET writes $type metadata only where a nested value's runtime type
            // differs from its declared type. The rule's own class is recorded in ruleType
            // instead.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto
            };
            result.json = JsonConvert.SerializeObject(rule, settings);
            return result;
        }

        /// <summary>
        /// Reads only ruleType and json. Name, description and bUseTaskState on the marshal are not
        /// consulted; every value comes from the JSON text.
        /// </summary>
        public static OmegaRuleBase Unwrap(OmegaRuleMarshal rule)
        {
            // None ignores $type metadata when choosing classes, so ruleType alone decides which
            // class is built.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.None
            };

            // Passing true makes string.Compare ignore case, so PS, ps and Ps all match. A null
            // ruleType compares unequal to every name and reaches the throw at the end.
            if (string.Compare(rule.ruleType, "PS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "TEAMSTORUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTeamStorUsage>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "ONEDRIVEUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleOneDriveUsage>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "SPURLSIZE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSPUrlSize>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "SPSITECHANGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSPSiteChange>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "SPSITESIZE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSPSiteSize>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "SPSITEHEALTH", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSPSiteHealth>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "MAILROUNDTRIP", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailRoundTrip>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "MAILBOXINACTIVE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxInactive>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "MAILBOXITEM", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxItem>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "MAILBOXSIZE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxSize>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "MESSAGECENTER", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMessageCenter>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "SERVICEHEALTH", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleServiceHealth>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "EXPIRINGLICENSE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExpiringLicense>(rule.json, settings);
            }
            if (string.Compare(rule.ruleType, "SERVICECONNECTIVITY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleServiceConnectivity>(rule.json, settings);
            }
            // Reached for a null, empty or unrecognised tag; the message shows the tag as given,
            // e.g. "Unknown type: FOO".
            throw new Exception(string.Format("Unknown type: {0}", rule.ruleType));
        }

        /// <summary>
        /// Uses the same dispatch as Unwrap but takes the tag and JSON separately. It calls
        /// DeserializeObject without settings, so it follows Json.NET defaults, including any
        /// global JsonConvert.DefaultSettings.
        /// </summary>
        public static OmegaRuleBase Convertwrap(string type, string json)
        {
            if (string.Compare(type, "PS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(json);
            }
            if (string.Compare(type, "TEAMSTORUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTeamStorUsage>(json);
            }
            if (string.Compare(type, "ONEDRIVEUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleOneDriveUsage>(json);
            }
            if (string.Compare(type, "SPURLSIZE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSPUrlSize>(json);
            }
            if (string.Compare(type, "SPSITECHANGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSPSiteChange>(json);
            }
            if (string.Compare(type, "SPSITESIZE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSPSiteSize>(json);
            }
            if (string.Compare(type, "SPSITEHEALTH", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSPSiteHealth>(json);
            }
            if (string.Compare(type, "MAILROUNDTRIP", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailRoundTrip>(json);
            }
            if (string.Compare(type, "MAILBOXINACTIVE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxInactive>(json);
            }
            if (string.Compare(type, "MAILBOXITEM", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxItem>(json);
            }
            if (string.Compare(type, "MAILBOXSIZE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxSize>(json);
            }
            if (string.Compare(type, "MESSAGECENTER", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMessageCenter>(json);
            }
            if (string.Compare(type, "SERVICEHEALTH", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleServiceHealth>(json);
            }
            if (string.Compare(type, "EXPIRINGLICENSE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExpiringLicense>(json);
            }
            if (string.Compare(type, "SERVICECONNECTIVITY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleServiceConnectivity>(json);
            }
            // This message names the tag string, whereas Wrap's exception names a .NET type.
            throw new Exception(string.Format("Unknown type: {0}", type));
        }
    }
}
