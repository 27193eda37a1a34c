/*
 * Provides process, string and number extension helpers and two small classes for plural
 * formatting and shard suffixes. A process's parent is found through WMI first, with a
 * performance-counter fallback that maps a PID to its indexed counter instance name. Sharding
 * steps through a UTC range with Advance and collects one suffix per period, newest first. The
 * classes share no state, and none needs calls made in a set order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Management;
using System.Xml.Serialization;

namespace DrareVel {
    #region Extensions

    public static class ProcessExtensions {
        /// <summary>
        /// Counter instances of one executable are named "name", "name#1", "name#2" and so on, so
        /// each candidate's "ID Process" counter is read until one equals the PID; null means no
        /// instance matched.
        /// </summary>
        private static string FindIndexedProcessName(int pid) {
            var processName = Process.GetProcessById(pid).ProcessName;
            var processesByName = Process.GetProcessesByName(processName);
            string processIndexdName = null;

            for (var index = 0; index < processesByName.Length; index++) {
                processIndexdName = index == 0 ? processName : processName + "#" + index;
                using (var processId = new PerformanceCounter("Process", "ID Process", processIndexdName))
                {
                    if ((int)processId.NextValue() == pid)
                        return processIndexdName;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the "Creating Process ID" counter of the instance and resolves it to a live
        /// Process, so this depends on the parent still running.
        /// </summary>
        private static Process FindPidFromIndexedProcessName(string indexedProcessName) {
            using (var parentId = new PerformanceCounter("Process", "Creating Process ID", indexedProcessName))
            {
                return Process.GetProcessById((int)parentId.NextValue());
            }
        }

        /// <summary>
        /// Chains the two counter lookups without catching anything, so any failure reaches the
        /// caller as an exception.
        /// </summary>
        public static Process Parent(this Process process)
        {
            return FindPidFromIndexedProcessName(FindIndexedProcessName(process.Id));
        }
        /// <summary>
        /// Tries WMI, then performance counters; err keeps the WMI error message even when the
        /// counter fallback then returns a value, so a non-null result with a non-empty err is
        /// possible.
        /// </summary>
        public static int? ParentId(this Process process, out string err)
        {
            err = string.Empty;
            try
            {
                string queryString = string.Format("SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = {0}", process.Id);
                
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", queryString))
                using (ManagementObjectCollection results = searcher.Get())
                using (ManagementObjectCollection.ManagementObjectEnumerator r = results.GetEnumerator())
                {
                    r.MoveNext();

                    // WMI reports ParentProcessId as uint32, so the boxed value has to be unboxed
                    // as uint before it can be converted to int.
                    return (int)(uint)r.Current["ParentProcessId"];
                }
            }
            catch(Exception ex)
            {
                err = ex.ExceptionSimpleToString();
            }

            try
            {
                var pid = process.Id;
                var indexedProcessName = FindIndexedProcessName(pid);

                // An empty instance name here is treated as failure, and null is returned with an
                // explanatory err.
                if (string.IsNullOrEmpty(indexedProcessName))
                {
                    err = string.Format("Not found process Id ({0}) in counters", pid);
                    return null;
                }


                using (var parentId = new PerformanceCounter("Process", "Creating Process ID", indexedProcessName))
                {
                    // NextValue returns a float, which the cast truncates to the integer PID.
                    return (int)parentId.NextValue();
                }
            }
            catch(Exception ex)
            {
                err = ex.ExceptionSimpleToString();
            }

            return null;
        }

    }

    public static class TagExtensions
    {
        /// <summary>
        /// Trims, then collapses each run of two or more spaces (tabs are not matched) to one; "  a
        /// b " becomes "a b", and null, empty or all-space input returns null.
        /// </summary>
        public static string StripExtraSpace(this string tag) {
            Regex rx = new Regex(@"[ ]{2,}", RegexOptions.None);
            if (!String.IsNullOrEmpty(tag)) {
                string tagRegex = rx.Replace(tag.Trim(), " ");
                if (String.IsNullOrEmpty(tagRegex))
                    return null;
                else
                    return tagRegex;
            }
            return null;
        }
    }

    public static class FolderExtensions
    {
        /// <summary>
        /// Treats null, empty, or "_Default" in any letter case as the default folder.
        /// </summary>
        public static bool IsEmptyFolderPath(this string group)
        {
            return ( String.IsNullOrEmpty(group) || String.Compare(group, "_Default", true)==0 );
        }
    }

    public static class ScaleExensions
    {
        /// <summary>
        /// Codes 1–6 multiply by 10^n, 7–12 divide by 10^(n-6), and 13 divides by 10^9; 2.5 with
        /// scale 8 gives 0.025. Code 0 never changes the value, but an unknown code or a missing
        /// scale multiplies by 100 when bSLA is set.
        /// </summary>
        public static double ScaleValue(this double value, int? scale, bool bSLA = false)
        {
            double val = value;

            if (scale.HasValue)
            {
                switch (Convert.ToInt32(scale))
                {
                    case 0:
                        break;
                    case 1:
                        val = value * 10;
                        break;
                    case 2:
                        val = value * 100;
                        break;
                    case 3:
                        val = value * 1000;
                        break;
                    case 4:
                        val = value * 10000;
                        break;
                    case 5:
                        val = value * 100000;
                        break;
                    case 6:
                        val = value * 1000000;
                        break;
                    case 7:
                        val = value / 10;
                        break;
                    case 8:
                        val = value / 100;
                        break;
                    case 9:
                        val = value / 1000;
                        break;
                    case 10:
                        val = value / 10000;
                        break;
                    case 11:
                        val = value / 100000;
                        break;
                    case 12:
                        val = value / 1000000;
                        break;
                    case 13:
                        val = value / 1000000000;
                        break;
                    default:
                        if (bSLA)
                            val = value * 100;
                        break;
                }
            }
            else if(bSLA)
            {
                val = value * 100;
            }

            return val;
        }
    }

    #endregion

    #region PluralFormatter 
    public class PluralFormatter : ICustomFormatter, IFormatProvider
    {
        /// <summary>
        /// With a format such as "P:items:item", forms[1] is used unless the argument prints as
        /// "1", which picks forms[2]; 3 gives "3 items" and 1 gives "1 item", and a missing form
        /// leaves a trailing space.
        /// </summary>
        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg != null)
            {
                string[] forms = (format ?? string.Empty).Split(':');
                if (forms[0] == "P")
                    return string.Format("{0} {1}", arg, forms.Length > ((arg.ToString() == "1") ? 2 : 1) ? forms[((arg.ToString() == "1") ? 2 : 1)] : "");
            }
            // Any format other than "P" goes to the argument's own IFormattable.ToString, or to
            // ToString, or to an empty string for null.
            return arg is IFormattable ? ((IFormattable)arg).ToString(format, null) : (arg != null ? arg.ToString() : string.Empty);
        }

        /// <summary>
        /// Returning itself for ICustomFormatter is what lets string.Format(new PluralFormatter(),
        /// "{0:P:items:item}", n) reach Format.
        /// </summary>
        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
                return this;
            return null;
        }
    }
    #endregion

    #region Sharding_shift_switch
    public class Sharding
    {
        /// <summary>
        /// Suffixes are only produced when sharding is positive.
        /// </summary>
        public DS_SHARDING sharding_unit { get; set; } = DS_SHARDING.SHARDING_DAY;
        public int sharding { get; set; }

        /// <summary>
        /// Moves to the start of the next period rather than adding one unit: 10:35 by hour gives
        /// 11:00, by day the next midnight, and by month 1 January of the next year when starting
        /// in December.
        /// </summary>
        public DateTime Advance(DateTime dt)
        {
            DateTime res;
            switch (sharding_unit)
            {
                case DS_SHARDING.SHARDING_HOUR: // increase by an hour at a time
                    res = dt.AddHours(1);
                    res = new DateTime(res.Year, res.Month, res.Day, res.Hour, 0, 0);
                    break;
                case DS_SHARDING.SHARDING_MONTH:
                    int year = dt.Year;
                    int month = dt.Month;
                    if (month == 12)
                    {
                        year += 1;
                        month = 1;
                    }
                    else
                    {
                        month += 1;
                    }
                    res = new DateTime(year, month, 1, 0, 0, 0);
                    break;
                case DS_SHARDING.SHARDING_YEAR:
                    int year_ = dt.Year;
                    year_ += 1;
                    res = new DateTime(year_, 1, 1, 0, 0, 0);
                    break;
                default: // default is DS_SHARDING.SHARDING_DAY:
                    res = dt.AddDays(1);
                    res = new DateTime(res.Year, res.Month, res.Day, 0, 0, 0);
                    break;
            }
            // The DateTime constructors above give an Unspecified kind, so the input's Kind is put
            // back to keep UTC values UTC.
            return DateTime.SpecifyKind(res, dt.Kind);
        }
        
        /// <summary>
        /// The first step uses startTimeUtc as it is and later steps use period starts up to
        /// endTimeUtc exclusive; by day, 1 Mar 10:00 to 3 Mar 05:00 visits 1, 2 and 3 Mar. An empty
        /// list results when start is not before end.
        /// </summary>
        public List<string> GetShardingSufix(DateTime startTimeUtc, DateTime endTimeUtc)
        {
            List<string> ret = new List<string>();
            // This needs to traverse backwards
            if (sharding > 0)
                for (DateTime currentDate = startTimeUtc;
                    currentDate < endTimeUtc;
                    currentDate = Advance(currentDate))
                    ret.Add(DrareVel.Utilities.GetShardingSufix(currentDate, sharding, sharding_unit));
            ret.Reverse();
            return ret;
        }
    }
    #endregion
}
