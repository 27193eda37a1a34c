/*
 * Converts rule objects to and from a marshal envelope that carries a rule-type tag plus the rule
 * serialized as JSON by Json.NET. Wrap chooses the tag from the rule's exact runtime type and
 * serializes with TypeNameHandling.Auto. Unwrap reads the tag case-insensitively and deserializes
 * into the matching concrete type with the same settings, so the two methods round-trip.
 * Convertwrap uses the same tag table but default serializer settings. All three throw
 * System.Exception for a type or tag they do not know, so the tag list must stay identical across
 * them.
 */
using Newtonsoft.Json;

namespace BelraVio
{
    public static class OmegaRuleConvert
    {
        /// <summary>
        /// Copies name and description, sets a fixed assemblyPrefix, and sets bUseTaskState to true
        /// before the rule type is examined.
        /// </summary>
        public static TellaVo.OmegaRuleMarshal Wrap(TellaVo.OmegaRuleBase rule)
        {
            TellaVo.OmegaRuleMarshal omegaRuleMarshal = new TellaVo.OmegaRuleMarshal();
            omegaRuleMarshal.name = rule.name;
            omegaRuleMarshal.description = rule.description;
            omegaRuleMarshal.assemblyPrefix = "PelvatraComplianceAutomator";
            omegaRuleMarshal.bUseTaskState = true;

            // Uses exact type equality rather than an is test, so a subclass of any listed rule
            // type falls through to the Unknown Rule type exception.
            System.Type type = rule.GetType();
            if (type == typeof(TellaVo.OmegaBaselineRulePS))
            {
                omegaRuleMarshal.ruleType = "PS";
                TellaVo.OmegaBaselineRulePS omegaBaselineRulePS = rule as TellaVo.OmegaBaselineRulePS;
                // The null-conditional calls let a null script skip both substring checks, since a
                // null result compared with 0 is false.
                if ((omegaBaselineRulePS.script?.IndexOf("SetTaskState") >= 0) || (omegaBaselineRulePS.script?.IndexOf("DiscoverSFTPChanges") >= 0))
                {
                    omegaRuleMarshal.bUseTaskState = true;
                }
            }
            else if (type == typeof(OmegaSDKRuleWindowsCompliance))
            {
                omegaRuleMarshal.ruleType = "WINDOWSCOMPLIANCE";
            }
            else if (type == typeof(OmegaSDKRuleWindowsEventLog))
            {
                omegaRuleMarshal.ruleType = "WINDOWSEVENTLOG";
            }
            else if (type == typeof(OmegaSDKRuleWindowsFileLog))
            {
                omegaRuleMarshal.ruleType = "WINDOWSFILELOG";
            }
            else if (type == typeof(OmegaSDKRuleLINUXUnixFileLog))
            {
                omegaRuleMarshal.ruleType = "LINUXUNIXFILELOG";
            }
            else if (type == typeof(OmegaSDKRuleSYSLOG))
            {
                omegaRuleMarshal.ruleType = "SYSLOG";
            }
            else if (type == typeof(OmegaSDKRuleSQLServerLog))
            {
                omegaRuleMarshal.ruleType = "SQLSERVERLOG";
            }
            else if (type == typeof(OmegaSDKRuleMicrosoft365AuditLog))
            {
                omegaRuleMarshal.ruleType = "MICROSOFT365AUDITLOG";
            }
            else if (type == typeof(OmegaSDKRuleWindowsNetworkShare))
            {
                omegaRuleMarshal.ruleType = "WINDOWSNETWORKSHARE";
            }
            else if (type == typeof(OmegaSDKRuleVMwareLog))
            {
                omegaRuleMarshal.ruleType = "VMWARELOG";
            }
            else if (type == typeof(OmegaSDKRuleVMwareEvent))
            {
                omegaRuleMarshal.ruleType = "VMWAREEVENT";
            }
            else
            {
                throw new System.Exception("Unknown Rule type: " + rule.GetType().ToString());
            }

            // TypeNameHandling.Auto writes a $type entry only where an object's runtime type
            // differs from its declared member type, so polymorphic members keep their concrete
            // types through Unwrap.
            var settings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Auto };

            omegaRuleMarshal.json = JsonConvert.SerializeObject(rule, settings);

            return omegaRuleMarshal;
        }

        /// <summary>
        /// Tag comparison ignores case, so "syslog" and "SYSLOG" both select OmegaSDKRuleSYSLOG,
        /// and the tag alone decides the target class. A null tag matches none of the names and
        /// reaches the exception.
        /// </summary>
        public static TellaVo.OmegaRuleBase Unwrap(TellaVo.OmegaRuleMarshal rule)
        {
            var settings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Auto };

            if (string.Compare(rule.ruleType, "PS", true) == 0)
            {
                // Each branch deserializes directly into the concrete class, so the root JSON
                // object needs no $type entry; nested members still use $type through the Auto
                // setting.
                return JsonConvert.DeserializeObject<TellaVo.OmegaBaselineRulePS>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "WINDOWSCOMPLIANCE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleWindowsCompliance>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "WINDOWSEVENTLOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleWindowsEventLog>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "WINDOWSFILELOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleWindowsFileLog>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "LINUXUNIXFILELOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleLINUXUnixFileLog>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "SYSLOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSYSLOG>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "SQLSERVERLOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSQLServerLog>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "MICROSOFT365AUDITLOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMicrosoft365AuditLog>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "WINDOWSNETWORKSHARE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleWindowsNetworkShare>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "VMWARELOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleVMwareLog>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "VMWAREEVENT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleVMwareEvent>(rule.json, settings);
            }
            else
            {
                throw new System.Exception(string.Format("Unknown type: {0}", rule.ruleType));
            }
        }

        // legacy code to covert JSON to rule, which not include $type tag in JSON
        public static TellaVo.OmegaRuleBase Convertwrap(string type, string json)
        {
            // No JsonSerializerSettings are passed, so TypeNameHandling stays at its default of
            // None and every member is built as its declared type.
            if (string.Compare(type, "PS", true) == 0)
            {
                return JsonConvert.DeserializeObject<TellaVo.OmegaBaselineRulePS>(json);
            }
            else if (string.Compare(type, "WINDOWSCOMPLIANCE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleWindowsCompliance>(json);
            }
            else if (string.Compare(type, "WINDOWSEVENTLOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleWindowsEventLog>(json);
            }
            else if (string.Compare(type, "WINDOWSFILELOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleWindowsFileLog>(json);
            }
            else if (string.Compare(type, "LINUXUNIXFILELOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleLINUXUnixFileLog>(json);
            }
            else if (string.Compare(type, "SYSLOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSYSLOG>(json);
            }
            else if (string.Compare(type, "SQLSERVERLOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSQLServerLog>(json);
            }
            else if (string.Compare(type, "MICROSOFT365AUDITLOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMicrosoft365AuditLog>(json);
            }
            else if (string.Compare(type, "WINDOWSNETWORKSHARE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleWindowsNetworkShare>(json);
            }
            else if (string.Compare(type, "VMWARELOG", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleVMwareLog>(json);
            }
            else if (string.Compare(type, "VMWAREEVENT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleVMwareEvent>(json);
            }
            else
            {
                throw new System.Exception(string.Format("Unknown type: {0}", type));
            }
        }
    }
}
