/*
 * Maps the rule tables onto an Entity Framework 6 model for the context that the attribute ties to
 * the SQL Server Compact configuration. The constructor passes its arguments to the base context
 * and turns off database initialization, so the schema has to exist already. When EF builds the
 * model it calls OnModelCreating, which runs the base mappings first and then the static
 * MapWebDefenderRules. That method puts twenty-two rule subtypes into one shared table, told apart
 * by a discriminator column. It also maps three child tables, each linked to its parent rule by a
 * foreign key. Because it reads nothing but the builder it is given, another context can call it
 * and get the same tables.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using ObmeTo.Models;
using RalriTor;

namespace IxmeBex
{
    /// <summary>
    /// EF6 uses a single DbConfiguration per application domain, and this attribute names the one
    /// to load when this context type is first used; if a different configuration is already active
    /// in the same domain, EF throws rather than mixing them.
    /// </summary>
    [DbConfigurationType(typeof(SqlServerCeDbConfiguration))]
    public class ObmeToContext : ObmeTo.ObmeToContext
    {
        /// <summary>
        /// Forwards both arguments unchanged to the base context of the same simple name in the
        /// ObmeTo namespace; this class adds only the initializer setting and the extra mappings.
        /// </summary>
        public ObmeToContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // Inside this namespace the type argument resolves to this derived context, not the
            // base. A null initializer stops EF from creating, dropping or checking the database
            // against the model. Every table and column named below must therefore already exist
            // with the exact name; a missing one only shows up as a runtime SQL error on the first
            // query that touches it. The setting is static per context type, so repeating it on
            // each construction changes nothing after the first time.
            Database.SetInitializer<ObmeToContext>(null);
        }

        /// <summary>
        /// create column and table mappings
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The base mappings go in first, so the rule mappings added next are layered on top of
            // whatever the base configured rather than replaced by it.
            base.OnModelCreating(modelBuilder);
            // Called last, so a setting here for an entity the base also configures wins, because
            // later fluent calls on the same property overwrite earlier ones.
            MapWebDefenderRules(modelBuilder);
        }

        // The Web Defender rule tables' mapping, which the SQL Server (NorlaNia) and SQLite (RennoRa) contexts apply too.
        public static void MapWebDefenderRules(DbModelBuilder modelBuilder)
        {
            // Table-per-hierarchy: every subtype listed is stored as a row of this one table. EF
            // writes the HasValue string into DISCRIMINATOR on insert and uses it on read to
            // choose the CLR type. For example, a row holding omegasdkruleps comes back as
            // OmegaSDKRulePSTable. Queries for a subtype filter on that string, so renaming a
            // value here hides existing rows stored under the old one. A new subtype needs its own
            // Map call here as well as its own column mappings further down.
            modelBuilder.Entity<OmegaSDKRuleTable>().ToTable("VALNEVO_OMEGA_WEBDEFENDER_RULE").HasKey(c => c.uuid)
                .Map<OmegaSDKRuleServiceTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleservice"))
                .Map<OmegaSDKRulePerfTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleperf"))
                .Map<OmegaSDKRuleWebsiteAvailabilityTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulewebsiteavailability"))
                .Map<OmegaSDKRuleWebsiteResponseTimeTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulewebsiteresponsetime"))
                .Map<OmegaSDKRuleWebsiteReliabilityTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulewebsitereliability"))
                .Map<OmegaSDKRuleEmailPerformanceTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleemailperformance"))
                .Map<OmegaSDKRuleFTPSiteTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleftpsite"))
                .Map<OmegaSDKRuleWebSessionTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulewebsession"))
                .Map<OmegaSDKRulePSTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleps"))
                .Map<OmegaSDKRuleIISWebsiteAvailabilityTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiiswebsiteavailability"))
                .Map<OmegaSDKRuleIISWebsiteResponseTimeTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiiswebsiteresponsetime"))
                .Map<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiiswebsiteerrorcodecheck"))
                .Map<OmegaSDKRuleIISApplicationPoolAvailabilityTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiisapplicationpoolavailability"))
                .Map<OmegaSDKRuleIISWorkerProcessCPUUsageTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiisworkerprocesscpuusage"))
                .Map<OmegaSDKRuleIISWorkerProcessCountTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiisworkerprocesscount"))
                .Map<OmegaSDKRuleIISWorkerProcessStatusTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleiisworkerprocessstatus"))
                .Map<OmegaSDKRuleServerUptimeTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleserveruptime"))
                .Map<OmegaSDKRuleIdleWorkersTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleidleworkers"))
                .Map<OmegaSDKRuleBusyWorkersTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulebusyworkers"))
                .Map<OmegaSDKRuleTotalAccessTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruletotalaccess"))
                .Map<OmegaSDKRuleRequestPerSecondTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulerequestpersecond"))
                .Map<OmegaSDKRuleBytesPerSecondTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulebytespersecond"));
            // UUID is the key shared by the whole hierarchy. With DatabaseGeneratedOption.None the
            // database never supplies it, so the caller must assign a distinct uuid before adding
            // an entity. Two tracked entities with the same uuid make SaveChanges fail.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // The record_header members are properties of a nested type, flattened into columns of
            // the same row. The datetime store type on SQL Server and SQL Server Compact starts at
            // 1753, so a DateTime left at its default year-1 value would not save.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            // The create and modify user, machine and domain columns share the same 256-character
            // cap.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").HasMaxLength(256);
            // A length of 32 matches an MD5 digest written as hexadecimal, since 16 bytes take two
            // characters each.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").HasMaxLength(32);
            // IsRowVersion makes this a store-generated concurrency token. EF adds the original
            // value to the WHERE clause of every UPDATE and DELETE on the row. If no row matches
            // because another writer changed it first, EF throws DbUpdateConcurrencyException
            // instead of overwriting that change.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION").IsRowVersion();
            // NAME is NOT NULL and capped at 256 characters. It is also the column that the unique
            // IX_NAME index below is declared on.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.name).HasColumnName("NAME").IsRequired().HasMaxLength(256);
            // RULE_TYPE is an ordinary required column that the code sets itself. EF fills
            // DISCRIMINATOR on its own from the CLR type, and nothing in this mapping keeps the
            // two values consistent.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.rule_type).HasColumnName("RULE_TYPE").IsRequired();
            // Properties mapped without IsRequired stay nullable in the model whenever their CLR
            // type allows null, as with the access columns here.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.group_access).HasColumnName("GROUP_ACCESS");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.other_access).HasColumnName("OTHER_ACCESS");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.bundled).HasColumnName("BUNDLED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.no_raise_event).HasColumnName("NO_RAISE_EVENT").IsRequired();
            // IsMaxLength leaves the column without a length cap, which suits free-form text such
            // as the description and the runbook.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.description).HasColumnName("DESCRIPTION").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.rule_category).HasColumnName("RULE_CATEGORY").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.subcategory).HasColumnName("SUBCATEGORY").HasMaxLength(256);
            // FOLDER_PATH is the only column on the base rule capped at 512 rather than 256.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.folderPath).HasColumnName("FOLDER_PATH").HasMaxLength(512);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.console_comment).HasColumnName("CONSOLE_COMMENT").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.save_to_apu).HasColumnName("SAVE_TO_APU").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.data_store).HasColumnName("DATA_STORE").HasMaxLength(256);
            // LOGEACH is required, while its companion LOGEACH_AFTER may be left empty.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.logeach).HasColumnName("LOGEACH").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.logeach_after).HasColumnName("LOGEACH_AFTER");
            // The same pattern repeats here: CHECK_OCCURRENCE is required, while OCCURRENCE,
            // RESET_AFTER and IGNORE_SAME_EVENT_LOOKBACK are optional.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.check_occurrence).HasColumnName("CHECK_OCCURRENCE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.occurrence).HasColumnName("OCCURRENCE");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.reset_after).HasColumnName("RESET_AFTER");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.ignore_same_event_lookback).HasColumnName("IGNORE_SAME_EVENT_LOOKBACK");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.url).HasColumnName("URL").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.runbook).HasColumnName("RUNBOOK").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.application).HasColumnName("APPLICATION").HasMaxLength(256);
            // Declares a unique index named IX_NAME over NAME, so two rules of any subtype can't
            // share a name in the one table. The HasIndex overload with IndexOptions comes from an
            // imported extension, not from the core EF6 fluent API.
            modelBuilder.Entity<OmegaSDKRuleTable>().HasIndex("IX_NAME", IndexOptions.Unique, e => e.Property(x => x.name));
            // From here on, the subtype properties are columns of the same shared table. Every
            // column name must be unique across all twenty-two subtypes, even where two subtypes
            // have a property of the same name.
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.stalled).HasColumnName("STALLED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.installed).HasColumnName("INSTALLED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.not_installed).HasColumnName("NOT_INSTALLED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.running).HasColumnName("RUNNING").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.stopped).HasColumnName("STOPPED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.paused).HasColumnName("PAUSED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.start_pending).HasColumnName("START_PENDING").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.stop_pending).HasColumnName("STOP_PENDING").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.continue_pending).HasColumnName("CONTINUE_PENDING").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.pause_pending).HasColumnName("PAUSE_PENDING").IsRequired();
            // The method property of OmegaSDKRulePerfTable is mapped to PERF_DATA_METHOD. Because
            // of that, this one needs the SERVICE_ prefix so that both can live in the one table
            // without clashing.
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.method).HasColumnName("SERVICE_METHOD").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.action).HasColumnName("ACTION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.fire_even_corrected).HasColumnName("FIRE_EVEN_CORRECTED").IsRequired();
            // fire_individual and fina also exist on the performance subtype. They get SERVICE_
            // prefixes here and PERF_DATA_ prefixes there for the same reason.
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.fire_individual).HasColumnName("SERVICE_FIRE_INDIVIDUAL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.fina).HasColumnName("SERVICE_FINA").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.ignore_disabled).HasColumnName("IGNORE_DISABLED").IsRequired();
            // The per-service entries live in a separate table, so their column names only have to
            // be unique within that table.
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().ToTable("VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE").HasKey(c => c.uuid);
            // As with the rule key, the child's UUID is assigned by the caller, never by the
            // database.
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // MOTHER_UUID holds the UUID of the owning rule row. It is the foreign key configured
            // at the end of this block.
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.display_name).HasColumnName("DISPLAY_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.service_name).HasColumnName("SERVICE_NAME").HasMaxLength(256);
            // USE_REGEXP and USE_MACRO are required flags on each service entry.
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.use_regexp).HasColumnName("USE_REGEXP").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.use_macro).HasColumnName("USE_MACRO").IsRequired();
            // A one-to-many link: each service entry has exactly one required parent, reached
            // through parent, and the parent lists its entries in omegasdkruleoneservices. Because
            // the relationship is required, saving an entry whose MOTHER_UUID matches no rule
            // fails.
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkruleoneservices).HasForeignKey(s => s.mother_uuid);
            // The performance subtype's columns sit in the shared rule table alongside those of
            // every other subtype.
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.rule_option).HasColumnName("RULE_OPTION").IsRequired();
            // The property is called method, like the service subtype's, so it gets the distinct
            // column name PERF_DATA_METHOD.
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.method).HasColumnName("PERF_DATA_METHOD").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.perf_object).HasColumnName("PERF_OBJECT").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.perf_counter).HasColumnName("PERF_COUNTER").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.perf_instance_include).HasColumnName("PERF_INSTANCE_INCLUDE").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.perf_instance).HasColumnName("PERF_INSTANCE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.instance_use_regexp).HasColumnName("INSTANCE_USE_REGEXP").IsRequired();
            // ALGORITHM, CALCULATION and COMPARE are required, while DELTA_INTERVAL and SCALE may
            // be absent.
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.algorithm).HasColumnName("ALGORITHM").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.calculation).HasColumnName("CALCULATION").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.delta_interval).HasColumnName("DELTA_INTERVAL");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.scale).HasColumnName("SCALE");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.compare).HasColumnName("COMPARE").IsRequired();
            // The two comparison operands VALUE_1 and VALUE_2 are both optional columns.
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.value_1).HasColumnName("VALUE_1");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.value_2).HasColumnName("VALUE_2");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.acceptable_operation).HasColumnName("ACCEPTABLE_OPERATION");
            // The five level columns from ACCEPTABLE_OPERATION to MAJOR_OVERLOAD are all optional,
            // like CONTINUE_CHECK and SUBRULE_LOGIC after them.
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.approaching_limit).HasColumnName("APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.at_limit).HasColumnName("AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.exceed_limit).HasColumnName("EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.major_overload).HasColumnName("MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.continue_check).HasColumnName("CONTINUE_CHECK");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.subrule_logic).HasColumnName("SUBRULE_LOGIC");
            // PERF_DATA_ prefixes keep these apart from the service subtype's
            // SERVICE_FIRE_INDIVIDUAL and SERVICE_FINA in the shared table.
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.fire_individual).HasColumnName("PERF_DATA_FIRE_INDIVIDUAL").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.fina).HasColumnName("PERF_DATA_FINA").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.match_instance).HasColumnName("MATCH_INSTANCE").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.save_prd_only).HasColumnName("SAVE_PRD_ONLY").IsRequired();
            // The volume label condition and value are optional. The two match flags that follow
            // are required.
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.volume_label_condition).HasColumnName("VOLUME_LABEL_CONDITION");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.volume_label_value).HasColumnName("VOLUME_LABEL_VALUE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.volume_label_match_case).HasColumnName("VOLUME_LABEL_MATCH_CASE").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.volume_label_match_whole_word).HasColumnName("VOLUME_LABEL_MATCH_WHOLE_WORD").IsRequired();
            // The counter entries get their own table. That is why they can reuse names such as
            // PERF_OBJECT, ALGORITHM and VALUE_1 that the performance subtype also uses in the
            // shared rule table.
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().ToTable("VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_COUNTER").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            // RANK and SUBRULE_TYPE are required on every counter entry.
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.rank).HasColumnName("RANK").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.subrule_type).HasColumnName("SUBRULE_TYPE").IsRequired();
            // FORMULA has no length cap, unlike the 256-character object, counter and instance
            // columns after it.
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.formula).HasColumnName("FORMULA").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.perf_object).HasColumnName("PERF_OBJECT").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.perf_counter).HasColumnName("PERF_COUNTER").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.perf_instance_include).HasColumnName("PERF_INSTANCE_INCLUDE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.perf_instance).HasColumnName("PERF_INSTANCE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.instance_use_regexp).HasColumnName("INSTANCE_USE_REGEXP").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.algorithm).HasColumnName("ALGORITHM").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.calculation).HasColumnName("CALCULATION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.delta_interval).HasColumnName("DELTA_INTERVAL");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.scale).HasColumnName("SCALE");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.compare).HasColumnName("COMPARE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.value_1).HasColumnName("VALUE_1");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.value_2).HasColumnName("VALUE_2");
            // VAR_NAME is optional and capped at 256 characters.
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.var_name).HasColumnName("VAR_NAME").HasMaxLength(256);
            // Same required one-to-many pattern as the service entries: MOTHER_UUID points at the
            // owning rule, and the rule lists its counters in omegasdkruleonecounters.
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkruleonecounters).HasForeignKey(s => s.mother_uuid);
            // A WA_ prefix separates this subtype's error flag from the identically purposed flags
            // of the other subtypes, all of which share the table.
            modelBuilder.Entity<OmegaSDKRuleWebsiteAvailabilityTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("WA_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            // Every column of this subtype starts with WRT_. That keeps its low, medium and
            // critical apart from the same-named properties of the IIS and server subtypes below.
            modelBuilder.Entity<OmegaSDKRuleWebsiteResponseTimeTable>().Property(c => c.BreakRuleWhenAnyErrorOccurred).HasColumnName("WRT_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            // The three threshold columns are optional here and in every later subtype that maps
            // them.
            modelBuilder.Entity<OmegaSDKRuleWebsiteResponseTimeTable>().Property(c => c.low).HasColumnName("WRT_LOW");
            modelBuilder.Entity<OmegaSDKRuleWebsiteResponseTimeTable>().Property(c => c.medium).HasColumnName("WRT_MEDIUM");
            modelBuilder.Entity<OmegaSDKRuleWebsiteResponseTimeTable>().Property(c => c.critical).HasColumnName("WRT_CRITICAL");
            modelBuilder.Entity<OmegaSDKRuleWebsiteResponseTimeTable>().Property(c => c.IgnoreBaseURL).HasColumnName("WRT_IGNOREBASEURL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleWebsiteResponseTimeTable>().Property(c => c.SavePredictorOnly).HasColumnName("WRT_SAVEPREDICTORONLY").IsRequired();
            // The additional-URL list and the filter are both stored without a length cap.
            modelBuilder.Entity<OmegaSDKRuleWebsiteResponseTimeTable>().Property(c => c.AdditionalURLs).HasColumnName("WRT_ADDITIONALURLS").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleWebsiteResponseTimeTable>().Property(c => c.Filter).HasColumnName("WRT_FILTER").IsMaxLength();
            // The WR_ columns hold this subtype's error flag, its page and level limits, its link
            // options and an uncapped exclude list.
            modelBuilder.Entity<OmegaSDKRuleWebsiteReliabilityTable>().Property(c => c.BreakRuleWhenAnyErrorOccurred).HasColumnName("WR_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleWebsiteReliabilityTable>().Property(c => c.MaxPages).HasColumnName("WR_MAXPAGES");
            modelBuilder.Entity<OmegaSDKRuleWebsiteReliabilityTable>().Property(c => c.CheckOffsiteLinks).HasColumnName("WR_CHECKOFFSITELINKS").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleWebsiteReliabilityTable>().Property(c => c.CancelIfBrokenLinksFound).HasColumnName("WR_CANCELIFBROKENLINKSFOUND").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleWebsiteReliabilityTable>().Property(c => c.ExcludeURLs).HasColumnName("WR_EXCLUDEURLS").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleWebsiteReliabilityTable>().Property(c => c.MaxLevels).HasColumnName("WR_MAXLEVELS");
            // ERTT_ marks this subtype's columns. Subject and attachment are capped at 1024
            // characters, while the message body has no cap.
            modelBuilder.Entity<OmegaSDKRuleEmailPerformanceTable>().Property(c => c.BreakRuleWhenAnyErrorOccurred).HasColumnName("ERTT_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleEmailPerformanceTable>().Property(c => c.EmailSubject).HasColumnName("ERTT_EMAILSUBJECT").HasMaxLength(1024);
            modelBuilder.Entity<OmegaSDKRuleEmailPerformanceTable>().Property(c => c.EmailAttachment).HasColumnName("ERTT_EMAILATTACHMENT").HasMaxLength(1024);
            modelBuilder.Entity<OmegaSDKRuleEmailPerformanceTable>().Property(c => c.EmailMessage).HasColumnName("ERTT_EMAILMESSAGE").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleEmailPerformanceTable>().Property(c => c.IncomingEmailInterval).HasColumnName("ERTT_INCOMINGEMAILINTERVAL");
            modelBuilder.Entity<OmegaSDKRuleEmailPerformanceTable>().Property(c => c.RoundTripAlert).HasColumnName("ERTT_ROUNDTRIPALERT").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleEmailPerformanceTable>().Property(c => c.RoundTripAlertSeconds).HasColumnName("ERTT_ROUNDTRIPALERTSECONDS");
            modelBuilder.Entity<OmegaSDKRuleEmailPerformanceTable>().Property(c => c.RetainMessage).HasColumnName("ERTT_RETAINMESSAGE").IsRequired();
            // FTPS_ marks this subtype's columns. The file list is uncapped and the four check
            // flags are required.
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.BreakRuleWhenAnyErrorOccurred).HasColumnName("FTPS_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.FilesList).HasColumnName("FTPS_FILESLIST").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.CheckFileSize).HasColumnName("FTPS_CHECKFILESIZE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.CheckFileExistence).HasColumnName("FTPS_CHECKFILEEXISTENCE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.TraverseSubDirectories).HasColumnName("FTPS_TRAVERSESUBDIRECTORIES").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.CheckFileTime).HasColumnName("FTPS_CHECKFILETIME").IsRequired();
            // The size and time options, value and unit are all optional columns.
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.CheckFileSizeOption).HasColumnName("FTPS_CHECKFILESIZEOPTION");
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.CheckFileSizeValue).HasColumnName("FTPS_CHECKFILESIZEVALUE");
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.CheckFileSizeUnit).HasColumnName("FTPS_CHECKFILESIZEUNIT");
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.CheckFileTimeOption).HasColumnName("FTPS_CHECKFILETIMEOPTION");
            // DAYS, HOURS and MINUTES are three optional columns, one per unit, not a single
            // duration column.
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.Days).HasColumnName("FTPS_DAYS");
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.Hours).HasColumnName("FTPS_HOURS");
            modelBuilder.Entity<OmegaSDKRuleFTPSiteTable>().Property(c => c.Minutes).HasColumnName("FTPS_MINUTES");
            // RTP_ marks this subtype's columns. The home URL is capped at 256 characters.
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.home_url).HasColumnName("RTP_HOME_URL").HasMaxLength(256);
            // The RTP_RTP, script and parameter columns have no length cap.
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.rtp).HasColumnName("RTP_RTP").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.vbscript).HasColumnName("RTP_VBSCRIPT").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.parameters).HasColumnName("RTP_PARAMETERS").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.disable_new_window).HasColumnName("RTP_DISABLE_NEW_WINDOW").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.re_run_script).HasColumnName("RTP_RE_RUN_SCRIPT").IsRequired();
            // The web-session timeout becomes RTP_TIMEOUT, which is required, while the PowerShell
            // subtype's timeout becomes the optional PS_TIMEOUT, so the two properties never share
            // a column.
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.timeout).HasColumnName("RTP_TIMEOUT").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.no_external_url).HasColumnName("RTP_NO_EXTERNAL_URL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.slow_mo).HasColumnName("RTP_SLOW_MO");
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.headless_off).HasColumnName("RTP_HEADLESS_OFF").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.incognito).HasColumnName("RTP_INCOGNITO").IsRequired();
            // The viewport column is capped at 16 characters, the shortest limit in this mapping.
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.viewport).HasColumnName("RTP_VIEWPORT").HasMaxLength(16);
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.extra_arguments).HasColumnName("RTP_EXTRA_ARGUMENTS").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.ping_first).HasColumnName("RTP_PING_FIRST").IsRequired();
            // The page, session, ping, hop and DNS limits are all optional columns.
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.page_time_limit).HasColumnName("RTP_PAGE_TIME_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.rtp_time_limit).HasColumnName("RTP_RTP_TIME_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.ping_limit).HasColumnName("RTP_PING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.hop_limit).HasColumnName("RTP_HOP_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.dns_limit).HasColumnName("RTP_DNS_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.page_errors).HasColumnName("RTP_PAGE_ERRORS").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.exclude_urls).HasColumnName("RTP_EXCLUDE_URLS").IsMaxLength();
            // The four flags from RTP_ATTACH_SESSION_LOG to RTP_IGNORE_POPUP_ERRORS are required.
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.attach_session_log).HasColumnName("RTP_ATTACH_SESSION_LOG").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.ignore_external_errors).HasColumnName("RTP_IGNORE_EXTERNAL_ERRORS").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.ignore_exception_errors).HasColumnName("RTP_IGNORE_EXCEPTION_ERRORS").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleWebSessionTable>().Property(c => c.ignore_popup_errors).HasColumnName("RTP_IGNORE_POPUP_ERRORS").IsRequired();
            // The script subtype uses names such as PS_TIMEOUT, BROKEN_IF_PS_TIMEOUT and
            // HIDE_PS_SCRIPT rather than a single prefix. They are still unique within the shared
            // table.
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.timeout).HasColumnName("PS_TIMEOUT");
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.broken_if_timeout).HasColumnName("BROKEN_IF_PS_TIMEOUT").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.title).HasColumnName("PS_TITILE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.hide_script).HasColumnName("HIDE_PS_SCRIPT").IsRequired();
            // The main script is uncapped, while the pre-script is limited to 256 characters.
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.script).HasColumnName("PS_SCRIPT").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.pre_script).HasColumnName("PS_PRE_SCRIPT").HasMaxLength(256);
            // Script parameters get their own child table keyed by a caller-assigned UUID.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().ToTable("VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256);
            // TYPE is required on every parameter, while NAME and VALUE may be null. VALUE is
            // capped at 1024 characters.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.type).HasColumnName("TYPE").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.value).HasColumnName("VALUE").HasMaxLength(1024);
            // Each parameter belongs to exactly one rule through MOTHER_UUID, and the rule lists
            // its parameters in omegasdkrulepsparams.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkrulepsparams).HasForeignKey(s => s.mother_uuid);
            // The three IIS website subtypes hold the same kinds of values, so each needs its own
            // long column prefix to stay unique in the shared table.
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteAvailabilityTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_IWS_WS_AVAILABILITY_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteAvailabilityTable>().Property(c => c.WebsiteName).HasColumnName("ASU_IWS_WS_AVAILABILITY_WEBSITENAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteAvailabilityTable>().Property(c => c.ExcludeWebsite).HasColumnName("ASU_IWS_WS_AVAILABILITY_EXCLUDEWEBSITE").IsRequired();
            // This subtype adds optional low, medium and critical thresholds on top of the website
            // name and exclude flag.
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteResponseTimeTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_IWS_WS_RESPONSE_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteResponseTimeTable>().Property(c => c.WebsiteName).HasColumnName("ASU_IWS_WS_RESPONSE_WEBSITENAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteResponseTimeTable>().Property(c => c.ExcludeWebsite).HasColumnName("ASU_IWS_WS_RESPONSE_EXCLUDEWEBSITE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteResponseTimeTable>().Property(c => c.low).HasColumnName("ASU_IWS_WS_RESPONSE_LOW");
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteResponseTimeTable>().Property(c => c.medium).HasColumnName("ASU_IWS_WS_RESPONSE_MEDIUM");
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteResponseTimeTable>().Property(c => c.critical).HasColumnName("ASU_IWS_WS_RESPONSE_CRITICAL");
            // The error-code check adds a required ERRORCODE column to the website name and
            // exclude flag.
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_IWS_WS_ERROR_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>().Property(c => c.WebsiteName).HasColumnName("ASU_IWS_WS_ERROR_WEBSITENAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>().Property(c => c.ExcludeWebsite).HasColumnName("ASU_IWS_WS_ERROR_EXCLUDEWEBSITE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>().Property(c => c.ErrorCode).HasColumnName("ASU_IWS_WS_ERROR_ERRORCODE").IsRequired();
            // The application-pool subtypes store a pool name and a required exclude flag instead
            // of a website name.
            modelBuilder.Entity<OmegaSDKRuleIISApplicationPoolAvailabilityTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_IWS_APP_POOL_AVAILABILITY_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISApplicationPoolAvailabilityTable>().Property(c => c.AppPoolName).HasColumnName("ASU_IWS_APP_POOL_AVAILABILITY_APPPOOLNAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleIISApplicationPoolAvailabilityTable>().Property(c => c.ExcludeAppPool).HasColumnName("ASU_IWS_APP_POOL_AVAILABILITY_EXCLUDEAPPPOOL").IsRequired();
            // The CPU usage subtype combines the pool name and exclude flag with optional low,
            // medium and critical thresholds.
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessCPUUsageTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_IWS_WRK_PROCESS_CPU_USAGE_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessCPUUsageTable>().Property(c => c.AppPoolName).HasColumnName("ASU_IWS_WRK_PROCESS_CPU_USAGE_APPPOOLNAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessCPUUsageTable>().Property(c => c.ExcludeAppPool).HasColumnName("ASU_IWS_WRK_PROCESS_CPU_USAGE_EXCLUDEAPPPOOL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessCPUUsageTable>().Property(c => c.low).HasColumnName("ASU_IWS_WRK_PROCESS_CPU_USAGE_LOW");
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessCPUUsageTable>().Property(c => c.medium).HasColumnName("ASU_IWS_WRK_PROCESS_CPU_USAGE_MEDIUM");
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessCPUUsageTable>().Property(c => c.critical).HasColumnName("ASU_IWS_WRK_PROCESS_CPU_USAGE_CRITICAL");
            // The worker-count subtype maps only the error flag and the three thresholds.
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessCountTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_IWS_WRK_PROCESS_COUNT_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessCountTable>().Property(c => c.low).HasColumnName("ASU_IWS_WRK_PROCESS_COUNT_LOW");
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessCountTable>().Property(c => c.medium).HasColumnName("ASU_IWS_WRK_PROCESS_COUNT_MEDIUM");
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessCountTable>().Property(c => c.critical).HasColumnName("ASU_IWS_WRK_PROCESS_COUNT_CRITICAL");
            // The status subtype has one required flag per worker state checked: running,
            // starting, stopping and unknown.
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessStatusTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_IWS_WRK_PROCESS_STATUS_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessStatusTable>().Property(c => c.AppPoolName).HasColumnName("ASU_IWS_WRK_PROCESS_STATUS_APPPOOLNAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessStatusTable>().Property(c => c.ExcludeAppPool).HasColumnName("ASU_IWS_WRK_PROCESS_STATUS_EXCLUDEAPPPOOL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessStatusTable>().Property(c => c.CheckRunning).HasColumnName("ASU_IWS_WRK_PROCESS_STATUS_CHECKRUNNING").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessStatusTable>().Property(c => c.CheckStarting).HasColumnName("ASU_IWS_WRK_PROCESS_STATUS_CHECKSTARTING").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessStatusTable>().Property(c => c.CheckStopping).HasColumnName("ASU_IWS_WRK_PROCESS_STATUS_CHECKSTOPPING").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIISWorkerProcessStatusTable>().Property(c => c.CheckUnknown).HasColumnName("ASU_IWS_WRK_PROCESS_STATUS_CHECKUNKNOWN").IsRequired();
            // The uptime subtype maps an error flag and three optional thresholds, the same shape
            // as the four subtypes after it, each under its own prefix.
            modelBuilder.Entity<OmegaSDKRuleServerUptimeTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_AWS_UPTIME_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleServerUptimeTable>().Property(c => c.low).HasColumnName("ASU_AWS_UPTIME_LOW");
            modelBuilder.Entity<OmegaSDKRuleServerUptimeTable>().Property(c => c.medium).HasColumnName("ASU_AWS_UPTIME_MEDIUM");
            modelBuilder.Entity<OmegaSDKRuleServerUptimeTable>().Property(c => c.critical).HasColumnName("ASU_AWS_UPTIME_CRITICAL");
            // The idle-worker thresholds are kept apart from the busy-worker ones only by their
            // column prefixes.
            modelBuilder.Entity<OmegaSDKRuleIdleWorkersTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_AWS_COUNT_IDLE_WORKERS_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleIdleWorkersTable>().Property(c => c.low).HasColumnName("ASU_AWS_COUNT_IDLE_WORKERS_LOW");
            modelBuilder.Entity<OmegaSDKRuleIdleWorkersTable>().Property(c => c.medium).HasColumnName("ASU_AWS_COUNT_IDLE_WORKERS_MEDIUM");
            modelBuilder.Entity<OmegaSDKRuleIdleWorkersTable>().Property(c => c.critical).HasColumnName("ASU_AWS_COUNT_IDLE_WORKERS_CRITICAL");
            // The busy-worker columns use the same shape under their own prefix.
            modelBuilder.Entity<OmegaSDKRuleBusyWorkersTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_AWS_COUNT_BUSY_WORKERS_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleBusyWorkersTable>().Property(c => c.low).HasColumnName("ASU_AWS_COUNT_BUSY_WORKERS_LOW");
            modelBuilder.Entity<OmegaSDKRuleBusyWorkersTable>().Property(c => c.medium).HasColumnName("ASU_AWS_COUNT_BUSY_WORKERS_MEDIUM");
            modelBuilder.Entity<OmegaSDKRuleBusyWorkersTable>().Property(c => c.critical).HasColumnName("ASU_AWS_COUNT_BUSY_WORKERS_CRITICAL");
            // The total-access columns follow the same pattern.
            modelBuilder.Entity<OmegaSDKRuleTotalAccessTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_AWS_TOTAL_ACCESS_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTotalAccessTable>().Property(c => c.low).HasColumnName("ASU_AWS_TOTAL_ACCESS_LOW");
            modelBuilder.Entity<OmegaSDKRuleTotalAccessTable>().Property(c => c.medium).HasColumnName("ASU_AWS_TOTAL_ACCESS_MEDIUM");
            modelBuilder.Entity<OmegaSDKRuleTotalAccessTable>().Property(c => c.critical).HasColumnName("ASU_AWS_TOTAL_ACCESS_CRITICAL");
            // The requests-per-second columns follow the same pattern.
            modelBuilder.Entity<OmegaSDKRuleRequestPerSecondTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_AWS_REQUEST_PER_SECOND_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleRequestPerSecondTable>().Property(c => c.low).HasColumnName("ASU_AWS_REQUEST_PER_SECOND_LOW");
            modelBuilder.Entity<OmegaSDKRuleRequestPerSecondTable>().Property(c => c.medium).HasColumnName("ASU_AWS_REQUEST_PER_SECOND_MEDIUM");
            modelBuilder.Entity<OmegaSDKRuleRequestPerSecondTable>().Property(c => c.critical).HasColumnName("ASU_AWS_REQUEST_PER_SECOND_CRITICAL");
            // The last subtype in the hierarchy. A subtype added later needs its Map call above
            // and its own uniquely named columns here; a name reused from another subtype would
            // make two properties share one column.
            modelBuilder.Entity<OmegaSDKRuleBytesPerSecondTable>().Property(c => c.BreakRuleWhenAnyErroroccurred).HasColumnName("ASU_AWS_BYTES_PER_SECOND_BREAKRULEWHENANYERROROCCURRED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleBytesPerSecondTable>().Property(c => c.low).HasColumnName("ASU_AWS_BYTES_PER_SECOND_LOW");
            modelBuilder.Entity<OmegaSDKRuleBytesPerSecondTable>().Property(c => c.medium).HasColumnName("ASU_AWS_BYTES_PER_SECOND_MEDIUM");
            modelBuilder.Entity<OmegaSDKRuleBytesPerSecondTable>().Property(c => c.critical).HasColumnName("ASU_AWS_BYTES_PER_SECOND_CRITICAL");
        }
    }
}
