/*
 * Converts rules exported to an XML file into Windows event log rule records in the database.
 * ImportWindowsEventRules reads each exported rule, derives one or more rule names from the event
 * logs it uses, and keeps only the names the caller selected. For each name it creates or
 * overwrites a rule, fills it through ImportWindowsEventLogRule, computes a checksum, and saves it
 * unless simulating. ImportWindowsEventLogRule decodes tab-separated settings columns and a
 * line-based filter language into the rule's fields. Counts and repository mappings build up in
 * one ImportBKUSummary that is handed to the host when the import ends. ParseFileLogFilter applies
 * the same filter language to one file-log condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using System.Runtime.Remoting.Lifetime;
using System.Data;
using System.IO;
using log4net;

using DrareVel;
using TellaVo;

using RalriTor;
using RalriTor.Helper;
using GarroLia;

using GarteTra;
using GarteTra.Models;
using LorriLix;
using DorroRen;

using BelraVio;
using Newtonsoft.Json;

namespace GardeRex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Fills the Windows event log fields of rule from the exported columns in rc. It reads
        /// severity, log name, ignore-past period and alert options from RULE_DEF_1, archive
        /// settings from RULE_DEF_3, and a filter from RULE_DEF_2 when bMonitor is true or
        /// RULE_DEF_4 otherwise. A non-empty logName overrides the log name stored in the columns.
        /// dictEid is passed unchanged to GetATEventIds. Repository mappings go into bku. bAdvanced
        /// is set to true when a basic-mode filter has lines this method cannot map to rule fields;
        /// it is never reset to false here.
        /// </summary>
        private void ImportWindowsEventLogRule(OmegaSDKRuleTable rule, RSCache rc, string logName, bool bMonitor, Dictionary<string, string[]> dictEid, ImportBKUSummary bku, ref bool bAdvanced)
        {
            // rule must be an OmegaSDKRuleWindowsEventLogTable. Any other type makes e null, and
            // the first field assignment then throws. The caller in this file only passes a new
            // instance of that type or an existing rule already checked to be one.
            OmegaSDKRuleWindowsEventLogTable e = rule as OmegaSDKRuleWindowsEventLogTable;

            // When this column is missing or empty, the whole basic block is skipped and severity,
            // log name and the time settings are left as they were.
            string s = rc.dictCol2Val.GetStringValue("RULE_DEF_1");

            // Basic
            if (!string.IsNullOrEmpty(s))
            {
                // Each tab-separated position has a fixed meaning, so fields are read by index.
                // Each one is trimmed so padding around a tab does not affect later reads.
                string[] ss = Array.ConvertAll<string, string>(s.Split(new char[] { '\t' }), (p) => p.Trim()).ToArray();

                var levels = new List<string>();

                // Positions 0 to 3 are on/off switches, one per severity name. A null value from
                // GetIntValue compares as not greater than 0, so a missing position counts as off.
                if (ss.GetIntValue(0) > 0)
                {
                    levels.Add("Audit Success");
                }

                if (ss.GetIntValue(1) > 0)
                {
                    levels.Add("Audit Failure");
                }                

                if (ss.GetIntValue(2) > 0)
                {
                    levels.Add("Informational");
                }

                if (ss.GetIntValue(3) > 0)
                {
                    levels.Add("Warning");
                }

                // Position 4 holds bit flags rather than a switch: bit 0 adds Error and bit 1 adds
                // Critical. For example, 3 adds both and 2 adds only Critical.
                int flags = ss.GetIntValue(4) ?? 0;

                if ((flags & 1) != 0)
                {
                    levels.Add("Error");
                }
                
                if ((flags & 2) != 0)
                {
                    levels.Add("Critical");
                }

                // Severities are joined in a fixed order, for example "Warning,Error". If no
                // switch is set, the result is an empty string.
                e.severity = string.Join(",", levels);

                // A log name passed in by the caller wins. Otherwise positions 5 to 10 are tested
                // in order and the first positive one chooses a built-in log. If none is positive,
                // the free-text log name at position 15 is used.
                if (!string.IsNullOrEmpty(logName))
                {
                    e.log_name = logName;
                }
                else
                {
                    if (ss.GetIntValue(5) > 0)
                    {
                        e.log_name = "Application";
                    }
                    else if (ss.GetIntValue(6) > 0)
                    {
                        e.log_name = "Security";
                    }
                    else if (ss.GetIntValue(7) > 0)
                    {
                        e.log_name = "System";
                    }
                    else if (ss.GetIntValue(8) > 0)
                    {
                        e.log_name = "File Replication Service";
                    }
                    else if (ss.GetIntValue(9) > 0)
                    {
                        e.log_name = "Directory Service";
                    }
                    else if (ss.GetIntValue(10) > 0)
                    {
                        e.log_name = "DNS Server";
                    }
                    else
                    {
                        e.log_name = ss.GetStringValue(15);
                    }
                }

                // Combines three positions into one count: position 11 is multiplied by 60,
                // position 12 is added as is, and position 13 is multiplied by 1440. Missing
                // positions count as 0.
                int seconds = ((ss.GetIntValue(11) ?? 0) * 60) + (ss.GetIntValue(12) ?? 0) + ((ss.GetIntValue(13) ?? 0) * 60 * 24);

                // Picks the largest unit that divides the count exactly. For example, 2880 gives
                // ignore_past 2 with unit 2, 120 gives 2 with unit 1, and 90 gives 90 with unit 0.
                // A count of 0 divides by 1440, so it is stored as 0 with unit 2.
                if (seconds % (60 * 24) == 0)
                {
                    e.ignore_past = seconds / (60 * 24);
                    e.past_unit = 2;
                }
                
                else if (seconds % 60 == 0)
                {
                    e.ignore_past = seconds / 60;
                    e.past_unit = 1;
                }
                
                else
                {
                    e.ignore_past = seconds;
                    e.past_unit = 0;
                }

                e.alert_if_no_event = ss.GetIntValue(14) > 0;

                // If reading position 16 throws, the threshold becomes null instead of stopping
                // the import. A missing position also gives null through the int? result.
                try
                {
                    e.alert_if_more_than = ss.GetIntValue(16);
                }
                catch {
                    e.alert_if_more_than = null;
                }
                
                e.treat_same_events = ss.GetIntValue(18) > 0;

                // Only the values 1, 2 and 3 set a counting format. Any other value, or a missing
                // one, leaves event_format unchanged.
                int? who = ss.GetIntValue(19);

                if (who != null)
                {
                    switch ((int) who)
                    {
                        case 1: e.event_format = (int)TextCountType.TextCountAnyTimes; break;
                        case 2: e.event_format = (int)TextCountType.TextCountMoreThan; break;
                        case 3: e.event_format = (int)TextCountType.TextCountFewerThan; break;
                    }
                }

                //
                // Show Only First Line of Message Enabled
                //
                e.fina = ss.GetIntValue(20) > 0;
            }

            //
            // Archive
            //
            bool bExactArchive = false;
            // The archive block runs only when RULE_DEF_3 has text. Without it, repository,
            // save_archive_only and method keep whatever values they had.
            string archive = rc.dictCol2Val.GetStringValue("RULE_DEF_3");

            if (!string.IsNullOrEmpty(archive))
            {
                string[] ar = Array.ConvertAll<string, string>(archive.Split(new char[] { '\t' }), (p) => p.Trim()).ToArray();

                // In monitor mode the archive settings in the column are ignored, and the rule
                // always gets no repository and save_archive_only false.
                if (!bMonitor)
                {
                    bExactArchive = ar.GetIntValue(0) > 0;

                    if (bExactArchive)
                    {
                        string basePath = ar.GetStringValue(1);
                        string computerName = ar.GetStringValue(2);

                        // The "{default}" placeholder becomes null before GetRepositoryName is
                        // called, so a default path or computer is passed as null rather than as
                        // the placeholder text.
                        if (basePath == "{default}")
                        {
                            basePath = null;
                        }

                        if (computerName == "{default}")
                        {
                            computerName = null;
                        }

                        e.repository = GetRepositoryName(basePath, computerName);

                        // Every repository name other than "{default}" is recorded in the summary
                        // as "basePath<TAB>computerName", with empty text standing in for nulls. A
                        // second rule that resolves to the same repository name overwrites the
                        // earlier entry.
                        if (e.repository != "{default}")
                        {
                            bku.repository[e.repository] = string.Format("{0}\t{1}", basePath ?? string.Empty, computerName ?? string.Empty);
                        }
                    }
                    else
                    {
                        e.repository = string.Empty;
                    }
                    e.save_archive_only = bExactArchive;
                }
                else
                {
                    e.repository = string.Empty;
                    e.save_archive_only = false;
                }

                // Position 6 chooses the search method: 2 is exact, 3 is regular expression, and
                // any other number or a missing value falls back to wildcard.
                int? method = ar.GetIntValue(6);
                
                if (method != null)
                {
                    switch ((int)method)
                    {
                        case 2:  e.method = (int)ATFileSearchMethod.ATFileSearchExact; break;
                        case 3:  e.method = (int)ATFileSearchMethod.ATFileSearchRegExpr; break;
                        default: e.method = (int)ATFileSearchMethod.ATFileSearchWild; break;
                    }
                }
                else
                {
                    e.method = (int)ATFileSearchMethod.ATFileSearchWild;
                }
            }

            //
            // Windows Event Log Filter
            //
            string filter = rc.dictCol2Val.GetStringValue( bMonitor ? "RULE_DEF_2" : "RULE_DEF_4");

            // These defaults are set before the filter is read, so a rule with no filter column
            // still gets the full event id range and empty text conditions. A filter replaces
            // event_id through GetATEventIds below.
            e.event_id = "1-99999";

            e.event_category = string.Empty;
            e.event_source = string.Empty;
            e.event_user = string.Empty;
            e.event_message = string.Empty;
            e.user_data = string.Empty;

            e.advanced_filter = string.Empty;

            if (!string.IsNullOrEmpty(filter))
            {
                string[] s_ss = filter.ParseStringByNewLine(true);

                //
                // If we find Advanced Mode.
                //
                if (UseWindowsEventLogAdvancedView(s_ss))
                {
                    // The view mode is decided once for the whole filter. It then decides whether
                    // each line is copied as advanced text or decoded into the separate field
                    // conditions.
                    e.filter_option = (int)FilterByType.FilterByAdvanced;
                }
                else
                {
                    e.filter_option = (int)FilterByType.FilterByBasic;
                }

                e.event_id = GetATEventIds(s_ss, dictEid, false);

                // Find Start and End Time
                string startTime = string.Empty;
                string endTime = string.Empty;

                // Each filter line is tokenised separately. Only lines that start with the Event
                // token can fill rule fields.
                foreach (string s_s in s_ss )
                {
                    ATStringTokens tt = new ATStringTokens(s_s);
                    
                    if (tt.IsNextToken("Event"))
                    {
                        // In advanced mode, decoded fields are not filled. Lines are copied into
                        // advanced_filter instead, and the loop moves on to the next line.
                        if (e.filter_option == (int)FilterByType.FilterByAdvanced)
                        {
                            // A "With" line is kept only when, after advancing one token, it reads
                            // ID followed by a recognised comparison and a value. Any other "With"
                            // line is dropped from the advanced text.
                            if (tt.IsNextToken("With", true))
                            {
                                tt.Advance(1);

                                ATTokenCompare idCompare;
                                string idValue;

                                if (tt.IsNextToken("ID") && tt.GetNextToken(out idCompare) && (int)idCompare != -1 && tt.GetNextToken(out idValue))
                                {
                                    e.advanced_filter += s_s + Environment.NewLine;
                                }
                            }
                            else
                            {
                                e.advanced_filter += s_s + Environment.NewLine;
                            }
                            continue;
                        }

                        string fieldName; 
                        
                        ATTokenCompare tc;
                        
                        // A comparison token read as -1 is not recognised, and the line is ignored
                        // without any change to the rule.
                        if (tt.GetNextToken(out tc))
                        {
                            if ((int) tc != -1)
                            {
                                ATTokenCompare t_tc = tc;
                                
                                string compareText;

                                // The signed and not-signed tests have no string operand, so
                                // compareText is empty for them. Every other comparison needs the
                                // String keyword followed by a value, or the line is skipped.
                                if (tc == ATTokenCompare.IS_SIGNED || tc == ATTokenCompare.IS_NOT_SIGNED)
                                {
                                    compareText = string.Empty;
                                }
                                else
                                {
                                    if (!tt.IsNextToken("String") || !tt.GetNextToken(out compareText))
                                    {
                                        continue; // Invalid Format, ignore
                                    }
                                }
                        
                                // Text options start as false and are only set after the field
                                // list has been read. A line without "From Event Fields:" leaves
                                // the rule unchanged.
                                int m_User_Data = 0;

                                bool m_Match_Case = false;
                                bool m_Match_Whole_Word = false;
                                bool m_Match_Regular_Expr = false;

                                // The "From Event Fields:" phrase must come in exactly this order,
                                // because each IsNextToken check runs only when the previous one
                                // matched.
                                if (tt.IsNextToken("From") && tt.IsNextToken("Event") && tt.IsNextToken("Fields:"))
                                {
                                    List<EventSegmentType> eventSegments = new List<EventSegmentType>();

                                    while (true)
                                    {
                                        // The position is saved before each field name is read. An
                                        // unknown token can then be put back so that
                                        // ParseOtherTextOptions reads it as an option.
                                        int save_index = tt.index;

                                        if (!(tt.GetNextToken(out fieldName)))
                                        {                                            
                                            break;
                                        }

                                        EventSegmentType segmentType = EventSegmentType.NoEventSegment;

                                        // Source, Category, Text and User are matched ignoring
                                        // case. The "UserData(" prefix and the closing ")" are
                                        // matched with case.
                                        if (string.Compare(fieldName, "Source", true) == 0)
                                        {
                                            segmentType = EventSegmentType.EventSegmentSource;
                                        }

                                        else if (string.Compare(fieldName, "Category", true) == 0)
                                        {
                                            segmentType = EventSegmentType.EventSegmentCategory;
                                        }
                                        else if (string.Compare(fieldName, "Text", true) == 0)
                                        {
                                            segmentType = EventSegmentType.EventSegmentText;
                                        }
                                        else if (string.Compare(fieldName, "User", true) == 0)
                                        {
                                            segmentType = EventSegmentType.EventSegmentUser;
                                        }

                                        else if (fieldName.StartsWith("UserData(") && fieldName.EndsWith(")"))
                                        {
                                            segmentType = EventSegmentType.EventSegmentUserData;
                                            // The text between the parentheses must be an integer,
                                            // for example "UserData(3)" gives 3. Anything else
                                            // makes int.Parse throw out of this method. Since the
                                            // caller does not catch it per rule, the whole import
                                            // stops.
                                            m_User_Data = int.Parse(fieldName.Substring("UserData(".Length, fieldName.Length - "UserData(".Length - 1));
                                        }
                                        else
                                        {
                                            // Putting the index back here is what lets option
                                            // tokens directly after the field list reach
                                            // ParseOtherTextOptions.
                                            tt.index = save_index;
                                            break;
                                        }

                                        // One line may name several fields. The same compareText
                                        // and comparison are then applied to each of them below.
                                        eventSegments.Add(segmentType);
                                    }

                                    // The case, whole-word and regular-expression options read
                                    // here apply to every field named on this line.
                                    ParseOtherTextOptions(tt, out m_Match_Case, out m_Match_Whole_Word, out m_Match_Regular_Expr);


                                    
                                    // Every decoded line clears the conditions of all five fields
                                    // before it sets the ones it names. Field values appended by
                                    // earlier lines are not cleared.
                                    e.event_category_if_condition = null;
                                    e.event_source_if_condition = null;
                                    e.event_user_if_condition = null;
                                    e.event_message_if_condition = null;
                                    e.user_data_if_condition = null;

                                    foreach (EventSegmentType eventSegment in eventSegments)
                                    {
                                        switch (eventSegment)
                                        {
                                            case EventSegmentType.EventSegmentCategory:

                                                // Values from several lines are joined with commas.
                                                // For example, lines with "Disk" and then "Error"
                                                // give "Disk,Error". Match options are overwritten
                                                // by the latest line.
                                                if (string.IsNullOrEmpty(e.event_category))
                                                {
                                                    e.event_category = compareText;
                                                }
                                                else
                                                {
                                                    e.event_category += "," + compareText;
                                                }

                                                e.event_category_match_case = m_Match_Case;
                                                e.event_category_match_whole_word = m_Match_Whole_Word;

                                                // Each comparison maps to a condition. With the
                                                // regular-expression option, MATCH and CONTAIN both
                                                // become contains-regex, and their negations both
                                                // become does-not-contain-regex. Without it, MATCH
                                                // becomes "is" and CONTAIN becomes "contains". A
                                                // comparison not listed leaves the condition null.
                                                switch (t_tc)
                                                {
                                                    case ATTokenCompare.CONTAIN:          e.event_category_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfContainsRegExprType : (int)WindowsEventLogIfConditionType.IfContainsType; break;
                                                    case ATTokenCompare.NOT_CONTAIN:      e.event_category_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfDoesNotContainRegExprType : (int)WindowsEventLogIfConditionType.IfDoesNotContainType; break;
                                                    case ATTokenCompare.MATCH:           e.event_category_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfContainsRegExprType : (int)WindowsEventLogIfConditionType.IfIsType; break;
                                                    case ATTokenCompare.NOT_MATCH:  e.event_category_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfDoesNotContainRegExprType : (int)WindowsEventLogIfConditionType.IfIsNotType; break;
                                                    case ATTokenCompare.IS_SIGNED:              e.event_category_if_condition = (int)WindowsEventLogIfConditionType.IfIsSignedType; break;
                                                    case ATTokenCompare.IS_NOT_SIGNED:          e.event_category_if_condition = (int)WindowsEventLogIfConditionType.IfIsNotSignedType; break;
                                                }

                                                break;

                                            // Source, User, Text and UserData below follow the
                                            // same append-and-map rules as Category, each writing
                                            // its own set of fields.
                                            case EventSegmentType.EventSegmentSource:
                                                
                                                if (string.IsNullOrEmpty(e.event_source))
                                                {
                                                    e.event_source = compareText;
                                                }
                                                else
                                                {
                                                    e.event_source += "," + compareText;
                                                }

                                                e.event_source_match_case = m_Match_Case;
                                                e.event_source_match_whole_word = m_Match_Whole_Word;

                                                switch (t_tc)
                                                {
                                                    case ATTokenCompare.CONTAIN:         e.event_source_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfContainsRegExprType : (int)WindowsEventLogIfConditionType.IfContainsType; break;
                                                    case ATTokenCompare.NOT_CONTAIN:     e.event_source_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfDoesNotContainRegExprType : (int)WindowsEventLogIfConditionType.IfDoesNotContainType; break;
                                                    case ATTokenCompare.MATCH:          e.event_source_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfContainsRegExprType : (int)WindowsEventLogIfConditionType.IfIsType; break;
                                                    case ATTokenCompare.NOT_MATCH: e.event_source_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfDoesNotContainRegExprType : (int)WindowsEventLogIfConditionType.IfIsNotType; break;
                                                    case ATTokenCompare.IS_SIGNED:             e.event_source_if_condition = (int)WindowsEventLogIfConditionType.IfIsSignedType; break;
                                                    case ATTokenCompare.IS_NOT_SIGNED:         e.event_source_if_condition = (int)WindowsEventLogIfConditionType.IfIsNotSignedType; break;
                                                }

                                                break;

                                            case EventSegmentType.EventSegmentUser:
                                                
                                                if (string.IsNullOrEmpty(e.event_user))
                                                {
                                                    e.event_user = compareText;
                                                }
                                                else
                                                {
                                                    e.event_user += "," + compareText;
                                                }

                                                e.event_user_match_case = m_Match_Case;
                                                e.event_user_match_whole_word = m_Match_Whole_Word;

                                                switch(t_tc)
                                                {
                                                    case ATTokenCompare.CONTAIN:         e.event_user_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfContainsRegExprType : (int)WindowsEventLogIfConditionType.IfContainsType; break;
                                                    case ATTokenCompare.NOT_CONTAIN:     e.event_user_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfDoesNotContainRegExprType : (int)WindowsEventLogIfConditionType.IfDoesNotContainType;break;
                                                    case ATTokenCompare.MATCH:          e.event_user_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfContainsRegExprType : (int)WindowsEventLogIfConditionType.IfIsType;break;
                                                    case ATTokenCompare.NOT_MATCH: e.event_user_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfDoesNotContainRegExprType : (int)WindowsEventLogIfConditionType.IfIsNotType; break;
                                                    case ATTokenCompare.IS_SIGNED:             e.event_user_if_condition = (int)WindowsEventLogIfConditionType.IfIsSignedType; break;
                                                    case ATTokenCompare.IS_NOT_SIGNED:         e.event_user_if_condition = (int)WindowsEventLogIfConditionType.IfIsNotSignedType; break;
                                                }

                                                break;
                                            case EventSegmentType.EventSegmentText:
                                                
                                                if (string.IsNullOrEmpty(e.event_message))
                                                {
                                                    e.event_message = compareText;
                                                }
                                                else
                                                {
                                                    e.event_message += "," + compareText;
                                                }

                                                e.event_message_match_case = m_Match_Case;
                                                e.event_message_match_whole_word = m_Match_Whole_Word;

                                                switch (t_tc)
                                                {
                                                    case ATTokenCompare.CONTAIN:          e.event_message_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfContainsRegExprType : (int)WindowsEventLogIfConditionType.IfContainsType; break;
                                                    case ATTokenCompare.NOT_CONTAIN:      e.event_message_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfDoesNotContainRegExprType : (int)WindowsEventLogIfConditionType.IfDoesNotContainType; break;
                                                    case ATTokenCompare.MATCH:           e.event_message_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfContainsRegExprType : (int)WindowsEventLogIfConditionType.IfIsType; break;
                                                    case ATTokenCompare.NOT_MATCH:  e.event_message_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfDoesNotContainRegExprType : (int)WindowsEventLogIfConditionType.IfIsNotType; break;
                                                    case ATTokenCompare.IS_SIGNED:              e.event_message_if_condition = (int)WindowsEventLogIfConditionType.IfIsSignedType; break;
                                                    case ATTokenCompare.IS_NOT_SIGNED:          e.event_message_if_condition = (int)WindowsEventLogIfConditionType.IfIsNotSignedType; break;
                                                }
                                                
                                                break;

                                            case EventSegmentType.EventSegmentUserData:
                                                
                                                if (string.IsNullOrEmpty(e.user_data))
                                                {
                                                    e.user_data = compareText;
                                                }
                                                else
                                                {
                                                    e.user_data += "," + compareText;
                                                }

                                                // Only one UserData index is kept. The last field
                                                // decoded overwrites any earlier index, even though
                                                // the values themselves are appended.
                                                e.user_data_index = m_User_Data;

                                                e.user_data_match_case = m_Match_Case;
                                                e.user_data_match_whole_word = m_Match_Whole_Word;

                                                switch(t_tc)
                                                {
                                                    case ATTokenCompare.CONTAIN:         e.user_data_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfContainsRegExprType : (int)WindowsEventLogIfConditionType.IfContainsType; break;
                                                    case ATTokenCompare.NOT_CONTAIN:     e.user_data_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfDoesNotContainRegExprType : (int)WindowsEventLogIfConditionType.IfDoesNotContainType; break;
                                                    case ATTokenCompare.MATCH:          e.user_data_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfContainsRegExprType : (int)WindowsEventLogIfConditionType.IfIsType; break;
                                                    case ATTokenCompare.NOT_MATCH: e.user_data_if_condition = m_Match_Regular_Expr ? (int)WindowsEventLogIfConditionType.IfDoesNotContainRegExprType : (int)WindowsEventLogIfConditionType.IfIsNotType; break;
                                                    case ATTokenCompare.IS_SIGNED:             e.user_data_if_condition = (int)WindowsEventLogIfConditionType.IfIsSignedType; break;
                                                    case ATTokenCompare.IS_NOT_SIGNED:         e.user_data_if_condition = (int)WindowsEventLogIfConditionType.IfIsNotSignedType; break;
                                                }
                                                break;
                                        }
                                    }
                                }                                
                            }
                        }
                    }
                    else if (e.filter_option == (int)FilterByType.FilterByAdvanced)
                    {
                        // In advanced mode, lines that do not start with Event are copied into the
                        // advanced filter as they are, one per line.
                        e.advanced_filter += s_s + Environment.NewLine;
                    }
                    else
                    {
                        // In basic mode these lines have no matching field. The flag makes the
                        // caller log a warning so the imported rule gets checked by hand.
                        bAdvanced = true;
                    }
                }

                // The time range is taken from the whole filter. When none is found, StartTime and
                // EndTime keep their earlier values.
                if (GetRuleTimeRange(s_ss, out startTime, out endTime))
                {
                    e.StartTime = startTime;
                    e.EndTime = endTime;
                }
            }
        }

        /// <summary>
        /// Imports the rules in the XML file at xmlPath, processing only the derived names listed
        /// in names. When bOverwrite is false, existing rules are skipped. When bSimulate is true,
        /// outcomes are counted and logged but nothing is saved. Returns true when the loop
        /// finishes; it returns false if an exception escapes the per-rule handling.
        /// </summary>
        public bool ImportWindowsEventRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> names)
        {
            // Fixed rule type identifier. It is passed to FillRuleBaseInfo for every rule, whether
            // new or updated.
            Guid id = new Guid("416AB192-0EFF-437D-9333-2EFDB65BF563");

            // The summary collects existing and newly defined rule names, repository mappings and
            // the added, updated, skipped and failed counts. It is copied to the host in the
            // finally block.
            ImportBKUSummary bku = new ImportBKUSummary();

            try
            {
                int imported = 0;

                using (GarteTraContext db = PelvatraComplianceAutomator_COPIA.GetDbContext())
                {
                    // Existing rule names are loaded first, keyed by upper case, so later lookups
                    // and the multi-log mapping ignore case.
                    db.omegasdkrules.Select(m => m.name).ToList().ForEach((m) => {  bku.definedRules[m.ToUpper()] = m; });

                    // All rules are read from the XML before any are written, and one database
                    // context is shared by every rule in the loop.
                    List<RSCache> rcs = RSCache.ReadXml(xmlPath);

                    foreach (var rc in rcs)
                    {
                        // Standard Rule Name
                        string stdName = rc.dictCol2Val["NAME"];

                        //
                        // We may get multiple Windows Event Logs filter
                        //

                        List<string> names2 = new List<string>();
                        List<string> logs = new List<string>();

                        // A rule that uses zero or one event log keeps its name. A rule that uses
                        // several is split into one rule per log.
                        List<string> specLogs = GetUsedWindowsEventLogs(rc);

                        if (specLogs.Count <= 1)
                        {
                            names2.Add(stdName);
                            logs.Add(specLogs.FirstOrDefault() ?? "System");
                        }
                        
                        // Mutiple Windows Ventlogs for single rule
                        // So, add the logName at the tail of rule name explicitly
                        else
                        {
                            foreach (string s in specLogs)
                            {
                                // The log name is upper-cased with spaces replaced by underscores.
                                // For example, rule "DISK" with logs "Application" and "DNS
                                // Server" gives "DISK_APPLICATION" and "DISK_DNS_SERVER".
                                names2.Add(stdName + "_" + s.Replace(' ', '_').ToUpper());
                                logs.Add(s);
                            }

                            // Maps the original upper-cased name to the comma-joined list of split
                            // names, so the summary shows what the original rule became.
                            bku.definedRules[stdName.ToUpper()] = string.Join(",", names2);
                        }

                        foreach (string rename in names2)
                        {
                            //
                            // Try to define rule.
                            //
                            // New Rule or Update Rule
                            if (names.IndexOf(rename) >= 0)
                            {
                                // Only derived names that appear exactly, with case, in the
                                // caller's list are looked up and imported. All other names are
                                // passed over without logging.
                                OmegaSDKRuleTable rule = db.GetRuleByName(rename);

                                // An existing rule is left untouched unless overwrite was
                                // requested. It is counted as skipped and is not counted as
                                // imported.
                                if (rule != null && !bOverwrite)
                                {
                                    ++bku.skipped;
                                    log.InfoFormat("SKIPPED - {0} (Existing)", rename);
                                    continue;
                                }

                                bool isNew = rule == null;

                                Guid ruleTypeId = Guid.Empty;

                                if (isNew)
                                {
                                    // A new rule gets a freshly generated uuid together with the
                                    // derived name.
                                    rule = new OmegaSDKRuleWindowsEventLogTable()
                                    {
                                        uuid = Guid.NewGuid(),
                                        name = rename
                                    };

                                    ruleTypeId = id;
                                }

                                else
                                {
                                    // An existing rule of another type is logged and passed over.
                                    // This case is not added to any summary count.
                                    if (!(rule is OmegaSDKRuleWindowsEventLogTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", rename);
                                        continue;
                                    }

                                    // update
                                    ruleTypeId = id;
                                }

                                //
                                // Fill RuleBaseInfo for Both
                                //
                                rc.FillRuleBaseInfo(rule, ruleTypeId);

                                // The flag starts false for each rule, so a warning refers only to
                                // the rule whose filter set it.
                                bool bAdvanced = false;

                                // Always called in monitor mode with no log name and no event id
                                // map. The log name therefore comes from RULE_DEF_1, the filter
                                // from RULE_DEF_2, and the archive block gives an empty
                                // repository.
                                ImportWindowsEventLogRule(rule, rc, null, true, null, bku, ref bAdvanced);

                                // The header is initialised and the checksum computed only after
                                // all fields have been filled. Filling a field after this line
                                // would leave the stored checksum out of step with the rule.
                                rule.record_header.Initialize(isNew, null);
                                rule.record_header.md5_checksum = rule.calculateCheckSum();

                                if (isNew)
                                {
                                    // New names are added to the shared list so later entries in
                                    // the same import see them as defined.
                                    if (!bku.definedRules.ContainsKey(rename.ToUpper()))
                                    {
                                        bku.definedRules[rename.ToUpper()] = rename;
                                    }

                                    // Only new rules are added to the set. An updated rule is the
                                    // instance returned by GetRuleByName and is not added again.
                                    db.omegasdkrules.Add(rule);
                                }

                                if (bAdvanced)
                                {
                                    log.WarnFormat("*** Double check filter logic. Reason: Advanced logic is used in Rule: {0}", rename);
                                }

                                try
                                {
                                    //
                                    // test
                                    //
                                    if (bSimulate)
                                    {
                                        // In simulation SaveChanges is never called, and the
                                        // counts and log lines show what would have happened.
                                        if (isNew)
                                        {
                                            ++bku.added;
                                            log.InfoFormat("(Simulation) ADDED - {0}", rename);
                                        }
                                        else
                                        {
                                            ++bku.updated;
                                            log.InfoFormat("(Simulation) UPDATED - {0}", rename);
                                        }
                                    }

                                    //
                                    // Commit Change
                                    //
                                    else
                                    {
                                        // Saving happens once per rule, so a failure affects only
                                        // this rule's counts and does not undo rules that were
                                        // already saved.
                                        db.SaveChanges();

                                        if (isNew)
                                        {
                                            ++bku.added;
                                            log.InfoFormat("ADDED - {0}", rename);
                                        }
                                        else
                                        {
                                            ++bku.updated;
                                            log.InfoFormat("UPDATED - {0}", rename);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failed save is counted and logged. The shared context is
                                    // then passed to ResetContext before the next rule uses it.
                                    ++bku.failed;
                                    log.ErrorFormat(" *** FAILED *** - {0} ({1})", rename, ex.ExceptionSimpleToString());

                                    RalriTor.Helper.Utilities.ResetContext(db);
                                }

                                // Counts every rule that reached the save step, including
                                // simulated and failed ones. Skipped rules are not counted.
                                ++imported;
                            }
                        }

                    } 
                } // using (GarteTraContext db ...

                if (imported >= 0)
                {
                    // The summary message is chosen by count: zero, exactly one, or a
                    // thousands-grouped total such as "1,250".
                    if (imported == 0)
                    {
                        log.Info("*** No records are imported");
                    }
                    else if (imported == 1)
                    {
                        log.Info("*** One record are imported");
                    }
                    else
                    {
                        log.InfoFormat("*** Total of {0:n0} records are imported", imported);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception outside the per-rule save, such as a bad XML file or a non-numeric
                // UserData index, ends the whole import with false.
                log.ErrorFormat("*** FAILED *** Importing Pelvatra for Compliance Rules ({0})", ex.ExceptionSimpleToString());
            }
            finally
            {
                // Runs on success and on failure alike, so the host always receives a copy of
                // whatever the summary had collected up to that point.
                this._host.bku = new ImportBKUSummary(bku);
            }
            return false;
        }

        /// <summary>
        /// Parses a file-log filter definition into one simple condition or into advanced text.
        /// Returns null when the definition is null or has no lines, false for a single-line basic
        /// filter, and true when there are several lines. All out values are reset first, so they
        /// hold defaults on every return path.
        /// </summary>
        private bool? ParseFileLogFilter(string alertDef, out int if_condition, out String contain_value, out bool contain_value_match_case, out bool contain_value_match_whole_word, out string advancedFilter, out string startTime, out string endTime)
        {
            if_condition = (int) FileAlertIfConditionType.IfIsType;
            
            contain_value = string.Empty;
            
            contain_value_match_case = false;
            contain_value_match_whole_word = false;

            advancedFilter = string.Empty;

            startTime = null;
            endTime = null;

            // A null definition is handled without calling the parser, and the method then returns
            // null with every out value at its default.
            string[] ss = alertDef == null ? null : alertDef.ParseStringByNewLine(true);

            if (ss == null || ss.Length == 0)
            {
                return null;
            }

            bool bAdvanced;
            
            // The mode depends only on the number of lines: one line is basic and two or more are
            // advanced, whatever the lines contain.
            if (ss.Length > 1)
            {
                bAdvanced = true;
            }
            else
            {
                bAdvanced = false;
            }

            foreach (string s in ss)
            {
                ATStringTokens tt = new ATStringTokens(s);

                string t;

                // The first token is read but not checked. A line that has no first token or no
                // comparison token is copied into the advanced text as it stands.
                if (!tt.GetNextToken(out t))
                {
                    advancedFilter += s + Environment.NewLine;
                    continue;
                }

                ATTokenCompare tc;

                if (!tt.GetNextToken(out tc))
                {
                    advancedFilter += s + Environment.NewLine;
                    continue;
                }

                // A line without the String keyword and a value is dropped in both modes, without
                // being copied or decoded.
                if (tt.IsNextToken("String") && tt.GetNextToken(out t))
                {
                    string ttt = t;

                    bool match_case;
                    bool match_whole_word;
                    bool match_reg_expr;

                    ParseOtherTextOptions(tt, out match_case, out match_whole_word, out match_reg_expr);

                    // In basic mode the single line becomes the contains value and condition.
                    // NOT_CONTAIN gives a does-not-contain condition, and every other comparison
                    // gives contains, with or without the regular-expression variant.
                    if (!bAdvanced)
                    {
                        contain_value = ttt;

                        if_condition = match_reg_expr ?
                                       (tc == ATTokenCompare.NOT_CONTAIN ? (int)FileAlertIfConditionType.IfDoesNotContainRegExprType : (int)FileAlertIfConditionType.IfContainsRegExprType) :
                                       tc == ATTokenCompare.NOT_CONTAIN ? (int)FileAlertIfConditionType.IfDoesNotContainType : (int)FileAlertIfConditionType.IfContainsType;

                        contain_value_match_case = match_case;
                        contain_value_match_whole_word = match_whole_word;
                    }
                    else
                    {
                        // In advanced mode the line is rebuilt as readable text with its options
                        // appended, for example: Log Contains String "abc" (Case Sensitive).
                        switch(tc)
                        {
                            case ATTokenCompare.MATCH:
                                advancedFilter += string.Format("Log Matches String \"{0}\"", ttt);
                                break;

                            case ATTokenCompare.NOT_MATCH:
                                advancedFilter += string.Format("Log Does Not Match String \"{0}\"", ttt);
                                break;

                            case ATTokenCompare.CONTAIN:
                                advancedFilter += string.Format("Log Contains String \"{0}\"", ttt);
                                break;

                            case ATTokenCompare.NOT_CONTAIN:
                                advancedFilter += string.Format("Log Does Not Contain String \"{0}\"", ttt);
                                break;
                        }

                        if (match_case)
                        {
                            advancedFilter += " (Case Sensitive)";
                        }

                        if (match_whole_word)
                        {
                            advancedFilter += " (Match Whole Word Only)";
                        }

                        if (match_reg_expr)
                        {
                            advancedFilter += " (Regular Expression)";
                        }

                        advancedFilter += Environment.NewLine;
                    }
                }
            }

            // Trimming removes the newline after the last advanced line. In basic mode a copied
            // line keeps its trailing newline.
            if (bAdvanced)
            {
                advancedFilter = advancedFilter.Trim();
            }

            // A missing time range always gives null start and end times, whatever the time lookup
            // wrote into them.
            if (!GetRuleTimeRange(ss, out startTime, out endTime))
            {
                startTime = null;
                endTime = null;
            }

            // Returns the mode flag. Callers can tell basic from advanced here, and null from the
            // earlier return means there was no filter.
            return bAdvanced;
        }
    }
}
