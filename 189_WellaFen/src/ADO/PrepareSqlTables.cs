/*
 * Declares the SQL Server tables for one rule set: a main rule table and three child tables. Each
 * table has its own class, which passes schema "dbo" and a table name to the shared base and
 * supplies its T-SQL as a list of separate statements. Each child table points back to the main
 * table through a MOTHER_UUID foreign key with ON DELETE CASCADE, so deleting a rule row also
 * deletes its service, counter and parameter rows. A foreign key can only reference a table that
 * already exists, so the main table must be created before any child script runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

using System.Data.SqlClient;

using RalriTor;
using RalriTor.MSSQL;

using WellaFen.Common;

namespace WellaFen.ADO
{
    /// <summary>
    /// Owns the main rule table, keyed by the UUID that the three child tables reference. Most
    /// setting columns are nullable, while the audit times, checksum, discriminator, name and flag
    /// columns marked NOT NULL must be supplied on every insert.
    /// </summary>
    public class PrepareOmegaSDKRuleTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE")
        { }

        /// <summary>
        /// Returns the simple name of the entity type, "OmegaSDKRuleTable", which differs from the
        /// SQL table name passed to the base constructor.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        { return typeof(OmegaSDKRuleTable).Name; }

        /// <summary>
        /// The index statement refers to the table, so it only succeeds after the CREATE TABLE
        /// statement has run. ROWVERSION is a timestamp column that SQL Server sets itself and
        /// changes on every update, so inserts must not supply it. MD5_CHECKSUM holds 32
        /// characters, the length of an MD5 digest written in hex.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // The unique index on NAME makes SQL Server reject any insert or update that gives two
            // rules the same name, whatever their UUIDs.
            return (new List<String>()
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE](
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
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[RULE_TYPE] [uniqueidentifier] NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[NO_RAISE_EVENT] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[SAVE_TO_APU] [bit] NOT NULL,
	[DATA_STORE] [nvarchar](256) NULL,
	[LOGEACH] [bit] NOT NULL,
	[LOGEACH_AFTER] [int] NULL,
	[CHECK_OCCURRENCE] [bit] NOT NULL,
	[OCCURRENCE] [int] NULL,
	[RESET_AFTER] [int] NULL,
	[IGNORE_SAME_EVENT_LOOKBACK] [int] NULL,
	[URL] [nvarchar](256) NULL,
	[RUNBOOK] [nvarchar](max) NULL,
	[APPLICATION] [nvarchar](256) NULL,
	[STALLED] [bit] NULL,
	[INSTALLED] [bit] NULL,
	[NOT_INSTALLED] [bit] NULL,
	[RUNNING] [bit] NULL,
	[STOPPED] [bit] NULL,
	[PAUSED] [bit] NULL,
	[START_PENDING] [bit] NULL,
	[STOP_PENDING] [bit] NULL,
	[CONTINUE_PENDING] [bit] NULL,
	[PAUSE_PENDING] [bit] NULL,
	[SERVICE_METHOD] [int] NULL,
	[ACTION] [int] NULL,
	[FIRE_EVEN_CORRECTED] [bit] NULL,
	[SERVICE_FIRE_INDIVIDUAL] [bit] NULL,
	[SERVICE_FINA] [bit] NULL,
	[IGNORE_DISABLED] [bit] NULL,
	[RULE_OPTION] [int] NULL,
	[PERF_DATA_METHOD] [int] NULL,
	[PERF_OBJECT] [nvarchar](256) NULL,
	[PERF_COUNTER] [nvarchar](256) NULL,
	[PERF_INSTANCE_INCLUDE] [bit] NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[INSTANCE_USE_REGEXP] [bit] NULL,
	[ALGORITHM] [int] NULL,
	[CALCULATION] [int] NULL,
	[DELTA_INTERVAL] [int] NULL,
	[SCALE] [int] NULL,
	[COMPARE] [int] NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[ACCEPTABLE_OPERATION] [int] NULL,
	[APPROACHING_LIMIT] [int] NULL,
	[AT_LIMIT] [int] NULL,
	[EXCEED_LIMIT] [int] NULL,
	[MAJOR_OVERLOAD] [int] NULL,
	[CONTINUE_CHECK] [int] NULL,
	[SUBRULE_LOGIC] [int] NULL,
	[PERF_DATA_FIRE_INDIVIDUAL] [bit] NULL,
	[PERF_DATA_FINA] [bit] NULL,
	[MATCH_INSTANCE] [bit] NULL,
	[SAVE_PRD_ONLY] [bit] NULL,
	[VOLUME_LABEL_CONDITION] [int] NULL,
	[VOLUME_LABEL_VALUE] [nvarchar](256) NULL,
	[VOLUME_LABEL_MATCH_CASE] [bit] NULL,
	[VOLUME_LABEL_MATCH_WHOLE_WORD] [bit] NULL,
	[PS_TIMEOUT] [int] NULL,
	[BROKEN_IF_PS_TIMEOUT] [bit] NULL,
	[PS_TITILE] [nvarchar](256) NULL,
	[HIDE_PS_SCRIPT] [bit] NULL,
	[PS_SCRIPT] [nvarchar](max) NULL,
	[TAG_1] [nvarchar](256) NULL,
	[TAG_2] [nvarchar](256) NULL,
	[TAG_3] [nvarchar](256) NULL,
	[PS_PRE_SCRIPT] [nvarchar](256) NULL,
	[LDAP_CONTAINER] [nvarchar](256) NULL,
	[LDAP_GROUP_NAME] [nvarchar](256) NULL,
	[LDAP_INCLUDE_NESTED] [bit] NULL,
	[LDAP_IGNORE_PAST] [int] NULL,
	[LDAP_PAST_UNIT] [int] NULL,
	[LDAP_QUERY_TYPE] [int] NULL,
	[LDAP_PARAM_VALUE_1] [int] NULL,
	[LDAP_PARAM_VALUE_2] [int] NULL,
	[LDAP_COMPARE] [int] NULL,
	[LDAP_ACCEPTABLE_OPERATION] [int] NULL,
	[LDAP_APPROACHING_LIMIT] [int] NULL,
	[LDAP_AT_LIMIT] [int] NULL,
	[LDAP_EXCEED_LIMIT] [int] NULL,
	[LDAP_MAJOR_OVERLOAD] [int] NULL,
	[LDAP_AD_TYPE] [int] NULL,
	[LDAP_AD_PATH] [nvarchar](256) NULL,
	[LDAP_APPEND_TO_AD_PATH] [bit] NULL,
	[LDAP_CLASS_NAME_VALUE] [nvarchar](256) NULL,
	[LDAP_CUSTOM_FILTER] [nvarchar](256) NULL,
	[LDAP_MATCH_ALL_NODES] [bit] NULL,
	[LDAP_ATTR_NAME_1] [nvarchar](256) NULL,
	[LDAP_COMPARE_1] [int] NULL,
	[LDAP_ATTR_1_VALUE_1] [int] NULL,
	[LDAP_ATTR_1_VALUE_2] [int] NULL,
	[LDAP_ATTR_1_VALUE] [nvarchar](256) NULL,
	[LDAP_ATTR_1_MATCH_CASE] [bit] NULL,
	[LDAP_ATTR_1_MATCH_WHOLE_WORD] [bit] NULL,
	[LDAP_ADDITIONAL_LOGIC] [int] NULL,
	[LDAP_ATTR_NAME_2] [nvarchar](256) NULL,
	[LDAP_COMPARE_2] [int] NULL,
	[LDAP_ATTR_2_VALUE_1] [int] NULL,
	[LDAP_ATTR_2_VALUE_2] [int] NULL,
	[LDAP_ATTR_2_VALUE] [nvarchar](256) NULL,
	[LDAP_ATTR_2_MATCH_CASE] [bit] NULL,
	[LDAP_ATTR_2_MATCH_WHOLE_WORD] [bit] NULL,
	[LDAP_ATTR_MULVAL] [int] NULL,
	[LDAP_SAVE_PRD_ONLY] [bit] NULL,
	[LDAP_FINA] [bit] NULL,
	[DNS_OBJECT_NAME] [nvarchar](256) NULL,
	[DNS_OBJECT_TYPE] [int] NULL,
	[DNS_TEST_RESPONSE_TIME] [bit] NULL,
	[DNS_SAVE_PRD_ONLY] [bit] NULL,
	[DNS_ACCEPTABLE_OPERATION] [int] NULL,
	[DNS_APPROACHING_LIMIT] [int] NULL,
	[DNS_AT_LIMIT] [int] NULL,
	[DNS_EXCEED_LIMIT] [int] NULL,
	[DNS_MAJOR_OVERLOAD] [int] NULL,
	[ACTIVE_DIRECTORY_LOGON_USER] [nvarchar](256) NULL,
	[ACTIVE_DIRECTORY_PASSWORD] [nvarchar](256) NULL,
	[ACTIVE_DIRECTORY_TEST_RESPONSE_TIME] [bit] NULL,
	[ACTIVE_DIRECTORY_SAVE_PRD_ONLY] [bit] NULL,
	[ACTIVE_DIRECTORY_ACCEPTABLE_OPERATION] [int] NULL,
	[ACTIVE_DIRECTORY_APPROACHING_LIMIT] [int] NULL,
	[ACTIVE_DIRECTORY_AT_LIMIT] [int] NULL,
	[ACTIVE_DIRECTORY_EXCEED_LIMIT] [int] NULL,
	[ACTIVE_DIRECTORY_MAJOR_OVERLOAD] [int] NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE] ([NAME] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Owns a child table of the rule table. Each row belongs to one rule through MOTHER_UUID, and
    /// a rule can have any number of such rows, including none.
    /// </summary>
    public class PrepareOmegaSDKRuleOneServiceTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneServiceTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE")
        { }

        /// <summary>
        /// Returns "OmegaSDKRuleOneServiceTable", the entity type name, not the SQL table name.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        { return typeof(OmegaSDKRuleOneServiceTable).Name; }

        /// <summary>
        /// Builds four statements whose order matters: the table, then the foreign key to the rule
        /// table (which must already exist), then a CHECK CONSTRAINT statement that enables that
        /// key, then the index.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // WITH CHECK makes the new foreign key validate rows already in the table, and the
            // index on MOTHER_UUID serves lookups of a rule's rows and the deletes the cascade
            // causes. Index names only need to be unique per table, so the same name [MOTHER_UUID]
            // in the other child tables does not clash. The constraint names are schema-wide and
            // all differ.
            return (new List<String>()
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGAFORACTIVEDIRECTORY_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE] CHECK CONSTRAINT [FK_ARGENTOMEGAFORACTIVEDIRECTORY_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Owns the counter child table, whose rows belong to one rule through MOTHER_UUID. Unlike the
    /// matching columns of the rule table, several calculation columns here are NOT NULL, so every
    /// inserted row must set them.
    /// </summary>
    public class PrepareOmegaSDKRuleOneCounterTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneCounterTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER")
        { }

        /// <summary>
        /// Returns "OmegaSDKRuleOneCounterTable", the entity type name rather than the table name.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        { return typeof(OmegaSDKRuleOneCounterTable).Name; }

        /// <summary>
        /// Uses the same four-step order as the service table: table, foreign key with cascade
        /// delete, constraint check, then the index on MOTHER_UUID.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<String>()
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[SUBRULE_TYPE] [int] NOT NULL,
	[FORMULA] [nvarchar](max) NULL,
	[PERF_OBJECT] [nvarchar](256) NULL,
	[PERF_COUNTER] [nvarchar](256) NULL,
	[PERF_INSTANCE_INCLUDE] [bit] NOT NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[INSTANCE_USE_REGEXP] [bit] NOT NULL,
	[ALGORITHM] [int] NOT NULL,
	[CALCULATION] [int] NOT NULL,
	[DELTA_INTERVAL] [int] NULL,
	[SCALE] [int] NULL,
	[COMPARE] [int] NOT NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[VAR_NAME] [nvarchar](256) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGAFORACTIVEDIRECTORY_OMEGASDKRULEONECOUNTER_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER] CHECK CONSTRAINT [FK_ARGENTOMEGAFORACTIVEDIRECTORY_OMEGASDKRULEONECOUNTER_OMEGASDKRULE_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER] ([MOTHER_UUID] ASC)
"
            }).ToArray();
        }
    }

    /// <summary>
    /// Owns the parameter child table, where each row is a NAME, TYPE and VALUE tied to one rule
    /// and VALUE is capped at 1024 characters. There is no unique index on NAME here, unlike the
    /// rule table, so the database does not reject two parameters with the same name under one
    /// rule.
    /// </summary>
    public class PrepareOmegaSDKRulePSParamTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString) :
            base(connectionString, "dbo", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM")
        { }

        /// <summary>
        /// Returns "OmegaSDKRulePSParamTable", the entity type name.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        { return typeof(OmegaSDKRulePSParamTable).Name; }

        /// <summary>
        /// Same statement order as the other child tables; the foreign key statement fails if the
        /// rule table has not been created first.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return (new List<String>()
            {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGAFORACTIVEDIRECTORY_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM] CHECK CONSTRAINT [FK_ARGENTOMEGAFORACTIVEDIRECTORY_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"
            }).ToArray();
        }
    }
}
