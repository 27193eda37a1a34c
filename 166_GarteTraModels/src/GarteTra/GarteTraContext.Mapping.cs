/*
 * Configures Entity Framework's code-first model for the rule tables. Some shared rule types are
 * excluded. The remaining rule hierarchy is stored table-per-hierarchy in one table with a
 * DISCRIMINATOR column. Two child tables hold script parameters and event-log comments, each
 * linked back through MOTHER_UUID. A convention first upper-cases property names as column names,
 * and the explicit calls after it set every name that must differ, such as the record header
 * fields and the PS_ columns. Every key is a UUID assigned by the client.
 */
using System.Data.Entity;
using RalriTor;
using GarteTra.Models;

namespace GarteTra
{
    // Table and column names of the Compliance Automator rules, as created by the ADO Prepare*Table scripts of the SQL Server, SCE and SQLite back ends.
    // A product rule's column is its property name in capitals; rule types share a column where they hold the same property.
    public partial class GarteTraContext
    {
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            // the product has no service or performance rules of the shared library
            modelBuilder.Ignore<OmegaSDKRulePerfTable>();
            // Ignore removes these types from the model entirely, so no table or discriminator
            // value is expected for them.
            modelBuilder.Ignore<OmegaSDKRuleServiceTable>();
            modelBuilder.Ignore<OmegaSDKRuleOneServiceTable>();
            modelBuilder.Ignore<OmegaSDKRuleOneCounterTable>();
            // Covers every property whose declaring type shares the namespace of
            // OmegaSDKRuleSYSLOGTable, except the comment entity, whose columns are all named
            // below. A property named folderPath in scope would become FOLDERPATH. Explicit
            // HasColumnName calls later in this method take precedence over this lightweight
            // convention, which is how names like FOLDER_PATH win.
            modelBuilder.Properties().Where(p => p.DeclaringType.Namespace == typeof(OmegaSDKRuleSYSLOGTable).Namespace && p.DeclaringType != typeof(OmegaSDKRuleWindowsEventLogCommentTable))
                .Configure(p => p.HasColumnName(p.ClrPropertyInfo.Name.ToUpperInvariant()));
            // Every listed subtype shares this one table. EF writes the given DISCRIMINATOR string
            // on insert and filters on it when a subtype is queried, so these strings must match
            // those already stored in existing rows.
            modelBuilder.Entity<OmegaSDKRuleTable>()
                .ToTable("VALNEVO_OMEGA_COMPLIANCE_RULE")
                .HasKey(c => c.uuid)
                .Map<OmegaSDKRulePSTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleps"))
                .Map<OmegaSDKRuleLINUXUnixFileLogTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulelinuxunixfilelog"))
                .Map<OmegaSDKRuleMicrosoft365AuditLogTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulemicrosoft365auditlog"))
                .Map<OmegaSDKRuleSQLServerLogTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesqlserverlog"))
                .Map<OmegaSDKRuleSYSLOGTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesyslog"))
                .Map<OmegaSDKRuleVMwareEventTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulevmwareevent"))
                .Map<OmegaSDKRuleVMwareLogTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulevmwarelog"))
                .Map<OmegaSDKRuleWindowsComplianceTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulewindowscompliance"))
                .Map<OmegaSDKRuleWindowsEventLogTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulewindowseventlog"))
                .Map<OmegaSDKRuleWindowsFileLogTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulewindowsfilelog"))
                .Map<OmegaSDKRuleWindowsNetworkShareTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulewindowsnetworkshare"));
            // record_header is a complex type whose members are flattened into the rule table.
            // Without these calls, EF would name the columns after the complex property, such as
            // record_header_create_time_utc.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION"); // a row version where the back end has one (SQL Server, SCE contexts)
            // With DatabaseGeneratedOption.None, EF sends the uuid set on the entity instead of
            // expecting the database to create one, so callers must assign it before adding.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            // rule_type_name is not stored, and no column is expected for it.
            modelBuilder.Entity<OmegaSDKRuleTable>().Ignore(c => c.rule_type_name);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.name).HasColumnName("NAME");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.rule_type).HasColumnName("RULE_TYPE");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.group_access).HasColumnName("GROUP_ACCESS");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.other_access).HasColumnName("OTHER_ACCESS");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.bundled).HasColumnName("BUNDLED");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.no_raise_event).HasColumnName("NO_RAISE_EVENT");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.description).HasColumnName("DESCRIPTION");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.rule_category).HasColumnName("RULE_CATEGORY");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.subcategory).HasColumnName("SUBCATEGORY");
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
            // Subtype properties land in the shared table, where prefixes like PS_ keep them apart
            // from base or sibling columns. The names, spelling included, must match the created
            // columns exactly.
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.timeout).HasColumnName("PS_TIMEOUT");
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.broken_if_timeout).HasColumnName("BROKEN_IF_PS_TIMEOUT");
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.title).HasColumnName("PS_TITILE");
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.hide_script).HasColumnName("HIDE_PS_SCRIPT");
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.script).HasColumnName("PS_SCRIPT");
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.pre_script).HasColumnName("PS_PRE_SCRIPT");
            // Script parameters live in their own table, keyed by a client-assigned UUID like the
            // rules.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().ToTable("VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.name).HasColumnName("NAME");
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.type).HasColumnName("TYPE");
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.value).HasColumnName("VALUE");
            // Each parameter row needs a parent rule. MOTHER_UUID is the non-optional foreign key
            // to the parent's uuid, and the parent lists its rows in omegasdkrulepsparams.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkrulepsparams).HasForeignKey(s => s.mother_uuid);
            // In the shared rule table this subtype's event_id goes to EVENT_ID_NTEXT, while the
            // comment table below uses plain EVENT_ID for its own event_id.
            modelBuilder.Entity<OmegaSDKRuleWindowsEventLogTable>().Property(c => c.event_id).HasColumnName("EVENT_ID_NTEXT");
            // This entity is outside the upper-casing convention, so each of its columns is named
            // explicitly.
            modelBuilder.Entity<OmegaSDKRuleWindowsEventLogCommentTable>().ToTable("VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT").HasKey(c => c.uuid);
            modelBuilder.Entity<OmegaSDKRuleWindowsEventLogCommentTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaSDKRuleWindowsEventLogCommentTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            modelBuilder.Entity<OmegaSDKRuleWindowsEventLogCommentTable>().Property(c => c.event_id).HasColumnName("EVENT_ID");
            modelBuilder.Entity<OmegaSDKRuleWindowsEventLogCommentTable>().Property(c => c.comment).HasColumnName("COMMENT");
            // Uses the same required parent link as the parameters, exposed on the parent as
            // omegasdkrulewindowseventlogcomments.
            modelBuilder.Entity<OmegaSDKRuleWindowsEventLogCommentTable>().HasRequired(s => s.parent).WithMany(s => s.omegasdkrulewindowseventlogcomments).HasForeignKey(s => s.mother_uuid);
        }
    }
}
