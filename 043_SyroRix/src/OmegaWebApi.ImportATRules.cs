/*
 * Imports rule definitions read from an XML export into the Omega rule tables, one record at a
 * time, and leaves a tally of the outcome on the host. Each record is filtered by the explicit,
 * implicit and excluded lists. Its RULE_TYPE guid then picks one rule table type and one fixed
 * folder uuid, and the rule is either created or, when overwriting is allowed, refilled in place.
 * Common fields are filled by RSCache.FillRuleBaseInfo and the rest by a type-specific Fill method
 * or an ImportATEx call. Each rule is then saved on its own, so one failure does not undo earlier
 * ones. Every outcome is counted in an ImportBKUSummary, which is handed to _host.bku whether the
 * import finishes or aborts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarroLia;
using DrareVel;
using TellaVo;
using CyriVio;
using WeltaRo;
using WeltaRo.Models;
using RalriTor;
using RalriTor.Helper;
using log4net;
using System.Data.Entity;
using RenvaVelMarshal;

namespace SyroRix
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region Import Rules from PelvatraTracker
        /// <summary>
        /// Returns true when the record loop finishes, even if single records failed. It returns
        /// false only when an exception escapes the per-record handling, for example from
        /// RSCache.ReadXml or from parsing RULE_TYPE. With bSimulate set, rules are built and
        /// counted, but this method never calls SaveChanges.
        /// </summary>
        public bool ImportATRules(string xmlPath, bool bOverwrite, bool bSimulate, List<String> usedRuleNames, List<Guid> excludeUuids, List<string> explictObjects, List<string> implicitObjects, string suffix)
        {
            // Reset to Guid.Empty before each record and then set to the fixed folder uuid of the
            // chosen rule kind.
            Guid objectFolderUuid;
            //initialize according to their folder names
            Guid objectMailFlowTestUuid = Guid.Parse("ba475c3e-5a1c-4cfa-b315-09908890bddd");
            // Each fixed id is passed to FillRuleBaseInfo for its rule kind and is recorded as
            // Omega_folder_uuid in the summary. Nothing in this method changes them.
            Guid objectOutlookMAPIConnectivityUuid = Guid.Parse("cf726c64-72f5-4404-b5b4-7a90df9892a8");
            Guid objectExchangeWebServiceUuid = Guid.Parse("d0ef77ea-e15f-49bf-b25c-b693d47f5ea7");
            Guid objectServiceHealthUuid = Guid.Parse("8517b683-c595-4067-ab59-4f80f6e9e89c");
            Guid objectTransportQueueUuid = Guid.Parse("a05ad622-5ad0-4f79-b94c-14a9534598a4");
            Guid objectTransportConnectorUuid = Guid.Parse("d623551d-f971-4505-8184-6403ecb6ca6d");
            Guid objectMailboxDatabaseUuid = Guid.Parse("832cf260-58d1-4be6-b810-ed7f7e9b1547");
            Guid objectPublicFolderDatabaseUuid = Guid.Parse("1e98d0eb-29db-4235-b927-a4a0fbc894cc");
            Guid objectMailboxSizeLimitUuid = Guid.Parse("3943cba6-c7b9-4398-95b2-2f0ac8aa4662");
            Guid objectMailboxDatabaseStatusUuid = Guid.Parse("4e07ce5e-291c-453c-bbdc-5c0d2a7a9272");
            Guid objectMailboxMessageCountUuid = Guid.Parse("590a309f-33b6-4da2-84e7-5e00c8b5d9de");
            Guid objectInactiveMailboxUuid = Guid.Parse("c077199f-6758-454f-a2f3-d40f135b7c68");
            Guid objectInactiveMailboxUserUuid = Guid.Parse("460e5823-0199-436a-9ced-9514c0380e51");
            Guid objectMailboxQuotaUuid = Guid.Parse("067f5421-aebc-4724-9fe5-05d7153b86c0");
            Guid objectSMTPProtocolUuid = Guid.Parse("72ace713-ac72-434d-ad54-8e4a620542f4");
            Guid objectPOPProtocolUuid = Guid.Parse("ce47c450-5c74-41cf-b878-d92d9e3a3190");
            Guid objectIMAPProtocolUuid = Guid.Parse("a5dca742-323c-4610-9e24-6905a5f677df");
            Guid objectPerfUuid = Guid.Parse("dd8a6fee-d359-4171-bbdf-c1c974d32828");
            Guid objectPSUuid = Guid.Parse("8f9b27ab-0d75-47e4-a6fa-8b19727546f8");
            Guid objectServiceUuid = Guid.Parse("b939965d-8600-47b6-8a6b-8e3e22cffcea");

            // Gathers counts, name lists and folder mappings. The finally block hands a new
            // summary built from it to the host, so the tallies reach the host even after an
            // abort.
            var bku = new ImportBKUSummary();

            try
            {
                log.InfoFormat("Reading Pelvatra for Exchange Rules...");

                // Counts records that reach the save step, plus records that threw while being
                // filled. Ignored, excluded, skipped, listed-only and unknown-type records are not
                // counted.
                int ct = 0;
                using (WeltaRoContext ctx = RenvaVel_COPIA.GetDbContext(null))
                {
                    // Seeds definedRules with every existing rule name, keyed in upper case so the
                    // key does not depend on case; "Mail Check" is stored under "MAIL CHECK". This
                    // one context serves the whole import, so everything left pending in it can go
                    // out with the next SaveChanges.
                    ctx.omegasdkrules.Select(m => m.name).ToList().ForEach(m =>
                    {
                        bku.definedRules[m.ToUpper()] = m;
                    });

                    Guid[] unsupportedRuleTypes = new Guid[0];
                    // The same dictionary is passed by reference to every GetATFolderName call in
                    // the loop.
                    var foldernameCache = new Dictionary<Guid, string>();

                    // ReadXml receives the suffix, the key column NAME and the summary's
                    // old-to-new rule map. The NAME value each record yields is the name the Omega
                    // rule is looked up and stored under.
                    foreach (RSCache rscache in RSCache.ReadXml(xmlPath, suffix, "NAME", bku.dictOld2NewRules))
                    {
                        var name = rscache.dictCol2Val["NAME"];
                        var orgname = name;
                        // The value is null when no explicit list is given, true when the name is
                        // on the list (ignoring case), and false when a list is given but the name
                        // is missing. For example, with explictObjects holding only "A", a record
                        // named "B" gets false and is ignored below unless it is implicit.
                        bool? isExplicit = explictObjects?.Any(m => string.Compare(m, name, true) == 0);
                        bool isImplicit = implicitObjects != null && implicitObjects.Any(m => string.Compare(m, name, true) == 0);
                        // An implicit name passes the filter like an explicit one. Further down,
                        // though, it is never allowed to overwrite an existing rule.
                        if (isImplicit)
                        {
                            isExplicit = true;
                        }

                        // Only a false value lands here, which means an explicit list was supplied
                        // and the name is neither on it nor implicit.
                        if (isExplicit == false)
                        {
                            bku.excluded++;
                            log.InfoFormat("IGNORED - {0}", name);
                            continue;
                        }

                        // Exclusion applies only when no explicit list was given. The record's
                        // uuid must be in excludeUuids, usedRuleNames must be supplied, and the
                        // name must not be among the used names. A null excludeUuids makes the
                        // comparison false, so nothing is excluded.
                        if (isExplicit != true
                                && excludeUuids?.IndexOf(rscache.uuid) >= 0
                                && usedRuleNames != null
                                && !usedRuleNames.Any(m => string.Compare(m, orgname, true) == 0))
                        {
                            bku.excluded++;
                            log.InfoFormat("EXCLUDED - {0}", name);
                            continue;
                        }

                        objectFolderUuid = Guid.Empty;
                        // Guid.Parse runs outside the per-record try, so a RULE_TYPE value it
                        // cannot read ends the whole import through the outer catch instead of
                        // failing only this record.
                        Guid ruleType = Guid.Parse(DictEx.GetStringValue(rscache.dictCol2Val, "RULE_TYPE"));

                        if (unsupportedRuleTypes.Any(m => m == ruleType))
                        {
                            bku.skipped++;
                            log.WarnFormat("SKIPPED - {0} (Migration Not Supported)", name);
                            continue;
                        }

                        // An existing rule is kept unchanged when overwriting is off, and always
                        // when the name is implicit, so implicit names can only add rules. This
                        // lookup also runs outside the per-record try.
                        var omegaRule = ctx.GetRuleByName(name);
                        if (omegaRule != null && (!bOverwrite || isImplicit))
                        {
                            bku.skipped++;
                            log.InfoFormat("SKIPPED - {0} (Existing)", name);
                            continue;
                        }

                        // Decided once here. Every case below branches on it to either build a
                        // fresh table object or reuse the one just loaded.
                        var isNewRule = (omegaRule == null);
                        try
                        {
                            // Guid.ToString() produces the lower-case hyphenated form, which is
                            // how every case label is written, so matching is a plain string
                            // comparison. Several source ids can share one case and so map to one
                            // target table type.
                            switch (ruleType.ToString())
                            {
                                case "8feb6a7c-f12c-487b-986e-76da736ba093":
                                case "8e440511-c6c6-446b-84bd-b47443ad8ed7":
                                case "415f56ad-ab4d-445f-8e7d-c8e52bdda114":
                                case "bc434f54-d8d6-4e1d-8af9-96cdb32f05fa":
                                    // A new rule gets a freshly generated uuid. The source
                                    // record's uuid is kept only in the summary, as
                                    // AT_object_uuid.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleMailFlowTestTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectMailFlowTestUuid;
                                    }
                                    else
                                    {
                                        // An existing rule of a different table type is never
                                        // converted. It is skipped with only a log line and adds
                                        // to no counter. No context reset is needed, because
                                        // nothing has been changed yet.
                                        if (omegaRule as OmegaSDKRuleMailFlowTestTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectMailFlowTestUuid;
                                    }

                                    // Common fields are filled before the type-specific ones, and
                                    // this step already changes an existing rule loaded through
                                    // ctx.
                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleMailFlowTest = omegaRule as OmegaSDKRuleMailFlowTestTable;
                                    // The type-specific method gets a typed variable by ref. Later
                                    // steps keep using omegaRule, so only changes made to the
                                    // object itself carry forward.
                                    if (!FillMailFlowTestRuleInfo(rscache, ref omegaRuleMailFlowTest))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        // SaveChanges on the shared context writes every pending
                                        // change, and FillRuleBaseInfo has already touched this
                                        // rule, so the context is reset before moving on. This
                                        // skip adds to no counter either.
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "886ea780-8c3a-46a4-83c1-338bbba5908d":
                                case "fb800130-6906-4f0b-a829-29787f7a4f9c":
                                case "6dfec190-85bd-4e52-a3fe-d2afb380d724":
                                case "f2f6e00a-f53d-4de1-b65a-f79637e416e8":
                                    // Four source ids lead to the Outlook MAPI connectivity table.
                                    // New and reused rules both end up with
                                    // objectOutlookMAPIConnectivityUuid as their folder.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleOutlookMAPIConnectivityTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectOutlookMAPIConnectivityUuid;
                                    }
                                    else
                                    {
                                        // A rule already stored under this name as another table
                                        // type is left alone here, just as in the mail flow case.
                                        if (omegaRule as OmegaSDKRuleOutlookMAPIConnectivityTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectOutlookMAPIConnectivityUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleOutlookMAPIConnectivity = omegaRule as OmegaSDKRuleOutlookMAPIConnectivityTable;
                                    // If FillOutlookMAPIConnectivityRuleInfo returns false, the
                                    // condition counts as invalid. The record is logged and
                                    // skipped after the context reset, and it is neither imported
                                    // nor tallied.
                                    if (!FillOutlookMAPIConnectivityRuleInfo(rscache, ref omegaRuleOutlookMAPIConnectivity))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "d6a602e9-227f-46d9-84dc-7f931d0dc7ee":
                                case "8dd74e08-e8c2-4f51-8ce8-d4d4db0bd4ab":
                                case "77c0eab4-32db-4e24-959d-acd5fdf0c7b6":
                                case "58476974-60b8-4985-84ff-40eb220d27ae":
                                    if (isNewRule)
                                    {
                                        // A missing rule becomes a new web service table named
                                        // after the record, with a fresh uuid rather than the
                                        // source record's.
                                        omegaRule = new OmegaSDKRuleExchangeWebServiceTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectExchangeWebServiceUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleExchangeWebServiceTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectExchangeWebServiceUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleExchangeWebService = omegaRule as OmegaSDKRuleExchangeWebServiceTable;
                                    // Control leaves the switch to register, record and save the
                                    // rule only after FillExchangeWebServiceRuleInfo succeeds.
                                    if (!FillExchangeWebServiceRuleInfo(rscache, ref omegaRuleExchangeWebService))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "d464ed37-0b2c-46c4-a826-70d5e954e158":
                                case "01116e59-56b9-4265-bf3e-992b72c26bce":
                                case "cd344d8d-ece8-440a-aff5-b4f62588ee45":
                                case "2747ec9e-1543-4216-a015-99ae54c8129c":
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleExchangeBaselineServiceHealthTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectServiceHealthUuid;
                                    }
                                    else
                                    {
                                        // An existing rule under this name is refilled only if it
                                        // is already a baseline service health table.
                                        if (omegaRule as OmegaSDKRuleExchangeBaselineServiceHealthTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectServiceHealthUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleServiceHealth = omegaRule as OmegaSDKRuleExchangeBaselineServiceHealthTable;
                                    // On a false result, the reset discards what FillRuleBaseInfo
                                    // set. An exception thrown inside either fill call goes to the
                                    // per-record catch instead, and that counts it as failed.
                                    if (!FillServiceHealthRuleInfo(rscache, ref omegaRuleServiceHealth))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "6c8f9837-9a4c-48c0-b18a-f81e57143b2e":
                                case "fcfe98ca-296d-45f1-98e4-1c0d671a50a9":
                                case "6fd18949-699c-4963-bf96-a5496bedd7bf":
                                case "e40ca0ae-dfc6-49ff-99f0-3f6e66b37741":
                                    // Four source ids share the transport queue table and the
                                    // folder objectTransportQueueUuid.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleExchangeTransportQueueTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectTransportQueueUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleExchangeTransportQueueTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectTransportQueueUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleTransportQueue = omegaRule as OmegaSDKRuleExchangeTransportQueueTable;
                                    // The queue fill uses the same ref pattern: the typed variable
                                    // goes in, and omegaRule is what gets saved afterwards.
                                    if (!FillExchangeTransportQueueRuleInfo(rscache, ref omegaRuleTransportQueue))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "f137eecd-0762-4836-8e01-016e61686459":
                                case "cab12b86-ffe4-4559-a905-da4bb7ccfa37":
                                case "e9c15c58-42ab-4104-aace-0b629e0037e7":
                                case "f49bd4d5-87a6-4acb-bf1a-b919fb14563e":
                                    // Connector rules follow the same build-or-reuse step, with
                                    // objectTransportConnectorUuid as the folder for both paths.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleExchangeTransportConnectorTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectTransportConnectorUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleExchangeTransportConnectorTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectTransportConnectorUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleTransportConnector = omegaRule as OmegaSDKRuleExchangeTransportConnectorTable;
                                    // Reset-and-skip on a false result keeps this record's header
                                    // changes out of the next record's save.
                                    if (!FillExchangeTransportConnectorRuleInfo(rscache, ref omegaRuleTransportConnector))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "12af80d4-9523-4495-897b-797c80d9e704":  //Exchange Information Store(Mailbox Database Size) 
                                case "9337f984-4507-46e0-ad68-3aea67763e8b":  //Exchange Information Store(Messages in Mailbox Databases) 
                                case "c28b4596-cb47-4a6c-9b9d-2bce043f748b":  //Exchange Information Store(Number of Mailboxes in All Databases) 
                                case "d6a5b680-9869-4e92-849d-6f93d5835891":  //Exchange Information Store(Mailbox Database Size & Messages & Mailbox Count) 
                                    // All four mailbox database ids collapse into one table type,
                                    // so their differences must be carried by the fields
                                    // FillExchangeInformationStorageMailboxDatabaseRuleInfo sets.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleInformationStorageMailboxDatabaseTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectMailboxDatabaseUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleInformationStorageMailboxDatabaseTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectMailboxDatabaseUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleMailboxDatabase = omegaRule as OmegaSDKRuleInformationStorageMailboxDatabaseTable;
                                    // This is the same guarded fill: a false result resets the
                                    // shared context and moves to the next record without touching
                                    // any counter.
                                    if (!FillExchangeInformationStorageMailboxDatabaseRuleInfo(rscache, ref omegaRuleMailboxDatabase))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "99ebfd28-e6cc-4be3-a9d9-786178904569":  //Exchange Information Store(Bytes in Public Folders) 
                                case "ef00f92e-bbef-4763-84bc-d031f236ff56":  //Exchange Information Store(Messages in Public Folders) 
                                case "1400c244-f035-4ba7-8587-6555d727ef78":  //Exchange Information Store(Number of Public Folders) 
                                case "c445e103-1aeb-4fc2-84ab-fe489db8474f":  //Exchange Information Store(Bytes & Messages &  Number of Public Folders ) 
                                    // The public folder ids map to their own table type and
                                    // folder, separate from the mailbox database case above.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleInformationStoragePublicFolderDatabaseTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectPublicFolderDatabaseUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleInformationStoragePublicFolderDatabaseTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectPublicFolderDatabaseUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRulePublicFolderDatabase = omegaRule as OmegaSDKRuleInformationStoragePublicFolderDatabaseTable;
                                    // A false result skips only this record. The remaining records
                                    // still run against the freshly reset context.
                                    if (!FillExchangeInformationStoragePublicFolderDatabaseRuleInfo(rscache, ref omegaRulePublicFolderDatabase))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "13662767-268e-4900-a8fc-36a6cc9f15a9":  //Microsoft Exchange Mailbox Size Limit
                                case "5b2bd00a-bc82-4ee3-951c-33bc77a14892":  //Microsoft Exchange Mailbox Size Limit (Mailboxes List)
                                case "03917e83-64a8-47bf-a8ac-e35138b84c68":  //Microsoft Exchange Mailbox Size Limit (All Mailboxes)
                                case "9abec7f5-e715-47be-9ae2-469c3834af25":  //Microsoft Exchange Mailbox Size Limit (All User Mailboxes)
                                    // All four size-limit ids produce one table type under
                                    // objectMailboxSizeLimitUuid.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleMailboxSizeLimitTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectMailboxSizeLimitUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleMailboxSizeLimitTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectMailboxSizeLimitUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleMailboxSizeLimit = omegaRule as OmegaSDKRuleMailboxSizeLimitTable;
                                    // As in the other cases, validation inside the Fill method
                                    // decides whether the record is imported at all.
                                    if (!FillExchangeMailboxSizeLimitRuleInfo(rscache, ref omegaRuleMailboxSizeLimit))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "9ae3c6c5-6383-47c4-9a2b-420545573054":  //Information Store Health
                                case "52bd0f6f-f9a6-4042-8978-5d8c28935d19":  //Information Store Health (Mailbox Databases)
                                case "1fc86ede-b069-48c6-8989-5412ef118116":  //Factory Defined Information Store Health
                                    // Only three source ids lead to the mailbox database status
                                    // table.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectMailboxDatabaseStatusUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectMailboxDatabaseStatusUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleMailboxDatabaseStatus = omegaRule as OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable;
                                    // A false result here also leaves no trace in the summary
                                    // apart from the log line.
                                    if (!FillExchangeInformationStorageMailboxDatabaseStatusRuleInfo(rscache, ref omegaRuleMailboxDatabaseStatus))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "841e7528-f665-4159-af85-29d07352715a":  //Information Store Mailbox Messages Count(Mailbox List)
                                case "04af8780-8abf-484b-ad98-71f522242031":  //Information Store Mailbox Messages Count(All Mailboxes)
                                case "61e2438e-0e50-4b6b-a78e-ec98d87e6029":  //Information Store Mailbox Messages Count(One Mailbox)
                                case "e9b69b46-15ad-4d00-abcc-c9b74ed861fa":  //Information Store Mailbox Messages Count
                                    // Message-count rules are matched on four ids and filed under
                                    // objectMailboxMessageCountUuid.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleMailboxMessageCountTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectMailboxMessageCountUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleMailboxMessageCountTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectMailboxMessageCountUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleMailboxMessageCount = omegaRule as OmegaSDKRuleMailboxMessageCountTable;
                                    // Reaching break after this call is what lets the record go on
                                    // to the gso entry and the save.
                                    if (!FillExchangeMailboxMessageCountRuleInfo(rscache, ref omegaRuleMailboxMessageCount))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "5e440040-d7dc-4762-8251-b892348f3f67":  //Exchange Inactive Mailboxes 
                                case "2bbe6605-3c4c-4377-afcc-8ad7fdddcb1e":  //Inactive Mailboxes (SingleMailboxes)
                                case "94112296-2039-4a58-a2eb-815be6de1fbd":  //Inactive Mailboxes (All MailboxUsers)
                                case "75133108-44d0-4676-94e3-6e94fe8b51b5":  //Get Inactive Mailboxes
                                    // The inactive-mailbox ids use
                                    // OmegaSDKRuleMailboxInactiveMailboxTable, which is separate
                                    // from the user variant in the next case.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleMailboxInactiveMailboxTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectInactiveMailboxUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleMailboxInactiveMailboxTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectInactiveMailboxUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleInactiveMailbox = omegaRule as OmegaSDKRuleMailboxInactiveMailboxTable;
                                    // The fill result decides between skipping with a reset and
                                    // continuing to the save step.
                                    if (!FillExchangeInactiveMailboxRuleInfo(rscache, ref omegaRuleInactiveMailbox))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "7bb1d225-8c0b-4c81-ba88-571709b335e1":  //PS Inactive Mailbox (Any Mailbox)
                                case "476a0734-510a-453e-8b30-e9903a98244c":  //PS Inactive Mailbox (Single Mailbox)
                                case "f31a4a8b-7eef-410b-a4c4-bbe849690640":  //PS Inactive Mailbox (User List)
                                    // These three ids use the inactive mailbox user table and its
                                    // own folder uuid.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleMailboxInactiveMailboxUserTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectInactiveMailboxUserUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleMailboxInactiveMailboxUserTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectInactiveMailboxUserUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleInactiveMailboxUser = omegaRule as OmegaSDKRuleMailboxInactiveMailboxUserTable;
                                    // This fill has the same reset-and-skip fallback as the other
                                    // table types.
                                    if (!FillExchangeInactiveMailboxUserRuleInfo(rscache, ref omegaRuleInactiveMailboxUser))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "8ff6e6bf-f8a1-4af6-b30b-13f46d72a1f2":  //Exchange Active User Mailboxes (Quota) 
                                case "60813d4b-3006-4a8f-90b9-7ba45317885f":  //Active User Mailboxes (Quota Single Mailbox)
                                case "2fe2d7ba-688c-4ed0-a11f-e873fd67c757":  //Active User Mailboxes (Quota Mailboxes)
                                case "095ce56e-c8ec-41b1-9611-dc3ef4907bc6":  //Active User Mailboxes (Quota All Active)
                                    // Quota rules come from four ids and share
                                    // objectMailboxQuotaUuid.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleMailboxQuotaTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectMailboxQuotaUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleMailboxQuotaTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectMailboxQuotaUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleMailboxQuota = omegaRule as OmegaSDKRuleMailboxQuotaTable;
                                    // A quota rule that fails validation is dropped for this run
                                    // only and is not counted as failed.
                                    if (!FillExchangeMailboxQuotaRuleInfo(rscache, ref omegaRuleMailboxQuota))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "a2bec928-86e4-4bf6-9df9-e3481b7b0215":  //SMTP Protocol Monitoring
                                    // Only a single source id leads to the SMTP protocol table.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleSMTPProtocolTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectSMTPProtocolUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleSMTPProtocolTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectSMTPProtocolUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleSMTPProtocol = omegaRule as OmegaSDKRuleSMTPProtocolTable;
                                    // As in the cases above, the context reset comes before
                                    // continue, so the rule touched by FillRuleBaseInfo is not
                                    // saved with a later record.
                                    if (!FillSMTPProtocolRuleInfo(rscache, ref omegaRuleSMTPProtocol))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "c35f48b1-6154-4f3d-ac92-0517fad7ce0d": //POP3 Protocol Monitoring
                                    // The POP protocol case is built the same way as the SMTP one,
                                    // with its own table type and folder.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRulePOPProtocolTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectPOPProtocolUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRulePOPProtocolTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectPOPProtocolUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRulePOPProtocol = omegaRule as OmegaSDKRulePOPProtocolTable;
                                    // A false result skips only this record, after the context
                                    // reset.
                                    if (!FillPOPProtocolRuleInfo(rscache, ref omegaRulePOPProtocol))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "a7efadef-f4af-43a6-ad3b-d71217eea627": //IMAP Protocol Monitoring
                                    // The IMAP protocol case has a single source id and
                                    // objectIMAPProtocolUuid as its folder.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleIMAPProtocolTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name
                                        };
                                        objectFolderUuid = objectIMAPProtocolUuid;
                                    }
                                    else
                                    {
                                        if (omegaRule as OmegaSDKRuleIMAPProtocolTable == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectIMAPProtocolUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    var omegaRuleIMAPProtocol = omegaRule as OmegaSDKRuleIMAPProtocolTable;
                                    // This is the last case that uses a Fill method; the three
                                    // cases that follow rely on ImportATEx instead.
                                    if (!FillIMAPProtocolRuleInfo(rscache, ref omegaRuleIMAPProtocol))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                                        RalriTor.Helper.Utilities.ResetContext(ctx);
                                        continue;
                                    }
                                    break;

                                case "fc81ccf8-b149-462b-86e1-33c2241c6b56":
                                    // Performance, PS and service rules take a different route.
                                    // After the common fields, an ImportATEx call fills the rest
                                    // using the context, and a false result is thrown as "Bad
                                    // Definition" instead of being skipped.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRulePerfTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name,
                                        };
                                        objectFolderUuid = objectPerfUuid;
                                    }
                                    else
                                    {
                                        if ((omegaRule as OmegaSDKRulePerfTable) == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectPerfUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);

                                    // The exception thrown here is caught by the per-record catch,
                                    // so the record counts as failed, is counted in ct, and the
                                    // context is reset.
                                    if (!ImportATEx.ImportPerf(rscache, omegaRule, ctx))
                                    {
                                        throw new MyUserException("Bad Definition");
                                    }
                                    break;

                                case "9555e9d5-8deb-480a-80c1-fb44b9bc10b3": //PS regular     
                                    // PS rules follow the same route, with objectPSUuid as their
                                    // folder.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRulePSTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name,
                                        };
                                        objectFolderUuid = objectPSUuid;
                                    }
                                    else
                                    {
                                        if ((omegaRule as OmegaSDKRulePSTable) == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectPSUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);
                                    // ImportPS is handed the shared context too. A false result
                                    // becomes an exception, so the catch below both counts the
                                    // failure and resets that context.
                                    if (!ImportATEx.ImportPS(rscache, omegaRule, ctx))
                                    {
                                        throw new MyUserException("Bad Definition");
                                    }
                                    break;

                                case "b69ca1e3-af4d-468c-a2af-0b4ee64c4323": //Service Monitoring
                                    // Service rules are the third kind filled through ImportATEx,
                                    // under objectServiceUuid.
                                    if (isNewRule)
                                    {
                                        omegaRule = new OmegaSDKRuleServiceTable
                                        {
                                            uuid = Guid.NewGuid(),
                                            name = name,
                                        };
                                        objectFolderUuid = objectServiceUuid;
                                    }
                                    else
                                    {
                                        if ((omegaRule as OmegaSDKRuleServiceTable) == null)
                                        {
                                            log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                            continue;
                                        }
                                        objectFolderUuid = objectServiceUuid;
                                    }

                                    rscache.FillRuleBaseInfo(omegaRule, objectFolderUuid);

                                    // As with the other ImportATEx cases, a rejected definition is
                                    // reported as a failure rather than a skip.
                                    if (!ImportATEx.ImportService(rscache, omegaRule, ctx))
                                    {
                                        throw new MyUserException("Bad Definition");
                                    }
                                    break;

                                // These source ids have no Omega counterpart. Each such record
                                // adds one to skipped and is logged as a warning, without touching
                                // the context.
                                case "d7700558-ccb5-40d4-a0b2-edf6bd1f0a4d":
                                case "98f48f52-9db5-4bb6-8d42-a49980102efe":
                                case "95d7a113-5125-4390-b64e-c9c29defe1e0":
                                case "d5286cf6-1ac6-44ed-8794-f92ff35c07ab":
                                case "267745ca-a8bf-48ea-9112-a8f359d9edce":
                                case "7258dca1-3857-4d76-9255-591c95c2dc81":
                                case "8601ada5-c996-45cb-b11a-177f98cb1f01":
                                case "0fe1390d-4622-484c-b0f0-6c55ca99718b":
                                case "31824355-f77d-4b35-acc7-d03a67c04590":
                                case "56cc17e1-9e2d-4260-b18b-cdfa0ae55fb3":
                                case "67263a02-0e52-4df5-9b0f-594011140f57":
                                case "229f91bd-b251-4047-80cf-d8b5528e9be1":
                                case "7270605c-b9d4-4b90-a9ac-5e9b612cd04a":
                                case "112411cc-4373-4d3c-a7fc-a6ade95bacab":
                                case "084548f3-f38d-43a4-8ec0-6d8010bd4624":
                                case "e23266db-9714-4d4e-846a-bd6e0c4d998b":
                                case "fdec5cf1-93d9-40d5-9d09-8f7b647e620b":
                                case "2ec848b2-a4a2-42bf-b3b0-df578ec118a3":
                                case "b3b6906b-39d6-4e03-8879-3957697f9d45":
                                case "2629b4d9-ae52-4146-b270-0523999a952c":
                                case "d9df891a-0546-4703-9e83-dfe51bdbc4f7":
                                case "2b59a410-2089-4fcc-82b4-47c05bf27116":
                                case "d813f6b4-2346-4221-aa04-9b2016f4bc65":
                                case "46ee31a5-ea49-4f77-bf4c-2205a7f1c0cc":
                                case "87b77c08-6f6c-4375-bc42-4dd0d92890f5":
                                case "f06415dd-1127-498e-9015-af62c34dd437":
                                case "c62dbb98-575c-40c6-b9f9-f06e88ae14c4":
                                case "81a77d7a-490e-4d90-bdda-a751ac42cb75":
                                case "34b6132d-8cc6-4311-a8f0-fde2b02dc55e":
                                case "e037822c-443c-4bb7-b903-595f56aa906b":
                                case "bac2ce4f-d7ab-498b-a67d-aac13fb038a1":
                                case "9f695f41-d2f0-4de9-a6d5-46e601f848ea":
                                case "ddb61354-61db-4cf6-91f0-05e73356309b":
                                case "b31c9475-3f28-4558-a79d-c54dd1ad56e7":
                                case "3312953c-80b5-4658-aac9-84ec3506fff1":
                                case "2d7a23db-3547-4f7b-aacf-9f66ee64da5a":
                                case "c5cb1cc0-a930-4657-a43e-746b22fcd860":
                                case "af099dd7-cddb-4e57-bf98-0fb9b273f5b8":
                                case "c5e84ab7-979f-4460-8e7c-4dc314f2d176":
                                case "9a0e2cda-c89e-43fe-8e34-efbdce11e9a6":  //Client Access Servers Health by HealthSet
                                case "4647f5f8-c416-4374-a9da-e23655d20312":  //Client Access Servers Health by Factory Defined HealthSet
                                case "19557af8-54ac-4ca1-b9bd-1c7451241519":  //Client Access Server Health by HealthSet
                                case "54c836fa-aae2-4b8d-b0be-a3215441571b":  //Client Access Server Health by Factory Defined HealthSet
                                case "d05f9cfd-a6fe-45c2-9438-e4ec876f8b81":  //Exchange Database Copy Status
                                case "e046cf32-dd1b-4dff-9b68-20ec5a752ca5":  //Exchange Database Copy Status By Replay Queue Length
                                case "0f101be0-c59e-4c44-ad8e-e0b6d35f95e5":  //Exchange Database Copy Status By Content Index State
                                case "22372f5b-9bf1-4377-9a15-e46064f3b812":
                                case "84f5be88-f989-4e75-9870-d91e70525f83":
                                case "727a75e9-06e0-4cdf-8107-d0d7216899be":
                                case "653ac0b8-6c0a-4d37-bc81-bc321674cf95":
                                case "bb0fa83b-7ace-4fa0-982a-e93bf1f2e4df":
                                case "b4563241-0486-4d4f-9096-19c7e2391d24":
                                case "db36a2b1-bb34-46e2-b111-39fab974ca7b":
                                case "f163eb53-7c0e-4205-aa44-aec02865b819":
                                case "13150d2c-8117-42e0-b76b-7a12bfc15b11":
                                case "d03c77f3-bec4-488f-8dcc-052d62d81e39":
                                case "7b8f422e-02c7-4f23-9c1c-1200806ba46c":
                                case "1c4caeb6-4e8a-4d2a-8eee-a43f1b6916c3":
                                case "a4e01109-c4d7-4cb5-abfa-3de9f5e47af0":
                                case "c84303d2-db50-42ee-b80b-762c5098701e":
                                case "921190e5-3775-45f6-8c6d-7a93ba20acc0":
                                case "ee3ef511-6319-4626-aced-5a2c485b528e":
                                case "1c39f842-8127-470e-a2e4-5f1c7de47952":  //Exchange Database Backup Status By Latest Successful Backup Time
                                case "41c71876-3acb-48a3-be88-ed74c643af8b":  //Exchange Database Backup Status By Latest Successful Full Backup Time
                                case "f5cb5e68-4ebf-48e4-8a18-51439aecf99d":  //Exchange Database Backup Status
                                case "2b6cfff8-8f19-445b-ad8d-081259d9ae1c":  // Exchange Database Backup Status By End Latest Successful Incremental Backup
                                case "56a80b87-10d2-4189-9992-b7c162d76c65":  //Exchange Database Backup Status By End Latest Successful Backup Time
                                case "816b3164-0725-485a-9763-d5a785c8afe6":  //Exchange Database Backup Status By End Latest Successful Differential Backup
                                case "4a41e662-407a-4420-9ef6-9c79d4a5a3d7":  // Exchange Database Backup Status By End Latest Full Backup Time
                                case "4625025d-2b65-4d4b-b299-d7028703fa72":  //Exchange Database Backup Status By Backup Longer Than 
                                case "7a2f35e0-2e8a-44cd-b868-fe074ba0e48b":
                                case "36dd8964-f4b2-4151-9a61-39f9a223215d":
                                case "c702da0e-3ad6-4997-bab4-d40d7de8f3c2":
                                case "816ce5e9-526d-4983-9340-2805893b640a":
                                case "bd7ddfdd-7e6d-4c21-be79-47d6d06c90cd":  //Exchange Lagged Copy Status
                                case "be95e8ae-d718-45df-a2f2-ac29d8aed2b9":
                                case "2bfa5872-2d9b-480d-8218-43bb6cc21895":
                                case "72d6a28a-5221-4c74-b565-a47de8bfd4d3":
                                case "d4f1f569-20be-4fcc-9541-7078eb427302":
                                case "40790376-6412-4343-85fe-3d40b848adc8":
                                case "5923b120-45c9-4fb1-9d63-e25d15c25580":
                                case "06ed6ae6-b5b3-412c-9638-caff259c87e3":  //Exchange Database Backup Status By Missing Backup
                                case "8c73c474-5bc6-4665-a6cd-9f0eefab1398":
                                case "2c88e580-679a-4c3a-8011-8aea7ea4b781":
                                case "f20988b7-7ddf-4042-aba3-c7d93545d348":
                                case "29c297a7-26df-4219-a7bb-5bd7a0a848c3":
                                case "b6ff55fd-d2a9-4f71-9db3-ef96a2e1b671":
                                case "b2e836ef-1443-42d7-9630-502508dcc06a":
                                case "39c8f37d-ca0f-468a-9c3f-6e2b341f6181":
                                case "3d730d42-18c1-4e68-acf1-5d3716c70ac0":
                                case "b956e249-3ea3-4b3d-a0dd-6a1c63dd5ca5":
                                    bku.skipped++;
                                    log.WarnFormat("SKIPPED - {0} (Migration Not Supported)", name);
                                    continue;

                                // Records of this and the next two ids are not imported. Their
                                // names are only added to lists in the summary, with no counter or
                                // ct change.
                                case "a848a0e9-cd0a-4ce9-9b8f-cf42e112b2e9": //Event Log 
                                    bku.eventlog.Add(name);
                                    continue;

                                case "61b982d8-6049-4f6f-a983-0855d911597a": //Site Latency 
                                    bku.sla.Add(name);
                                    continue;

                                case "359f6592-9566-4a47-86cc-6fb2c344587f": //Application Availability 
                                    bku.down.Add(name);
                                    continue;

                                // An id not listed above is logged as an error and skipped without
                                // any counter, so it does not show in the summary totals.
                                default:
                                    log.ErrorFormat("Unknown Pelvatra for Compliance Rule Type ({0})", ruleType);
                                    continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception during filling counts as one failure. ct is raised
                            // here as well, because the continue below skips the increment at the
                            // end of the loop. The reset clears whatever the failed record left
                            // pending in the shared context.
                            bku.failed++;

                            ct++;
                            log.ErrorFormat(" *** FAILED *** - {0} ({1})", name, ex.ExceptionSimpleToString());
                            RalriTor.Helper.Utilities.ResetContext(ctx);
                            continue;
                        }

                        // Only records whose case reached break get here. The folder name from
                        // GetATFolderName is stored as AT_top_folderPath.
                        var tfoldername = GetATFolderName(ruleType, ref foldernameCache);
                        // A new rule is added to the context and to definedRules under its
                        // upper-case name even in simulation. This method never calls SaveChanges
                        // in that mode, so these additions are not written by it.
                        if (isNewRule)
                        {
                            bku.definedRules[orgname.ToUpper()] = name;
                            ctx.omegasdkrules.Add(omegaRule);
                        }

                        // The mapping entry is recorded before saving, so a record whose save then
                        // fails still appears in gso.
                        bku.gso.Add(new ImportBKUGSO
                        {
                            name = name,
                            AT_object_uuid = rscache.uuid,
                            AT_object_folderPath = omegaRule.folderPath,
                            AT_top_folderPath = tfoldername,
                            Omega_object_uuid = omegaRule.uuid,
                            Omega_folder_uuid = objectFolderUuid
                        });

                        try
                        {
                            // In simulation, rules are counted as added or updated exactly as they
                            // would be, but headers and checksums are left as they are.
                            if (bSimulate)
                            {
                                if (isNewRule)
                                {
                                    bku.added++;
                                    log.InfoFormat("(Simulation) ADDED - {0}", name);
                                }
                                else
                                {
                                    bku.updated++;
                                    log.InfoFormat("(Simulation) UPDATED - {0}", name);
                                }
                            }
                            else
                            {
                                // Unlike Rename, the header is initialised without an audit user,
                                // which matches the context opened with null above. The checksum
                                // is computed afterwards, from the fully filled rule and its
                                // header.
                                omegaRule.record_header.Initialize(false);
                                omegaRule.record_header.md5_checksum = omegaRule.calculateCheckSum();
                                // Because each record is saved on its own, a failure loses only
                                // this record; rules saved earlier stay in the database.
                                ctx.SaveChanges();

                                if (isNewRule)
                                {
                                    bku.added++;
                                    log.InfoFormat("ADDED - {0}", name);
                                }
                                else
                                {
                                    bku.updated++;
                                    log.InfoFormat("UPDATED - {0}", name);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed save counts as failed, and the reset stops the rejected
                            // change from staying pending for the next record's SaveChanges. ct is
                            // still raised below.
                            bku.failed++;
                            log.ErrorFormat(" *** FAILED *** - {0} ({1})", name, ex.ExceptionSimpleToString());
                            RalriTor.Helper.Utilities.ResetContext(ctx);
                        }

                        // Added, updated, simulated and failed saves are all counted here. For
                        // example, two rules added, one failing in its fill step and one skipped
                        // as existing gives ct = 3.
                        ct++;
                    }
                    // The message depends on the count: 0 gives the no-records line, 1 the
                    // single-record line, and a larger number such as 1234 is written with digit
                    // grouping, for instance "1,234" under a culture that groups with commas.
                    if (ct >= 0) log.InfoFormat(ct == 0 ? "No records are imported" : ct == 1 ? "One record is imported" : "Total of {0:n0} records are imported", ct);
                }
                // Returns true even when every record failed or was skipped. Per-record outcomes
                // exist only in the summary and the log.
                return true;
            }
            catch (Exception ex)
            {
                // Catches exceptions from outside the per-record try, such as from ReadXml, the
                // RULE_TYPE parse, GetRuleByName or the initial name query. Rules saved before the
                // exception stay saved.
                log.ErrorFormat("*** FAILED *** Importing Pelvatra for Exchange Rules ({0})", ex.ExceptionSimpleToString());
                return false;
            }
            finally
            {
                // Runs on success and on failure alike, and builds a new ImportBKUSummary from bku
                // for the host. _host is used without a null check, so Initialize must have been
                // called first.
                _host.bku = new ImportBKUSummary(bku);
            }
        }
        #endregion
    }
}
