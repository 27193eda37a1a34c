/*
 * Turns the lines of a bracket-tagged text format into nested maps. Parse cuts the input at its
 * last [END] line and hands the rest to ParseSection. ParseSection walks the tags, finds each
 * section's matching end tag and recurses into the body. When a body cannot be read as sections,
 * it falls back to ParseValues, which reads the body as raw bracketed values, single- or
 * multi-line. The result is a list of Dictionary<string, object> whose values are strings,
 * List<string>, a nested map or a list of maps, and DebugPrint walks that shape to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DrareVel {
    /// <summary>
    /// A light weight reader for .arb config files.
    /// A file is a list of bracketed tags closed by a final [END] line, e.g.:
    ///     [OMEGA]
    ///         [URL_OMEGA]
    ///                         http://localhost:10612/
    ///         [END_URL_OMEGA]
    ///     [END]
    ///     [END]
    /// Sections are either "[NAME]" ... "[END]" or "[NAME_START]" ... "[NAME_END]",
    /// single values are written as "[NAME [value]". 
    /// Use ParseARBConfig or Parse to read the values into a list of maps.
    /// </summary>
    public class ARBConfig {
        /// <summary>
        /// All values contained in the .arb config file in a hash table.
        /// All sections are expanded recursively.
        /// </summary>
        public Dictionary<string, object> values { get; set; }

        /// <summary>
        /// Parses the specified lines.
        /// </summary>
        /// <param name="lines">Thelines.</param>
        /// <param name="values">Thevalues.</param>
        /// <param name="startPos">ThestartPos.</param>
        /// <param name="endPos">TheendPos.</param>
        public static void ParseValues(string[] lines, ref List<string> values, int startPos, int endPos) {
            // Each pass skips blank and '//' lines to the next entry, reads one value and moves
            // startPos past it. The loop ends when no entry is left or the range is used up.
            // Values are appended to the caller's list, so that list must not be null.
            while (startPos <= endPos) {
                int k;
                string l = string.Empty;
                bool bFound = false;
                for (k = startPos; k <= endPos; k++) {
                    l = lines[k].Trim();
                    if (l.Length > 0 && !l.StartsWith("//")) {
                        bFound = true;
                        break;
                    }
                }
                if (!bFound) {
                    return; // the end;
                }

                // Every entry must open with '['; anything else is a syntax error reported with
                // its 1-based line number.
                if (!l.StartsWith("[")) {
                    throw new MyUserException("Bad Syntax: {0} (Line#{1:n0})", lines[k], k + 1);
                }

                // '[abc]' yields 'abc' and '[]' yields an empty string.
                if (l.EndsWith("]")) {
                    // a single line value
                    values.Add(l.Substring(1, l.Length - 2));
                    startPos = k + 1;
                } else {
                    int nl;
                    // it can be a multi lines value
                    bFound = false;
                    // An entry left open continues up to the next non-comment line ending in ']'.
                    // If the range ends first, the opening line is reported as the error.
                    for (nl = k + 1; nl <= endPos; nl++) {
                        l = lines[nl].Trim();
                        if (l.Length > 0 && !l.StartsWith("//") && l.EndsWith("]")) {
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound) {
                        throw new MyUserException("Bad Syntax: {0} (Line#{1:n0})", lines[k], k + 1);
                    }

                    string s = string.Empty;
                    int ll;
                    // Joins the lines with Environment.NewLine. The first line loses its leading
                    // '[' and the last its trailing ']', while lines between, blank or '//' ones
                    // included, are copied untrimmed. E.g. '[abc', '  x', 'def]' gives 'abc', '
                    // x' and 'def' on three lines.
                    for (ll = k; ll <= nl; ll++) {
                        l = lines[ll];
                        if (ll == k) {
                            l = l.TrimStart();
                            s = l.Substring(1, l.Length - 1);
                        } else if (ll == nl) {
                            // A first line holding only '[' leaves s empty, so no blank line is
                            // put at the front.
                            if (s.Length > 0) {
                                s += Environment.NewLine;
                            }
                            l = l.TrimEnd();
                            s += l.Substring(0, l.Length - 1);
                        } else {
                            s += Environment.NewLine + l;
                        }
                    }
                    values.Add(s);
                    startPos = nl + 1;
                }
            }
        }

        /// <summary>
        /// Parses the section.
        /// </summary>
        /// <param name="lines">Thelines.</param>
        /// <param name="values">Thevalues.</param>
        /// <param name="startPos">ThestartPos.</param>
        /// <param name="endPos">TheendPos.</param>
        public static void ParseSection(string[] lines, out List<Dictionary<string, object>> values, int startPos, int endPos) {
            // Reads lines startPos..endPos, both inclusive; values stays null for an empty range.
            // Keys are upper-cased tag names while values keep their case. Example: '[DB]', '[HOST
            // [srv1]', '[END]' gives one map {DB: {HOST: "srv1"}}.
            string l, s2, startTag, endTag, propName;
            int k, m;
            bool bFound;
            string currentProp = string.Empty;
            values = null;
            if (startPos > endPos) {
                return;
            }
            // Only the upper bound is checked; endPos must index an existing line.
            if (endPos >= lines.Length) {
                throw new MyUserException("Out of range");
            }

            values = new List<Dictionary<string, object>>();
            Dictionary<string, object> values2 = new Dictionary<string, object>();
            values.Add(values2); // add one element, means one map in the list.
            // k moves on inside the body, either past a section's end tag or one line past a
            // value.
            for (k = startPos; k <= endPos; ) {
                bFound = false;
                l = string.Empty;
                for (; k <= endPos; k++) {
                    l = lines[k].Trim();
                    if (l.Length > 0 && !l.StartsWith("//")) {
                        bFound = true;
                        break;
                    }
                }

                if (!bFound) {
                    return; // the end;
                }
                // Unlike ParseValues, every entry here must be one complete '[...]' line.
                if (!l.StartsWith("[") || !l.EndsWith("]")) {
                    throw new MyUserException("Bad Syntax: {0} (Line#{1:n0})", lines[k], k + 1);
                }
                string pString = l.Substring(1, l.Length - 2).Trim();
                s2 = pString.ToUpper();

                // A tag ending in _START, or one with no inner bracket, opens a section; anything
                // else is read as a 'NAME [value' pair.
                if (s2.EndsWith("_START") || (s2.IndexOf('[') < 0 && s2.IndexOf(']') < 0)) {
                    // it's a section    
                    if (s2.EndsWith("_START")) {
                        // Drops the six characters of '_START': 'DB_START' gives propName 'DB',
                        // which is then matched as '[DB_START]' ... '[DB_END]'.
                        propName = s2.Substring(0, s2.Length - 6);
                        s2 = "[" + propName + "_START]";
                        endTag = "[" + propName + "_END]";
                        bFound = false;
                        int counter = 1;
                        // count how many every section within this [known section]            
                        for (m = k + 1; m <= endPos; m++) {
                            l = lines[m].Trim().ToUpper();
                            // Tags are compared as whole trimmed, upper-cased lines, so an end tag
                            // must stand alone on its line. A nested tag of the same name raises
                            // the depth, so the match is the end tag that brings counter to zero.
                            if (l == endTag) {
                                counter--;
                                if (counter == 0) {
                                    bFound = true;
                                    break;
                                }
                            } else if (l == s2) {
                                counter++;
                            }
                        }
                    } else {
                        propName = s2;
                        endTag = "[END]";
                        bFound = false;
                        int counter = 1;
                        // count how many every sections within this [section]            
                        for (m = k + 1; m <= endPos; m++) {
                            l = lines[m].Trim().ToUpper();
                            if (l == endTag) {
                                counter--;
                                if (counter == 0) {
                                    bFound = true;
                                    break;
                                }
                            } else if (l.StartsWith("[") && l.EndsWith("]")) {
                                // only plain section tags are counted
                                string s4 = l.Substring(1, l.Length - 2).Trim().ToUpper();
                                // Tags ending in _START or _END, and 'NAME [value' lines, are not
                                // counted as openers.
                                if (!s4.EndsWith("_START") && !s4.EndsWith("_END") && s4.IndexOf('[') < 0 && s4.IndexOf(']') < 0) {
                                    counter++;
                                }
                            }
                        }
                    }

                    if (!bFound) {
                        // values of a section, e.g. "[value]" lines, count as tags: then its first END tag closes it
                        for (m = k + 1; m <= endPos; m++) {
                            if (lines[m].Trim().ToUpper() == endTag) {
                                bFound = true;
                                break;
                            }
                        }
                    }
                    // With no end tag at all, the section cannot be closed and parsing stops with
                    // an error naming the tag.
                    if (!bFound) {
                        throw new MyUserException("Unmatched tag: [{0}] (Line#{1:n0})", s2, k + 1);
                    }

                    // currentProp remembers the first name seen in this range, and each time that
                    // name comes back a new map is started, so repeated groups become list
                    // elements. E.g. '[N [a]', '[P [1]', '[N [b]', '[P [2]' gives [{N: a, P: 1},
                    // {N: b, P: 2}]. Other repeated names overwrite within the current map.
                    if (string.IsNullOrEmpty(currentProp)) {
                        currentProp = propName;
                    } else if (currentProp == propName) {
                        values2 = new Dictionary<string, object>();
                        values.Add(values2); // add one element, means one map in the list.
                    }

                    try {
                        List<Dictionary<string, object>> values3;
                        // The body excludes both tags (k+1..m-1). An empty body returns null and
                        // stores no key, one map is stored as that map, and several are stored as
                        // the list.
                        ParseSection(lines, out values3, k + 1, m - 1);
                        if (values3 != null && values3.Count > 0) {
                            if (values3.Count == 1) {
                                values2[propName] = values3[0];
                            } else {
                                values2[propName] = values3;
                            }
                        }
                    } catch (Exception exp) {
                        // A body that fails as sections is read as raw values: one becomes a
                        // string, several a List<string>. If that also fails, the first error's
                        // message is thrown.
                        try {
                            List<string> valueLines = new List<string>();
                            ParseValues(lines, ref valueLines, k + 1, m - 1);
                            if (valueLines.Count > 0) {
                                if (valueLines.Count == 1) {
                                    values2[propName] = valueLines[0];
                                } else {
                                    values2[propName] = valueLines;
                                }
                            }
                        } catch (Exception) {
                            throw new MyUserException(exp.Message);
                        }
                    }
                    // Resumes after the end tag, so the body lines are not visited again at this
                    // level.
                    k = m + 1;
                } else {
                    // "XX [yyyyyy]"
                    int pos = s2.IndexOf(']');
                    int pos2 = pString.IndexOf('[');
                    if (pos < 0) {
                        pos = pos2;     // "XX [yyyyyy"
                    }
                    // Without ']', the name ends at the first '[': 'HOST [srv1' gives key 'HOST'
                    // and value 'srv1'. A '[' placed before an inner ']' makes the line a syntax
                    // error.
                    if (pos < 0 || pos2 < 0 || pos2 < pos) {
                        throw new MyUserException("Bad Syntax: {0} (Line#{1:n0})", lines[k], k + 1);
                    }
                    propName = s2.Substring(0, pos).Trim();
                    if (string.IsNullOrEmpty(currentProp)) {
                        currentProp = propName;
                    } else if (currentProp == propName) {
                        values2 = new Dictionary<string, object>();
                        values.Add(values2); // add one element, means one map in the list.
                    }
                    // The value is everything after the first '[', in its original case.
                    values2[propName] = pString.Substring(pos2 + 1);
                    k++;
                }
            }
        }

        /// <summary>
        /// Only lines before the last '[END]' line are parsed, so anything after it is ignored, and
        /// earlier [END] lines stay in range for sections to close on. Empty input gives null, and
        /// input with no '[END]' throws.
        /// </summary>
        public static void Parse(string[] lines, out List<Dictionary<string, object>> values) {
            // find "[END]" at the end
            if (lines.Length == 0) {
                values = null;
                return;
            }
            for (int i = lines.Length - 1; i >= 0; i--) {
                if (lines[i].Trim().ToUpper() == "[END]") {
                    ParseSection(lines, out values, 0, i - 1);
                    return;
                }
            }
            throw new MyUserException("Missing tag '[END]'");
        }

        public static void ParseARBConfig(string path, out List<Dictionary<string, object>> values) {
            // Reads the whole file with File.ReadAllLines, so I/O exceptions reach the caller
            // unchanged.
            Parse(File.ReadAllLines(path), out values);
        }

        /// <summary>
        /// Writes one line per entry and indents each level one more tab. List&lt;string&gt; items
        /// are numbered from 1, and values of any other type are skipped.
        /// </summary>
        public static void DebugPrint(Dictionary<string, object> values, string tabs = "") {
            foreach (var lvalues in values) {
                if (lvalues.Value is string) {
                    Console.WriteLine("{0}{1}: {2}", tabs, (lvalues.Key), lvalues.Value);
                } else if (lvalues.Value is List<string>) {
                    int kk = 0;
                    foreach (var value2 in (lvalues.Value as List<string>)) {
                        Console.WriteLine("{0}{1}#{2}: {3}", tabs, (lvalues.Key), ++kk, value2);
                    }
                } else if (lvalues.Value is Dictionary<string, object>) {
                    // one section
                    Dictionary<string, object> values2 = lvalues.Value as Dictionary<string, object>;
                    Console.WriteLine("{0}{1}: ==>", tabs, lvalues.Key);
                    DebugPrint(values2, tabs + "\t");
                } else if (lvalues.Value is List<Dictionary<string, object>>) {
                    // one list
                    DebugPrint(lvalues.Value as List<Dictionary<string, object>>, tabs + "\t");
                }
            }
        }

        /// <summary>
        /// Each map is headed by a 'LIST ELEMENT' line; a list stored under a key is printed
        /// without that key's name.
        /// </summary>
        public static void DebugPrint(List<Dictionary<string, object>> values, string tabs = "") {
            foreach (var l in values) {
                Console.WriteLine("{0}LIST ELEMENT: ==>", tabs);
                DebugPrint(l, tabs + "\t");
            }
        }
    }
}
