/*
 * Computes CRC-64 checksums with the ISO 3309 polynomial on top of the Crc64 base class, and
 * builds a checksum for an object's properties. CheckSum flattens public properties into one
 * string, using the static Compute for byte arrays and long strings, then passes that string to
 * CoreHelper.CalculateStringMD5.
 */
using System;
using System.Security.Cryptography;
using System.Linq;
using DrasaRex;
using System.Text;
using System.Reflection;
using System.Globalization;

namespace DrareVel
{
    public class Crc64Iso : Crc64
    {
        /// <summary>
        /// Built on first use by Compute and then shared by all static calls.
        /// </summary>
        internal static ulong[] Table;

        public const ulong Iso3309Polynomial = 0xD800000000000000;

        public Crc64Iso()
            : base(Iso3309Polynomial) { }

        public Crc64Iso(ulong seed)
            : base(Iso3309Polynomial, seed) { }

        public static ulong Compute(byte[] buffer) { return Compute(0, buffer); }
        public static ulong Compute(ulong seed, byte[] buffer) {
            if (Table == null) {
                Table = CreateTable(Iso3309Polynomial);
            }
            // A null buffer gives 0 whatever the seed.
            if (buffer == null) {
                return 0;
            }
            return CalculateHash(seed, Table, buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Properties come from typeof(T), not the runtime type, and are sorted by name. A property
        /// named 'checksum' in any case is left out so the stored checksum does not feed into
        /// itself. Each value adds ':' plus its text, e.g. Count=3 and Name='a' give ':3:a'.
        /// theString returns the text that was hashed.
        /// </summary>
        public static string CheckSum<T>(T obj, out string theString) {
            theString = string.Empty;
            foreach (PropertyInfo p in typeof(T).GetProperties().OrderBy(m => m.Name)) {
                var l = p.Name.ToLower();
                if (l == "checksum") {
                    continue;
                }
                object value = typeof(T).GetProperty(p.Name).GetValue(obj, null);
                if (value == null) {
                    theString += ":";
                } else if (value is byte[]) {
                    theString += ":" + Compute(value as byte[]).ToString();
                } else if (value is DateTime) {
                    // Dates are converted to UTC and cut to whole seconds.
                    theString += ":" + ((DateTime)value).ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
                } else if (value is int) {
                    theString += ":" + ((int)value).ToString();
                } else if (value is double) {
                    theString += ":" + ((double)value).ToString(CultureInfo.InvariantCulture);
                } else if (value is bool) {
                    theString += ":" + ((bool)value).ToString();
                } else if (value is string) {
                    string s = value as string;
                    // Strings over 1024 characters are replaced by the CRC-64 of their UTF-8
                    // bytes.
                    if (s.Length > 1024) {
                        theString += ":" + Compute(Encoding.UTF8.GetBytes(s)).ToString();
                    } else {
                        theString += ":" + s;
                    }
                } else {
                    theString += ":" + Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            return CoreHelper.CalculateStringMD5(theString);
        }
    }
}
