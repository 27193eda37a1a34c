using System;

namespace DrareVel
{
    public static class StringCaseExtensions
    {
        // Both null or empty count as equal; otherwise an ordinal comparison, case-sensitive or not.
        public static bool IsEqualWithNullOrEmpty(this string s, string other, bool bCaseSensitive)
        {
            if (String.IsNullOrEmpty(s))
                return String.IsNullOrEmpty(other);
            return String.Equals(s, other, bCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }
    }
}
