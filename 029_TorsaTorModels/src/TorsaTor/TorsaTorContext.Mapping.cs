/*
 * Configures the Entity Framework code-first model for TorsaTorContext through conventions instead
 * of per-entity code. OnModelCreating names tables from TableNames, names every column through
 * ColumnName and makes each Guid uuid the key. It maps DateTime to datetime and, unless a subclass
 * turns UseRowVersion off, makes RowVersion a concurrency token. It then scans the assembly and
 * calls the generic MapChild for each listed type that has a parent and a mother_uuid property.
 * Both dictionaries are static and shared by every context instance.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace TorsaTor
{
    // Mapping of the Omega model to the tables that the back ends (030/031/032) create: table per entity as their
    // Prepare classes name it, UPPER_CASE columns (record_header fields without prefix, RowVersion as ROWVERSION),
    // uuid keys, and child tables joined to their parent by MOTHER_UUID with cascade delete.
    public partial class TorsaTorContext
    {
        /// <summary>
        /// Keyed by the CLR type's simple Name, without namespace. A type missing here keeps Entity
        /// Framework's default table name. It is also skipped by the child scan in OnModelCreating,
        /// so a new child entity needs an entry here to get its MOTHER_UUID relation.
        /// </summary>
        public static readonly Dictionary<string, string> TableNames = new Dictionary<string, string>
        {
            { "BookmarkTable", "VALNEVO_OMEGA_REALTIME_BOOKMARK" },
            { "DeviceConfigurationExecJobTable", "VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE" },
            { "DeviceConfigurationTaskTable", "VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK" },
            { "OmegaAgentTable", "VALNEVO_OMEGA_AGENT" },
            { "OmegaBaselineRuleTable", "VALNEVO_OMEGA_BASELINE_RULE" },
            { "OmegaConfigTable", "VALNEVO_OMEGA_CONFIGURATION" },
            { "OmegaDaughterEventKeywordTable", "VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD" },
            { "OmegaDaughterEventTable", "VALNEVO_OMEGA_DAUGHTER_EVENT" },
            { "OmegaDaughterTable", "VALNEVO_OMEGA_DAUGHTER" },
            { "OmegaEasyAutomatorTable", "VALNEVO_OMEGA_EASY_AUTOMATOR" },
            { "OmegaExcessiveAuditFailureTable", "VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE" },
            { "OmegaExecJobTable", "VALNEVO_OMEGA_EXECJOBS" },
            { "OmegaJobWatermarkTable", "VALNEVO_OMEGA_JOBWATERMARK" },
            { "OmegaLicenseProductTable", "VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH" },
            { "OmegaLicenseTable", "VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH" },
            { "OmegaNetworkScanIPRangeTable", "VALNEVO_OMEGA_NETWORK_SCAN_IP_RANGE" },
            { "OmegaNetworkScanTable", "VALNEVO_OMEGA_NETWORK_SCAN" },
            { "OmegaPerfLastValueTable", "VALNEVO_OMEGA_PERF_LASTVAL" },
            { "OmegaRDLTable", "PELVATRA_OMEGA_RDL" },
            { "OmegaRelatorAlertTable", "VALNEVO_OMEGA_RELATOR_ALERT" },
            { "OmegaRelatorEscalationTable", "VALNEVO_OMEGA_RELATOR_ESCALATION" },
            { "OmegaRelatorMGroupTable", "VALNEVO_OMEGA_RELATOR_MGROUP" },
            { "OmegaRelatorNotificationTable", "VALNEVO_OMEGA_RELATOR_RESOLUTE_NOTIFICATION" },
            { "OmegaRelatorRuleTable", "VALNEVO_OMEGA_RELATOR_RULE" },
            { "OmegaRelatorScheduleExcludeTable", "VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE" },
            { "OmegaRelatorScheduleTable", "VALNEVO_OMEGA_RELATOR_SCHEDULE" },
            { "OmegaRelatorTable", "VALNEVO_OMEGA_RELATOR" },
            { "OmegaReportColumnTable", "VALNEVO_OMEGA_REPORT_COLUMN" },
            { "OmegaReportGroupItemTable", "VALNEVO_OMEGA_REPORT_GROUP_ITEM" },
            { "OmegaReportGroupTable", "VALNEVO_OMEGA_REPORT_GROUP" },
            { "OmegaReportNodeTable", "VALNEVO_OMEGA_REPORT_NODE" },
            { "OmegaReportParamTable", "VALNEVO_OMEGA_REPORT_PARAM" },
            { "OmegaReportPerfTable", "VALNEVO_OMEGA_REPORT_PERF_OBJECT" },
            { "OmegaReportTable", "VALNEVO_OMEGA_REPORT" },
            { "OmegaRuleDownCascadeLogicTable", "VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC" },
            { "OmegaRuleDownScriptTable", "VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT" },
            { "OmegaRuleExecutionTable", "VALNEVO_OMEGA_BAD_RULE_STAT" },
            { "OmegaRuleExtraTable", "VALNEVO_OMEGA_RULE_EXTRA" },
            { "OmegaRuleOneCounterTable", "VALNEVO_OMEGA_BASELINE_RULE_ONE_COUNTER" },
            { "OmegaRuleOneProcTable", "VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS" },
            { "OmegaRuleOneServiceTable", "VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE" },
            { "OmegaRulePSParamTable", "VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM" },
            { "OmegaRuleUnixParamTable", "VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM" },
            { "OmegaRuleWMIParamTable", "VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM" },
            { "OmegaSLAStatusTable", "VALNEVO_OMEGA_SLA_STATUS" },
            { "OmegaTaskStateTable", "VALNEVO_OMEGA_TASK_STATE" },
            { "OmegaWorkflowAlertTable", "VALNEVO_OMEGA_WORKFLOW_ALERT" },
            { "OmegaWorkflowEscalationTable", "VALNEVO_OMEGA_WORKFLOW_ESCALATION" },
            { "OmegaWorkflowNotificationTable", "VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION" },
            { "OmegaWorkflowScheduleExcludeTable", "VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE" },
            { "OmegaWorkflowScheduleTable", "VALNEVO_OMEGA_WORKFLOW_SCHEDULE" },
            { "OmegaWorkflowStepTable", "VALNEVO_OMEGA_WORKFLOW_STEP" },
            { "OmegaWorkflowTable", "VALNEVO_OMEGA_WORKFLOW" },
            { "PendingUpdateTable", "VALNEVO_PENDING_UPDATE" },
            { "ScanCredentialTable", "VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL" },
            { "ScanNetworkSegmentTable", "VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT" },
            { "WindowsUpdateManagerTable", "VALNEVO_OMEGA_WUS" },
            { "WorkflowAuditTable", "VALNEVO_OMEGA_WORKFLOW_AUDIT" },
            { "WorkflowStepAuditTable", "VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT" },
            { "WorkflowStepMachineAuditTable", "VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT" },
            { "WorkflowStepMachineUpdateAuditTable", "VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT" },
        };

        // Columns whose name the table scripts spell otherwise than the property (declaring class.property).
        public static readonly Dictionary<string, string> ColumnNames = new Dictionary<string, string>
        {
            { "OmegaNetworkScanADTable.user", "AD_USER" },
            { "OmegaNetworkScanADTable.password", "AD_PASSWORD" },
            { "OmegaNetworkScanVimTable.user", "VIM_USER" },
            { "OmegaNetworkScanVimTable.password", "VIM_PASSWORD" },
            { "OmegaNetworkScanVimTable.port", "VIM_PORT" },
            { "OmegaNetworkScanSnmpTable.timeout", "SNMP_TIMEOUT" },
            { "OmegaNetworkScanSnmpTable.retry", "SNMP_RETRY" },
            { "OmegaNetworkScanSnmpTable.thread_limit", "SNMP_THREAD_LIMIT" },
            { "OmegaNetworkScanIPTable.start_ip_address", "PING_START_IP_ADDRESS" },
            { "OmegaNetworkScanIPTable.end_ip_address", "PING_END_IP_ADDRESS" },
            { "OmegaNetworkScanIPTable.mask_ip_address", "PING_MASK_IP_ADDRESS" },
            { "OmegaNetworkScanIPTable.timeout", "PING_TIMEOUT" },
            { "OmegaNetworkScanIPTable.retry", "PING_RETRY" },
            { "OmegaNetworkScanIPTable.thread_limit", "PING_THREAD_LIMIT" },
            { "OmegaNetworkScanPrinterTable.machines", "PRINTER_MACHINES" },
            { "OmegaNetworkScanPrinterTable.licensed_only", "PRINTER_LICENSED_ONLY" },
            { "OmegaNetworkScanPrinterTable.method", "PRINTER_METHOD" },
            { "OmegaNetworkScanAzureTable.ApplicationId", "APPLICATIONID" },
            { "OmegaNetworkScanAzureTable.DirectoryId", "DIRECTORYID" },
            { "OmegaNetworkScanAzureTable.CertificateThumbPrint", "CERTIFICATETHUMBPRINT" },
            { "OmegaNetworkScanIPRangeTable.start_ip_address", "PING_START_IP_ADDRESS" },
            { "OmegaNetworkScanIPRangeTable.end_ip_address", "PING_END_IP_ADDRESS" },
            { "OmegaNetworkScanIPRangeTable.network_mask", "PING_MASK_IP_ADDRESS" },
            { "OmegaNetworkScanIPRangeTable.comment", "PING_COMMENT_IP_ADDRESS" },
            { "BookmarkTable.bManagedSwitch", "IS_MANAGED_DEVICE" },
            { "BookmarkTable.bLicensed", "IS_LICENSED" },
            { "BookmarkTable.bShowIgnored", "SHOW_IGNORED" },
            { "BookmarkTable.bShowUpPortAlwasy", "SHOW_UP_PORT_ALWAYS" },
            { "OmegaReportTable.TrustServerCertificate", "TRUSTSERVERCERTIFICATE" },
            { "OmegaReportTable.use_average", "USE_DATA_AVER" },
            { "OmegaReportTable.use_max", "USE_DATA_MAX" },
            { "OmegaReportTable.use_min", "USE_DATA_MIN" },
            { "OmegaReportTable.use_last", "USE_DATA_LAST" },
            { "OmegaReportTable.auto_range", "DATA_AUTO_RANGE" },
            { "OmegaReportTable.topN", "PERF_TOP_N" },
            { "OmegaReportTable.ascending", "PERF_ASCENDING" },
            { "OmegaReportTable.top_on", "PERF_TOP_N_METRIC" },
            { "OmegaReportTable.tag", "PERF_TAG" },
        };

        // SQLite has no rowversion type: its back end keeps the column plain.
        protected virtual bool UseRowVersion { get { return true; } }

        /// <summary>
        /// Resolves a column name in three steps: an entry in ColumnNames, then the fixed
        /// ROWVERSION, then a generated name. The dictionary key uses DeclaringType, so a property
        /// inherited from a base class is looked up under the base class's name.
        /// </summary>
        public static string ColumnName(PropertyInfo property)
        {
            string column;
            // This lookup runs first, so an entry here can override even RowVersion.
            if (ColumnNames.TryGetValue(property.DeclaringType.Name + "." + property.Name, out column))
                return column;
            string propertyName = property.Name;
            // RowVersion is special-cased because the rule below would turn it into ROW_VERSION.
            if (propertyName == "RowVersion")
                return "ROWVERSION";
            // Inserts an underscore wherever a lower-case letter or digit is followed by an
            // upper-case letter, then upper-cases with the invariant culture so the result does
            // not depend on the locale. MotherUuid gives MOTHER_UUID; mother_uuid is left alone by
            // the regex and gives MOTHER_UUID; IPAddress has no lower-then-upper pair and gives
            // IPADDRESS. bLicensed would give B_LICENSED, hence its ColumnNames entry.
            return Regex.Replace(propertyName, "([a-z0-9])([A-Z])", "$1_$2").ToUpperInvariant();
        }

        /// <summary>
        /// MapChild declares a Guid foreign key, so it only fits parents whose key is the Guid uuid
        /// set as key here.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // The lookup uses ClrType.Name, the same key the filter tested.
            modelBuilder.Types().Where(t => TableNames.ContainsKey(t.Name)).Configure(c => c.ToTable(TableNames[c.ClrType.Name]));
            // Applies to every property of every entity in the model, listed in TableNames or not.
            modelBuilder.Properties().Configure(c => c.HasColumnName(ColumnName(c.ClrPropertyInfo)));
            // Only a Guid property named exactly uuid becomes the key.
            // DatabaseGeneratedOption.None means the application must assign the Guid before
            // insert.
            modelBuilder.Properties<Guid>().Where(p => p.Name == "uuid").Configure(c => c.IsKey().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None));
            modelBuilder.Properties<DateTime>().Configure(c => c.HasColumnType("datetime"));
            // When a subclass returns false, RowVersion is still mapped, as a plain ROWVERSION
            // column with no concurrency check.
            if (UseRowVersion)
                modelBuilder.Properties<byte[]>().Where(p => p.Name == "RowVersion").Configure(c => c.IsRowVersion());

            // Looked up by name because MapChild is closed over types known only at run time.
            // Renaming MapChild or making it public leaves mapChild null, and the call below then
            // throws.
            MethodInfo mapChild = typeof(TorsaTorContext).GetMethod("MapChild", BindingFlags.NonPublic | BindingFlags.Static);
            // Scans every type in this assembly, so any class whose simple name is in TableNames
            // is considered.
            foreach (Type child in typeof(TorsaTorContext).Assembly.GetTypes().Where(t => TableNames.ContainsKey(t.Name)))
            {
                PropertyInfo parent = child.GetProperty("parent");
                // Both properties are needed: parent supplies TParent and mother_uuid becomes the
                // foreign key. mother_uuid must be a Guid, otherwise building the key lambda in
                // MapChild throws.
                if (parent != null && child.GetProperty("mother_uuid") != null)
                    mapChild.MakeGenericMethod(child, parent.PropertyType).Invoke(null, new object[] { modelBuilder });
            }
        }

        /// <summary>
        /// Uses expression trees to build the same chain as Entity&lt;TChild&gt;().HasRequired(c
        /// =&gt; c.parent).WithMany(p =&gt; children).HasForeignKey(c =&gt;
        /// c.mother_uuid).WillCascadeOnDelete(true).
        /// </summary>
        static void MapChild<TChild, TParent>(DbModelBuilder modelBuilder) where TChild : class where TParent : class
        {
            ParameterExpression c = Expression.Parameter(typeof(TChild), "c");
            ParameterExpression p = Expression.Parameter(typeof(TParent), "p");
            // Matches the parent's back-collection only by the exact type ICollection<TChild>, so
            // a List<TChild> property is not found. If several properties match, the first one
            // returned is used.
            PropertyInfo children = typeof(TParent).GetProperties().FirstOrDefault(x => x.PropertyType == typeof(ICollection<TChild>));
            // HasRequired makes the parent mandatory, so every child must reference a parent.
            var required = modelBuilder.Entity<TChild>().HasRequired(Expression.Lambda<Func<TChild, TParent>>(Expression.Property(c, "parent"), c));
            // When the parent has no matching collection, the relation is still mapped, only in
            // one direction.
            var many = children != null
                ? required.WithMany(Expression.Lambda<Func<TParent, ICollection<TChild>>>(Expression.Property(p, children), p))
                : required.WithMany();
            // Deleting a parent also deletes its children.
            many.HasForeignKey(Expression.Lambda<Func<TChild, Guid>>(Expression.Property(c, "mother_uuid"), c)).WillCascadeOnDelete(true);
        }
    }
}
