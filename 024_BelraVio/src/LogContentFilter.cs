/*
 * Parses one "Log" unit of a logic formula into a LogContentFilter, then tests log text against
 * it. ParseUnit reads, in order, the Log keyword, a comparison token and the content, unless the
 * comparison is EMPTY or NOT_EMPTY. It then reads any number of option tokens: numeric clauses,
 * case sensitivity, whole word and regex. When no further comparison token can be read, it stores
 * everything on filter. IsUnitTrue needs that parsed filter and passes its fields to TestString.
 */
using DrareVel;
using TellaVo;
using NorviRa;
using System;

namespace BelraVio
{
    public class LogContentFilter
    {
        public TextCondition compare { get; set; }
        public string content { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }
        public int? numeric_group { get; set; }
        public NumericCondition? numeric_compare { get; set; }
        public int? threshold { get; set; }
    }

    public class FileLogLogicFormula : LogicFormula
    {
        public LogContentFilter filter { get; set; }

        /// <summary>
        /// Returns a new, empty instance of this subclass.
        /// </summary>
        public override LogicFormula NewLogicFormula()
        {
            return new FileLogLogicFormula();
        }

        protected override void ParseUnit(string value)
        {
            ATStringTokens stringTokens = new ATStringTokens(value);

            if (!stringTokens.IsNextToken("Log"))
                throw new MyUserException("Bad Syntax: {0}", value);

            filter = new LogContentFilter();

            // A missing comparison token, or NONE, is a syntax error.
            if (!stringTokens.GetNextToken(out ATTokenCompare compare) || compare == ATTokenCompare.NONE)
                throw new MyUserException("Bad Syntax: {0}", value);

            ATTokenCompare scompare = compare;

            string content;

            if (compare == ATTokenCompare.EMPTY || compare == ATTokenCompare.NOT_EMPTY)
                content = string.Empty;
            else
            {
                // An optional String keyword before the content is skipped.
                if (stringTokens.IsNextToken("String", true))
                    stringTokens.IsNextToken("String");

                if (!stringTokens.GetNextToken(out content))
                    throw new MyUserException("Bad Syntax: {0}", value);
            }

            
            bool match_case = false;
            bool match_whole_word = false;
            bool bRegex = false;
            int? numericGroup = null;
            NumericCondition? numericCompare = null;
            int? iThreshold = null;

            // Options may come in any order. The loop ends only when no comparison token can be
            // read, and that branch stores the parsed values on filter.
            while (true)
            {
                // The forms are "(Numeric)", "(Numeric Of Group N)", "(Numeric Of Group N op T)"
                // and "(Numeric op T)". Group 0 is used when no group is given.
                if (stringTokens.IsNextToken("(Numeric)"))
                    numericGroup = 0;
                else if (stringTokens.IsNextToken("(Numeric"))
                {
                    int group;

                    if (stringTokens.IsNextToken("Of"))
                    {
                        if (!stringTokens.IsNextToken("Group"))
                            throw new MyUserException("Bad Syntax: {0}", value);

                        if (!stringTokens.GetNextToken(out string snumericGroup) || !int.TryParse(snumericGroup.TrimEnd(')'), out group))
                            throw new MyUserException("Bad Syntax: {0}", value);

                        numericGroup = group;

                        // A group token such as "2)" closes the clause with no comparison, so
                        // parsing goes on to the next option.
                        if (snumericGroup.EndsWith(")"))
                        { continue; }
                    }
                    else
                        numericGroup = 0;

                    if (!stringTokens.GetNextToken(out ATTokenCompare numeric_compare))
                        throw new MyUserException("Bad Syntax: {0}", value);

                    // The threshold token must carry the closing parenthesis, as in "10)", which
                    // parses to 10. A non-number or an overflowing value is reported as Bad
                    // Syntax.
                    if (!stringTokens.GetNextToken(out string snumbericThreshold) || !snumbericThreshold.EndsWith(")"))
                        throw new MyUserException("Bad Syntax: {0}", value);

                    try
                    {
                        iThreshold = int.Parse(snumbericThreshold.Substring(0, snumbericThreshold.Length - 1));
                    }
                    catch
                    {
                        throw new MyUserException("Bad Syntax: {0}", value);
                    }

                    switch (numeric_compare)
                    {
                        case ATTokenCompare.TOK_GT:
                            numericCompare = NumericCondition.GREATER_THAN;
                            break;
                        case ATTokenCompare.TOK_LT:
                            numericCompare = NumericCondition.LESS_THAN;
                            break;
                        // Greater-or-equal becomes strict greater-than one lower; for example ">=
                        // 5" is stored as GREATER_THAN 4. Less-or-equal is raised the same way, so
                        // "<= 5" is stored as LESS_THAN 6.
                        case ATTokenCompare.TOK_GE:
                            numericCompare = NumericCondition.GREATER_THAN;
                            iThreshold = iThreshold - 1;
                            break;
                        case ATTokenCompare.TOK_LE:
                            numericCompare = NumericCondition.LESS_THAN;
                            iThreshold = iThreshold + 1;
                            break;
                        case ATTokenCompare.TOK_EQ:
                            numericCompare = NumericCondition.EQUAL;
                            break;
                        case ATTokenCompare.TOK_NE:
                            numericCompare = NumericCondition.NOT_EQUAL;
                            break;
                        default:
                            throw new MyUserException("Bad Syntax: {0}", value);
                    }
                }
                else if (stringTokens.GetNextToken(out ATTokenCompare tokenCompare))
                {
                    // Other comparison tokens in option position are consumed and ignored.
                    switch (tokenCompare)
                    {
                        case ATTokenCompare.TOK_CASE_SENSITIVE:
                            match_case = true;
                            break;
                        case ATTokenCompare.TOK_MATCH_WHOLE_WORD:
                            match_whole_word = true;
                            break;
                        case ATTokenCompare.TOK_USE_REGEXP:
                            bRegex = true;
                            break;
                    }
                }
                else
                {
                    // The regex flag turns the contain and match forms into their regex forms.
                    // TOK_EQ and TOK_NE act as MATCH and NOT_MATCH. Any other starting comparison
                    // leaves filter.compare at its default.
                    switch (scompare)
                    {
                        case ATTokenCompare.CONTAIN:
                            filter.compare = bRegex ? TextCondition.REGEX_MATCH : TextCondition.CONTAINS;
                            break;
                        case ATTokenCompare.NOT_CONTAIN:
                            filter.compare = bRegex ? TextCondition.REGEX_NOT_MATCH : TextCondition.NOT_CONTAIN;
                            break;
                        case ATTokenCompare.MATCH:
                        case ATTokenCompare.TOK_EQ:
                            filter.compare = bRegex ? TextCondition.REGEX_MATCH : TextCondition.MATCH;
                            break;
                        case ATTokenCompare.NOT_MATCH:
                        case ATTokenCompare.TOK_NE:
                            filter.compare = bRegex ? TextCondition.REGEX_NOT_MATCH : TextCondition.NOT_MATCH;
                            break;
                        case ATTokenCompare.EMPTY:
                            filter.compare = TextCondition.IS_EMPTY;
                            break;
                        case ATTokenCompare.NOT_EMPTY:
                            filter.compare = TextCondition.IS_NOT_EMPTY;
                            break;
                    }

                    filter.content = content;
                    filter.match_case = match_case;
                    filter.match_whole_word = match_whole_word;
                    filter.numeric_compare = numericCompare;
                    filter.numeric_group = numericGroup;
                    filter.threshold = iThreshold;

                    break;
                }
            }
        }

        protected override bool IsUnitTrue(OmegaCMDBXEntity node, object data)
        {
            // Data that is not a string, or is an empty string, never matches, even before the
            // filter is checked.
            string content = data as string;

            if (string.IsNullOrEmpty(content))
                return false;

            if (filter == null)
                // if filter is null, default value is used.
                return GetDefaultValue();

            // The negation of match_case is passed on, so a case-sensitive filter sends false in
            // that position. The numeric group, condition and threshold go along unchanged, even
            // when they are null.
            if (content.TestString(filter.compare, filter.content, !filter.match_case,
                filter.match_whole_word, filter.numeric_group, filter.numeric_compare, filter.threshold, out _))
                return true;

            return false;
        }
    }
}
