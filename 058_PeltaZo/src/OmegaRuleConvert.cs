/*
 * Converts rule objects to and from an OmegaRuleMarshal envelope that carries the rule as a JSON
 * string plus a type tag. Wrap checks the object's exact runtime type against a fixed list, sets
 * ruleType and the task-state flag, then serializes with embedded type names. Unwrap reads the tag
 * from the envelope, and Convertwrap takes the tag and the JSON as separate strings. Both readers
 * match the tag without regard to case and deserialize into the matching class. Every tag Wrap can
 * produce is accepted by both readers, and any other tag or type throws.
 */
using System;

using TellaVo;
using BrireVia;

using Newtonsoft.Json;

namespace PeltaZo
{
    public static class OmegaRuleConvert
    {
        /// <summary>
        /// Builds the envelope for one rule. rule must not be null, since its name and description
        /// are read first. Worked case: an OmegaSDKRuleSNMP gives ruleType SNMP, bUseTaskState
        /// false, and json holding the object with its type names.
        /// </summary>
        public static OmegaRuleMarshal Wrap(OmegaRuleBase rule)
        {
            OmegaRuleMarshal result = new OmegaRuleMarshal();

            result.name = rule.name;
            result.description = rule.description;
            result.assemblyPrefix = "PelvatraOmegaforSNMP";
            // Starts false, so branches that never set it, and PS rules whose script lacks both
            // markers, are marshalled without task state.
            result.bUseTaskState = false;

            // Branches compare the exact type with ==. A subclass of any listed rule type
            // therefore reaches the final else and throws, even though it is an OmegaRuleBase.
            Type t = rule.GetType();

            if (t == typeof(OmegaBaselineRulePS))
            {
                result.ruleType = "PS";

                OmegaBaselineRulePS temp = rule as OmegaBaselineRulePS;

                // A null script makes the null-conditional yield a null int?, and null >= 0 is
                // false, so the flag stays false. With script "x; SetTaskState 1", IndexOf returns
                // 3 and the flag turns true. IndexOf is case-sensitive, so "settaskstate" does not
                // match.
                if( temp.script?.IndexOf("SetTaskState") >= 0 ||
                    temp.script?.IndexOf("DiscoverSFTPChanges") >= 0 )
                {   //  SetTaskState inside a script can result in a segment unwind
                    result.bUseTaskState = true;
                }
            }
            else if (t == typeof( OmegaSDKRuleDeviceMagicPort ))
            {
                // Eight of the thirteen branches set bUseTaskState to true unconditionally. The
                // logon failure, peer lost, SNMP and link connectivity branches leave it false,
                // and PS depends on its script.
                result.bUseTaskState = true;
                result.ruleType = "DEVICEMAGICPORT";
            }
            else if (t == typeof( OmegaSDKRuleCISCORemoteAccessVPNActivity ))
            {
                result.bUseTaskState = true;
                result.ruleType = "CISCOREMOTEACCESSVPNACTIVITY";
            }
            else if (t == typeof( OmegaSDKRuleCISCORemoteAccessVPNGlobalStatistics ))
            {
                result.bUseTaskState = true;
                result.ruleType = "CISCOREMOTEACCESSVPNGLOBALSTATISTICS";
            }
            else if (t == typeof( OmegaSDKRuleCISCORemoteAccessVPNLogonFailure))
            {
                result.ruleType = "CISCOREMOTEACCESSVPNLOGONFAILURE";
            }
            else if (t == typeof( OmegaSDKRuleCISCOVPNTunnelGlobalStatistics ))
            {
                result.bUseTaskState = true;
                result.ruleType = "CISCOVPNTUNNELGLOBALSTATISTICS";
            }
            else if (t == typeof( OmegaSDKRuleCISCOVPNTunnelPeerLost ))
            {
                result.ruleType = "CISCOVPNTUNNELPEERLOST";
            }
            else if (t == typeof( OmegaSDKRuleCISCOVPNTunnelActivity ))
            {
                result.bUseTaskState = true;
                result.ruleType = "CISCOVPNTUNNELACTIVITY";
            }
            else if (t == typeof( OmegaSDKRuleGenericVPN ))
            {
                result.bUseTaskState = true;
                result.ruleType = "GENERICVPN";
            }
            else if (t == typeof( OmegaSDKRuleSNMP ))
            {
                result.ruleType = "SNMP";
            }
            else if (t == typeof( OmegaSDKRuleSNMPTrap ))
            {
                result.ruleType = "SNMPTRAP";
                result.bUseTaskState = true;
            }
            else if (t == typeof( OmegaSDKRuleDeviceConfiguration ))
            {
                result.bUseTaskState = true;
                result.ruleType = "DEVICECONFIGURATION";
            }
            else if (t == typeof( OmegaSDKRuleLINKConnectivity ))
            {
                result.ruleType = "LINKCONNECTIVITY";
            }
            else
            {
                // Any other type is rejected before serialization, so every returned envelope
                // carries one of the thirteen tags.
                throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
            }

            JsonSerializerSettings settings = new JsonSerializerSettings();
            // Objects mode writes a $type entry for the root object and each nested object, such
            // as list items. The readers below pick the class from the tag rather than from these
            // entries.
            settings.TypeNameHandling = TypeNameHandling.Objects;
            result.json = JsonConvert.SerializeObject(rule, settings);

            return result;
        }

        /// <summary>
        /// Restores a rule from an envelope made by Wrap. Tags compare case-insensitively, so
        /// "snmp" and "SNMP" both give OmegaSDKRuleSNMP. A null ruleType is unequal to every tag
        /// and ends at the throw.
        /// </summary>
        public static OmegaRuleBase Unwrap(OmegaRuleMarshal rule)
        {
            JsonSerializerSettings jsonsettings = new JsonSerializerSettings();
            // With TypeNameHandling.None the class comes from the generic argument of each
            // DeserializeObject call, not from $type entries in the JSON.
            jsonsettings.TypeNameHandling = TypeNameHandling.None;

            if (string.Compare(rule.ruleType, "PS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(rule.json, jsonsettings);
            }
            else if (string.Compare(rule.ruleType, "DEVICEMAGICPORT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDeviceMagicPort>(rule.json, jsonsettings);
            }
            else if (string.Compare(rule.ruleType, "CISCOREMOTEACCESSVPNACTIVITY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleCISCORemoteAccessVPNActivity>(rule.json, jsonsettings);
            }
            else if (string.Compare(rule.ruleType, "CISCOREMOTEACCESSVPNGLOBALSTATISTICS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatistics>(rule.json, jsonsettings);
            }
            else if (string.Compare(rule.ruleType, "CISCOREMOTEACCESSVPNLOGONFAILURE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleCISCORemoteAccessVPNLogonFailure>(rule.json, jsonsettings);
            }
            else if (string.Compare(rule.ruleType, "CISCOVPNTUNNELGLOBALSTATISTICS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleCISCOVPNTunnelGlobalStatistics>(rule.json, jsonsettings);
            }
            else if (string.Compare(rule.ruleType, "CISCOVPNTUNNELPEERLOST", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleCISCOVPNTunnelPeerLost>(rule.json, jsonsettings);
            }
            else if (string.Compare(rule.ruleType, "CISCOVPNTUNNELACTIVITY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleCISCOVPNTunnelActivity>(rule.json, jsonsettings);
            }
            else if (string.Compare(rule.ruleType, "GENERICVPN", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleGenericVPN>(rule.json, jsonsettings);
            }
            else if (string.Compare(rule.ruleType, "SNMP", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSNMP>(rule.json, jsonsettings);
            }
            else if (string.Compare(rule.ruleType, "SNMPTRAP", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSNMPTrap>(rule.json, jsonsettings);
            }
            else if (string.Compare(rule.ruleType, "DEVICECONFIGURATION", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDeviceConfiguration>(rule.json, jsonsettings);
            }
            else if (string.Compare(rule.ruleType, "LINKCONNECTIVITY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleLINKConnectivity>(rule.json, jsonsettings);
            }

            // Reached only when no tag matched, and the message includes the tag as given.
            throw new Exception(string.Format("Unknown type: {0}", rule.ruleType));
        }

        /// <summary>
        /// Uses the same tag table as Unwrap, but takes the tag and the JSON separately and runs
        /// with Json.NET default settings. A new rule type needs a matching branch here, in Unwrap
        /// and in Wrap, or its round trip ends in an exception.
        /// </summary>
        public static OmegaRuleBase Convertwrap(string type, string json)
        {
            if (string.Compare(type, "PS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(json);
            }
            else if (string.Compare(type, "DEVICEMAGICPORT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDeviceMagicPort>(json);
            }
            else if (string.Compare(type, "CISCOREMOTEACCESSVPNACTIVITY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleCISCORemoteAccessVPNActivity>(json);
            }
            else if (string.Compare(type, "CISCOREMOTEACCESSVPNGLOBALSTATISTICS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatistics>(json);
            }
            else if (string.Compare(type, "CISCOREMOTEACCESSVPNLOGONFAILURE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleCISCORemoteAccessVPNLogonFailure>(json);
            }
            else if (string.Compare(type, "CISCOVPNTUNNELGLOBALSTATISTICS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleCISCOVPNTunnelGlobalStatistics>(json);
            }
            else if (string.Compare(type, "CISCOVPNTUNNELPEERLOST", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleCISCOVPNTunnelPeerLost>(json);
            }
            else if (string.Compare(type, "CISCOVPNTUNNELACTIVITY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleCISCOVPNTunnelActivity>(json);
            }
            else if (string.Compare(type, "GENERICVPN", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleGenericVPN>(json);
            }
            else if (string.Compare(type, "SNMP", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSNMP>(json);
            }
            else if (string.Compare(type, "SNMPTRAP", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSNMPTrap>(json);
            }
            else if (string.Compare(type, "DEVICECONFIGURATION", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDeviceConfiguration>(json);
            }
            else if (string.Compare(type, "LINKCONNECTIVITY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleLINKConnectivity>(json);
            }

            // An unknown or null type ends here, the same way Unwrap does.
            throw new Exception(string.Format("Unknown type: {0}", type));
        }
    }
}
