using System;

namespace DrareVel
{
    public static partial class Utilities
    {
        // True when a setting holds no value: empty, blanks only, or the placeholder text (such as "{default}") a UI puts there
        public static bool IsEmptyString(this string value, string placeholder)
        {
            return string.IsNullOrWhiteSpace(value) || string.Compare(value.Trim(), placeholder, true) == 0;
        }
    }
}
