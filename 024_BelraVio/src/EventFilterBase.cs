/*
 * Holds the settings that describe event filters: ID comparisons, text-content matches with
 * optional locations, user-data index or XML path, and time ranges. Only the content filter has
 * behaviour. ReplaceUM fills its ums list from a regex-style expansion of content, or from a
 * dictionary keyed by the upper-cased content.
 */
using DrareVel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BelraVio
{
    public class EventFilterBase
    {
    }

    class EventIdFilter : EventFilterBase
    {
        public NumericCondition compare { get; set; }
        public int Id_1 { get; set; }
        public int? Id_2 { get; set; }
        public int[] Ids { get; set; }
    }

    class EventContentFilter : EventFilterBase
    {
        public TextCondition compare { get; set; }
        public string content { get; set; }
        public string[] ums { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }

        public List<EventSegmentType> locations { get; set; }
        public int? UserDataIndex { get; set; }
        public string XmlPath { get; set; }

        /// <summary>
        /// Only the four plain-text conditions are handled. For any other condition, or when the
        /// expanded content is empty, ums keeps its current value.
        /// </summary>
        public void ReplaceUM(Dictionary<string, string[]> UMs)
        {
            switch (compare)
            {
                case TextCondition.MATCH:
                case TextCondition.NOT_MATCH:
                case TextCondition.CONTAINS:
                case TextCondition.NOT_CONTAIN:
                    {
                        string strFilter = DrareVel.StringExtensions.ExpandString(content, out bool isRegex);

                        if (string.IsNullOrEmpty(strFilter))
                            break;

                        if (isRegex)
                        {
                            if (strFilter.IndexOf('\n') >= 0)
                                ums = strFilter.ParseStringByNewLine(true, false);
                            else
                            {
                                // Splits on commas that have no backslash before them, so an
                                // escaped comma stays in its item; "a, b\,c" yields "a" and "b\,c"
                                // after trimming.
                                Regex split = new Regex(@"(?<!\\),");

                                ums = split.Split(strFilter).Select(m => m.Trim()).ToArray();
                            }
                        }
                        else if (UMs.ContainsKey(content.ToUpper()))
                            ums = UMs[content.ToUpper()];
                        break;
                    }
            }
        }
    }

    class EventTimeFilter : EventFilterBase
    {
        public string startTime { get; set; }
        public string endTime { get; set; }
    }
}
