/*
 * Shared data types and helpers for rules, work orders, test requests and schedules. The
 * serializable classes only carry values and have no behaviour, apart from the rule-copy and
 * system-info copy helpers. OmegaDefaults derives sibling install folders from an engine's install
 * path. The extension class moves rule fields between the marshal form and the table form, and
 * detects %AGVAR% variables in console comments. DomainHost passes calls from another app domain
 * to delegates supplied when it is constructed. RelatorSchedule.GetNextRunTime uses GetInterval
 * for the repeat span and RelatorExcludeSchedule.IsExcluded to skip blocked times, trying up to 30
 * days ahead.
 */
using DrareVel;
using RalriTor;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace TellaVo
{
    [Serializable]
    [DataContract]
    public class OmegaRuleMarshal
    {
        [DataMember]
        public string assemblyPrefix { get; set; }

        [DataMember]
        public string ruleType { get; set; }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public string description { get; set; }

        [DataMember]
        public string json { get; set; }

        [DataMember]
        public int DefaultEventFormat { get; set; }

        [DataMember]
        public bool bUseTaskState { get; set; }

        /// <summary>
        /// Starts as an empty dictionary when an instance is created with new; Copy can leave it
        /// null in the copy it returns.
        /// </summary>
        [DataMember]
        public Dictionary<string, RuleExtraJson> extraJsons { get; set; } = new Dictionary<string, RuleExtraJson>();

        /// <summary>
        /// Copies the scalar fields directly. When bIncludeExtra is true and the source has
        /// extraJsons, each entry is added to the result's own dictionary, so adding or removing
        /// keys on one copy does not change the other.
        /// </summary>
        public static OmegaRuleMarshal Copy(OmegaRuleMarshal rule, bool bIncludeExtra)
        {
            OmegaRuleMarshal result = new OmegaRuleMarshal
            {
                assemblyPrefix = rule.assemblyPrefix,
                ruleType = rule.ruleType,
                name = rule.name,
                description = rule.description,
                json = rule.json,
                DefaultEventFormat = rule.DefaultEventFormat,
                bUseTaskState = rule.bUseTaskState
            };
            // A null result.extraJsons means "no extras were copied", which differs from an empty
            // dictionary. That includes the case where the source had extras but bIncludeExtra was
            // false.
            if (rule.extraJsons == null || !bIncludeExtra)
                result.extraJsons = null;
            else
            {
                foreach (var j in rule.extraJsons)
                {
                    result.extraJsons[j.Key] = j.Value;
                }
            }
            return result;
        }
    }

    [Serializable]
    [DataContract]
    public class OmegaSysInfo
    {
        /// <summary>
        /// Leaves every property at its default: null for the nullable and reference members, false
        /// for bNoDST.
        /// </summary>
        public OmegaSysInfo()
        {
        }

        /// <summary>
        /// Carries over only bKB5003635OrLaterInstalled; every other property keeps its default. A
        /// null sysInfo gives null there through the ?. operator.
        /// </summary>
        public OmegaSysInfo(OmegaSysInfo sysInfo)
        {
            bKB5003635OrLaterInstalled = sysInfo?.bKB5003635OrLaterInstalled;
        }

        [DataMember]
        public DateTime? dtLastKBUpdate { get; set; }

        [DataMember]
        public bool? bKB5003635OrLaterInstalled { get; set; }

        [DataMember]
        public DateTime? dtLastTZUpdate { get; set; }

        [DataMember]
        public string TZ { get; set; }

        [DataMember]
        public bool bNoDST { get; set; }

        [DataMember]
        public DateTime? dtLastFileAuditPaths { get; set; }

        [DataMember]
        public string[] FileAuditPaths { get; set; }

        [DataMember]
        public string[] ShareAuditPaths { get; set; }
    }

    static public class OmegaDefaults
    {
        /// <summary>
        /// Example: alias "ENG1" on a machine with another name gives engineName
        /// "PelvatraOmega@ENG1". An install path "C:\Prog\PelvatraOmega@ENG1" passes the suffix
        /// test, the engine name is cut off leaving "C:\Prog\", and the result is
        /// "C:\Prog\PelvatraAlertMechanism@ENG1".
        /// </summary>
        static public string GetDefaultAAMInstallPath(string engineAlias, string OmegaInstallPath = null)
        {
            string engineName = "PelvatraOmega";
            bool bNamedEngine = false;

            if (!String.IsNullOrEmpty(engineAlias))
            {
                // The comparison ignores case. An alias equal to the local machine name is treated
                // like no alias, so no "@alias" suffix is used.
                if (String.Compare(engineAlias, Environment.MachineName, true) != 0)
                    bNamedEngine = true;
            }
            if (bNamedEngine)
                engineName += "@" + engineAlias;

            // With no path given, the directory of the running assembly is taken as the engine's
            // install folder.
            if (String.IsNullOrEmpty(OmegaInstallPath))
                OmegaInstallPath = DrareVel.Utilities.GetCurrentAssemblyDirectory();

            // Precondition: the path must end with a backslash followed by the engine folder name,
            // compared in upper case so case does not matter. Otherwise a MyUserException is
            // thrown.
            if (!OmegaInstallPath.ToUpper().EndsWith("\\" + engineName.ToUpper()))
                throw new MyUserException("It does not look like an Pelvatra Omega Installation path ({0})", OmegaInstallPath);

            // Removes only the engine folder name and keeps the trailing backslash, so the new
            // folder name can be appended directly.
            string x = OmegaInstallPath.Substring(0, OmegaInstallPath.Length - engineName.Length);
            string path = x + "PelvatraAlertMechanism";
            if (bNamedEngine)
                path += "@" + engineAlias;

            return path;
        }

        static public string GetDefaultAOFInstallPath(string engineAlias, string OmegaInstallPath = null)
        {
            string engineName = "PelvatraOmega";
            bool bNamedEngine = false;

            if (!String.IsNullOrEmpty(engineAlias))
            {
                if (String.Compare(engineAlias, Environment.MachineName, true) != 0)
                    bNamedEngine = true;
            }
            if (bNamedEngine)
                engineName += "@" + engineAlias;

            if (String.IsNullOrEmpty(OmegaInstallPath))
                OmegaInstallPath = DrareVel.Utilities.GetCurrentAssemblyDirectory();

            if (!OmegaInstallPath.ToUpper().EndsWith("\\" + engineName.ToUpper()))
                throw new MyUserException("It does not look like an Pelvatra Omega Installation path ({0})", OmegaInstallPath);

            string x = OmegaInstallPath.Substring(0, OmegaInstallPath.Length - engineName.Length);
            string path = x + "PelvatraForecaster";
            if (bNamedEngine)
                path += "@" + engineAlias;

            return path;
        }
    }

    public class OmegaOneTestRule
    {
        public string rule_name { get; set; }
        public string assemblyPrefix { get; set; }
        public string parameters { get; set; }
    }

    public class OmegaTestRuleReq
    {
        /// <summary>
        /// Defaults to the user name of the current process at the moment the request object is
        /// created.
        /// </summary>
        public string user { get; set; } = Environment.UserName;

        /// <summary>
        /// Defaults to the local machine name at construction.
        /// </summary>
        public string workstation { get; set; } = Environment.MachineName;

        public DateTime event_time { get; set; }

        public string relator { get; set; }

        public string[] machines { get; set; }

        public OmegaOneTestRule[] rules { get; set; }

        public string engine { get; set; }
    }

    [Serializable]
    public class OmegaDbAuditUser
    {
        public string user {  get; set; }

        public string workstation { get; set; } 

        public string objectname { get; set; }

        public string newOwner { get; set; }
    }

    // Its methods are virtual so that a plug-in's `_host?.X(...)` (a non-virtual `call`) reaches the host through the
    // remoting proxy under Mono too.
    public class DomainHost : MyMarshalByRefObject
    {
        /// <summary>
        /// Each constructor fills one of the first three delegates plus fnlogBM; no constructor
        /// sets fnXferLogger. Any delegate left null makes its Do method do nothing.
        /// </summary>
        public GarroLia.ExternalSaveAuditLogs fnExternalSaveAuditLogs;
        public LogWebApiMessage fnLogWebApiMessage;
        public SetXferDataInfo fnSetXferDataInfo;
        public BenchmarkTest.logBM fnlogBM;
        public OmegaXferLogger fnXferLogger;

        public string subtype;
        public List<string> names_to_restore;
        public bool logImportant;
        public ImportBKUSummary bku;

        public DomainHost(SetXferDataInfo fn, BenchmarkTest.logBM fnlogBM, bool logImportant = false)
        {
            fnSetXferDataInfo = fn;
            this.fnlogBM = fnlogBM;
            this.logImportant = logImportant;
        }

        public DomainHost(GarroLia.ExternalSaveAuditLogs fn,BenchmarkTest.logBM fnlogBM)
        {
            fnExternalSaveAuditLogs = fn;
            this.fnlogBM = fnlogBM;
        }

        public DomainHost(LogWebApiMessage fn, BenchmarkTest.logBM fnlogBM)
        {
            fnLogWebApiMessage = fn;
            this.fnlogBM = fnlogBM;
        }

        public virtual void SaveAuditLogs(OmegaWebApiInterface sender, List<GarroLia.DbAuditLog> logs, Guid batchId, GarroLia.DbAuditUser auditUser)
        {
            fnExternalSaveAuditLogs?.Invoke(logs, batchId, auditUser);
        }

        /// <summary>
        /// Returns the delegate's result when one is set. Without a delegate it reports true.
        /// </summary>
        public virtual bool DoLogWebApiMessage(OmegaErrLevel level, string message)
        {
            if (fnLogWebApiMessage != null)
                return fnLogWebApiMessage(level, message);

            return true;
        }

        public virtual void DoSetXferDataInfo(string SqlTableName, int rowCount, DateTime? lastModifyUTC)
        {
            if (fnSetXferDataInfo != null)
                fnSetXferDataInfo(SqlTableName, rowCount, lastModifyUTC);
        }

        public void DoXferLogger(Guid taskUuid, string category, OmegaRestoreOperation operation, string name, string old_name)
        {
            fnXferLogger?.Invoke(taskUuid, category, operation, name, old_name);
        }

        /// <summary>
        /// Returning null gives the remoting lease an unlimited lifetime, so the proxy held by the
        /// other domain does not expire while it is unused.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }
    }

    [Serializable]
    [DataContract]
    public class OmegaWOPayload
    {
        [DataMember]
        public string engine { get; set; }

        [DataMember]
        public int? pool_id { get; set; }

        [DataMember]
        public string subfolder { get; set; }

        [DataMember]
        public string wo { get; set; }

        [DataMember]
        public string json { get; set; }

        [DataMember]
        public bool setActiveFlag { get; set; }

        /// <summary>
        /// Defaults to true, so a payload that only turns on setActiveFlag activates by default.
        /// </summary>
        [DataMember]
        public bool setActiveFlagValue { get; set; } = true;

        /// <summary>
        /// Also defaults to true when not set explicitly.
        /// </summary>
        [DataMember]
        public bool setRunningFlagValue { get; set; } = true;
    }

    [Serializable]
    [DataContract]
    public class OmegaDownloadWOReq
    {
        [DataMember]
        public string engine { get; set; }
        [DataMember]
        public string wo { get; set; }
        [DataMember]
        public int? pool_id { get; set; }
    }

    [Serializable]
    [DataContract]
    public class OmegaUploadWRZipInfo
    {
        [DataMember]
        public string EngineName { get; set; }
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public long length { get; set; }
    }

    [Serializable]
    [DataContract]
    public class OmegaDownloadUserRequestWOZipInfo
    {
        [DataMember]
        public List<string> engines;

        [DataMember]
        public string engine;

        [DataMember]
        public string mother;
    }

    [Serializable]
    [DataContract]
    public class OmegaDeleteEngineInfo
    {
        [DataMember]
        public string engine;

        [DataMember]
        public bool is_SECONDARY_GENERATOR;
    }

    [Serializable]
    [DataContract]
    public class OmegaTestResolved
    {
        [DataMember]
        public string relator;

        [DataMember]
        public string machine;

        [DataMember]
        public OmegaBrokenRuleInfo broken;
    }

    [Serializable]
    [DataContract]
    public class OmegaTestResolvedResult
    {
        [DataMember]
        public bool bResolved;

        [DataMember]
        public List<string> resolved_keywords;

        [DataMember]
        public bool bAllResolved;
    }

    static public class SDKRuleBaseMarshalExtension
    {
        /// <summary>
        /// Fills the marshal object from a table row, including uuid and the record_header audit
        /// fields; record_header must be non-null. no_raise_event is assigned twice with the same
        /// value.
        /// </summary>
        static public void AssignOmegaRuleBaseData(this OmegaRuleBase data, OmegaSDKRuleTableBase rule)
        {
            data.uuid = rule.uuid;
            data.create_user = rule.record_header.create_user;
            data.create_domain = rule.record_header.create_domain;
            data.create_time_utc = rule.record_header.create_time_utc;
            data.modify_time_utc = rule.record_header.modify_time_utc;
            data.no_raise_event = rule.no_raise_event;
            data.bundled = rule.bundled;

            data.name = rule.name;
            data.group_access = rule.group_access;
            data.other_access = rule.other_access;
            data.no_raise_event = rule.no_raise_event;
            data.description = rule.description;
            data.folderPath = rule.folderPath;
            data.rule_type = rule.rule_type;

            data.rule_category = rule.rule_category;
            data.subcategory = rule.subcategory;

            data.console_comment = rule.console_comment;

            data.save_to_apu = rule.save_to_apu;

            data.DataStore = rule.data_store;

            data.logeach = rule.logeach;
            data.logeach_after = rule.logeach_after;

            data.check_occurrence = rule.check_occurrence;
            data.occurrence = rule.occurrence;
            data.reset_after = rule.reset_after;
            data.ignore_same_event_lookback = rule.ignore_same_event_lookback;
            data.application = rule.application;
            data.url = rule.url;
            data.runbook = rule.runbook;
        }

        /// <summary>
        /// Writes editable fields back onto a table row. It leaves uuid, name and the record_header
        /// audit fields alone, so the row's identity and creation stamps survive an update.
        /// </summary>
        static public void AssignOmegaRuleBaseTable(this OmegaSDKRuleTableBase rule, OmegaRuleBase data)
        {
            rule.group_access = data.group_access;
            rule.other_access = data.other_access;
            rule.bundled = data.bundled;
            rule.description = data.description;
            rule.folderPath = data.folderPath;
            rule.rule_type = data.rule_type;

            rule.rule_category = data.rule_category;
            rule.subcategory = data.subcategory;

            rule.console_comment = data.console_comment;

            rule.save_to_apu = data.save_to_apu;

            rule.data_store = data.DataStore;

            rule.logeach = data.logeach;
            rule.logeach_after = data.logeach_after;

            rule.check_occurrence = data.check_occurrence;
            rule.occurrence = data.occurrence;
            rule.reset_after = data.reset_after;
            rule.ignore_same_event_lookback = data.ignore_same_event_lookback;
            rule.no_raise_event = data.no_raise_event;
            rule.application = data.application;

            rule.url = data.url;
            rule.runbook = data.runbook;
        }

        /// <summary>
        /// Copies content fields from one row to another. It does not copy uuid, name,
        /// group_access, other_access, bundled or data_store, so the new row keeps its own
        /// identity, access settings and storage.
        /// </summary>
        static public void CopyOmegaRuleBaseTable(this OmegaSDKRuleTableBase new_rule, OmegaSDKRuleTableBase old_rule)
        {
            new_rule.description = old_rule.description;
            new_rule.no_raise_event = old_rule.no_raise_event;

            new_rule.rule_category = old_rule.rule_category;
            new_rule.subcategory = old_rule.subcategory;

            new_rule.folderPath = old_rule.folderPath;
            new_rule.rule_type = old_rule.rule_type;
            new_rule.console_comment = old_rule.console_comment;

            new_rule.save_to_apu = old_rule.save_to_apu;

            new_rule.logeach = old_rule.logeach;
            new_rule.logeach_after = old_rule.logeach_after;

            new_rule.check_occurrence = old_rule.check_occurrence;
            new_rule.occurrence = old_rule.occurrence;
            new_rule.reset_after = old_rule.reset_after;
            new_rule.ignore_same_event_lookback = old_rule.ignore_same_event_lookback;

            new_rule.application = old_rule.application;
            new_rule.url = old_rule.url;
            new_rule.runbook = old_rule.runbook;
        }

        /// <summary>
        /// True if the comment holds a %AGVAR("name")% variable.
        /// Exa: "InfluxDB Login Failed by User: %AGVAR("user")%"
        /// </summary>
        static public bool UseCustomConsoleComment(this string comment)
        {
            // Trimming first means a null, empty or whitespace-only comment returns false without
            // running the regex.
            comment = comment?.Trim();
            if (String.IsNullOrEmpty(comment))
                return false;

            // The match is case-insensitive, so %agvar("x")% also counts. ".+" needs at least one
            // character between the quotes, so %AGVAR("")% does not match.
            Regex re = new Regex("%AGVAR\\(\"(.+)\"\\)%", RegexOptions.IgnoreCase);
            return re.IsMatch(comment);
        }
    }

    public class RelatorSchedule
    {
        public enum Interval_Unit
        {
            SECOND,
            MINUTE,
            HOUR
        }

        public bool dynamic { get; set; }
        public DateTime start_time { get; set; }
        public int? repeat_every { get; set; }
        public Interval_Unit repeat_every_unit { get; set; }

        /// <summary>
        /// Only the time of day is used; GetNextRunTime moves it onto each candidate day to mark
        /// the end of that day's repeat window.
        /// </summary>
        public DateTime repeat_until { get; set; }

        /// <summary>
        /// Name passed to the calendar test together with a candidate time; a false result skips
        /// that day.
        /// </summary>
        public string calendar { get; set; }

        /// <summary>
        /// False when repeat_every is null, because a comparison with a null value is false; also
        /// false for zero or negative values.
        /// </summary>
        public bool UseRepeat { get { return (repeat_every > 0); } }

        /// <summary>
        /// With no repeat_every the interval is one day. Example: repeat_every 15 with MINUTE gives
        /// 15 minutes. An enum value outside the three cases falls back to minutes.
        /// </summary>
        public TimeSpan GetInterval()
        {
            if (!repeat_every.HasValue)
                return TimeSpan.FromHours(24);

            switch (repeat_every_unit)
            {
                case Interval_Unit.SECOND:
                    return TimeSpan.FromSeconds((double)repeat_every.Value);
                case Interval_Unit.MINUTE:
                    return TimeSpan.FromMinutes((double)repeat_every.Value);
                case Interval_Unit.HOUR:
                    return TimeSpan.FromHours((double)repeat_every.Value);
            }

            return TimeSpan.FromMinutes((double)repeat_every.Value);
        }

        /// <summary>
        /// Picks a base time, optionally moves it to today's date, then tries at most 30
        /// consecutive days. Without a positive repeat_every it returns the first acceptable day at
        /// that time of day. Otherwise it walks each day in steps of the span up to the
        /// repeat_until time and returns the first acceptable slot.
        /// </summary>
        public DateTime GetNextRunTime(DateTime last_run_time, DateTime? server_start_time = null, int? monitorInterval = null, List<RelatorExcludeSchedule> exclude_schedule = null, IsCalendarOK funcTestCalendar = null, bool bToday = true)
        {
            DateTime tim;
            DateTime now = DateTime.Now;

            if (!server_start_time.HasValue)
                tim = start_time;
            else
                tim = server_start_time.Value;

            if (bToday)
            {
                // Keeps the time of day of the base time but uses today's local date, so the
                // search starts today even if start_time lies on an earlier or later date.
                tim = new DateTime(now.Year, now.Month, now.Day, tim.Hour, tim.Minute, tim.Second);
            }

            if (!repeat_every.HasValue || repeat_every <= 0)
            {
                // Single-run-per-day mode. If none of the 30 days qualifies, the loop ends with
                // tim 30 days after the first candidate, and that value is returned.
                for(int i = 0; i < 30;  i++)
                {
                    // A candidate at or before the last run is never reused, so the search moves
                    // to the next day.
                    if (tim <= last_run_time)
                    {
                        tim = tim.AddDays(1.0);
                        continue;
                    }

                    if (!String.IsNullOrEmpty(calendar) && funcTestCalendar != null)
                    {
                        if (!funcTestCalendar(calendar, tim))
                        {
                            tim = tim.AddDays(1.0);
                            continue;
                        }
                    }
                    // With no exclusions, the first day that passed the checks above is taken.
                    if (!(exclude_schedule?.Count > 0))
                        break;

                    bool exclude = false;
                    foreach (var excl in exclude_schedule)
                    {
                        // An exclusion with its own calendar applies only on days that calendar
                        // accepts. When no calendar test is supplied, every exclusion applies.
                        if (!String.IsNullOrEmpty(excl.calendar) && funcTestCalendar != null)
                        {
                            if (!funcTestCalendar(excl.calendar, tim))
                                continue;
                        }
                        if (excl.IsExcluded(tim))
                        {
                            exclude = true;
                            break;
                        }
                    }
                    if (!exclude)
                        break;  // out of the for-statement, this due date will be used

                    // An exclusion covered this time, so the next day at the same time of day is
                    // tried.
                    tim = tim.AddDays(1.0);
                }
            }
            else
            {
                TimeSpan span;
                // For repeat_every 9999 the span is monitorInterval minutes when that is positive;
                // otherwise it falls back to GetInterval.
                if (repeat_every == 9999)
                {
                    if (monitorInterval > 0)
                        span = TimeSpan.FromMinutes((double)monitorInterval);
                    else
                        span = GetInterval();
                }
                else
                    span = GetInterval();

                DateTime? useTime = null;
                bool bOK = false;
                for(int i = 0; i < 30; i++)
                {
                    if (!String.IsNullOrEmpty(calendar) && funcTestCalendar != null)
                    {
                        if (!funcTestCalendar(calendar, tim))
                        {
                            tim = tim.AddDays(1.0);
                            continue;
                        }
                    }

                    // calendar applicable exclude_schedule maintained
                    List<RelatorExcludeSchedule> list = new List<RelatorExcludeSchedule>();
                    // The calendar gate for each exclusion is checked once per day at the day's
                    // start time (tim), and the filtered list is used for every slot of that day.
                    if (exclude_schedule?.Count > 0)
                    {
                        foreach (var excl in exclude_schedule)
                        {
                            if (!String.IsNullOrEmpty(excl.calendar) && funcTestCalendar != null)
                            {
                                if (!funcTestCalendar(excl.calendar, tim))
                                    continue;
                            }
                            list.Add(excl);
                        }
                    }

                    // Example: tim today 08:00, span 30 minutes, repeat_until 17:00, last run
                    // 09:10. Slots 08:00, 08:30 and 09:00 are skipped, and 09:30 is returned
                    // unless an exclusion covers it. If the until time is not after tim, the walk
                    // never runs and the day fails.
                    DateTime until = new DateTime(tim.Year, tim.Month, tim.Day, repeat_until.Hour, repeat_until.Minute, repeat_until.Second);
                    bOK = true;
                    // The loop stops at the first slot that is after the last run and not
                    // excluded. Otherwise useTime reaches or passes until.
                    for (useTime = tim; useTime < until; useTime += span)
                    {
                        if (useTime <= last_run_time)
                            continue;

                        bool bExcluded = false;
                        foreach (var excl in list)
                        {
                            if (excl.IsExcluded(useTime.Value))
                            {
                                bExcluded = true;
                                break;
                            }
                        }
                        if (!bExcluded)
                            break;  // out of this for loop
                    }
                    // Reaching until means this day had no usable slot, so the next day is tried
                    // from the same time of day.
                    if (useTime >= until)
                        bOK = false;
                    if (bOK)
                        break;
                    tim = tim.AddDays(1.0);
                }

                // useTime stays null only when no day passed the calendar test; then tim is
                // returned. After 30 days without a slot, it holds where the last day's walk
                // stopped.
                if (null != useTime)
                    return useTime.Value;
            }
            return tim;
        }
    }

    public class RelatorExcludeSchedule
    {
        /// <summary>
        /// Only the time of day of start_time and end_time is used, placed on the date of the time
        /// being checked.
        /// </summary>
        public DateTime start_time { get; set; }
        public DateTime end_time { get; set; }

        /// <summary>
        /// Optional calendar name; GetNextRunTime applies this exclusion only on days the calendar
        /// test accepts.
        /// </summary>
        public string calendar { get; set; }

        public bool IsExcluded(DateTime dt)
        {
            DateTime date1 = new DateTime(dt.Year, dt.Month, dt.Day, start_time.Hour, start_time.Minute, start_time.Second);
            DateTime date2 = new DateTime(dt.Year, dt.Month, dt.Day, end_time.Hour, end_time.Minute, end_time.Second);

            // A normal window is half-open, from start up to but not including end. Equal start
            // and end times exclude nothing.
            if (date1 <= date2)
                return (dt >= date1 && dt < date2);

            // When start is later than end, the window wraps past midnight. Example: 22:00 to
            // 06:00 excludes 23:00 and 05:59, but not 06:00 or 12:00.
            return (dt < date2 || dt >= date1);
        }
    }
}
