/*
 * Builds the Entity Framework 6 code-first model for the Microsoft 365 monitoring rules. It first
 * drops the rule perf and rule service types from the model and runs the base configuration. It
 * then stores every rule kind in one table, where a DISCRIMINATOR string decides which subclass
 * each row becomes. Next it gives each shared and subclass property its column name, length limit
 * and required flag, plus a unique index on the rule name. Finally it maps PowerShell rule
 * parameters to a second table whose rows point back to their parent rule through MOTHER_UUID.
 */
using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Configuration;
using PriveRa.Models;

namespace PriveRa
{
    // Table and column names of the Microsoft 365 rules, shared by the SQL Server, SCE and SQLite contexts
    // (moved here from TorraRel's SCE context; a back end with a server-made row version marks ROWVERSION itself).
    public partial class PriveRaContext
    {
        /// <summary>
        /// EF6 runs this once, when it first builds the model for the context type, and then caches
        /// that model for later instances. Anything decided here is therefore fixed for the life of
        /// the process, not per context instance. This override calls the base configuration once,
        /// between the two Ignore calls and the mapping below.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Ignore is called before the base configuration runs, so the perf and service rule
            // types are excluded from this context's model. No table or column is expected for
            // them here.
            modelBuilder.Ignore<RalriTor.OmegaSDKRulePerfTable>();
            modelBuilder.Ignore<RalriTor.OmegaSDKRuleServiceTable>();
            // Placed after the Ignore calls and before all mapping below. Entity<T>() hands back
            // the same configuration object each time, so any setting made below for a property
            // replaces what the base method set for it, while base settings for properties not
            // touched here stay in force.
            base.OnModelCreating(modelBuilder);
            // Table-per-hierarchy mapping: the base rule type and all fifteen subclasses share
            // VALNEVO_OMEGA_MICROSOFT365_RULE. On save, EF writes the subclass's string into
            // DISCRIMINATOR; on read, that string picks the CLR type. For example, a row holding
            // "omegasdkrulemailboxsize" comes back as OmegaSDKRuleMailboxSizeTable. A new rule
            // kind needs its own Map with a value no other kind uses. UUID is not generated by the
            // database, so the caller must set uuid before insert, and a repeated value fails on
            // the primary key at save time.
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
    .ToTable("VALNEVO_OMEGA_MICROSOFT365_RULE")
.HasKey(c => c.uuid)
    .Map<OmegaSDKRuleServiceConnectivityTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleserviceconnectivity"); })
    .Map<OmegaSDKRuleExpiringLicenseTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleexpiringlicense"); })
    .Map<OmegaSDKRuleServiceHealthTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleservicehealth"); })
    .Map<OmegaSDKRuleMessageCenterTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulemessagecenter"); })
    .Map<OmegaSDKRuleMailboxSizeTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulemailboxsize"); })
    .Map<OmegaSDKRuleMailboxItemTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulemailboxitem"); })
    .Map<OmegaSDKRuleMailboxInactiveTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulemailboxinactive"); })
    .Map<OmegaSDKRuleMailRoundTripTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulemailroundtrip"); })
    .Map<OmegaSDKRuleSPSiteHealthTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulespsitehealth"); })
    .Map<OmegaSDKRuleSPSiteSizeTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulespsitesize"); })
    .Map<OmegaSDKRuleSPSiteChangeTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulespsitechange"); })
    .Map<OmegaSDKRuleSPUrlSizeTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkrulespurlsize"); })
    .Map<OmegaSDKRuleOneDriveUsageTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleonedriveusage"); })
    .Map<OmegaSDKRuleTeamStorUsageTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleteamstorusage"); })
    .Map<RalriTor.OmegaSDKRulePSTable>(m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleps"); })
.Property(c => c.uuid)
.HasColumnName("UUID")
.HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // record_header is configured through nested property paths, so its members are stored
            // as columns of the same rule row rather than in a table of their own. On SQL Server
            // the datetime type holds dates from the year 1753 on, with roughly 3 ms precision.
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.record_header.create_time_utc)
.HasColumnName("CREATE_TIME_UTC")
.HasColumnType("datetime");
            // The 256-character cap is part of the model. By default, EF's save-time validation
            // rejects longer strings before any SQL is sent; the same holds for every HasMaxLength
            // below.
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.record_header.create_user)
.HasColumnName("CREATE_USER")
.HasMaxLength(256);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.record_header.create_machine)
.HasColumnName("CREATE_MACHINE")
.HasMaxLength(256);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.record_header.create_domain)
.HasColumnName("CREATE_DOMAIN")
.HasMaxLength(256);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.record_header.modify_time_utc)
.HasColumnName("MODIFY_TIME_UTC")
.HasColumnType("datetime");
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.record_header.modify_user)
.HasColumnName("MODIFY_USER")
.HasMaxLength(256);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.record_header.modify_machine)
.HasColumnName("MODIFY_MACHINE")
.HasMaxLength(256);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.record_header.modify_domain)
.HasColumnName("MODIFY_DOMAIN")
.HasMaxLength(256);
            // Caps the checksum text at 32 characters, tighter than the 256 used for the other
            // header strings.
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.record_header.md5_checksum)
.HasColumnName("MD5_CHECKSUM")
.HasMaxLength(32);
            // Here ROWVERSION is only given a column name. No concurrency token or generated-value
            // setting is made for it in this method.
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.RowVersion)
.HasColumnName("ROWVERSION");
            // Because the property is left out of the model, EF neither loads nor saves it. A LINQ
            // to Entities query that filters or sorts on rule_type_name cannot be translated to
            // SQL.
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>().Ignore(c => c.rule_type_name); // no column in the rule table
            // NAME is required and also carries the unique index declared further down. A rule
            // without a name fails validation, and two rules with the same name clash.
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.name)
.HasColumnName("NAME")
.HasMaxLength(256)
.IsRequired();
            // Rule kind is not read from this column; EF uses DISCRIMINATOR for that. RULE_TYPE is
            // an ordinary required value stored next to it.
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.rule_type)
.HasColumnName("RULE_TYPE")
.IsRequired();
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.group_access)
.HasColumnName("GROUP_ACCESS");
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.other_access)
.HasColumnName("OTHER_ACCESS");
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.bundled)
.HasColumnName("BUNDLED")
.IsRequired();
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.no_raise_event)
.HasColumnName("NO_RAISE_EVENT")
.IsRequired();
            // IsMaxLength sets no length limit on the column, unlike the 256-character text
            // columns around it.
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.description)
.HasColumnName("DESCRIPTION")
.IsMaxLength();
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.rule_category)
.HasColumnName("RULE_CATEGORY")
.HasMaxLength(256);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.subcategory)
.HasColumnName("SUBCATEGORY")
.HasMaxLength(256);
            // The folder path gets 512 characters, twice the limit of the other short text columns
            // of the rule.
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.folderPath)
.HasColumnName("FOLDER_PATH")
.HasMaxLength(512);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.console_comment)
.HasColumnName("CONSOLE_COMMENT")
.HasMaxLength(256);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.save_to_apu)
.HasColumnName("SAVE_TO_APU")
.IsRequired();
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.data_store)
.HasColumnName("DATA_STORE")
.HasMaxLength(256);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.logeach)
.HasColumnName("LOGEACH")
.IsRequired();
            // No IsRequired is set, so whether LOGEACH_AFTER may be null follows the CLR type of
            // logeach_after. The same applies to the other optional numeric settings below.
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.logeach_after)
.HasColumnName("LOGEACH_AFTER");
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.check_occurrence)
.HasColumnName("CHECK_OCCURRENCE")
.IsRequired();
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.occurrence)
.HasColumnName("OCCURRENCE");
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.reset_after)
.HasColumnName("RESET_AFTER");
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.ignore_same_event_lookback)
.HasColumnName("IGNORE_SAME_EVENT_LOOKBACK");
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.url)
.HasColumnName("URL")
.HasMaxLength(256);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.runbook)
.HasColumnName("RUNBOOK")
.IsMaxLength();
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.Property(c => c.application)
.HasColumnName("APPLICATION")
.HasMaxLength(256);
            // Since every rule kind lives in one table, this unique index spans all kinds. For
            // example, a mailbox size rule and a PowerShell rule that are both named "Inbox"
            // cannot exist together.
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>()
.HasIndex("IX_NAME", IndexOptions.Unique, e => e.Property(x => x.name));
            // Subclass-only properties start here. In a table-per-hierarchy mapping, EF makes
            // these columns nullable in the table, because rows of other rule kinds leave them
            // empty. IsRequired on a subclass property is therefore enforced by EF validation,
            // only for objects of that subclass.
            modelBuilder.Entity<OmegaSDKRuleServiceConnectivityTable>()
.Property(c => c.method)
.HasColumnName("CONN_METHOD")
.IsRequired();
            // The threshold properties have the same names on several subclasses. Each subclass
            // maps them under its own prefix (CONN_, MBX_SIZE_, RTT_, SP_HEALTH_ and so on), so
            // each rule kind reads and writes only its own columns.
            modelBuilder.Entity<OmegaSDKRuleServiceConnectivityTable>()
.Property(c => c.acceptable_operation)
.HasColumnName("CONN_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleServiceConnectivityTable>()
.Property(c => c.approaching_limit)
.HasColumnName("CONN_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleServiceConnectivityTable>()
.Property(c => c.at_limit)
.HasColumnName("CONN_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleServiceConnectivityTable>()
.Property(c => c.exceed_limit)
.HasColumnName("CONN_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleServiceConnectivityTable>()
.Property(c => c.major_overload)
.HasColumnName("CONN_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleServiceConnectivityTable>()
.Property(c => c.save_response_time)
.HasColumnName("SAVE_RESPONSE_TIME")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleExpiringLicenseTable>()
.Property(c => c.warning)
.HasColumnName("WARNING")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleExpiringLicenseTable>()
.Property(c => c.expired)
.HasColumnName("EXPIRED")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleExpiringLicenseTable>()
.Property(c => c.sku_include)
.HasColumnName("SKU_INCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleExpiringLicenseTable>()
.Property(c => c.sku)
.HasColumnName("SKU")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleExpiringLicenseTable>()
.Property(c => c.sku_use_regexp)
.HasColumnName("SKU_USE_REGEXP")
.IsRequired();
            // Each subclass's fina property goes to its own column (SKU_FINA, SERVICE_FINA,
            // MC_FINA, MBX_SIZE_FINA and so on). Changing one rule kind's column leaves the others
            // untouched.
            modelBuilder.Entity<OmegaSDKRuleExpiringLicenseTable>()
.Property(c => c.fina)
.HasColumnName("SKU_FINA")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceHealthTable>()
.Property(c => c.service_include)
.HasColumnName("HEALTH_SERVICE_INCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceHealthTable>()
.Property(c => c.service)
.HasColumnName("HEALTH_SERVICE")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleServiceHealthTable>()
.Property(c => c.service_use_regexp)
.HasColumnName("HEALTH_SERVICE_USE_REGEXP")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceHealthTable>()
.Property(c => c.ignore_status)
.HasColumnName("IGNORE_STATUS")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleServiceHealthTable>()
.Property(c => c.fina)
.HasColumnName("SERVICE_FINA")
.IsRequired();
            // Message center rules mix unprefixed columns (IGNORE_OLDER_THAN, CLASSIFICATION) with
            // MC_-prefixed service columns. The prefix keeps them apart from the HEALTH_SERVICE_
            // columns of the service health kind.
            modelBuilder.Entity<OmegaSDKRuleMessageCenterTable>()
.Property(c => c.ignore_older_than)
.HasColumnName("IGNORE_OLDER_THAN")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMessageCenterTable>()
.Property(c => c.classification)
.HasColumnName("CLASSIFICATION")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleMessageCenterTable>()
.Property(c => c.service_include)
.HasColumnName("MC_SERVICE_INCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMessageCenterTable>()
.Property(c => c.service)
.HasColumnName("MC_SERVICE")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleMessageCenterTable>()
.Property(c => c.service_use_regexp)
.HasColumnName("MC_SERVICE_USE_REGEXP")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMessageCenterTable>()
.Property(c => c.fina)
.HasColumnName("MC_FINA")
.IsRequired();
            // Mailbox size rules use the MBX_SIZE_ prefix, including for fire_individual, which
            // becomes MBX_SIZE_INDIVIDUAL.
            modelBuilder.Entity<OmegaSDKRuleMailboxSizeTable>()
.Property(c => c.acceptable_operation)
.HasColumnName("MBX_SIZE_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleMailboxSizeTable>()
.Property(c => c.approaching_limit)
.HasColumnName("MBX_SIZE_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleMailboxSizeTable>()
.Property(c => c.at_limit)
.HasColumnName("MBX_SIZE_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleMailboxSizeTable>()
.Property(c => c.exceed_limit)
.HasColumnName("MBX_SIZE_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleMailboxSizeTable>()
.Property(c => c.major_overload)
.HasColumnName("MBX_SIZE_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleMailboxSizeTable>()
.Property(c => c.mailbox_include)
.HasColumnName("MBX_SIZE_MAILBOX_INCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMailboxSizeTable>()
.Property(c => c.mailbox)
.HasColumnName("MBX_SIZE_MAILBOX")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleMailboxSizeTable>()
.Property(c => c.mailbox_use_regexp)
.HasColumnName("MBX_SIZE_MAILBOX_USE_REGEXP")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMailboxSizeTable>()
.Property(c => c.fire_individual)
.HasColumnName("MBX_SIZE_INDIVIDUAL")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMailboxSizeTable>()
.Property(c => c.fina)
.HasColumnName("MBX_SIZE_FINA")
.IsRequired();
            // Mailbox item rules share every property name with mailbox size rules but use the
            // MBX_COUNT_ prefix. A row of one kind therefore never carries values into the other
            // kind's columns.
            modelBuilder.Entity<OmegaSDKRuleMailboxItemTable>()
.Property(c => c.acceptable_operation)
.HasColumnName("MBX_COUNT_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleMailboxItemTable>()
.Property(c => c.approaching_limit)
.HasColumnName("MBX_COUNT_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleMailboxItemTable>()
.Property(c => c.at_limit)
.HasColumnName("MBX_COUNT_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleMailboxItemTable>()
.Property(c => c.exceed_limit)
.HasColumnName("MBX_COUNT_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleMailboxItemTable>()
.Property(c => c.major_overload)
.HasColumnName("MBX_COUNT_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleMailboxItemTable>()
.Property(c => c.mailbox_include)
.HasColumnName("MBX_COUNT_MAILBOX_INCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMailboxItemTable>()
.Property(c => c.mailbox)
.HasColumnName("MBX_COUNT_MAILBOX")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleMailboxItemTable>()
.Property(c => c.mailbox_use_regexp)
.HasColumnName("MBX_COUNT_MAILBOX_USE_REGEXP")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMailboxItemTable>()
.Property(c => c.fire_individual)
.HasColumnName("MBX_COUNT_INDIVIDUAL")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMailboxItemTable>()
.Property(c => c.fina)
.HasColumnName("MBX_COUNT_FINA")
.IsRequired();
            // Inactive mailbox thresholds and the include flag use MBX_INACTIVE_DAYS_, while the
            // mailbox filter, exclude and individual columns use MBX_INACTIVE_. Each HasColumnName
            // must match the table exactly as written.
            modelBuilder.Entity<OmegaSDKRuleMailboxInactiveTable>()
.Property(c => c.acceptable_operation)
.HasColumnName("MBX_INACTIVE_DAYS_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleMailboxInactiveTable>()
.Property(c => c.approaching_limit)
.HasColumnName("MBX_INACTIVE_DAYS_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleMailboxInactiveTable>()
.Property(c => c.at_limit)
.HasColumnName("MBX_INACTIVE_DAYS_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleMailboxInactiveTable>()
.Property(c => c.exceed_limit)
.HasColumnName("MBX_INACTIVE_DAYS_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleMailboxInactiveTable>()
.Property(c => c.major_overload)
.HasColumnName("MBX_INACTIVE_DAYS_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleMailboxInactiveTable>()
.Property(c => c.mailbox_include)
.HasColumnName("MBX_INACTIVE_DAYS_MAILBOX_INCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMailboxInactiveTable>()
.Property(c => c.mailbox)
.HasColumnName("MBX_INACTIVE_MAILBOX")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleMailboxInactiveTable>()
.Property(c => c.mailbox_use_regexp)
.HasColumnName("MBX_INACTIVE_MAILBOX_USE_REGEXP")
.IsRequired();
            // exclude_inactive exists only on this rule kind and is required for it.
            modelBuilder.Entity<OmegaSDKRuleMailboxInactiveTable>()
.Property(c => c.exclude_inactive)
.HasColumnName("MBX_INACTIVE_EXCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMailboxInactiveTable>()
.Property(c => c.fire_individual)
.HasColumnName("MBX_INACTIVE_INDIVIDUAL")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMailboxInactiveTable>()
.Property(c => c.fina)
.HasColumnName("MBX_INACTIVE_FINA")
.IsRequired();
            // The round-trip method is stored in RTT_METHOD, separate from CONN_METHOD, although
            // both subclasses name the property method.
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.method)
.HasColumnName("RTT_METHOD")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.send_to)
.HasColumnName("SEND_TO")
.HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.send_message_only)
.HasColumnName("SEND_MESSAGE_ONLY")
.IsRequired();
            // The round-trip timeout goes to TIMEOUT, while the PowerShell rule's timeout goes to
            // PS_TIMEOUT. The two kinds never share a timeout column.
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.timeout)
.HasColumnName("TIMEOUT")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.acceptable_operation)
.HasColumnName("RTT_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.approaching_limit)
.HasColumnName("RTT_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.at_limit)
.HasColumnName("RTT_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.exceed_limit)
.HasColumnName("RTT_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.major_overload)
.HasColumnName("RTT_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.mapi_profile)
.HasColumnName("MAPI_PROFILE")
.HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.mapi_password)
.HasColumnName("MAPI_PASSWORD")
.HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.smtp_logon)
.HasColumnName("SMTP_LOGON")
.HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.smtp_password)
.HasColumnName("SMTP_PASSWORD")
.HasMaxLength(256);
            // pop3_or_imap has no IsRequired, so its nullability follows its CLR type. The logon
            // and password columns beside it are capped at 256 characters.
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.pop3_or_imap)
.HasColumnName("POP3_OR_IMAP");
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.pop3_imap_logon)
.HasColumnName("POP3_IMAP_LOGON")
.HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleMailRoundTripTable>()
.Property(c => c.pop3_imap_password)
.HasColumnName("POP3_IMAP_PASSWORD")
.HasMaxLength(256);
            // SharePoint site health thresholds use the SP_HEALTH_ prefix. Its include flag and
            // logon columns (SITE_INCLUDE, WEB_LOGON, WEB_PASSWORD) have no prefix.
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.acceptable_operation)
.HasColumnName("SP_HEALTH_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.approaching_limit)
.HasColumnName("SP_HEALTH_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.at_limit)
.HasColumnName("SP_HEALTH_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.exceed_limit)
.HasColumnName("SP_HEALTH_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.major_overload)
.HasColumnName("SP_HEALTH_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.include_personal_sites)
.HasColumnName("SP_HEALTH_INCLUDE_PERSONAL_SITES")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.site_include)
.HasColumnName("SITE_INCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.web_logon)
.HasColumnName("WEB_LOGON")
.HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.web_password)
.HasColumnName("WEB_PASSWORD")
.HasMaxLength(256);
            // Site URLs sit in ten fixed columns, SITE_URL_1 through SITE_URL_10, each without a
            // length limit. An eleventh URL would need a new property and a new column.
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.site_url_1)
.HasColumnName("SITE_URL_1")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.site_url_2)
.HasColumnName("SITE_URL_2")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.site_url_3)
.HasColumnName("SITE_URL_3")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.site_url_4)
.HasColumnName("SITE_URL_4")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.site_url_5)
.HasColumnName("SITE_URL_5")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.site_url_6)
.HasColumnName("SITE_URL_6")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.site_url_7)
.HasColumnName("SITE_URL_7")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.site_url_8)
.HasColumnName("SITE_URL_8")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.site_url_9)
.HasColumnName("SITE_URL_9")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.site_url_10)
.HasColumnName("SITE_URL_10")
.IsMaxLength();
            // A single regular-expression flag covers all ten site URL columns of the site health
            // rule.
            modelBuilder.Entity<OmegaSDKRuleSPSiteHealthTable>()
.Property(c => c.site_url_use_regexp)
.HasColumnName("SITE_URL_USE_REGEXP")
.IsRequired();
            // SharePoint site size rules use SP_SIZE_ for all their columns. Its site_url and
            // root_path are kept apart from the same-named properties of the site change kind.
            modelBuilder.Entity<OmegaSDKRuleSPSiteSizeTable>()
.Property(c => c.acceptable_operation)
.HasColumnName("SP_SIZE_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleSPSiteSizeTable>()
.Property(c => c.approaching_limit)
.HasColumnName("SP_SIZE_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleSPSiteSizeTable>()
.Property(c => c.at_limit)
.HasColumnName("SP_SIZE_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleSPSiteSizeTable>()
.Property(c => c.exceed_limit)
.HasColumnName("SP_SIZE_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleSPSiteSizeTable>()
.Property(c => c.major_overload)
.HasColumnName("SP_SIZE_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleSPSiteSizeTable>()
.Property(c => c.site_url)
.HasColumnName("SP_SIZE_SITE_URL")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteSizeTable>()
.Property(c => c.root_path)
.HasColumnName("SP_SIZE_ROOT_PATH")
.IsMaxLength();
            // The unit setting is required for each size-style rule (SP_SIZE_UNIT, SP_URL_UNIT,
            // ONE_DRIVE_UNIT, TEAMSTOR_UNIT), each in its own column.
            modelBuilder.Entity<OmegaSDKRuleSPSiteSizeTable>()
.Property(c => c.unit)
.HasColumnName("SP_SIZE_UNIT")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSPSiteSizeTable>()
.Property(c => c.check_folder)
.HasColumnName("SP_SIZE_CHECK_FOLDER")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSPSiteSizeTable>()
.Property(c => c.object_include)
.HasColumnName("SP_SIZE_OBJECT_INCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSPSiteSizeTable>()
.Property(c => c.object_name)
.HasColumnName("SP_SIZE_OBJECT_NAME")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteSizeTable>()
.Property(c => c.object_name_use_regexp)
.HasColumnName("SP_SIZE_OBJECT_USE_REGEXP")
.IsRequired();
            // Site change rules reuse the site_url, root_path and object filter property names
            // under the SP_CHANGE_ prefix. RECURSIVE, TEST_EXIST, TEST_CHANGE and
            // CHANGE_IN_PAST_MINUTES have no prefix.
            modelBuilder.Entity<OmegaSDKRuleSPSiteChangeTable>()
.Property(c => c.site_url)
.HasColumnName("SP_CHANGE_SITE_URL")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteChangeTable>()
.Property(c => c.root_path)
.HasColumnName("SP_CHANGE_ROOT_PATH")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteChangeTable>()
.Property(c => c.recursive)
.HasColumnName("RECURSIVE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSPSiteChangeTable>()
.Property(c => c.check_folder)
.HasColumnName("SP_CHANGE_CHECK_FOLDER")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSPSiteChangeTable>()
.Property(c => c.object_include)
.HasColumnName("SP_CHANGE_OBJECT_INCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSPSiteChangeTable>()
.Property(c => c.object_name)
.HasColumnName("SP_CHANGE_OBJECT_NAME")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPSiteChangeTable>()
.Property(c => c.object_name_use_regexp)
.HasColumnName("SP_CHANGE_OBJECT_USE_REGEXP")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSPSiteChangeTable>()
.Property(c => c.test_exist)
.HasColumnName("TEST_EXIST")
.IsRequired();
            // Unlike TEST_EXIST, TEST_CHANGE has no IsRequired, so its nullability follows the CLR
            // type of test_change.
            modelBuilder.Entity<OmegaSDKRuleSPSiteChangeTable>()
.Property(c => c.test_change)
.HasColumnName("TEST_CHANGE");
            modelBuilder.Entity<OmegaSDKRuleSPSiteChangeTable>()
.Property(c => c.change_in_past_minutes)
.HasColumnName("CHANGE_IN_PAST_MINUTES")
.IsRequired();
            // SharePoint URL size rules use SP_URL_ for thresholds, unit, personal sites and site
            // URL. URL_INCLUDE and URL_USE_REGEXP carry no prefix.
            modelBuilder.Entity<OmegaSDKRuleSPUrlSizeTable>()
.Property(c => c.acceptable_operation)
.HasColumnName("SP_URL_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleSPUrlSizeTable>()
.Property(c => c.approaching_limit)
.HasColumnName("SP_URL_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleSPUrlSizeTable>()
.Property(c => c.at_limit)
.HasColumnName("SP_URL_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleSPUrlSizeTable>()
.Property(c => c.exceed_limit)
.HasColumnName("SP_URL_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleSPUrlSizeTable>()
.Property(c => c.major_overload)
.HasColumnName("SP_URL_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleSPUrlSizeTable>()
.Property(c => c.unit)
.HasColumnName("SP_URL_UNIT")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSPUrlSizeTable>()
.Property(c => c.include_personal_sites)
.HasColumnName("SP_URL_INCLUDE_PERSONAL_SITES")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSPUrlSizeTable>()
.Property(c => c.url_include)
.HasColumnName("URL_INCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSPUrlSizeTable>()
.Property(c => c.site_url)
.HasColumnName("SP_URL_SITE_URL")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSPUrlSizeTable>()
.Property(c => c.url_use_regexp)
.HasColumnName("URL_USE_REGEXP")
.IsRequired();
            // OneDrive usage rules use ONE_DRIVE_ for thresholds and unit. The user filter columns
            // are USER_INCLUDE, USER and USER_USE_REGEXP.
            modelBuilder.Entity<OmegaSDKRuleOneDriveUsageTable>()
.Property(c => c.acceptable_operation)
.HasColumnName("ONE_DRIVE_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleOneDriveUsageTable>()
.Property(c => c.approaching_limit)
.HasColumnName("ONE_DRIVE_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleOneDriveUsageTable>()
.Property(c => c.at_limit)
.HasColumnName("ONE_DRIVE_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleOneDriveUsageTable>()
.Property(c => c.exceed_limit)
.HasColumnName("ONE_DRIVE_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleOneDriveUsageTable>()
.Property(c => c.major_overload)
.HasColumnName("ONE_DRIVE_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleOneDriveUsageTable>()
.Property(c => c.unit)
.HasColumnName("ONE_DRIVE_UNIT")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneDriveUsageTable>()
.Property(c => c.user_include)
.HasColumnName("USER_INCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneDriveUsageTable>()
.Property(c => c.user)
.HasColumnName("USER")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleOneDriveUsageTable>()
.Property(c => c.user_use_regexp)
.HasColumnName("USER_USE_REGEXP")
.IsRequired();
            // Teams storage rules use TEAMSTOR_ for thresholds and unit, and TEAM_ for the team
            // filter columns.
            modelBuilder.Entity<OmegaSDKRuleTeamStorUsageTable>()
.Property(c => c.acceptable_operation)
.HasColumnName("TEAMSTOR_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleTeamStorUsageTable>()
.Property(c => c.approaching_limit)
.HasColumnName("TEAMSTOR_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleTeamStorUsageTable>()
.Property(c => c.at_limit)
.HasColumnName("TEAMSTOR_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleTeamStorUsageTable>()
.Property(c => c.exceed_limit)
.HasColumnName("TEAMSTOR_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleTeamStorUsageTable>()
.Property(c => c.major_overload)
.HasColumnName("TEAMSTOR_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleTeamStorUsageTable>()
.Property(c => c.unit)
.HasColumnName("TEAMSTOR_UNIT")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTeamStorUsageTable>()
.Property(c => c.team_include)
.HasColumnName("TEAM_INCLUDE")
.IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTeamStorUsageTable>()
.Property(c => c.team)
.HasColumnName("TEAM")
.IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleTeamStorUsageTable>()
.Property(c => c.team_use_regexp)
.HasColumnName("TEAM_USE_REGEXP")
.IsRequired();
            // PowerShell rule settings, mapped on the RalriTor type that is also listed last in
            // the discriminator mapping above.
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSTable>()
.Property(c => c.timeout)
.HasColumnName("PS_TIMEOUT");
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSTable>()
.Property(c => c.broken_if_timeout)
.HasColumnName("BROKEN_IF_PS_TIMEOUT")
.IsRequired();
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSTable>()
.Property(c => c.title)
.HasColumnName("PS_TITILE")
.HasMaxLength(256);
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSTable>()
.Property(c => c.hide_script)
.HasColumnName("HIDE_PS_SCRIPT")
.IsRequired();
            // The script body has no length limit, while the pre-script next to it is capped at
            // 256 characters.
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSTable>()
.Property(c => c.script)
.HasColumnName("PS_SCRIPT")
.IsMaxLength();
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSTable>()
.Property(c => c.pre_script)
.HasColumnName("PS_PRE_SCRIPT")
.HasMaxLength(256);
            // Parameters are not part of the rule hierarchy. They get their own table, and their
            // UUID key, like the rule's, must be set by the caller before insert.
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSParamTable>()
    .ToTable("VALNEVO_OMEGA_MICROSOFT365_RULE_PS_PARAM")
.HasKey(c => c.uuid);
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSParamTable>()
.Property(c => c.uuid)
.HasColumnName("UUID")
.HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // MOTHER_UUID holds the UUID of the owning rule row. Because that row lives in the
            // shared rule table, the value must match an existing rule's UUID.
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSParamTable>()
.Property(c => c.mother_uuid)
.HasColumnName("MOTHER_UUID");
            // Parameter names are neither required nor indexed here, so one rule may hold
            // parameters with the same name, unlike rule names.
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSParamTable>()
.Property(c => c.name)
.HasColumnName("NAME")
.HasMaxLength(256);
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSParamTable>()
.Property(c => c.type)
.HasColumnName("TYPE")
.IsRequired();
            // Parameter values are capped at 1024 characters; longer values fail EF's save-time
            // validation by default.
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSParamTable>()
.Property(c => c.value)
.HasColumnName("VALUE")
.HasMaxLength(1024);
            // Required one-to-many link: each parameter must have a parent, and the parent lists
            // its parameters in omegasdkrulepsparams. If only parent is set on a new parameter, EF
            // fills mother_uuid from the parent's key when saving.
            modelBuilder.Entity<RalriTor.OmegaSDKRulePSParamTable>()
.HasRequired(s => s.parent)
.WithMany(s => s.omegasdkrulepsparams)
.HasForeignKey(s => s.mother_uuid);
        }
    }
}
