/*
 * Declares the shared enums, delegates and interfaces that rule, monitor and storage code is
 * written against. The enums name comparison tokens, engine kinds, job and task states, and save
 * options. The delegates carry calendar checks, log messages, long-running progress reports and
 * transfer details. The three interfaces split the work into running a rule on a machine,
 * converting rules to and from a marshalled wrapper, and managing stored rules along with their
 * import and export. No behaviour lives here, so every meaning comes from implementers and
 * callers.
 */
namespace TellaVo
{
    using NorviRa;
    using DrareVel;
    using BrireVia;
    using RalriTor;
    using TalbeVo;
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;

    /// <summary>
    /// Each member has a fixed number, so an integer stored or cast as this type keeps its meaning
    /// only while these values stay as written; NONE uses -1 to sit outside the range starting at
    /// 0.
    /// </summary>
    public enum ATTokenCompare
    {
        NONE = -1,
        INCLUDE = 0,
        EXCLUDE = 1,
        TOK_LT = 2,
        TOK_LE = 3,
        TOK_EQ = 4,
        TOK_GT = 5,
        TOK_GE = 6,
        TOK_NE = 7,
        TOK_AND = 8,
        TOK_OR = 9,
        BEFORE = 10,
        AFTER = 11,
        TEXT = 12,
        CONTAIN = 13,
        NOT_CONTAIN = 14,
        MATCH = 15,
        NOT_MATCH = 16,
        EMPTY = 17,
        NOT_EMPTY = 18,
        TOK_CASE_SENSITIVE = 19,
        TOK_MATCH_WHOLE_WORD = 20,
        TOK_USE_REGEXP = 21
        , STARTING_WITH = 22 // "starting with" / "ending with" compares of the event log formula (024_BelraVio)
        , ENDING_WITH = 23
        , IS_SIGNED = 24 // "is signed" / "is not signed" compares of the legacy rule import (023_GardeRex)
        , IS_NOT_SIGNED = 25
    }

    /// <summary>
    /// With no explicit values the members take 0 to 4 in order, so inserting a member shifts the
    /// numbers of every member after it.
    /// </summary>
    public enum EngineType
    {
        PRIMARY_GENERATOR,
        SECONDARY_GENERATOR,
        OFFLOAD_GENERATOR,
        AOF,        // a Forecaster-only installation (033 TorlaTix)
        Undefined   // no generator installed (033 TorlaTix)
    }

    public enum ExecJobState
    {
        NORMAL,
        ADHOC,
        RECHECK
    }

    public delegate bool IsCalendarOK(string calendar, DateTime t);

    public delegate bool LogWebApiMessage(OmegaErrLevel level, string message);

    public enum LogicFormulaType
    {
        LOGIC_EMPTY,
        LOGIC_UNIT,
        LOGIC_AND,
        LOGIC_OR
    }

    public enum OmegaConnTestSubType
    {
        FULL,
        EXCLUDE_SQL,
        SQL_ONLY
    }

    public interface OmegaMonitorInterface
    {
        void ConfigureLogger(string path, string engineName);
        void Initialize(OmegaExecutorDomainHost host);
        /// <summary>
        /// Beyond its bool result, Execute hands back three outputs, the machine result and the
        /// broken and completed flags, which every implementation must assign as out parameters.
        /// </summary>
        bool Execute(OmegaRuleBase rule, string parameters, string taskstate, RuleExtraJson extraJson, string relator, OmegaCMDBXEntity node, RelatorTraceLevel traceLevel, bool test_mode, OmegaOneMachineResWO wo, out OmegaOneMachineResult result, out bool bRuleBroken, out bool bCompleted);
        void Maintenance();
        void FinalRelease();
    }

    public interface OmegaRuleMarshalInterface
    {
        OmegaRuleMarshal GetWrap(string name, bool bCallFromEngine);
        /// <summary>
        /// The ref parameter lets an implementation replace the caller's wrapper, not only change
        /// it.
        /// </summary>
        void UpdateParameters(ref OmegaRuleMarshal rule);
        bool UseDelta(OmegaRuleMarshal rule);
        /// <summary>
        /// UseLocation, UseEID and UseMGroup each pair a bool answer with a list of names passed
        /// out through an out parameter.
        /// </summary>
        bool UseLocation(OmegaRuleMarshal rule, out List<string> locations);
        bool UseEID(OmegaRuleMarshal rule, out List<string> EIDs);
        bool UseMGroup(OmegaRuleMarshal rule, out List<string> groups);
        void UpdateWrapExtra(OmegaRuleMarshal rule, string machine);
        void HandleResExtra(string machine, string json);
        /// <summary>
        /// ConvertWrap builds a rule from a type name and JSON, while Wrap and Unwrap turn a rule
        /// into a wrapper and back.
        /// </summary>
        OmegaRuleBase ConvertWrap(string type, string json);
        OmegaRuleMarshal Wrap(OmegaRuleBase rule);
        OmegaRuleBase Unwrap(OmegaRuleMarshal rule);
    }

    public interface OmegaWebApiInterface
    {
        void ConfigureLogger(string path, string engineName, bool bUnicodeLog);
        /// <summary>
        /// Three initialisers cover a SQL Server, a Sce path and a Sqlite path; sqlmi is nullable,
        /// so callers may leave that logon option unset.
        /// </summary>
        void InitializeCOPIASqlServer(string sqlserver, string database, SQLMILogonOption? sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool bSqlLog, bool bDisableEDMX);
        void InitializeCOPIASce(string path, bool bSqlLog, bool bDisableEDMX);
        void InitializeCOPIASqlite(string path, bool bSqlLog, bool bDisableEDMX);
        void CheckDatabase();
        void PrimeEFInternalViewCache();
        List<OmegaDbObject> GetList(string type);
        List<string> GetCommonRuleSubFolders(string type);
        OmegaRuleBase GetByName(string name);
        /// <summary>
        /// Changing operations take an audit user, and Delete has overloads for one name or an
        /// array of names.
        /// </summary>
        bool Delete(string name, OmegaDbAuditUser auditUser);
        bool Delete(string[] names, OmegaDbAuditUser auditUser);
        Guid Rename(string old_name, string new_name, OmegaDbAuditUser auditUser);
        /// <summary>
        /// Copy returns one Guid and passes a second one out through old_uuid.
        /// </summary>
        Guid Copy(string old_name, string new_name, OmegaDbAuditUser auditUser, out Guid old_uuid);
        Guid Save(OmegaRuleBase rule, bool insert, OmegaDbAuditUser auditUser);
        Guid MoveGroup(string name, string group, OmegaDbAuditUser auditUser);
        void RenameGroup(string old_group, string new_group, string prefix, OmegaDbAuditUser auditUser);
        void SeedDatabase(bool bFresh);
        void ExportRules(string folder);
        bool ImportATRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> usedRuleNames, List<Guid> excludeUuids, List<string> explictObjects, List<string> implicitObjects, string suffix);
        bool ImportWindowsEventRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> names);
        List<OmegaDbObject> Search(string pattern, bool bPartial);
        bool ImportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string folder, bool bForced, OmegaRestoreOption option, Guid taskUuid, bool bNoClear, bool bSimulate);
        bool ExportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string workFolder, bool bForced, string subtype, string folderPath);
        ImportSelection ReadImportZIP(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string workFolder, string subtype);
        void UpdateTag(string old_name, string new_name);
        void Initialize(DomainHost host);
    }

    /// <summary>
    /// seq, res_wo and res are passed by ref, so the callee can advance the sequence number and
    /// replace the result objects that the caller then keeps using.
    /// </summary>
    public delegate void ReportLongRunning(string message, string folder, string filename, ref int seq, ref OmegaResWO res_wo, ref OmegaOneMachineResWO res);

    public enum RuleUnixType
    {
        LINUX,
        SUNOS,
        AIX,
        HPUX,
        SCO
    }

    /// <summary>
    /// GetSavePrdOption picks one of these from a rule's two save flags.
    /// </summary>
    public enum SavePrdOption
    {
        NO_SAVE_PRD,
        SAVE_PRD,
        SAVE_PRD_ONLY
    }

    public delegate void SetXferDataInfo(string SqlTableName, int rowCount, DateTime? lastModifyUTC);

    public enum SystemEventFireMode
    {
        EVENT_FIRE_NORMAL,
        EVENT_FIRE_ALWAYS,
        EVENT_FIRE_REMOVE_EVENTS_ONLY
    }

    public enum TaskState
    {
        NORMAL,
        RUNNOW,
        HELD,
        RETRY
    }

    public enum TaskStatus
    {
        END,
        RUNNING,
        PAUSED,
        ERROR,
        SKIPPED,
        WAIT,
        CANCELLED,
        SAVING,
        PENDING,
        EMTPY
    }

    public enum WUPolicy
    {
        NOT_BLOCKED,
        RELEASED_ONLY
    }
}
