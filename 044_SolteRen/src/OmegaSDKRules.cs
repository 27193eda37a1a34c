/*
 * Converts monitoring rule objects to and from a marshal record that carries a type tag and a JSON
 * body, and defines the rule classes that travel in that body. Wrap reads the rule's exact runtime
 * class, picks an upper-case tag for it, flags script rules that mention task-state calls, and
 * serializes the whole rule with Json.NET type names embedded. Unwrap and Convertwrap go the other
 * way: they match the tag without regard to case and deserialize the JSON straight into the class
 * that tag names, so the tag, not the JSON, decides the class. A rule only survives a round trip
 * when its tag string appears in all three chains.
 */
using System;
using System.Runtime.Serialization;
using TellaVo;
using BrireVia;
using Newtonsoft.Json;
using System.Collections;
using Newtonsoft.Json.Linq;

namespace SolteRen
{
    /// <summary>
    /// Holds no fields, so its three methods share no state and can be called in any order.
    /// </summary>
    public static class OmegaRuleConvert
    {
        /// <summary>
        /// Builds the marshal record for one rule: copies name and description, sets the tag from
        /// the concrete class, then stores the rule's full JSON. A null rule fails on the first
        /// property read, before anything is set on the result.
        /// </summary>
        public static OmegaRuleMarshal Wrap(OmegaRuleBase rule)
        {
            OmegaRuleMarshal r = new OmegaRuleMarshal();
            r.name = rule.name;
            r.description = rule.description;
            // Every wrapped rule gets this same prefix whatever its class.
            r.assemblyPrefix = "RenvaVel";
            // Starts false for every rule; only the PS branch below can turn it on.
            r.bUseTaskState = false;
            // The branches compare exact types with ==, not "is", so a class derived from any
            // listed type matches none of them and ends at the throw.
            Type type = rule.GetType();
            if (type == typeof(OmegaBaselineRuleService))
            {
                r.ruleType = "SERVICE";
            }
            else if (type == typeof(OmegaBaselineRulePerf))
            {
                r.ruleType = "PERFORMANCE";
            }
            else if (type == typeof(OmegaBaselineRulePS))
            {
                r.ruleType = "PS";
                // The exact type check above guarantees this cast succeeds, so orps is not null
                // here.
                OmegaBaselineRulePS orps = rule as OmegaBaselineRulePS;

                // A null script makes both ?. calls yield a null int?, and a comparison with null
                // is false, so the flag stays off. IndexOf(string) is case-sensitive: a script
                // "Run; SetTaskState 1" gives index 5 and sets the flag, while "settaskstate"
                // gives -1 and leaves it off.
                if (orps.script?.IndexOf("SetTaskState") >= 0 || orps.script?.IndexOf("DiscoverSFTPChanges") >= 0)
                {
                    r.bUseTaskState = true;
                }
            }
            else if (type == typeof(OmegaSDKRuleMailFlowTest))
            {
                r.ruleType = "MAILFLOWTEST";
            }
            else if (type == typeof(OmegaSDKRuleOutlookMAPIConnectivity))
            {
                r.ruleType = "OUTLOOKMAPICONNECTIVITY";
            }
            else if (type == typeof(OmegaSDKRuleExchangeWebService))
            {
                r.ruleType = "EXCHANGEWEBSERVICE";
            }
            else if (type == typeof(OmegaSDKRuleExchangeBaselineServiceHealth))
            {
                r.ruleType = "EXCHANGEBASELINESERVICEHEALTH";
            }
            else if (type == typeof(OmegaSDKRuleExchangeTransportQueue))
            {
                r.ruleType = "EXCHANGETRANSPORTQUEUE";
            }
            else if (type == typeof(OmegaSDKRuleExchangeTransportConnector))
            {
                r.ruleType = "EXCHANGETRANSPORTCONNECTOR";
            }
            else if (type == typeof(OmegaSDKRuleInformationStorageMailboxDatabase))
            {
                r.ruleType = "INFORMATIONSTORAGEMAILBOXDATABASE";
            }
            else if (type == typeof(OmegaSDKRuleInformationStorageMailboxDatabaseStatus))
            {
                r.ruleType = "INFORMATIONSTORAGEMAILBOXDATABASESTATUS";
            }
            else if (type == typeof(OmegaSDKRuleInformationStoragePublicFolderDatabase))
            {
                r.ruleType = "INFORMATIONSTORAGEPUBLICFOLDERDATABASE";
            }
            else if (type == typeof(OmegaSDKRuleMailboxSizeLimit))
            {
                r.ruleType = "MAILBOXSIZELIMIT";
            }
            else if (type == typeof(OmegaSDKRuleMailboxMessageCount))
            {
                r.ruleType = "MAILBOXMESSAGECOUNT";
            }
            else if (type == typeof(OmegaSDKRuleMailboxInactiveMailbox))
            {
                r.ruleType = "MAILBOXINACTIVEMAILBOX";
            }
            else if (type == typeof(OmegaSDKRuleMailboxInactiveMailboxUser))
            {
                r.ruleType = "MAILBOXINACTIVEMAILBOXUSER";
            }
            else if (type == typeof(OmegaSDKRuleMailboxQuota))
            {
                r.ruleType = "MAILBOXQUOTA";
            }
            else if (type == typeof(OmegaSDKRuleSMTPProtocol))
            {
                r.ruleType = "SMTPPROTOCOL";
            }
            else if (type == typeof(OmegaSDKRulePOPProtocol))
            {
                r.ruleType = "POPPROTOCOL";
            }
            else if (type == typeof(OmegaSDKRuleIMAPProtocol))
            {
                r.ruleType = "IMAPPROTOCOL";
            }
            else
            {
                // Reached for any class without its own branch, so the record is never half-filled
                // with a missing tag or JSON.
                throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
            }
            JsonSerializerSettings jss = new JsonSerializerSettings();
            // Objects makes Json.NET write a "$type" property naming the .NET type on each JSON
            // object it emits.
            jss.TypeNameHandling = TypeNameHandling.Objects;
            // Serialization runs only after a tag was found, so an unknown class throws before any
            // JSON is produced.
            r.json = JsonConvert.SerializeObject(rule, jss);

            return r;
        }
        /// <summary>
        /// Rebuilds a rule from a marshal record by choosing the target class from ruleType. A null
        /// ruleType makes each String.Compare return a negative value, so no branch matches and the
        /// final throw fires.
        /// </summary>
        public static OmegaRuleBase Unwrap(OmegaRuleMarshal rule)
        {
            JsonSerializerSettings jss = new JsonSerializerSettings();
            // With None the reader does not use the "$type" names Wrap wrote to choose a class;
            // the generic argument of each call fixes the class instead.
            jss.TypeNameHandling = TypeNameHandling.None;

            // The third argument turns on case-insensitive comparison, so "service" and "Service"
            // match as well as the upper-case tag Wrap writes.
            if (String.Compare(rule.ruleType, "SERVICE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleService>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "PERFORMANCE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePerf>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "PS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "MAILFLOWTEST", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailFlowTest>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "OUTLOOKMAPICONNECTIVITY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleOutlookMAPIConnectivity>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "EXCHANGEWEBSERVICE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExchangeWebService>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "EXCHANGEBASELINESERVICEHEALTH", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExchangeBaselineServiceHealth>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "EXCHANGETRANSPORTQUEUE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExchangeTransportQueue>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "EXCHANGETRANSPORTCONNECTOR", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExchangeTransportConnector>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "INFORMATIONSTORAGEMAILBOXDATABASE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleInformationStorageMailboxDatabase>(rule.json, jss);
            }
            // A plain if rather than else-if; since every earlier branch returns, control only
            // gets here when none of them matched, so the chain behaves as one sequence.
            if (String.Compare(rule.ruleType, "INFORMATIONSTORAGEMAILBOXDATABASESTATUS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleInformationStorageMailboxDatabaseStatus>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "INFORMATIONSTORAGEPUBLICFOLDERDATABASE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleInformationStoragePublicFolderDatabase>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "MAILBOXSIZELIMIT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxSizeLimit>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "MAILBOXMESSAGECOUNT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxMessageCount>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "MAILBOXINACTIVEMAILBOX", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxInactiveMailbox>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "MAILBOXINACTIVEMAILBOXUSER", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxInactiveMailboxUser>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "MAILBOXQUOTA", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxQuota>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "SMTPPROTOCOL", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSMTPProtocol>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "POPPROTOCOL", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRulePOPProtocol>(rule.json, jss);
            }
            else if (String.Compare(rule.ruleType, "IMAPPROTOCOL", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleIMAPProtocol>(rule.json, jss);
            }
            else
            {
                // Any tag not listed, including an empty string, ends here.
                throw new Exception( String.Format("Unknown type: {0}", rule.ruleType));
            }
        }

        /// <summary>
        /// Same tag-to-class mapping as Unwrap but takes the tag and JSON as separate strings. No
        /// settings object is passed, so the call uses Json.NET's defaults, including any global
        /// JsonConvert.DefaultSettings the program has set.
        /// </summary>
        public static OmegaRuleBase Convertwrap(string type, string json)
        {
            if (String.Compare(type, "SERVICE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleService>(json);
            }
            else if (String.Compare(type, "PERFORMANCE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePerf>(json);
            }
            else if (String.Compare(type, "PS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(json);
            }
            else if (String.Compare(type, "MAILFLOWTEST", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailFlowTest>(json);
            }
            else if (String.Compare(type, "OUTLOOKMAPICONNECTIVITY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleOutlookMAPIConnectivity>(json);
            }
            else if (String.Compare(type, "EXCHANGEWEBSERVICE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExchangeWebService>(json);
            }
            else if (String.Compare(type, "EXCHANGEBASELINESERVICEHEALTH", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExchangeBaselineServiceHealth>(json);
            }
            else if (String.Compare(type, "EXCHANGETRANSPORTQUEUE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExchangeTransportQueue>(json);
            }
            else if (String.Compare(type, "EXCHANGETRANSPORTCONNECTOR", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExchangeTransportConnector>(json);
            }
            else if (String.Compare(type, "INFORMATIONSTORAGEMAILBOXDATABASE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleInformationStorageMailboxDatabase>(json);
            }
            // As in Unwrap, the earlier branches all return, so this if continues the chain.
            if (String.Compare(type, "INFORMATIONSTORAGEMAILBOXDATABASESTATUS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleInformationStorageMailboxDatabaseStatus>(json);
            }
            else if (String.Compare(type, "INFORMATIONSTORAGEPUBLICFOLDERDATABASE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleInformationStoragePublicFolderDatabase>(json);
            }
            else if (String.Compare(type, "MAILBOXSIZELIMIT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxSizeLimit>(json);
            }
            else if (String.Compare(type, "MAILBOXMESSAGECOUNT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxMessageCount>(json);
            }
            else if (String.Compare(type, "MAILBOXINACTIVEMAILBOX", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxInactiveMailbox>(json);
            }
            else if (String.Compare(type, "MAILBOXINACTIVEMAILBOXUSER", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxInactiveMailboxUser>(json);
            }
            else if (String.Compare(type, "MAILBOXQUOTA", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMailboxQuota>(json);
            }
            else if (String.Compare(type, "SMTPPROTOCOL", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSMTPProtocol>(json);
            }
            else if (String.Compare(type, "POPPROTOCOL", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRulePOPProtocol>(json);
            }
            else if (String.Compare(type, "IMAPPROTOCOL", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleIMAPProtocol>(json);
            }
            else
            {
                // Unlisted and null tags both land here, because String.Compare with a null first
                // argument never returns zero against these literals.
                throw new Exception(String.Format("Unknown type: {0}", type));
            }
        }

    }
    /// <summary>
    /// Rule body carried under the MAILFLOWTEST tag. Because the class has [DataContract], both
    /// Json.NET and DataContractSerializer take only [DataMember] properties, so a new property
    /// without that attribute is left out of the JSON that Wrap stores.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleMailFlowTest: OmegaRuleBase
    {

        /// <summary>
        /// The three level values are nullable, so one missing from the JSON stays null instead of
        /// becoming 0, whereas the bool members fall back to false.
        /// </summary>
        [DataMember]
        public Nullable<int> low { get; set; }
        [DataMember]
        public Nullable<int> medium { get; set; }
        [DataMember]
        public Nullable<int> critical { get; set; }
        [DataMember]
        public bool SavePredictorOnly { get; set; }
        [DataMember]
        public bool Fina { get; set; }
        [DataMember]
        public Nullable<int> SendTo { get; set; }
        [DataMember]
        public string Target { get; set; }
    }
    /// <summary>
    /// Rule body for the OUTLOOKMAPICONNECTIVITY tag; adds three strings beside the shared level
    /// and flag members, each null when absent from the JSON.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleOutlookMAPIConnectivity : OmegaRuleBase
    {

        [DataMember]
        public Nullable<int> low { get; set; }
        [DataMember]
        public Nullable<int> medium { get; set; }
        [DataMember]
        public Nullable<int> critical { get; set; }
        [DataMember]
        public bool SavePredictorOnly { get; set; }
        [DataMember]
        public bool Fina { get; set; }
        [DataMember]
        public string Identity { get; set; }
        [DataMember]
        public string Database { get; set; }
        [DataMember]
        public string DomainController { get; set; }
    }
    /// <summary>
    /// Rule body for the EXCHANGEWEBSERVICE tag; its one extra member is the TrustAnySSL flag,
    /// false when absent.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleExchangeWebService : OmegaRuleBase
    {

        [DataMember]
        public Nullable<int> low { get; set; }
        [DataMember]
        public Nullable<int> medium { get; set; }
        [DataMember]
        public Nullable<int> critical { get; set; }
        [DataMember]
        public bool SavePredictorOnly { get; set; }
        [DataMember]
        public bool Fina { get; set; }
        [DataMember]
        public bool TrustAnySSL { get; set; }
    }
    /// <summary>
    /// Rule body for the EXCHANGEBASELINESERVICEHEALTH tag; it carries only the Fina flag and has
    /// no level values.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleExchangeBaselineServiceHealth : OmegaRuleBase
    {

        [DataMember]
        public bool Fina { get; set; }
    }
    /// <summary>
    /// Rule body for the EXCHANGETRANSPORTQUEUE tag; Queue is a string the Exclude and UseAsRegExpr
    /// flags apply to, and all three flags read as false when missing.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleExchangeTransportQueue : OmegaRuleBase
    {

        [DataMember]
        public Nullable<int> low { get; set; }
        [DataMember]
        public Nullable<int> medium { get; set; }
        [DataMember]
        public Nullable<int> critical { get; set; }
        [DataMember]
        public bool SavePredictorOnly { get; set; }
        [DataMember]
        public bool Fina { get; set; }
        [DataMember]
        public string Queue { get; set; }
        [DataMember]
        public bool FailRetry { get; set; }
        [DataMember]
        public bool Exclude { get; set; }
        [DataMember]
        public bool UseAsRegExpr { get; set; }
    }
    /// <summary>
    /// Rule body for the EXCHANGETRANSPORTCONNECTOR tag; like the service-health class it has no
    /// level values.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleExchangeTransportConnector : OmegaRuleBase
    {

        [DataMember]
        public bool Fina { get; set; }
        /// <summary>
        /// Inside this class the bare name Type resolves to this property rather than System.Type,
        /// which matters for any code added to the class.
        /// </summary>
        [DataMember]
        public Nullable <int> Type { get; set; }
        [DataMember]
        public string Connector { get; set; }
        [DataMember]
        public bool Exclude { get; set; }
        [DataMember]
        public bool UseAsRegExpr { get; set; }
    }
    /// <summary>
    /// Rule body for the INFORMATIONSTORAGEMAILBOXDATABASE tag; Algorithm is a nullable int and
    /// FailIfNotMount a flag, both joining the shared level members.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleInformationStorageMailboxDatabase : OmegaRuleBase
    {

        [DataMember]
        public Nullable<int> low { get; set; }
        [DataMember]
        public Nullable<int> medium { get; set; }
        [DataMember]
        public Nullable<int> critical { get; set; }
        [DataMember]
        public bool SavePredictorOnly { get; set; }
        [DataMember]
        public bool Fina { get; set; }
        [DataMember]
        public string StorageGroup { get; set; }
        [DataMember]
        public string Database { get; set; }
        [DataMember]
        public bool Exclude { get; set; }
        [DataMember]
        public bool UseAsRegExpr { get; set; }
        [DataMember]
        public Nullable<int> Algorithm { get; set; }
        [DataMember]
        public bool FailIfNotMount { get; set; }
    }
    /// <summary>
    /// Rule body for the INFORMATIONSTORAGEMAILBOXDATABASESTATUS tag, holding a single string
    /// beyond whatever the base class supplies.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleInformationStorageMailboxDatabaseStatus: OmegaRuleBase
    {
        [DataMember]
        public string extra { get; set; }
    }
    /// <summary>
    /// Rule body for the INFORMATIONSTORAGEPUBLICFOLDERDATABASE tag with the same member names and
    /// types as the mailbox-database class, so the two produce the same JSON shape and only the tag
    /// tells them apart.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleInformationStoragePublicFolderDatabase : OmegaRuleBase
    {

        [DataMember]
        public Nullable<int> low { get; set; }
        [DataMember]
        public Nullable<int> medium { get; set; }
        [DataMember]
        public Nullable<int> critical { get; set; }
        [DataMember]
        public bool SavePredictorOnly { get; set; }
        [DataMember]
        public bool Fina { get; set; }
        [DataMember]
        public string StorageGroup { get; set; }
        [DataMember]
        public string Database { get; set; }
        [DataMember]
        public bool Exclude { get; set; }
        [DataMember]
        public bool UseAsRegExpr { get; set; }
        [DataMember]
        public Nullable<int> Algorithm { get; set; }
        [DataMember]
        public bool FailIfNotMount { get; set; }
    }
    /// <summary>
    /// Rule body for the MAILBOXSIZELIMIT tag. This and the next three classes declare identical
    /// members, and Unwrap ignores embedded type names, so a JSON body paired with the wrong one of
    /// these four tags deserializes without error into the wrong class.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleMailboxSizeLimit : OmegaRuleBase
    {

        [DataMember]
        public Nullable<int> low { get; set; }
        [DataMember]
        public Nullable<int> medium { get; set; }
        [DataMember]
        public Nullable<int> critical { get; set; }
        [DataMember]
        public bool SavePredictorOnly { get; set; }
        [DataMember]
        public bool Fina { get; set; }
        [DataMember]
        public string StorageGroup { get; set; }
        [DataMember]
        public string Database { get; set; }
        [DataMember]
        public string Mailbox { get; set; }
        [DataMember]
        public bool Exclude { get; set; }
        [DataMember]
        public bool UseAsRegExpr { get; set; }
        [DataMember]
        public bool IgnoreDisabledMB { get; set; }
    }
    /// <summary>
    /// Rule body for the MAILBOXMESSAGECOUNT tag, with the same members as the size-limit class.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleMailboxMessageCount : OmegaRuleBase
    {
        [DataMember]
        public Nullable<int> low { get; set; }
        [DataMember]
        public Nullable<int> medium { get; set; }
        [DataMember]
        public Nullable<int> critical { get; set; }
        [DataMember]
        public bool SavePredictorOnly { get; set; }
        [DataMember]
        public bool Fina { get; set; }
        [DataMember]
        public string StorageGroup { get; set; }
        [DataMember]
        public string Database { get; set; }
        [DataMember]
        public string Mailbox { get; set; }
        [DataMember]
        public bool Exclude { get; set; }
        [DataMember]
        public bool UseAsRegExpr { get; set; }
        [DataMember]
        public bool IgnoreDisabledMB { get; set; }

    }
    /// <summary>
    /// Rule body for the MAILBOXINACTIVEMAILBOX tag, again sharing the mailbox member set.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleMailboxInactiveMailbox : OmegaRuleBase
    {
        [DataMember]
        public Nullable<int> low { get; set; }
        [DataMember]
        public Nullable<int> medium { get; set; }
        [DataMember]
        public Nullable<int> critical { get; set; }
        [DataMember]
        public bool SavePredictorOnly { get; set; }
        [DataMember]
        public bool Fina { get; set; }
        [DataMember]
        public string StorageGroup { get; set; }
        [DataMember]
        public string Database { get; set; }
        [DataMember]
        public string Mailbox { get; set; }
        [DataMember]
        public bool Exclude { get; set; }
        [DataMember]
        public bool UseAsRegExpr { get; set; }
        [DataMember]
        public bool IgnoreDisabledMB { get; set; }
    }
    /// <summary>
    /// Rule body for the MAILBOXINACTIVEMAILBOXUSER tag; the last of the four mailbox classes with
    /// the same member set, kept apart only by its tag.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleMailboxInactiveMailboxUser : OmegaRuleBase
    {
        [DataMember]
        public Nullable<int> low { get; set; }
        [DataMember]
        public Nullable<int> medium { get; set; }
        [DataMember]
        public Nullable<int> critical { get; set; }
        [DataMember]
        public bool SavePredictorOnly { get; set; }
        [DataMember]
        public bool Fina { get; set; }
        [DataMember]
        public string StorageGroup { get; set; }
        [DataMember]
        public string Database { get; set; }
        [DataMember]
        public string Mailbox { get; set; }
        [DataMember]
        public bool Exclude { get; set; }
        [DataMember]
        public bool UseAsRegExpr { get; set; }
        [DataMember]
        public bool IgnoreDisabledMB { get; set; }
    }
}
