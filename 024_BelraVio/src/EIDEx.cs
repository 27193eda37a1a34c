/*
 * Expands event-ID keys in a filter string into the lists of IDs they stand for. In ID-filter mode
 * the string is split into tokens and each token is looked up whole. Otherwise each key is
 * replaced wherever it appears as a substring. Null or empty maps leave the filter unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraVio
{
    public static class EIDEx
    {
        public static string ReplaceEIDs(this string filter, Dictionary<string, string[]> EIDs, bool bIdFilter)
        {
            if (bIdFilter)
            {
                List<string> idList = new List<string>();
                // Each token is expanded on its own. For example, with EIDs {"X": ["1","2"]} and
                // tokens X, -X and 5, the result is "1,2,-(1,2),5". Unknown tokens pass through as
                // they are.
                foreach (string filterId in DrareVel.IdFilter.Split(filter))
                {
                    if (filterId.StartsWith("-") && EIDs?.ContainsKey(filterId.Substring(1)) == true)
                        idList.Add("-(" + string.Join(",", EIDs[filterId.Substring(1)]) + ")");
                    else if (EIDs?.ContainsKey(filterId) == true)
                        idList.AddRange(EIDs[filterId]);
                    else
                        idList.Add(filterId);
                }
                filter = string.Join(",", idList);
            }
            else if (EIDs?.Count > 0)
            {
                var keys = EIDs.Keys.ToList();
                // Keys are sorted longest first, so a long key is replaced before any shorter key
                // found inside it. With keys "AB" and "A", "AB" is expanded whole and is not split
                // into "A" plus a stray "B".
                keys.Sort((m1, m2) =>
                {
                    if (m1.Length > m2.Length) return -1;
                    else if (m1.Length < m2.Length) return 1;
                    return 0;
                });

                foreach (var key in keys)
                {
                    if (filter.Contains(key))
                    {
                        filter = filter.Replace(key, string.Join(",", EIDs[key]));
                    }
                }
            }
            return filter;
        }
    }
}
