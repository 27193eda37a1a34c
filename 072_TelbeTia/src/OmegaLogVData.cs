using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using DrareVel;

namespace TelbeTia
{
    public class OmegaLogVDataReqOther
    {
        public string name { get; set; }
        public string value { get; set; }   // not null and no empty
        public TextCondition condition { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_words { get; set; }

        public bool IsValid()
        {
            return (condition == TextCondition.IS_NOT_EMPTY || condition == TextCondition.IS_EMPTY || (!String.IsNullOrEmpty(this.value) && this.value != "*"));
        }

        public StringFilter GetFilter()
        {
            if (IsValid())
                return new StringFilter(this.value, this.condition, this.match_case, this.match_whole_words);
            return null;
        }
    }

    public class OmegaLogVDataReq
    {
        public string log_table_name { get; set; }
        public RunSqlDateTime? datetime_format { get; set; }
        public string select_column_names { get; set; }
        public string group_column_names { get; set; }
        public string aggregate_column_name { get; set; }
        public string description_column_name { get; set; }
        public LogViewAggrMethod aggregate_method { get; set; }
        
        // db additional filters: string due to multiple selections, separated "," e.g. "vdd1,vdd2", empty or null = all
        public string log_type { get; set; }
        public string machines { get; set; }
        // db additional filters: numberic,multiple selections, separated "," e.g. "11,12,23", empty or null= all, -1 = Other
        public string tag { get; set; }
        public string severity { get; set; } // string "Info,Warn" as multiple selections.  empty string or null = all
        // db additional filters: text, empty = skip
        public string event_id { get; set; } // string
        public OmegaLogVDataReqOther event_user { get; set; }
        public OmegaLogVDataReqOther event_category { get; set; }
        public OmegaLogVDataReqOther event_source { get; set; }
        public OmegaLogVDataReqOther event_body { get; set; }
        // other fields that are not fixed: only used when new pelvatra variables were added in future version  
        public List<OmegaLogVDataReqOther> others { get; set; }
        public string other_filter { get; set; } // OmegaEventFilter string format in json. if set, fixed columns (other than machines, etc.) will be ignored

        // db time scope: these two must not be null and must make sense.
        public DateTime? start_utc { get; set; }
        public DateTime? end_utc { get; set; }

        // extra parameter: utc vs local time
        public bool useUtc { get; set; } // not used at this tier and must be false
        // name of central repository (may have multiple)
        public string repository { get; set; }
        // extra parameter: limit
        public int? limit { get; set; }
        // if not null, further filter machines on top of group or other parameter
        public string[] machines_of_scope { get; set; }
    }

    
    public class OmegaLogVGraphRow
    {
        public DateTime? dt { get; set; }
        public double[] values { get; set; }
    }

    public class OmegaLogVData
    {
        public DataTable data { get; set; }
        public string[] show_column_names { get; set; }
        public double[] show_column_widths { get; set; }
        public string[] groups { get; set; } // machines of groups related
        public bool bInteger { get; set; } // determine if this is int aggregation
        // only used for graph
        public OmegaLogVGraphRow[] graph_rows { get; set; }
        public RunSqlDateTime? datetime_format { get; set; }

        public string warning { get; set; }
    }

    

    [DataContract]
    [Serializable]
    public class OmegaPendingUpdate
    {
        [DataMember]
        public Guid uuid { get; set; }  // winupdate.GetGUID();  
        [DataMember]
        public string title { get; set; }  // winupdate.Title; 
        [DataMember]
        public string severity { get; set; }  // winupdate.MSRCSeverity;
        [DataMember]
        public string type { get; set; }                              // eg: "Win7Sp1x64"
        [DataMember]
        public DateTime? last_deploy_change_time_utc { get; set; }    // just for name consistent with registry record
        [DataMember]
        public bool optional { get; set; }                            // "winupdate.AutoSelectOnWebSites"
        [DataMember]
        public bool? ok_to_update  { get; set; }
        [DataMember]
        public bool? title_is_regex { get; set; }                      // true if "title" actually contains regular expression
    }

    public class OmegaRunSqlResult
    {
        public DataTable dt { get; set; }
        public string[] columns { get; set; }
        public RunSqlType value_type { get; set; } // 1 = scalar, 2 = scalar/string combo, 3 = timeline
        public bool? is_percentage { get; set; }    // only applicable to scalar type for now.
        public string[] metric_columns { get; set; }
        public string[] datetime_columns { get; set; }
        public string group_column { get; set; }
        public string datetime_column { get; set; }
        public RunSqlDateTime datetime_format { get; set; }
        public string exception { get; set; }

        // indicate some machines are exluded from results due to constrains like group, engines, backups, etc.
        public bool some_nodes_excluded { get; set; }
    }

    public class OmegaRunSql
    {
        public string sql { get; set; }
        public bool sp { get; set; }   // true if this is a stored procedure
        public OmegaRunSqlParameter[] pars { get; set; }
        public DateTime? startUtc { get; set; }      // This is used as "parameter" for TM to filter or something
        public DateTime? endUtc { get; set; }        // This is used as "parameter" for TM to filter or something
        public bool useUtc { get; set; }
        public string machines { get; set; }
        public string tag { get; set; } // string parameter "tag" for run_sql to filter
        public bool builtin { get; set; }
        public RunSqlDatabase db_location { get; set; }
        public RunSqlType value_type { get; set; }
        public bool? is_percentage { get; set; } // by default false
        public RunSqlDateTime datetime_format { get; set; }
        public string[] metric_columns { get; set; }
        public string group_column { get; set; }
        public string datetime_column { get; set; }
        public string db_name { get; set; }
        public string[] machines_of_scope { get; set; }
        // adhoc table
        public string adhoc_table_id { get; set; }
        public string adhoc_display_columns { get; set; }
        public string adhoc_filter { get; set; }
        public string adhoc_sort { get; set; }
    };

    public class OmegaBuiltInRunSql
    {
        public string name { get; set; }
        public string sql { get; set; }
        public bool sp { get; set; }
        // display info
        public string db_location { get; set; }         // "Data Store" or "Archive Repository" or "Configuration"
        public string value_type { get; set; }          // "scalar" or "scalar/group" or "timeline"
        public bool? is_percentage { get; set; }    // only applicable to scalar type for now.
        public string datetime_format { get; set; }     // "minute" or "hour" or "day" or "month" or "year"
        public OmegaRunSqlParameter[] default_parameters { get; set; }

        // below helping TM to build real argument for run_sql call
        public RunSqlDatabase GetRunSqlDatabase()
        {
            string db = this.db_location?.ToLower();
            switch (db)
            {
                case "data store": return RunSqlDatabase.AOF;
                case "archive repository": return RunSqlDatabase.SIEM;
                default: return RunSqlDatabase.LOCAL;
            }
        }

        public RunSqlType GetRunSqlType()
        {
            string vt = this.value_type?.ToLower();
            switch (vt)
            {
                case "scalar": return RunSqlType.SCALAR;
                case "scalar/group": return RunSqlType.SCALAR_BY_GROUP;
                case "timeline": return RunSqlType.TIMELINE;
                default: return RunSqlType.UNKNOWN;
            }
        }

        public RunSqlDateTime GetRunSqlDateTime()
        {
            string dtf = this.datetime_format?.ToLower();
            switch (dtf)
            {
                case "year": return RunSqlDateTime.YEAR;
                case "month": return RunSqlDateTime.MONTH;
                case "day": return RunSqlDateTime.DAY;
                case "hour": return RunSqlDateTime.HOUR;
                case "minute": return RunSqlDateTime.MINUTE;
                default: return RunSqlDateTime.FREE;
            }
        }
    }

    public class OmegaBuiltInRunSqlInfo
    {
        public string name { get; set; }
        public RunSqlDatabase db_location { get; set; }
        public RunSqlType value_type { get; set; }
        public RunSqlDateTime datetime_format { get; set; }
    }
}
