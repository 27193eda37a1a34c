/*
 * Defines table-preparation classes, one per SQL Server table, each deriving from
 * PrepareSqlTables. Each class supplies three things: the physical table name, passed with the
 * connection string to the base constructor; the name of a model type, returned by
 * GetSchemaCheckObjectName; and an ordered array of T-SQL statements, returned by
 * GetCreationScript. Every script creates its table first and then builds indexes or constraints
 * on it, so its statements must run in array order. The share DACL script adds a foreign key to
 * the share table, so the share table has to exist before that script runs. None of the classes
 * declare fields of their own.
 */
using CyvaVan.Common;
using NorveNex.Models;
using System.Linq;
using System.Collections.Generic;

namespace CyvaVan.ADO
{
    /// <summary>
    /// Prepares the configuration store: key/value rows with create and modify audit columns and a
    /// checksum, where each key name may appear only once.
    /// </summary>
    public class PrepareConfigTable : PrepareSqlTables
    {
        /// <summary>
        /// Passes the connection string, a null second argument and the table name to the base. The
        /// table name here must match the name used inside GetCreationScript, because each class
        /// repeats it in both places.
        /// </summary>
        public PrepareConfigTable(string connectionString)
          : base(connectionString, null, "VALNEVO_SIEM_CONFIGURATION") { }

        /// <summary>
        /// typeof(...).Name gives the unqualified type name, so this returns "ConfigTable" and not
        /// the namespace-qualified form. Renaming the model class changes this value.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return (typeof(ConfigTable)).Name;
        }

        /// <summary>
        /// Returns two statements: the table, then a unique index on KEY_NAME. An insert that
        /// repeats an existing key name fails, so writers must update the existing row instead.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Statements are kept as separate array entries so that the table exists before the
            // index that names it. Index names such as IX_NAME only need to be unique within one
            // table in SQL Server, which is why several tables here reuse them. MD5_CHECKSUM is
            // sized at 32 characters, the length of an MD5 hash written as hex. ROWVERSION uses
            // the timestamp type, which SQL Server fills in and changes on every update of the
            // row.
            return (new List<string>
            {
                @"
CREATE TABLE [VALNEVO_SIEM_CONFIGURATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL,
	[KEY_TYPE] [int] NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_SIEM_CONFIGURATION] ([KEY_NAME] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Prepares a per-machine, per-date event counter table.
    /// </summary>
    public class PrepareSIEMCompleteRuntimeTable : PrepareSqlTables
    {
        public PrepareSIEMCompleteRuntimeTable(string connectionString)
          : base(connectionString, null, "VALNEVO_SIEM_RUNTIME_STAT") { }

        /// <summary>
        /// Returns the unqualified name of SIEMCompleteRuntimeTable.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return (typeof(SIEMCompleteRuntimeTable)).Name;
        }

        /// <summary>
        /// The unique index on MACHINE plus DATE allows at most one row for each machine and date
        /// pair. A second insert for the same machine and date is rejected, so counts must be added
        /// to the existing row. Two different DATE values for the same machine are separate rows,
        /// even if they fall on the same day but differ in time.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<string>
            {
                @"
CREATE TABLE [VALNEVO_SIEM_RUNTIME_STAT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[DATE] [datetime] NOT NULL,
	[EVENT_COUNT] [int] NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_SIEM_RUNTIME_STAT] ([MACHINE] ASC, [DATE] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Prepares the archive repository table, one row per named repository. A row holds the target
    /// SQL connection details, sharding and retention settings, and a set of lock columns recording
    /// who holds the row.
    /// </summary>
    public class PrepareArchiveRepositoryTable : PrepareSqlTables
    {
        public PrepareArchiveRepositoryTable(string connectionString)
          : base(connectionString, null, "VALNEVO_SIEM_ARCHIVE_REPOSITORY") { }

        /// <summary>
        /// Returns the unqualified name of ArchiveRepositoryTable.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return (typeof(ArchiveRepositoryTable)).Name;
        }

        /// <summary>
        /// The unique index on NAME means repository names cannot repeat. BUNDLED,
        /// TRUSTSERVERCERTIFICATE, ENCRYPT, SHARDING, SHARDING_UNIT, RETAIN_DAYS and
        /// LTA_RETAIN_DAYS are NOT NULL without defaults, so every insert must supply them. The
        /// LOCK_* columns are all nullable, so a row can exist with no lock recorded.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<string>
            {
                @"
CREATE TABLE [VALNEVO_SIEM_ARCHIVE_REPOSITORY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[SQL_SERVER] [nvarchar](256) NULL,
	[SQL_DATABASE] [nvarchar](256) NULL,
	[SQL_LOGON_USER] [nvarchar](256) NULL,
	[SQL_LOGON_PASSWORD] [nvarchar](256) NULL,
	[TRUSTSERVERCERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL,
	[SQL_SCHEMA] [nvarchar](256) NULL,
	[SQL_TABLE_PREFIX] [nvarchar](256) NULL,
	[SHARDING] [int] NOT NULL,
	[SHARDING_UNIT] [int] NOT NULL,
	[RETAIN_DAYS] [int] NOT NULL,
	[LONG_TERM_ARCHIVE] [ntext] NULL,
	[LTA_RETAIN_DAYS] [int] NOT NULL,
	[LAST_USED_UTC] [datetime] NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_SIEM_ARCHIVE_REPOSITORY] ([NAME] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Prepares the archive table for raw compliance log events. Each row is keyed by UUID, and
    /// only MACHINE_VC256 is required besides the key.
    /// </summary>
    public class PrepareComplianceLogArchiveTable : PrepareSqlTables
    {
        public PrepareComplianceLogArchiveTable(string connectionString)
          : base(connectionString, null, "VALNEVO_COMPLIANCE_LOG_ARCHIVE") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(ComplianceLogArchiveTable)).Name;
        }

        /// <summary>
        /// Uses a non-unique index on machine then event time. Identical machine and time pairs are
        /// allowed, and queries that filter by machine and a time range can use the index.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<string>
            {
                @"
CREATE TABLE [VALNEVO_COMPLIANCE_LOG_ARCHIVE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[LOG_NAME_VC256] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_RECNUM_INT] [int] NULL,
	[EVENT_ID_INT] [int] NULL,
	[LOG_TYPE_VC256] [nvarchar](256) NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[EVENT_SEVERITY_VC256] [nvarchar](256) NULL,
	[EVENT_SOURCE_VC256] [nvarchar](256) NULL,
	[EVENT_CATEGORY_VC256] [nvarchar](256) NULL,
	[EVENT_USER_VC256] [nvarchar](256) NULL,
	[USER_DATA_TX1024] [ntext] NULL,
	[DESCRIPTION_TX1024] [ntext] NULL
)
",
                @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_LOG_ARCHIVE] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Prepares the table of installed hotfixes recorded per machine.
    /// </summary>
    public class PrepareComplianceHotfixTable : PrepareSqlTables
    {
        public PrepareComplianceHotfixTable(string connectionString)
          : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX") { }

        /// <summary>
        /// Returns the unqualified name of ComplianceHotfixTable.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return (typeof(ComplianceHotfixTable)).Name;
        }

        /// <summary>
        /// Both MACHINE_VC256 and HOTFIX_ID_VC256 are required. The index covers only the machine
        /// and is not unique, so the same hotfix can be stored more than once for one machine.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<string>
            {
                @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[HOTFIX_ID_VC256] [nvarchar](256) NOT NULL,
	[INSTALLED_BY_VC256] [nvarchar](256) NULL,
	[INSTALLED_ON_UTC] [datetime] NULL,
	[DESCRIPTION_TX1024] [ntext] NULL
)
",
                @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX] ([MACHINE_VC256] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Prepares the table of installed software entries recorded per machine.
    /// </summary>
    public class PrepareComplianceMSITable : PrepareSqlTables
    {
        public PrepareComplianceMSITable(string connectionString)
          : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(ComplianceMSITable)).Name;
        }

        /// <summary>
        /// DISPLAY_NAME_VC256 and the MSI bit are NOT NULL with no default, so inserts must set
        /// both. The index on MACHINE_VC256 is non-unique.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<string>
            {
                @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[DISPLAY_NAME_VC256] [nvarchar](256) NOT NULL,
	[DISPLAY_VERSION_VC256] [nvarchar](256) NULL,
	[INSTALL_LOCATION_VC256] [nvarchar](256) NULL,
	[PUBLISHER_VC256] [nvarchar](256) NULL,
	[INSTALLED_ON_UTC] [datetime] NULL,
	[MSI] [bit] NOT NULL
)
",
                @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI] ([MACHINE_VC256] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Prepares the share-access audit table, one row per recorded access event, with the account,
    /// source address and port, share and access details.
    /// </summary>
    public class PrepareComplianceShareAccessTable : PrepareSqlTables
    {
        public PrepareComplianceShareAccessTable(string connectionString)
          : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(ComplianceShareAccessTable)).Name;
        }

        /// <summary>
        /// CORE_UUID is nullable and has no foreign key in this script, so nothing in the database
        /// ties it to another row. The index pairs machine with event time and is non-unique.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<string>
            {
                @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS](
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
	[LOGIN_ID_VC256] [nvarchar](256) NULL,
	[OPERATION_TYPE_VC256] [nvarchar](256) NULL,
	[SOURCE_ADDRESS_VC256] [nvarchar](256) NULL,
	[SOURCE_PORT_INT] [int] NULL,
	[SHARE_NAME_VC256] [nvarchar](256) NULL,
	[SHARE_PATH_TX1024] [ntext] NULL,
	[RELATIVE_TARGET_NAME_VC256] [nvarchar](256) NULL,
	[ACCESSES_TX1024] [ntext] NULL,
	[ACCESS_MASK_VC256] [nvarchar](256) NULL,
	[RESULT_VC256] [nvarchar](256) NULL
)
",
                @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Prepares the table of shares recorded per machine. PrepareShareDACLTable's foreign key
    /// points at this table's UUID.
    /// </summary>
    public class PrepareComplianceShareTable : PrepareSqlTables
    {
        public PrepareComplianceShareTable(string connectionString)
          : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_SHARE") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(ComplianceShareTable)).Name;
        }

        /// <summary>
        /// STATUS and MAX_ALLOWED are stored as text, not numbers. The index on MACHINE_VC256 is
        /// non-unique, so the same share name can appear more than once for a machine.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<string>
            {
                @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_SHARE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[SHARE_NAME_VC256] [nvarchar](256) NOT NULL,
	[SHARE_PATH_VC256] [nvarchar](256) NULL,
	[STATUS] [nvarchar](256) NULL,
	[MAX_ALLOWED] [nvarchar](256) NULL,
	[DESCRIPTION] [ntext] NULL
)
",
                @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_SHARE] ([MACHINE_VC256] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Prepares the permission entries belonging to a share row. Each entry links to its parent
    /// through MOTHER_UUID.
    /// </summary>
    public class PrepareShareDACLTable : PrepareSqlTables
    {
        public PrepareShareDACLTable(string connectionString)
          : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(ShareDACLTable)).Name;
        }

        /// <summary>
        /// Three statements run in order: create the table, add the foreign key, then index
        /// MOTHER_UUID. The foreign key makes MOTHER_UUID match an existing share UUID, so a parent
        /// share row must be inserted before its entries. ON DELETE CASCADE removes all of a
        /// share's entries when that share row is deleted. The extra index speeds lookups by parent
        /// and the cascade delete. It is named MOTHER_UUID, the same as the column.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<string>
            {
                @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[PERMISSION] [nvarchar](256) NULL,
	[DIRECTORY] [bit] NOT NULL,
	[ACETYPE] [int] NOT NULL,
	[ACEFLAGS] [int] NOT NULL,
	[ACCESSMASK] [int] NOT NULL
)
",
                @"
ALTER TABLE [VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL] ADD CONSTRAINT [FK_CALRETRA_SHAREDACL_COMPLIANCESHARE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_COMPLIANCE_AUDIT_SHARE] ([UUID])
ON DELETE CASCADE
",
                @"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL] ([MOTHER_UUID] ASC)
"
            }).ToArray();
        }

    }

    /// <summary>
    /// Prepares the account-management audit table. A row holds the target account's identity, the
    /// caller that made the change, and the account attributes, with most attributes stored as text
    /// of up to 256 characters.
    /// </summary>
    public class PrepareComplianceAccountManagementTable : PrepareSqlTables
    {
        public PrepareComplianceAccountManagementTable(string connectionString)
          : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(ComplianceAccountManagementTable)).Name;
        }

        /// <summary>
        /// The UAC values, password-last-set and expiry dates are stored as nvarchar, not as
        /// numbers or dates, so comparing or sorting them follows string rules. Path-like fields
        /// use ntext. The index on machine and event time is non-unique.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<string>
            {
                @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[ACCOUNT_MGMT_TYPE_VC256] [nvarchar](256) NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[ACCOUNT_SID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[CALLER_LOGON_ID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[CALLER_MACHINE_NAME_VC256] [nvarchar](256) NULL,
	[SAM_ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[SID_HISTORY_VC256] [nvarchar](256) NULL,
	[OLD_ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[LOGON_HOURS_VC256] [nvarchar](256) NULL,
	[USER_PRINCIPAL_NAME_VC256] [nvarchar](256) NULL,
	[DISPLAY_NAME_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[HOME_DIRECTORY_TX1024] [ntext] NULL,
	[HOME_DRIVE_VC256] [nvarchar](256) NULL,
	[SCRIPT_PATH_TX1024] [ntext] NULL,
	[PROFILE_PATH_TX1024] [ntext] NULL,
	[PWD_LAST_SET_VC256] [nvarchar](256) NULL,
	[ACCOUNT_EXPIRY_DATE_VC256] [nvarchar](256) NULL,
	[PRIMARY_GROUP_ID_VC256] [nvarchar](256) NULL,
	[ALLOWED_TO_DELEGATE_TO_VC256] [nvarchar](256) NULL,
	[OLD_UAC_VALUE_VC256] [nvarchar](256) NULL,
	[NEW_UAC_VALUE_VC256] [nvarchar](256) NULL,
	[USER_ACCOUNT_CONTROL_VC256] [nvarchar](256) NULL,
	[LOGON_TO_VC256] [nvarchar](256) NULL,
	[USER_PARAMETERS_VC256] [nvarchar](256) NULL
)
",
                @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Prepares the computer-management audit table. Its columns repeat those of the
    /// account-management table and add DNS host name and service principal name.
    /// </summary>
    public class PrepareComplianceComputerManagementTable : PrepareSqlTables
    {
        public PrepareComplianceComputerManagementTable(string connectionString)
          : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(ComplianceComputerManagementTable)).Name;
        }

        /// <summary>
        /// The column list matches PrepareComplianceAccountManagementTable's script except for
        /// COMP_MGMT_TYPE_VC256 in place of ACCOUNT_MGMT_TYPE_VC256 and the two trailing host
        /// columns. A change to the shared columns has to be made in both scripts.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<string>
            {
                @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[COMP_MGMT_TYPE_VC256] [nvarchar](256) NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[ACCOUNT_SID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[CALLER_LOGON_ID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[CALLER_MACHINE_NAME_VC256] [nvarchar](256) NULL,
	[SAM_ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[SID_HISTORY_VC256] [nvarchar](256) NULL,
	[OLD_ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[LOGON_HOURS_VC256] [nvarchar](256) NULL,
	[USER_PRINCIPAL_NAME_VC256] [nvarchar](256) NULL,
	[DISPLAY_NAME_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[HOME_DIRECTORY_TX1024] [ntext] NULL,
	[HOME_DRIVE_VC256] [nvarchar](256) NULL,
	[SCRIPT_PATH_TX1024] [ntext] NULL,
	[PROFILE_PATH_TX1024] [ntext] NULL,
	[PWD_LAST_SET_VC256] [nvarchar](256) NULL,
	[ACCOUNT_EXPIRY_DATE_VC256] [nvarchar](256) NULL,
	[PRIMARY_GROUP_ID_VC256] [nvarchar](256) NULL,
	[ALLOWED_TO_DELEGATE_TO_VC256] [nvarchar](256) NULL,
	[OLD_UAC_VALUE_VC256] [nvarchar](256) NULL,
	[NEW_UAC_VALUE_VC256] [nvarchar](256) NULL,
	[USER_ACCOUNT_CONTROL_VC256] [nvarchar](256) NULL,
	[LOGON_TO_VC256] [nvarchar](256) NULL,
	[USER_PARAMETERS_VC256] [nvarchar](256) NULL,
	[DNS_HOST_NAME_VC256] [nvarchar](256) NULL,
	[SERVICE_PRINCIPAL_NAME_VC256] [nvarchar](256) NULL
)
",
                @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Prepares the directory-service object audit table. A row holds the acting user, the object's
    /// names, GUID and class, and the changed attribute with its value.
    /// </summary>
    public class PrepareComplianceDSObjectTable : PrepareSqlTables
    {
        public PrepareComplianceDSObjectTable(string connectionString)
          : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(ComplianceDSObjectTable)).Name;
        }

        /// <summary>
        /// Object names, GUIDs and attribute values are all nvarchar(256), so longer values do not
        /// fit. The index pairs machine with event time and is non-unique, matching the other
        /// event-style compliance tables.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<string>
            {
                @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[DS_MGMT_TYPE_VC256] [nvarchar](256) NULL,
	[USER_SID_VC256] [nvarchar](256) NULL,
	[USER_NAME_VC256] [nvarchar](256) NULL,
	[USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGON_ID_VC256] [nvarchar](256) NULL,
	[DS_NAME_VC256] [nvarchar](256) NULL,
	[DS_TYPE_VC256] [nvarchar](256) NULL,
	[OBJECT_DN_VC256] [nvarchar](256) NULL,
	[OBJECT_OLD_DN_VC256] [nvarchar](256) NULL,
	[OBJECT_GUID_VC256] [nvarchar](256) NULL,
	[OBJECT_CLASS_VC256] [nvarchar](256) NULL,
	[ATTRIB_LDAP_DISPLAY_VC256] [nvarchar](256) NULL,
	[ATTRIB_SYNTAX_OID_VC256] [nvarchar](256) NULL,
	[ATTRIB_VALUE_VC256] [nvarchar](256) NULL,
	[OPERATION_TYPE_VC256] [nvarchar](256) NULL,
	[CORRELATION_ID_VC256] [nvarchar](256) NULL,
	[APP_CORRELATION_ID_VC256] [nvarchar](256) NULL,
	[TREE_DELETE_VC256] [nvarchar](256) NULL
)
",
                @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"
            }).ToArray();
        }
    }
}
