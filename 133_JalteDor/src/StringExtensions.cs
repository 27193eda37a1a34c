/*
 * Adds a substring test that checks one string against several candidates at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalteDor
{
    public static class StringExtensions
    {
        public static bool ContainsAny(this string s, List<string> substrings, bool bIgnoreCase = false)
        {
            if (string.IsNullOrEmpty(s) || substrings == null) return false;

            // An empty candidate matches any non-empty string, since IndexOf returns zero for it.
            return substrings.Any(substring =>
                s.IndexOf(substring, bIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0);
        }
    }
}
