/*
 * Saves monitoring-rule definitions of five kinds by copying each incoming SDK rule object onto
 * the table record of the matching kind. Every method follows the same path. It opens a database
 * context for the audit user and looks up any existing rule by name. It then rejects a duplicate
 * name on an explicit insert, or a record of a different kind. Finally it either updates the row
 * that matches that name or builds a new record and adds it, returning the stored uuid. Credential
 * fields go through Utilities.EncryptOrDecryptPassword before they are stored.
 */
namespace FenbeRia
{
    using DrareVel;
    using BrireVia;
    using RalriTor;
    using TellaVo;
    using IxsaTo;
    using PriveRa;
    using PriveRa.Models;
    using SelveLor;
    using WelriNia;
    using System;

    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Saves a site-size rule and returns its record's uuid. With insert=true the name must be
        /// new. With insert=false an existing record is updated, and an unknown name falls through
        /// to the insert path, so insert=false with a new name "X" still creates a row.
        /// </summary>
        private Guid SaveSPSiteSizeRule(OmegaSDKRuleSPSiteSize rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The using block disposes the context on every path, including the exceptions thrown
            // below. The audit user converted by GetDbAuditUser is also passed again to Update and
            // Add.
            using (var ctx = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // locate SDKRULE
                OmegaSDKRuleTable rec;
                // The lookup uses the name alone and returns the base rule record, so one name
                // can't be shared by two rule kinds.
                try { rec = ctx.GetRuleByName(rule.name); }
                catch { throw; }
                // Only an explicit insert rejects an existing name; the {0} placeholder puts the
                // name into the message.
                if (insert && rec != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (rec != null)
                {
                    // A rule of another kind that shares this name is refused here instead of
                    // being edited, because the update below is typed to the site-size record.
                    if (!(rec is OmegaSDKRuleSPSiteSizeTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // update rule (and its parent)
                    if (ctx.Update<OmegaSDKRuleSPSiteSizeTable, OmegaSDKRuleTable>((ctx1, rc) =>
                    {
                        // Base-rule fields are assigned first, so the type-specific assignments
                        // that follow win over any field that both set.
                        rc.AssignOmegaRuleBaseTable(rule);
                        // The five threshold levels are copied as given; this code does not check
                        // their order or range.
                        rc.acceptable_operation = rule.acceptable_operation;
                        rc.approaching_limit = rule.approaching_limit;
                        rc.at_limit = rule.at_limit;
                        rc.exceed_limit = rule.exceed_limit;
                        rc.major_overload = rule.major_overload;
                        // The site, path and object-name settings are copied verbatim; neither URL
                        // syntax nor regular-expression syntax is checked here.
                        rc.site_url = rule.site_url;
                        rc.root_path = rule.root_path;
                        rc.object_name = rule.object_name;
                        rc.object_include = rule.object_include;
                        rc.object_name_use_regexp = rule.object_name_use_regexp;
                        rc.unit = rule.unit;
                        rc.check_folder = rule.check_folder;
                    },
                         m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // Update returns a count, and zero or less raises, so reaching here means the
                    // name predicate matched. The uuid returned is the one read by the lookup
                    // before the update ran.
                    return rec.uuid;
                }
                // insert rule (and its parent)
                OmegaSDKRuleSPSiteSizeTable ru = new OmegaSDKRuleSPSiteSizeTable {
                    name = rule.name,
                    acceptable_operation = rule.acceptable_operation,
                    approaching_limit = rule.approaching_limit,
                    at_limit = rule.at_limit,
                    exceed_limit = rule.exceed_limit,
                    major_overload = rule.major_overload,
                    site_url = rule.site_url,
                    root_path = rule.root_path,
                    object_name = rule.object_name,
                    object_include = rule.object_include,
                    object_name_use_regexp = rule.object_name_use_regexp,
                    unit = rule.unit,
                    check_folder = rule.check_folder,
            };
                // Here the base-rule fields are assigned after the initializer, which is the
                // reverse of the update path. Any field set by both ends with the value set here.
                ru.AssignOmegaRuleBaseTable(rule);
                // A count of zero or less from Add is treated as a failed insert, and no uuid is
                // returned.
                if (ctx.Add(ru, GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");
                // The uuid is read only after Add, so it holds whatever value the new record has
                // once Add has run.
                return ru.uuid;
            }
        }

        /// <summary>
        /// Saves a site-health rule through the same lookup, check, update-or-insert flow. It adds
        /// ten site-URL columns, a personal-site flag and a stored logon and password.
        /// </summary>
        private Guid SaveSPSiteHealthRule(OmegaSDKRuleSPSiteHealth rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The context lives for the whole method; both the lookup and the write go through it.
            using (var ctx = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // locate SDKRULE
                OmegaSDKRuleTable rec;
                try { rec = ctx.GetRuleByName(rule.name); }
                catch { throw; }
                // As with the other rule kinds, only insert=true turns an existing name into an
                // error; insert=false updates instead.
                if (insert && rec != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (rec != null)
                {
                    // The record must already be a site-health record, or the typed update below
                    // could not apply to it.
                    if (!(rec is OmegaSDKRuleSPSiteHealthTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // update rule (and its parent)
                    if (ctx.Update<OmegaSDKRuleSPSiteHealthTable, OmegaSDKRuleTable>((ctx1, rc) =>
                    {
                        // Base fields come first so that the health-specific values below are the
                        // final ones.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.acceptable_operation = rule.acceptable_operation;
                        rc.approaching_limit = rule.approaching_limit;
                        rc.at_limit = rule.at_limit;
                        rc.exceed_limit = rule.exceed_limit;
                        rc.major_overload = rule.major_overload;
                        rc.include_personal_sites = rule.include_personal_sites;
                        rc.site_include = rule.site_include;
                        // The ten URL columns take GetSiteUrl indexes 0 to 9 in turn, so
                        // site_url_1 = GetSiteUrl(0) and site_url_10 = GetSiteUrl(9). At most ten
                        // URLs can be stored this way.
                        rc.site_url_1 = rule.GetSiteUrl(0);
                        rc.site_url_2 = rule.GetSiteUrl(1);
                        rc.site_url_3 = rule.GetSiteUrl(2);
                        rc.site_url_4 = rule.GetSiteUrl(3);
                        rc.site_url_5 = rule.GetSiteUrl(4);
                        rc.site_url_6 = rule.GetSiteUrl(5);
                        rc.site_url_7 = rule.GetSiteUrl(6);
                        rc.site_url_8 = rule.GetSiteUrl(7);
                        rc.site_url_9 = rule.GetSiteUrl(8);
                        rc.site_url_10 = rule.GetSiteUrl(9);
                        // The regular-expression flag is stored as given and decides nothing here;
                        // the URLs themselves are not checked.
                        rc.site_url_use_regexp = rule.site_url_use_regexp;
                        rc.web_logon = rule.web_logon;
                        // The stored password is the output of EncryptOrDecryptPassword, called
                        // with the logon first and true as the flag, rather than the raw rule
                        // value. The insert path makes the same call with the same arguments.
                        rc.web_password = Utilities.EncryptOrDecryptPassword(rule.web_logon, rule.web_password, true);
                    },
                         m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // The uuid comes from the record found by name, not from the update call.
                    return rec.uuid;
                }
                // insert rule (and its parent)
                OmegaSDKRuleSPSiteHealthTable ru = new OmegaSDKRuleSPSiteHealthTable {
                    name = rule.name,
                    acceptable_operation = rule.acceptable_operation,
                    approaching_limit = rule.approaching_limit,
                    at_limit = rule.at_limit,
                    exceed_limit = rule.exceed_limit,
                    major_overload = rule.major_overload,
                    include_personal_sites = rule.include_personal_sites,
                    site_include = rule.site_include,
                    site_url_1 = rule.GetSiteUrl(0),
                    site_url_2 = rule.GetSiteUrl(1),
                    site_url_3 = rule.GetSiteUrl(2),
                    site_url_4 = rule.GetSiteUrl(3),
                    site_url_5 = rule.GetSiteUrl(4),
                    site_url_6 = rule.GetSiteUrl(5),
                    site_url_7 = rule.GetSiteUrl(6),
                    site_url_8 = rule.GetSiteUrl(7),
                    site_url_9 = rule.GetSiteUrl(8),
                    site_url_10 = rule.GetSiteUrl(9),
                    site_url_use_regexp = rule.site_url_use_regexp,
                    web_logon = rule.web_logon,
                    web_password = Utilities.EncryptOrDecryptPassword(rule.web_logon, rule.web_password, true),
                };
                // The base fields are set after the initializer here, while the update path sets
                // them first.
                ru.AssignOmegaRuleBaseTable(rule);
                // Zero or less from Add raises, so a failed insert never returns a uuid.
                if (ctx.Add(ru, GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");
                // Returned after Add, the uuid reflects the new record as it stands once added.
                return ru.uuid;
            }
        }

        /// <summary>
        /// Saves a mail round-trip rule through the same flow. It stores a method, a timeout and
        /// the thresholds, plus three credential pairs for the profile, sending and receiving
        /// sides.
        /// </summary>
        private Guid SaveMailRoundTripRule(OmegaSDKRuleMailRoundTrip rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // One context serves both the name lookup and the write that follows.
            using (var ctx = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // locate SDKRULE
                OmegaSDKRuleTable rec;
                try { rec = ctx.GetRuleByName(rule.name); }
                catch { throw; }
                // A duplicate name is an error only when the caller asked for an insert.
                if (insert && rec != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (rec != null)
                {
                    // A record of another kind with this name is refused before any field is
                    // written.
                    if (!(rec is OmegaSDKRuleMailRoundTripTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // update rule (and its parent)
                    if (ctx.Update<OmegaSDKRuleMailRoundTripTable, OmegaSDKRuleTable>((ctx1, rc) =>
                    {
                        // Base fields are assigned first; the round-trip fields below then
                        // override any overlap.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.method = rule.method;
                        rc.send_message_only = rule.send_message_only;
                        rc.timeout = rule.timeout;
                        rc.acceptable_operation = rule.acceptable_operation;
                        rc.approaching_limit = rule.approaching_limit;
                        rc.at_limit = rule.at_limit;
                        rc.exceed_limit = rule.exceed_limit;
                        rc.major_overload = rule.major_overload;
                        rc.mapi_profile = rule.mapi_profile;
                        // Each password is passed with its own logon as the first argument:
                        // mapi_password with mapi_profile, smtp_password with smtp_logon, and
                        // pop3_imap_password with pop3_imap_logon.
                        rc.mapi_password = Utilities.EncryptOrDecryptPassword(rule.mapi_profile, rule.mapi_password, true);
                        rc.smtp_logon = rule.smtp_logon;
                        rc.smtp_password = Utilities.EncryptOrDecryptPassword(rule.smtp_logon, rule.smtp_password, true);
                        rc.send_to = rule.send_to;
                        // pop3_or_imap is copied as given; no check ties it to the logon fields.
                        rc.pop3_or_imap = rule.pop3_or_imap;
                        rc.pop3_imap_logon = rule.pop3_imap_logon;
                        rc.pop3_imap_password = Utilities.EncryptOrDecryptPassword(rule.pop3_imap_logon, rule.pop3_imap_password, true);
                    },
                         m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // The uuid read by the lookup is returned once the update count is above zero.
                    return rec.uuid;
                }
                // insert rule (and its parent)
                OmegaSDKRuleMailRoundTripTable ru = new OmegaSDKRuleMailRoundTripTable {
                    name = rule.name,
                    method = rule.method,
                    send_message_only = rule.send_message_only,
                    timeout = rule.timeout,
                    acceptable_operation = rule.acceptable_operation,
                    approaching_limit = rule.approaching_limit,
                    at_limit = rule.at_limit,
                    exceed_limit = rule.exceed_limit,
                    major_overload = rule.major_overload,
                    mapi_profile = rule.mapi_profile,
                    mapi_password = Utilities.EncryptOrDecryptPassword(rule.mapi_profile, rule.mapi_password, true),
                    smtp_logon = rule.smtp_logon,
                    smtp_password = Utilities.EncryptOrDecryptPassword(rule.smtp_logon, rule.smtp_password, true),
                    send_to = rule.send_to,
                    pop3_or_imap = rule.pop3_or_imap,
                    pop3_imap_logon = rule.pop3_imap_logon,
                    pop3_imap_password = Utilities.EncryptOrDecryptPassword(rule.pop3_imap_logon, rule.pop3_imap_password, true),
                };
                // The base fields are assigned after the initializer, the opposite order to the
                // update path.
                ru.AssignOmegaRuleBaseTable(rule);
                // Add must report at least one row, or the insert is treated as failed.
                if (ctx.Add(ru, GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");
                // The uuid is taken from the new record after Add has run.
                return ru.uuid;
            }
        }

        /// <summary>
        /// Saves a mailbox-item rule through the same flow. It carries the thresholds and the
        /// mailbox, include, regular-expression, fire_individual and fina settings.
        /// </summary>
        private Guid SaveMailboxItemRule(OmegaSDKRuleMailboxItem rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The context is disposed when the block ends, whether the method returns or throws.
            using (var ctx = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // locate SDKRULE
                OmegaSDKRuleTable rec;
                try { rec = ctx.GetRuleByName(rule.name); }
                catch { throw; }
                // Only insert=true rejects an existing name; otherwise the existing record is
                // updated.
                if (insert && rec != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (rec != null)
                {
                    // The existing record must be a mailbox-item record; a mailbox-size rule with
                    // the same name is refused here.
                    if (!(rec is OmegaSDKRuleMailboxItemTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // update rule (and its parent)
                    if (ctx.Update<OmegaSDKRuleMailboxItemTable, OmegaSDKRuleTable>((ctx1, rc) =>
                    {
                        // Base fields first, then the mailbox-item fields, which win on any
                        // overlap.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.acceptable_operation = rule.acceptable_operation;
                        rc.approaching_limit = rule.approaching_limit;
                        rc.at_limit = rule.at_limit;
                        rc.exceed_limit = rule.exceed_limit;
                        rc.major_overload = rule.major_overload;
                        // The mailbox fields are copied verbatim, and no pattern is checked even
                        // when mailbox_use_regexp is set.
                        rc.mailbox_include = rule.mailbox_include;
                        rc.mailbox = rule.mailbox;
                        rc.mailbox_use_regexp = rule.mailbox_use_regexp;
                        rc.fire_individual = rule.fire_individual;
                        rc.fina = rule.fina;
                    },
                         m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // Reaching here requires an update count above zero; the uuid comes from the
                    // lookup.
                    return rec.uuid;
                }
                // insert rule (and its parent)
                OmegaSDKRuleMailboxItemTable ru = new OmegaSDKRuleMailboxItemTable {
                    name = rule.name,
                    acceptable_operation = rule.acceptable_operation,
                    approaching_limit = rule.approaching_limit,
                    at_limit = rule.at_limit,
                    exceed_limit = rule.exceed_limit,
                    major_overload = rule.major_overload,
                    mailbox_include = rule.mailbox_include,
                    mailbox = rule.mailbox,
                    mailbox_use_regexp = rule.mailbox_use_regexp,
                    fire_individual = rule.fire_individual,
                    fina = rule.fina,
            };
                // In the insert path the base fields are assigned after the initializer.
                ru.AssignOmegaRuleBaseTable(rule);
                // A count of zero or less from Add means the insert failed, and the method throws.
                if (ctx.Add(ru, GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");
                // Returns the uuid held by the new record after Add.
                return ru.uuid;
            }
        }

        /// <summary>
        /// Saves a mailbox-size rule. It copies the same fields as the mailbox-item method but
        /// targets the mailbox-size record type, so each kind keeps its own records.
        /// </summary>
        private Guid SaveMailboxSizeRule(OmegaSDKRuleMailboxSize rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // A context is opened with the converted audit user, as in the other methods.
            using (var ctx = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // locate SDKRULE
                OmegaSDKRuleTable rec;
                try { rec = ctx.GetRuleByName(rule.name); }
                catch { throw; }
                // An existing name with insert=true is rejected, while insert=false turns the call
                // into an update.
                if (insert && rec != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (rec != null)
                {
                    // Because the lookup returns the base type, this check is what keeps a
                    // mailbox-item record from being edited as a mailbox-size one.
                    if (!(rec is OmegaSDKRuleMailboxSizeTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // update rule (and its parent)
                    if (ctx.Update<OmegaSDKRuleMailboxSizeTable, OmegaSDKRuleTable>((ctx1, rc) =>
                    {
                        // Base fields are assigned before the size-specific ones, so the later
                        // assignments win on any overlap.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.acceptable_operation = rule.acceptable_operation;
                        rc.approaching_limit = rule.approaching_limit;
                        rc.at_limit = rule.at_limit;
                        rc.exceed_limit = rule.exceed_limit;
                        rc.major_overload = rule.major_overload;
                        rc.mailbox_include = rule.mailbox_include;
                        rc.mailbox = rule.mailbox;
                        rc.mailbox_use_regexp = rule.mailbox_use_regexp;
                        rc.fire_individual = rule.fire_individual;
                        rc.fina = rule.fina;
                    },
                         m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // The uuid returned comes from the record found by name once the update has
                    // counted above zero.
                    return rec.uuid;
                }
                // insert rule (and its parent)
                OmegaSDKRuleMailboxSizeTable ru = new OmegaSDKRuleMailboxSizeTable {
                    name = rule.name,
                    acceptable_operation = rule.acceptable_operation,
                    approaching_limit = rule.approaching_limit,
                    at_limit = rule.at_limit,
                    exceed_limit = rule.exceed_limit,
                    major_overload = rule.major_overload,
                    mailbox_include = rule.mailbox_include,
                    mailbox = rule.mailbox,
                    mailbox_use_regexp = rule.mailbox_use_regexp,
                    fire_individual = rule.fire_individual,
                    fina = rule.fina,
            };
                // The base fields are assigned after the initializer here, as in the other insert
                // paths.
                ru.AssignOmegaRuleBaseTable(rule);
                // Add must report a positive count, or the method throws instead of returning.
                if (ctx.Add(ru, GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");
                // Returns the new record's uuid as it is after Add.
                return ru.uuid;
            }
        }
    }
}
