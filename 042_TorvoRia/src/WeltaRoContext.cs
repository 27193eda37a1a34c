/*
 * Maps a family of monitoring-rule entities onto database tables for an Entity Framework 6
 * context. The constructor passes the connection string and log flag to the base context and turns
 * off database initialization, so the tables must already exist. When EF builds the model it calls
 * OnModelCreating, which lets the base context configure its entities first and then runs MapRules
 * on the same builder. MapRules stores every rule subtype listed in its Map chain in one shared
 * table, told apart by a DISCRIMINATOR column, and gives each subtype's properties their own
 * prefixed columns in that table. Three child collections go to separate tables that point back to
 * their rule through MOTHER_UUID.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using RalriTor;

namespace TorvoRia
{

    
    /// <summary>
    /// EF reads this attribute to find the DbConfiguration for the context, resolving the
    /// assembly-qualified type name from the string at run time. If the type cannot be loaded, the
    /// first use of the context fails. EF allows only one DbConfiguration per app domain, so other
    /// contexts used in the same process must agree with this choice.
    /// </summary>
    [DbConfigurationType("RalriTor.SqliteDbConfiguration, RalriTor")]
    public class WeltaRoContext : WeltaRo.WeltaRoContext
    {
        /// <summary>
        /// All connection handling and the meaning of bLog are left to the base context. This
        /// constructor adds only the initializer change, so any instance of this type runs with
        /// initialization disabled.
        /// </summary>
        public WeltaRoContext(string connectionString, bool bLog) : base(connectionString, bLog) 
        {
            // Inside this class, WeltaRoContext resolves to this derived type, so initialization
            // is disabled for it and not for the base type. The setting is static and per type, so
            // it covers every instance, not only this one. With a null initializer, EF neither
            // creates, migrates nor checks the schema. A missing table or column only shows up
            // when a query or save reaches it.
            Database.SetInitializer<WeltaRoContext>(null);
        }

        /// <summary>
        /// The base mapping runs first and MapRules second. Fluent calls build up settings, and
        /// when both configure the same setting, the later call wins. EF normally builds the model
        /// once per context type and caches it, so this runs on first use and not for every
        /// instance.
        /// </summary>
        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder) { base.OnModelCreating(modelBuilder); MapRules(modelBuilder); }

        // The mapping of the Exchange rule tables, shared with the SQL Server (SolviVex) and SQL Server Compact (DraviTra) contexts.
        public static void MapRules(System.Data.Entity.DbModelBuilder modelBuilder)
        {

            // This chain is table-per-hierarchy mapping. The base rule type and each subtype in
            // the Map chain share the VALNEVO_OMEGA_EXCHANGE_RULE table, keyed by uuid. Each Map
            // call tells EF which DISCRIMINATOR string marks a row as that subtype. EF writes the
            // string on insert and reads it to decide which CLR type to materialize, so no CLR
            // property backs the column. Adding a new rule subtype means adding another Map call
            // with its own distinct string.
            modelBuilder.Entity<OmegaSDKRuleTable>().ToTable("VALNEVO_OMEGA_EXCHANGE_RULE").HasKey(c => c.uuid).Map<OmegaSDKRuleServiceTable>
                (delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<OmegaSDKRuleServiceTable> m)
                {
                    // These discriminator strings are stored data. If one is renamed, rows already
                    // written under the old value no longer match this subtype's mapping. Each
                    // string must also stay unique across the chain, or EF cannot tell the types
                    // apart.
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkruleservice");
                }).Map<OmegaSDKRulePerfTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<OmegaSDKRulePerfTable> m)
                {
                    // The perf subtype's own columns use prefixes such as PERF_DATA_ further down.
                    // This keeps them separate from the service subtype's columns in the same
                    // table.
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkruleperf");
                }).Map<OmegaSDKRulePSTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<OmegaSDKRulePSTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkruleps");
                }).Map<WeltaRo.Models.OmegaSDKRuleMailFlowTestTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleMailFlowTestTable> m)
                {
                    // The subtypes from WeltaRo.Models are written fully qualified, while the
                    // earlier ones resolve through the file's usings. Both kinds land in the same
                    // shared table.
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkrulemailflowtest");
                }).Map<WeltaRo.Models.OmegaSDKRuleOutlookMAPIConnectivityTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleOutlookMAPIConnectivityTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkruleoutlookmapiconnectivity");
                }).Map<WeltaRo.Models.OmegaSDKRuleExchangeWebServiceTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleExchangeWebServiceTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkruleexchangewebservice");
                }).Map<WeltaRo.Models.OmegaSDKRuleExchangeBaselineServiceHealthTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleExchangeBaselineServiceHealthTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkruleexchangebaselineservicehealth");
                }).Map<WeltaRo.Models.OmegaSDKRuleExchangeTransportQueueTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleExchangeTransportQueueTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkruleexchangetransportqueue");
                }).Map<WeltaRo.Models.OmegaSDKRuleExchangeTransportConnectorTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleExchangeTransportConnectorTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkruleexchangetransportconnector");
                }).Map<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkruleinformationstoragemailboxdatabase");
                }).Map<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkruleinformationstoragemailboxdatabasestatus");
                }).Map<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkruleinformationstoragepublicfolderdatabase");
                }).Map<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkrulemailboxsizelimit");
                }).Map<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkrulemailboxmessagecount");
                }).Map<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkrulemailboxinactivemailbox");
                }).Map<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkrulemailboxinactivemailboxuser");
                }).Map<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkrulemailboxquota");
                }).Map<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesmtpprotocol");
                }).Map<WeltaRo.Models.OmegaSDKRulePOPProtocolTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRulePOPProtocolTable> m)
                {
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkrulepopprotocol");
                }).Map<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable>(
                delegate (System.Data.Entity.ModelConfiguration.Configuration.EntityMappingConfiguration<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable> m)
                {
                    // The chain ends here. After this point the rule table knows all of its
                    // discriminated subtypes, and the column mappings below attach to whichever
                    // type declares each property.
                    m.Requires("DISCRIMINATOR").HasValue("omegasdkruleimapprotocol");
                });

            // With DatabaseGeneratedOption.None, EF expects no value from the database, so the
            // caller must set uuid before adding a rule. Two rules with the same uuid collide on
            // the primary key when saved.
            modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

			// record_header is reached through a nested property path, so its fields are flattened
			// into columns of the rule row itself rather than into another table. The creation
			// stamp uses the "datetime" store type.
			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");

			// The creator fields are capped at 256 characters, matching most of the short text
			// columns below.
			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").HasMaxLength(256);

			// The modify_* columns mirror the create_* columns above with the same types and
			// lengths. The two groups differ only in the column prefix.
			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").HasMaxLength(256);

			// 32 characters is exactly the length of an MD5 digest written as hexadecimal: 16
			// bytes at two characters each.
			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").HasMaxLength(32);

			// name is the one text column of the base rule marked required. A rule with a null
			// name cannot be saved, and the name is also the key of the IX_NAME index below.
			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();



			// rule_type is required, so every row in the shared table carries a value for it
			// whatever its discriminator. This is separate from DISCRIMINATOR, which EF maintains
			// itself.
			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.rule_type).HasColumnName("RULE_TYPE").IsRequired();
			
			


			// Properties mapped without IsRequired, like the access columns here, keep the
			// nullability that their CLR type gives them.
			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.group_access).HasColumnName("GROUP_ACCESS");

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.other_access).HasColumnName("OTHER_ACCESS");

			// The required flags on the base rule apply to every subtype, since every row in the
			// shared table is some kind of rule.
			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.bundled).HasColumnName("BUNDLED").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.no_raise_event).HasColumnName("NO_RAISE_EVENT").IsRequired();

			// IsMaxLength removes the length cap, so description can hold text longer than the
			// 256-character limit used for the smaller fields.
			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.description).HasColumnName("DESCRIPTION").IsMaxLength();

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.rule_category).HasColumnName("RULE_CATEGORY").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.subcategory).HasColumnName("SUBCATEGORY").HasMaxLength(256);

			// The folder path gets 512 characters, twice the usual limit, so deeper paths fit.
			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.folderPath).HasColumnName("FOLDER_PATH").HasMaxLength(512);

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.console_comment).HasColumnName("CONSOLE_COMMENT").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.save_to_apu).HasColumnName("SAVE_TO_APU").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.data_store).HasColumnName("DATA_STORE").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.logeach).HasColumnName("LOGEACH").IsRequired();

			// logeach_after, like occurrence and reset_after further down, is not required and can
			// be left empty in a row, unlike the logeach and check_occurrence flags.
			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.logeach_after).HasColumnName("LOGEACH_AFTER");

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.check_occurrence).HasColumnName("CHECK_OCCURRENCE").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.occurrence).HasColumnName("OCCURRENCE");

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.reset_after).HasColumnName("RESET_AFTER");

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.ignore_same_event_lookback).HasColumnName("IGNORE_SAME_EVENT_LOOKBACK");

			// url is limited to 256 characters, while runbook below has no cap.
			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.url).HasColumnName("URL").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.runbook).HasColumnName("RUNBOOK").IsMaxLength();

			modelBuilder.Entity<OmegaSDKRuleTable>()
				.Property(c => c.application).HasColumnName("APPLICATION").HasMaxLength(256);

			// The index goes on the base type's name column. Because all subtypes share one table,
			// the Unique option applies across every kind of rule, not within one subtype.
			modelBuilder.Entity<OmegaSDKRuleTable>().HasIndex("IX_NAME", IndexOptions.Unique, e => e.Property(x => x.name));

			// The service subtype's columns live in the shared rule table. IsRequired constrains
			// service entities only, and rows of other subtypes carry no value in these columns.
			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.stalled).HasColumnName("STALLED").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.installed).HasColumnName("INSTALLED").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.not_installed).HasColumnName("NOT_INSTALLED").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.running).HasColumnName("RUNNING").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.stopped).HasColumnName("STOPPED").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.paused).HasColumnName("PAUSED").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.start_pending).HasColumnName("START_PENDING").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.stop_pending).HasColumnName("STOP_PENDING").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.continue_pending).HasColumnName("CONTINUE_PENDING").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.pause_pending).HasColumnName("PAUSE_PENDING").IsRequired();

			// The service subtype and the perf subtype both have a property named method. Their
			// distinct column names, SERVICE_METHOD and PERF_DATA_METHOD, keep the two values in
			// separate columns of the one shared table.
			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.method).HasColumnName("SERVICE_METHOD").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.action).HasColumnName("ACTION").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.fire_even_corrected).HasColumnName("FIRE_EVEN_CORRECTED").IsRequired();

			// fire_individual and fina also appear on the perf subtype, so here they get the
			// SERVICE_ prefix and there the PERF_DATA_ prefix.
			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.fire_individual).HasColumnName("SERVICE_FIRE_INDIVIDUAL").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.fina).HasColumnName("SERVICE_FINA").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleServiceTable>()
				.Property(c => c.ignore_disabled).HasColumnName("IGNORE_DISABLED").IsRequired();

            // The per-service entries are not part of the rule hierarchy. They get their own table
            // and their own uuid key, and each row points to its rule through mother_uuid.
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().ToTable("VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE").HasKey(c => c.uuid);

			// As with rules, the child uuid is not generated by the database and must be set
			// before the row is saved.
			modelBuilder.Entity<OmegaSDKRuleOneServiceTable>()
				.Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

			// mother_uuid is mapped here and used as the foreign key in the relationship below.
			// The fluent configuration is gathered before the model is built, so the order of
			// these two calls does not matter.
			modelBuilder.Entity<OmegaSDKRuleOneServiceTable>()
				.Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");

			modelBuilder.Entity<OmegaSDKRuleOneServiceTable>()
				.Property(c => c.display_name).HasColumnName("DISPLAY_NAME").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRuleOneServiceTable>()
				.Property(c => c.service_name).HasColumnName("SERVICE_NAME").HasMaxLength(256);

			// The regexp and macro flags are required, so each service entry must state both
			// explicitly.
			modelBuilder.Entity<OmegaSDKRuleOneServiceTable>()
				.Property(c => c.use_regexp).HasColumnName("USE_REGEXP").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleOneServiceTable>()
				.Property(c => c.use_macro).HasColumnName("USE_MACRO").IsRequired();


			// Each service entry must have a parent rule, reached through parent and listed in
			// that rule's omegasdkruleoneservices collection. mother_uuid must hold the uuid of an
			// existing rule, or the save breaks the relationship.
			modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkruleoneservices).HasForeignKey(s => s.mother_uuid);


			// The perf subtype's columns sit in the shared rule table like the service ones, and
			// IsRequired again applies only to perf entities.
			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.rule_option).HasColumnName("RULE_OPTION").IsRequired();

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.method).HasColumnName("PERF_DATA_METHOD").IsRequired();

			// PERF_OBJECT, PERF_COUNTER and PERF_INSTANCE reuse the same names as the counter
			// child table below. That causes no clash because the two sets of columns live in
			// different tables.
			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.perf_object).HasColumnName("PERF_OBJECT").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.perf_counter).HasColumnName("PERF_COUNTER").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.perf_instance_include).HasColumnName("PERF_INSTANCE_INCLUDE").IsRequired();

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.perf_instance).HasColumnName("PERF_INSTANCE").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.instance_use_regexp).HasColumnName("INSTANCE_USE_REGEXP").IsRequired();

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.algorithm).HasColumnName("ALGORITHM").IsRequired();

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.calculation).HasColumnName("CALCULATION").IsRequired();

			// delta_interval and scale are optional here. Whether a given row may leave them empty
			// depends on their CLR types.
			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.delta_interval).HasColumnName("DELTA_INTERVAL");

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.scale).HasColumnName("SCALE");

			// compare is required, but the thresholds value_1 and value_2 that follow are not, so
			// a row can hold a comparison mode with one or both bounds left empty.
			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.compare).HasColumnName("COMPARE").IsRequired();

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.value_1).HasColumnName("VALUE_1");

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.value_2).HasColumnName("VALUE_2");

			// The five level columns, from ACCEPTABLE_OPERATION to MAJOR_OVERLOAD, are all
			// optional and share no prefix.
			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.acceptable_operation).HasColumnName("ACCEPTABLE_OPERATION");

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.approaching_limit).HasColumnName("APPROACHING_LIMIT");

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.at_limit).HasColumnName("AT_LIMIT");

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.exceed_limit).HasColumnName("EXCEED_LIMIT");

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.major_overload).HasColumnName("MAJOR_OVERLOAD");

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.continue_check).HasColumnName("CONTINUE_CHECK");

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.subrule_logic).HasColumnName("SUBRULE_LOGIC");

			// These two columns carry the PERF_DATA_ prefix so that they do not clash with the
			// service subtype's columns of the same meaning.
			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.fire_individual).HasColumnName("PERF_DATA_FIRE_INDIVIDUAL").IsRequired();

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.fina).HasColumnName("PERF_DATA_FINA").IsRequired();

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.match_instance).HasColumnName("MATCH_INSTANCE").IsRequired();

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.save_prd_only).HasColumnName("SAVE_PRD_ONLY").IsRequired();

			// The volume label filter is split into a condition, a value capped at 256 characters,
			// and two required match flags.
			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.volume_label_condition).HasColumnName("VOLUME_LABEL_CONDITION");

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.volume_label_value).HasColumnName("VOLUME_LABEL_VALUE").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.volume_label_match_case).HasColumnName("VOLUME_LABEL_MATCH_CASE").IsRequired();

			modelBuilder.Entity<OmegaSDKRulePerfTable>()
				.Property(c => c.volume_label_match_whole_word).HasColumnName("VOLUME_LABEL_MATCH_WHOLE_WORD").IsRequired();

            // Counters attached to a perf rule go to their own table, again keyed by an
            // application-assigned uuid and linked back through mother_uuid.
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().ToTable("VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER").HasKey(c => c.uuid);

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");

			// rank and subrule_type are required, so each counter row states its position and
			// kind. Nothing in this mapping enforces that ranks are unique within a parent.
			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.rank).HasColumnName("RANK").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.subrule_type).HasColumnName("SUBRULE_TYPE").IsRequired();

			// formula has no length cap, unlike the 256-character perf object, counter and
			// instance names that follow.
			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.formula).HasColumnName("FORMULA").IsMaxLength();

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.perf_object).HasColumnName("PERF_OBJECT").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.perf_counter).HasColumnName("PERF_COUNTER").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.perf_instance_include).HasColumnName("PERF_INSTANCE_INCLUDE").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.perf_instance).HasColumnName("PERF_INSTANCE").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.instance_use_regexp).HasColumnName("INSTANCE_USE_REGEXP").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.algorithm).HasColumnName("ALGORITHM").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.calculation).HasColumnName("CALCULATION").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.delta_interval).HasColumnName("DELTA_INTERVAL");

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.scale).HasColumnName("SCALE");

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.compare).HasColumnName("COMPARE").IsRequired();

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.value_1).HasColumnName("VALUE_1");

			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.value_2).HasColumnName("VALUE_2");

			// var_name is optional and capped at 256 characters, like the other short names in
			// this table.
			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>()
				.Property(c => c.var_name).HasColumnName("VAR_NAME").HasMaxLength(256);


			// Each counter needs a parent rule and appears in that rule's omegasdkruleonecounters
			// collection. A counter whose mother_uuid matches no rule fails when saved.
			modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkruleonecounters).HasForeignKey(s => s.mother_uuid);
			
			
			// The PS subtype's columns are also in the shared rule table. PS_TIMEOUT is optional,
			// while BROKEN_IF_PS_TIMEOUT must always be set.
			modelBuilder.Entity<OmegaSDKRulePSTable>()
				.Property(c => c.timeout).HasColumnName("PS_TIMEOUT");
			
			modelBuilder.Entity<OmegaSDKRulePSTable>()
				.Property(c => c.broken_if_timeout).HasColumnName("BROKEN_IF_PS_TIMEOUT").IsRequired();

			// The column name must match the existing table exactly, because no initializer runs
			// to create or correct the schema.
			modelBuilder.Entity<OmegaSDKRulePSTable>()
				.Property(c => c.title).HasColumnName("PS_TITILE").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRulePSTable>()
				.Property(c => c.hide_script).HasColumnName("HIDE_PS_SCRIPT").IsRequired();

			// The script body has no length cap, but the pre_script column below is limited to 256
			// characters.
			modelBuilder.Entity<OmegaSDKRulePSTable>()
				.Property(c => c.script).HasColumnName("PS_SCRIPT").IsMaxLength();

			modelBuilder.Entity<OmegaSDKRulePSTable>()
				.Property(c => c.pre_script).HasColumnName("PS_PRE_SCRIPT").HasMaxLength(256);

            // Parameters for a PS rule are kept in their own table with an application-assigned
            // uuid key and a MOTHER_UUID link back to the rule.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().ToTable("VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM").HasKey(c => c.uuid);

			modelBuilder.Entity<OmegaSDKRulePSParamTable>()
				.Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);

			modelBuilder.Entity<OmegaSDKRulePSParamTable>()
				.Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");

			// name is optional here, unlike the required rule name, and no unique index is
			// declared. Two parameters of one rule can therefore share a name as far as this
			// mapping goes.
			modelBuilder.Entity<OmegaSDKRulePSParamTable>()
				.Property(c => c.name).HasColumnName("NAME").HasMaxLength(256);

			modelBuilder.Entity<OmegaSDKRulePSParamTable>()
				.Property(c => c.type).HasColumnName("TYPE").IsRequired();

			// Parameter values are capped at 1024 characters, the largest fixed limit in this
			// mapping.
			modelBuilder.Entity<OmegaSDKRulePSParamTable>()
				.Property(c => c.value).HasColumnName("VALUE").HasMaxLength(1024);


			// A parameter cannot be saved without a parent rule, and it shows up in that rule's
			// omegasdkrulepsparams collection.
			modelBuilder.Entity<OmegaSDKRulePSParamTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkrulepsparams).HasForeignKey(s => s.mother_uuid);


			// Each subtype from here on gets its own column prefix, EEU_RTRP_ in this case,
			// because several subtypes declare properties with the same names, such as low,
			// medium, critical and Fina. The prefixes keep each subtype's values in separate
			// columns of the shared table.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailFlowTestTable>()
				.Property(c => c.low).HasColumnName("EEU_RTRP_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailFlowTestTable>()
				.Property(c => c.medium).HasColumnName("EEU_RTRP_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailFlowTestTable>()
				.Property(c => c.critical).HasColumnName("EEU_RTRP_CRITICAL");

			// SavePredictorOnly and Fina are required for this subtype. The low, medium and
			// critical levels above are not.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailFlowTestTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("EEU_RTRP_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailFlowTestTable>()
				.Property(c => c.Fina).HasColumnName("EEU_RTRP_FINA").IsRequired();

			// SendTo has no length setting and Target is capped at 256 characters.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailFlowTestTable>()
				.Property(c => c.SendTo).HasColumnName("EEU_RTRP_SENDTO");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailFlowTestTable>()
				.Property(c => c.Target).HasColumnName("EEU_RTRP_TARGET").HasMaxLength(256);

			// This subtype repeats the low, medium, critical, SavePredictorOnly and Fina pattern
			// under the EEU_MAPI_ prefix and adds three 256-character text fields.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleOutlookMAPIConnectivityTable>()
				.Property(c => c.low).HasColumnName("EEU_MAPI_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleOutlookMAPIConnectivityTable>()
				.Property(c => c.medium).HasColumnName("EEU_MAPI_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleOutlookMAPIConnectivityTable>()
				.Property(c => c.critical).HasColumnName("EEU_MAPI_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleOutlookMAPIConnectivityTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("EEU_MAPI_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleOutlookMAPIConnectivityTable>()
				.Property(c => c.Fina).HasColumnName("EEU_MAPI_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleOutlookMAPIConnectivityTable>()
				.Property(c => c.Identity).HasColumnName("EEU_MAPI_IDENTITY").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleOutlookMAPIConnectivityTable>()
				.Property(c => c.Database).HasColumnName("EEU_MAPI_DATABASE").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleOutlookMAPIConnectivityTable>()
				.Property(c => c.DomainController).HasColumnName("EEU_MAPI_DOMAINCONTROLLER").HasMaxLength(256);

			// The web service subtype uses the EEU_WS_ prefix. Its only extra field, TrustAnySSL,
			// is required.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeWebServiceTable>()
				.Property(c => c.low).HasColumnName("EEU_WS_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeWebServiceTable>()
				.Property(c => c.medium).HasColumnName("EEU_WS_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeWebServiceTable>()
				.Property(c => c.critical).HasColumnName("EEU_WS_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeWebServiceTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("EEU_WS_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeWebServiceTable>()
				.Property(c => c.Fina).HasColumnName("EEU_WS_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeWebServiceTable>()
				.Property(c => c.TrustAnySSL).HasColumnName("EEU_WS_TRUSTANYSSL").IsRequired();

			// The baseline service health subtype maps only a required Fina column, with no level
			// thresholds.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeBaselineServiceHealthTable>()
				.Property(c => c.Fina).HasColumnName("EIS_SVH_FINA").IsRequired();

			// The transport queue subtype uses the EIS_QUEUE_ prefix, with optional levels and
			// required flags.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportQueueTable>()
				.Property(c => c.low).HasColumnName("EIS_QUEUE_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportQueueTable>()
				.Property(c => c.medium).HasColumnName("EIS_QUEUE_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportQueueTable>()
				.Property(c => c.critical).HasColumnName("EIS_QUEUE_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportQueueTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("EIS_QUEUE_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportQueueTable>()
				.Property(c => c.Fina).HasColumnName("EIS_QUEUE_FINA").IsRequired();

			// The queue selection has no length cap. Together with the required Exclude and
			// UseAsRegExpr flags below, it decides which queues the rule matches.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportQueueTable>()
				.Property(c => c.Queue).HasColumnName("EIS_QUEUE_QUEUE").IsMaxLength();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportQueueTable>()
				.Property(c => c.FailRetry).HasColumnName("EIS_QUEUE_FAILRETRY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportQueueTable>()
				.Property(c => c.Exclude).HasColumnName("EIS_QUEUE_EXCLUDE").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportQueueTable>()
				.Property(c => c.UseAsRegExpr).HasColumnName("EIS_QUEUE_USEASREGEXPR").IsRequired();

			// The connector subtype maps no levels. Only Fina and the two match flags are
			// required, and Type and Connector are optional.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportConnectorTable>()
				.Property(c => c.Fina).HasColumnName("EIS_CNNT_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportConnectorTable>()
				.Property(c => c.Type).HasColumnName("EIS_CNNT_TYPE");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportConnectorTable>()
				.Property(c => c.Connector).HasColumnName("EIS_CNNT_CONNECTOR").IsMaxLength();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportConnectorTable>()
				.Property(c => c.Exclude).HasColumnName("EIS_CNNT_EXCLUDE").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleExchangeTransportConnectorTable>()
				.Property(c => c.UseAsRegExpr).HasColumnName("EIS_CNNT_USEASREGEXPR").IsRequired();

			// The mailbox database subtype uses the MAIL_DB_ prefix. Its Database column has no
			// cap, while StorageGroup is limited to 256 characters.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable>()
				.Property(c => c.low).HasColumnName("MAIL_DB_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable>()
				.Property(c => c.medium).HasColumnName("MAIL_DB_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable>()
				.Property(c => c.critical).HasColumnName("MAIL_DB_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("MAIL_DB_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable>()
				.Property(c => c.Fina).HasColumnName("MAIL_DB_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable>()
				.Property(c => c.StorageGroup).HasColumnName("MAIL_DB_STORAGEGROUP").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable>()
				.Property(c => c.Database).HasColumnName("MAIL_DB_DATABASE").IsMaxLength();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable>()
				.Property(c => c.Exclude).HasColumnName("MAIL_DB_EXCLUDE").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable>()
				.Property(c => c.UseAsRegExpr).HasColumnName("MAIL_DB_USEASREGEXPR").IsRequired();

			// Algorithm is optional, while FailIfNotMount must always be set.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable>()
				.Property(c => c.Algorithm).HasColumnName("MAIL_DB_ALGORITHM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseTable>()
				.Property(c => c.FailIfNotMount).HasColumnName("MAIL_DB_FAILIFNOTMOUNT").IsRequired();

			// The mailbox database status subtype adds a single uncapped text column,
			// MBX_DB_EXTRA.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable>()
				.Property(c => c.extra).HasColumnName("MBX_DB_EXTRA").IsMaxLength();

			// The public folder database subtype mirrors the mailbox database mapping column for
			// column, under the PFD_DB_ prefix.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>()
				.Property(c => c.low).HasColumnName("PFD_DB_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>()
				.Property(c => c.medium).HasColumnName("PFD_DB_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>()
				.Property(c => c.critical).HasColumnName("PFD_DB_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("PFD_DB_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>()
				.Property(c => c.Fina).HasColumnName("PFD_DB_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>()
				.Property(c => c.StorageGroup).HasColumnName("PFD_DB_STORAGEGROUP").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>()
				.Property(c => c.Database).HasColumnName("PFD_DB_DATABASE").IsMaxLength();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>()
				.Property(c => c.Exclude).HasColumnName("PFD_DB_EXCLUDE").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>()
				.Property(c => c.UseAsRegExpr).HasColumnName("PFD_DB_USEASREGEXPR").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>()
				.Property(c => c.Algorithm).HasColumnName("PFD_DB_ALGORITHM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>()
				.Property(c => c.FailIfNotMount).HasColumnName("PFD_DB_FAILIFNOTMOUNT").IsRequired();

			// The mailbox size subtype caps Database at 512 characters and leaves Mailbox
			// uncapped. The message count, inactive mailbox, inactive mailbox user and quota
			// subtypes follow the same layout.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable>()
				.Property(c => c.low).HasColumnName("MBX_SIZE_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable>()
				.Property(c => c.medium).HasColumnName("MBX_SIZE_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable>()
				.Property(c => c.critical).HasColumnName("MBX_SIZE_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("MBX_SIZE_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable>()
				.Property(c => c.Fina).HasColumnName("MBX_SIZE_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable>()
				.Property(c => c.StorageGroup).HasColumnName("MBX_SIZE_STORAGEGROUP").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable>()
				.Property(c => c.Database).HasColumnName("MBX_SIZE_DATABASE").HasMaxLength(512);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable>()
				.Property(c => c.Mailbox).HasColumnName("MBX_SIZE_MAILBOX").IsMaxLength();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable>()
				.Property(c => c.Exclude).HasColumnName("MBX_SIZE_EXCLUDE").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable>()
				.Property(c => c.UseAsRegExpr).HasColumnName("MBX_SIZE_USEASREGEXPR").IsRequired();

			// IgnoreDisabledMB is required for each of the mailbox subtypes that has it.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxSizeLimitTable>()
				.Property(c => c.IgnoreDisabledMB).HasColumnName("MBX_SIZE_IGNOREDISABLEDMB").IsRequired();

			// Message count columns use the MBX_CNT_ prefix and the same lengths as the size
			// subtype.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable>()
				.Property(c => c.low).HasColumnName("MBX_CNT_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable>()
				.Property(c => c.medium).HasColumnName("MBX_CNT_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable>()
				.Property(c => c.critical).HasColumnName("MBX_CNT_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("MBX_CNT_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable>()
				.Property(c => c.Fina).HasColumnName("MBX_CNT_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable>()
				.Property(c => c.StorageGroup).HasColumnName("MBX_CNT_STORAGEGROUP").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable>()
				.Property(c => c.Database).HasColumnName("MBX_CNT_DATABASE").HasMaxLength(512);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable>()
				.Property(c => c.Mailbox).HasColumnName("MBX_CNT_MAILBOX").IsMaxLength();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable>()
				.Property(c => c.Exclude).HasColumnName("MBX_CNT_EXCLUDE").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable>()
				.Property(c => c.UseAsRegExpr).HasColumnName("MBX_CNT_USEASREGEXPR").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxMessageCountTable>()
				.Property(c => c.IgnoreDisabledMB).HasColumnName("MBX_CNT_IGNOREDISABLEDMB").IsRequired();

			// MBX_INA_ marks the inactive mailbox subtype's columns.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable>()
				.Property(c => c.low).HasColumnName("MBX_INA_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable>()
				.Property(c => c.medium).HasColumnName("MBX_INA_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable>()
				.Property(c => c.critical).HasColumnName("MBX_INA_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("MBX_INA_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable>()
				.Property(c => c.Fina).HasColumnName("MBX_INA_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable>()
				.Property(c => c.StorageGroup).HasColumnName("MBX_INA_STORAGEGROUP").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable>()
				.Property(c => c.Database).HasColumnName("MBX_INA_DATABASE").HasMaxLength(512);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable>()
				.Property(c => c.Mailbox).HasColumnName("MBX_INA_MAILBOX").IsMaxLength();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable>()
				.Property(c => c.Exclude).HasColumnName("MBX_INA_EXCLUDE").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable>()
				.Property(c => c.UseAsRegExpr).HasColumnName("MBX_INA_USEASREGEXPR").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxTable>()
				.Property(c => c.IgnoreDisabledMB).HasColumnName("MBX_INA_IGNOREDISABLEDMB").IsRequired();

			// The inactive mailbox user subtype uses MBX_INA_USR_. Both this prefix and MBX_INA_
			// start the same way, but the full column names stay distinct.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable>()
				.Property(c => c.low).HasColumnName("MBX_INA_USR_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable>()
				.Property(c => c.medium).HasColumnName("MBX_INA_USR_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable>()
				.Property(c => c.critical).HasColumnName("MBX_INA_USR_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("MBX_INA_USR_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable>()
				.Property(c => c.Fina).HasColumnName("MBX_INA_USR_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable>()
				.Property(c => c.StorageGroup).HasColumnName("MBX_INA_USR_STORAGEGROUP").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable>()
				.Property(c => c.Database).HasColumnName("MBX_INA_USR_DATABASE").HasMaxLength(512);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable>()
				.Property(c => c.Mailbox).HasColumnName("MBX_INA_USR_MAILBOX").IsMaxLength();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable>()
				.Property(c => c.Exclude).HasColumnName("MBX_INA_USR_EXCLUDE").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable>()
				.Property(c => c.UseAsRegExpr).HasColumnName("MBX_INA_USR_USEASREGEXPR").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxInactiveMailboxUserTable>()
				.Property(c => c.IgnoreDisabledMB).HasColumnName("MBX_INA_USR_IGNOREDISABLEDMB").IsRequired();

			// The quota subtype shares the mailbox layout but has no IgnoreDisabledMB. Instead it
			// has three required quota flags.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.low).HasColumnName("MBX_QTA_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.medium).HasColumnName("MBX_QTA_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.critical).HasColumnName("MBX_QTA_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("MBX_QTA_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.Fina).HasColumnName("MBX_QTA_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.StorageGroup).HasColumnName("MBX_QTA_STORAGEGROUP").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.Database).HasColumnName("MBX_QTA_DATABASE").HasMaxLength(512);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.Mailbox).HasColumnName("MBX_QTA_MAILBOX").IsMaxLength();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.Exclude).HasColumnName("MBX_QTA_EXCLUDE").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.UseAsRegExpr).HasColumnName("MBX_QTA_USEASREGEXPR").IsRequired();

			// Each of the three quota flags must be set when a quota rule is saved.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.IssueWarningQuota).HasColumnName("MBX_QTA_ISSUEWARNINGQUOTA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.ProhibitSendQuota).HasColumnName("MBX_QTA_PROHIBITSENDQUOTA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleMailboxQuotaTable>()
				.Property(c => c.ProhibitSendRecvQuota).HasColumnName("MBX_QTA_PROHIBITSENDRECVQUOTA").IsRequired();

			// The SMTP subtype stores connection settings, including logon, password, port,
			// authentication and SSL modes, in MBU_SMTP_ columns. Text fields are capped at 256
			// characters.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>()
				.Property(c => c.low).HasColumnName("MBU_SMTP_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>()
				.Property(c => c.medium).HasColumnName("MBU_SMTP_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>()
				.Property(c => c.critical).HasColumnName("MBU_SMTP_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("MBU_SMTP_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>()
				.Property(c => c.Fina).HasColumnName("MBU_SMTP_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>()
				.Property(c => c.Logon).HasColumnName("MBU_SMTP_LOGON").HasMaxLength(256);

			// The password column is a plain 256-character text column. This mapping applies no
			// transformation to it.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>()
				.Property(c => c.Password).HasColumnName("MBU_SMTP_PASSWORD").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>()
				.Property(c => c.Port).HasColumnName("MBU_SMTP_PORT");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>()
				.Property(c => c.AuthMode).HasColumnName("MBU_SMTP_AUTHMODE").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>()
				.Property(c => c.SSLMode).HasColumnName("MBU_SMTP_SSLMODE").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>()
				.Property(c => c.Helo).HasColumnName("MBU_SMTP_HELO").HasMaxLength(256);

			// Helo and AllowUseExtension are the two settings that appear only on the SMTP
			// subtype.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleSMTPProtocolTable>()
				.Property(c => c.AllowUseExtension).HasColumnName("MBU_SMTP_ALLOWUSEEXTENSION").IsRequired();

			// The POP subtype uses the same connection fields as SMTP under MBU_POP_, without Helo
			// or the extension flag.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRulePOPProtocolTable>()
				.Property(c => c.low).HasColumnName("MBU_POP_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRulePOPProtocolTable>()
				.Property(c => c.medium).HasColumnName("MBU_POP_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRulePOPProtocolTable>()
				.Property(c => c.critical).HasColumnName("MBU_POP_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRulePOPProtocolTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("MBU_POP_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRulePOPProtocolTable>()
				.Property(c => c.Fina).HasColumnName("MBU_POP_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRulePOPProtocolTable>()
				.Property(c => c.Logon).HasColumnName("MBU_POP_LOGON").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRulePOPProtocolTable>()
				.Property(c => c.Password).HasColumnName("MBU_POP_PASSWORD").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRulePOPProtocolTable>()
				.Property(c => c.Port).HasColumnName("MBU_POP_PORT");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRulePOPProtocolTable>()
				.Property(c => c.AuthMode).HasColumnName("MBU_POP_AUTHMODE").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRulePOPProtocolTable>()
				.Property(c => c.SSLMode).HasColumnName("MBU_POP_SSLMODE").HasMaxLength(256);

			// The IMAP subtype repeats the POP fields under MBU_IMAP_ and adds a Mailbox column.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable>()
				.Property(c => c.low).HasColumnName("MBU_IMAP_LOW");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable>()
				.Property(c => c.medium).HasColumnName("MBU_IMAP_MEDIUM");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable>()
				.Property(c => c.critical).HasColumnName("MBU_IMAP_CRITICAL");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable>()
				.Property(c => c.SavePredictorOnly).HasColumnName("MBU_IMAP_SAVEPREDICTORONLY").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable>()
				.Property(c => c.Fina).HasColumnName("MBU_IMAP_FINA").IsRequired();

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable>()
				.Property(c => c.Logon).HasColumnName("MBU_IMAP_LOGON").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable>()
				.Property(c => c.Password).HasColumnName("MBU_IMAP_PASSWORD").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable>()
				.Property(c => c.Port).HasColumnName("MBU_IMAP_PORT");

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable>()
				.Property(c => c.AuthMode).HasColumnName("MBU_IMAP_AUTHMODE").HasMaxLength(256);

			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable>()
				.Property(c => c.SSLMode).HasColumnName("MBU_IMAP_SSLMODE").HasMaxLength(256);

			// The IMAP Mailbox is capped at 256 characters, unlike the uncapped Mailbox columns of
			// the mailbox subtypes.
			modelBuilder.Entity<WeltaRo.Models.OmegaSDKRuleIMAPProtocolTable>()
				.Property(c => c.Mailbox).HasColumnName("MBU_IMAP_MAILBOX").HasMaxLength(256);
            

        }

    }
}
