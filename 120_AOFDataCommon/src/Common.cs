/*
 * Shared data shapes and helpers for reading forecast and SLA data from a datastore. PrdTableInfo
 * describes one table that may cover only a UTC window. The Add extension groups these tables by
 * interval length in minutes, each group sorted by start time. TRList keeps the parts of a
 * requested time range not yet covered, and each CoverFirstRange call takes the first remaining
 * part and puts back what is left of it. The SqlExtensions helpers choose the schema, connection
 * string and aggregate table name for a datastore record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using AOF_DATA;
using AOF_DATA.Models;
using DrareVel;
using AOF_DAL;
using AOFCommon;
namespace AOFDataCommon
{
    /// <summary>
    /// A table and its sampling interval, plus an optional start and end that limit which times the
    /// table holds.
    /// </summary>
    public class PrdTableInfo
    {
        public string Schema { get; set; }
        public string TableName { get; set; } 
        public int interval { get; set; }
        public DS_INTERVAL interval_unit { get; set; }
        public Nullable<DateTime> startUtc{ get; set; }
        public Nullable<DateTime> endUtc { get; set; }
        public string FullSqlTable { get { return string.Format("[{0}].[{1}]", Schema, TableName); } }
        /// <summary>
        /// A zero or negative interval marks the table as raw, not aggregated.
        /// </summary>
        public bool IsRaw { get { return interval <= 0; } }
        public bool HasSharding { get { return startUtc.HasValue; } }
        /// <summary>
        /// Coverage is half-open, [startUtc, endUtc): with start 10:00 and end 11:00, 10:59 is
        /// covered and 11:00 is not. No start means every time is covered, and no end means the
        /// window never closes.
        /// </summary>
        public bool IsCovered(DateTime dtUtc)
        {
            if (!startUtc.HasValue) return true;
            if (dtUtc < startUtc.Value) return false;
            if (!endUtc.HasValue) return true;
            if (dtUtc >= endUtc.Value) return false;
            return true;
        }
    }
    public class TimeRange
    {
        public DateTime start_snaptime_utc { get; set; }
        public DateTime end_snaptime_utc { get; set; }
        /// <summary>
        /// A query that ends exactly at this range's start still counts as overlapping, because the
        /// test is strict. A query that starts exactly at this range's end does not.
        /// </summary>
        public bool Overlap(DateTime startUtc, DateTime endUtc)
        {
            if (endUtc < start_snaptime_utc) return false;
            if (startUtc >= end_snaptime_utc) return false;
            return true;
        }
    }
    public class TRList
    {
        public TimeRange orgTR { get; set; }
        /// <summary>
        /// Ranges still left to cover. CoverFirstRange only ever reads index 0.
        /// </summary>
        public List<TimeRange> trList = new List<TimeRange>();
        public TRList(DateTime startUtc, DateTime endUtc)
        {
            orgTR = new TimeRange()
            {
                start_snaptime_utc = startUtc,
                end_snaptime_utc = endUtc
            };
            trList.Add(new TimeRange()
            {
                start_snaptime_utc = startUtc,
                end_snaptime_utc = endUtc
            });
        }
        /// <summary>
        /// Needs at least one range in trList, or RemoveAt(0) throws. The first range is removed,
        /// and if it does not overlap the covered span it is dropped for good. Otherwise only the
        /// leftover pieces longer than resolution minutes are put back. The tail piece is inserted
        /// first, and then the head piece goes in front of it, so the order stays by time.
        /// </summary>
        public void CoverFirstRange(DateTime startUtc, DateTime endUtc, int resolution)
        {
            TimeSpan epsilon = TimeSpan.FromMinutes(resolution);
            TimeRange cutedTR = trList[0];
            trList.RemoveAt(0);
            if (!cutedTR.Overlap(startUtc, endUtc))
                return;
            // Example with resolution 5: take range 10:00-12:00 and cover 10:30-11:00. Because
            // 12:00 is later than 11:05, the tail 11:00-12:00 is kept.
            if (cutedTR.end_snaptime_utc > endUtc + epsilon)
            {
                TimeRange newTR = new TimeRange()
                {
                    start_snaptime_utc = endUtc,
                    end_snaptime_utc = cutedTR.end_snaptime_utc
                };
                trList.Insert(0, newTR);
            }
            // Same example: 10:00 is earlier than 10:25, so the head 10:00-10:30 is kept and the
            // list becomes [10:00-10:30, 11:00-12:00]. If the cover started at 10:03, the 3-minute
            // head would be dropped.
            if (cutedTR.start_snaptime_utc < startUtc - epsilon)
            {
                TimeRange newTR = new TimeRange()
                {
                    start_snaptime_utc = cutedTR.start_snaptime_utc,
                    end_snaptime_utc = startUtc
                };
                trList.Insert(0, newTR);
            }
        }
    }
    public class OnePerfSLAInterval
    {
        public DateTime down_time_utc { get; set; }
        public Nullable<DateTime> up_time_utc { get; set; }
    }
    public class PerfSLAInterval
    {
        public string machine { get; set; }
        public string port { get; set; }
        public string vendor { get; set; }
        public string service { get; set; }
        public string perf_instance { get; set; }
        public double upTimeTotal { get; set; }
        public double downTimeTotal { get; set; }
        public double upPercent { get; set; }
        public bool NotMonitored { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        public List<OnePerfSLAInterval> intervals { get; set; } = new List<OnePerfSLAInterval>();
    }
    public class PerfSLAIntervalReq
    {
        public string datastore { get; set; }
        public string machine { get; set; }
        public string tag { get; set; }
        public bool sla_instance_any { get; set; }
        public string method { get; set; }
        public string service { get; set; }
        public int? service_if_condition { get; set; }
        public bool service_match_case { get; set; }
        public bool service_match_whole_word { get; set; }

        public DateTime start_utc { get; set; }
        public DateTime end_utc { get; set; }
        public bool useUtc { get; set; }

        public Nullable<int> ignore_less_than { get; set; }
        public int sla_missing_data { get; set; }
        public int? topN { get; set; }
        public bool? ascending { get; set; }
    }
    public static class SqlExtensions
    {
        /// <summary>
        /// The record's own schema wins, and the given schema is used only when the record's is
        /// null or empty.
        /// </summary>
        public static String Schema(this DataStoreTable ds, string schema)
        {
            return string.IsNullOrEmpty(ds.sql_schema) ? schema : ds.sql_schema;
        }
        /// <summary>
        /// An empty logon user means a trusted connection, with no user or password.
        /// </summary>
        public static bool useTrustedConnection(this DataStoreTable ds)
        {
            return string.IsNullOrEmpty(ds.sql_logon_user);
        }
        /// <summary>
        /// When the record has neither server nor database, the connection string from AOF_COPIA is
        /// used, and full features are on only when its DB type is 0. Otherwise a missing server or
        /// database falls back to the matching parameter, and full features are always on.
        /// </summary>
        public static String SQLConnectionString(this DataStoreTable ds, string sqlServer, string sqlDatabase, out bool bFullFeature)
        {
            if (string.IsNullOrEmpty(ds.sql_server) && string.IsNullOrEmpty(ds.sql_database))
            {
                bFullFeature = AOF_COPIA.GetDBType() == 0;
                return AOF_COPIA.GetConnectionString();
            }
            bFullFeature = true;
            string theSQLServer = string.IsNullOrEmpty(ds.sql_server) ? sqlServer : ds.sql_server;
            string theSQLDatabase = string.IsNullOrEmpty(ds.sql_database) ? sqlDatabase : ds.sql_database;
            if (ds.useTrustedConnection())
            {
                return Utilities.MakeConnectionString(default(SQLType), theSQLServer, theSQLDatabase,
                    null, null, null, ds.TrustServerCertificate, ds.Encrypt);
            }
            else
            {
                // The stored password is run through EncryptOrDecryptPassword, keyed with the user
                // name, before it goes into the connection string.
                string encrypted = Utilities.EncryptOrDecryptPassword(ds.sql_logon_user, ds.sql_logon_password, false);
                return Utilities.MakeConnectionString(default(SQLType), theSQLServer, theSQLDatabase,
                    null, ds.sql_logon_user, encrypted, ds.TrustServerCertificate, ds.Encrypt);
            }
        }
        /// <summary>
        /// The name is built from the interval count and unit, for example interval 15 in minutes
        /// gives "..._15_MINUTES" and interval 1 in hours gives "..._1_HOUR". An unknown unit is
        /// treated as minutes.
        /// </summary>
        public static String AggrSqlTable(this DataStoreCustomIntervalTable ds_interval)
        {
            string unit;
            switch (ds_interval.interval_unit)
            {
                case (int)DS_INTERVAL.INTERVAL_MINUTE:
                    unit = "MINUTE";
                    break;
                case (int)DS_INTERVAL.INTERVAL_HOUR:
                    unit = "HOUR";
                    break;
                case (int)DS_INTERVAL.INTERVAL_DAY:
                    unit = "DAY";
                    break;
                default:
                    unit = "MINUTE";
                    break;
            }
            string sqltable = string.Format("{0}_{1}_{2}", "PELVATRA_FORECASTER_PRD_DAUGHTER", ds_interval.interval, unit);
            if (ds_interval.interval > 1)
                sqltable += "S";
            return sqltable;
        }
        /// <summary>
        /// Turns an interval into minutes, for example 2 hours gives 120 and 1 day gives 1440. A
        /// zero or negative count is treated as 1, and an unknown unit returns the count unchanged.
        /// </summary>
        public static int GetIntervalMinutes(int interval, DS_INTERVAL interval_unit)
        {
            if (interval <= 0)
                interval = 1;
            switch (interval_unit)
            {
                case DS_INTERVAL.INTERVAL_MINUTE:
                    return interval;
                case DS_INTERVAL.INTERVAL_HOUR:
                    return interval * 60;
                case DS_INTERVAL.INTERVAL_DAY:
                    return interval * 24 * 60;
            }
            return interval;
        }
        /// <summary>
        /// Groups tables by interval minutes. A missing key throws inside the try, and the catch
        /// then creates and stores an empty list. The new table goes before the first entry that
        /// starts later, so each list stays in ascending start order and equal starts keep their
        /// insertion order. Once a group has entries, every table in it needs startUtc set, or
        /// reading .Value throws.
        /// </summary>
        public static void Add(this Dictionary<int, List<PrdTableInfo>> PrdTableInfos, PrdTableInfo prdTableInfo)
        {
            int minutes = GetIntervalMinutes(prdTableInfo.interval, prdTableInfo.interval_unit);
            List<PrdTableInfo> _prdTableInfos;
            try
            {
                _prdTableInfos = PrdTableInfos[minutes];
            }
            catch (Exception)
            {
                _prdTableInfos = new List<PrdTableInfo>();
                PrdTableInfos[minutes] = _prdTableInfos;
            }
            for (int n = 0; n < _prdTableInfos.Count; n++)
            {
                if (_prdTableInfos[n].startUtc.Value > prdTableInfo.startUtc.Value)
                {
                    _prdTableInfos.Insert(n, prdTableInfo);
                    return;
                }
            }
            _prdTableInfos.Add(prdTableInfo);
        }
        /// <summary>
        /// Returns key_value from the first config row named DEFAULT_DATASTORE, or null when there
        /// is no such row.
        /// </summary>
        public static String GetDefaultDatastore(this AOF_DataContext context)
        {
            return ( 
                from m in context.configs
                where m.key_name == "DEFAULT_DATASTORE"
                select m).FirstOrDefault()?.key_value;
        }
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
    enum SLA_MISSING_DATA {
        USE_LAST_VALUE = 0, UP = 1, NOT_KNOW = 2 
    };
    public delegate System.Collections.Generic.List<string> getNodesOfMonitoringGroup(string name);
}
