/*
 * Builds the Entity Framework code-first model for the SQL Server rule entities. The rule types
 * named in the Map calls all live in VALNEVO_OMEGA_SQLSERVER_RULE and are told apart by a
 * DISCRIMINATOR string. Three child entities have tables of their own and point at their parent
 * rule through MOTHER_UUID. OnModelCreating first lets the base context configure the model, then
 * sets a naming convention for the classes of the Models namespace, then names the remaining
 * columns one by one. Entity Framework normally builds this model once per context type and caches
 * it, so a change here takes effect only in a new process.
 */
using System.Data.Entity;
using RalriTor;
using PelvatraOmegaforSQLServer_DATA.Models;

namespace PelvatraOmegaforSQLServer_DATA
{
    // Table and column names of the SQL Server rules, as created by the ADO Prepare*Table scripts of the SQL Server, SCE and SQLite back ends.
    // A product rule's column is its property name in capitals; rule types share a column where they hold the same property.
    public partial class PelvatraOmegaforSQLServer_DataContext
    {
        /// <summary>
        /// Only describes the mapping and does not touch the database, so a column name that the
        /// table lacks shows up as an error when a query or save runs, not when the model is built.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Lets the base context add its own configuration to the builder before the rule
            // mappings below are applied.
            base.OnModelCreating(modelBuilder);
            modelBuilder.Properties().Where(p => p.DeclaringType.Namespace == typeof(OmegaSDKRuleSQLQueryTable).Namespace)
                .Configure(p => p.HasColumnName(p.ClrPropertyInfo.Name.ToUpperInvariant()));
            // Maps the rule hierarchy table-per-hierarchy: OmegaSDKRuleTable and the listed
            // subtypes share one table keyed by uuid. Each Map fixes a lower-case string in
            // DISCRIMINATOR that Entity Framework writes on insert and reads to pick the class on
            // load; for example, a row holding 'omegasdkrulesqljob' comes back as
            // OmegaSDKRuleSQLJobTable. The strings must stay unique and match the rows already
            // stored. UUID is mapped with no database generation, so the code must set uuid before
            // saving.
            modelBuilder.Entity<OmegaSDKRuleTable>()
                .ToTable("VALNEVO_OMEGA_SQLSERVER_RULE")
                .HasKey(c => c.uuid)
                .Map<OmegaSDKRuleServiceTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleservice"))
                .Map<OmegaSDKRulePSTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleps"))
                .Map<OmegaSDKRulePerfTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleperf"))
                .Map<OmegaSDKRuleSQLQueryTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesqlquery"))
                .Map<OmegaSDKRuleSQLLogonTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesqllogon"))
                .Map<OmegaSDKRuleSQLJobTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesqljob"))
                .Map<OmegaSDKRuleConcurrentUserTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleconcurrentuser"))
                .Map<OmegaSDKRuleSQLLockTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesqllock"))
                .Map<OmegaSDKRuleSQLDeadlockTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesqldeadlock"))
                .Map<OmegaSDKRuleDatabaseBackupTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruledatabasebackup"))
                .Map<OmegaSDKRuleDatabaseIntegrityCheckTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruledatabaseintegritycheck"))
                .Map<OmegaSDKRuleSQLProcessorUsageTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesqlprocessorusage"))
                .Map<OmegaSDKRuleSQLIOUsageTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesqliousage"))
                .Map<OmegaSDKRuleDatabaseSizeTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruledatabasesize"))
                .Map<OmegaSDKRuleTransactionLogSizeTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruletransactionlogsize"))
                .Map<OmegaSDKRuleQueryBlockedProcessTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulequeryblockedprocess"))
                .Map<OmegaSDKRuleQueryRunawayProcessTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulequeryrunawayprocess"))
                .Map<OmegaSDKRuleRunawayQueryTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulerunawayquery"))
                .Map<OmegaSDKRuleInProcessRunawayQueryTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleinprocessrunawayquery"))
                .Map<OmegaSDKRuleBlockedQueryTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleblockedquery"))
                .Map<OmegaSDKRuleSlowRunningTriggerTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleslowrunningtrigger"))
                .Map<OmegaSDKRuleSlowRunningProcedureTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleslowrunningprocedure"))
                .Map<OmegaSDKRuleAverageFragmentationInPercentTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleaveragefragmentationinpercent"))
                .Map<OmegaSDKRuleOfflineDatabaseTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleofflinedatabase"))
                .Map<OmegaSDKRuleSecurityTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesecurity"))
                .Map<OmegaSDKRuleLongRunningOpenTransactionsTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulelongrunningopentransactions"));            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            // The record_header members are stored as columns of the rule row itself, one column
            // per member, so a rule and its audit data are read and written together.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN");
            // The modify_* columns sit beside the create_* ones; the mapping sets only their
            // names, and nothing here fills them.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION"); // a row version where the back end has one (SQL Server, SCE contexts)
            // rule_type_name gets no column: Entity Framework neither saves it nor sets it on
            // load, so its value on a loaded rule comes only from the class itself.
            modelBuilder.Entity<OmegaSDKRuleTable>().Ignore(c => c.rule_type_name);
            // name, rule_type and the rest of this block are members of OmegaSDKRuleTable in
            // RalriTor, which the convention does not reach, so each needs the explicit name given
            // here.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.name).HasColumnName("NAME");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.rule_type).HasColumnName("RULE_TYPE");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.group_access).HasColumnName("GROUP_ACCESS");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.other_access).HasColumnName("OTHER_ACCESS");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.bundled).HasColumnName("BUNDLED");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.no_raise_event).HasColumnName("NO_RAISE_EVENT");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.description).HasColumnName("DESCRIPTION");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.rule_category).HasColumnName("RULE_CATEGORY");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.subcategory).HasColumnName("SUBCATEGORY");
            // Here the property and column names differ in form: folderPath is stored in
            // FOLDER_PATH.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.folderPath).HasColumnName("FOLDER_PATH");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.console_comment).HasColumnName("CONSOLE_COMMENT");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.save_to_apu).HasColumnName("SAVE_TO_APU");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.data_store).HasColumnName("DATA_STORE");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.logeach).HasColumnName("LOGEACH");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.logeach_after).HasColumnName("LOGEACH_AFTER");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.check_occurrence).HasColumnName("CHECK_OCCURRENCE");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.occurrence).HasColumnName("OCCURRENCE");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.reset_after).HasColumnName("RESET_AFTER");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.ignore_same_event_lookback).HasColumnName("IGNORE_SAME_EVENT_LOOKBACK");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.url).HasColumnName("URL");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.runbook).HasColumnName("RUNBOOK");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.application).HasColumnName("APPLICATION");
            // These are the service rule type's columns. The service and performance rules both
            // have method, fire_individual and fina, and they sit in the same table, so prefixes
            // keep their columns apart. For example, the service rule's method goes to
            // SERVICE_METHOD and the performance rule's goes to PERF_DATA_METHOD.
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.stalled).HasColumnName("STALLED");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.installed).HasColumnName("INSTALLED");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.not_installed).HasColumnName("NOT_INSTALLED");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.running).HasColumnName("RUNNING");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.stopped).HasColumnName("STOPPED");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.paused).HasColumnName("PAUSED");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.start_pending).HasColumnName("START_PENDING");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.stop_pending).HasColumnName("STOP_PENDING");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.continue_pending).HasColumnName("CONTINUE_PENDING");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.pause_pending).HasColumnName("PAUSE_PENDING");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.method).HasColumnName("SERVICE_METHOD");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.action).HasColumnName("ACTION");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.fire_even_corrected).HasColumnName("FIRE_EVEN_CORRECTED");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.fire_individual).HasColumnName("SERVICE_FIRE_INDIVIDUAL");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.fina).HasColumnName("SERVICE_FINA");
            modelBuilder.Entity<OmegaSDKRuleServiceTable>().Property(c => c.ignore_disabled).HasColumnName("IGNORE_DISABLED");
            // Columns of OmegaSDKRulePSTable, mostly prefixed PS_, so its timeout lands in
            // PS_TIMEOUT and stays apart from the SQLTIMEOUT column that the Models classes fill
            // through the convention.
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.timeout).HasColumnName("PS_TIMEOUT");
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.broken_if_timeout).HasColumnName("BROKEN_IF_PS_TIMEOUT");
            // The database matches column names exactly as written, so PS_TITILE must stay as it
            // is while the table uses that name.
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.title).HasColumnName("PS_TITILE");
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.hide_script).HasColumnName("HIDE_PS_SCRIPT");
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.script).HasColumnName("PS_SCRIPT");
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.pre_script).HasColumnName("PS_PRE_SCRIPT");
            // Columns of OmegaSDKRulePerfTable; method, fire_individual and fina take the
            // PERF_DATA_ prefix so they stay apart from the service rule's columns in the same
            // table.
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.rule_option).HasColumnName("RULE_OPTION");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.method).HasColumnName("PERF_DATA_METHOD");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.perf_object).HasColumnName("PERF_OBJECT");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.perf_counter).HasColumnName("PERF_COUNTER");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.perf_instance_include).HasColumnName("PERF_INSTANCE_INCLUDE");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.perf_instance).HasColumnName("PERF_INSTANCE");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.instance_use_regexp).HasColumnName("INSTANCE_USE_REGEXP");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.algorithm).HasColumnName("ALGORITHM");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.calculation).HasColumnName("CALCULATION");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.delta_interval).HasColumnName("DELTA_INTERVAL");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.scale).HasColumnName("SCALE");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.compare).HasColumnName("COMPARE");
            // value_1 and value_2 go to VALUE_1 and VALUE_2; the child counter table below reuses
            // these names without a clash because it is a different table.
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.value_1).HasColumnName("VALUE_1");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.value_2).HasColumnName("VALUE_2");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.acceptable_operation).HasColumnName("ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.approaching_limit).HasColumnName("APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.at_limit).HasColumnName("AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.exceed_limit).HasColumnName("EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.major_overload).HasColumnName("MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.continue_check).HasColumnName("CONTINUE_CHECK");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.subrule_logic).HasColumnName("SUBRULE_LOGIC");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.fire_individual).HasColumnName("PERF_DATA_FIRE_INDIVIDUAL");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.fina).HasColumnName("PERF_DATA_FINA");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.match_instance).HasColumnName("MATCH_INSTANCE");
            // save_prd_only is stored in SAVE_PRD_ONLY, a different column from SAVEPREDICTORONLY,
            // which the convention gives to the SavePredictorOnly property of the Models classes.
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.save_prd_only).HasColumnName("SAVE_PRD_ONLY");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.volume_label_condition).HasColumnName("VOLUME_LABEL_CONDITION");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.volume_label_value).HasColumnName("VOLUME_LABEL_VALUE");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.volume_label_match_case).HasColumnName("VOLUME_LABEL_MATCH_CASE");
            modelBuilder.Entity<OmegaSDKRulePerfTable>().Property(c => c.volume_label_match_whole_word).HasColumnName("VOLUME_LABEL_MATCH_WHOLE_WORD");
            // Maps a child entity to its own table: the UUID key comes from the code, not the
            // database, and MOTHER_UUID names the owning rule row.
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().ToTable("VALNEVO_OMEGA_SQLSERVER_RULE_ONE_SERVICE").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.display_name).HasColumnName("DISPLAY_NAME");
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.service_name).HasColumnName("SERVICE_NAME");
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.use_regexp).HasColumnName("USE_REGEXP");
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().Property(c => c.use_macro).HasColumnName("USE_MACRO");
            // Sets a required one-to-many link: each row needs a parent reached through
            // mother_uuid, and Entity Framework fills the parent's omegasdkruleoneservices
            // collection from the rows that point at it.
            modelBuilder.Entity<OmegaSDKRuleOneServiceTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkruleoneservices).HasForeignKey(s => s.mother_uuid);
            // Second child table, built the same way as the one above: a UUID key supplied by the
            // code and MOTHER_UUID pointing to the owning rule.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().ToTable("VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.name).HasColumnName("NAME");
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.type).HasColumnName("TYPE");
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.value).HasColumnName("VALUE");
            // Same required link, filling the parent's omegasdkrulepsparams collection; saving a
            // row whose mother_uuid names no existing rule fails where the table enforces the
            // foreign key.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkrulepsparams).HasForeignKey(s => s.mother_uuid);
            // Third child table, mapped like the two above; its counter columns reuse the
            // performance rule's names, such as PERF_OBJECT and ALGORITHM, in a table of their
            // own.
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().ToTable("VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.rank).HasColumnName("RANK");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.subrule_type).HasColumnName("SUBRULE_TYPE");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.formula).HasColumnName("FORMULA");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.perf_object).HasColumnName("PERF_OBJECT");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.perf_counter).HasColumnName("PERF_COUNTER");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.perf_instance_include).HasColumnName("PERF_INSTANCE_INCLUDE");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.perf_instance).HasColumnName("PERF_INSTANCE");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.instance_use_regexp).HasColumnName("INSTANCE_USE_REGEXP");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.algorithm).HasColumnName("ALGORITHM");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.calculation).HasColumnName("CALCULATION");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.delta_interval).HasColumnName("DELTA_INTERVAL");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.scale).HasColumnName("SCALE");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.compare).HasColumnName("COMPARE");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.value_1).HasColumnName("VALUE_1");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.value_2).HasColumnName("VALUE_2");
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().Property(c => c.var_name).HasColumnName("VAR_NAME");
            // Links counter rows to their parent through mother_uuid and fills the parent's
            // omegasdkruleonecounters collection.
            modelBuilder.Entity<OmegaSDKRuleOneCounterTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkruleonecounters).HasForeignKey(s => s.mother_uuid);
            // the fragmentation rule's thresholds are fractional
            modelBuilder.Entity<OmegaSDKRuleAverageFragmentationInPercentTable>().Property(c => c.low).HasColumnName("FRAGMENTATION_LOW");
            // Together with the line above and the one below, these explicit names replace the
            // LOW, MEDIUM and CRITICAL columns the convention would give. Because explicit
            // configuration wins over the convention, the fragmentation rule's double? thresholds
            // do not share columns with the int? thresholds of the other rules.
            modelBuilder.Entity<OmegaSDKRuleAverageFragmentationInPercentTable>().Property(c => c.medium).HasColumnName("FRAGMENTATION_MEDIUM");
            modelBuilder.Entity<OmegaSDKRuleAverageFragmentationInPercentTable>().Property(c => c.critical).HasColumnName("FRAGMENTATION_CRITICAL");
        }
    }
}
