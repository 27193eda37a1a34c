/*
 * Describes one performance counter reading and builds its display instance and counter path, with
 * PerfHelper supplying the string rules. The counterInstance property wraps the instance in the
 * algorithm name and delta. counterPath passes that text with the object and counter names to
 * Utilities.ComposeCounterPath.
 */
using DrareVel;

namespace TellaVo
{
    public class PerfValue
    {
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public string perf_instance { get; set; }
        public double? metric { get; set; }
        public double? minval { get; set; }
        public double? maxval { get; set; }
        public string origin_perf_instance { get; set; }
        public string delta { get; set; }
        public int algorithm { get; set; }

        public bool isFormula
        {
            get
            {
                // The comparison is exact and case-sensitive, so only the literal "Formula" marks
                // a formula value.
                return this.perf_object == "Formula";
            }
        }

        public string counterInstance
        {
            get
            {
                return PerfHelper.GetNativeInstance(this.perf_instance, this.algorithm, this.delta);
            }
        }

        public string counterPath
        {
            get
            {
                return Utilities.ComposeCounterPath(null, this.perf_object, this.perf_counter, this.counterInstance);
            }
        }
    }

    public static class PerfHelper
    {
        /// <summary>
        /// The algorithm codes are 1-based: 1 is Average, 2 Maximum, 3 Minimum, 4 Sum and 5 All.
        /// Any other value gives an empty string.
        /// </summary>
        public static string GetAlgorithmString(int algorithm)
        {
            string[] s = new string[] { "Average", "Maximum", "Minimum", "Sum", "All" };
            if ((algorithm < 1) || (algorithm > s.Length))
            {
                return string.Empty;
            }
            return s[algorithm - 1];
        }

        /// <summary>
        /// With no instance, the delta alone is returned, or null if it is also empty. Otherwise
        /// the delta is appended in parentheses and the result is wrapped in the algorithm name.
        /// For example, "_Total" with algorithm 2 and delta "5m" gives Maximum(_Total (5m)). An
        /// unknown algorithm leaves the text unwrapped.
        /// </summary>
        public static string GetNativeInstance(string perf_instance, int algorithm, string delta)
        {
            string ret = null;
            if (string.IsNullOrEmpty(perf_instance))
            {
                if (!string.IsNullOrEmpty(delta))
                {
                    return delta;
                }
                return null;
            }
            string a = PerfHelper.GetAlgorithmString(algorithm);
            ret = perf_instance;
            if (!string.IsNullOrEmpty(delta))
            {
                ret += " (" + delta + ")";
            }
            if (string.IsNullOrEmpty(a))
            {
                return ret;
            }
            return string.Format("{0}({1})", a, ret);
        }

        /// <summary>
        /// REGEXPR wrapping is applied before the Exclude prefix. For example, instance "sql.*"
        /// with regexp on and include off gives Exclude REGEXPR(sql.*). An empty instance gives an
        /// empty string regardless of the flags.
        /// </summary>
        public static string ComposeCounterInstance(bool perf_instance_include, string perf_instance, bool instance_use_regexp)
        {
            if (string.IsNullOrEmpty(perf_instance))
            {
                return string.Empty;
            }
            string _string = (instance_use_regexp) ? string.Format("REGEXPR({0})", perf_instance) : perf_instance;
            if (!perf_instance_include)
            {
                _string = "Exclude " + _string;
            }
            return _string;
        }
    }
}
