/*
 * Turns user-typed filter text into reusable predicates for event IDs, IPv4 address ranges,
 * strings and times of day. Each class parses its text once, in its constructor or Parse, into
 * lists or bounds, and its Test method then checks single values against that parsed state. The
 * event-ID filter can also print its conditions as a WMI query clause or an event-log query
 * clause. Malformed ID filters raise MyUserException. Malformed IP segments and times are dropped
 * or ignored instead.
 */
namespace DrareVel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Holds one IdCondition per comma-separated element of an ID filter. An element is a single
    /// ID, a dash range, or a parenthesised list, and a leading "-" marks it as an exclusion.
    /// </summary>
    public class IdFilter
    {
        /// <summary>
        /// Caps the upper bound of closed ranges, but only in the WMI clause built by GetWMIFilter.
        /// </summary>
        private const int EVENT_ID_MAX = 65535;

        /// <summary>
        /// Stays empty for an empty or "*" filter, and then Test accepts every ID.
        /// </summary>
        public List<IdCondition> Ids { get; set; } = new List<IdCondition>();

        public IdFilter(string filter)
        {
            filter = filter.ExpandString();

            // The check runs after ExpandString, so it applies to the expanded text.
            if(string.IsNullOrEmpty(filter) || filter == "*")
            {
                return;
            }
            var lst = Split(filter);

            foreach (var flt in lst)
            {
                if (string.IsNullOrEmpty(flt))
                {
                    continue;
                }

                // Id2 stays null unless ParseUnit reads an upper bound, and a null Id2 on a range
                // means it has no upper limit.
                var cond = new IdCondition() { Id2 = null, bExclude = false };
                // Only the first dash is taken as the exclusion marker. For "-4700-4800" the rest,
                // "4700-4800", is parsed as a range that is then excluded.
                if (flt.StartsWith("-"))
                {
                    cond.bExclude = true;

                    ParseUnit(flt.Substring(1).Trim(), ref cond);
                }
                else
                {
                    ParseUnit(flt, ref cond);
                }
                Ids.Add(cond);
            }
        }

        /// <summary>
        /// 分隔用户输入的filter
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static string[] Split(string filter)
        {
            // Splits on commas and then stitches parenthesised lists back into one element. For
            // example, "4624,(4625, 4626),-4700-4800" yields "4624", "(4625,4626)" and
            // "-4700-4800".
            string[] flts;

            // 用户输入了换行
            if (filter.IndexOf('\n') >= 0)
            {
                List<string> _flts = new List<string>();

                // With line breaks, each trimmed line is split on commas again, so lines and
                // commas can be mixed.
                foreach (var line in filter.ParseStringByNewLine(true /* trim */, false /* dedup */))
                {
                    if (String.IsNullOrEmpty(line))
                    {
                        continue;
                    }

                    var parts = Array.ConvertAll(
                            line.Split(new char[] { ',' }),
                            p => p.Trim()
                            );
                    _flts.AddRange(parts);

                }
                // Duplicates are removed before the parenthesis regrouping below, so identical
                // pieces are collapsed even if they sit in different groups.
                flts = _flts.Distinct().ToArray();

            }
            else
            {
                flts = Array.ConvertAll(
                        filter.Split(new char[] { ',' }),
                        p => p.Trim()
                        ).ToList().Distinct().ToArray();
            }

            List<string> lst = new List<string>();

            // Collects the pieces of an open group. While it is non-empty, every token joins the
            // group until one ends with ")".
            List<string> strs = new List<string>();
            foreach (var str in flts)
            {
                if (string.IsNullOrEmpty(str))
                {
                    continue;
                }

                // Inside an open group the token is appended, and a closing ")" emits the whole
                // group re-joined with commas.
                if (strs.Count > 0)
                {
                    strs.Add(str);
                    if (str.EndsWith(")"))
                    {
                        lst.Add(string.Join(",", strs));
                        strs.Clear();
                    }
                }
                else
                {
                    // A token that both opens and closes, such as "(5)", or one that only closes
                    // is emitted as it is.
                    if (str.EndsWith(")"))
                    {
                        lst.Add(str);
                    }
                    else if (str.StartsWith("("))
                    {
                        strs.Add(str);
                    }
                    else if (str.StartsWith("-("))
                    {
                        strs.Add(str);
                    }
                    else
                    {
                        lst.Add(str);
                    }
                }
            }
            // A group still open when the tokens run out, such as "(1,2", is rejected as a format
            // error.
            if (strs.Count > 0)
            {
                throw new MyUserException("Bad Format: {0}", filter);
            }
            flts = lst.ToArray();
            return flts;
        }


        private static void ParseUnit(string value, ref IdCondition cond)
        {
            try
            {
                // Brackets are stripped and the content is parsed again, so nested brackets like
                // "((7))" reduce to "7".
                if (value.StartsWith("(") && value.EndsWith(")"))
                {
                    ParseUnit(value.Substring(1, value.Length - 2).Trim(), ref cond);
                }
                else if (value.IndexOf("-") < 0)
                {
                    // No dash means a plain ID or a list. "4625,4626" fills Ids, while "4625"
                    // fills Id alone and leaves Ids unset.
                    var ids = Array.ConvertAll(
                    value.Split(new char[] { ',' }),
                    p => p.Trim()
                    );
                    if (ids.Length > 1)
                    {
                        cond.Ids = ids.Select(m => int.Parse(m)).ToArray();
                    }
                    else
                    {
                        cond.Id = int.Parse(value);
                    }
                    cond.bRange = false;
                }
                else
                {
                    // A dash makes it a range. A group that mixes a list and a range, such as
                    // "1,2-3", splits into "1,2" and "3", and int.Parse("1,2") fails.
                    var values = Array.ConvertAll(value.Split(new char[] { '-' })
                   , p => p.Trim()
                   ).ToList();
                    // "1-2-3" gives three parts and is rejected.
                    if (values.Count > 2)
                        throw new MyUserException("Invalid element in Id Filter: {0}", value);
                    cond.bRange = true;
                    cond.Id = int.Parse(values[0]);
                    // A trailing dash, as in "4700-", leaves Id2 null, which GetWMIFilter and
                    // GetEventLogReaderFilter render as an open range with only a lower bound.
                    if (values.Count == 2 && !String.IsNullOrEmpty(values[1]))
                    {
                        cond.Id2 = int.Parse(values[1]);
                    }
                }
            }
            catch (MyUserException me)
            {
                throw me;
            }
            catch (Exception)
            {
                // Any parse failure, including int.Parse on a non-number, is reported as a user
                // error that carries the element text.
                throw new MyUserException("Invalid element in Id Filter: {0}", value);
            }
        }

        public bool Test(int Id)
        {
            // An ID is rejected as soon as any exclusion condition's own Test returns false for
            // it, whatever the inclusion conditions say.
            var lstExc = Ids.Where(m => m.bExclude).ToList();
            if (lstExc.Count > 0)
            {
                if (lstExc.Any(m => !m.Test(Id)))
                {
                    return false;
                }
            }

            var lstInc = Ids.Where(m => !m.bExclude).ToList();
            // With only exclusions configured, every ID that survives them is accepted.
            if (lstInc.Count <= 0)
            {
                return true;
            }

            // Otherwise at least one inclusion condition must accept the ID.
            return lstInc.Any(m => m.Test(Id));
        }

        private static string GetExcludeFilter(IdCondition m, string field, string and, string or)
        {
            // A list becomes a conjunction of inequalities. For example, Ids {5,6} gives
            // "(EventCode != 5 AND EventCode != 6)".
            if (m.Ids?.Length > 0)
            {
                return "(" + string.Join($" {and} ", m.Ids.Select(i => $"{field} != {i}")) + ")";
            }
            if (!m.bRange)
            {
                return $"{field} != {m.Id}";
            }
            // An open range "100-" excludes everything from 100 upward, so it emits "< 100". A
            // closed range "100-200" emits "(EventCode < 100 OR EventCode > 200)".
            return m.Id2 == null ? $"{field} < {m.Id}" : $"({field} < {m.Id} {or} {field} > {m.Id2})";
        }

        public string GetWMIFilter()
        {
            // Inclusions are OR-ed together and exclusions are AND-ed on after them. For example,
            // "4624,-4625" gives "(EventCode = 4624) AND EventCode != 4625".
            var exexcludes = Ids.Where(m => m.bExclude)
                            .Select(m => GetExcludeFilter(m, "EventCode", "AND", "OR"))
                            .ToList();
            var includes = new List<string>();
            foreach (var cond in Ids.Where(m => !m.bExclude).ToList())
            {
                if (cond.Ids?.Length > 0)
                {
                    // A list element is flattened into separate equality terms in the same OR
                    // chain.
                    cond.Ids.ToList().ForEach(m => includes.Add($"EventCode = {m}"));
                }
                else if (!cond.bRange)
                {
                    includes.Add($"EventCode = {cond.Id}");
                }
                else
                {
                    if (cond.Id2 == null)
                    {
                        includes.Add($"EventCode >= {cond.Id}");
                    }
                    else
                    {
                        // For example, "1000-99999" becomes "EventCode >= 1000 AND EventCode <=
                        // 65535" here.
                        string sEvtIdMax = (cond.Id2 > EVENT_ID_MAX ? EVENT_ID_MAX : cond.Id2).ToString();
                        includes.Add($"EventCode >= {cond.Id} AND EventCode <= {sEvtIdMax}");
                    }
                }
            }

            if (exexcludes.Count > 0)
            {
                return $"({string.Join(" OR ", includes)}) AND {string.Join(" AND ", exexcludes)}";
            }
            else
            {
                return $"{string.Join(" OR ", includes)}";
            }
        }

        /// <summary>
        /// Builds the same clause as GetWMIFilter, but with the EventID field and lower-case
        /// and/or, and without capping range upper bounds.
        /// </summary>
        public string GetEventLogReaderFilter()
        {
            var exexcludes = Ids.Where(m => m.bExclude)
                            .Select(m => GetExcludeFilter(m, "EventID", "and", "or"))
                            .ToList();
            var includes = new List<string>();
            foreach (var cond in Ids.Where(m => !m.bExclude).ToList())
            {
                if (cond.Ids?.Length > 0)
                {
                    cond.Ids.ToList().ForEach(m => includes.Add($"EventID = {m}"));
                }
                else if (!cond.bRange)
                {
                    includes.Add($"EventID = {cond.Id}");
                }
                else
                {
                    if (cond.Id2 == null)
                    {
                        includes.Add($"EventID >= {cond.Id}");
                    }
                    else
                    {
                        includes.Add($"EventID >= {cond.Id} and EventID <= {cond.Id2}");
                    }
                }
            }

            if (exexcludes.Count > 0)
            {
                return $"({string.Join(" or ", includes)}) and {string.Join(" and ", exexcludes)}";
            }
            else
            {
                return $"{string.Join(" or ", includes)}";
            }
        }

        /// <summary>
        /// 过滤条件中是否带有正向判断条件
        /// </summary>
        public bool IsPositivePredicate => Ids.Any(m => !m.bExclude);
    }

    /// <summary>
    /// A single IPv4 range. The bytes are stored in network order (most significant first), and an
    /// address must lie between start and end and share start's bits under mask.
    /// </summary>
    public class IPFilterSegment
    {
        public byte[] start { get; set; }
        public byte[] end { get; set; }
        public byte[] mask { get; set; }

        /// <summary>
        /// Tries three forms in turn: "a.b.c.d/N", "a.b.c.d-/mask" and "first-last/mask". Any
        /// exception inside a form just moves on to the next form, and MyUserException is raised
        /// only when none of them fits.
        /// </summary>
        public void Parse(string segment)
        {
            try
            {
                // /xx 表示子网掩码公式
                // 　1、取得xx的值，范围为1～32的整数。
                var mm = Regex.Match(segment, @"^(\d+\.\d+\.\d+\.\d+)\/(\d+)$");
                if (mm.Success)
                {
                    start = System.Net.IPAddress.Parse(mm.Groups[1].Value).GetAddressBytes();
                    if(start[3]== 0)
                    {
                        start[3] = 1;
                    }

                    // The prefix must be 1 to 32. An out-of-range value throws inside the try,
                    // which sends the text on to the other forms.
                    var val = int.Parse(mm.Groups[2].Value);
                    if (val <= 0 || val > 32)
                        throw new MyUserException("Invalid Network Segment");

                    // Builds N one-bits and shifts them to the top. For N=24, 0xFFFFFF shifted
                    // left by 8 gives 0xFFFFFF00. For N=32, the shift is 0 and all bits are set.
                    int ip_mask = 1;
                    for (int ri = 1; ri < val; ri++)
                        ip_mask = (ip_mask << 1) + 1;
                    ip_mask = ip_mask << (32 - val);

                    // GetBytes follows host byte order, so on little-endian machines the bytes are
                    // reversed to network order to match GetAddressBytes.
                    var ip_mask_b = BitConverter.GetBytes(ip_mask);
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(ip_mask_b);
                    }
                    mask = ip_mask_b;

                    // end is a copy of start turned into a host-order integer, so the host bits
                    // can be set by OR with the inverted mask.
                    end = start.ToArray();
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(end);
                    }

                    var res = BitConverter.ToInt32(end, 0) | ~ip_mask;
                    end = BitConverter.GetBytes(res);
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(end);
                    }
                    return;
                }
            }
            catch
            {
            }

            try
            {
                // /IP_Mask 表示子网掩码是标准的点分十进制IP地址
                // IP－子网掩码进行“位与”操作，得到某个子网掩码对应的子网地址；
                var mm = Regex.Match(segment, @"^(\d+\.\d+\.\d+\.\d+)-\/(\d+\.\d+\.\d+\.\d+)$");
                if (mm.Success)
                {
                    start = System.Net.IPAddress.Parse(mm.Groups[1].Value).GetAddressBytes();
                    mask = System.Net.IPAddress.Parse(mm.Groups[2].Value).GetAddressBytes();

                    var tmp_1 = mask.ToArray();
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(tmp_1);
                    }
                    // The dotted mask is read as a host-order integer so that it can be inverted
                    // and OR-ed onto start, as in the prefix form.
                    var m_1 = BitConverter.ToInt32(tmp_1, 0);

                    end = start.ToArray();
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(end);
                    }

                    var res = BitConverter.ToInt32(end, 0) | ~m_1;
                    end = BitConverter.GetBytes(res);
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(end);
                    }
                    return;
                }
            }
            catch
            {
            }

            try
            {
                // 192.168.0.0-192.168.0.10/255.255.255.255   
                var mm = Regex.Match(segment, @"^(\d+\.\d+\.\d+\.\d+)-(\d+\.\d+\.\d+\.\d+)\/(\d+\.\d+\.\d+\.\d+)$");
                if (mm.Success)
                {
                    start = System.Net.IPAddress.Parse(mm.Groups[1].Value).GetAddressBytes();
                    end = System.Net.IPAddress.Parse(mm.Groups[2].Value).GetAddressBytes();
                    mask = System.Net.IPAddress.Parse(mm.Groups[3].Value).GetAddressBytes();

                    if (CompareIPAddress(start, end) > 0)
                    {
                        var _1 = start.ToArray();
                        start = end;
                        end = _1;
                    }
                    return;
                }
            }
            catch
            {
            }

            throw new MyUserException("Invalid Network Segment");
        }

        /// <summary>
        /// Compares byte by byte against the stored bounds. Any exception, such as an index error
        /// from mismatched lengths, counts as no match.
        /// </summary>
        public bool Test(byte[] value)
        {
            try
            {
                if (CompareIPAddress(value, start) < 0)
                {
                    return false;
                }
                if (end != null)
                {
                    if (CompareIPAddress(value, end) > 0)
                    {
                        return false;
                    }
                }
                return IsSameSegment(start, value, mask);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Walks the length of start and expects ip and mask to be at least that long.
        /// </summary>
        public static bool IsSameSegment(byte[] start, byte[] ip, byte[] mask)
        {
            for (int ri = 0; ri < start.Length; ri++)
            {
                if ((start[ri] & mask[ri]) != (ip[ri] & mask[ri]))
                    return false;
            }
            return true;
        }

        public static void NextIPAddress(ref byte[] ip)
        {
            // 高位：segs[0]
            // 低位：segs[3]
            for (int ri = ip.Length - 1; ri >= 0; ri--)
            {
                var iOldValue = ip[ri];
                if (iOldValue < 255)
                {
                    ip[ri] = (byte)(iOldValue + 1);
                    return;
                }
                ip[ri] = 0;
            }
        }

        // ip_1 > ip_2: >0
        // ip_1 == ip_2: 0
        // ip_1 < ip_2: <0
        public static int CompareIPAddress(byte[] ip_1, byte[] ip_2)
        {
            // 高位：segs[0]
            // 低位：segs[3]
            for (int ri = 0; ri < ip_1.Length; ri++)
            {
                var x1 = ip_1[ri];
                var x2 = ip_2[ri];
                if (x1 > x2)
                {
                    return 1;
                }
                if (x1 < x2)
                {
                    return -1;
                }
            }
            return 0;
        }

    }

    /// <summary>
    /// A list of IPFilterSegment ranges. An address passes if any one of them accepts it.
    /// </summary>
    public class IPFilter
    {
        public List<IPFilterSegment> segments { get; set; } = new List<IPFilterSegment>();

        public IPFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return;
            }

            // Both commas and semicolons separate segments, and empty pieces are dropped.
            var flts = Array.ConvertAll(
                    filter.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries),
                    p => p.Trim()
                    ).ToArray();
            foreach (var flt in flts)
            {
                var obj = new IPFilterSegment();
                // A segment that fails to parse is silently left out, so a filter whose segments
                // are all bad behaves like an empty one.
                try
                {
                    obj.Parse(flt);
                    segments.Add(obj);
                }
                catch
                {
                }
            }
        }

        public bool Test(string ip)
        {
            // Unlike IdFilter, an empty IP filter accepts nothing.
            if (segments.Count <= 0)
            {
                return false;
            }

            try
            {
                // Text that IPAddress.Parse rejects returns false instead of throwing.
                var _ip = System.Net.IPAddress.Parse(ip).GetAddressBytes();
                return segments.Any(m => m.Test(_ip));
            }
            catch
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Matches text against include and exclude terms. Plain terms are compared as strings, while
    /// wildcard, regex and whole-word terms are compiled into Regex objects. The constructor turns
    /// every negated condition into its positive form with the terms moved to the exclude lists, so
    /// Test only ever sees positive conditions.
    /// </summary>
    public class StringFilter
    {
        /// <summary>
        /// 匹配条件是否区分大小写
        /// </summary>
        public bool bMatchCase { get; set; }

        /// <summary>
        /// Plain terms, each tested by equality under MATCH and by substring search otherwise.
        /// </summary>
        public List<string> strIncludes { get; set; } = new List<string>();
        public List<string> strExcludes { get; set; } = new List<string>();
        /// <summary>
        /// Compiled patterns, from regex conditions, wildcard terms, or the combined whole-word
        /// alternation.
        /// </summary>
        public List<Regex> reIncludes { get; set; } = new List<Regex>();
        public List<Regex> reExcludes { get; set; } = new List<Regex>();

        /// <summary>
        /// filter 为空，或者为 * 时，该属性为 true
        /// </summary>
        public bool bAllMatched { get; set; }

        /// <summary>
        /// Holds the normalised condition, so it is never NOT_CONTAIN, NOT_MATCH or REGEX_NOT_MATCH
        /// after construction. It is left unset when the filter is empty or "*".
        /// </summary>
        public TextCondition condition { get; set; }

        public StringFilter(string filter,
                            TextCondition condition,
                            bool bMatchCase = false,
                            bool bMatchWholeWord = false,
                            Dictionary<string, string[]> UMs = null)
        {
            // 如果是空白和非空白，直接返回方法
            if (condition == TextCondition.IS_EMPTY || condition == TextCondition.IS_NOT_EMPTY)
            {
                // Emptiness checks need no terms, so the filter text is ignored entirely.
                this.condition = condition;
                return;
            }
            // 如果是完全匹配，强制不能需要整个词匹配
            else if (condition == TextCondition.MATCH ||
                    condition == TextCondition.NOT_MATCH)
            {
                // Whole-word matching makes no sense for an exact comparison of the whole value,
                // so it is turned off.
                bMatchWholeWord = false;
            }

            // 如果 *: 就是所有匹配
            // 如果filter裡面沒有加入任何字串，也返回所有匹配
            filter = filter.ExpandString();
            if (string.IsNullOrEmpty(filter) || filter == "*")
            {
                this.bAllMatched = true;
                return;
            }
            this.bAllMatched = false;

            // bNegation decides whether the parsed terms go to the exclude lists (true) or the
            // include lists (false).
            bool bNegation = false;
            switch (condition)
            {
                case TextCondition.IS_NOT_EMPTY:
                    this.condition = TextCondition.IS_EMPTY;
                    bNegation = true;
                    break;
                case TextCondition.NOT_CONTAIN:
                    this.condition = TextCondition.CONTAINS;
                    bNegation = true;
                    break;
                case TextCondition.REGEX_NOT_MATCH:
                    this.condition = TextCondition.REGEX_MATCH;
                    bNegation = true;
                    break;
                case TextCondition.NOT_MATCH:
                    this.condition = TextCondition.MATCH;
                    bNegation = true;
                    break;
                default:
                    this.condition = condition;
                    bNegation = false;
                    break;
            }
            this.bMatchCase = bMatchCase;

            #region 分词
            var lstIncludes = new List<string>();
            var lstExcludes = new List<string>();
            // For non-regex conditions the text is split into terms. A regex is kept whole, since
            // it may itself contain commas.
            if (condition != TextCondition.REGEX_MATCH && condition != TextCondition.REGEX_NOT_MATCH)
            {
                // Splits on commas that are not preceded by a backslash, so "a\,b,c" gives "a\,b"
                // and "c", and "\," is later turned back into ",".
                var reComma = new Regex("(?<!\\\\),");
                string[] filter_lines;
                if (filter.IndexOf('\n') >= 0)
                {
                    // When the text has line breaks, each line is one term and commas are not
                    // split on.
                    filter_lines = StringExtensions.ParseStringByNewLine(filter, true, false);
                }
                else
                {
                    filter_lines = (from m in reComma.Split(filter)
                                    select (m.Trim())
                                    ).ToArray();
                }

                foreach (var str in filter_lines)
                {
                    // \, 转 ,
                    string _str = str?.Replace("\\,", ",");
                    if (string.IsNullOrEmpty(_str))
                    {
                        continue;
                    }

                    // 词典是否包含指定单词
                    try
                    {
                        // If UMs holds the upper-cased term, its array of words replaces the term.
                        // A missing key or a null UMs throws, and the catch keeps the term itself.
                        var lst = UMs[_str.ToUpper()];
                        if (bNegation)
                        {
                            lstExcludes.AddRange(lst);
                        }
                        else
                        {
                            lstIncludes.AddRange(lst);
                        }
                    }
                    catch
                    {
                        if (bNegation)
                        {
                            lstExcludes.Add(_str);
                        }
                        else
                        {
                            lstIncludes.Add(_str);
                        }
                    }
                }
            }
            else
            {
                if (bNegation)
                {
                    lstExcludes.Add(filter);
                }
                else
                {
                    lstIncludes.Add(filter);
                }
            }
            #endregion

            #region include
            // Set when a plain term needs whole-word matching. These terms are then matched
            // through one combined regex instead of strIncludes.
            var bExtraMatchWholeWord = false;
            foreach (var str in lstIncludes)
            {
                // regex is specified
                if (condition == TextCondition.REGEX_MATCH || condition == TextCondition.REGEX_NOT_MATCH)
                {
                    // 整个词需要匹配
                    var _str = str;
                    // The pattern is wrapped in \b( … )\b unless it already starts or ends with
                    // those markers. For example, "err.*" becomes "\b(err.*)\b".
                    if (bMatchWholeWord)
                    {
                        if (!_str.StartsWith(@"\b("))
                        {
                            _str = @"\b(" + _str;
                        }
                        if (!_str.EndsWith(@")\b"))
                        {
                            _str += @")\b";
                        }
                    }

                    reIncludes.Add(
                        new Regex(_str, bMatchCase ? RegexOptions.None : RegexOptions.IgnoreCase)
                        );
                }
                // '*' or '?' is specified
                else if (str.IndexOf('*') >= 0 || str.IndexOf('?') >= 0)
                {
                    // Terms containing * or ? are turned into a Regex by Utilities.IsLikeRegEx,
                    // which is told whether the condition is a contains-style one.
                    reIncludes.Add(Utilities.IsLikeRegEx(str, bMatchCase, condition == TextCondition.CONTAINS || condition == TextCondition.NOT_CONTAIN));
                }
                // 整个词需要匹配
                else if (bMatchWholeWord)
                {
                    bExtraMatchWholeWord = true;
                }
                else
                {
                    strIncludes.Add(str);
                }
            }
            if (bExtraMatchWholeWord)
            {
                // Every include term, escaped, goes into one alternation. For example, "net" and
                // "log" give \b(net|log)\b.
                List<string> _lst = new List<string>();
                foreach (var _str in lstIncludes)
                {
                    _lst.Add(Regex.Escape(_str));
                }
                var _pattern = @"\b(" + String.Join("|", _lst.ToArray()) + @")\b";
                reIncludes.Add(
                    new Regex(_pattern, bMatchCase ? RegexOptions.None : RegexOptions.IgnoreCase)
                    );
            }
            #endregion


            #region exclude
            // Exclude terms are built exactly like include terms, but into strExcludes and
            // reExcludes.
            bExtraMatchWholeWord = false;
            foreach (var str in lstExcludes)
            {
                if (condition == TextCondition.REGEX_MATCH || condition == TextCondition.REGEX_NOT_MATCH)
                {
                    // 整个词需要匹配
                    var _str = str;
                    if (bMatchWholeWord)
                    {
                        if (!_str.StartsWith(@"\b("))
                        {
                            _str = @"\b(" + _str;
                        }
                        if (!_str.EndsWith(@")\b"))
                        {
                            _str += @")\b";
                        }
                    }

                    reExcludes.Add(
                        new Regex(_str, bMatchCase ? RegexOptions.None : RegexOptions.IgnoreCase)
                        );
                }
                else if (str.IndexOf('*') >= 0 || str.IndexOf('?') >= 0)
                {
                    reExcludes.Add(Utilities.IsLikeRegEx(str, bMatchCase, condition == TextCondition.CONTAINS || condition == TextCondition.NOT_CONTAIN));
                }
                // 整个词需要匹配
                else if (bMatchWholeWord)
                {
                    bExtraMatchWholeWord = true;
                }
                else
                {
                    strExcludes.Add(str);
                }
            }


            if (bExtraMatchWholeWord)
            {
                List<string> _lst = new List<string>();
                foreach (var _str in lstExcludes)
                {
                    _lst.Add(Regex.Escape(_str));
                }
                var _pattern = @"\b(" + String.Join("|", _lst.ToArray()) + @")\b";
                reExcludes.Add(
                    new Regex(_pattern, bMatchCase ? RegexOptions.None : RegexOptions.IgnoreCase)
                    );
            }
            #endregion
        }

        /// <summary>
        /// 条件判断是否符合预定义条件
        /// </summary>
        /// <param name="value"></param>
        /// <param name="groupValues">包含捕获到的组合的字符串列表</param>
        /// <returns></returns>
        public bool Test(string value, List<string> groupValues = null)
        {
            if(groupValues != null)
            {
                // groupValues is cleared first, so after a failed test it stays empty.
                groupValues.Clear();
            }
            #region 判断是否为空或者非空
            if (condition == TextCondition.IS_EMPTY)
            {
                return string.IsNullOrEmpty(value);
            }
            if (condition == TextCondition.IS_NOT_EMPTY)
            {
                return !string.IsNullOrEmpty(value);
            }
            #endregion

            // This check runs before any term lists are consulted, so an empty or "*" filter
            // accepts every value, including null.
            if (bAllMatched)
            {
                return true;
            }

            // A null value is treated as an empty string, so the string and regex checks below
            // cannot fail on null.
            if (value == null)
            {
                value = string.Empty;
            }

            #region 如果包含排除关键词，直接返回，而不管其他内容处理结果
            // Exclusions are checked first and win over any inclusion.
            if (strExcludes.Count > 0)
            {
                if (
                    condition == TextCondition.MATCH ||
                    condition == TextCondition.NOT_MATCH
                    )
                {
                    // Under MATCH the whole value must equal an excluded term, honouring
                    // bMatchCase. Under other conditions any substring hit excludes it, using
                    // current-culture comparison.
                    if (strExcludes.Any(m => string.Compare(m, value, ignoreCase: !bMatchCase) == 0))
                    {
                        return false;
                    }
                }
                else
                {
                    if (strExcludes.Any(m => value.IndexOf(m, bMatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase) >= 0))
                    {
                        return false;
                    }
                }
            }
            if (reExcludes.Count > 0)
            {
                if (reExcludes.Any(m => m.IsMatch(value)))
                {
                    return false;
                }
            }
            #endregion

            #region 判断一般关键字和非正则表达式关键字匹配情况
            // Plain include terms are checked first. For example, with CONTAINS and terms "error"
            // and "warn", "Disk Error" matches and groupValues receives "error".
            if (strIncludes.Count > 0)
            {
                if (
                    condition == TextCondition.MATCH ||
                    condition == TextCondition.NOT_MATCH
                    )
                {
                    // When capture is requested, only the first matching term is recorded before
                    // returning true.
                    if (null != groupValues)
                    {
                        foreach (var p in strIncludes)
                        {
                            if (string.Compare(p, value, ignoreCase: !bMatchCase) == 0)
                            {
                                groupValues.Add(p);
                                return true;
                            }
                        }
                    }
                    else if (strIncludes.Any(m => string.Compare(m, value, ignoreCase: !bMatchCase) == 0))
                    {
                        return true;
                    }
                }
                else
                {
                    #region 捕获关键字的情况
                    if (null != groupValues)
                    {
                        foreach (var p in strIncludes)
                        {
                            if (value.IndexOf(p, bMatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase) >= 0)
                            {
                                groupValues.Add(p);
                                return true;
                            }
                        }
                    }
                    #endregion

                    #region 没有捕获关键字的
                    else if (strIncludes.Any(m => value.IndexOf(m, bMatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase) >= 0))
                    {
                        return true;
                    }
                        #endregion
                    }
            }
            #endregion
            
            #region 判断正则表达式匹配情况
            // Regex includes are checked only if no plain term matched. On the first matching
            // pattern, every group value (group 0 being the whole match) is recorded.
            if (reIncludes.Count > 0)
            {
                if (null != groupValues)
                {
                    foreach (var p in reIncludes)
                    {
                        var mm = p.Match(value);
                        if (mm?.Success == true)
                        {
                            var _groupCollection = mm.Groups;
                            if (_groupCollection?.Count > 0)
                            {
                                foreach (Group _g in _groupCollection)
                                {
                                    groupValues.Add(_g.Value);
                                }
                            }
                            else
                            {
                                groupValues.Add(mm.Value);
                            }
                            return true;
                        }
                    }
                }
                else if (reIncludes.Any(m => m.IsMatch(value)))
                {
                    return true;
                }

            }
            #endregion

            // A value that passed all exclusions is accepted when there were no include terms at
            // all, as with NOT_CONTAIN "debug". Otherwise a missed include means rejection.
            if(strIncludes.Count <= 0 && reIncludes.Count <= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 过滤条件中是否带有正向判断条件
        /// </summary>
        public bool IsPositivePredicate
        {
            get
            {
                // Relies on the normalised condition. A NOT_CONTAIN filter is stored as CONTAINS
                // with only exclude terms, so this returns false for it.
                switch (condition)
                {
                    case TextCondition.MATCH:
                    case TextCondition.CONTAINS:
                    case TextCondition.REGEX_MATCH:
                        return (strIncludes?.Count > 0 || reIncludes?.Count > 0);
                    case TextCondition.IS_EMPTY:
                        return true;
                    case TextCondition.IS_NOT_EMPTY:
                        return false;
                    default:
                        return false;
                }
            }
        }

    }

    /// <summary>
    /// Accepts timestamps by time of day only. A start earlier than the end keeps times inside the
    /// span, and otherwise the bounds are swapped and times outside the span are kept.
    /// </summary>
    public class TimeRangeFilter
    {
        public TimeRangeFilter(string StartTime, string EndTime)
        {
            try
            {
                DateTime now = DateTime.Now;
                // Both times must be exact "HH:mm:ss" text. Any parse failure, null included,
                // leaves the filter disabled.
                var dt = DateTime.ParseExact(StartTime, "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                time_range_start = new DateTime(now.Year, now.Month, now.Day, dt.Hour, dt.Minute, dt.Second);
                //
                dt = DateTime.ParseExact(EndTime, "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                time_range_end = new DateTime(now.Year, now.Month, now.Day, dt.Hour, dt.Minute, dt.Second);

                // For example, "08:00:00"–"18:00:00" keeps times from 08:00:00 up to, but not
                // including, 18:00:00.
                if (time_range_start < time_range_end)
                {
                    bWithinTimeRange = true;
                }
                else
                {
                    // For example, "22:00:00"–"06:00:00" is stored as 06:00–22:00 in outside mode,
                    // so times before 06:00 or from 22:00 on pass. Equal times also land here, and
                    // then every time passes.
                    bWithinTimeRange = false;
                    dt = time_range_start;
                    time_range_start = time_range_end;
                    time_range_end = dt;
                }
            }
            catch
            {
                // null means no usable range, and Test then accepts everything.
                bWithinTimeRange = null;
            }
        }

        /// <summary>
        /// 日期判断
        /// </summary>
        /// <param name="t">日期解析</param>
        /// <returns>如果符合指定条件，返回 true；否则，返回 false</returns>
        public bool Test(DateTime t)
        {
            if (bWithinTimeRange == null)
            {
                return true;
            }

            // The stored bounds are moved onto t's own date, so the date taken from DateTime.Now
            // in the constructor has no effect on the result.
            var _time_range_start = new DateTime(t.Year, t.Month, t.Day, time_range_start.Hour, time_range_start.Minute, time_range_start.Second);
            var _time_range_end = new DateTime(t.Year, t.Month, t.Day, time_range_end.Hour, time_range_end.Minute, time_range_end.Second);

            if (bWithinTimeRange == true)
            {/* 只要指定时间范围内的WMI事件 */
                return t >= _time_range_start && t < _time_range_end;
            }
            else
            {/* 只要非指定时间范围的WMI事件 */
                // The complement of the inside test: start is excluded and end is included.
                return t < _time_range_start || t >= _time_range_end;
            }
        }

        /// <summary>
        /// Only the hour, minute and second of these bounds are used by Test.
        /// </summary>
        public DateTime time_range_start { get; set; }
        public DateTime time_range_end { get; set; }
        /// <summary>
        /// true means keep times inside the range, false means keep times outside it, and null
        /// means accept all.
        /// </summary>
        public bool? bWithinTimeRange { get; set; }
    }
}
