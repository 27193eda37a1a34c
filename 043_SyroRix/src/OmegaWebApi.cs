/*
 * Reads stored rule records and returns them as OmegaDbObject summaries, either for every rule or
 * for one rule kind picked by a string that is matched without regard to case. GetList first turns
 * a missing kind into the wildcard, then a switch picks one query per kind. Each branch copies the
 * same ten fields into a new OmegaDbObject and sorts the result by name. The wildcard branch
 * collects rows into a local list and asks GetRuleTypeString for each row's kind, while every
 * named branch stamps a fixed upper-case literal. A kind the switch does not know raises
 * MyUserException instead of returning an empty list.
 */
using DrareVel;
using BrireVia;
using RalriTor;
using TellaVo;
using CyriVio;
using WeltaRo.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyroRix
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Builds a new list from fresh query results on each call. A null or empty type means all
        /// rules. Matching ignores case, so "Service", "service" and "SERVICE" all take the SERVICE
        /// branch. Every branch that returns sorts ascending by name, so callers get the same
        /// ordering whichever kind they ask for.
        /// </summary>
        public List<OmegaDbObject> GetList(string type)
        {
            // Only the wildcard branch fills this list. The named branches build their lists
            // directly from the query, so on those paths it stays empty and is dropped.
            var ruleList = new List<OmegaDbObject>();
            #region flowControl
            // This must run before the switch so that null can reach the wildcard case, because
            // ToUpper on a null type throws NullReferenceException. Without it, an empty string
            // would also fall through to the default branch and throw instead of listing
            // everything.
            if (string.IsNullOrEmpty(type))
            {
                // The switch treats "*" as the wildcard. The reassigned value is also what the
                // default branch would report, but a value set here always matches the first case,
                // so that never happens.
                type = "*";
            }

            // Upper-casing is applied only to the switch expression, so type keeps the caller's
            // casing for the error message. For example, "popProtocol" becomes "POPPROTOCOL" and
            // matches. Nothing is trimmed, so " SERVICE" with a leading space falls through to the
            // default branch.
            switch (type.ToUpper())
            {
                // Reads every row of the base rule table, so rules of all kinds come back in one
                // list instead of one kind at a time.
                case "*":
                    // Read all
                    foreach (var m in RenvaVel_COPIA.Query<OmegaSDKRuleTable>())
                    {
                        // The base-table query does not fix a kind here, so GetRuleTypeString
                        // supplies it for each row. The other nine fields come straight from the
                        // row and its record_header.
                        var dataItem = new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = GetRuleTypeString(m),
                        };
                        // Nothing is filtered or de-duplicated: each row the query yields adds
                        // exactly one entry.
                        ruleList.Add(dataItem);
                    }
                    // Sorting runs in memory after every row is collected. OrderBy is stable, so
                    // rules that share a name keep the order the query gave them, and the default
                    // string comparer puts null names first. ToList returns a new sorted list and
                    // leaves ruleList in query order.
                    return ruleList.OrderBy(m => m.name).ToList();

                // Each named case below follows one pattern. The first type argument picks the
                // specific rule table, OmegaSDKRuleTable is the second, and each result exposes
                // the same fields the wildcard branch copies. Each case sets type to the same
                // literal as its label, so a caller asking for "service" still sees "SERVICE" on
                // every item. A new kind needs both a case label here and a matching literal, or
                // requests for it land in default.
                case "SERVICE":
                    // Unlike the wildcard branch, the projection, ordering and list creation are
                    // chained straight onto the query result, so no separate list is kept.
                    return RenvaVel_COPIA.Query<OmegaSDKRuleServiceTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "SERVICE",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // The label "PERFORMANCE" is paired with OmegaSDKRulePerfTable, whose name does
                // not spell the label out. This case is the link between them, so a change to
                // either name must keep the pair in step.
                case "PERFORMANCE":
                    return RenvaVel_COPIA.Query<OmegaSDKRulePerfTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "PERFORMANCE",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // The short label "PS" must be sent exactly, in any casing. Longer spellings fall
                // through to the default branch and throw.
                case "PS":
                    return RenvaVel_COPIA.Query<OmegaSDKRulePSTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "PS",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // Same pattern as the cases above, for the MAILFLOWTEST kind, read from
                // OmegaSDKRuleMailFlowTestTable.
                case "MAILFLOWTEST":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleMailFlowTestTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "MAILFLOWTEST",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // The label has no separators, so a caller must send "OUTLOOKMAPICONNECTIVITY"
                // (any casing) as one word. "OUTLOOK_MAPI_CONNECTIVITY" would reach the default
                // branch.
                case "OUTLOOKMAPICONNECTIVITY":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleOutlookMAPIConnectivityTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "OUTLOOKMAPICONNECTIVITY",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // Same pattern for EXCHANGEWEBSERVICE. It is distinct from the SERVICE case and
                // reads its own table, so a request for one never returns rows of the other.
                case "EXCHANGEWEBSERVICE":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleExchangeWebServiceTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "EXCHANGEWEBSERVICE",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // Same pattern for EXCHANGEBASELINESERVICEHEALTH, read from
                // OmegaSDKRuleExchangeBaselineServiceHealthTable.
                case "EXCHANGEBASELINESERVICEHEALTH":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleExchangeBaselineServiceHealthTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "EXCHANGEBASELINESERVICEHEALTH",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // EXCHANGETRANSPORTQUEUE and the next case, EXCHANGETRANSPORTCONNECTOR, share a
                // prefix but read separate tables. A caller wanting both kinds must call twice or
                // use the wildcard and filter on type.
                case "EXCHANGETRANSPORTQUEUE":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleExchangeTransportQueueTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "EXCHANGETRANSPORTQUEUE",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // Same pattern for EXCHANGETRANSPORTCONNECTOR, read from
                // OmegaSDKRuleExchangeTransportConnectorTable.
                case "EXCHANGETRANSPORTCONNECTOR":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleExchangeTransportConnectorTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "EXCHANGETRANSPORTCONNECTOR",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // The switch compares whole strings, so this label never catches the longer STATUS
                // label that follows, and each reads its own table.
                case "INFORMATIONSTORAGEMAILBOXDATABASE":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleInformationStorageMailboxDatabaseTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "INFORMATIONSTORAGEMAILBOXDATABASE",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // Same pattern for INFORMATIONSTORAGEMAILBOXDATABASESTATUS. The only difference
                // from the previous case is the table type and the stamped literal.
                case "INFORMATIONSTORAGEMAILBOXDATABASESTATUS":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "INFORMATIONSTORAGEMAILBOXDATABASESTATUS",
                        })
                        .OrderBy(m => m.name)
                        .ToList();
                    
                // Same pattern for INFORMATIONSTORAGEPUBLICFOLDERDATABASE, read from
                // OmegaSDKRuleInformationStoragePublicFolderDatabaseTable.
                case "INFORMATIONSTORAGEPUBLICFOLDERDATABASE":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleInformationStoragePublicFolderDatabaseTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "INFORMATIONSTORAGEPUBLICFOLDERDATABASE",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // MAILBOXSIZELIMIT and MAILBOXQUOTA further down are separate cases with separate
                // tables. Asking for one never returns rules stored under the other.
                case "MAILBOXSIZELIMIT":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleMailboxSizeLimitTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "MAILBOXSIZELIMIT",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // Same pattern for MAILBOXMESSAGECOUNT, read from
                // OmegaSDKRuleMailboxMessageCountTable.
                case "MAILBOXMESSAGECOUNT":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleMailboxMessageCountTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "MAILBOXMESSAGECOUNT",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // Whole-string matching keeps this case apart from MAILBOXINACTIVEMAILBOXUSER
                // below, even though that label starts with this one.
                case "MAILBOXINACTIVEMAILBOX":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleMailboxInactiveMailboxTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "MAILBOXINACTIVEMAILBOX",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // Same pattern for MAILBOXINACTIVEMAILBOXUSER, read from its own user-specific
                // table.
                case "MAILBOXINACTIVEMAILBOXUSER":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleMailboxInactiveMailboxUserTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "MAILBOXINACTIVEMAILBOXUSER",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // Same pattern for MAILBOXQUOTA, read from OmegaSDKRuleMailboxQuotaTable.
                case "MAILBOXQUOTA":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleMailboxQuotaTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "MAILBOXQUOTA",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // SMTPPROTOCOL, POPPROTOCOL and IMAPPROTOCOL each need the full label. A bare
                // "SMTP", "POP" or "IMAP" is not matched and throws.
                case "SMTPPROTOCOL":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleSMTPProtocolTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "SMTPPROTOCOL",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // Same pattern for POPPROTOCOL, read from OmegaSDKRulePOPProtocolTable.
                case "POPPROTOCOL":
                    return RenvaVel_COPIA.Query<OmegaSDKRulePOPProtocolTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "POPPROTOCOL",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // Same pattern for IMAPPROTOCOL, the last named kind. Anything not listed above
                // reaches the default branch.
                case "IMAPPROTOCOL":
                    return RenvaVel_COPIA.Query<OmegaSDKRuleIMAPProtocolTable, OmegaSDKRuleTable>()
                        .Select(m => new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = "IMAPPROTOCOL",
                        })
                        .OrderBy(m => m.name)
                        .ToList();

                // Reached for any string the cases above do not match after upper-casing, such as
                // "SMTP" or " SERVICE". The method has no fallback query, so it never returns a
                // partial or empty list for an unknown kind.
                default:
                    // The placeholder is filled with type as the caller passed it, not the
                    // upper-cased form, so "smtp" appears in lower case. Callers that want an
                    // empty result for unknown kinds must catch MyUserException themselves.
                    throw new MyUserException("Rule type '{0} is not supported", new object[] { type });
            }
            #endregion
        }
    }
}
