using System;

namespace DrareVel
{
    public static class StringExpandExtensions
    {
        /// <summary>
        /// Expands the %VARIABLES% of a text; expanded tells whether any of them was replaced.
        /// </summary>
        public static string ExpandString(this string s, out bool expanded)
        {
            expanded = false;
            if (String.IsNullOrEmpty(s))
                return s;
            string result = Environment.ExpandEnvironmentVariables(s);
            expanded = result != s;
            return result;
        }
    }
}
