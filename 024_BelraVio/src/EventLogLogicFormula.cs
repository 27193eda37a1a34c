/*
 * Parses one textual event-log condition into a filter object and tests Windows events against it,
 * acting as the unit level of a LogicFormula tree. ParseUnit chooses one of three filter shapes:
 * event ID, time of day, or text found in chosen event fields. It tries each shape in turn from
 * the same tokenizer position and stores the result in the filter property. IsUnitTrue later reads
 * that filter to decide whether a RawWinEvent matches, so ParseUnit must run before any
 * evaluation. IsEventBodyRequired and ReplaceUM walk the tree through its left and right children,
 * casting each child to EventLogLogicFormula.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using DrareVel;
using TellaVo;
using NorviRa;
using ObleDor;

namespace BelraVio
{
    // each formula and unit is a group (ending with '.')
    // group := unit | (group [op group]* ... [op unit]
    // unit := [!]item
    // item := (group) | extended event filer
    // op := AND | OR

    // extendd event filter := format of
    //                        1) "Event With ID <compare> <values>"
    //                        2) "Event Occurring From <time> [To <time>]"
    //                        3) "Event <compare> [String] <string> From Event Fields: <location list> [<extended option>]*"
    // <compare> := EQUALS | NOT EQUAL | CONTAINS | NOT CONTAIN
    // <values> := <value> | (<value>,<String>)
    // <value> := # | #-#
    // <filed value> := '&' Enumeration element defined in EId Form
    // <location list> := <location>[,<location>]*
    // <location> := SOURCE | CATEGORY | TEXT | USER | USERDATA(#[,"xpath"]) | USERDATA("xpath")
    // <extended options> := MATCH CASE | MATCH WHOLE WORD | REGEX

    public class EventLogLogicFormula : LogicFormula
    {
        /// <summary>
        /// ParseUnit sets this to an EventIdFilter, EventTimeFilter or EventContentFilter; while it
        /// is still null, IsUnitTrue falls back to GetDefaultValue.
        /// </summary>
        public EventFilterBase filter
        { get; set; }

        /// <summary>
        /// Returns a new node of this subclass; IsEventBodyRequired and ReplaceUM cast left and
        /// right children to EventLogLogicFormula, so child nodes need to be of this type.
        /// </summary>
        public override LogicFormula NewLogicFormula()
        {
            return new EventLogLogicFormula();
        }

        /// <summary>
        /// Every form begins with the word Event. A token that does not fit the expected form
        /// raises MyUserException carrying the whole unit text. The filter property is assigned as
        /// soon as a form is recognised, before its remaining tokens are checked.
        /// </summary>
        protected override void ParseUnit(string value)
        {
            ATStringTokens stringTokens = new ATStringTokens(value);
            if (!stringTokens.IsNextToken("Event"))
                throw new MyUserException("Bad Syntax: {0}", value);

            // Records the position just after Event; it is restored before each later form is
            // tried, because the With/ID and Occurring checks may already have consumed tokens.
            int originalIndex = stringTokens.index;

            if (stringTokens.IsNextToken("With") && stringTokens.IsNextToken("ID"))
            {
                EventIdFilter eventIdFilter = new EventIdFilter();
                filter = eventIdFilter;

                ATTokenCompare cmpTokenValue;
                // The comparison token comes before the value, and a NONE result counts as
                // missing.
                if (!stringTokens.GetNextToken(out cmpTokenValue) || cmpTokenValue == ATTokenCompare.NONE)
                    throw new MyUserException("Bad Syntax: {0}", value);

                string s;
                if (!stringTokens.GetNextToken(out s))
                    throw new MyUserException("Bad Syntax: {0}", value);

                // When the value mentions &EID_, each comma entry that is empty or starts with
                // &EID_ is dropped and the rest are rejoined; for example "4624, &EID_X, 4634"
                // becomes "4624,4634".
                if (s.IndexOf("&EID_") >= 0)
                {
                    List<string> temp = Array.ConvertAll(s.Split(','), p => { return p.Trim(); }).ToList();
                    temp.RemoveAll(m => { return string.IsNullOrEmpty(m) || m.StartsWith("&EID_"); });
                    s = string.Join(",", temp);
                }

                int id;
                // A single integer goes into Id_1; otherwise the text must be a comma list of
                // integers, stored in Ids.
                if (Int32.TryParse(s, out id))
                {
                    eventIdFilter.Id_1 = id;
                }
                else
                {
                    try
                    {
                        // e.g. Eventlog With ID Not_Equal 4634, 4647 
                        List<string> temp = Array.ConvertAll(s.Split(','), p => { return p.Trim(); }).ToList();
                        temp.RemoveAll(m => { return string.IsNullOrEmpty(m); });
                        // Any entry that Int32.Parse rejects is reported as a syntax error for the
                        // whole unit.
                        eventIdFilter.Ids = temp.Select(m => { return Int32.Parse(m); }).ToArray();
                    }
                    catch
                    {
                        throw new MyUserException("Bad Syntax: {0}", value);
                    }
                }

                // If no further token follows, this is a single comparison. GE and LE are turned
                // into strict comparisons by moving Id_1 one step: ">= 100" is stored as
                // GREATER_THAN 99 and "<= 100" as LESS_THAN 101.
                ATTokenCompare cmptoken;
                if (!stringTokens.GetNextToken(out cmptoken))
                {
                    switch (cmpTokenValue)
                    {
                        case ATTokenCompare.TOK_EQ:
                            eventIdFilter.compare = NumericCondition.EQUAL;
                            break;
                        case ATTokenCompare.TOK_NE:
                            eventIdFilter.compare = NumericCondition.NOT_EQUAL;
                            break;
                        case ATTokenCompare.TOK_GT:
                            eventIdFilter.compare = NumericCondition.GREATER_THAN;
                            break;
                        case ATTokenCompare.TOK_GE:
                            eventIdFilter.compare = NumericCondition.GREATER_THAN;
                            eventIdFilter.Id_1 = eventIdFilter.Id_1 - 1;
                            break;
                        case ATTokenCompare.TOK_LT:
                            eventIdFilter.compare = NumericCondition.LESS_THAN;
                            break;
                        case ATTokenCompare.TOK_LE:
                            eventIdFilter.compare = NumericCondition.LESS_THAN;
                            eventIdFilter.Id_1 = eventIdFilter.Id_1 + 1;
                            break;
                        default:
                            throw new MyUserException("Bad Syntax: {0}", value);
                    }
                    return;
                }

                // A second comparison must be joined by AND, which makes a two-sided range from id
                // (first comparison) and val (second comparison).
                if (cmptoken != ATTokenCompare.TOK_AND)
                    throw new MyUserException("Bad Syntax: {0}", value);

                ATTokenCompare rangeCmp;
                if (!stringTokens.GetNextToken(out rangeCmp) || rangeCmp == ATTokenCompare.NONE)
                    throw new MyUserException("Bad Syntax: {0}", value);

                if (!stringTokens.GetNextToken(out s))
                    throw new MyUserException("Bad Syntax: {0}", value);

                int val;
                if (!Int32.TryParse(s, out val))
                    throw new MyUserException("Bad Syntax: {0}", value);

                switch (rangeCmp)
                {
                    // EQ and NE are rejected as the second side of a range.
                    case ATTokenCompare.TOK_EQ:
                        throw new MyUserException("Bad Syntax: {0}", value);
                    case ATTokenCompare.TOK_NE:
                        throw new MyUserException("Bad Syntax: {0}", value);
                    case ATTokenCompare.TOK_GT:
                    case ATTokenCompare.TOK_GE:
                        // Here the upper bound comes first and the lower bound second, and each
                        // strict bound is moved one step to the nearest integer it admits. Whether
                        // BETWEEN or OUTSIDE is chosen depends only on id <= val. For example, LT
                        // 50 AND GE 100 gives BETWEEN with Id_1 49 and Id_2 100, while LE 200 AND
                        // GT 100 gives OUTSIDE with Id_1 101 and Id_2 200.
                        if (cmpTokenValue == ATTokenCompare.TOK_LE || cmpTokenValue == ATTokenCompare.TOK_LT)
                        {
                            if (id <= val)
                            {
                                eventIdFilter.compare = NumericCondition.BETWEEN;
                                eventIdFilter.Id_1 = cmpTokenValue == ATTokenCompare.TOK_LE ? id : id - 1;
                                eventIdFilter.Id_2 = rangeCmp == ATTokenCompare.TOK_GE ? val : val + 1;
                            }
                            else
                            {
                                eventIdFilter.compare = NumericCondition.OUTSIDE;
                                eventIdFilter.Id_1 = rangeCmp == ATTokenCompare.TOK_GE ? val : val + 1;
                                eventIdFilter.Id_2 = cmpTokenValue == ATTokenCompare.TOK_LE ? id : id - 1;
                            }
                        }
                        else
                        {
                            throw new MyUserException("Bad Syntax: {0}", value);
                        }
                        break;
                    case ATTokenCompare.TOK_LT:
                    case ATTokenCompare.TOK_LE:
                        // This is the mirror case, with the lower bound first. GE 100 AND LE 200
                        // gives OUTSIDE with Id_1 100 and Id_2 200, and GT 300 AND LT 200 gives
                        // BETWEEN with Id_1 199 and Id_2 301.
                        if (cmpTokenValue == ATTokenCompare.TOK_GE || cmpTokenValue == ATTokenCompare.TOK_GT)
                        {
                            if (id <= val)
                            {
                                eventIdFilter.compare = NumericCondition.OUTSIDE;
                                eventIdFilter.Id_1 = cmpTokenValue == ATTokenCompare.TOK_GE ? id : id + 1;
                                eventIdFilter.Id_2 = rangeCmp == ATTokenCompare.TOK_LE ? val : val - 1;

                            }
                            else
                            {
                                eventIdFilter.compare = NumericCondition.BETWEEN;
                                eventIdFilter.Id_1 = rangeCmp == ATTokenCompare.TOK_LE ? val : val - 1;
                                eventIdFilter.Id_2 = cmpTokenValue == ATTokenCompare.TOK_GE ? id : id + 1;
                            }
                        }
                        else
                        {
                            throw new MyUserException("Bad Syntax: {0}", value);
                        }
                        break;
                }
                return;
            }

            stringTokens.index = originalIndex;
            // The time-of-day form takes one or two bounds. Each is parsed as HH:mm:ss when it is
            // exactly eight characters long and as HH:mm otherwise, then stored as a zero-padded
            // HH:mm:ss string so that IsUnitTrue can compare times as text.
            if (stringTokens.IsNextToken("Occurring"))
            {
                EventTimeFilter eventTimeFilter = new EventTimeFilter();
                filter = eventTimeFilter;

                ATTokenCompare cmpTokenValue;
                if (!stringTokens.GetNextToken(out cmpTokenValue) || cmpTokenValue == ATTokenCompare.NONE)
                    throw new MyUserException("Bad Syntax: {0}", value);

                // The first comparison is kept here because cmpTokenValue is reused for the AND
                // and second-comparison tokens.
                ATTokenCompare cmp = cmpTokenValue;

                string s;
                if (!stringTokens.GetNextToken(out s))
                    throw new MyUserException("Bad Syntax: {0}", value);

                DateTime time1;
                try
                {
                    if (s.Length == 8)
                        time1 = DateTime.ParseExact(s, "HH:mm:ss", CultureInfo.InvariantCulture);
                    else
                        time1 = DateTime.ParseExact(s, "HH:mm", CultureInfo.InvariantCulture);
                }
                catch
                {
                    throw new MyUserException("Bad Syntax: {0}", value);
                }

                // A missing or NONE next token means there is only one bound. BEFORE t covers
                // 00:00:00 through t; any other comparison covers t through 23:59:59. For example,
                // a bound of 19:01 gives a start of "19:01:00".
                if (!stringTokens.GetNextToken(out cmpTokenValue) || cmpTokenValue == ATTokenCompare.NONE)
                {
                    // Event Occurring From 7:01 PM
                    if (cmp == ATTokenCompare.BEFORE)
                    {
                        eventTimeFilter.startTime = "00:00:00";
                        eventTimeFilter.endTime = String.Format("{0:D2}:{1:D2}:{2:D2}", time1.Hour, time1.Minute, time1.Second);
                    }
                    else
                    {
                        eventTimeFilter.startTime = String.Format("{0:D2}:{1:D2}:{2:D2}", time1.Hour, time1.Minute, time1.Second);
                        eventTimeFilter.endTime = "23:59:59";
                    }
                    return;
                }

                if (cmpTokenValue != ATTokenCompare.TOK_AND)
                    throw new MyUserException("Bad Syntax: {0}", value);

                if (!stringTokens.GetNextToken(out cmpTokenValue) || cmpTokenValue == ATTokenCompare.NONE)
                    throw new MyUserException("Bad Syntax: {0}", value);

                ATTokenCompare cmp2 = cmpTokenValue;

                if (!stringTokens.GetNextToken(out s))
                    throw new MyUserException("Bad Syntax: {0}", value);

                DateTime time2;
                try
                {
                    if (s.Length == 8)
                        time2 = DateTime.ParseExact(s, "HH:mm:ss", CultureInfo.InvariantCulture);
                    else
                        time2 = DateTime.ParseExact(s, "HH:mm", CultureInfo.InvariantCulture);
                }
                catch
                {
                    throw new MyUserException("Bad Syntax: {0}", value);
                }

                // Two bounds must point in opposite directions. BEFORE t1 AND AFTER t2 stores t2
                // as the start and t1 as the end. Any other first comparison needs BEFORE second,
                // storing t1 as the start; for example 19:05 followed by BEFORE 19:15 gives
                // "19:05:00" to "19:15:00".
                if (cmp == ATTokenCompare.BEFORE)
                {
                    // Event Occurring Between 7:01 PM and 7:55 PM
                    if (cmp2 == ATTokenCompare.AFTER)
                    {
                        eventTimeFilter.startTime = String.Format("{0:D2}:{1:D2}:{2:D2}", time2.Hour, time2.Minute, time2.Second);
                        eventTimeFilter.endTime = String.Format("{0:D2}:{1:D2}:{2:D2}", time1.Hour, time1.Minute, time1.Second);
                    }
                    else
                    {
                        throw new MyUserException("Bad Syntax: {0}", value);
                    }
                }
                else
                {
                    // Event Occurring Between 7:05 PM and 7:15 PM
                    if (cmp2 == ATTokenCompare.BEFORE)
                    {
                        eventTimeFilter.startTime = String.Format("{0:D2}:{1:D2}:{2:D2}", time1.Hour, time1.Minute, time1.Second);
                        eventTimeFilter.endTime = String.Format("{0:D2}:{1:D2}:{2:D2}", time2.Hour, time2.Minute, time2.Second);
                    }
                    else
                    {
                        throw new MyUserException("Bad Syntax: {0}", value);
                    }
                }
                return;
            }

            // Anything that is neither the ID form nor the time form is read as the text-content
            // form.
            stringTokens.index = originalIndex;

            EventContentFilter eventContentFilter = new EventContentFilter();
            filter = eventContentFilter;

            ATTokenCompare cmpToken;
            if (!stringTokens.GetNextToken(out cmpToken) || cmpToken == ATTokenCompare.NONE)
                throw new MyUserException("Bad Syntax: {0}", value);

            ATTokenCompare cmp1 = cmpToken;

            string content;
            // STARTING_WITH and ENDING_WITH read no content token, so content stays empty and the
            // next token must be From.
            if (cmpToken == ATTokenCompare.STARTING_WITH || cmpToken == ATTokenCompare.ENDING_WITH)
            {
                content = String.Empty;
            }
            else
            {
                // The optional keyword String is skipped before the content token is read.
                if (stringTokens.IsNextToken("String", true))
                    stringTokens.IsNextToken("String");

                string t;
                if (!stringTokens.GetNextToken(out t))
                    throw new MyUserException("Bad Syntax: {0}", value);
                content = t;
            }

            // These settings are shared by the whole location list, so a later UserData entry
            // overwrites the index and path set by an earlier one.
            int UserDataIndex = 0;
            bool matchcase = false;
            bool matchwholeword = false;
            bool bRegex = false;
            string xmlpath = null;

            // <location list>
            if (!stringTokens.IsNextToken("From"))
                throw new MyUserException("Bad Syntax: {0}", value);

            if (!stringTokens.IsNextToken("Event"))
                throw new MyUserException("Bad Syntax: {0}", value);

            if (!stringTokens.IsNextToken("Fields:"))
                throw new MyUserException("Bad Syntax: {0}", value);

            List<EventSegmentType> locations = new List<EventSegmentType>();
            // Reads location names until a token is not one; that token is handed back by
            // rewinding, so the option loop below sees it.
            while (true)
            {
                int originalIndex1 = stringTokens.index;

                string s;
                if (!stringTokens.GetNextToken(out s))
                    break;

                EventSegmentType type = EventSegmentType.NoEventSegment;
                // The four plain names match regardless of case, while the UserData( prefix must
                // match case exactly.
                if (string.Compare(s, "Source", true) == 0)
                {
                    type = EventSegmentType.EventSegmentSource;
                }
                else if (string.Compare(s, "Category", true) == 0)
                {
                    type = EventSegmentType.EventSegmentCategory;
                }
                else if (string.Compare(s, "Text", true) == 0)
                {
                    type = EventSegmentType.EventSegmentText;
                }
                else if (string.Compare(s, "User", true) == 0)
                {
                    type = EventSegmentType.EventSegmentUser;
                }
                else if (s.StartsWith("UserData("))
                {
                    type = EventSegmentType.EventSegmentUserData;
                    string value1;
                    // The argument may arrive in one token, as in UserData(3), or split at the
                    // comma: UserData(3, then the path token, then a lone ) token. In the split
                    // case the pieces are rejoined into text such as 3,path.
                    if (s.EndsWith(")"))
                    {
                        value1 = s.Substring("UserData(".Length, s.Length - "UserData(".Length - 1);
                    }
                    else if (s.EndsWith(","))
                    {
                        value1 = s.Substring("UserData(".Length);
                        if (!stringTokens.GetNextToken(out s))
                            throw new MyUserException("Bad Syntax: {0}", value);
                        value1 += s;
                        if (!stringTokens.GetNextToken(out s) || s != ")")
                            throw new MyUserException("Bad Syntax: {0}", value);
                    }
                    else
                    {
                        throw new MyUserException("Bad Syntax: {0}", value);
                    }

                    // Two comma parts give a numeric index plus an XPath with its surrounding
                    // double quotes trimmed. A single part is an index if it parses as an integer;
                    // otherwise it is an XPath with index 0.
                    string[] ss = Array.ConvertAll(value1.Split(','), p => { return p.Trim(); });
                    if (ss.Length == 2)
                    {
                        UserDataIndex = Int32.Parse(ss[0]);
                        xmlpath = ss[1].Trim(new char[] { '"' });
                    }
                    else
                    {
                        try
                        {
                            UserDataIndex = Int32.Parse(value1);
                            xmlpath = null;
                        }
                        catch
                        {
                            UserDataIndex = 0;
                            xmlpath = value1.Trim(new char[] { '"' });
                        }
                    }
                }
                else
                {
                    stringTokens.index = originalIndex1;
                    break;
                }
                // The segment type is added only after any UserData argument has been fully read.
                locations.Add(type);
            }

            // Consumes every remaining token as an option; only the case, whole-word and regex
            // tokens have any effect, and all others are ignored.
            while (true)
            {
                ATTokenCompare opToken;
                if (!stringTokens.GetNextToken(out opToken))
                    break;

                if (opToken == ATTokenCompare.TOK_CASE_SENSITIVE)
                    matchcase = true;
                else if (opToken == ATTokenCompare.TOK_MATCH_WHOLE_WORD)
                    matchwholeword = true;
                else if (opToken == ATTokenCompare.TOK_USE_REGEXP)
                    bRegex = true;
            }

            // REGEX switches the four contain and match comparisons to their regex counterparts
            // while keeping any negation; starts-with and ends-with ignore it.
            switch (cmp1)
            {
                case ATTokenCompare.NOT_CONTAIN:
                    eventContentFilter.compare = bRegex ? TextCondition.REGEX_NOT_MATCH : TextCondition.NOT_CONTAIN;
                    break;
                case ATTokenCompare.NOT_MATCH:
                    eventContentFilter.compare = bRegex ? TextCondition.REGEX_NOT_MATCH : TextCondition.NOT_MATCH;
                    break;
                case ATTokenCompare.CONTAIN:
                    eventContentFilter.compare = bRegex ? TextCondition.REGEX_MATCH : TextCondition.CONTAINS;
                    break;
                case ATTokenCompare.MATCH:
                    eventContentFilter.compare = bRegex ? TextCondition.REGEX_MATCH : TextCondition.MATCH;
                    break;
                case ATTokenCompare.STARTING_WITH:
                    eventContentFilter.compare = TextCondition.STARTS_WITH;
                    break;
                case ATTokenCompare.ENDING_WITH:
                    eventContentFilter.compare = TextCondition.ENDS_WITH;
                    break;
            }
            eventContentFilter.content = content;
            eventContentFilter.match_case = matchcase;
            eventContentFilter.match_whole_word = matchwholeword;
            eventContentFilter.locations = locations;
            // An index of 0 means no index and is stored as null.
            eventContentFilter.UserDataIndex = UserDataIndex > 0 ? (int?)UserDataIndex : null;
            eventContentFilter.XmlPath = xmlpath;
        }

        /// <summary>
        /// data must be a RawWinEvent, and any other type throws; node supplies the time-zone
        /// settings used only by the time filter.
        /// </summary>
        protected override bool IsUnitTrue(OmegaCMDBXEntity node, object data)
        {
            RawWinEvent evt = data as RawWinEvent;
            if (evt == null)
                throw new MyUserException("Unexpected parameter type");

            if (filter == null)
                return GetDefaultValue();

            if (filter is EventIdFilter)
            {
                EventIdFilter filter1 = filter as EventIdFilter;
                // When a parsed Ids list exists, EQUAL means the event ID matches any list member
                // and NOT_EQUAL means it matches none. Every other case goes to TestNumber with
                // Id_1 and Id_2.
                if (filter1.compare == NumericCondition.EQUAL && filter1.Ids?.Length > 0)
                    return filter1.Ids.Any(m => { return m == evt.EventId; });
                if (filter1.compare == NumericCondition.NOT_EQUAL && filter1.Ids?.Length > 0)
                    return !filter1.Ids.Any(m => { return m == evt.EventId; });

                return evt.EventId.TestNumber(filter1.compare, filter1.Id_1, filter1.Id_2);
            }

            if (filter is EventContentFilter)
            {
                EventContentFilter filter1 = filter as EventContentFilter;

                // Locations are tried in list order, and the first one whose value passes returns
                // true, so multiple locations combine as OR. If nothing matches, or the list is
                // empty, the result is false.
                foreach (var location in filter1.locations)
                {
                    string value;

                    switch (location)
                    {
                        case EventSegmentType.EventSegmentCategory:
                            value = evt.EventCategory;
                            break;
                        case EventSegmentType.EventSegmentSource:
                            value = evt.EventSource;
                            break;
                        case EventSegmentType.EventSegmentText:
                            value = evt.EventBody;
                            break;
                        case EventSegmentType.EventSegmentUser:
                            value = evt.EventUser;
                            break;
                        case EventSegmentType.EventSegmentUserData:
                            int UserDataIndex = 0;
                            // An XPath that matches one of the event's UserDataName entries,
                            // ignoring case, takes priority over the numeric index. Its position
                            // becomes a 1-based index: names [a, b] with XPath "B" give 2, which
                            // reads UserData[1].
                            if (!String.IsNullOrEmpty(filter1.XmlPath) && (evt.UserDataName?.Any(m => { return String.Compare(m, filter1.XmlPath, true) == 0; }) ?? false))
                            {
                                UserDataIndex = evt.UserDataName.Select(m => { return m.ToUpper(); }).ToList().IndexOf(filter1.XmlPath.ToUpper()) + 1;
                            }
                            else
                            {
                                UserDataIndex = filter1.UserDataIndex ?? 0;
                            }

                            // An index of 0, or one beyond the length of UserData, yields an empty
                            // string instead of an error.
                            if (UserDataIndex > 0 && evt.UserData?.Length >= UserDataIndex)
                                value = (evt.UserData[UserDataIndex - 1]);
                            else
                                value = (String.Empty);
                            break;
                        default:
                            // Segment types not listed above are skipped without being tested.
                            continue;
                    }
                    // Field values are trimmed before comparison, and match_case is passed negated
                    // as the third TestString argument.
                    value = value?.Trim();
                    // When ums is set it is used instead of content, and a match on any one of its
                    // strings is enough.
                    if (filter1.ums != null)
                    {
                        foreach (string s in filter1.ums)
                        {
                            if (value.TestString(filter1.compare, s, !filter1.match_case, filter1.match_whole_word))
                                return true;
                        }
                    }
                    else
                    {
                        if (value.TestString(filter1.compare, filter1.content, !filter1.match_case, filter1.match_whole_word))
                            return true;
                    }
                }
                return false;
            }

            if (filter is EventTimeFilter)
            {
                EventTimeFilter filter1 = filter as EventTimeFilter;

                // The event time is converted to the node's local time and compared as HH:mm:ss
                // text against the inclusive start and end bounds. Zero padding makes text order
                // follow clock order, so "09:30:00" sorts before "19:05:00".
                DateTime localTime = Utc2LocalTime(evt.EventTimeUtc, node.TZ, node.bNoDST);

                string timeOfDay = localTime.ToString("HH:mm:ss");

                return String.Compare(timeOfDay, filter1.startTime, true) >= 0 && String.Compare(timeOfDay, filter1.endTime, true) <= 0;
            }

            throw new MyUserException("Unexpected filer type: {0}", filter.GetType());
        }

        /// <summary>
        /// Returns true if any unit in the tree is a content filter whose locations include Text.
        /// Empty nodes count as false, and inner nodes OR the results of their two children.
        /// </summary>
        public bool IsEventBodyRequired()
        {
            if (logic == LogicFormulaType.LOGIC_EMPTY) // not LogicFormulaType.LOGIC_UNIT
                return false;

            if (logic == LogicFormulaType.LOGIC_UNIT)
            {
                return (filter is EventContentFilter) && ((filter as EventContentFilter).locations.IndexOf(EventSegmentType.EventSegmentText) >= 0);
            }

            return (left as EventLogLogicFormula).IsEventBodyRequired() || (right as EventLogLogicFormula).IsEventBodyRequired();
        }

        /// <summary>
        /// Passes the dictionary to every content-filter unit in the tree, skipping ID and time
        /// units; a null or empty dictionary leaves the tree unchanged.
        /// </summary>
        public void ReplaceUM(Dictionary<string, string[]> UMs)
        {
            if (UMs?.Count > 0)
            {
                if (logic != LogicFormulaType.LOGIC_EMPTY)
                {
                    if (logic == LogicFormulaType.LOGIC_UNIT)
                    {
                        if (filter is EventContentFilter)
                            (filter as EventContentFilter).ReplaceUM(UMs);
                    }
                    else
                    {
                        (left as EventLogLogicFormula).ReplaceUM(UMs);
                        (right as EventLogLogicFormula).ReplaceUM(UMs);
                    }
                }
            }
        }
    }
}
