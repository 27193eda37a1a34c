/*
 * Three helpers live here: file snapshots that detect changes and copy only changed files, running
 * benchmark statistics that can be merged, and include or exclude name matching.
 * MyFileInfo.GetFileInfo takes a length and UTC write-time snapshot and returns null for a missing
 * file. IsFileChanged and CopyFileIfChanged compare these snapshots, and Assign stores one into an
 * existing instance. BMStat folds values into a count-weighted average with minimum and maximum.
 * NamePatternMatch picks its matching mode once in the constructor, and Test applies that mode to
 * each name.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace DrareVel
{
    /// <summary>
    /// A class to temporarily store file system information.
    /// </summary>
    public class MyFileInfo
    {
        /// <summary>
        /// This default is the same value Assign(null) restores, so a new instance and a reset
        /// instance compare as unchanged when both lengths are 0.
        /// </summary>
        public DateTime LastWriteTimeUtc = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);    
        public long length;

        /// <summary>
        /// Provide file statistics.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static MyFileInfo GetFileInfo(string path)
        {
            FileInfo fi = new FileInfo(path);
            // A missing file gives null, and IsFileChanged and CopyFileIfChanged treat null as "no
            // file".
            if (fi.Exists == false) {
                return null;
            }
            MyFileInfo fiResult = new MyFileInfo() {
                LastWriteTimeUtc = fi.LastWriteTimeUtc,
                length = fi.Length
            };
            
            return fiResult;
        }

        public static bool IsFileChanged(MyFileInfo f1, MyFileInfo f2, bool bIgnoreMilliseconds = false)
        {
            // Null cases come first: two nulls count as unchanged, and a single null counts as
            // changed. Only then are length and write time compared.
            if (f1 == null && f2 == null)
                return false;

            if (f1 != null && f2 == null)
                return true;

            if (f1 == null && f2 != null)
                return true;

            if (f1.length != f2.length)
                return true;

            // Truncating to whole seconds means 12:00:00.400 and 12:00:00.900 count as equal, but
            // 12:00:00.900 and 12:00:01.100 still differ even though they are 200 ms apart.
            if (bIgnoreMilliseconds) {
                // compare date, hour, minute, second only
                DateTime d1 = new DateTime(f1.LastWriteTimeUtc.Year, f1.LastWriteTimeUtc.Month, f1.LastWriteTimeUtc.Day,
                                           f1.LastWriteTimeUtc.Hour, f1.LastWriteTimeUtc.Minute, f1.LastWriteTimeUtc.Second,
                                           DateTimeKind.Utc);
                DateTime d2 = new DateTime(f2.LastWriteTimeUtc.Year, f2.LastWriteTimeUtc.Month, f2.LastWriteTimeUtc.Day,
                                           f2.LastWriteTimeUtc.Hour, f2.LastWriteTimeUtc.Minute, f2.LastWriteTimeUtc.Second,
                                           DateTimeKind.Utc);
                if (d1 != d2)
                    return true;
            } else {
                if (f1.LastWriteTimeUtc != f2.LastWriteTimeUtc)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Passing null resets the instance to the defaults instead of leaving the old values in
        /// place.
        /// </summary>
        public void Assign(MyFileInfo fi) {
            if (fi != null) {
                this.LastWriteTimeUtc = fi.LastWriteTimeUtc;
                this.length = fi.length;
            }
            else {
                this.LastWriteTimeUtc = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                this.length = 0;
            }
        }
        public static bool CopyFileIfChanged(string srcPath, string destPath, bool overwrite)
        {
            MyFileInfo fisrc = GetFileInfo(srcPath);
            if (fisrc == null) {
                throw new MyUserException("Source file does not exist: {0}", srcPath);
            }

            MyFileInfo fidest = GetFileInfo(destPath);
            if (fidest != null) {
                // The skip test needs an exact timestamp match, with no millisecond tolerance. An
                // existing destination that differs is replaced only when overwrite is true.
                if (fisrc.length == fidest.length
                    && fisrc.LastWriteTimeUtc == fidest.LastWriteTimeUtc) {
                    return false;
                }

                if (overwrite == false) {
                    throw new MyUserException("Destination file exists already: {0}", destPath);
                }
            }

            // The copy goes to a ".tmp" sibling first, so the destination is never half-written.
            // Any leftover temp file is overwritten.
            System.IO.File.Copy( srcPath, destPath + ".tmp", true);
            if (fidest != null) {
                // The old destination is deleted first because the two-argument File.Move throws
                // when its target exists.
                System.IO.File.Delete( destPath);
            }
            System.IO.File.Move( destPath + ".tmp", destPath);

            return true;
        }

    }

    /// <summary>
    /// Benchmarking statistics
    /// </summary>
    public class BMStat
    {
        /// <summary>
        /// Empty constructor which sets initial values.
        /// </summary>
        public BMStat() {
            this.total = 0;
            this.average = 0;
            this.minimum = 0;
            this.maximum = 0;
        }

        /// <summary>
        /// Constructor setting key and first value.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="value"></param>
        public BMStat(string code, double value) {
            // The object starts as one sample, so average, minimum and maximum are all the given
            // value.
            this.code = code;
            this.total = 1;
            this.average = value;
            this.minimum = value;
            this.maximum = value;
        }
        /// <summary>
        /// key
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// Total number of updates.
        /// </summary>
        public int total { get; set; }

        /// <summary>
        /// Accessor for average performance measurement.
        /// </summary>
        public double average { get; set; }

        /// <summary>
        /// Accessore for max performance measurement.
        /// </summary>
        public double maximum { get; set; }

        /// <summary>
        /// Accessor for min performance measurement.
        /// </summary>
        public double minimum { get; set; }

        /// <summary>
        /// Reset / clear stats
        /// </summary>
        public void Clear() {
            this.total = 0;
            this.average = 0;
            this.minimum = 0;
            this.maximum = 0;
        }

        /// <summary>
        /// Update stat with new value.
        /// </summary>
        /// <param name="value"></param>
        public void Update(double value, int count = 1) {
            // Here value is the sum over count samples. A count of zero or less is ignored.
            if (count <= 0)
                return;

            // On the first update, every field takes the per-sample value. For example, Update(30,
            // 3) gives total 3 and average, minimum and maximum of 10.
            if (this.total <= 0) {
                this.total = count;

                double v = this.minimum = this.maximum = value / count;
                this.average = v;
                return;
            }

            // The average is weighted by count. Continuing the example, Update(40, 2) gives (10*3
            // + 40) / 5 = 14.
            this.average = (this.average * this.total + value) / (this.total + count);

            // Minimum and maximum track each batch's per-sample mean, not single samples. In the
            // example the batch mean is 20, so maximum becomes 20.
            value = value / count;
            if (value > this.maximum) {
                this.maximum = value;
            }
            if (value < this.minimum) {
                this.minimum = value;
            }

            this.total += count;
        }

        /// <summary>
        /// Merging weights each side's average by its total. When this object is empty, the other's
        /// values are copied as they stand.
        /// </summary>
        public void Update(BMStat stat)
        {
            if (this.total <= 0) {
                this.total = stat.total;
                this.average = stat.average;
                this.minimum = stat.minimum;
                this.maximum = stat.maximum;
                return;
            }

            // For example, merging average 10 over 3 with average 20 over 1 gives (30 + 20) / 4 =
            // 12.5.
            this.average = (this.average * this.total + stat.average * stat.total) / (this.total + stat.total);

            if (stat.maximum > this.maximum) {
                this.maximum = stat.maximum;
            }
            if (stat.minimum < this.minimum) {
                this.minimum = stat.minimum;
            }

            this.total += stat.total;
        }
        
        /// <summary>
        /// String to describe stat.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (this.total <= 0) {
                return string.Format("{0} not available", code);
            }

            // The code is left-aligned in 36 columns. The numbers are 6 wide with group separators
            // and no decimals, so an average of 12.5 is shown rounded.
            return string.Format("{0,-36} {1,6:n0}   (max: {2,6:n0}   min: {3,6:n0}   count: {4,6:n0})",
                code, this.average, this.maximum, this.minimum, this.total);
        }

    }

    /// <summary>
    /// A class to handle inclusive and exclusive name pattern matching 
    /// </summary>
    public class NamePatternMatch
    {
        /// <summary>
        /// The mode is chosen in order. An empty pattern selects NONE, "*" selects ALL, and the
        /// regex flag compiles the pattern as it stands. A pattern with * or ? goes through
        /// Utilities.IsLikeRegEx, and anything else becomes a comma-separated list.
        /// </summary>
        public NamePatternMatch(string pattern, bool bInclude, bool bUseRegEx)
        {
            this.bInclude = bInclude;
            this.option = NamePatternMatchOption.NORMAL;
            patterns = null;

            if (string.IsNullOrEmpty(pattern)) {
                this.option = NamePatternMatchOption.NONE;
                return;
            }

            if (pattern == "*") {
                this.option = NamePatternMatchOption.ALL;
                return;
            }

            if (bUseRegEx) {
                this.regex = new Regex(pattern);
            } else if (pattern.LastIndexOfAny(new char[] { '*', '?' }) >= 0) {
                this.regex = Utilities.IsLikeRegEx(pattern, false, false, false);
            } else {
                // Each list entry is trimmed, so "bin, obj" becomes "bin" and "obj".
                this.patterns = System.Array.ConvertAll<string, string>(pattern.Split(new char[] { ',' }), (p) => { return p.Trim(); }).ToArray();
            }
        }

        /// <summary>
        /// For an exclude matcher the result is inverted, so true always means "keep this name".
        /// For example, a "bin,obj" exclude gives Test("OBJ") false, because list entries compare
        /// case-insensitively.
        /// </summary>
        public bool Test(string value)
        {
            // An empty pattern matches nothing, so include returns false and exclude returns true.
            // A "*" pattern does the opposite.
            if (this.option == NamePatternMatchOption.NONE)
                return bInclude == false;

            if (this.option == NamePatternMatchOption.ALL)
                return bInclude == true;

            bool match;

            match = (regex != null && regex.Match(value).Success);

            if (regex == null) {
                // With neither a regex nor a list set, every value counts as a match before the
                // include or exclude inversion.
                if (patterns == null) {
                    match = true;
                } else {
                    match = patterns.Any((m) => { return string.Compare(m, value, true) == 0; });
                }
            }

            if (bInclude == false) {
                match = (match == false);
            }

            return match;
        }

        public bool bInclude { get; set; }
        public Regex regex { get; set; }
        public string[] patterns { get; set; }
        public NamePatternMatchOption option { get; set; }
    }
}
