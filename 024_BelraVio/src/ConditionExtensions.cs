/*
 * Evaluates filter conditions. TestNumber compares an int with one bound or an inclusive range,
 * and TestString applies a text condition to a string. The longer TestString overload finds a
 * number inside a pattern or literal match and hands it to TestNumber. Every method returns false
 * for a condition it does not handle, and none keeps state.
 */
using System;
using System.Text.RegularExpressions;
using DrareVel;

namespace BelraVio
{
    /// <summary>
    /// Tests an event's number or text against a filter's condition (EventLogLogicFormula).
    /// </summary>
    public static class ConditionExtensions
    {
        /// <summary>
        /// value2 is read only by BETWEEN and OUTSIDE; when it is null the range shrinks to value1
        /// alone.
        /// </summary>
        public static bool TestNumber(this int value, NumericCondition compare, int value1, int? value2)
        {
            switch (compare)
            {
                case NumericCondition.EQUAL: return value == value1;
                case NumericCondition.NOT_EQUAL: return value != value1;
                case NumericCondition.GREATER_THAN: return value > value1;
                case NumericCondition.LESS_THAN: return value < value1;
                // Both bounds are inclusive and are not swapped: 7 with 5 and 10 gives true, but
                // with 10 and 5 no value passes.
                case NumericCondition.BETWEEN: return value >= value1 && value <= (value2 ?? value1);
                // OUTSIDE is the complement of BETWEEN: 7 with 5 and 10 gives false and 11 gives
                // true; with value2 null it is a not-equal test.
                case NumericCondition.OUTSIDE: return value < value1 || value > (value2 ?? value1);
                default: return false;
            }
        }

        public static bool TestString(this string value, TextCondition compare, string content, bool ignoreCase, bool matchWholeWord)
        {
            // Null text and null content both become empty, so IS_EMPTY holds for null and an
            // empty content is found in every string.
            value = value ?? string.Empty;
            content = content ?? string.Empty;
            RegexOptions options = ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
            // Escaping makes CONTAINS literal, so "a.b" does not match "axb". The \b anchors are
            // added only for whole-word matching, which only CONTAINS and NOT_CONTAIN use.
            string word = matchWholeWord ? @"\b" + Regex.Escape(content) + @"\b" : Regex.Escape(content);
            switch (compare)
            {
                case TextCondition.MATCH: return string.Compare(value, content, ignoreCase) == 0;
                case TextCondition.NOT_MATCH: return string.Compare(value, content, ignoreCase) != 0;
                case TextCondition.CONTAINS: return Regex.IsMatch(value, word, options);
                case TextCondition.NOT_CONTAIN: return !Regex.IsMatch(value, word, options);
                // Here content is used unescaped as a pattern, so an invalid pattern makes Regex
                // throw rather than return false.
                case TextCondition.REGEX_MATCH: return Regex.IsMatch(value, content, options);
                case TextCondition.REGEX_NOT_MATCH: return !Regex.IsMatch(value, content, options);
                case TextCondition.IS_EMPTY: return value.Length == 0;
                case TextCondition.IS_NOT_EMPTY: return value.Length > 0;
                case TextCondition.STARTS_WITH: return value.StartsWith(content, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
                case TextCondition.ENDS_WITH: return value.EndsWith(content, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
                default: return false;
            }
        }

        /// <summary>
        /// With a numeric group, the text must match and the number in that group of the match (0: the whole match) must meet the numeric condition.
        /// </summary>
        public static bool TestString(this string value, TextCondition compare, string content, bool ignoreCase, bool matchWholeWord,
            int? numericGroup, NumericCondition? numericCompare, int? threshold, out int? number)
        {
            number = null;
            // All three numeric settings are needed; if any is null, the plain text test decides
            // and number stays null.
            if (numericGroup == null || numericCompare == null || threshold == null)
                return value.TestString(compare, content, ignoreCase, matchWholeWord);

            // compare only chooses between pattern and literal text here. The NOT variants are not
            // negated and whole-word matching is not applied, so the match must succeed in every
            // case.
            bool regex = compare == TextCondition.REGEX_MATCH || compare == TextCondition.REGEX_NOT_MATCH;
            string pattern = regex ? content : Regex.Escape(content ?? string.Empty);
            Match m = Regex.Match(value ?? string.Empty, pattern, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
            if (!m.Success || m.Groups.Count <= numericGroup.Value)
                return false;
            // Takes the first run of digits, with an optional minus sign, from the group text:
            // "took 250 ms" gives 250. A run too large for int fails TryParse and returns false.
            Match digits = Regex.Match(m.Groups[numericGroup.Value].Value, @"-?\d+");
            if (!digits.Success || !int.TryParse(digits.Value, out int n))
                return false;
            number = n;
            // number is set before the test, so it holds 250 even when the condition fails. value2
            // is null, so BETWEEN and OUTSIDE become equal and not-equal on threshold.
            return n.TestNumber(numericCompare.Value, threshold.Value, null);
        }
    }
}
