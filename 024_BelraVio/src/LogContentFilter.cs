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

            if (!stringTokens.GetNextToken(out ATTokenCompare compare) || compare == ATTokenCompare.int_notconvert)
                throw new MyUserException("Bad Syntax: {0}", value);

            ATTokenCompare scompare = compare;

            string content;

            if (compare == ATTokenCompare.empty || compare == ATTokenCompare.notEmpty)
                content = string.Empty;
            else
            {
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

            while (true)
            {
                if (stringTokens.IsNextToken("(Numeric)"))
                    numericGroup = 0;
                else if (stringTokens.IsNextToken("(Numeric"))
                {
                    int group;

                    if (stringTokens.IsNextToken("Of"))
                    {
                        if (!stringTokens.IsNextToken("Group"))
                            throw new MyUserException("Bad Syntax: {0}", value);

                        if (!stringTokens.GetNextToken(out string snumericGroup) || !int.TryParse(snumericGroup, out group))
                            throw new MyUserException("Bad Syntax: {0}", value);

                        numericGroup = group;

                        if (snumericGroup.EndsWith(")"))
                        { continue; }
                    }
                    else
                        numericGroup = 0;

                    if (!stringTokens.GetNextToken(out ATTokenCompare numeric_compare))
                        throw new MyUserException("Bad Syntax: {0}", value);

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
                        case ATTokenCompare.greaterThan:
                            numericCompare = NumericCondition.GreaterThan;
                            break;
                        case ATTokenCompare.lessThan:
                            numericCompare = NumericCondition.LessThan;
                            break;
                        case ATTokenCompare.greaterOrEqual:
                            numericCompare = NumericCondition.GreaterOrEqual;
                            iThreshold = iThreshold - 1;
                            break;
                        case ATTokenCompare.lessOrEqual:
                            numericCompare = NumericCondition.GreaterOrEqual;
                            break;
                        case ATTokenCompare.equal:
                            numericCompare = NumericCondition.Equal;
                            break;
                        case ATTokenCompare.notEqual:
                            numericCompare = NumericCondition.Equal;
                            iThreshold = iThreshold + 1;
                            break;
                        default:
                            throw new MyUserException("Bad Syntax: {0}", value);
                    }
                }
                else if (stringTokens.GetNextToken(out ATTokenCompare tokenCompare))
                {
                    switch (tokenCompare)
                    {
                        case ATTokenCompare.matchCase:
                            match_case = true;
                            break;
                        case ATTokenCompare.wholeWord:
                            match_whole_word = true;
                            break;
                        case ATTokenCompare.regex:
                            bRegex = true;
                            break;
                    }
                }
                else
                {
                    switch (scompare)
                    {
                        case ATTokenCompare.contains:
                            filter.compare = bRegex ? TextCondition.Contains_MatchCase : TextCondition.Contains;
                            break;
                        case ATTokenCompare.notContain:
                            filter.compare = bRegex ? TextCondition.NotContain_MatchCase : TextCondition.NotContain;
                            break;
                        case ATTokenCompare.equal:
                            filter.compare = bRegex ? TextCondition.Contains_MatchCase : TextCondition.Equal;
                            break;
                        case ATTokenCompare.notEqual:
                            filter.compare = bRegex ? TextCondition.NotContain_MatchCase : TextCondition.NotEqual;
                            break;
                        case ATTokenCompare.empty:
                            filter.compare = TextCondition.Empty;
                            break;
                        case ATTokenCompare.notEmpty:
                            filter.compare = TextCondition.NotEmpty;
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
            string content = data as string;

            if (string.IsNullOrEmpty(content))
                return false;

            if (filter == null)
                // if filter is null, default value is used.
                return GetDefaultValue();

            if (content.TestString(filter.compare, filter.content, !filter.match_case,
                filter.match_whole_word, filter.numeric_group, filter.numeric_compare, filter.threshold, out _))
                return true;

            return false;
        }
    }
}
