/*
 * Maps a family of rule records and their child rows onto tables that already exist, for Entity
 * Framework 6. A subclass of the RenvaRix context turns off the database initializer, so this
 * model never creates or checks the schema. It then extends the inherited model in
 * OnModelCreating. Six rule subtypes share one table and are told apart by a DISCRIMINATOR column,
 * while service entries, counters and script parameters live in three child tables that point back
 * to a rule through MOTHER_UUID. Because nothing generates the schema from here, every table name,
 * column name, length and required flag below has to agree with the database as it already is.
 */
using System;
using log4net;
using RalriTor;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using RenvaRix.Models;

namespace SelsaTec
{
    /// <summary>
    /// EF6 reads this attribute to choose the DbConfiguration for the context. The configuration
    /// class is named by an assembly-qualified string, so renaming or moving that class breaks
    /// context start-up at run time rather than at compile time.
    /// </summary>
    [DbConfigurationType("RalriTor.SqliteDbConfiguration, RalriTor")]
    public class RenvaRixContext : RenvaRix.RenvaRixContext
    {
        /// <summary>
        /// Both arguments go to the base constructor unchanged. This class keeps no state of its
        /// own and adds only the initializer setting and the model mapping below.
        /// </summary>
        public RenvaRixContext(String connectionString, Boolean bLog) : base(connectionString, bLog)
          {
             // Passing null registers no initializer for this context type, so EF neither creates,
             // migrates nor compares the database with the model. The setting is held per context
             // type, so running it on every construction only repeats the same registration. Any
             // mismatch between the mapping and the real schema then shows up only when a query or
             // save fails.
             Database.SetInitializer<RenvaRixContext>(
                 null);
         }// END OF RenvaRixContext

        /// <summary>
        /// EF6 by default builds the model once per context type and caches it. Edits here
        /// therefore take effect in a new process, not inside one that has already built a context.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The inherited model is configured first, and the calls below run after it. A
            // property configured both there and here ends up with the settings made here.
            base.OnModelCreating(modelBuilder);
            
                 // Table-per-hierarchy: all six rule subtypes are stored in
                 // VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE, keyed by UUID. The DISCRIMINATOR string
                 // written on insert decides which CLR type a row loads as; for example, a row
                 // holding "omegasdkruledns" comes back as OmegaSDKRuleDNSTable. UUID is marked as
                 // not database-generated, so the code must assign it before saving. A new subtype
                 // needs its own Map call with a value none of the others use.
                 modelBuilder.Entity<OmegaSDKRuleTable>().ToTable("VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE")
                     .HasKey(c => c.uuid).Map<OmegaSDKRuleServiceTable>
                     (m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleservice"); }).Map<OmegaSDKRulePerfTable>
                     (m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleperf"); }).Map<OmegaSDKRulePSTable>
                     (m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleps"); }).Map<OmegaSDKRuleLDAPQueryTable>
                     (m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleldapquery"); }).Map<OmegaSDKRuleDNSTable>
                     (m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruledns"); }).Map<OmegaSDKRuleActiveDirectoryTable>
                     (m => { m.Requires("DISCRIMINATOR").HasValue("omegasdkruleactivedirectory"); });
                 // PRIMARY KEY
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
                 // RECORD HEADER
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
                 // The record_header members are configured through a nested path. Their values
                 // are therefore flattened into CREATE_* and MODIFY_* columns of the rule row
                 // itself instead of a separate table, and user, machine and domain names are each
                 // capped at 256 characters.
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").HasMaxLength(256);
                 // The modify timestamp gets the same explicit "datetime" column type as
                 // CREATE_TIME_UTC. The mapping does not make the value UTC; that depends on
                 // whatever code sets it.
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").HasMaxLength(256);
                 // 32 characters is exactly an MD5 digest written in hex: 16 bytes at two hex
                 // characters per byte.
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").HasMaxLength(32);
                 // BASE CLASS
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
                 // RULE_TYPE is an ordinary required column whose value the application sets.
                 // DISCRIMINATOR is a separate column that EF fills from the CLR type of the
                 // entity being saved.
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.rule_type).HasColumnName("RULE_TYPE").IsRequired();
                 // GROUP_ACCESS and OTHER_ACCESS, unlike the columns around them, are not marked
                 // required, so whether they accept nulls depends on their CLR property types.
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.group_access).HasColumnName("GROUP_ACCESS");
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.other_access).HasColumnName("OTHER_ACCESS");
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.bundled).HasColumnName("BUNDLED").IsRequired();
                 // BUNDLED and NO_RAISE_EVENT are marked required, as are SAVE_TO_APU, LOGEACH and
                 // CHECK_OCCURRENCE further down, so all five are treated as non-nullable columns.
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.no_raise_event).HasColumnName("NO_RAISE_EVENT").IsRequired();
                 // IsMaxLength removes the length cap, so DESCRIPTION and RUNBOOK below take text
                 // of any size while most text columns on the rule stop at 256.
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.description).HasColumnName("DESCRIPTION").IsMaxLength();
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.rule_category).HasColumnName("RULE_CATEGORY").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.subcategory).HasColumnName("SUBCATEGORY").HasMaxLength(256);
                 // FOLDER_PATH allows 512 characters, twice the usual 256, and is the only text
                 // column on the shared rule with that width.
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.folderPath).HasColumnName("FOLDER_PATH").HasMaxLength(512);
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.console_comment).HasColumnName("CONSOLE_COMMENT").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.save_to_apu).HasColumnName("SAVE_TO_APU").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.data_store).HasColumnName("DATA_STORE").HasMaxLength(256);
                 // LOGEACH is required while LOGEACH_AFTER is optional. In the same way,
                 // CHECK_OCCURRENCE is required, while OCCURRENCE, RESET_AFTER and
                 // IGNORE_SAME_EVENT_LOOKBACK after it are not.
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.logeach).HasColumnName("LOGEACH").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.logeach_after).HasColumnName("LOGEACH_AFTER");
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.check_occurrence).HasColumnName("CHECK_OCCURRENCE").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.occurrence).HasColumnName("OCCURRENCE");
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.reset_after).HasColumnName("RESET_AFTER");
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.ignore_same_event_lookback).HasColumnName("IGNORE_SAME_EVENT_LOOKBACK");
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.url).HasColumnName("URL").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.runbook).HasColumnName("RUNBOOK").IsMaxLength();
                 // APPLICATION is the last shared column. After it, the model declares a unique
                 // index IX_NAME over NAME. Since all six subtypes live in this one table, the
                 // rule covers every subtype together: a service rule and a DNS rule may not carry
                 // the same name either.
                 modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.application).HasColumnName("APPLICATION").HasMaxLength(256);

                 // INDEX
                 modelBuilder.Entity<OmegaSDKRuleTable>()
                   .HasIndex("IX_NAME", IndexOptions.Unique, e => e.Property(x => x.name));

                 // OmegaSDKRuleServiceTable
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.stalled).HasColumnName("STALLED").IsRequired();
                 // The service subtype's columns sit in the shared rule table and are filled only
                 // for rows whose DISCRIMINATOR is "omegasdkruleservice". Every one of its sixteen
                 // properties is marked required within this subtype.
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.installed).HasColumnName("INSTALLED").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.not_installed).HasColumnName("NOT_INSTALLED").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.running).HasColumnName("RUNNING").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.stopped).HasColumnName("STOPPED").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.paused).HasColumnName("PAUSED").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.start_pending).HasColumnName("START_PENDING").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.stop_pending).HasColumnName("STOP_PENDING").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.continue_pending).HasColumnName("CONTINUE_PENDING").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.pause_pending).HasColumnName("PAUSE_PENDING").IsRequired();
                 // method, fire_individual and fina also exist on the perf subtype. Because both
                 // subtypes share one table, each side gets its own prefixed column, SERVICE_*
                 // here and PERF_DATA_* there, so the two subtypes never write to the same column.
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.method).HasColumnName("SERVICE_METHOD").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.action).HasColumnName("ACTION").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.fire_even_corrected).HasColumnName("FIRE_EVEN_CORRECTED").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.fire_individual).HasColumnName("SERVICE_FIRE_INDIVIDUAL").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.fina).HasColumnName("SERVICE_FINA").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.ignore_disabled).HasColumnName("IGNORE_DISABLED").IsRequired();

                 // OmegaSDKRuleOneServiceTable
                 modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().ToTable("VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE")
                     .HasKey(c => c.uuid);
                 // PRIMARY KEY
                 modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
                 // FK
                 modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
                 // COLUMNS
                 modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.display_name).HasColumnName("DISPLAY_NAME").HasMaxLength(256);
                 // The first child table holds service entries for a rule, one row per entry. Its
                 // UUID, like the rule's, is not database-generated, so each new row needs a
                 // distinct key set by the code before it is added. DISPLAY_NAME and SERVICE_NAME
                 // are capped at 256 characters.
                 modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.service_name).HasColumnName("SERVICE_NAME").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.use_regexp).HasColumnName("USE_REGEXP").IsRequired();
                 // USE_REGEXP and USE_MACRO are required. After them, the relation makes parent
                 // mandatory: MOTHER_UUID is joined to the parent rule's key, and each row appears
                 // in that rule's omegasdkruleoneservices collection. Every row is therefore
                 // expected to carry the UUID of an existing rule.
                 modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.use_macro).HasColumnName("USE_MACRO").IsRequired();

                 //RELATIONS
                 modelBuilder.Entity<OmegaSDKRuleOneServiceTable>()
                     .HasRequired(s => s.parent).WithMany(s => s.omegasdkruleoneservices).HasForeignKey<Guid>(s => s.mother_uuid);

                 // OmegaSDKRulePerfTable
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.rule_option).HasColumnName("RULE_OPTION").IsRequired();
                 // PERF_DATA_METHOD keeps this subtype's method apart from the service subtype's
                 // SERVICE_METHOD, since both live in the shared rule table.
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.method).HasColumnName("PERF_DATA_METHOD").IsRequired();
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.perf_object).HasColumnName("PERF_OBJECT").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.perf_counter).HasColumnName("PERF_COUNTER").HasMaxLength(256);
                 // PERF_INSTANCE_INCLUDE and INSTANCE_USE_REGEXP are required, while PERF_INSTANCE
                 // itself is optional text of up to 256 characters.
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.perf_instance_include).HasColumnName("PERF_INSTANCE_INCLUDE").IsRequired();
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.perf_instance).HasColumnName("PERF_INSTANCE").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.instance_use_regexp).HasColumnName("INSTANCE_USE_REGEXP").IsRequired();
                 // ALGORITHM, CALCULATION and COMPARE are required. DELTA_INTERVAL, SCALE, VALUE_1
                 // and VALUE_2 carry no required flag, so whether they may be empty depends on
                 // their property types.
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.algorithm).HasColumnName("ALGORITHM").IsRequired();
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.calculation).HasColumnName("CALCULATION").IsRequired();
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.delta_interval).HasColumnName("DELTA_INTERVAL");
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.scale).HasColumnName("SCALE");
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.compare).HasColumnName("COMPARE").IsRequired();
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.value_1).HasColumnName("VALUE_1");
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.value_2).HasColumnName("VALUE_2");
                 // These five level columns, ACCEPTABLE_OPERATION through MAJOR_OVERLOAD, recur on
                 // the LDAP query, DNS and Active Directory subtypes under LDAP_, DNS_ and
                 // ACTIVE_DIRECTORY_ prefixes. The prefixes give each subtype its own columns in
                 // the shared table.
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.acceptable_operation).HasColumnName("ACCEPTABLE_OPERATION");
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.approaching_limit).HasColumnName("APPROACHING_LIMIT");
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.at_limit).HasColumnName("AT_LIMIT");
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.exceed_limit).HasColumnName("EXCEED_LIMIT");
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.major_overload).HasColumnName("MAJOR_OVERLOAD");
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.continue_check).HasColumnName("CONTINUE_CHECK");
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.subrule_logic).HasColumnName("SUBRULE_LOGIC");
                 // Same split as for the service subtype: the perf subtype's fire_individual and
                 // fina get the PERF_DATA_ prefix so they do not fall onto SERVICE_FIRE_INDIVIDUAL
                 // or SERVICE_FINA.
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.fire_individual).HasColumnName("PERF_DATA_FIRE_INDIVIDUAL").IsRequired();
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.fina).HasColumnName("PERF_DATA_FINA").IsRequired();
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.match_instance).HasColumnName("MATCH_INSTANCE").IsRequired();
                 // save_prd_only also appears on the LDAP query, DNS and Active Directory
                 // subtypes. Each of those maps it to its own prefixed column, while the perf
                 // subtype keeps the bare SAVE_PRD_ONLY name.
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.save_prd_only).HasColumnName("SAVE_PRD_ONLY").IsRequired();
                 // VOLUME_LABEL_CONDITION is optional and VOLUME_LABEL_VALUE is optional text up
                 // to 256 characters, while both match options after them are required.
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.volume_label_condition).HasColumnName("VOLUME_LABEL_CONDITION");
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.volume_label_value).HasColumnName("VOLUME_LABEL_VALUE").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.volume_label_match_case).HasColumnName("VOLUME_LABEL_MATCH_CASE").IsRequired();
                 modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.volume_label_match_whole_word).HasColumnName("VOLUME_LABEL_MATCH_WHOLE_WORD").IsRequired();

                 // OmegaSDKRuleOneCounterTable
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().ToTable("VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER")
                     .HasKey(c => c.uuid);
                 // PRIMARY KEY
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
                 // FK
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
                 // COLUMNS
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.rank).HasColumnName("RANK").IsRequired();
                 // Counters sit in their own child table, so PERF_OBJECT, ALGORITHM, VALUE_1 and
                 // the others can repeat the perf subtype's column names without clashing. Column
                 // names need to be unique only within one table. RANK and SUBRULE_TYPE are
                 // required on every counter row.
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.subrule_type).HasColumnName("SUBRULE_TYPE").IsRequired();
                 // FORMULA has no length cap, unlike the 256-character object, counter and
                 // instance columns that follow it.
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.formula).HasColumnName("FORMULA").IsMaxLength();
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.perf_object).HasColumnName("PERF_OBJECT").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.perf_counter).HasColumnName("PERF_COUNTER").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.perf_instance_include).HasColumnName("PERF_INSTANCE_INCLUDE").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.perf_instance).HasColumnName("PERF_INSTANCE").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.instance_use_regexp).HasColumnName("INSTANCE_USE_REGEXP").IsRequired();
                 // ALGORITHM, CALCULATION and COMPARE are required on each counter row, just as on
                 // the perf subtype, while DELTA_INTERVAL, SCALE, VALUE_1 and VALUE_2 carry no
                 // required flag.
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.algorithm).HasColumnName("ALGORITHM").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.calculation).HasColumnName("CALCULATION").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.delta_interval).HasColumnName("DELTA_INTERVAL");
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.scale).HasColumnName("SCALE");
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.compare).HasColumnName("COMPARE").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.value_1).HasColumnName("VALUE_1");
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.value_2).HasColumnName("VALUE_2");
                 // VAR_NAME, like RANK, SUBRULE_TYPE and FORMULA, has no counterpart on the perf
                 // subtype. Below it, the relation ties each counter through MOTHER_UUID to a
                 // required parent and places it in that parent's omegasdkruleonecounters
                 // collection.
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.var_name).HasColumnName("VAR_NAME").HasMaxLength(256);
                 //RELATIONS
                 modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
                     .HasRequired(s => s.parent).WithMany(s => s.omegasdkruleonecounters).HasForeignKey<Guid>(s => s.mother_uuid);

                 // OmegaSDKRulePSTable
                 modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.timeout).HasColumnName("PS_TIMEOUT");
                 // Every script-subtype column contains PS in its name, which keeps it apart from
                 // other subtypes' columns in the shared table. PS_TIMEOUT is optional while
                 // BROKEN_IF_PS_TIMEOUT is required.
                 modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.broken_if_timeout).HasColumnName("BROKEN_IF_PS_TIMEOUT").IsRequired();
                 modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.title).HasColumnName("PS_TITILE").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.hide_script).HasColumnName("HIDE_PS_SCRIPT").IsRequired();
                 // PS_SCRIPT has no length cap, while PS_PRE_SCRIPT on the next line is limited to
                 // 256 characters.
                 modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.script).HasColumnName("PS_SCRIPT").IsMaxLength();
                 modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.pre_script).HasColumnName("PS_PRE_SCRIPT").HasMaxLength(256);

                 // OmegaSDKRulePSParamTable
                 modelBuilder.Entity<OmegaSDKRulePSParamTable>().ToTable("VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM")
                     .HasKey(c => c.uuid);
                 // PRIMARY KEY
                 modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
                 // FK
                 modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
                 // COLUMNS
                 modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256);
                 // Script parameters get the third child table. NAME is capped at 256 characters
                 // and TYPE is required. The relation below ties each parameter through
                 // MOTHER_UUID to a required parent and places it in that parent's
                 // omegasdkrulepsparams collection.
                 modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.type).HasColumnName("TYPE").IsRequired();
                 // At 1024 characters, VALUE is the widest capped column in the three child
                 // tables; COUNTER's FORMULA is uncapped and all the other capped text columns
                 // stop at 256.
                 modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.value).HasColumnName("VALUE").HasMaxLength(1024);
                 //RELATIONS
                 modelBuilder.Entity<OmegaSDKRulePSParamTable>()
                     .HasRequired(s => s.parent).WithMany(s => s.omegasdkrulepsparams).HasForeignKey<Guid>(s => s.mother_uuid);

                 // OmegaSDKRuleLDAPQueryTable
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.container).HasColumnName("LDAP_CONTAINER").HasMaxLength(256);
                 // Every LDAP query column carries the LDAP_ prefix. This keeps properties such as
                 // compare, acceptable_operation or fina from landing on the same columns as the
                 // like-named properties of other subtypes in the shared table.
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.group_name).HasColumnName("LDAP_GROUP_NAME").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.include_nested).HasColumnName("LDAP_INCLUDE_NESTED").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.ignore_past).HasColumnName("LDAP_IGNORE_PAST");
                 // LDAP_IGNORE_PAST is optional, while LDAP_PAST_UNIT and LDAP_QUERY_TYPE are
                 // required.
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.past_unit).HasColumnName("LDAP_PAST_UNIT").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.query_type).HasColumnName("LDAP_QUERY_TYPE").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.param_value_1).HasColumnName("LDAP_PARAM_VALUE_1");
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.param_value_2).HasColumnName("LDAP_PARAM_VALUE_2");
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.compare).HasColumnName("LDAP_COMPARE").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.acceptable_operation).HasColumnName("LDAP_ACCEPTABLE_OPERATION");
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.approaching_limit).HasColumnName("LDAP_APPROACHING_LIMIT");
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.at_limit).HasColumnName("LDAP_AT_LIMIT");
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.exceed_limit).HasColumnName("LDAP_EXCEED_LIMIT");
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.major_overload).HasColumnName("LDAP_MAJOR_OVERLOAD");
                 // LDAP_AD_TYPE is required. The path, class name value and custom filter that
                 // follow are optional text capped at 256 characters, with LDAP_APPEND_TO_AD_PATH
                 // and LDAP_MATCH_ALL_NODES required between them.
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.ad_type).HasColumnName("LDAP_AD_TYPE").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.ad_path).HasColumnName("LDAP_AD_PATH").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.append_to_ad_path).HasColumnName("LDAP_APPEND_TO_AD_PATH").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.class_name_value).HasColumnName("LDAP_CLASS_NAME_VALUE").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.custom_filter).HasColumnName("LDAP_CUSTOM_FILTER").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.match_all_nodes).HasColumnName("LDAP_MATCH_ALL_NODES").IsRequired();
                 // The attribute tests come in two parallel sets, _1 and _2. Each set has a name,
                 // a compare, two values, a text value and two match options. In each set COMPARE,
                 // VALUE_1 and both match options are required, while VALUE_2 is optional, and
                 // LDAP_ADDITIONAL_LOGIC between the sets is optional.
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_name_1).HasColumnName("LDAP_ATTR_NAME_1").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.compare_1).HasColumnName("LDAP_COMPARE_1").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_1_value_1).HasColumnName("LDAP_ATTR_1_VALUE_1").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_1_value_2).HasColumnName("LDAP_ATTR_1_VALUE_2");
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_1_value).HasColumnName("LDAP_ATTR_1_VALUE").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_1_match_case).HasColumnName("LDAP_ATTR_1_MATCH_CASE").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_1_match_whole_word).HasColumnName("LDAP_ATTR_1_MATCH_WHOLE_WORD").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.additional_logic).HasColumnName("LDAP_ADDITIONAL_LOGIC");
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_name_2).HasColumnName("LDAP_ATTR_NAME_2").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.compare_2).HasColumnName("LDAP_COMPARE_2").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_2_value_1).HasColumnName("LDAP_ATTR_2_VALUE_1").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_2_value_2).HasColumnName("LDAP_ATTR_2_VALUE_2");
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_2_value).HasColumnName("LDAP_ATTR_2_VALUE").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_2_match_case).HasColumnName("LDAP_ATTR_2_MATCH_CASE").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_2_match_whole_word).HasColumnName("LDAP_ATTR_2_MATCH_WHOLE_WORD").IsRequired();
                 // LDAP_ATTR_MULVAL, LDAP_SAVE_PRD_ONLY and LDAP_FINA close the LDAP query
                 // subtype, and all three are required.
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.attr_mulval).HasColumnName("LDAP_ATTR_MULVAL").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.save_prd_only).HasColumnName("LDAP_SAVE_PRD_ONLY").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleLDAPQueryTable>().Property(c => c.fina).HasColumnName("LDAP_FINA").IsRequired();

                 // OmegaSDKRuleDNSTable
                 modelBuilder.Entity<OmegaSDKRuleDNSTable>().Property(c => c.object_name).HasColumnName("DNS_OBJECT_NAME").HasMaxLength(256);
                 // DNS columns follow the same scheme with a DNS_ prefix. The object name is
                 // optional text up to 256 characters, the object type, response-time test and
                 // SAVE_PRD_ONLY are required, and the five level columns after them are optional.
                 modelBuilder.Entity<OmegaSDKRuleDNSTable>().Property(c => c.object_type).HasColumnName("DNS_OBJECT_TYPE").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleDNSTable>().Property(c => c.test_response_time).HasColumnName("DNS_TEST_RESPONSE_TIME").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleDNSTable>().Property(c => c.save_prd_only).HasColumnName("DNS_SAVE_PRD_ONLY").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleDNSTable>().Property(c => c.acceptable_operation).HasColumnName("DNS_ACCEPTABLE_OPERATION");
                 modelBuilder.Entity<OmegaSDKRuleDNSTable>().Property(c => c.approaching_limit).HasColumnName("DNS_APPROACHING_LIMIT");
                 modelBuilder.Entity<OmegaSDKRuleDNSTable>().Property(c => c.at_limit).HasColumnName("DNS_AT_LIMIT");
                 modelBuilder.Entity<OmegaSDKRuleDNSTable>().Property(c => c.exceed_limit).HasColumnName("DNS_EXCEED_LIMIT");
                 modelBuilder.Entity<OmegaSDKRuleDNSTable>().Property(c => c.major_overload).HasColumnName("DNS_MAJOR_OVERLOAD");

                 // OmegaSDKRuleActiveDirectoryTable
                 modelBuilder.Entity<OmegaSDKRuleActiveDirectoryTable>().Property(c => c.logon_user).HasColumnName("ACTIVE_DIRECTORY_LOGON_USER").HasMaxLength(256);
                 modelBuilder.Entity<OmegaSDKRuleActiveDirectoryTable>().Property(c => c.password).HasColumnName("ACTIVE_DIRECTORY_PASSWORD").HasMaxLength(256);
                 // Active Directory columns use the ACTIVE_DIRECTORY_ prefix. Past the two
                 // 256-character text columns above, they mirror the DNS subtype:
                 // TEST_RESPONSE_TIME and SAVE_PRD_ONLY are required, then come the five optional
                 // level columns.
                 modelBuilder.Entity<OmegaSDKRuleActiveDirectoryTable>().Property(c => c.test_response_time).HasColumnName("ACTIVE_DIRECTORY_TEST_RESPONSE_TIME").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleActiveDirectoryTable>().Property(c => c.save_prd_only).HasColumnName("ACTIVE_DIRECTORY_SAVE_PRD_ONLY").IsRequired();
                 modelBuilder.Entity<OmegaSDKRuleActiveDirectoryTable>().Property(c => c.acceptable_operation).HasColumnName("ACTIVE_DIRECTORY_ACCEPTABLE_OPERATION");
                 modelBuilder.Entity<OmegaSDKRuleActiveDirectoryTable>().Property(c => c.approaching_limit).HasColumnName("ACTIVE_DIRECTORY_APPROACHING_LIMIT");
                 modelBuilder.Entity<OmegaSDKRuleActiveDirectoryTable>().Property(c => c.at_limit).HasColumnName("ACTIVE_DIRECTORY_AT_LIMIT");
                 modelBuilder.Entity<OmegaSDKRuleActiveDirectoryTable>().Property(c => c.exceed_limit).HasColumnName("ACTIVE_DIRECTORY_EXCEED_LIMIT");
                 // This is the last explicit mapping. A property added to any of these types
                 // without its own line falls back to EF's naming convention, and with the
                 // initializer off, a column under that name must already exist in the table.
                 modelBuilder.Entity<OmegaSDKRuleActiveDirectoryTable>().Property(c => c.major_overload).HasColumnName("ACTIVE_DIRECTORY_MAJOR_OVERLOAD");
        }// END OF OnModelCreating
    }
}
