/*
 * Defines one PrepareSqlTables subclass per SQL Server table. Each constructor fixes the schema
 * ("dbo") and the table name, so only the connection string varies. GetCreationScript returns that
 * table's DDL statements as a string array, ordered so each statement comes after what it depends
 * on: CREATE TABLE first, then foreign keys, constraint checks and indexes.
 * GetSchemaCheckObjectName pairs each table with a model type from TorsaTor.Models by returning
 * that type's simple name. Two tables declare foreign keys into others, so the license and
 * job-watermark tables must exist before the product and exec-job scripts run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data.SqlClient;
using System.Data.SqlTypes;

using log4net;

using TelroVel.Common;

namespace TelroVel.ADO
{
    /// <summary>
    /// Holds license rows. The first eleven columns are a creation and modification audit block
    /// with an MD5 checksum and a rowversion; the Daughter, Agent, Config and Relator tables below
    /// repeat it.
    /// </summary>
    public class PrepareOmegaLicenseTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name passed here must match the name written inside the CREATE TABLE script,
        /// because the script never reads it from the base class.
        /// </summary>
        public PrepareOmegaLicenseTable(String connectionString)
    : base(connectionString, "dbo", "VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH")
        {
        }

        /// <summary>
        /// typeof(...).Name gives the simple class name without its namespace, here
        /// "OmegaLicenseTable". Renaming the model class therefore changes the result at compile
        /// time, instead of leaving a stale string.
        /// </summary>
        public override String GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.OmegaLicenseTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // A single statement. ROWVERSION uses SQL Server's timestamp type, which the server
            // fills in and changes on every update, so an INSERT that supplies a value for it
            // fails. MD5_CHECKSUM is sized 32 to hold an MD5 digest written as 32 hex characters.
            // NOT NULL columns with no default, such as APPLY_LICENSE_TIME_UTC, EXPIRATION_UTC and
            // the IS_LITE and IS_PRODUCTION flags, must be set on every insert or it is rejected.
            return new List<String>
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[LICENSE_STATUS] [int] NULL,
	[LICENSED_MESSAGE] [nvarchar](max) NULL,
	[APPLY_LICENSE_TIME_UTC] [datetime2](7) NOT NULL,
	[LICENSE_FILE_NAME] [nvarchar](256) NULL,
	[LICENSED_DOMAIN] [nvarchar](256) NULL,
	[LICENSED_SERVER] [nvarchar](max) NULL,
	[EXPIRATION_UTC] [datetime2](7) NOT NULL,
	[LICENSED_PACKAGE] [nvarchar](256) NULL,
	[LICENSED_TIER] [nvarchar](max) NULL,
	[IS_LITE_LICENSE] [bit] NOT NULL,
	[IS_PRODUCTION_LICENSE] [bit] NOT NULL,
	[IS_PELVATRA_REPORTER_LICENSED] [bit] NULL,
	[IS_PELVATRA_SIEM_COMPLETE_LICENSED] [bit] NULL,
	[IS_TOTAL_APPLICATION_ASSURANCE_LICENSED] [bit] NULL,
	[CLOUD_SUBSCRIPTION_SIZE] [nvarchar](256) NULL,
	[DISABLE_CALLBACK] [bit] NOT NULL,
	[COMPANY] [nvarchar](256) NULL,
	[CONTACT] [nvarchar](256) NULL,
	[EMAIL] [nvarchar](256) NULL,
	[PHONE] [nvarchar](256) NULL,
	[ADDRESS_1] [nvarchar](256) NULL,
	[ADDRESS_2] [nvarchar](256) NULL,
	[CITY] [nvarchar](256) NULL,
	[STATE] [nvarchar](256) NULL,
	[ZIPCODE] [nvarchar](256) NULL,
	[COUNTRY] [nvarchar](256) NULL,
	[SALEREP] [nvarchar](256) NULL,
	[LICENSE] [nvarchar](max) NOT NULL
)
" }.ToArray();
        }
    }

    /// <summary>
    /// Child table of the license table: each row points to one license row through MOTHER_UUID and
    /// carries a NAME plus nullable integer columns.
    /// </summary>
    public class PrepareOmegaLicenseProductTable : PrepareSqlTables
    {
        public PrepareOmegaLicenseProductTable(String connectionString)
    : base(connectionString, "dbo", "VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.OmegaLicenseProductTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // The order matters. The ALTER ... WITH CHECK ADD CONSTRAINT validates existing rows
            // against the license table's UUID and fails if that table does not exist yet. CHECK
            // CONSTRAINT then enables the key, and the non-unique MOTHER_UUID index speeds lookups
            // of one license's products. Because of ON DELETE CASCADE, deleting one license row
            // also deletes every product row that references it.
            return new List<String>
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[ABBREV] [nvarchar](256) NULL,
	[WINDOWS] [int] NULL,
	[WORKSTATION] [int] NULL,
	[UNIX] [int] NULL,
	[IP] [int] NULL,
	[AS400] [int] NULL,
	[CLUSTER] [int] NULL,
	[PRINTER] [int] NULL,
	[XENHOST] [int] NULL,
	[VMWARE_OBJECT] [int] NULL,
	[INTERNET_OBJECT] [int] NULL,
	[OFFICE365] [int] NULL,
	[SQLMI] [int] NULL,
	[LINK] [int] NULL,
	[EAP] [int] NULL,
	[GENERIC] [int] NULL
)
",

@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGALICENSEPRODUCT_OMEGALICENSE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH] ([UUID])
ON DELETE CASCADE
",

@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGALICENSEPRODUCT_OMEGALICENSE_MOTHER_UUID]
",

@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH] ([MOTHER_UUID] ASC)
",

}.ToArray();
        }
    }

    /// <summary>
    /// Keeps one status row per machine and port, with bandwidth and Wi-Fi figures stored as float
    /// or int, and a last-poll time.
    /// </summary>
    public class PrepareOmegaSLAStatusTable : PrepareSqlTables
    {
        public PrepareOmegaSLAStatusTable(String connectionString)
    : base(connectionString, "dbo", "VALNEVO_OMEGA_SLA_STATUS")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.OmegaSLAStatusTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // The unique index on (MACHINE, PORT) rejects a second row for the same pair. PORT is
            // nullable, and a SQL Server unique index treats NULLs as equal, so each machine can
            // have only one row whose PORT is NULL. The name IX_NAME is reused by other tables
            // here, which SQL Server allows because index names only need to be unique within one
            // table.
            return new List<String>
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_SLA_STATUS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[PORT] [nvarchar](256) NULL,
	[STATUS] [bit] NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[LAST_ALIVE_TIME_UTC] [datetime2](7) NULL,
	[USE_FINA] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[PORT_STATUS_VALUE] [int] NULL,
	[PORT_STPSTATE_VALUE] [int] NULL,
	[PORT_DISABLED] [bit] NULL,
	[IN_MBPS] [float] NULL,
	[OUT_MBPS] [float] NULL,
	[IN_MBYTES] [float] NULL,
	[OUT_MBYTES] [float] NULL,
	[WIFI_CLIENTS] [int] NULL,
	[WIFI_GUESTS] [int] NULL,
	[TOTAL_POLLS] [float] NULL,
	[LAST_POLL_TIME_UTC] [datetime2](7) NOT NULL
)
",

@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_SLA_STATUS] ([MACHINE] ASC, [PORT] ASC)
",


}.ToArray();
        }
    }

    public class PrepareOmegaRuleExecutionTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name, VALNEVO_OMEGA_BAD_RULE_STAT, differs from the class name. Code that
        /// looks the table up should use this string.
        /// </summary>
        public PrepareOmegaRuleExecutionTable(String connectionString)
    : base(connectionString, "dbo", "VALNEVO_OMEGA_BAD_RULE_STAT")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.OmegaRuleExecutionTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // The unique key spans MACHINE, VENDOR, RULE and DATE. DATE is datetime2(7), so two
            // rows whose times differ by just 100 ns count as distinct keys. RULE is nullable, so
            // for a given machine, vendor and date only one row may have a NULL rule.
            return new List<String>
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_BAD_RULE_STAT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[VENDOR] [nvarchar](256) NOT NULL,
	[RULE] [nvarchar](256) NULL,
	[DATE] [datetime2](7) NOT NULL,
	[FAILURE] [int] NULL,
	[LAST_SUCCESS_TIME_UTC] [datetime2](7) NULL,
	[LAST_FAILURE_TIME_UTC] [datetime2](7) NULL,
	[FINA_ENGINE] [nvarchar](256) NULL,
	[FINA_REASON] [nvarchar](max) NULL
)
",

@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_BAD_RULE_STAT] ([MACHINE] ASC, [VENDOR] ASC, [RULE] ASC, [DATE] ASC)
",


}.ToArray();
        }
    }

    /// <summary>
    /// Records audit-failure events per machine, with a TOTAL count and first and last event times.
    /// </summary>
    public class PrepareOmegaExcessiveAuditFailureTable : PrepareSqlTables
    {
        public PrepareOmegaExcessiveAuditFailureTable(String connectionString)
    : base(connectionString, "dbo", "VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.OmegaExcessiveAuditFailureTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // This index is not unique, so repeated (MACHINE, EVENT_ID, EVENT_DATE_UTC) rows are
            // accepted. Its column order lets queries seek on MACHINE alone or on MACHINE plus
            // EVENT_ID. A filter on EVENT_ID alone cannot seek on it.
            return new List<String>
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[EVENT_ID] [int] NOT NULL,
	[EVENT_DATE_UTC] [datetime2](7) NOT NULL,
	[EVENT_SOURCE] [nvarchar](256) NULL,
	[EVENT_CATEGORY] [nvarchar](256) NULL,
	[MESSAGE] [nvarchar](max) NULL,
	[COMPARE] [nvarchar](max) NULL,
	[TOTAL] [int] NOT NULL,
	[FIRST_EVENT_TIME_UTC] [datetime2](7) NOT NULL,
	[LAST_EVENT_TIME_UTC] [datetime2](7) NOT NULL
)
",

@"
CREATE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE] ([MACHINE] ASC, [EVENT_ID] ASC, [EVENT_DATE_UTC] ASC)
",


}.ToArray();
        }
    }

    /// <summary>
    /// The Daughter table is keyed by a unique NAME and has an optional MOTHER column. Unlike the
    /// product and exec-job tables, MOTHER is a plain nvarchar with no foreign key.
    /// </summary>
    public class PrepareOmegaDaughterTable : PrepareSqlTables
    {
        public PrepareOmegaDaughterTable(String connectionString)
    : base(connectionString, "dbo", "VALNEVO_OMEGA_DAUGHTER")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.OmegaDaughterTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // Besides the audit MD5_CHECKSUM (NOT NULL), the table has a separate nullable
            // CHECKSUM of the same width. Inserts must supply REMOTE, USE_DST, TZ_BIAS, POOL_SIZE,
            // STATUS, DR_BACKUP_ENGINE and WEIGHT, because they are NOT NULL without defaults. The
            // unique NAME index turns a duplicate name into a key-violation error; whether names
            // differing only in case collide depends on the database collation.
            return new List<String>
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_DAUGHTER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[MOTHER] [nvarchar](256) NULL,
	[REMOTE] [bit] NOT NULL,
	[PROTOCOL] [nvarchar](256) NULL,
	[CLUSTER] [nvarchar](256) NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[LOCATION] [nvarchar](256) NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[DISPLAY_VERSION] [nvarchar](256) NULL,
	[VERSION] [nvarchar](256) NULL,
	[NETBIOS] [nvarchar](256) NULL,
	[HOME_PATH] [nvarchar](256) NULL,
	[SHARE] [nvarchar](256) NULL,
	[OS] [nvarchar](256) NULL,
	[CPU] [nvarchar](256) NULL,
	[CORE] [int] NULL,
	[MEMORY] [int] NULL,
	[TZ] [nvarchar](256) NULL,
	[USE_DST] [bit] NOT NULL,
	[TZ_BIAS] [int] NOT NULL,
	[IP_ADDRESS] [nvarchar](256) NULL,
	[FQDN] [nvarchar](256) NULL,
	[POOL_SIZE] [int] NOT NULL,
	[STATUS] [int] NOT NULL,
	[DR_BACKUP_ENGINE] [bit] NOT NULL,
	[WEIGHT] [int] NOT NULL,
	[HEARTBEAT] [datetime2](7) NULL,
	[CHECKSUM] [nvarchar](32) NULL
)
",

@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_DAUGHTER] ([NAME] ASC)
",

}.ToArray();
        }

    }

    public class PrepareOmegaAgentTable : PrepareSqlTables
    {
        public PrepareOmegaAgentTable(String connectionString)
    : base(connectionString, "dbo", "VALNEVO_OMEGA_AGENT")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.OmegaAgentTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // Shares most columns with the Daughter table but adds SCHEDULER and has no MOTHER,
            // CLUSTER, STATUS, DR_BACKUP_ENGINE or WEIGHT. NAME is again unique, so each agent
            // name can be inserted once.
            return new List<String>
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_AGENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[REMOTE] [bit] NOT NULL,
	[PROTOCOL] [nvarchar](256) NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[SCHEDULER] [nvarchar](256) NULL,
	[LOCATION] [nvarchar](256) NULL,
	[DISPLAY_VERSION] [nvarchar](256) NULL,
	[VERSION] [nvarchar](256) NULL,
	[NETBIOS] [nvarchar](256) NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[HOME_PATH] [nvarchar](256) NULL,
	[SHARE] [nvarchar](256) NULL,
	[OS] [nvarchar](256) NULL,
	[CPU] [nvarchar](256) NULL,
	[CORE] [int] NULL,
	[MEMORY] [int] NULL,
	[TZ] [nvarchar](256) NULL,
	[USE_DST] [bit] NOT NULL,
	[TZ_BIAS] [int] NOT NULL,
	[IP_ADDRESS] [nvarchar](256) NULL,
	[FQDN] [nvarchar](256) NULL,
	[POOL_SIZE] [int] NOT NULL,
	[HEARTBEAT] [datetime2](7) NULL,
	[CHECKSUM] [nvarchar](32) NULL
)
",

@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_AGENT] ([NAME] ASC)
",

}.ToArray();
        }

    }

    /// <summary>
    /// A key/value store: each KEY_NAME holds a nullable nvarchar(max) value and a nullable integer
    /// KEY_TYPE.
    /// </summary>
    public class PrepareOmegaConfigTable : PrepareSqlTables
    {
        public PrepareOmegaConfigTable(String connectionString)
    : base(connectionString, "dbo", "VALNEVO_OMEGA_CONFIGURATION")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.OmegaConfigTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // The unique KEY_NAME index allows at most one row per key. Writing an existing key
            // therefore has to be an UPDATE, because a second INSERT fails. A key longer than 256
            // characters is rejected as truncation.
            return new List<String>
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_CONFIGURATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [nvarchar](max) NULL,
	[KEY_TYPE] [int] NULL
)
",

@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_CONFIGURATION] ([KEY_NAME] ASC)
",

}.ToArray();
        }

    }

    public class PrepareOmegaTaskStateTable : PrepareSqlTables
    {
        public PrepareOmegaTaskStateTable(String connectionString)
    : base(connectionString, "dbo", "VALNEVO_OMEGA_TASK_STATE")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.OmegaTaskStateTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // The unique (RULE, MACHINE) index keeps at most one state row per rule and machine
            // pair. TASK_STATE_JSON is unbounded nvarchar(max), and LASTRUNTIME may be NULL.
            return new List<String>
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_TASK_STATE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[LASTRUNTIME] [datetime2](7) NULL,
	[TASK_STATE_JSON] [nvarchar](max) NULL
)
",

@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_TASK_STATE] ([RULE] ASC, [MACHINE] ASC)
",

}.ToArray();
        }

    }

    /// <summary>
    /// This is the parent of the exec-jobs table. Its script must run before
    /// PrepareOmegaExecJobTable's, whose foreign key references this table's UUID.
    /// </summary>
    public class PrepareOmegaJobWatermarkTable : PrepareSqlTables
    {
        public PrepareOmegaJobWatermarkTable(String connectionString)
    : base(connectionString, "dbo", "VALNEVO_OMEGA_JOBWATERMARK")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.OmegaJobWatermarkTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // Three statements: the table, a unique index that allows one row per (RELATOR,
            // MACHINE), and a non-unique TASKSTATUS index for filtering by status. TASKSTATE is
            // NOT NULL but TASKSTATUS is nullable, so rows with a NULL status still appear in that
            // index under NULL.
            return new List<String>
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_JOBWATERMARK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RELATOR] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[SUBMITTER] [nvarchar](256) NULL,
	[TE] [nvarchar](256) NULL,
	[EXECUTOR] [nvarchar](256) NULL,
	[TASKSTATUS] [int] NULL,
	[LASTRUNTIME] [datetime2](7) NULL,
	[NEXTRUNTIME] [datetime2](7) NULL,
	[TASKSTATE] [int] NOT NULL,
	[MACHINES_OF_WORKFLOW] [nvarchar](max) NULL
)
",

@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_JOBWATERMARK] ([RELATOR] ASC, [MACHINE] ASC)
",

@"
CREATE INDEX [IX_TASKSTATUS] ON [dbo].[VALNEVO_OMEGA_JOBWATERMARK] ([TASKSTATUS] ASC)
",

}.ToArray();
        }

    }

    public class PrepareOmegaExecJobTable : PrepareSqlTables
    {
        public PrepareOmegaExecJobTable(String connectionString)
    : base(connectionString, "dbo", "VALNEVO_OMEGA_EXECJOBS")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.OmegaExecJobTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // Six statements in dependency order: the table, a cascading foreign key from
            // MOTHER_UUID to the job-watermark UUID, enabling that key, then three non-unique
            // indexes on MOTHER_UUID, EXECUTETIME and TASKSTATUS. Deleting a watermark row removes
            // all of its exec-job rows. ADHOC is the only NOT NULL column an insert must supply
            // besides the two UUIDs.
            return new List<String>
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_EXECJOBS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[SUBMITTER] [nvarchar](256) NULL,
	[TE] [nvarchar](256) NULL,
	[EXECUTOR] [nvarchar](256) NULL,
	[POOL_ID] [int] NULL,
	[EXECUTETIME] [datetime2](7) NULL,
	[TASKSTATUS] [int] NULL,
	[ADHOC] [int] NOT NULL,
	[JOB_NUMBER] [int] NULL,
	[WATERFALL] [bit] NULL
)
",

@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_EXECJOBS] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGAEXECJOB_OMEGAJOBWATERMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_JOBWATERMARK] ([UUID])
ON DELETE CASCADE
",

@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_EXECJOBS] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGAEXECJOB_OMEGAJOBWATERMARK_MOTHER_UUID]
",

@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_EXECJOBS] ([MOTHER_UUID] ASC)
",

@"
CREATE INDEX [IX_EXECUTETIME] ON [dbo].[VALNEVO_OMEGA_EXECJOBS] ([EXECUTETIME] ASC)
",

@"
CREATE INDEX [IX_TASKSTATUS] ON [dbo].[VALNEVO_OMEGA_EXECJOBS] ([TASKSTATUS] ASC)
",

}.ToArray();
        }

    }

    /// <summary>
    /// Relator rows are named uniquely and carry scheduling, suspension, alerting and
    /// prerequisite-rule settings.
    /// </summary>
    public class PrepareOmegaRelatorTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorTable(String connectionString)
    : base(connectionString, "dbo", "VALNEVO_OMEGA_RELATOR")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.OmegaRelatorTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // POST_RELATOR_UUID is a uniqueidentifier with no foreign key declared, so the
            // database does not check that it names an existing row. FOLDER_PATH allows 512
            // characters where most text columns here allow 256. Inserts must supply every NOT
            // NULL bit column, such as BUNDLED, TESTMODE, AUTO_RESOLUTION, USE_TIME_ZONE and DST,
            // plus the integer TRACE_FLAG.
            return new List<String>
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_RELATOR](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[TESTMODE] [bit] NOT NULL,
	[SUSPEND_START_TIME_UTC] [datetime2](7) NULL,
	[SUSPEND_MINUTES] [int] NULL,
	[POOL_ID] [int] NULL,
	[AUTO_RESOLUTION] [bit] NOT NULL,
	[USE_TIME_ZONE] [bit] NOT NULL,
	[TIME_ZONE] [nvarchar](256) NULL,
	[DST] [bit] NOT NULL,
	[RERUN_IF_CANCELLED] [bit] NOT NULL,
	[SLA_ROOT_CAUSE] [int] NULL,
	[FIRE_GROUP_ALERT_ALWAYS] [bit] NOT NULL,
	[FIRE_ONCE_EVERY] [int] NULL,
	[RECHECK_INTERVAL] [int] NULL,
	[PRIORITY] [int] NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[TRACE_FLAG] [int] NOT NULL,
	[POST_RELATOR_UUID] [uniqueidentifier] NULL,
	[POST_RELATOR_EVERY] [int] NULL,
	[POST_RELATOR_FOR] [int] NULL,
	[POST_RELATOR_BROKEN_NODE_ONLY] [bit] NOT NULL,
	[NOT_RUN_RULES_ON_INACCESSIBLE_NODE] [bit] NOT NULL,
	[RUN_PREREQ_RULE_ON_CUSTOM_NODE] [nvarchar](256) NULL,
	[FIRE_EVENT_ON_PREREQ_RULE] [bit] NOT NULL,
	[PREREQ_RULE_SLA_STATUS] [bit] NULL,
	[PREREQ_RULE_SLA_INSTANCE] [nvarchar](256) NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL,
	[TIMEOUT] [int] NULL
)
",

@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_RELATOR] ([NAME] ASC)
",

}.ToArray();
        }

    }
}
