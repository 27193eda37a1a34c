/*
 * Extension methods that read a value by key from a string dictionary, by XPath from an XML node,
 * or by index from a string array, and convert it to string, int, bool, double or Guid. Every
 * method wraps its lookup and parse in a catch-all that returns null. So a missing key,
 * out-of-range index, null source or unparsable text all come back as null, and callers cannot
 * tell an absent value from a malformed one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace TellaVo
{
    public static class DictEx
    {
        public static string GetStringValue(this Dictionary<string, string> dictVal, string name)
        {
            try
            {
                string result = dictVal[name];
                // The literal text "null", in any letter case, counts as no value, so "NULL" and
                // "Null" both return null.
                if (result?.ToLower() == "null")
                {
                    return null;
                }
                return result;
            }
            catch { return null; }
        }

        public static int? GetIntValue(this Dictionary<string, string> dictVal, string name)
        {
            try
            {
                return int.Parse(dictVal[name]);
            }
            catch { return null; }
        }

        public static Guid? GetGuidValue(this Dictionary<string, string> dictVal, string name)
        {
            try
            {
                return Guid.Parse(dictVal[name]);
            }
            catch { return null; }
        }

        public static string GetStringValue(this XmlNode xml, string name)
        {
            try
            {
                // The name is evaluated as an XPath expression relative to this node; no match
                // gives null through the null-conditional operator.
                return xml.SelectSingleNode(name)?.InnerText;
            }
            catch { return null; }
        }

        public static int? GetIntValue(this XmlNode xml, string name)
        {
            try
            {
                // Without a null-conditional here, a missing node throws NullReferenceException,
                // which the catch turns into null, the same result as unparsable text.
                return int.Parse(xml.SelectSingleNode(name).InnerText);
            }
            catch { return null; }
        }

        public static string GetStringValue(this string[] values, int index)
        {
            try
            {
                string result = values[index];
                // Empty strings count as absent here, unlike the dictionary overload, which maps
                // only the text "null" to null.
                if (string.IsNullOrEmpty(result))
                {
                    return null;
                }
                return result;
            }
            catch { return null; }
        }

        public static bool? GetBoolValue(this string[] values, int index)
        {
            try
            {
                string str = values[index];
                // "1" and "0" are checked first because bool.Parse accepts only true/false text;
                // for example "yes" throws and returns null.
                if (str == "1")
                {
                    return true;
                }
                if (str == "0")
                {
                    return false;
                }
                return bool.Parse(str);
            }
            catch { return null; }
        }

        public static int? GetIntValue(this string[] values, int index, int? nullIfSmaller = null)
        {
            try
            {
                int result = int.Parse(values[index]);
                // Only strictly smaller values are dropped: with nullIfSmaller 0, "-1" gives null
                // while "0" gives 0.
                return nullIfSmaller != null && result < nullIfSmaller.Value ? (int?)null : result;
            }
            catch { return null; }
        }

        public static double? GetDoubleValue(this string[] values, int index)
        {
            try
            {
                // Invariant culture makes "3.5" parse with a dot as the decimal separator whatever
                // the machine locale.
                return double.Parse(values[index], CultureInfo.InvariantCulture);
            }
            catch { return null; }
        }

        public static Guid? GetGuidValue(this string[] values, int index)
        {
            try
            {
                return Guid.Parse(values[index]);
            }
            catch { return null; }
        }
    }
}
