/*
 * Moves Exchange monitoring rule definitions between this object and the rule table of the
 * database reached through RenvaVel_COPIA, keeping one typed list per rule kind. SyncFromDatabase
 * fills the lists through GetEntityList. It keeps in-memory rows whose modify time still matches
 * the database and reloads the rest. SyncToDatabase hands each list to SetEntityList, which
 * deletes, skips, renames or inserts rows according to the restore option and can run as a
 * simulation. Both sync methods choose their lists from the comma-separated subtype as normalised
 * by GetSubTypes, and GetChangeFilter turns the same subtype and folder into a SQL condition.
 */
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using CyriVio;
using WeltaRo;
using WeltaRo.Models;
using log4net;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq.Expressions;
using System.Reflection;

namespace SyroRix
{
    /// <summary>
    /// Inherits the subtype, folder and schema state and IsChanged from OmegaXferDataJson. Every
    /// method here except GetCategory and GetSqlTableName reads subtype or folder, so set them
    /// before calling a sync or filter method.
    /// </summary>
    public class OmegaRuleXferDataJson : OmegaXferDataJson
    {
        /// <summary>
        /// Static log4net logger named after the type that GetCurrentMethod reports as declaring
        /// this initializer, which is this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One list per rule kind, each element type deriving from OmegaSDKRuleTable as the generic
        /// helpers require. A list stays null until loaded, and GetEntityList returns null when it
        /// finds no rows. GetDataRecords and both sync methods accept a null list.
        /// </summary>
        public List<OmegaSDKRuleServiceTable> service { get; set; }
        /// <summary>
        /// Performance counter rules; together with service and ps, these are the kinds whose child
        /// collections GetEntityList detaches and SetEntityList re-keys.
        /// </summary>
        public List<OmegaSDKRulePerfTable> perf { get; set; }
        public List<OmegaSDKRulePSTable> ps { get; set; }
        /// <summary>
        /// From this list down, GetDataRecords matches only the full prefixed subtype. GetSubTypes
        /// still turns the bare name into a valid key for the sync methods.
        /// </summary>
        public List<OmegaSDKRuleMailFlowTestTable> MailFlowTest { get; set; }
        public List<OmegaSDKRuleOutlookMAPIConnectivityTable> OutlookMAPIConnectivity { get; set; }
        public List<OmegaSDKRuleExchangeWebServiceTable> ExchangeWebService { get; set; }
        public List<OmegaSDKRuleExchangeBaselineServiceHealthTable> ExchangeBaselineServiceHealth { get; set; }
        public List<OmegaSDKRuleExchangeTransportQueueTable> ExchangeTransportQueue { get; set; }
        public List<OmegaSDKRuleExchangeTransportConnectorTable> ExchangeTransportConnector { get; set; }
        public List<OmegaSDKRuleInformationStorageMailboxDatabaseTable> InformationStorageMailboxDatabase { get; set; }
        public List<OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable> InformationStorageMailboxDatabaseStatus { get; set; }
        public List<OmegaSDKRuleInformationStoragePublicFolderDatabaseTable> InformationStoragePublicFolderDatabase { get; set; }
        public List<OmegaSDKRuleMailboxSizeLimitTable> MailboxSizeLimit { get; set; }
        public List<OmegaSDKRuleMailboxMessageCountTable> MailboxMessageCount { get; set; }
        public List<OmegaSDKRuleMailboxInactiveMailboxTable> MailboxInactiveMailbox { get; set; }
        public List<OmegaSDKRuleMailboxInactiveMailboxUserTable> MailboxInactiveMailboxUser { get; set; }
        public List<OmegaSDKRuleMailboxQuotaTable> MailboxQuota { get; set; }
        public List<OmegaSDKRuleSMTPProtocolTable> SMTPProtocol { get; set; }
        public List<OmegaSDKRulePOPProtocolTable> POPProtocol { get; set; }
        public List<OmegaSDKRuleIMAPProtocolTable> IMAPProtocol { get; set; }

        /// <summary>
        /// Picks one list by an exact, case-insensitive match of the whole subtype and projects
        /// each rule to an ImportObject. Each object carries the rule's name and the modify time,
        /// user, domain and machine from its record header. subtype is not split, trimmed or
        /// prefixed here, so "service,ps" or " service" selects nothing. If the subtype matches but
        /// its list is null, the selection's objects are null.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            // The ?. keeps a null subtype from throwing: null equals no literal, so every test
            // fails and control reaches the final return. Only this branch and the next two also
            // accept a short alias.
            if (subtype?.ToLower() == "omegasdkruleservice" || subtype?.ToLower() == "service")
            {
                // Two service rules become two ImportObjects in list order; nothing is sorted or
                // filtered by folder here.
                return new ImportSelection()
                {
                    objects = service?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleperf" || subtype?.ToLower() == "performance")
            {
                // The alias here is "performance". "perf" alone matches nothing in this method,
                // although GetSubTypes turns it into a valid sync key.
                return new ImportSelection()
                {
                    objects = perf?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleps" || subtype?.ToLower() == "ps")
            {
                // The alias equals the suffix, so both "ps" and "omegasdkruleps" in any casing
                // select this list.
                return new ImportSelection()
                {
                    objects = ps?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulemailflowtest")
            {
                // Only the prefixed form matches from here on: "OmegaSDKRuleMailFlowTest" in any
                // casing selects this list, but "mailflowtest" does not.
                return new ImportSelection()
                {
                    objects = MailFlowTest?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleoutlookmapiconnectivity")
            {
                return new ImportSelection()
                {
                    objects = OutlookMAPIConnectivity?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleexchangewebservice")
            {
                return new ImportSelection()
                {
                    objects = ExchangeWebService?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleexchangebaselineservicehealth")
            {
                return new ImportSelection()
                {
                    objects = ExchangeBaselineServiceHealth?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleexchangetransportqueue")
            {
                return new ImportSelection()
                {
                    objects = ExchangeTransportQueue?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleexchangetransportconnector")
            {
                return new ImportSelection()
                {
                    objects = ExchangeTransportConnector?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleinformationstoragemailboxdatabase")
            {
                return new ImportSelection()
                {
                    objects = InformationStorageMailboxDatabase?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleinformationstoragemailboxdatabasestatus")
            {
                return new ImportSelection()
                {
                    objects = InformationStorageMailboxDatabaseStatus?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleinformationstoragepublicfolderdatabase")
            {
                return new ImportSelection()
                {
                    objects = InformationStoragePublicFolderDatabase?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulemailboxsizelimit")
            {
                return new ImportSelection()
                {
                    objects = MailboxSizeLimit?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulemailboxmessagecount")
            {
                return new ImportSelection()
                {
                    objects = MailboxMessageCount?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulemailboxinactivemailbox")
            {
                return new ImportSelection()
                {
                    objects = MailboxInactiveMailbox?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulemailboxinactivemailboxuser")
            {
                return new ImportSelection()
                {
                    objects = MailboxInactiveMailboxUser?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulemailboxquota")
            {
                return new ImportSelection()
                {
                    objects = MailboxQuota?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulesmtpprotocol")
            {
                return new ImportSelection()
                {
                    objects = SMTPProtocol?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulepopprotocol")
            {
                return new ImportSelection()
                {
                    objects = POPProtocol?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleimapprotocol")
            {
                return new ImportSelection()
                {
                    objects = IMAPProtocol?
                        .Select(m => new ImportObject()
                        {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine
                        })
                        .ToList()
                };
            }
            // Reached for a null, empty, unknown or comma-separated subtype, and callers get null
            // rather than an empty selection.
            return null;
        }

        /// <summary>
        /// Refreshes the chosen lists from the database when IsChanged reports a change for this
        /// instance or bForced is set. Otherwise it returns without touching any list.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                // subtypes is null for an empty subtype, and it is an empty list when every entry
                // starts with "@". Both cases select every list below, and so does an entry that
                // is just "omegasdkrule".
                var subtypes = GetSubTypes();
                // One context serves all the queries and is disposed when the using block ends, so
                // the entities stored in the lists outlive it.
                using (var context = RenvaVel_COPIA.GetDbContext())
                {
                    // Service, perf and ps are also chosen by the baseline key. The constant is
                    // lowercased and prefixed exactly as GetSubTypes treats an entry, so an entry
                    // "Pelvatra Omega Baseline" in any casing selects these three lists and no
                    // others.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleservice") || subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        // The property is replaced rather than merged in place, and it becomes
                        // null when GetEntityList finds no rows. GetEntityList also removes
                        // entries from the list passed in.
                        service = GetEntityList(context, service);
                    }

                    // perf accepts both "perf" and "performance" entries once GetSubTypes has
                    // prefixed them. For example, subtype "Performance" becomes
                    // "omegasdkruleperformance" and refreshes perf alone.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleperf") || subtypes.Contains("omegasdkruleperformance") || subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        perf = GetEntityList(context, perf);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleps") || subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        ps = GetEntityList(context, ps);
                    }

                    // From here down, each list is chosen only by the catch-all cases or by its
                    // own prefixed name.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemailflowtest"))
                    {
                        MailFlowTest = GetEntityList(context, MailFlowTest);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleoutlookmapiconnectivity"))
                    {
                        OutlookMAPIConnectivity = GetEntityList(context, OutlookMAPIConnectivity);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexchangewebservice"))
                    {
                        ExchangeWebService = GetEntityList(context, ExchangeWebService);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexchangebaselineservicehealth"))
                    {
                        ExchangeBaselineServiceHealth = GetEntityList(context, ExchangeBaselineServiceHealth);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexchangetransportqueue"))
                    {
                        ExchangeTransportQueue = GetEntityList(context, ExchangeTransportQueue);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexchangetransportconnector"))
                    {
                        ExchangeTransportConnector = GetEntityList(context, ExchangeTransportConnector);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleinformationstoragemailboxdatabase"))
                    {
                        InformationStorageMailboxDatabase = GetEntityList(context, InformationStorageMailboxDatabase);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleinformationstoragemailboxdatabasestatus"))
                    {
                        InformationStorageMailboxDatabaseStatus = GetEntityList(context, InformationStorageMailboxDatabaseStatus);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleinformationstoragepublicfolderdatabase"))
                    {
                        InformationStoragePublicFolderDatabase = GetEntityList(context, InformationStoragePublicFolderDatabase);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemailboxsizelimit"))
                    {
                        MailboxSizeLimit = GetEntityList(context, MailboxSizeLimit);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemailboxmessagecount"))
                    {
                        MailboxMessageCount = GetEntityList(context, MailboxMessageCount);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemailboxinactivemailbox"))
                    {
                        MailboxInactiveMailbox = GetEntityList(context, MailboxInactiveMailbox);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemailboxinactivemailboxuser"))
                    {
                        MailboxInactiveMailboxUser = GetEntityList(context, MailboxInactiveMailboxUser);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemailboxquota"))
                    {
                        MailboxQuota = GetEntityList(context, MailboxQuota);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesmtpprotocol"))
                    {
                        SMTPProtocol = GetEntityList(context, SMTPProtocol);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulepopprotocol"))
                    {
                        POPProtocol = GetEntityList(context, POPProtocol);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleimapprotocol"))
                    {
                        IMAPProtocol = GetEntityList(context, IMAPProtocol);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the chosen lists back when this object reports a change or bForced is set, using
        /// the same subtype selection as SyncFromDatabase. option, funcLogger, taskUuid, bSimulate
        /// and names_to_restore go unchanged to SetEntityList for each list, and its bool result is
        /// ignored.
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                var subtypes = GetSubTypes();
                // All lists share one context and its change tracker. SetEntityList does its own
                // batched saving, and this method calls SaveChanges nowhere itself.
                using (var context = RenvaVel_COPIA.GetDbContext())
                {
                    // Lists are written in a fixed order, service first and IMAP last. Nothing
                    // here catches exceptions, so a SaveChanges failure inside one call stops the
                    // lists after it.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleservice") || subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        // A null list is passed as is. SetEntityList then treats this rule kind as
                        // having no incoming rows and may delete existing ones.
                        SetEntityList(context, service, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleperf") || subtypes.Contains("omegasdkruleperformance") || subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        SetEntityList(context, perf, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleps") || subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        SetEntityList(context, ps, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemailflowtest"))
                    {
                        SetEntityList(context, MailFlowTest, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleoutlookmapiconnectivity"))
                    {
                        SetEntityList(context, OutlookMAPIConnectivity, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexchangewebservice"))
                    {
                        SetEntityList(context, ExchangeWebService, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexchangebaselineservicehealth"))
                    {
                        SetEntityList(context, ExchangeBaselineServiceHealth, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexchangetransportqueue"))
                    {
                        SetEntityList(context, ExchangeTransportQueue, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexchangetransportconnector"))
                    {
                        SetEntityList(context, ExchangeTransportConnector, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleinformationstoragemailboxdatabase"))
                    {
                        SetEntityList(context, InformationStorageMailboxDatabase, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleinformationstoragemailboxdatabasestatus"))
                    {
                        SetEntityList(context, InformationStorageMailboxDatabaseStatus, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleinformationstoragepublicfolderdatabase"))
                    {
                        SetEntityList(context, InformationStoragePublicFolderDatabase, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemailboxsizelimit"))
                    {
                        SetEntityList(context, MailboxSizeLimit, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemailboxmessagecount"))
                    {
                        SetEntityList(context, MailboxMessageCount, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemailboxinactivemailbox"))
                    {
                        SetEntityList(context, MailboxInactiveMailbox, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemailboxinactivemailboxuser"))
                    {
                        SetEntityList(context, MailboxInactiveMailboxUser, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemailboxquota"))
                    {
                        SetEntityList(context, MailboxQuota, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesmtpprotocol"))
                    {
                        SetEntityList(context, SMTPProtocol, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulepopprotocol"))
                    {
                        SetEntityList(context, POPProtocol, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleimapprotocol"))
                    {
                        SetEntityList(context, IMAPProtocol, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the connection string and the database type from RenvaVel_COPIA, converting the
        /// raw type with Int2Enum and SQLType.SQLServer. As a side effect it sets the inherited
        /// schema: empty for SQLite and MySQL, "dbo" for every other type.
        /// </summary>
        public override SQLType GetSqlType(out String connectionString)
        {
            connectionString = RenvaVel_COPIA.GetConnectionString();
            var dbType = RenvaVel_COPIA.GetDBType().Int2Enum(SQLType.SQLServer);
            if (dbType == SQLType.SQLite || dbType == SQLType.MYSQL)
                schema = string.Empty;
            else
                schema = "dbo";
            return dbType;
        }

        /// <summary>
        /// The same category text is passed to every funcLogger call in SetEntityList.
        /// </summary>
        public override string GetCategory()
        {
            return "Pelvatra Omega for Exchange Rule";
        }

        public override List<string> GetSubTypes()
        {
            // A null return tells callers there is no subtype at all. GetChangeFilter relies on
            // calling this only with a non-empty subtype, so it never sees null.
            if (string.IsNullOrEmpty(subtype))
                return null;
            var subtypes = Array.ConvertAll(subtype.Split(','), p =>
            {
                var result = p.Trim().ToLower();
                // The "@" test comes before prefixing so those entries stay recognisable for the
                // removal below. An empty entry, as in "a,,b", becomes the bare "omegasdkrule",
                // which the sync methods treat as selecting every list.
                if (!result.StartsWith("@") && !result.StartsWith("omegasdkrule"))
                    result = "omegasdkrule" + result;
                return result;
            })
            .ToList();
            // Removal runs after conversion, so "@" entries never reach the sync selection or the
            // SQL filter.
            subtypes.RemoveAll(m => m.StartsWith("@"));
            return subtypes;
        }

        /// <summary>
        /// Builds a SQL condition on DISCRIMINATOR and FOLDER_PATH from subtype and folder,
        /// doubling single quotes inside every literal. For example, subtype "service,ps" with
        /// folder "Mail" gives "DISCRIMINATOR in ('omegasdkruleservice','omegasdkruleps') AND
        /// FOLDER_PATH = 'Mail'". An empty string means no condition.
        /// </summary>
        protected override string GetChangeFilter()
        {
            string filter = string.Empty;
            // A subtype equal to "{PRODUCT_NAME}" in any casing adds no discriminator part,
            // leaving only the folder part if there is one.
            if (!string.IsNullOrEmpty(subtype) && String.Compare(subtype, "{PRODUCT_NAME}", true) != 0)
            {
                var subtypes = GetSubTypes();
                // When every entry starts with "@", the count is zero and no discriminator part is
                // added.
                if (subtypes.Count > 1)
                {
                    // Each key is quoted separately and joined with "','". For example, keys
                    // "omegasdkruleservice" and "omegasdkrulea'b" give DISCRIMINATOR in
                    // ('omegasdkruleservice','omegasdkrulea''b').
                    filter = String.Format("DISCRIMINATOR in ({0})", "'" + String.Join("','", subtypes.Select(s => s.Replace("'", "''"))) + "'");
                }
                else if (subtypes.Count == 1)
                {
                    filter = String.Format("DISCRIMINATOR = '{0}'", subtypes[0].Replace("'", "''"));
                }
            }
            if (!string.IsNullOrEmpty(folder))
            {
                // The " AND " joiner is added only after a discriminator part, so a folder-only
                // filter has no leading conjunction.
                if (!string.IsNullOrEmpty(filter))
                    filter += " AND ";
                // The folder is matched exactly as given, apart from quote doubling; a folder a'b
                // becomes FOLDER_PATH = 'a''b'.
                filter += String.Format("FOLDER_PATH = '{0}'", folder.Replace("'", "''"));
            }
            return filter;
        }

        /// <summary>
        /// This table name is the same for every subtype; the choice of subtype appears only in
        /// GetChangeFilter's DISCRIMINATOR condition.
        /// </summary>
        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_EXCHANGE_RULE";
        }

        /// <summary>
        /// Returns the rows of type T to hold after a refresh, or null when there are none. With a
        /// non-empty incoming list, a row is kept as the in-memory object when its name exists in
        /// the folder-scoped database rows with an equal modify time. Incoming rows missing from
        /// the database are dropped, and every other scoped database name is reloaded. dataList is
        /// changed in place, and the result is sorted by name.
        /// </summary>
        private List<T> GetEntityList<T>(WeltaRoContext context, List<T> dataList)
            where T : OmegaSDKRuleTable
        {
            var result = new List<T>();
            // A null or empty incoming list skips the merge and loads the whole folder scope from
            // scratch.
            if (dataList != null && dataList.Count > 0)
            {
                // Maps each scoped database name, uppercased, to its modify time. When two rows
                // share an uppercased name, the later one overwrites the earlier.
                var dict = new Dictionary<string, DateTime>();
                // There are three folder scopes. No folder means every row of T. A folder accepted
                // by IsEmptyFolderPath means rows with a null or empty folderPath. Any other
                // folder requires an exact folderPath match.
                if (string.IsNullOrEmpty(folder))
                {
                    // Only the name and modify time are fetched, which is all the comparison below
                    // needs.
                    context.omegasdkrules
                        .OfType<T>()
                        .Select(m => new { m.name, m.record_header.modify_time_utc })
                        .ToList()
                        .ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                else if (folder.IsEmptyFolderPath())
                {
                    context.omegasdkrules
                        .OfType<T>()
                        .Where(m => string.IsNullOrEmpty(m.folderPath))
                        .Select(m => new { m.name, m.record_header.modify_time_utc })
                        .ToList()
                        .ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                else
                {
                    context.omegasdkrules
                        .OfType<T>()
                        .Where(m => m.folderPath == this.folder)
                        .Select(m => new { m.name, m.record_header.modify_time_utc })
                        .ToList()
                        .ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                // Drops incoming rows whose name is absent from the scoped database rows, which
                // also guarantees that the dict lookups in the loop below find their key.
                dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                var changeList = new List<string>();
                foreach (var m in dataList)
                {
                    // On an equal modify time, the in-memory row stays and its name leaves dict so
                    // it is not reloaded. On a different time, the name stays in dict and the row
                    // is queued for removal from dataList.
                    if (dict[m.name.ToUpper()] == m.record_header.modify_time_utc)
                        dict.Remove(m.name.ToUpper());
                    else
                        changeList.Add(m.name);
                }
                // Removal uses the original names and is case-sensitive.
                if (changeList.Count > 0)
                    dataList.RemoveAll(m => changeList.Contains(m.name));
                // Loads every row of T whose uppercased name is still in dict, matching by name
                // alone. For example, with database A(t1), B(t2), C(t3) and incoming a(t1), B(t9),
                // D(t4): D is dropped, a is kept, B is queued and dict ends as {B, C}. The final
                // list is a, B, C, with B and C taken from the database.
                result = context.omegasdkrules
                    .OfType<T>()
                    .Where(m => dict.Keys.Contains(m.name.ToUpper()))
                    .OrderBy(m => m.name)
                    .ToList();
            }
            else
            {
                // With no incoming rows, the whole folder scope is loaded in name order.
                if (string.IsNullOrEmpty(folder))
                {
                    result = context.omegasdkrules
                        .OfType<T>()
                        .OrderBy(m => m.name)
                        .ToList();
                }
                else if (folder.IsEmptyFolderPath())
                {
                    result = context.omegasdkrules
                        .OfType<T>()
                        .Where(m => string.IsNullOrEmpty(m.folderPath))
                        .OrderBy(m => m.name)
                        .ToList();
                }
                else
                {
                    result = context.omegasdkrules
                        .OfType<T>()
                        .Where(m => m.folderPath == this.folder)
                        .OrderBy(m => m.name)
                        .ToList();
                }
            }
            // For loaded rows of the three kinds that have child collections, each child's parent
            // reference is cleared and the collection is replaced by a List. The loaded children
            // therefore no longer point back to their rule. Kept in-memory rows are added after
            // this step and are not touched by it.
            result.ForEach(rule =>
            {
                if (rule is OmegaSDKRuleServiceTable)
                {
                    var o1 = rule as OmegaSDKRuleServiceTable;
                    // ToList takes the children out of whatever collection the entity holds before
                    // each parent reference is cleared.
                    var list1 = o1.omegasdkruleoneservices.ToList();
                    list1.ForEach(m => m.parent = null);
                    o1.omegasdkruleoneservices = list1;
                }
                else if (rule is OmegaSDKRulePerfTable)
                {
                    var o2 = rule as OmegaSDKRulePerfTable;
                    var list2 = o2.omegasdkruleonecounters.ToList();
                    list2.ForEach(m => m.parent = null);
                    o2.omegasdkruleonecounters = list2;
                }
                else if (rule is OmegaSDKRulePSTable)
                {
                    var o3 = rule as OmegaSDKRulePSTable;
                    var list3 = o3.omegasdkrulepsparams.ToList();
                    list3.ForEach(m => m.parent = null);
                    o3.omegasdkrulepsparams = list3;
                }
            });
            // Kept in-memory rows join the loaded ones, and the whole list is re-sorted
            // case-insensitively, replacing the query order.
            if (dataList != null && dataList.Count > 0)
            {
                result.AddRange(dataList);
                result.Sort((m1, m2) => String.Compare(m1.name, m2.name, true));
            }
            // Returns null rather than an empty list, so the caller's list property reads as
            // absent when nothing is found.
            return result.Count <= 0 ? null : result;
        }

        /// <summary>
        /// Applies dataList to the database rows of type T according to option and
        /// names_to_restore, and reports each DELETE, SKIPPED, UPDATE, RENAME or INSERT through
        /// funcLogger. With bSimulate set, all logging still happens but no entity is removed or
        /// added and nothing is saved. Changes are saved every batchSize operations and once more
        /// at the end, and dataList is changed in place.
        /// </summary>
        private bool SetEntityList<T>(WeltaRoContext context, List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
            where T : OmegaSDKRuleTable
        {
            // Becomes true when a deletion is decided in the restore path of an empty list, when
            // an existing row is flagged for deletion, or when any incoming row is written.
            // Simulation sets it too.
            bool result = false;
            int number = 0;
            // Loads every row of T regardless of folder, so the name matching below spans all
            // folders.
            var oldDataList = context.omegasdkrules.OfType<T>().ToList();
            // The ?. covers a null dataList. Every incoming row has its RowVersion cleared before
            // it can reach the context.
            dataList?.ForEach(m => m.RowVersion = null);
            // With nothing incoming, RESTORE deletes every existing row of T. Any other option
            // deletes only the rows named in names_to_restore, compared case-insensitively, and
            // logs them with a type-changed marker.
            if (dataList == null || dataList.Count <= 0)
            {
                number = 0;
                foreach (var entity in oldDataList)
                {
                    if (option != OmegaRestoreOption.RESTORE)
                    {
                        // The == true comparison turns a null names_to_restore into no match, so
                        // then nothing is deleted on this path.
                        if (names_to_restore?.Any(x => String.Compare(x, entity.name, true) == 0) == true)
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name + " *** TYPE CHANGED ***");
                            if (!bSimulate)
                            {
                                context.omegasdkrules.Remove(entity);
                                number++;
                                // number counts pending operations. With the default batchSize of
                                // 100, 250 removals save at 100 and 200, and the remaining 50 are
                                // saved after the loop.
                                if (number >= batchSize)
                                {
                                    context.SaveChanges();
                                    number = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(entity);
                            number++;
                            if (number >= batchSize)
                            {
                                context.SaveChanges();
                                number = 0;
                            }
                        }
                        // Set even in simulation, because the deletion was decided and logged.
                        result = true;
                    }
                }
                // Saves the last partial batch. In simulation number stays zero, so nothing is
                // saved.
                if (number > 0)
                    context.SaveChanges();
            }
            else
            {
                // Incoming rows are limited to names_to_restore by exact, case-sensitive match. An
                // empty names_to_restore removes every incoming row.
                if (names_to_restore != null)
                    dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                var dict = new Dictionary<string, DateTime>();
                // dict holds every existing uppercased name and is read only by the rename search,
                // which needs a name not yet taken in the database.
                oldDataList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                number = 0;
                // dictRename is keyed by an incoming row's final uppercased name. An empty value
                // means the row replaces an existing row of the same name, and any other value is
                // the name it was renamed from. Names never recorded here are later logged as
                // inserts.
                var dictRename = new Dictionary<string, string>();
                foreach (var entity in oldDataList)
                {
                    bool flag = false;
                    // Matches an incoming row to the existing one by case-insensitive name, using
                    // the first match only.
                    var data = dataList.Where(m => String.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                    if (data == null)
                    {
                        // An existing row with no incoming counterpart is deleted only in RESTORE
                        // mode, and only when names_to_restore is null or holds its exact name.
                        flag = (option == OmegaRestoreOption.RESTORE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                    }
                    else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                    {
                        // Both rows exist but carry different modify times.
                        if (option == OmegaRestoreOption.RENAME)
                        {
                            // The first free suffix wins. With existing "Rule" and "Rule_1", an
                            // incoming "Rule" becomes "Rule_2" and dictRename maps "RULE_2" to
                            // "Rule". The existing row is kept, and since dict is finite a free
                            // suffix is always reached.
                            for (int i = 1; true; i++)
                            {
                                var name1 = string.Format("{0}_{1}", data.name, i);
                                if (!dict.ContainsKey(name1.ToUpper()))
                                {
                                    dictRename[name1.ToUpper()] = data.name;
                                    data.name = name1;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Any option other than RENAME overwrites: the existing row is
                            // deleted, and the incoming row of the same name is later logged as
                            // UPDATE.
                            dictRename[data.name.ToUpper()] = String.Empty;
                            flag = true;
                        }
                    }
                    else
                    {
                        // The same name and modify time leave nothing to write, so the incoming
                        // row leaves dataList and is never added.
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name);
                        dataList.Remove(data);
                    }
                    if (flag)
                    {
                        // A row being replaced by an incoming row of the same name gets no DELETE
                        // entry; its UPDATE entry comes later.
                        if (!dictRename.ContainsKey(entity.name.ToUpper()))
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(entity);
                            number++;
                            if (number >= batchSize)
                            {
                                context.SaveChanges();
                                number = 0;
                            }
                        }
                        result = true;
                    }
                }
                // Pending deletions are saved before any insert, so a replaced row is gone from
                // the database before its successor of the same name is added.
                if (!bSimulate && number > 0)
                {
                    context.SaveChanges();
                    number = 0;
                }
                // Each row left in dataList is new, a replacement or a renamed copy.
                foreach (var data in dataList)
                {
                    // Outside RESTORE, each written row gets a fresh uuid, and for the three kinds
                    // with child collections each child gets a new uuid and a mother_uuid set to
                    // the parent's new uuid. In RESTORE the incoming uuids are kept.
                    if (option != OmegaRestoreOption.RESTORE)
                    {
                        data.uuid = Guid.NewGuid();
                        if (data is OmegaSDKRuleServiceTable
                            && (data as OmegaSDKRuleServiceTable).omegasdkruleoneservices != null)
                        {
                            (data as OmegaSDKRuleServiceTable).omegasdkruleoneservices.ToList()
                                 .ForEach(m =>
                                 {
                                     m.uuid = Guid.NewGuid();
                                     m.mother_uuid = data.uuid;
                                 });
                        }
                        else if (data is OmegaSDKRulePerfTable
                            && (data as OmegaSDKRulePerfTable).omegasdkruleonecounters != null)
                        {
                            (data as OmegaSDKRulePerfTable).omegasdkruleonecounters.ToList()
                                 .ForEach(m =>
                                 {
                                     m.uuid = Guid.NewGuid();
                                     m.mother_uuid = data.uuid;
                                 });
                        }
                        else if (data is OmegaSDKRulePSTable
                            && (data as OmegaSDKRulePSTable).omegasdkrulepsparams != null)
                        {
                            (data as OmegaSDKRulePSTable).omegasdkrulepsparams.ToList()
                                 .ForEach(m =>
                                 {
                                     m.uuid = Guid.NewGuid();
                                     m.mother_uuid = data.uuid;
                                 });
                        }
                    }
                    // The checksum is taken after the uuid and name changes above, so it reflects
                    // the row as it will be added.
                    data.record_header.md5_checksum = data.calculateCheckSum();
                    data.RowVersion = null;
                    // The rename lookup runs only when a logger is present; without one the row is
                    // still added.
                    if (funcLogger != null)
                    {
                        try
                        {
                            // The Dictionary indexer throws KeyNotFoundException for a name that
                            // was never recorded. An empty value logs UPDATE, and any other value
                            // logs RENAME with the new and old names.
                            var name0 = dictRename[data.name.ToUpper()];
                            if (string.IsNullOrEmpty(name0))
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name);
                            }
                            else
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, name0);
                            }
                        }
                        catch
                        {
                            // A name absent from dictRename matched no existing row, so it is
                            // logged as an insert.
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name);
                        }
                    }
                    // Every remaining incoming row is added, including replacements and renamed
                    // copies. Matched existing rows were either deleted above or kept under their
                    // own name.
                    if (!bSimulate)
                    {
                        context.omegasdkrules.Add(data);
                        number++;
                        if (number >= batchSize)
                        {
                            context.SaveChanges();
                            number = 0;
                        }
                    }
                    // Counts as a change even in simulation.
                    result = true;
                }
                // Flushes the final partial batch. In simulation number stays zero, so nothing is
                // saved.
                if (number > 0)
                    context.SaveChanges();
            }
            return result;
        }
    }
}
