/*
 * Configures Entity Framework's model for the VMware rules. All rule types live in
 * VALNEVO_OMEGA_VMWARE_RULE and are told apart by DISCRIMINATOR. Each subtype's own properties map
 * to columns under a subtype prefix, so same-named properties of different subtypes stay in
 * separate columns. PowerShell parameters and performance counters live in child tables joined to
 * their rule by MOTHER_UUID. Two model types are kept out of the model altogether.
 */
using RalriTor;
using FenraBex.Models;
using System.Data.Entity;

namespace FenraBex
{
    // Table and column names of the VMware rules, as the Prepare*Table scripts of the SQL Server, SCE and SQLite back ends create them.
    public partial class FenraBexContext
    {
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The base configuration is applied first, and the calls below then configure the same
            // entity types further.
            base.OnModelCreating(modelBuilder);
            // Ignore removes both types from the model, so EF maps neither to any table or column
            // in this context, even when another mapped type refers to them.
            modelBuilder.Ignore<OmegaSDKRulePerfTable>();
            modelBuilder.Ignore<OmegaSDKRuleServiceTable>();

            // Table per hierarchy: the base rule and twelve subtypes share one table keyed by
            // uuid. On insert EF writes the subtype's text into DISCRIMINATOR, and a query for a
            // subtype filters on that text. For example, saving an OmegaSDKRuleSnapshotTable
            // writes "omegasdkrulesnapshot", fills its VIM_SNAPSHOT_ columns and leaves other
            // subtypes' columns NULL. The texts are stored data: if one is changed, existing rows
            // keep the old text and no longer load as that subtype.
            modelBuilder.Entity<OmegaSDKRuleTable>()
                .ToTable("VALNEVO_OMEGA_VMWARE_RULE")
                .HasKey(c => c.uuid)
                .Map<OmegaSDKRulePSTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleps"))
                .Map<OmegaSDKRuleVMwarePerformanceTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulevmwareperformance"))
                .Map<OmegaSDKRuleVMwareSummaryTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulevmwaresummary"))
                .Map<OmegaSDKRuleHostStatusTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulehoststatus"))
                .Map<OmegaSDKRuleVMwareStatusTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulevmwarestatus"))
                .Map<OmegaSDKRuleHardwareStatusTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulehardwarestatus"))
                .Map<OmegaSDKRuleSnapshotTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesnapshot"))
                .Map<OmegaSDKRuleVersionAndPatchTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleversionandpatch"))
                .Map<OmegaSDKRulevCenterIdleSessionTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulevcenteridlesession"))
                .Map<OmegaSDKRuleGuestToolTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleguesttool"))
                .Map<OmegaSDKRuleDatastoreVolumeTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruledatastorevolume"))
                .Map<OmegaSDKRuleDatastoreVisibilityTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruledatastorevisibility"));
            // With DatabaseGeneratedOption.None the database makes no key, so each new rule needs
            // its uuid set before SaveChanges, and a uuid already in the table fails on the
            // primary key. The PS parameter and counter keys below are set up the same way.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            // record_header is a nested object whose properties are stored as plain columns of the
            // rule row. On SQL Server the datetime type accepts only years from 1753 onward, so an
            // unset DateTime, which is year 1, fails there.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").HasMaxLength(256);
            // At most 32 characters, enough for a 16-byte MD5 digest written as hex.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").HasMaxLength(32);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION"); // a row version where the back end makes one (SQL Server, SCE contexts)
            modelBuilder.Entity<OmegaSDKRuleTable>().Ignore(c => c.rule_type_name); // no column in the rule table

            // NAME is required and at most 256 characters. Together with the unique index below, a
            // name picks out one rule across all subtypes, since they share this table.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.rule_type).HasColumnName("RULE_TYPE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.group_access).HasColumnName("GROUP_ACCESS");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.other_access).HasColumnName("OTHER_ACCESS");
            // bundled and no_raise_event are required, while group_access and other_access above
            // carry no IsRequired.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.bundled).HasColumnName("BUNDLED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.no_raise_event).HasColumnName("NO_RAISE_EVENT").IsRequired();
            // IsMaxLength removes the length limit, so DESCRIPTION and RUNBOOK hold long text,
            // while URL, APPLICATION and the category texts stop at 256 characters and FOLDER_PATH
            // at 512.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.description).HasColumnName("DESCRIPTION").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.rule_category).HasColumnName("RULE_CATEGORY").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.subcategory).HasColumnName("SUBCATEGORY").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.folderPath).HasColumnName("FOLDER_PATH").HasMaxLength(512);

            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.console_comment).HasColumnName("CONSOLE_COMMENT").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.save_to_apu).HasColumnName("SAVE_TO_APU").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.data_store).HasColumnName("DATA_STORE").HasMaxLength(256);
            // LOGEACH and CHECK_OCCURRENCE are required, while LOGEACH_AFTER, OCCURRENCE,
            // RESET_AFTER and IGNORE_SAME_EVENT_LOOKBACK carry no IsRequired.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.logeach).HasColumnName("LOGEACH").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.logeach_after).HasColumnName("LOGEACH_AFTER");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.check_occurrence).HasColumnName("CHECK_OCCURRENCE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.occurrence).HasColumnName("OCCURRENCE");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.reset_after).HasColumnName("RESET_AFTER");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.ignore_same_event_lookback).HasColumnName("IGNORE_SAME_EVENT_LOOKBACK");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.url).HasColumnName("URL").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.runbook).HasColumnName("RUNBOOK").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.application).HasColumnName("APPLICATION").HasMaxLength(256);
            // Declares a unique index named IX_NAME over NAME, so two rules of any subtype may not
            // share a name.
            modelBuilder.Entity<OmegaSDKRuleTable>().HasIndex("IX_NAME", IndexOptions.Unique, e => e.Property(x => x.name));

            //carefully decide size of PS. PS script is saved as a blob
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.timeout).HasColumnName("PS_TIMEOUT");
            // PowerShell subtype columns: PS_SCRIPT has no length limit, while PS_TITILE and
            // PS_PRE_SCRIPT hold at most 256 characters each. broken_if_timeout and hide_script
            // must carry a value, and timeout carries no IsRequired.
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.broken_if_timeout).HasColumnName("BROKEN_IF_PS_TIMEOUT").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.title).HasColumnName("PS_TITILE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.hide_script).HasColumnName("HIDE_PS_SCRIPT").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.script).HasColumnName("PS_SCRIPT").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.pre_script).HasColumnName("PS_PRE_SCRIPT").HasMaxLength(256);


            // PowerShell parameters live in a table of their own, one row per parameter, with a
            // key the code assigns. MOTHER_UUID holds the owning rule's uuid. VALUE allows 1024
            // characters, four times the NAME limit, and TYPE is required.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().ToTable("VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.type).HasColumnName("TYPE").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.value).HasColumnName("VALUE").HasMaxLength(1024);
            // Required one-to-many link: every parameter row must point to an existing rule, and
            // that rule's omegasdkrulepsparams collection gathers its parameters. Because
            // mother_uuid is the foreign key, changing it moves a parameter to another rule.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkrulepsparams).HasForeignKey(s => s.mother_uuid);

            // Performance subtype columns use the PERF_ prefix. Properties already named perf_ get
            // a doubled PERF_PERF_, so perf_object is stored in PERF_PERF_OBJECT here but in
            // PERF_OBJECT in the counter table below. Column names have to be taken exactly as
            // written, not derived from property names.
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.rule_option).HasColumnName("PERF_RULE_OPTION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.method).HasColumnName("PERF_PERF_DATA_METHOD").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.perf_object).HasColumnName("PERF_PERF_OBJECT").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.perf_counter).HasColumnName("PERF_PERF_COUNTER").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.perf_instance_include).HasColumnName("PERF_PERF_INSTANCE_INCLUDE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.perf_instance).HasColumnName("PERF_PERF_INSTANCE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.instance_use_regexp).HasColumnName("PERF_INSTANCE_USE_REGEXP").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.algorithm).HasColumnName("PERF_ALGORITHM").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.calculation).HasColumnName("PERF_CALCULATION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.delta_interval).HasColumnName("PERF_DELTA_INTERVAL");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.scale).HasColumnName("PERF_SCALE");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.compare).HasColumnName("PERF_COMPARE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.value_1).HasColumnName("PERF_VALUE_1");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.value_2).HasColumnName("PERF_VALUE_2");
            // The five limit properties from acceptable_operation to major_overload recur under
            // the STAT_ and DSTR_VOL_ prefixes. Each group has its own columns, and here they
            // carry no IsRequired, unlike algorithm, calculation and compare.
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.acceptable_operation).HasColumnName("PERF_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.approaching_limit).HasColumnName("PERF_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.at_limit).HasColumnName("PERF_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.exceed_limit).HasColumnName("PERF_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.major_overload).HasColumnName("PERF_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.continue_check).HasColumnName("PERF_CONTINUE_CHECK");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.subrule_logic).HasColumnName("PERF_SUBRULE_LOGIC");
            // Each subtype's fina and fire_individual map to a column of its own, such as
            // PERF_PERF_DATA_FINA, STAT_FINA or VM_TOOL_FINA, so no two subtypes in this table
            // share a column.
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.fire_individual).HasColumnName("PERF_PERF_DATA_FIRE_INDIVIDUAL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.fina).HasColumnName("PERF_PERF_DATA_FINA").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.match_instance).HasColumnName("PERF_MATCH_INSTANCE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceTable>().Property(c => c.save_prd_only).HasColumnName("PERF_SAVE_PRD_ONLY").IsRequired();

            // A performance rule's counters live in a child table, one row per counter, with a key
            // the code assigns. The required flags match the NOT NULL columns of the SQLite script
            // for this table: RANK, SUBRULE_TYPE, PERF_INSTANCE_INCLUDE, INSTANCE_USE_REGEXP,
            // ALGORITHM, CALCULATION and COMPARE.
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().ToTable("VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.rank).HasColumnName("RANK").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.subrule_type).HasColumnName("SUBRULE_TYPE").IsRequired();
            // FORMULA has no length limit, matching the ntext column of the script. The object,
            // counter, instance and VAR_NAME texts stop at 256 characters.
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.formula).HasColumnName("FORMULA").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.perf_object).HasColumnName("PERF_OBJECT").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.perf_counter).HasColumnName("PERF_COUNTER").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.perf_instance_include).HasColumnName("PERF_INSTANCE_INCLUDE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.perf_instance).HasColumnName("PERF_INSTANCE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.instance_use_regexp).HasColumnName("INSTANCE_USE_REGEXP").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.algorithm).HasColumnName("ALGORITHM").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.calculation).HasColumnName("CALCULATION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.delta_interval).HasColumnName("DELTA_INTERVAL");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.scale).HasColumnName("SCALE");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.compare).HasColumnName("COMPARE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.value_1).HasColumnName("VALUE_1");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.value_2).HasColumnName("VALUE_2");
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().Property(c => c.var_name).HasColumnName("VAR_NAME").HasMaxLength(256);
            // Each counter must belong to an existing parent rule, collected in
            // omegasdkrulevmwareperformanceonecounters. In the script, ON DELETE CASCADE on
            // MOTHER_UUID removes a rule's counters when the rule row is deleted, and the
            // MOTHER_UUID index lets the lookup of a rule's counters avoid a table scan.
            modelBuilder.Entity<OmegaSDKRuleVMwarePerformanceOneCounterTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkrulevmwareperformanceonecounters).HasForeignKey(s => s.mother_uuid);

            // Summary subtype columns use the STAT_ prefix. Unlike in the performance subtype,
            // compare carries no IsRequired here; only rule_option, ignore_total, fire_individual,
            // save_prd_only and fina are required.
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.counter_name).HasColumnName("STAT_COUNTER_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.scale).HasColumnName("STAT_SCALE");
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.rule_option).HasColumnName("STAT_RULE_OPTION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.compare).HasColumnName("STAT_COMPARE");
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.value_1).HasColumnName("STAT_VALUE_1");
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.value_2).HasColumnName("STAT_VALUE_2");
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.acceptable_operation).HasColumnName("STAT_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.approaching_limit).HasColumnName("STAT_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.at_limit).HasColumnName("STAT_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.exceed_limit).HasColumnName("STAT_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.major_overload).HasColumnName("STAT_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.ignore_total).HasColumnName("STAT_IGNORE_TOTAL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.fire_individual).HasColumnName("STAT_FIRE_INDIVIDUAL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.save_prd_only).HasColumnName("STAT_SAVE_PRD_ONLY").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwareSummaryTable>().Property(c => c.fina).HasColumnName("STAT_FINA").IsRequired();

            // Host status: all five HST_STAT_ flags are required, so each host-status row must
            // hold a value for every one of them.
            modelBuilder.Entity<OmegaSDKRuleHostStatusTable>().Property(c => c.connected).HasColumnName("HST_STAT_CONNECTED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHostStatusTable>().Property(c => c.disconnected).HasColumnName("HST_STAT_DISCONNECTED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHostStatusTable>().Property(c => c.unresponsive).HasColumnName("HST_STAT_UNRESPONSIVE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHostStatusTable>().Property(c => c.maintenance).HasColumnName("HST_STAT_MAINTENANCE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHostStatusTable>().Property(c => c.fina).HasColumnName("HST_STAT_FINA").IsRequired();

            // VMware status: eight required flags under VM_STAT_, namely four colour flags, the
            // three power states and fina.
            modelBuilder.Entity<OmegaSDKRuleVMwareStatusTable>().Property(c => c.green).HasColumnName("VM_STAT_GREEN").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwareStatusTable>().Property(c => c.yellow).HasColumnName("VM_STAT_YELLOW").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwareStatusTable>().Property(c => c.red).HasColumnName("VM_STAT_RED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwareStatusTable>().Property(c => c.gray).HasColumnName("VM_STAT_GRAY").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwareStatusTable>().Property(c => c.poweron).HasColumnName("VM_STAT_POWERON").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwareStatusTable>().Property(c => c.poweroff).HasColumnName("VM_STAT_POWEROFF").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwareStatusTable>().Property(c => c.suspended).HasColumnName("VM_STAT_SUSPENDED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleVMwareStatusTable>().Property(c => c.fina).HasColumnName("VM_STAT_FINA").IsRequired();

            // Hardware status shares the property names green to gray and fina with the VMware
            // status subtype, yet its columns use HST_HWD_. The sensor and NIC filters each have a
            // condition, a 256-character name and two required match flags.
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.green).HasColumnName("HST_HWD_GREEN").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.yellow).HasColumnName("HST_HWD_YELLOW").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.red).HasColumnName("HST_HWD_RED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.gray).HasColumnName("HST_HWD_GRAY").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.sensor).HasColumnName("HST_HWD_SENSOR").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.sensor_condition).HasColumnName("HST_HWD_SENSOR_CONDITION");
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.sensor_name).HasColumnName("HST_HWD_SENSOR_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.sensor_match_case).HasColumnName("HST_HWD_SENSOR_MATCH_CASE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.sensor_match_whole_word).HasColumnName("HST_HWD_SENSOR_MATCH_WHOLE_WORD").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.nic_condition).HasColumnName("HST_HWD_NIC_CONDITION");
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.nic_name).HasColumnName("HST_HWD_NIC_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.nic_match_case).HasColumnName("HST_HWD_NIC_MATCH_CASE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.nic_match_whole_word).HasColumnName("HST_HWD_NIC_MATCH_WHOLE_WORD").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.fire_individual).HasColumnName("HST_HWD_FIRE_INDIVIDUAL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleHardwareStatusTable>().Property(c => c.fina).HasColumnName("HST_HWD_FINA").IsRequired();
            
            // Snapshot subtype, VIM_SNAPSHOT_ prefix. older_than and exceed_size carry no
            // IsRequired but their unit columns do, so a snapshot rule must still hold both units
            // even when it sets neither limit.
            modelBuilder.Entity<OmegaSDKRuleSnapshotTable>().Property(c => c.vm_condition).HasColumnName("VIM_SNAPSHOT_VM_CONDITION");
            modelBuilder.Entity<OmegaSDKRuleSnapshotTable>().Property(c => c.vm_name).HasColumnName("VIM_SNAPSHOT_VM_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSnapshotTable>().Property(c => c.vm_match_case).HasColumnName("VIM_SNAPSHOT_VM_MATCH_CASE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSnapshotTable>().Property(c => c.vm_match_whole_word).HasColumnName("VIM_SNAPSHOT_VM_MATCH_WHOLE_WORD").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSnapshotTable>().Property(c => c.older_than).HasColumnName("VIM_SNAPSHOT_OLDER_THAN");
            modelBuilder.Entity<OmegaSDKRuleSnapshotTable>().Property(c => c.older_than_unit).HasColumnName("VIM_SNAPSHOT_OLDER_THAN_UNIT").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSnapshotTable>().Property(c => c.exceed_count).HasColumnName("VIM_SNAPSHOT_EXCEED_COUNT");
            modelBuilder.Entity<OmegaSDKRuleSnapshotTable>().Property(c => c.exceed_size).HasColumnName("VIM_SNAPSHOT_EXCEED_SIZE");
            modelBuilder.Entity<OmegaSDKRuleSnapshotTable>().Property(c => c.exceed_size_unit).HasColumnName("VIM_SNAPSHOT_EXCEED_SIZE_UNIT").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSnapshotTable>().Property(c => c.fina).HasColumnName("VIM_SNAPSHOT_FINA").IsRequired();

            // version and build are text with no length limit; only fina is required.
            modelBuilder.Entity<OmegaSDKRuleVersionAndPatchTable>().Property(c => c.version).HasColumnName("VCNTR_PATCH_VERSION").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleVersionAndPatchTable>().Property(c => c.build).HasColumnName("VCNTR_PATCH_BUILD").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleVersionAndPatchTable>().Property(c => c.fina).HasColumnName("VCNTR_PATCH_FINA").IsRequired();
            
            // Idle-session subtype, VC_SESS_ prefix. idle_more_than_minutes is required while
            // exceed_count is not, and the user filter follows the same pattern of condition, name
            // and two match flags as the sensor filter.
            modelBuilder.Entity<OmegaSDKRulevCenterIdleSessionTable>().Property(c => c.exceed_count).HasColumnName("VC_SESS_EXCEED_COUNT");
            modelBuilder.Entity<OmegaSDKRulevCenterIdleSessionTable>().Property(c => c.idle_more_than_minutes).HasColumnName("VC_SESS_IDLE_MORE_THAN_MINUTES").IsRequired();
            modelBuilder.Entity<OmegaSDKRulevCenterIdleSessionTable>().Property(c => c.terminate_user_condition).HasColumnName("VC_SESS_TERMINATE_USER_CONDITION");
            modelBuilder.Entity<OmegaSDKRulevCenterIdleSessionTable>().Property(c => c.terminate_user_name).HasColumnName("VC_SESS_TERMINATE_USER_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRulevCenterIdleSessionTable>().Property(c => c.terminate_user_match_case).HasColumnName("VC_SESS_TERMINATE_USER_MATCH_CASE").IsRequired();
            modelBuilder.Entity<OmegaSDKRulevCenterIdleSessionTable>().Property(c => c.terminate_user_match_whole_word).HasColumnName("VC_SESS_TERMINATE_USER_MATCH_WHOLE_WORD").IsRequired();
            modelBuilder.Entity<OmegaSDKRulevCenterIdleSessionTable>().Property(c => c.fina).HasColumnName("VC_SESS_FINA").IsRequired();

            // Guest tool subtype, VM_TOOL_ prefix. The three test_ settings carry no IsRequired;
            // the four colour flags and fina are required and sit apart from the VM_STAT_ and
            // HST_HWD_ columns.
            modelBuilder.Entity<OmegaSDKRuleGuestToolTable>().Property(c => c.test_version).HasColumnName("VM_TOOL_TEST_VERSION");
            modelBuilder.Entity<OmegaSDKRuleGuestToolTable>().Property(c => c.test_state).HasColumnName("VM_TOOL_TEST_STATE");
            modelBuilder.Entity<OmegaSDKRuleGuestToolTable>().Property(c => c.test_just_boot_minutes).HasColumnName("VM_TOOL_TEST_JUST_BOOT_MINUTES");
            modelBuilder.Entity<OmegaSDKRuleGuestToolTable>().Property(c => c.green).HasColumnName("VM_TOOL_GREEN").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleGuestToolTable>().Property(c => c.yellow).HasColumnName("VM_TOOL_YELLOW").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleGuestToolTable>().Property(c => c.red).HasColumnName("VM_TOOL_RED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleGuestToolTable>().Property(c => c.gray).HasColumnName("VM_TOOL_GRAY").IsRequired();            
            modelBuilder.Entity<OmegaSDKRuleGuestToolTable>().Property(c => c.fina).HasColumnName("VM_TOOL_FINA").IsRequired();

            // Datastore volume subtype, DSTR_VOL_ prefix. The datastore filter flags, counter,
            // test_delta and the option flags are required, and the threshold properties reuse the
            // names of the performance and summary subtypes in columns of their own.
            // fire_individual goes to DSTR_VOL_PERF_DATA_FIRE_INDIVIDUAL, a name that does not
            // follow from the property name.
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.datastore).HasColumnName("DSTR_VOL_DATASTORE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.datastore_if_condition).HasColumnName("DSTR_VOL_DATASTORE_IF_CONDITION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.datastore_match_case).HasColumnName("DSTR_VOL_DATASTORE_MATCH_CASE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.datastore_match_whole_word).HasColumnName("DSTR_VOL_DATASTORE_MATCH_WHOLE_WORD").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.counter).HasColumnName("DSTR_VOL_COUNTER").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.test_delta).HasColumnName("DSTR_VOL_TEST_DELTA").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.only_monitored_object).HasColumnName("DSTR_VOL_ONLY_MONITORED_OBJECT").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.ignore_offline).HasColumnName("DSTR_VOL_IGNORE_OFFLINE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.scale).HasColumnName("DSTR_VOL_SCALE");
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.rule_option).HasColumnName("DSTR_VOL_RULE_OPTION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.compare).HasColumnName("DSTR_VOL_COMPARE");
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.value_1).HasColumnName("DSTR_VOL_VALUE_1");
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.value_2).HasColumnName("DSTR_VOL_VALUE_2");
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.acceptable_operation).HasColumnName("DSTR_VOL_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.approaching_limit).HasColumnName("DSTR_VOL_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.at_limit).HasColumnName("DSTR_VOL_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.exceed_limit).HasColumnName("DSTR_VOL_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.major_overload).HasColumnName("DSTR_VOL_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.save_prd_only).HasColumnName("DSTR_VOL_SAVE_PRD_ONLY").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.fire_individual).HasColumnName("DSTR_VOL_PERF_DATA_FIRE_INDIVIDUAL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVolumeTable>().Property(c => c.fina).HasColumnName("DSTR_VOL_FINA").IsRequired();

            // Datastore visibility subtype, DSTR_VIS_ prefix. It has the same datastore filter as
            // the volume subtype plus fire_individual and fina, all required except the datastore
            // name.
            modelBuilder.Entity<OmegaSDKRuleDatastoreVisibilityTable>().Property(c => c.datastore).HasColumnName("DSTR_VIS_DATASTORE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleDatastoreVisibilityTable>().Property(c => c.datastore_if_condition).HasColumnName("DSTR_VIS_DATASTORE_IF_CONDITION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVisibilityTable>().Property(c => c.datastore_match_case).HasColumnName("DSTR_VIS_DATASTORE_MATCH_CASE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVisibilityTable>().Property(c => c.datastore_match_whole_word).HasColumnName("DSTR_VIS_DATASTORE_MATCH_WHOLE_WORD").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVisibilityTable>().Property(c => c.fire_individual).HasColumnName("DSTR_VIS_PERF_DATA_FIRE_INDIVIDUAL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDatastoreVisibilityTable>().Property(c => c.fina).HasColumnName("DSTR_VIS_FINA").IsRequired();
        }
    }
}
