/*
 * Duplicates a stored rule under a new name. The rule is looked up by its old name in a database
 * context, and its runtime type is tested against a fixed chain of rule types. A new entity of the
 * matching type is then built: the shared base fields are copied first, then that type's own
 * fields one by one. The new entity goes to the Add call with the audit user, and its uuid is
 * returned while the source rule's uuid comes back through an out parameter. A missing rule, an
 * unlisted rule type or an Add that reports no affected rows each raise a MyUserException instead
 * of returning.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

using RalriTor;
using DrareVel;
using TellaVo;
using BrireVia;
using SelveLor;
using IxsaTo;
using PriveRa;
using PriveRa.Models;
using GarroLia;
using WelriNia;

namespace FenbeRia
{
    #region OmegaWebApi
    public partial class OmegaWebApi :
        MyMarshalByRefObject,
        OmegaWebApiInterface
    {
        /// <summary>
        /// Returns the uuid of the inserted copy and sets old_uuid to the uuid of the rule it was
        /// copied from. new_name is not validated in this method; whatever it holds is written into
        /// the copy and passed on to Add.
        /// </summary>
        public Guid Copy(string old_name, string new_name, OmegaDbAuditUser auditUser, out Guid old_uuid)
        {
            // Assigned by every branch that does not throw, then compared with zero after the type
            // chain to decide between returning and raising an error.
            int rows_affected;
            // Not initialised at declaration; the compiler accepts the final return because every
            // branch of the chain either assigns it or throws.
            Guid new_uuid;
            // The using block disposes the context whether the method returns normally or throws
            // from any branch, so no branch needs its own cleanup. GetDbAuditUser is called here
            // for the context and again inside each branch for the Add call.
            using (PriveRaContext db = IxsaTo.PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // A null result is treated as "no rule with this name"; no other form of failed
                // lookup is handled here.
                OmegaSDKRuleTable rt = db.GetRuleByName(old_name);
                // Stops before any entity is built, so an unknown name never inserts anything; the
                // message carries old_name back to the caller.
                if (rt == null) { throw new MyUserException("Could not find rule definition ({0})", old_name); }

                // Set right after a successful lookup and before the type tests, so the out
                // parameter already holds a value on every path that returns normally, as C#
                // requires for out parameters.
                old_uuid = rt.uuid;
                // Each test checks the runtime type of rt, and the first match wins. If one of
                // these types ever derived from another, the derived type's test would have to sit
                // above its base's for its own fields to be copied.
                if (rt is OmegaSDKRulePSTable)
                {
                    // The name is set through the initializer, then the shared base fields are
                    // copied from rt. Every branch below opens with this same two-step start
                    // before copying its own fields.
                    OmegaSDKRulePSTable item = new OmegaSDKRulePSTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    // This cast cannot fail, since the is test just above already matched this
                    // type; the same holds for the cast in each later branch.
                    OmegaSDKRulePSTable drt = (OmegaSDKRulePSTable)rt;
                    item.timeout = drt.timeout;
                    item.broken_if_timeout = drt.broken_if_timeout;
                    item.script = drt.script;
                    // When the source has no parameter list, the copy's list is left as whatever a
                    // new object starts with, rather than being set to an empty list.
                    if (drt.omegasdkrulepsparams != null)
                    {
                        // A new list is created instead of reusing the source's collection, so
                        // later changes to the copy's parameters do not touch the source rule's
                        // list.
                        item.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
                        foreach (OmegaSDKRulePSParamTable p in drt.omegasdkrulepsparams)
                        {
                            // Each parameter is rebuilt as a new object carrying only name, value
                            // and type; any other member of the parameter entity keeps its
                            // default. A source rule with three parameters yields three new
                            // parameter objects in the same order.
                            OmegaSDKRulePSParamTable n = new OmegaSDKRulePSParamTable();
                            n.name = p.name;
                            n.value = p.value;
                            n.type = p.type;
                            item.omegasdkrulepsparams.Add(n);
                        }
                    }

                    // Add receives the context, the new entity and the audit user. Its return
                    // value is treated as a count of affected rows and checked once the chain has
                    // finished.
                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    // uuid is read only after Add has run, so the value returned is whatever the
                    // entity holds once the insert call completes.
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleSPUrlSizeTable)
                {
                    // Copies the five threshold levels from acceptable_operation to
                    // major_overload, together with unit, the personal-site flag and the URL
                    // filter with its include and regular-expression flags.
                    OmegaSDKRuleSPUrlSizeTable item = new OmegaSDKRuleSPUrlSizeTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleSPUrlSizeTable crt = (OmegaSDKRuleSPUrlSizeTable)rt;
                    item.acceptable_operation = crt.acceptable_operation;
                    item.approaching_limit = crt.approaching_limit;
                    item.at_limit = crt.at_limit;
                    item.exceed_limit = crt.exceed_limit;
                    item.major_overload = crt.major_overload;
                    item.unit = crt.unit;
                    item.include_personal_sites = crt.include_personal_sites;
                    item.site_url = crt.site_url;
                    item.url_include = crt.url_include;
                    item.url_use_regexp = crt.url_use_regexp;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleSPSiteChangeTable)
                {
                    // Copies the site location, the object filter and the existence and change
                    // tests, including the change_in_past_minutes window. No threshold fields are
                    // copied for this type.
                    OmegaSDKRuleSPSiteChangeTable item = new OmegaSDKRuleSPSiteChangeTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleSPSiteChangeTable crt = (OmegaSDKRuleSPSiteChangeTable)rt;
                    item.site_url = crt.site_url;
                    item.root_path = crt.root_path;
                    item.recursive = crt.recursive;
                    item.object_name = crt.object_name;
                    item.object_include = crt.object_include;
                    item.object_name_use_regexp = crt.object_name_use_regexp;
                    item.check_folder = crt.check_folder;
                    item.test_exist = crt.test_exist;
                    item.test_change = crt.test_change;
                    item.change_in_past_minutes = crt.change_in_past_minutes;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleSPSiteSizeTable)
                {
                    // Copies the same threshold set as the URL size branch, plus root path, the
                    // object filter, unit and the folder flag. The personal-site flag and URL
                    // filter fields are not part of this type's copy.
                    OmegaSDKRuleSPSiteSizeTable item = new OmegaSDKRuleSPSiteSizeTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleSPSiteSizeTable crt = (OmegaSDKRuleSPSiteSizeTable)rt;
                    item.acceptable_operation = crt.acceptable_operation;
                    item.approaching_limit = crt.approaching_limit;
                    item.at_limit = crt.at_limit;
                    item.exceed_limit = crt.exceed_limit;
                    item.major_overload = crt.major_overload;
                    item.site_url = crt.site_url;
                    item.root_path = crt.root_path;
                    item.object_name = crt.object_name;
                    item.object_include = crt.object_include;
                    item.object_name_use_regexp = crt.object_name_use_regexp;
                    item.unit = crt.unit;
                    item.check_folder = crt.check_folder;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleSPSiteHealthTable)
                {
                    // The ten site_url slots are copied one at a time, so a slot added to the
                    // entity would need a matching line here. web_logon and web_password are
                    // copied as stored.
                    OmegaSDKRuleSPSiteHealthTable item = new OmegaSDKRuleSPSiteHealthTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleSPSiteHealthTable crt = (OmegaSDKRuleSPSiteHealthTable)rt;
                    item.acceptable_operation = crt.acceptable_operation;
                    item.approaching_limit = crt.approaching_limit;
                    item.at_limit = crt.at_limit;
                    item.exceed_limit = crt.exceed_limit;
                    item.major_overload = crt.major_overload;
                    item.include_personal_sites = crt.include_personal_sites;
                    item.site_include = crt.site_include;
                    item.site_url_1 = crt.site_url_1;
                    item.site_url_2 = crt.site_url_2;
                    item.site_url_3 = crt.site_url_3;
                    item.site_url_4 = crt.site_url_4;
                    item.site_url_5 = crt.site_url_5;
                    item.site_url_6 = crt.site_url_6;
                    item.site_url_7 = crt.site_url_7;
                    item.site_url_8 = crt.site_url_8;
                    item.site_url_9 = crt.site_url_9;
                    item.site_url_10 = crt.site_url_10;
                    item.site_url_use_regexp = crt.site_url_use_regexp;
                    item.web_logon = crt.web_logon;
                    item.web_password = crt.web_password;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleTeamStorUsageTable)
                {
                    // Copies the thresholds and unit, plus the team filter with its include flag
                    // and regular-expression flag.
                    OmegaSDKRuleTeamStorUsageTable item = new OmegaSDKRuleTeamStorUsageTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleTeamStorUsageTable crt = (OmegaSDKRuleTeamStorUsageTable)rt;
                    item.acceptable_operation = crt.acceptable_operation;
                    item.approaching_limit = crt.approaching_limit;
                    item.at_limit = crt.at_limit;
                    item.exceed_limit = crt.exceed_limit;
                    item.major_overload = crt.major_overload;
                    item.unit = crt.unit;
                    item.team = crt.team;
                    item.team_include = crt.team_include;
                    item.team_use_regexp = crt.team_use_regexp;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleOneDriveUsageTable)
                {
                    // Same shape as the team branch, with the user filter and its flags in place
                    // of the team filter.
                    OmegaSDKRuleOneDriveUsageTable item = new OmegaSDKRuleOneDriveUsageTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleOneDriveUsageTable crt = (OmegaSDKRuleOneDriveUsageTable)rt;
                    item.acceptable_operation = crt.acceptable_operation;
                    item.approaching_limit = crt.approaching_limit;
                    item.at_limit = crt.at_limit;
                    item.exceed_limit = crt.exceed_limit;
                    item.major_overload = crt.major_overload;
                    item.unit = crt.unit;
                    item.user = crt.user;
                    item.user_include = crt.user_include;
                    item.user_use_regexp = crt.user_use_regexp;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleMailRoundTripTable)
                {
                    // Copies method, send_message_only and timeout, the five thresholds, and every
                    // logon, profile and password field for MAPI, SMTP and POP3 or IMAP, all with
                    // their values unchanged.
                    OmegaSDKRuleMailRoundTripTable item = new OmegaSDKRuleMailRoundTripTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleMailRoundTripTable crt = (OmegaSDKRuleMailRoundTripTable)rt;
                    item.method = crt.method;
                    item.send_message_only = crt.send_message_only;
                    item.timeout = crt.timeout;
                    item.acceptable_operation = crt.acceptable_operation;
                    item.approaching_limit = crt.approaching_limit;
                    item.at_limit = crt.at_limit;
                    item.exceed_limit = crt.exceed_limit;
                    item.major_overload = crt.major_overload;
                    item.mapi_profile = crt.mapi_profile;
                    item.mapi_password = crt.mapi_password;
                    item.smtp_logon = crt.smtp_logon;
                    item.smtp_password = crt.smtp_password;
                    item.send_to = crt.send_to;
                    item.pop3_or_imap = crt.pop3_or_imap;
                    item.pop3_imap_logon = crt.pop3_imap_logon;
                    item.pop3_imap_password = crt.pop3_imap_password;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleMailboxInactiveTable)
                {
                    // Copies the thresholds and the mailbox filter, plus exclude_inactive, which
                    // only this mailbox branch copies. fire_individual and fina are copied as they
                    // stand.
                    OmegaSDKRuleMailboxInactiveTable item = new OmegaSDKRuleMailboxInactiveTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleMailboxInactiveTable crt = (OmegaSDKRuleMailboxInactiveTable)rt;
                    item.acceptable_operation = crt.acceptable_operation;
                    item.approaching_limit = crt.approaching_limit;
                    item.at_limit = crt.at_limit;
                    item.exceed_limit = crt.exceed_limit;
                    item.major_overload = crt.major_overload;
                    item.mailbox_include = crt.mailbox_include;
                    item.mailbox = crt.mailbox;
                    item.mailbox_use_regexp = crt.mailbox_use_regexp;
                    item.exclude_inactive = crt.exclude_inactive;
                    item.fire_individual = crt.fire_individual;
                    item.fina = crt.fina;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleMailboxItemTable)
                {
                    // The field list matches the mailbox size branch below, but each branch
                    // constructs and casts to its own entity type.
                    OmegaSDKRuleMailboxItemTable item = new OmegaSDKRuleMailboxItemTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleMailboxItemTable crt = (OmegaSDKRuleMailboxItemTable)rt;
                    item.acceptable_operation = crt.acceptable_operation;
                    item.approaching_limit = crt.approaching_limit;
                    item.at_limit = crt.at_limit;
                    item.exceed_limit = crt.exceed_limit;
                    item.major_overload = crt.major_overload;
                    item.mailbox_include = crt.mailbox_include;
                    item.mailbox = crt.mailbox;
                    item.mailbox_use_regexp = crt.mailbox_use_regexp;
                    item.fire_individual = crt.fire_individual;
                    item.fina = crt.fina;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleMailboxSizeTable)
                {
                    // Copies the same mailbox filter, threshold, fire_individual and fina fields
                    // as the item branch above.
                    OmegaSDKRuleMailboxSizeTable item = new OmegaSDKRuleMailboxSizeTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleMailboxSizeTable crt = (OmegaSDKRuleMailboxSizeTable)rt;
                    item.acceptable_operation = crt.acceptable_operation;
                    item.approaching_limit = crt.approaching_limit;
                    item.at_limit = crt.at_limit;
                    item.exceed_limit = crt.exceed_limit;
                    item.major_overload = crt.major_overload;
                    item.mailbox_include = crt.mailbox_include;
                    item.mailbox = crt.mailbox;
                    item.mailbox_use_regexp = crt.mailbox_use_regexp;
                    item.fire_individual = crt.fire_individual;
                    item.fina = crt.fina;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleMessageCenterTable)
                {
                    // Copies no thresholds: only ignore_older_than, classification, the service
                    // filter with its flags, and fina.
                    OmegaSDKRuleMessageCenterTable item = new OmegaSDKRuleMessageCenterTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleMessageCenterTable crt = (OmegaSDKRuleMessageCenterTable)rt;
                    item.ignore_older_than = crt.ignore_older_than;
                    item.classification = crt.classification;
                    item.service_include = crt.service_include;
                    item.service = crt.service;
                    item.service_use_regexp = crt.service_use_regexp;
                    item.fina = crt.fina;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleServiceHealthTable)
                {
                    // Copies the service filter with its flags, ignore_status and fina, with no
                    // threshold fields.
                    OmegaSDKRuleServiceHealthTable item = new OmegaSDKRuleServiceHealthTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleServiceHealthTable crt = (OmegaSDKRuleServiceHealthTable)rt;
                    item.service_include = crt.service_include;
                    item.service = crt.service;
                    item.service_use_regexp = crt.service_use_regexp;
                    item.ignore_status = crt.ignore_status;
                    item.fina = crt.fina;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleExpiringLicenseTable)
                {
                    // Copies warning and expired, the SKU filter with its include and
                    // regular-expression flags, and fina.
                    OmegaSDKRuleExpiringLicenseTable item = new OmegaSDKRuleExpiringLicenseTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleExpiringLicenseTable crt = (OmegaSDKRuleExpiringLicenseTable)rt;
                    item.warning = crt.warning;
                    item.expired = crt.expired;
                    item.sku_include = crt.sku_include;
                    item.sku = crt.sku;
                    item.sku_use_regexp = crt.sku_use_regexp;
                    item.fina = crt.fina;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else if (rt is OmegaSDKRuleServiceConnectivityTable)
                {
                    // Copies method, the thresholds and save_response_time. This is the last type
                    // tested, so any other rule type falls through to the error below.
                    OmegaSDKRuleServiceConnectivityTable item = new OmegaSDKRuleServiceConnectivityTable { name = new_name };
                    item.CopyOmegaRuleBaseTable(rt);
                    OmegaSDKRuleServiceConnectivityTable crt = (OmegaSDKRuleServiceConnectivityTable)rt;
                    item.method = crt.method;
                    item.acceptable_operation = crt.acceptable_operation;
                    item.approaching_limit = crt.approaching_limit;
                    item.at_limit = crt.at_limit;
                    item.exceed_limit = crt.exceed_limit;
                    item.major_overload = crt.major_overload;
                    item.save_response_time = crt.save_response_time;

                    rows_affected = PelvatraOmegaforMicrosoft365_COPIA.Add(db, item, GetDbAuditUser(auditUser));
                    new_uuid = item.uuid;
                }
                else
                {
                    // An existing rule whose type is not listed above ends here. Nothing has been
                    // added, but old_uuid has already been set.
                    throw new MyUserException("Not implemented");
                }

                // A count of zero or less counts as failure. Add returning 1 lets the new uuid
                // through, while 0 raises this error even though new_uuid was already read.
                if (rows_affected <= 0) { throw new MyUserException("Failed to insert record"); }

                // Returned from inside the using block, so the context is disposed only after the
                // value has been produced.
                return new_uuid;
            }
        }
    }
    #endregion
}
