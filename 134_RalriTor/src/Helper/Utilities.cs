/*
 * Two helpers. One discards all pending Entity Framework changes on a context without touching the
 * database. The other builds an MD5 fingerprint from an object's public property values plus
 * optional child checksums.
 */
using DrareVel;
using RalriTor.MSSQL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Objects;
using System.Timers;
using System.Net.NetworkInformation;
using System.Data.Entity.Infrastructure.Interception;
using System.Dynamic;
using DrasaRex;

namespace RalriTor.Helper {
    public static class Utilities {
        /// <summary>
        /// Modified entries get their original values back and become Unchanged, added entries are
        /// detached so they leave the tracker, and deleted entries return to Unchanged. Other
        /// states are left as they are.
        /// </summary>
        public static void ResetContext(this DbContext context) {
            foreach (var dbEntityEntry in context.ChangeTracker.Entries()) {
                switch (dbEntityEntry.State) {
                    case System.Data.Entity.EntityState.Modified:
                        dbEntityEntry.CurrentValues.SetValues(dbEntityEntry.OriginalValues);
                        dbEntityEntry.State = System.Data.Entity.EntityState.Unchanged;
                        break;

                    case System.Data.Entity.EntityState.Added:
                        dbEntityEntry.State = System.Data.Entity.EntityState.Detached;
                        break;

                    case System.Data.Entity.EntityState.Deleted:
                        dbEntityEntry.State = System.Data.Entity.EntityState.Unchanged;
                        break;
                }
            }
        }

        public static string calculateCheckSum<T>( T obj, List<String> childCheckSums = null ) {
            var cksum = string.Empty;

            // Properties are ordered by name so the token order is stable, and the four listed
            // names are skipped case-insensitively. Each kept property appends a ":"-prefixed
            // token, and null appends a bare ":". Values of types not listed below, such as long,
            // decimal or Guid, append nothing at all, not even the separator.
            foreach (var p in typeof(T).GetProperties().OrderBy(m => m.Name)) {
                var name = p.Name.ToLower();
                if (name == "uuid" || name == "record_header" || name == "record_lock" || name == "rowversion")
                    continue;

                var value = typeof(T).GetProperty(p.Name).GetValue(obj, null);
                if (value == null)
                    cksum += ":";
                else if (value is byte[])
                    cksum += ":" + Crc64Iso.Compute(value as byte[]).ToString();
                else if (value is DateTime) {
                    // Formatting to whole seconds means sub-second changes do not alter the
                    // checksum.
                    cksum += ":" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
                } else if (value is int) {
                    cksum += ":" + ((int)value).ToString();
                } else if (value is double) {
                    cksum += ":" + ((double)value).ToString();
                } else if (value is bool) {
                    cksum += ":" + ((bool)value).ToString();
                } else if (value is string) {
                    var s = value as string;
                    // Strings over 1024 characters contribute their CRC64 of the UTF-8 bytes
                    // instead of the text. A 2000-character string thus adds ":" plus a number.
                    if (s.Length > 1024) {
                        cksum += ":" + Crc64Iso.Compute(System.Text.Encoding.UTF8.GetBytes(s)).ToString();
                    } else {
                        cksum += ":" + s;
                    }
                }
            }

            if (childCheckSums != null) {
                // Sorting makes the result independent of child order; note that it reorders the
                // caller's list in place.
                childCheckSums.Sort();
                foreach (var s in childCheckSums) {
                    cksum += ":" + s;
                }
            }

			return DrasaRex.CoreHelper.CalculateStringMD5(cksum);
        }
    }
}
