/*
 * Defines the SQL Server tables for policies, their parameters, performance counters, their daily
 * statistics and per-policy watermarks. Each class passes the connection string, a null schema and
 * a table name to the shared base class. Each class then overrides two hooks: one returns the
 * short name of a model type, and the other returns the ordered list of statements that builds its
 * table. Two tables declare foreign keys to other tables here, so the parent table must exist
 * first. VALNEVO_SIEM_POLICY must exist before VALNEVO_SIEM_POLICY_PARAM, and
 * VALNEVO_SIEM_PERF_VALUE_MOTHER must exist before VALNEVO_SIEM_PERF_DAY_VALUE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using NorveNex;
using NorveNex.Models;
using CyvaVan.Common;

namespace CyvaVan.ADO
{
    #region Profiles

    /// <summary>
    /// Get data from VALNEVO_SIEM_POLICY table. Policies that are monitored periodically
    /// by the SCE host.
    /// </summary>
    public class PreparePolicyTable : PrepareSqlTables
    {
        /// <summary>
        /// Initialize object with Sql connection string.
        /// </summary>
        /// <param name="connectionString"></param>
        public PreparePolicyTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_POLICY")
        {
        }
        /// <summary>
        /// Returns the unqualified class name, such as "PolicyTable", not the SQL table name, so
        /// renaming the model class changes this string.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(PolicyTable).Name;
        }
        /// <summary>
        /// Each list entry holds one statement. The CREATE TABLE comes first because the index
        /// statement after it refers to the table.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            List<string> script = new List<string>();
            // UUID is the primary key, so every row needs its own GUID. ROWVERSION uses the SQL
            // Server timestamp type, which the server sets itself on every insert and update.
            // MD5_CHECKSUM is 32 characters, which is the length of an MD5 hash written as hex.
            // The NOT NULL columns, including every bit flag, have no defaults, so an insert must
            // supply each of them.
            script.Add("\r\nCREATE TABLE [VALNEVO_SIEM_POLICY](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n\t[CREATE_TIME_UTC] [datetime] NOT NULL,\r\n\t[CREATE_USER] [nvarchar](256) NULL,\r\n\t[CREATE_MACHINE] [nvarchar](256) NULL,\r\n\t[CREATE_DOMAIN] [nvarchar](256) NULL,\r\n\t[MODIFY_TIME_UTC] [datetime] NOT NULL,\r\n\t[MODIFY_USER] [nvarchar](256) NULL,\r\n\t[MODIFY_MACHINE] [nvarchar](256) NULL,\r\n\t[MODIFY_DOMAIN] [nvarchar](256) NULL,\r\n\t[MD5_CHECKSUM] [nvarchar](32) NOT NULL,\r\n\t[ROWVERSION] [timestamp] NOT NULL,\r\n\t[NAME] [nvarchar](256) NOT NULL,\r\n\t[LOGIC_UUID] [uniqueidentifier] NOT NULL,\r\n\t[IGNORE_PAST] [int] NOT NULL,\r\n\t[PAST_UNIT] [int] NOT NULL,\r\n\t[REPOSITORY] [ntext] NULL,\r\n\t[THRESHOLD] [int] NULL,\r\n\t[WORK_HOUR_THRESHOLD] [int] NULL,\r\n\t[OFF_HOUR_THRESHOLD] [int] NULL,\r\n\t[USE_PAST_AVERAGE] [bit] NOT NULL,\r\n\t[INSTANCES] [ntext] NULL,\r\n\t[INSTANCE_CONDITION] [int] NULL,\r\n\t[INSTANCE_MATCH_CASE] [bit] NOT NULL,\r\n\t[INSTANCE_MATCH_WHOLE_WORD] [bit] NOT NULL,\r\n\t[SAVE_ALL_INSTANCE] [bit] NOT NULL,\r\n\t[MONITORING_GROUPS] [ntext] NULL,\r\n\t[GROUP_ACCESS] [int] NULL,\r\n\t[OTHER_ACCESS] [int] NULL,\r\n\t[BUNDLED] [bit] NOT NULL,\r\n\t[DESCRIPTION] [ntext] NULL,\r\n\t[FOLDER_PATH] [nvarchar](512) NULL,\r\n\t[CONSOLE_COMMENT] [nvarchar](256) NULL,\r\n\t[SAVE_TO_APU] [bit] NOT NULL,\r\n\t[DATA_STORE] [nvarchar](256) NULL,\r\n\t[LOGEACH] [bit] NOT NULL,\r\n\t[LOGEACH_AFTER] [int] NULL,\r\n\t[CHECK_OCCURRENCE] [bit] NOT NULL,\r\n\t[OCCURRENCE] [int] NULL,\r\n\t[RESET_AFTER] [int] NULL,\r\n\t[IGNORE_SAME_EVENT_LOOKBACK] [int] NULL,\r\n\t[URL] [nvarchar](256) NULL,\r\n\t[RUNBOOK] [ntext] NULL,\r\n\t[APPLICATION] [nvarchar](256) NULL,\r\n\t[CALENDAR] [nvarchar](256) NULL,\r\n\t[START_TIME] [nvarchar](8) NULL,\r\n\t[REPEAT_EVERY] [int] NULL,\r\n\t[REPEAT_EVERY_UNIT] [int] NOT NULL,\r\n\t[REPEAT_UNTIL] [nvarchar](8) NULL,\r\n\t[ALERT] [nvarchar](256) NULL,\r\n\t[TESTMODE] [bit] NOT NULL,\r\n\t[TRACE_FLAG] [int] NOT NULL,\r\n\t[SERVICENOW_EXTRA] [ntext] NULL,\r\n\t[CATEGORY] [nvarchar](256) NULL,\r\n\t[SUBCATEGORY] [nvarchar](256) NULL\r\n)\r\n");
            // The unique index makes policy names distinct, so inserting or renaming a policy to a
            // name already in use fails.
            script.Add("\r\nCREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_SIEM_POLICY] ([NAME] ASC)\r\n");
            // The array keeps the order in which the statements were added.
            return script.ToArray();
        }
    }

    /// <summary>
    /// Get data from VALNEVO_SIEM_POLICY_PARAM table. Optional policy parameters for monitoring policy.
    /// The table can contains no records for particular policy.
    /// </summary>
    public class PreparePolicyParamTable : PrepareSqlTables
    {
        /// <summary>
        /// Initialize object with Sql connection string.
        /// </summary>
        /// <param name="connectionString"></param>
        public PreparePolicyParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_POLICY_PARAM")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
            // Returns the short name of the parameter model type.
            return typeof(PolicyParamTable).Name;
        }
        /// <summary>
        /// The table comes first, then the foreign key, then the index; the last two both refer to
        /// the table.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            List<string> script = new List<string>();
            // MOTHER_UUID holds the owning policy's UUID. NAME and VALUE are both nullable and
            // limited to 256 characters each.
            script.Add("\r\nCREATE TABLE [VALNEVO_SIEM_POLICY_PARAM](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n\t[NAME] [nvarchar](256) NULL,\r\n\t[VALUE] [nvarchar](256) NULL\r\n)\r\n");
            // This constraint fails unless VALNEVO_SIEM_POLICY already exists. Once it is in
            // place, deleting a policy row also deletes all of its parameter rows.
            script.Add("\r\nALTER TABLE [VALNEVO_SIEM_POLICY_PARAM] ADD CONSTRAINT [FK_ARGENTSIEM_POLICYPARAM_POLICY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\nREFERENCES [VALNEVO_SIEM_POLICY] ([UUID])\r\nON DELETE CASCADE\r\n");
            // The index is not unique, so one policy can own any number of parameter rows,
            // including none. It speeds up fetching a single policy's parameters.
            script.Add("\r\nCREATE INDEX [MOTHER_UUID] ON [VALNEVO_SIEM_POLICY_PARAM] ([MOTHER_UUID] ASC)\r\n");
            return script.ToArray();
        }
    }

    /// <summary>
    /// Get data from VALNEVO_SIEM_PERF_VALUE_MOTHER table. 
    /// </summary>
    public class PreparePerfValueTable : PrepareSqlTables
    {
        /// <summary>
        /// Initialize object with Sql connection string.
        /// </summary>
        /// <param name="connectionString"></param>
        public PreparePerfValueTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_PERF_VALUE_MOTHER")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
            // Returns the short name of the performance value model type.
            return typeof(PerfValueTable).Name;
        }
        protected override string[] GetCreationScript()
        {
            List<string> script = new List<string>();
            // One row identifies a counter by machine, object and counter name, all of which are
            // required. INSTANCE may be null for counters that have no instance.
            script.Add("\r\nCREATE TABLE [VALNEVO_SIEM_PERF_VALUE_MOTHER](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n\t[MACHINE] [nvarchar](256) NOT NULL,\r\n\t[OBJECT] [nvarchar](256) NOT NULL,\r\n\t[COUNTER] [nvarchar](256) NOT NULL,\r\n\t[INSTANCE] [nvarchar](256) NULL\r\n)\r\n");
            // This index is not unique and covers MACHINE only. It shares the name IX_NAME with
            // the policy table's index, which SQL Server allows because index names only have to
            // be unique within one table.
            script.Add("\r\nCREATE INDEX [IX_NAME] ON [VALNEVO_SIEM_PERF_VALUE_MOTHER] ([MACHINE] ASC)\r\n");
            return script.ToArray();
        }
    }

    /// <summary>
    /// Get data from VALNEVO_SIEM_PERF_DAY_VALUE table. PerfValueTable has one to many relationship 
    /// with PerfDayValueTable which save 24 hours data.
    /// </summary>
    public class PreparePerfDayValueTable : PrepareSqlTables
    {
        /// <summary>
        /// Initialize object with Sql connection string.
        /// </summary>
        /// <param name="connectionString"></param>
        public PreparePerfDayValueTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_PERF_DAY_VALUE")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
            // Returns the short name of the daily value model type.
            return typeof(PerfDayValueTable).Name;
        }
        protected override string[] GetCreationScript()
        {
            List<string> script = new List<string>();
            // Each row holds statistics for one DATE_UTC under one counter. There are three groups
            // (all samples, work hours, off hours), each with a sample count plus average,
            // maximum, minimum and last value. Every column is NOT NULL, so a row needs a number
            // for each statistic.
            script.Add("\r\nCREATE TABLE [VALNEVO_SIEM_PERF_DAY_VALUE](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n\t[MOTHER_UUID] [uniqueidentifier] NOT NULL,\r\n\t[DATE_UTC] [datetime] NOT NULL,\r\n\t[TOTAL] [int] NOT NULL,\r\n\t[AVERVAL] [float] NOT NULL,\r\n\t[MAXVAL] [float] NOT NULL,\r\n\t[MINVAL] [float] NOT NULL,\r\n\t[LASTVAL] [float] NOT NULL,\r\n\t[WORKHOURS_TOTAL] [int] NOT NULL,\r\n\t[WORKHOURS_AVERVAL] [float] NOT NULL,\r\n\t[WORKHOURS_MAXVAL] [float] NOT NULL,\r\n\t[WORKHOURS_MINVAL] [float] NOT NULL,\r\n\t[WORKHOURS_LASTVAL] [float] NOT NULL,\r\n\t[OFFHOURS_TOTAL] [int] NOT NULL,\r\n\t[OFFHOURS_AVERVAL] [float] NOT NULL,\r\n\t[OFFHOURS_MAXVAL] [float] NOT NULL,\r\n\t[OFFHOURS_MINVAL] [float] NOT NULL,\r\n\t[OFFHOURS_LASTVAL] [float] NOT NULL,\r\n\t[LAST_DATA_POINT_UTC] [datetime] NOT NULL\r\n)\r\n");
            // VALNEVO_SIEM_PERF_VALUE_MOTHER must already exist. Deleting a counter row also
            // removes all of its daily rows.
            script.Add("\r\nALTER TABLE [VALNEVO_SIEM_PERF_DAY_VALUE] ADD CONSTRAINT [FK_ARGENTSIEM_PERFDAYVALUE_PERFVALUE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])\r\nREFERENCES [VALNEVO_SIEM_PERF_VALUE_MOTHER] ([UUID])\r\nON DELETE CASCADE\r\n");
            // The index is not unique, so one counter can have many daily rows.
            script.Add("\r\nCREATE INDEX [MOTHER_UUID] ON [VALNEVO_SIEM_PERF_DAY_VALUE] ([MOTHER_UUID] ASC)\r\n");
            return script.ToArray();
        }
    }

    /// <summary>
    /// Get data from VALNEVO_SIEM_WATERMARK table. WaterMarkTable has one to one relationship 
    /// with PolicyTable. It maintains the last DateTime which is data point time (not real time).
    /// </summary>
    public class PrepareWaterMarkTable : PrepareSqlTables
    {
        /// <summary>
        /// Initialize object with Sql connection string.
        /// </summary>
        /// <param name="connectionString"></param>
        public PrepareWaterMarkTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_WATERMARK")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
            // Returns the short name of the watermark model type.
            return typeof(WaterMarkTable).Name;
        }
        protected override string[] GetCreationScript()
        {
            List<string> script = new List<string>();
            // LAST_DATA_POINT is nullable ntext, so a watermark row can exist before any data
            // point has been recorded.
            script.Add("\r\nCREATE TABLE [VALNEVO_SIEM_WATERMARK](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n\t[POLICY_UUID] [uniqueidentifier] NOT NULL,\r\n\t[LAST_DATA_POINT] [ntext] NULL\r\n)\r\n");
            // The unique index allows at most one watermark row per POLICY_UUID, so a second
            // insert for the same policy fails. No foreign key is declared, so the database does
            // not check that the policy exists.
            script.Add("\r\nCREATE UNIQUE INDEX [IX_POLICY] ON [VALNEVO_SIEM_WATERMARK] ([POLICY_UUID] ASC)\r\n");
            return script.ToArray();
        }
    }
    #endregion
}
