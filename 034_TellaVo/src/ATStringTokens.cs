/*
 * Splits a query string into words, keeping each double-quoted run as one word without its quotes,
 * then reads those words through a shared cursor. GetNextToken reads one word at a time. When a
 * word starts a known keyword or phrase, it consumes the rest of the phrase and reports the
 * matching ATTokenCompare value. Any other word comes back with NONE. IsNextToken, Advance and
 * Rewind all move the same public index, so each one changes where the next read starts. Every
 * keyword comparison ignores case.
 */
namespace TellaVo
{
    using System;
using System.Collections.Generic;

    using RalriTor;
    using DrasaRex;

    public class ATStringTokens
    {
        /// <summary>
        /// Fixed once the constructor ends; later calls only move index over it.
        /// </summary>
        string[] elements;
        /// <summary>
        /// Position of the next word to read. It is public, so callers may save and restore it
        /// directly.
        /// </summary>
        public int index;

        public  ATStringTokens(string value)
        {
            List<string> keywords = new List<string>();
            System.Text.RegularExpressions.MatchCollection mc;
            // Each match is either a double-quoted run or a run of non-whitespace. For `Name
            // CONTAINS "New York"` this gives three words: Name, CONTAINS and New York.
            mc = System.Text.RegularExpressions.Regex.Matches(value, @"""([^""]*)""|(\S+)");
            foreach (System.Text.RegularExpressions.Match match in mc)
            {
                if (match.Groups.Count > 1)
                {
                    // Group 0 is the whole match, quotes included. Trim strips every leading and
                    // trailing quote, so a lone `"` or `""` becomes an empty word rather than
                    // being dropped.
                    string token = match.Groups[0].Value;
                    if (token.StartsWith("\"") && token.EndsWith("\""))
                        token = token.Trim('\"');
                    keywords.Add(token);
                }
            }
            elements = keywords.ToArray();
            index = 0;
        }

        /// <summary>
        /// Returns false only when no words remain. Any other word returns true, with op left as
        /// NONE if it is not a keyword. For a multi-word phrase it looks ahead. If the full phrase
        /// is absent, the cursor goes back to just after the first word, and that word is returned
        /// alone with NONE.
        /// </summary>
        public  bool GetNextToken(out string token, out ATTokenCompare op)
        {
            token = string.Empty;
            op = ATTokenCompare.NONE;
            if (index >= elements.Length)
                return false;
            token = elements[index++];
            if (string.Compare(token, "INCLUDE", true) == 0)
            {
                op = ATTokenCompare.INCLUDE;
                return true;
            }
            if (string.Compare(token, "EXCLUDE", true) == 0)
            {
                op = ATTokenCompare.EXCLUDE;
                return true;
            }
            if (string.Compare(token, "AND", true) == 0)
            {
                op = ATTokenCompare.TOK_AND;
                return true;
            }
            if (string.Compare(token, "OR", true) == 0)
            {
                op = ATTokenCompare.TOK_OR;
                return true;
            }
            if (string.Compare(token, "BEFORE", true) == 0)
            {
                op = ATTokenCompare.BEFORE;
                return true;
            }
            if (string.Compare(token, "AFTER", true) == 0)
            {
                op = ATTokenCompare.AFTER;
                return true;
            }
            if (string.Compare(token, "EQUAL", true) == 0)
            {
                op = ATTokenCompare.TOK_EQ;
                return true;
            }
            if (string.Compare(token, "CONTAINS", true) == 0)
            {
                op = ATTokenCompare.CONTAIN;
                return true;
            }
            if (string.Compare(token, "MATCHES", true) == 0)
            {
                op = ATTokenCompare.MATCH;
                return true;
            }
            // Recognises IS EMPTY and IS NOT EMPTY. For `IS NOT 5` it returns IS with NONE and
            // leaves index on NOT, so NOT is read by the next call.
            if (string.Compare(token, "IS", true) == 0)
            {
                if (index >= elements.Length)
                    return true;
                if (string.Compare(elements[index], "EMPTY", true) == 0)
                {
                    index++;
                    token = "IS EMPTY";
                    op = ATTokenCompare.EMPTY;
                    return true;
                }
                int temp = index;
                if (string.Compare(elements[index], "NOT", true) == 0)
                {
                    index++;
                    if (index < elements.Length && string.Compare(elements[index], "EMPTY", true) == 0)
                    {
                        token = "IS NOT EMPTY";
                        op = ATTokenCompare.NOT_EMPTY;
                        index++;
                        return true;
                    }
                    index = temp;
                    return true;
                }
                return true;
            }

            // Only NOT followed by EQUAL becomes TOK_NE. A lone NOT is returned as a plain word.
            if (string.Compare(token, "NOT", true) == 0)
            {
                if (index >= elements.Length || string.Compare(elements[index], "EQUAL", true) != 0)
                    return true;
                index++;
                token = "NOT EQUAL";
                op = ATTokenCompare.TOK_NE;
                return true;
            }

            // GREATER THAN gives TOK_GT, and GREATER THAN OR EQUAL gives TOK_GE. For `GREATER THAN
            // OR 5` this call returns TOK_GT with index on OR, so the next call reads OR as
            // TOK_OR. GREATER without THAN is a plain word.
            if (string.Compare(token, "GREATER", true) == 0)
            {
                if (index >= elements.Length || string.Compare(elements[index], "THAN", true) != 0)
                    return true;
                token = "GREATER THAN";
                index++;
                int temp;

                temp = index;
                if (index >= elements.Length || string.Compare(elements[index], "OR", true) != 0)
                {
                    index = temp;
                    op = ATTokenCompare.TOK_GT;
                    return true;
                }
                index++;
                if (index >= elements.Length || string.Compare(elements[index], "EQUAL", true) != 0)
                {
                    index = temp;
                    op = ATTokenCompare.TOK_GT;
                    return true;
                }
                index++;
                token = "GREATER THAN OR EQUAL";
                op = ATTokenCompare.TOK_GE;
                return true;
            }
            // Mirrors the GREATER branch: LESS THAN gives TOK_LT, LESS THAN OR EQUAL gives TOK_LE,
            // and a partial phrase stops after THAN.
            if (string.Compare(token, "LESS", true) == 0)
            {
                if (index >= elements.Length || string.Compare(elements[index], "THAN", true) != 0)
                    return true;
                token = "LESS THAN";
                index++;
                int temp = index;
                if (index >= elements.Length || string.Compare(elements[index], "OR", true) != 0)
                {
                    index = temp;
                    op = ATTokenCompare.TOK_LT;
                    return true;
                }
                index++;
                if (index >= elements.Length || string.Compare(elements[index], "EQUAL", true) != 0)
                {
                    index = temp;
                    op = ATTokenCompare.TOK_LT;
                    return true;
                }
                index++;
                token = "LESS THAN OR EQUAL";
                op = ATTokenCompare.TOK_LE;
                return true;
            }

            // These phrases expect CONTAIN and MATCH, not the CONTAINS and MATCHES accepted as
            // single words. Any other follower rewinds to just after DOES.
            if (string.Compare(token, "DOES", true) == 0)
            {
                int temp = index;
                if (index >= elements.Length || string.Compare(elements[index], "NOT", true) != 0)
                    return true;
                index++;
                if (index >= elements.Length)
                {
                    index = temp;
                    return true;
                }
                if (string.Compare(elements[index], "CONTAIN", true) == 0)
                {
                    index++;
                    token = "DOES NOT CONTAIN";
                    op = ATTokenCompare.NOT_CONTAIN;
                    return true;
                }
                if (string.Compare(elements[index], "MATCH", true) == 0)
                {
                    index++;
                    token = "DOES NOT MATCH";
                    op = ATTokenCompare.NOT_MATCH;
                    return true;
                }
                index = temp;
                return true;
            }
            // Option phrases arrive as separate words because the split is on whitespace. They are
            // matched without regard to case, and the token is rewritten in one fixed spelling so
            // callers can compare it exactly.
            if (string.Compare(token, "(Case", true) == 0)
            {
                if (index >= elements.Length || string.Compare(elements[index], "Sensitive)", true) != 0)
                    return true;
                index++;
                token = "(Case Sensitive)";
                op = ATTokenCompare.TOK_CASE_SENSITIVE;
                return true;
            }
            // All three following words must be present in order. A mismatch at any step rewinds
            // to just after "(Match".
            if (string.Compare(token, "(Match", true) == 0)
            {
                int temp = index;
                if (index >= elements.Length || string.Compare(elements[index], "Whole", true) != 0)
                    return true;
                index++;
                if (index >= elements.Length || string.Compare(elements[index], "Word", true) != 0)
                {
                    index = temp;
                    return true;
                }
                index++;
                if (index >= elements.Length || string.Compare(elements[index], "Only)", true) != 0)
                {
                    index = temp;
                    return true;
                }
                index++;
                token = "(Match Whole Word Only)";
                op = ATTokenCompare.TOK_MATCH_WHOLE_WORD;
                return true;
            }
            if (string.Compare(token, "(Regular", true) == 0)
            {
                if (index >= elements.Length || string.Compare(elements[index], "Expression)", true) != 0)
                    return true;
                index++;
                token = "(Regular Expression)";
                op = ATTokenCompare.TOK_USE_REGEXP;
                return true;
            }
            // Unrecognised word, including a quoted value, returned as is with NONE.
            return true;
        }
        /// <summary>
        /// Overload for callers that need only the text.
        /// </summary>
        public bool GetNextToken(out string token)
        {
            ATTokenCompare op;
            return GetNextToken(out token, out op);
        }
        /// <summary>
        /// Overload for callers that need only the operator.
        /// </summary>
        public bool GetNextToken(out ATTokenCompare op)
        {
            string token;
            return GetNextToken(out token, out op);
        }
        /// <summary>
        /// Compares the whole token after phrase joining, so IsNextToken("greater than") matches
        /// the input `GREATER THAN`. IsNextToken("IS") fails on `IS EMPTY` because that token is
        /// "IS EMPTY". A match consumes the token unless bPeek is set. A mismatch always restores
        /// the cursor.
        /// </summary>
        public bool IsNextToken(string value, bool bPeek = false)
        {
            string token;
            int old = index;
            if (!GetNextToken(out token))
            {
                index = old;
                return false;
            }
            if (bPeek == true)
                index = old;
            if (string.Compare(token, value, true) == 0)
            {
                return true;
            }
            index = old;
            return false;
        }
        /// <summary>
        /// Moving onto or past the end does not move index beyond the last word. With five words,
        /// index 3 and count 2, the sum 5 reaches the length, so index becomes 4 and the method
        /// returns false.
        /// </summary>
        public bool Advance(int count=1)
        {
            if ((index + count) >= elements.Length)
            {
                index = elements.Length - 1;
                return false;
            }

            index += count;
            return true;
        }

        /// <summary>
        /// Clamps at the start. Index 2 with count 5 gives 0, the same result as subtracting when
        /// index equals count.
        /// </summary>
        public void Rewind(int count = 1)
        {
            if (index <= count)
                index = 0;
            else
                index -= count;
        }

    }
}
