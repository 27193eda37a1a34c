/*
 * Maps the entity classes onto fixed table and column names when Entity Framework builds the
 * model. Table names come from a lookup keyed by class name. Column names come from an override
 * lookup first and otherwise from a naming rule. Properties named uuid become keys that the code,
 * not the database, fills in. A reflection pass then finds each class with both a parent and a
 * mother_uuid property and sets up a required, cascading link from it to its parent.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace NorveNex
{
    // Mapping of the SIEM model to the tables that the back ends (081/082/168) create: table per entity as their
    // Prepare classes name it, UPPER_CASE columns (camelCase split by '_', record_header fields without
    // prefix, record_lock fields as LOCK_*, RowVersion as ROWVERSION), uuid keys, and child tables joined to their parent by MOTHER_UUID.
    public partial class NorveNexContext
    {
        /// <summary>
        /// Keyed by the plain class name without namespace; a class not listed keeps Entity
        /// Framework's default table name.
        /// </summary>
        public static readonly Dictionary<string, string> TableNames = new Dictionary<string, string>
        {
            { "ArchiveRepositoryTable", "VALNEVO_SIEM_ARCHIVE_REPOSITORY" },
            { "ComplianceAccountManagementTable", "VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT" },
            { "ComplianceComputerManagementTable", "VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT" },
            { "ComplianceDSObjectTable", "VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT" },
            { "ComplianceFileSystemTable", "VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM" },
            { "ComplianceGroupManagementTable", "VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT" },
            { "ComplianceHostSessionTable", "VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION" },
            { "ComplianceHotfixTable", "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX" },
            { "ComplianceKerberosAuthTable", "VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH" },
            { "ComplianceLogArchiveTable", "VALNEVO_COMPLIANCE_LOG_ARCHIVE" },
            { "ComplianceLogonLogoffTable", "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF" },
            { "ComplianceMSITable", "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI" },
            { "ComplianceNPSOperationTable", "VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION" },
            { "CompliancePolicyChangeTable", "VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE" },
            { "ComplianceProcessEventTable", "VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT" },
            { "ComplianceShareAccessTable", "VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS" },
            { "ComplianceShareTable", "VALNEVO_COMPLIANCE_AUDIT_SHARE" },
            { "ComplianceSystemEventTable", "VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT" },
            { "ComplianceTaskEventTable", "VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT" },
            { "ConfigTable", "VALNEVO_SIEM_CONFIGURATION" },
            { "PerfDayValueTable", "VALNEVO_SIEM_PERF_DAY_VALUE" },
            { "PerfValueTable", "VALNEVO_SIEM_PERF_VALUE_MOTHER" },
            { "PolicyParamTable", "VALNEVO_SIEM_POLICY_PARAM" },
            { "PolicyTable", "VALNEVO_SIEM_POLICY" },
            { "SIEMCompleteRuntimeTable", "VALNEVO_SIEM_RUNTIME_STAT" },
            { "ShareDACLTable", "VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL" },
            { "WaterMarkTable", "VALNEVO_SIEM_WATERMARK" },
        };

        // Columns whose name the table scripts spell otherwise than the property (declaring class.property).
        public static readonly Dictionary<string, string> ColumnNames = new Dictionary<string, string>
        {
            { "PerfValueTable.perf_object", "OBJECT" },
            { "PerfValueTable.perf_counter", "COUNTER" },
            { "PerfValueTable.perf_instance", "INSTANCE" },
        };

        // SQLite has no rowversion type: its back end keeps the column plain.
        protected virtual bool UseRowVersion { get { return true; } }

        /// <summary>
        /// The checks run in order and the first match wins: override lookup, RowVersion, STLock
        /// fields, PascalCase names, then the camelCase split.
        /// </summary>
        public static string ColumnName(PropertyInfo property)
        {
            string column;
            // The key uses the declaring class, so an inherited property must be listed under its
            // base class name.
            if (ColumnNames.TryGetValue(property.DeclaringType.Name + "." + property.Name, out column))
                return column;
            string propertyName = property.Name;
            if (propertyName == "RowVersion")
                return "ROWVERSION";
            // STLock fields are only uppercased, never split: a property named ownerName gives
            // LOCK_OWNERNAME. A field already named lock_x reaches the split below and comes out
            // LOCK_X.
            if (property.DeclaringType == typeof(RalriTor.Helper.STLock) && !propertyName.StartsWith("lock_"))
                return "LOCK_" + propertyName.ToUpperInvariant();
            // A name that starts with a capital is not split: ComputerName gives COMPUTERNAME.
            if (char.IsUpper(propertyName[0]))
                return propertyName.ToUpperInvariant();
            // eventTime gives EVENT_TIME, ip4Address gives IP4_ADDRESS and userSID gives USER_SID.
            // Names with no capitals, like perf_counter, only get uppercased.
            return Regex.Replace(propertyName, "([a-z0-9])([A-Z])", "$1_$2").ToUpperInvariant();
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.Types().Where(t => TableNames.ContainsKey(t.Name)).Configure(c => c.ToTable(TableNames[c.ClrType.Name]));
            // Applies to every mapped property, not only those on the listed tables.
            modelBuilder.Properties().Configure(c => c.HasColumnName(ColumnName(c.ClrPropertyInfo)));
            // With no database-generated value, each uuid must be set before insert.
            modelBuilder.Properties<Guid>().Where(p => p.Name == "uuid").Configure(c => c.IsKey().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None));
            modelBuilder.Properties<DateTime>().Configure(c => c.HasColumnType("datetime"));
            // Only a context that overrides UseRowVersion to false skips this, leaving the byte
            // array as a plain column.
            if (UseRowVersion)
                modelBuilder.Properties<byte[]>().Where(p => p.Name == "RowVersion").Configure(c => c.IsRowVersion());

            // Reflection is needed because the child and parent types are known only at run time,
            // and the generic MapChild needs them as type arguments.
            MethodInfo mapChild = typeof(NorveNexContext).GetMethod("MapChild", BindingFlags.NonPublic | BindingFlags.Static);
            foreach (Type child in typeof(NorveNexContext).Assembly.GetTypes().Where(t => TableNames.ContainsKey(t.Name)))
            {
                PropertyInfo parent = child.GetProperty("parent");
                // Both properties are required; a class with only one of them gets no parent link
                // here.
                if (parent != null && child.GetProperty("mother_uuid") != null)
                    mapChild.MakeGenericMethod(child, parent.PropertyType).Invoke(null, new object[] { modelBuilder });
            }
        }

        static void MapChild<TChild, TParent>(DbModelBuilder modelBuilder) where TChild : class where TParent : class
        {
            ParameterExpression c = Expression.Parameter(typeof(TChild), "c");
            ParameterExpression p = Expression.Parameter(typeof(TParent), "p");
            // Only a property typed exactly ICollection of the child counts, so a List or
            // IEnumerable property is not used as the inverse.
            PropertyInfo children = typeof(TParent).GetProperties().FirstOrDefault(x => x.PropertyType == typeof(ICollection<TChild>));
            var required = modelBuilder.Entity<TChild>().HasRequired(Expression.Lambda<Func<TChild, TParent>>(Expression.Property(c, "parent"), c));
            // If the parent has no such collection, the link is one-way, from child to parent
            // only.
            var many = children != null
                ? required.WithMany(Expression.Lambda<Func<TParent, ICollection<TChild>>>(Expression.Property(p, children), p))
                : required.WithMany();
            // Deleting a parent row also deletes its child rows. mother_uuid must be a
            // non-nullable Guid to fit this key expression.
            many.HasForeignKey(Expression.Lambda<Func<TChild, Guid>>(Expression.Property(c, "mother_uuid"), c)).WillCascadeOnDelete(true);
        }
    }
}
