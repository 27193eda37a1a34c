/*
 * Maps a family of rule entity classes onto an existing relational schema through Entity Framework
 * 6 fluent configuration, on top of a context type inherited from SynoRa. The derived context
 * turns off database initialization, so the tables and columns named here are expected to exist
 * already. MapSnmpRules writes every setting into the DbModelBuilder it receives, so it has an
 * effect only when handed the builder while the model is being built, before EF caches the model
 * for the context type. Thirteen rule kinds share one table, VALNEVO_OMEGA_SNMP_RULE, told apart
 * by a DISCRIMINATOR column. Three child tables hold parameter, object and trap-variable rows,
 * each linked to its owner through MOTHER_UUID.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.Infrastructure;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using RalriTor;
using SynoRa;
using SynoRa.Models;

namespace IxbeNia
{
    [System.Data.Entity.DbConfigurationType("RalriTor.SqlServerCeDbConfiguration, RalriTor")]
    public partial class SynoRaContext : SynoRa.SynoRaContext
    {
        /// <summary>
        /// Both arguments go straight to the base constructor. This subclass adds only the
        /// initializer setting in the body and the DbConfiguration type named in the attribute
        /// above.
        /// </summary>
        public SynoRaContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            // A null initializer stops EF from creating, dropping or checking the database for
            // this context type on first use, so a schema that differs from MapSnmpRules surfaces
            // as query or save errors, not as a rebuild. Inside this class the name SynoRaContext
            // resolves to the IxbeNia type, so the base SynoRa.SynoRaContext keeps its own
            // initializer setting. The setting is static per type and is written again on every
            // construction with the same value. It runs before the context is first used, which is
            // when EF would otherwise initialize.
            System.Data.Entity.Database.SetInitializer<SynoRaContext>(null);
        }

        /// <summary>
        /// Static, so it keeps no state of its own and only mutates the given builder. If it is
        /// called twice on one builder, the same settings are applied again to the same
        /// configurations. Changes here reach a running process only once EF builds a new model,
        /// because the built model is cached per context type.
        /// </summary>
        public static void MapSnmpRules(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            // Ignored types get no table and no columns, and EF does not map properties of these
            // types on other entities. A DbSet or query over an ignored type throws because the
            // type is not part of the model. That is also why neither type appears among the
            // discriminator values below.
            modelBuilder.Ignore<OmegaSDKRulePerfTable>();
            modelBuilder.Ignore<OmegaSDKRuleServiceTable>();


            // Table-per-hierarchy mapping: the base rule type and each subtype listed are stored
            // as rows of one table. EF writes the string given to HasValue into DISCRIMINATOR on
            // insert, and it reads that value back to choose the CLR type. For example, a row
            // holding "omegasdkrulesnmptrap" materializes as an OmegaSDKRuleSNMPTrapTable. The
            // values must stay distinct, and rows written with a value not listed here cannot be
            // loaded as any of these types. Columns of every subtype live in this same table, so a
            // row of one kind leaves the other kinds' columns empty.
            modelBuilder.Entity<OmegaSDKRuleTable>()
            .ToTable("VALNEVO_OMEGA_SNMP_RULE")
            .HasKey(c => c.uuid)
            .Map<OmegaSDKRulePSTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleps"))
            .Map<OmegaSDKRuleDeviceMagicPortTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruledevicemagicport"))
            .Map<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleciscoremoteaccessvpnactivity"))
            .Map<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleciscoremoteaccessvpnglobalstatistics"))
            .Map<OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleciscoremoteaccessvpnlogonfailure"))
            .Map<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleciscovpntunnelglobalstatistics"))
            .Map<OmegaSDKRuleCISCOVPNTunnelPeerLostTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleciscovpntunnelpeerlost"))
            .Map<OmegaSDKRuleCISCOVPNTunnelActivityTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruleciscovpntunnelactivity"))
            .Map<OmegaSDKRuleGenericVPNTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulegenericvpn"))
            .Map<OmegaSDKRuleSNMPTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesnmp"))
            .Map<OmegaSDKRuleSNMPTrapTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulesnmptrap"))
            .Map<OmegaSDKRuleDeviceConfigurationTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkruledeviceconfiguration"))
            .Map<OmegaSDKRuleLINKConnectivityTable>(m => m.Requires("DISCRIMINATOR").HasValue("omegasdkrulelinkconnectivity"));

            // DatabaseGeneratedOption.None means the database never supplies the key, so callers
            // must set uuid before SaveChanges. A value already present fails the insert on the
            // primary key. Because the key is declared on the base type, a uuid is unique across
            // all thirteen rule kinds, not just within one.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // record_header is reached through a nested property path, so its fields are flattened
            // into columns of the rule row itself rather than a separate table. The datetime store
            // type, on SQL Server-family providers, only accepts dates from 1753 on. An unset
            // DateTime (year 1) therefore fails on save.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            // User, machine and domain strings are capped at 256 characters. EF validation rejects
            // a longer value during SaveChanges before any SQL is sent.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").HasMaxLength(256);
            // The modify columns mirror the create columns with the same types and caps, so both
            // halves of the header flatten the same way.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").HasMaxLength(256);
            // Thirty-two characters is exactly an MD5 digest written as hexadecimal: 16 bytes, two
            // digits each.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").HasMaxLength(32);
            // IsRowVersion makes this a concurrency token filled by the database. EF adds the
            // loaded value to the WHERE clause of each update and delete on the rule row. If
            // another writer changed the row in between, zero rows match and SaveChanges throws
            // DbUpdateConcurrencyException.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION").IsRowVersion();

            // Name is required and capped at 256. Together with the unique IX_NAME index below, it
            // must be distinct across every rule kind, since they all share this table.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
            // rule_type is a column of its own, separate from DISCRIMINATOR. Nothing in this
            // mapping keeps the two in step, so they can disagree if callers set rule_type
            // inconsistently.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.rule_type).HasColumnName("RULE_TYPE").IsRequired();
            // The two access columns carry no IsRequired, unlike the flags that follow, so they
            // are left optional in the model.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.group_access).HasColumnName("GROUP_ACCESS");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.other_access).HasColumnName("OTHER_ACCESS");
            // bundled and no_raise_event are required. A rule row cannot be saved with either left
            // null.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.bundled).HasColumnName("BUNDLED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.no_raise_event).HasColumnName("NO_RAISE_EVENT").IsRequired();
            // IsMaxLength leaves description without a length cap, unlike the 256-character text
            // columns around it.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.description).HasColumnName("DESCRIPTION").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.rule_category).HasColumnName("RULE_CATEGORY").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.subcategory).HasColumnName("SUBCATEGORY").HasMaxLength(256);
            // FOLDER_PATH allows 512 characters, twice the 256 used for the other short text
            // columns of the base rule.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.folderPath).HasColumnName("FOLDER_PATH").HasMaxLength(512);
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.console_comment).HasColumnName("CONSOLE_COMMENT").HasMaxLength(256);
            // save_to_apu is required and data_store is an optional text of at most 256
            // characters.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.save_to_apu).HasColumnName("SAVE_TO_APU").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.data_store).HasColumnName("DATA_STORE").HasMaxLength(256);
            // Required switches such as logeach and check_occurrence are paired with optional
            // settings, logeach_after, occurrence and reset_after. Those settings may stay null
            // when their switch is off.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.logeach).HasColumnName("LOGEACH").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.logeach_after).HasColumnName("LOGEACH_AFTER");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.check_occurrence).HasColumnName("CHECK_OCCURRENCE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.occurrence).HasColumnName("OCCURRENCE");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.reset_after).HasColumnName("RESET_AFTER");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.ignore_same_event_lookback).HasColumnName("IGNORE_SAME_EVENT_LOOKBACK");
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.url).HasColumnName("URL").HasMaxLength(256);
            // runbook, like description, is unbounded, while url and application stay capped at
            // 256.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.runbook).HasColumnName("RUNBOOK").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.application).HasColumnName("APPLICATION").HasMaxLength(256);
            // Declares IX_NAME with IndexOptions.Unique over name on the shared table. A second
            // rule of any kind with an existing name is refused by the database when saved.
            modelBuilder.Entity<OmegaSDKRuleTable>().HasIndex("IX_NAME", IndexOptions.Unique, e => e.Property(x => x.name));

            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.timeout).HasColumnName("PS_TIMEOUT");
            // Subtype columns carry a per-kind prefix because all kinds share one table. For
            // example, timeout here maps to PS_TIMEOUT while
            // OmegaSDKRuleDeviceConfigurationTable.timeout maps to DCB_BACKUP_TIMEOUT, so the two
            // never share a column. broken_if_timeout is required, while the timeout itself may be
            // null.
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.broken_if_timeout).HasColumnName("BROKEN_IF_PS_TIMEOUT").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.title).HasColumnName("PS_TITILE").HasMaxLength(256);
            // hide_script is a required flag. script below is unbounded while pre_script is capped
            // at 256.
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.hide_script).HasColumnName("HIDE_PS_SCRIPT").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.script).HasColumnName("PS_SCRIPT").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRulePSTable>().Property(c => c.pre_script).HasColumnName("PS_PRE_SCRIPT").HasMaxLength(256);
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRulePSParamTable>()
            .ToTable("VALNEVO_OMEGA_SNMP_RULE_PS_PARAM")
            .HasKey(c => c.uuid);
            // Parameter rows get their own table and, like rules, an application-assigned uuid.
            // They are not part of the rule hierarchy, so they carry no DISCRIMINATOR.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // MOTHER_UUID is the foreign key configured at the end of this block. It holds the
            // uuid of the entity that owns the parameter.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256);
            // type is required. value allows 1024 characters, the widest capped text in this file.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.type).HasColumnName("TYPE").IsRequired();
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().Property(c => c.value).HasColumnName("VALUE").HasMaxLength(1024);
            // HasRequired makes the relationship mandatory: every parameter row must point at an
            // existing owner through mother_uuid. The owner reaches its rows through
            // omegasdkrulepsparams. Saving a parameter whose mother_uuid matches no owner fails on
            // the foreign key.
            modelBuilder.Entity<OmegaSDKRulePSParamTable>().HasRequired(s => s.parent).WithMany(a => a.omegasdkrulepsparams).HasForeignKey(s => s.mother_uuid);
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.context_names).HasColumnName("DPT_CONTEXT_NAMES").IsMaxLength();
            // filter_option and filter_compare are optional, and filter_value holds the compared
            // text up to 256 characters.
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.filter_option).HasColumnName("DPT_FILTER_OPTION");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.filter_compare).HasColumnName("DPT_FILTER_COMPARE");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.filter_value).HasColumnName("DPT_FILTER_VALUE").HasMaxLength(256);
            // The four ping and port flags are required, so each magic-port row stores an explicit
            // true or false for every one.
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_host).HasColumnName("DPT_PING_HOST").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_neighbors).HasColumnName("DPT_PING_NEIGHBORS").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.port_down).HasColumnName("DPT_PORT_DOWN").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.port_status_changed).HasColumnName("DPT_PORT_STATUS_CHANGED").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.correct_port_status_changed).HasColumnName("DPT_CORRECT_PORT_STATUS_CHANGED").IsRequired();
            // Ping blast count, buffer size and TTL are all required. Each row must store all
            // three values.
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_count).HasColumnName("DPT_PING_BLAST_COUNT").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_buffer_size).HasColumnName("DPT_PING_BLAST_BUFFER_SIZE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_ttl).HasColumnName("DPT_PING_BLAST_TTL").IsRequired();
            // Each measured quantity has the same five optional threshold columns, from acceptable
            // operation to major overload, followed by a required save_prd_only flag. This block
            // covers packet loss; latency and the three Mbps groups repeat the shape.
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_loss_acceptable_operation).HasColumnName("DPT_PING_BLAST_LOSS_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_loss_approaching_limit).HasColumnName("DPT_PING_BLAST_LOSS_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_loss_at_limit).HasColumnName("DPT_PING_BLAST_LOSS_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_loss_exceed_limit).HasColumnName("DPT_PING_BLAST_LOSS_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_loss_major_overload).HasColumnName("DPT_PING_BLAST_LOSS_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_loss_save_prd_only).HasColumnName("DPT_PING_BLAST_LOSS_SAVE_PRD_ONLY").IsRequired();
            // Latency thresholds follow the same five-tier pattern as the loss columns above.
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_latency_acceptable_operation).HasColumnName("DPT_PING_BLAST_LATENCY_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_latency_approaching_limit).HasColumnName("DPT_PING_BLAST_LATENCY_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_latency_at_limit).HasColumnName("DPT_PING_BLAST_LATENCY_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_latency_exceed_limit).HasColumnName("DPT_PING_BLAST_LATENCY_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_latency_major_overload).HasColumnName("DPT_PING_BLAST_LATENCY_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.ping_blast_latency_save_prd_only).HasColumnName("DPT_PING_BLAST_LATENCY_SAVE_PRD_ONLY").IsRequired();
            // Inbound Mbps thresholds, again five optional tiers and one required flag.
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.in_mbps_acceptable_operation).HasColumnName("DPT_IN_MBPS_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.in_mbps_approaching_limit).HasColumnName("DPT_IN_MBPS_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.in_mbps_at_limit).HasColumnName("DPT_IN_MBPS_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.in_mbps_exceed_limit).HasColumnName("DPT_IN_MBPS_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.in_mbps_major_overload).HasColumnName("DPT_IN_MBPS_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.in_mbps_save_prd_only).HasColumnName("DPT_IN_MBPS_SAVE_PRD_ONLY").IsRequired();
            // Outbound Mbps thresholds, same layout as the inbound group.
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.out_mbps_acceptable_operation).HasColumnName("DPT_OUT_MBPS_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.out_mbps_approaching_limit).HasColumnName("DPT_OUT_MBPS_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.out_mbps_at_limit).HasColumnName("DPT_OUT_MBPS_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.out_mbps_exceed_limit).HasColumnName("DPT_OUT_MBPS_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.out_mbps_major_overload).HasColumnName("DPT_OUT_MBPS_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.out_mbps_save_prd_only).HasColumnName("DPT_OUT_MBPS_SAVE_PRD_ONLY").IsRequired();
            // Combined in-and-out Mbps thresholds complete the four traffic and ping metric groups
            // of this rule kind.
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.inout_mbps_acceptable_operation).HasColumnName("DPT_INOUT_MBPS_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.inout_mbps_approaching_limit).HasColumnName("DPT_INOUT_MBPS_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.inout_mbps_at_limit).HasColumnName("DPT_INOUT_MBPS_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.inout_mbps_exceed_limit).HasColumnName("DPT_INOUT_MBPS_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.inout_mbps_major_overload).HasColumnName("DPT_INOUT_MBPS_MAJOR_OVERLOAD");
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.inout_mbps_save_prd_only).HasColumnName("DPT_INOUT_MBPS_SAVE_PRD_ONLY").IsRequired();
            // fina closes several subtype blocks below as a required column under each kind's own
            // prefix (DPT_, CISCO_VPN_USER_, VPN_, LINK_ and others). Each kind therefore keeps
            // its own copy in a separate column.
            modelBuilder.Entity<OmegaSDKRuleDeviceMagicPortTable>().Property(c => c.fina).HasColumnName("DPT_FINA").IsRequired();
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.context_names).HasColumnName("CISCO_VPN_USER_CONTEXT_NAMES").IsMaxLength();
            // check_location is unbounded text, and check_multiple is a required flag.
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.check_location).HasColumnName("CISCO_VPN_USER_CHECK_LOCATION").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.check_multiple).HasColumnName("CISCO_VPN_USER_CHECK_MULTIPLE").IsRequired();
            // The duration and bandwidth limits are optional, so a null means no value is stored
            // for that limit.
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.duration_limit).HasColumnName("CISCO_VPN_USER_DURATION_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.in_mbps_limit).HasColumnName("CISCO_VPN_USER_IN_MBPS_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.out_mbps_limit).HasColumnName("CISCO_VPN_USER_OUT_MBPS_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.inout_mbps_limit).HasColumnName("CISCO_VPN_USER_INOUT_MBPS_LIMIT");
            // Each compare column pairs with a 256-character value column: one pair for the user,
            // one for the client.
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.user_compare).HasColumnName("CISCO_VPN_USER_USER_COMPARE");
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.user_value).HasColumnName("CISCO_VPN_USER_USER_VALUE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.client_compare).HasColumnName("CISCO_VPN_USER_CLIENT_COMPARE");
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.client_value).HasColumnName("CISCO_VPN_USER_CLIENT_VALUE").HasMaxLength(256);
            // save_prd_only and fina are the only required values of this kind besides
            // check_multiple.
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.save_prd_only).HasColumnName("CISCO_VPN_USER_SAVE_PRD_ONLY").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().Property(c => c.fina).HasColumnName("CISCO_VPN_USER_FINA").IsRequired();
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable>().Property(c => c.context_names).HasColumnName("CISCO_RA_GLOBAL_CONTEXT_NAMES").IsMaxLength();
            // Global remote-access statistics hold a session total, three bandwidth limits and two
            // drop-packet limits, all optional.
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable>().Property(c => c.session_total).HasColumnName("CISCO_RA_GLOBAL_SESSION_TOTAL");
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable>().Property(c => c.in_mbps_limit).HasColumnName("CISCO_RA_GLOBAL_IN_MBPS_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable>().Property(c => c.out_mbps_limit).HasColumnName("CISCO_RA_GLOBAL_OUT_MBPS_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable>().Property(c => c.inout_mbps_limit).HasColumnName("CISCO_RA_GLOBAL_INOUT_MBPS_LIMIT");
            // Inbound and outbound drop-packet limits are kept in separate columns; there is no
            // combined drop limit.
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable>().Property(c => c.in_drop_packet_limit).HasColumnName("CISCO_RA_GLOBAL_IN_DROP_PACKET_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable>().Property(c => c.out_drop_packet_limit).HasColumnName("CISCO_RA_GLOBAL_OUT_DROP_PACKET_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable>().Property(c => c.save_prd_only).HasColumnName("CISCO_RA_GLOBAL_SAVE_PRD_ONLY").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable>().Property(c => c.fina).HasColumnName("CISCO_RA_GLOBAL_FINA").IsRequired();
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable>().Property(c => c.context_names).HasColumnName("CISCO_RA_BAD_AUTH_CONTEXT_NAMES").IsMaxLength();
            // Both limit_value and past_minutes are required, so a logon-failure rule always
            // stores a count and a time window.
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable>().Property(c => c.limit_value).HasColumnName("CISCO_RA_BAD_AUTH_LIMIT_VALUE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable>().Property(c => c.past_minutes).HasColumnName("CISCO_RA_BAD_AUTH_PAST_MINUTES").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable>().Property(c => c.fina).HasColumnName("CISCO_RA_BAD_AUTH_FINA").IsRequired();
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>().Property(c => c.context_names).HasColumnName("CISCO_TUNNEL_GLOBAL_CONTEXT_NAMES").IsMaxLength();
            // Tunnel global statistics repeat the remote-access global shape field for field, with
            // the CISCO_TUNNEL_GLOBAL_ prefix keeping the columns apart.
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>().Property(c => c.session_total).HasColumnName("CISCO_TUNNEL_GLOBAL_SESSION_TOTAL");
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>().Property(c => c.in_mbps_limit).HasColumnName("CISCO_TUNNEL_GLOBAL_IN_MBPS_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>().Property(c => c.out_mbps_limit).HasColumnName("CISCO_TUNNEL_GLOBAL_OUT_MBPS_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>().Property(c => c.inout_mbps_limit).HasColumnName("CISCO_TUNNEL_GLOBAL_INOUT_MBPS_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>().Property(c => c.in_drop_packet_limit).HasColumnName("CISCO_TUNNEL_GLOBAL_IN_DROP_PACKET_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>().Property(c => c.out_drop_packet_limit).HasColumnName("CISCO_TUNNEL_GLOBAL_OUT_DROP_PACKET_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>().Property(c => c.save_prd_only).HasColumnName("CISCO_TUNNEL_GLOBAL_SAVE_PRD_ONLY").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>().Property(c => c.fina).HasColumnName("CISCO_TUNNEL_GLOBAL_FINA").IsRequired();
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelPeerLostTable>().Property(c => c.context_names).HasColumnName("CISCO_TUNNEL_PEER_LOST_CONTEXT_NAMES").IsMaxLength();
            // Peer-lost rules share the logon-failure shape: a required limit value and a required
            // window in minutes.
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelPeerLostTable>().Property(c => c.limit_value).HasColumnName("CISCO_TUNNEL_PEER_LOST_LIMIT_VALUE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelPeerLostTable>().Property(c => c.past_minutes).HasColumnName("CISCO_TUNNEL_PEER_LOST_PAST_MINUTES").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelPeerLostTable>().Property(c => c.fina).HasColumnName("CISCO_TUNNEL_PEER_LOST_FINA").IsRequired();
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelActivityTable>().Property(c => c.context_names).HasColumnName("CISCO_TUNNEL_VPN_CONTEXT_NAMES").IsMaxLength();
            // Tunnel activity combines an optional session total with the location and
            // multiple-session checks used by the user-activity kind.
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelActivityTable>().Property(c => c.session_total).HasColumnName("CISCO_TUNNEL_VPN_SESSION_TOTAL");
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelActivityTable>().Property(c => c.check_location).HasColumnName("CISCO_TUNNEL_VPN_CHECK_LOCATION").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelActivityTable>().Property(c => c.check_multiple).HasColumnName("CISCO_TUNNEL_VPN_CHECK_MULTIPLE").IsRequired();
            // The create and terminate alert flags are required.
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelActivityTable>().Property(c => c.alert_create_tunnel).HasColumnName("CISCO_TUNNEL_VPN_ALERT_CREATE_TUNNEL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelActivityTable>().Property(c => c.alert_terminate_tunnel).HasColumnName("CISCO_TUNNEL_VPN_ALERT_TERMINATE_TUNNEL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelActivityTable>().Property(c => c.save_prd_only).HasColumnName("CISCO_TUNNEL_VPN_SAVE_PRD_ONLY").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleCISCOVPNTunnelActivityTable>().Property(c => c.fina).HasColumnName("CISCO_TUNNEL_VPN_FINA").IsRequired();
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleGenericVPNTable>().Property(c => c.context_names).HasColumnName("VPN_CONTEXT_NAMES").IsMaxLength();
            // The generic VPN kind adds a vendor text of up to 256 characters. The rest of its
            // fields mirror the tunnel activity fields plus the three bandwidth limits.
            modelBuilder.Entity<OmegaSDKRuleGenericVPNTable>().Property(c => c.vendor).HasColumnName("VPN_VENDOR").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleGenericVPNTable>().Property(c => c.session_total).HasColumnName("VPN_SESSION_TOTAL");
            modelBuilder.Entity<OmegaSDKRuleGenericVPNTable>().Property(c => c.check_location).HasColumnName("VPN_CHECK_LOCATION").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleGenericVPNTable>().Property(c => c.check_multiple).HasColumnName("VPN_CHECK_MULTIPLE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleGenericVPNTable>().Property(c => c.alert_create_tunnel).HasColumnName("VPN_ALERT_CREATE_TUNNEL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleGenericVPNTable>().Property(c => c.alert_terminate_tunnel).HasColumnName("VPN_ALERT_TERMINATE_TUNNEL").IsRequired();
            // Bandwidth limits are optional here, as in the other VPN kinds.
            modelBuilder.Entity<OmegaSDKRuleGenericVPNTable>().Property(c => c.in_mbps_limit).HasColumnName("VPN_IN_MBPS_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleGenericVPNTable>().Property(c => c.out_mbps_limit).HasColumnName("VPN_OUT_MBPS_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleGenericVPNTable>().Property(c => c.inout_mbps_limit).HasColumnName("VPN_INOUT_MBPS_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleGenericVPNTable>().Property(c => c.save_prd_only).HasColumnName("VPN_SAVE_PRD_ONLY").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleGenericVPNTable>().Property(c => c.fina).HasColumnName("VPN_FINA").IsRequired();
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.mib).HasColumnName("SNMP_MIB").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.rule_option).HasColumnName("SNMP_RULE_OPTION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.context_names).HasColumnName("SNMP_CONTEXT_NAMES").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.table_oid).HasColumnName("SNMP_TABLE_OID").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.table_object_name).HasColumnName("SNMP_TABLE_OBJECT_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.filter_oid).HasColumnName("SNMP_FILTER_OID").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.filter_object_name).HasColumnName("SNMP_FILTER_OBJECT_NAME").HasMaxLength(256);
            // The filter type and text comparison are optional; filter_text_value holds the
            // compared text.
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.filter_oid_type).HasColumnName("SNMP_FILTER_OID_TYPE");
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.filter_text_compare).HasColumnName("SNMP_FILTER_TEXT_COMPARE");
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.filter_text_value).HasColumnName("SNMP_FILTER_TEXT_VALUE").HasMaxLength(256);
            // continue_checking is required.
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.continue_checking).HasColumnName("SNMP_CONTINUE_CHECKING").IsRequired();
            // OID and object name are capped at 256, while the syntax text below is unbounded.
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.oid).HasColumnName("SNMP_OID").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.object_name).HasColumnName("SNMP_OBJECT_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.syntax).HasColumnName("SNMP_SYNTAX").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.oid_type).HasColumnName("SNMP_OID_TYPE");
            // Instance columns give an instance OID, its object name and a regular-expression
            // text, each up to 256 characters.
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.instance_oid).HasColumnName("SNMP_INSTANCE_OID").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.instance_object_name).HasColumnName("SNMP_INSTANCE_OBJECT_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.instance_value_regex).HasColumnName("SNMP_INSTANCE_VALUE_REGEX").HasMaxLength(256);
            // calculation is required, while delta_interval and scale may be null.
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.calculation).HasColumnName("SNMP_CALCULATION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.delta_interval).HasColumnName("SNMP_DELTA_INTERVAL");
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.scale).HasColumnName("SNMP_SCALE");
            // text_compare and compare are both required. Their operands text_value, value_1 and
            // value_2 are optional.
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.text_compare).HasColumnName("SNMP_TEXT_COMPARE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.text_value).HasColumnName("SNMP_TEXT_VALUE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.compare).HasColumnName("SNMP_COMPARE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.value_1).HasColumnName("SNMP_VALUE_1");
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.value_2).HasColumnName("SNMP_VALUE_2");
            // The same five optional threshold tiers used by the magic-port kind appear here under
            // the SNMP_ prefix.
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.acceptable_operation).HasColumnName("SNMP_ACCEPTABLE_OPERATION");
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.approaching_limit).HasColumnName("SNMP_APPROACHING_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.at_limit).HasColumnName("SNMP_AT_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.exceed_limit).HasColumnName("SNMP_EXCEED_LIMIT");
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.major_overload).HasColumnName("SNMP_MAJOR_OVERLOAD");
            // subrule_logic is optional. fire_individual, fina and save_prd_only are required.
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.subrule_logic).HasColumnName("SNMP_SUBRULE_LOGIC");
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.fire_individual).HasColumnName("SNMP_FIRE_INDIVIDUAL").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.fina).HasColumnName("SNMP_FINA").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSNMPTable>().Property(c => c.save_prd_only).HasColumnName("SNMP_SAVE_PRD_ONLY").IsRequired();
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>()
            .ToTable("VALNEVO_OMEGA_SNMP_RULE_ONE_OBJECT")
            .HasKey(c => c.uuid);
            // Object rows live in a separate table with an application-assigned uuid. Their column
            // names repeat the SNMP_ ones without a prefix, because only this one entity type is
            // stored here.
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            // rank and subrule_type are required on every object row.
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.rank).HasColumnName("RANK").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.subrule_type).HasColumnName("SUBRULE_TYPE").IsRequired();
            // formula and syntax are unbounded, and the OID and name columns are capped at 256.
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.formula).HasColumnName("FORMULA").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.oid).HasColumnName("OID").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.object_name).HasColumnName("OBJECT_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.syntax).HasColumnName("SYNTAX").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.oid_type).HasColumnName("OID_TYPE");
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.instance_oid).HasColumnName("INSTANCE_OID").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.instance_object_name).HasColumnName("INSTANCE_OBJECT_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.instance_value_regex).HasColumnName("INSTANCE_VALUE_REGEX").HasMaxLength(256);
            // calculation, text_compare and compare are required, as on the SNMP rule itself.
            // Their settings and operands stay optional.
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.calculation).HasColumnName("CALCULATION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.delta_interval).HasColumnName("DELTA_INTERVAL");
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.scale).HasColumnName("SCALE");
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.text_compare).HasColumnName("TEXT_COMPARE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.text_value).HasColumnName("TEXT_VALUE").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.compare).HasColumnName("COMPARE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.value_1).HasColumnName("VALUE_1");
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.value_2).HasColumnName("VALUE_2");
            // var_name holds up to 256 characters.
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().Property(c => c.var_name).HasColumnName("VAR_NAME").HasMaxLength(256);
            // Required relationship: each object row must reference its owner through mother_uuid.
            // The owner lists its rows through omegasdkruleoneobjects.
            modelBuilder.Entity<OmegaSDKRuleOneObjectTable>().HasRequired(s => s.parent).WithMany(a => a.omegasdkruleoneobjects).HasForeignKey(s => s.mother_uuid);
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.mib).HasColumnName("TRP_MIB").HasMaxLength(256);
            // Trap rules are identified by MIB, enterprise OID and name, and trap name, each
            // capped at 256.
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.enterprise_oid).HasColumnName("TRP_ENTERPRISE_OID").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.enterprise_id_name).HasColumnName("TRP_ENTERPRISE_ID_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.trap_name).HasColumnName("TRP_TRAP_NAME").HasMaxLength(256);
            // generic_type is required while specific_type may be null.
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.generic_type).HasColumnName("TRP_GENERIC_TYPE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.specific_type).HasColumnName("TRP_SPECIFIC_TYPE");
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.subrule_logic).HasColumnName("TRP_SUBRULE_LOGIC");
            // The resolve columns mirror the trap name, generic and specific types and subrule
            // logic, all optional.
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.resolve_trap_name).HasColumnName("TRP_RESOLVE_TRAP_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.resolve_generic_type).HasColumnName("TRP_RESOLVE_GENERIC_TYPE");
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.resolve_specific_type).HasColumnName("TRP_RESOLVE_SPECIFIC_TYPE");
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.resolve_subrule_logic).HasColumnName("TRP_RESOLVE_SUBRULE_LOGIC");
            // The identifying variable is stored both by name and by OID, each up to 256
            // characters.
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.id_variable_name).HasColumnName("TRP_ID_VARIABLE_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.id_variable_oid).HasColumnName("TRP_ID_VARIABLE_OID").HasMaxLength(256);
            // message_option and format_option are required.
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.message_option).HasColumnName("TRP_MESSAGE_OPTION").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.format_option).HasColumnName("TRP_FORMAT_OPTION").IsRequired();
            // Both variable texts are unbounded.
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.trap_variables).HasColumnName("TRP_TRAP_VARIABLES").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleSNMPTrapTable>().Property(c => c.resolve_trap_variables).HasColumnName("TRP_RESOLVE_TRAP_VARIABLES").IsMaxLength();
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>()
            .ToTable("VALNEVO_OMEGA_SNMP_RULE_TRAP_ONE_VARIABLE")
            .HasKey(c => c.uuid);
            // Trap-variable rows use their own table and an application-assigned uuid, like the
            // other child tables.
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");
            // The resolve flag is required on every variable row, next to the required rank and
            // subrule_type.
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.resolve).HasColumnName("RESOLVE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.rank).HasColumnName("RANK").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.subrule_type).HasColumnName("SUBRULE_TYPE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.formula).HasColumnName("FORMULA").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.oid).HasColumnName("OID").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.object_name).HasColumnName("OBJECT_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.syntax).HasColumnName("SYNTAX").IsMaxLength();
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.oid_type).HasColumnName("OID_TYPE");
            // No instance or delta_interval columns are configured for this table, unlike the
            // object table; scale is optional.
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.scale).HasColumnName("SCALE");
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.text_compare).HasColumnName("TEXT_COMPARE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.text_value).HasColumnName("TEXT_VALUE").HasMaxLength(256);
            // compare and text_compare are required, while value_1, value_2 and text_value may be
            // null.
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.compare).HasColumnName("COMPARE").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.value_1).HasColumnName("VALUE_1");
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.value_2).HasColumnName("VALUE_2");
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().Property(c => c.var_name).HasColumnName("VAR_NAME").HasMaxLength(256);
            // Required relationship: each variable row must point at its owner through
            // mother_uuid. The owner collects them in omegasdkruleonetrapvars.
            modelBuilder.Entity<OmegaSDKRuleOneTrapVarTable>().HasRequired(s => s.parent).WithMany(a => a.omegasdkruleonetrapvars).HasForeignKey(s => s.mother_uuid);
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleDeviceConfigurationTable>().Property(c => c.backup_only).HasColumnName("DCB_BACKUP_ONLY").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleDeviceConfigurationTable>().Property(c => c.timeout).HasColumnName("DCB_BACKUP_TIMEOUT");
            // fina is required here as in the other subtypes.
            modelBuilder.Entity<OmegaSDKRuleDeviceConfigurationTable>().Property(c => c.fina).HasColumnName("DCB_FINA").IsRequired();
            //-----------------------------------------------------------------------------------------
            modelBuilder.Entity<OmegaSDKRuleLINKConnectivityTable>().Property(c => c.context_names).HasColumnName("LINK_CONTEXT_NAMES").IsMaxLength();
            // The link connectivity kind's two alert flags are required, so both are stored
            // explicitly on every row of this kind.
            modelBuilder.Entity<OmegaSDKRuleLINKConnectivityTable>().Property(c => c.alert_on_lose_neighbor).HasColumnName("LINK_ALERT_ON_LOSE_NEIGHBOR").IsRequired();
            modelBuilder.Entity<OmegaSDKRuleLINKConnectivityTable>().Property(c => c.alert_on_new_link).HasColumnName("LINK_ALERT_ON_NEW_LINK").IsRequired();
            // This is the last setting written to the builder; the method returns nothing.
            modelBuilder.Entity<OmegaSDKRuleLINKConnectivityTable>().Property(c => c.fina).HasColumnName("LINK_FINA").IsRequired();
        }
    }
}
