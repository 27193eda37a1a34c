/*
 * Defines one table-preparation class per compliance audit category. Each class is a subclass of
 * PrepareSqlTables that gives the base constructor a connection string, a null second argument and
 * a fixed table name. Each class reports the simple name of a matching model type through
 * GetSchemaCheckObjectName. Each returns, from GetCreationScript, two T-SQL statements in a fixed
 * order: a CREATE TABLE, then a CREATE INDEX on that table. All ten tables share the same leading
 * eight columns and the same machine-then-time index, and differ only in their category-specific
 * columns.
 */
using System.Collections.Generic;
using System.Linq;
using SolvaTia.Common;
using NorveNex.Models;

namespace SolvaTia.ADO
{
    /// <summary>
    /// Table and index for file-system audit events. Besides REMARKS, ACCESSES is the one column
    /// kept as ntext rather than nvarchar.
    /// </summary>
    public class PrepareComplianceFileSystemTable : PrepareSqlTables
    {
        /// <summary>
        /// Passes the connection string, a null second argument and the table name to the base. The
        /// name must match the identifier written in both scripts below, because nothing here
        /// derives one from the other.
        /// </summary>
        public PrepareComplianceFileSystemTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM")
        {
        }

        /// <summary>
        /// typeof(...).Name yields the simple class name with no namespace, e.g.
        /// "ComplianceFileSystemTable", so renaming that model class changes the value returned
        /// here.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceFileSystemTable).Name; }

        /// <summary>
        /// Builds a new list on every call, so each caller gets its own array and changing it does
        /// not affect later calls.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // Only UUID and MACHINE_VC256 are NOT NULL, so every insert must supply a unique GUID
            // and a machine name, and every other column accepts NULL. Under SQL Server's default
            // settings, a string longer than 256 characters sent to an nvarchar(256) column raises
            // a truncation error instead of being cut short.
            list.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[OBJECT_SERVER_VC256] [nvarchar](256) NULL,
	[OPERATION_TYPE_VC256] [nvarchar](256) NULL,
	[OBJECT_TYPE_VC256] [nvarchar](256) NULL,
	[OBJECT_NAME_VC256] [nvarchar](256) NULL,
	[HANDLE_ID_VC256] [nvarchar](256) NULL,
	[OPERATION_ID_VC256] [nvarchar](256) NULL,
	[PRIMARY_USER_NAME_VC256] [nvarchar](256) NULL,
	[PRIMARY_DOMAIN_VC256] [nvarchar](256) NULL,
	[PRIMARY_LOGIN_ID_VC256] [nvarchar](256) NULL,
	[CLIENT_USER_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_DOMAIN_VC256] [nvarchar](256) NULL,
	[CLIENT_LOGIN_ID_VC256] [nvarchar](256) NULL,
	[RESTRICTED_SID_COUNT_VC256] [nvarchar](256) NULL,
	[ACCESSES_TX1024] [ntext] NULL,
	[PROCESS_ID_VC256] [nvarchar](256) NULL,
	[PROCESS_NAME_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[TRANSACTION_ID_VC256] [nvarchar](256) NULL,
	[CLIENT_MC_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_HOST_NAME_VC256] [nvarchar](256) NULL,
	[ACCESS_MASK_VC256] [nvarchar](256) NULL
)
");
            // Must run after the CREATE TABLE because it references that table. The index name
            // contains hyphens, so the square brackets are needed for T-SQL to read it as one
            // identifier. With MACHINE_VC256 as the leading key, queries that filter by machine
            // can seek and read rows in time order, but a filter on EVENT_TIME_UTC alone cannot
            // seek on this index.
            list.Add(@"
CREATE INDEX [IX_MACHINE_F774AF63-7A4F-4811-8D21-DAE62C0D255D] ON [VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");
            // Returns exactly two statements: the table script at position 0 and the index script
            // at position 1.
            return list.ToArray();
        }
    }

    /// <summary>
    /// Group management audit table. It adds three ntext attribute columns (text, new value, old
    /// value) to the shared event columns.
    /// </summary>
    public class PrepareComplianceGroupManagementTable : PrepareSqlTables
    {
        /// <summary>
        /// Same base call as the other classes; only the table name differs.
        /// </summary>
        public PrepareComplianceGroupManagementTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT")
        {
        }

        /// <summary>
        /// Returns "ComplianceGroupManagementTable", the model's simple name without its namespace.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceGroupManagementTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // ntext columns cannot be index key columns, so the three attribute columns could not
            // be added to the machine/time index or searched through any index.
            list.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[GROUP_MGMT_TYPE_VC256] [nvarchar](256) NULL,
	[GROUP_TYPE_VC256] [nvarchar](256) NULL,
	[GROUP_SCOPE_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[ACCOUNT_SID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[CALLER_LOGON_ID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[SAM_ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[SID_HISTORY_VC256] [nvarchar](256) NULL,
	[LOGON_HOURS_VC256] [nvarchar](256) NULL,
	[MEMBER_NAME_VC256] [nvarchar](256) NULL,
	[MEMBER_SID_VC256] [nvarchar](256) NULL,
	[ATTRIBUTES_TEXT_TX1024] [ntext] NULL,
	[ATTRIBUTES_NEW_VALUE_TX1024] [ntext] NULL,
	[ATTRIBUTES_OLD_VALUE_TX1024] [ntext] NULL
)
");
            // Each index name in this file ends in a different suffix, so no two CREATE INDEX
            // statements use the same name.
            list.Add(@"
CREATE INDEX [IX_MACHINE_278FAD5F-3D03-4580-89E2-CD724ECEE25F] ON [VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");
            return list.ToArray();
        }
    }

    /// <summary>
    /// Host session audit table, one of the narrow ones, with six category columns after the shared
    /// eight.
    /// </summary>
    public class PrepareComplianceHostSessionTable : PrepareSqlTables
    {
        public PrepareComplianceHostSessionTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION")
        {
        }

        /// <summary>
        /// Returns the simple name of ComplianceHostSessionTable.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceHostSessionTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // EVENT_TIME_UTC is SQL datetime, whose range begins far later than .NET
            // DateTime.MinValue. An unset DateTime (MinValue) sent to this column is therefore
            // rejected, not stored. Stored values are also rounded to steps of about 3.33 ms.
            list.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[USER_NAME_VC256] [nvarchar](256) NULL,
	[DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGON_ID_VC256] [nvarchar](256) NULL,
	[SESSION_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_ADDRESS_VC256] [nvarchar](256) NULL
)
");
            list.Add(@"
CREATE INDEX [IX_MACHINE_94125835-B809-442C-A199-A07A1843D07D] ON [VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");
            return list.ToArray();
        }
    }

    /// <summary>
    /// Kerberos authentication audit table. Port, result code and encryption type are nvarchar, not
    /// int.
    /// </summary>
    public class PrepareComplianceKerberosAuthTable : PrepareSqlTables
    {
        public PrepareComplianceKerberosAuthTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH")
        {
        }

        /// <summary>
        /// Returns the simple name of ComplianceKerberosAuthTable.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceKerberosAuthTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // Because CLIENT_PORT_VC256 and RESULT_CODE_VC256 are strings, SQL comparisons on them
            // order text, not numbers: '10' sorts before '9'.
            list.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[USERNAME_VC256] [nvarchar](256) NULL,
	[REALM_NAME_VC256] [nvarchar](256) NULL,
	[USER_ID_VC256] [nvarchar](256) NULL,
	[SERVICE_NAME_VC256] [nvarchar](256) NULL,
	[SERVICE_ID_VC256] [nvarchar](256) NULL,
	[CLIENT_HOSTNAME_VC256] [nvarchar](256) NULL,
	[CLIENT_ADDRESS_VC256] [nvarchar](256) NULL,
	[CLIENT_PORT_VC256] [nvarchar](256) NULL,
	[TICKET_OPTIONS_VC256] [nvarchar](256) NULL,
	[RESULT_CODE_VC256] [nvarchar](256) NULL,
	[RESULT_CODE_TEXT_VC256] [nvarchar](256) NULL,
	[ENCRYPTION_TYPE_VC256] [nvarchar](256) NULL,
	[PRE_AUTH_TYPE_VC256] [nvarchar](256) NULL,
	[CERT_ISSUER_VC256] [nvarchar](256) NULL,
	[CERT_SN_VC256] [nvarchar](256) NULL,
	[CERT_THUMBPRINT_VC256] [nvarchar](256) NULL
)
");
            list.Add(@"
CREATE INDEX [IX_MACHINE_37B15941-7461-4421-868F-6295EFB05E3F] ON [VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");
            return list.ToArray();
        }
    }

    /// <summary>
    /// Logon/logoff audit table. It is the only table here with a second datetime column, and it
    /// has an int status column beyond the shared ones.
    /// </summary>
    public class PrepareComplianceLogonLogoffTable : PrepareSqlTables
    {
        public PrepareComplianceLogonLogoffTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF")
        {
        }

        public override string GetSchemaCheckObjectName() { return typeof(ComplianceLogonLogoffTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // LOGOFF_EVENT_TIME_UTC is not part of the index, so a lookup by logoff time cannot
            // seek on it. LOGON_STATUS_INT is one of the few int columns outside the shared block.
            list.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[USERNAME_VC256] [nvarchar](256) NULL,
	[CLIENT_MC_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_HOST_NAME_VC256] [nvarchar](256) NULL,
	[USER_SID_VC256] [nvarchar](256) NULL,
	[LOGON_ID_VC256] [nvarchar](256) NULL,
	[DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGON_TYPE_VC256] [nvarchar](256) NULL,
	[LOGON_PROCESS_VC256] [nvarchar](256) NULL,
	[AUTHENTICATION_PACKAGE_VC256] [nvarchar](256) NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[CALLER_LOGON_ID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[SOURCE_PORT_VC256] [nvarchar](256) NULL,
	[ERROR_CODE_VC256] [nvarchar](256) NULL,
	[ERROR_CODE_TEXT_VC256] [nvarchar](256) NULL,
	[LOGON_STATUS_INT] [int] NULL,
	[LOGOFF_EVENT_TIME_UTC] [datetime] NULL
)
");
            // Like every index here it is not UNIQUE, so several events from the same machine with
            // the same EVENT_TIME_UTC are allowed.
            list.Add(@"
CREATE INDEX [IX_MACHINE_480A7500-B644-4E21-9E67-1D5541A95F6D] ON [VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");
            return list.ToArray();
        }
    }

    /// <summary>
    /// Network policy server audit table, the widest in the file, with 32 category columns after
    /// the eight shared ones.
    /// </summary>
    public class PrepareComplianceNPSOperationTable : PrepareSqlTables
    {
        public PrepareComplianceNPSOperationTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION")
        {
        }

        /// <summary>
        /// Returns the simple name of ComplianceNPSOperationTable.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceNPSOperationTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // The IPv4 and IPv6 NAS addresses are separate nullable columns, so a row can hold
            // either, both or neither. REASON and HELP_URL are the ntext columns beyond REMARKS.
            list.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[CALLER_CANONICAL_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[ACCOUNT_SID_VC256] [nvarchar](256) NULL,
	[CANONICAL_NAME_VC256] [nvarchar](256) NULL,
	[OS_VERSION_VC256] [nvarchar](256) NULL,
	[CALLED_STATION_VC256] [nvarchar](256) NULL,
	[CALLING_STATION_VC256] [nvarchar](256) NULL,
	[NAS_IPV4_ADDRESS_VC256] [nvarchar](256) NULL,
	[NAS_IPV6_ADDRESS_VC256] [nvarchar](256) NULL,
	[NAS_IDENTIFIER_VC256] [nvarchar](256) NULL,
	[NAS_PORT_TYPE_VC256] [nvarchar](256) NULL,
	[NAS_PORT_VC256] [nvarchar](256) NULL,
	[CLIENT_MC_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_HOST_NAME_VC256] [nvarchar](256) NULL,
	[REQUEST_POLICY_NAME_VC256] [nvarchar](256) NULL,
	[NETWORK_POLICY_NAME_VC256] [nvarchar](256) NULL,
	[AUTHENTICATION_PROVIDER_VC256] [nvarchar](256) NULL,
	[AUTHENTICATION_SERVER_VC256] [nvarchar](256) NULL,
	[AUTHENTICATION_TYPE_VC256] [nvarchar](256) NULL,
	[EAP_TYPE_VC256] [nvarchar](256) NULL,
	[ACCOUNT_SESSION_ID_VC256] [nvarchar](256) NULL,
	[RESULT_VC256] [nvarchar](256) NULL,
	[SESSION_IDENTIFIER_VC256] [nvarchar](256) NULL,
	[REASON_CODE_VC256] [nvarchar](256) NULL,
	[REASON_TX1024] [ntext] NULL,
	[EXTENDED_RESULT_VC256] [nvarchar](256) NULL,
	[HELP_URL_TX1024] [ntext] NULL,
	[SYSTEM_HEALTH_VLD_RESULT_VC256] [nvarchar](256) NULL,
	[QUARANTINE_GRACE_TIME_VC256] [nvarchar](256) NULL
)
");
            list.Add(@"
CREATE INDEX [IX_MACHINE_74DA660A-3A5A-4B76-A66F-C36F7EF8053F] ON [VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");
            return list.ToArray();
        }
    }

    /// <summary>
    /// Policy change audit table. Password, lockout and domain settings are stored as nvarchar
    /// strings, so ages, lengths and thresholds are kept as text.
    /// </summary>
    public class PrepareCompliancePolicyChangeTable : PrepareSqlTables
    {
        public PrepareCompliancePolicyChangeTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE")
        {
        }

        /// <summary>
        /// Returns the simple name of CompliancePolicyChangeTable.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return typeof(CompliancePolicyChangeTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // Apart from REMARKS, MODIFIED_PROPS is the only ntext column here, so it is the one
            // place for text with no length limit.
            list.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[CALLER_LOGON_ID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[MIN_PASSWORD_AGE_VC256] [nvarchar](256) NULL,
	[MAX_PASSWORD_AGE_VC256] [nvarchar](256) NULL,
	[FORCE_LOGOFF_VC256] [nvarchar](256) NULL,
	[LOCKOUT_THRESHOLD_VC256] [nvarchar](256) NULL,
	[LOCKOUT_OBSERV_WINDOW_VC256] [nvarchar](256) NULL,
	[LOCKOUT_DURATION_VC256] [nvarchar](256) NULL,
	[PASSWORD_PROP_VC256] [nvarchar](256) NULL,
	[MIN_PASSWORD_LENGTH_VC256] [nvarchar](256) NULL,
	[PASSWORD_HIST_LENGTH_VC256] [nvarchar](256) NULL,
	[MACH_ACCOUNT_QUOTA_VC256] [nvarchar](256) NULL,
	[MIXED_DOMAIN_MODE_VC256] [nvarchar](256) NULL,
	[DOMAIN_BEHAV_VERSION_VC256] [nvarchar](256) NULL,
	[OEM_INFO_VC256] [nvarchar](256) NULL,
	[MODIFIED_PROPS_TX1024] [ntext] NULL
)
");
            list.Add(@"
CREATE INDEX [IX_MACHINE_52AD9B84-7078-4295-828D-A86964969248] ON [VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");
            return list.ToArray();
        }
    }

    /// <summary>
    /// Process event audit table. IMAGE_FILE_NAME is widened to nvarchar(1024), four times the 256
    /// used for the other strings.
    /// </summary>
    public class PrepareComplianceProcessEventTable : PrepareSqlTables
    {
        public PrepareComplianceProcessEventTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT")
        {
        }

        /// <summary>
        /// Returns the simple name of ComplianceProcessEventTable.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceProcessEventTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // A path of 300 characters fits in IMAGE_FILE_NAME_VC1024 but would fail in any of the
            // 256-wide columns, such as PROCESS_ID_VC256.
            list.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGON_ID_VC256] [nvarchar](256) NULL,
	[PROCESS_ID_VC256] [nvarchar](256) NULL,
	[CREATOR_PROCESS_ID_VC256] [nvarchar](256) NULL,
	[IMAGE_FILE_NAME_VC1024] [nvarchar](1024) NULL,
	[TOKEN_ELEVATION_TYPE_VC256] [nvarchar](256) NULL,
	[EXIT_STATUS_VC256] [nvarchar](256) NULL
)
");
            list.Add(@"
CREATE INDEX [IX_MACHINE_4C4B26D1-655E-4C19-B65C-D1ACDD453328] ON [VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");
            return list.ToArray();
        }
    }

    /// <summary>
    /// System event audit table, the narrowest here: the eight shared columns plus one event-type
    /// column.
    /// </summary>
    public class PrepareComplianceSystemEventTable : PrepareSqlTables
    {
        public PrepareComplianceSystemEventTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT")
        {
        }

        /// <summary>
        /// Returns the simple name of ComplianceSystemEventTable.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceSystemEventTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            list.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[SYSTEM_EVENT_TYPE_VC256] [nvarchar](256) NULL
)
");
            list.Add(@"
CREATE INDEX [IX_MACHINE_5B69CFFA-DA4C-45F4-AC76-DAA67B6CA840] ON [VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");
            return list.ToArray();
        }
    }

    /// <summary>
    /// Scheduled task event audit table. FILE_NAME and COMMAND are nvarchar(1024), TASK_CONTENT is
    /// ntext, and the rest of the category columns are 256 wide.
    /// </summary>
    public class PrepareComplianceTaskEventTable : PrepareSqlTables
    {
        public PrepareComplianceTaskEventTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT")
        {
        }

        /// <summary>
        /// Returns the simple name of ComplianceTaskEventTable.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceTaskEventTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // DATE_VC256 and TIME_VC256 are plain strings kept apart from EVENT_TIME_UTC. Range
            // filters on them compare text, not times, and only EVENT_TIME_UTC is indexed as a
            // datetime.
            list.Add(@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGON_ID_VC256] [nvarchar](256) NULL,
	[TASK_NAME_VC256] [nvarchar](256) NULL,
	[TASK_CONTENT_TX1024] [ntext] NULL,
	[FILE_NAME_VC1024] [nvarchar](1024) NULL,
	[COMMAND_VC1024] [nvarchar](1024) NULL,
	[TRIGGER_VC256] [nvarchar](256) NULL,
	[DATE_VC256] [nvarchar](256) NULL,
	[TIME_VC256] [nvarchar](256) NULL,
	[FLAGS_VC256] [nvarchar](256) NULL,
	[TARGET_USER_VC256] [nvarchar](256) NULL
)
");
            list.Add(@"
CREATE INDEX [IX_MACHINE_06A39B6C-7300-4835-BBDA-0EC0B2696B45] ON [VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");
            // Same two-element array as the other classes. The index script must stay after the
            // table script, because it needs the table to exist.
            return list.ToArray();
        }
    }
}
