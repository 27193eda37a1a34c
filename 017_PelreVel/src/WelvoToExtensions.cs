/*
 * Resolves a machine selection string into a sorted list of machine names, using the database
 * context returned by PelvatraAtlas_COPIA.GetDbContext. It first narrows the candidates by tag and
 * by licensed vendor. It then reads the selection string in one of three ways: a regex marked with
 * a trailing " (Regex)", a list of monitoring groups, or a comma list of names and wildcard masks.
 * Names built from the selection are intersected with the tag or license set when one exists, so
 * both filters must hold. When a tag or license filter finds no machine, the result is empty
 * whatever the selection says.
 */
using QuaroVia;
using JalroRio;
using DrareVel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PelreVel
{
    public static partial class PelvatraAtlasExtensions
    {
        /// <summary>
        /// returns a list of machine names that match the given filter for a licensed node
        /// </summary>
        /// <param name="machines">filter (supports REGEX ... yay!)</param>
        /// <param name="tag">tag to filter the machine names</param>
        /// <param name="licensed">licensed filter options</param>
        /// <returns>list of machine that match the given filter</returns>
        public static List<string> GetMatchingMachineNames(this string machines, string tag = null, string[] licensed = null)
        {
            // machineNames is the result list. machineNamesFromTag stays null unless a tag or
            // licensed filter ran, and later branches test that null to decide whether to query
            // all entities or reuse this set.
            List<string> machineNames = new List<string>();
            List<string> machineNamesFromTag = null;
            bool didTag = false;
            Regex tagRegEx = null;

            // Tag modes: no filter for null, empty or "*"; a pattern when the tag holds * or ? or
            // starts with "regex:" in any case; otherwise an exact match against a tag slot,
            // ignoring case.
            if (string.IsNullOrEmpty(tag) || tag == "*")
            {
                // wildcard or no tag, you moving on
                didTag = false;
            }
            else if (tag.IndexOf('*') >= 0 || tag.IndexOf('?') >= 0 || tag.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
            {
                // regex
                didTag = true;

                // The "regex:" prefix wins over wildcard characters, so "regex: ^db.*" is used as
                // a real regex: Substring(6) gives " ^db.*" and TrimStart leaves "^db.*". An
                // invalid pattern makes the Regex constructor throw here.
                if (!tag.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
                {
                    // text mask
                    tagRegEx = Utilities.IsLikeRegEx(tag);
                }
                else
                {
                    // regex, see if valid
                    tagRegEx = new Regex(tag.Substring(6).TrimStart(' '), RegexOptions.IgnoreCase);
                }
            }
            else
            {
                // exact match
                didTag = true;
            }
                
            if (didTag)
            {
                machineNamesFromTag = new List<string>();

                using (var db = PelvatraAtlas_COPIA.GetDbContext())
                {
                    // The licensed array picks the query. Null or empty takes every entity, and
                    // any "*" entry takes entities with at least one licensed product. Otherwise
                    // an entity needs a licensed product whose Vendor is in the array. The same
                    // three-way choice is repeated in each later query.
                    var machines2 = licensed == null || licensed.Length <= 0 ?
                            db.entitys
                            .Select(m => new { Name = m.name, Tag1 = m.tag_1, Tag2 = m.tag_2, Tag3 = m.tag_3 })
                            .ToList() :
                        licensed.Any(x => x == "*") ?
                            db.entitys.Where(m => m.entitylicensedproducts.Count > 0)
                            .Select(m => new { Name = m.name, Tag1 = m.tag_1, Tag2 = m.tag_2, Tag3 = m.tag_3 })
                            .ToList() :
                        db.entitys.Where(m => m.entitylicensedproducts.Any(l => licensed.Contains(l.Vendor)))
                            .Select(m => new { Name = m.name, Tag1 = m.tag_1, Tag2 = m.tag_2, Tag3 = m.tag_3 })
                            .ToList();

                    // Slots are tried in the order tag_1, tag_2, tag_3, and a later slot is
                    // checked only while no earlier one matched. Empty slots are skipped. Without
                    // tagRegEx the tag must equal a slot, ignoring case.
                    foreach (var machine in machines2)
                    {
                        bool matchFound = false;
                        if (!string.IsNullOrEmpty(machine.Tag1))
                        {
                            if (tagRegEx != null)
                            {
                                matchFound = tagRegEx.IsMatch(machine.Tag1);
                            }
                            else
                            {
                                matchFound = string.Compare(machine.Tag1, tag, true) == 0;
                            }
                        }
                        
                        // Machine have tag_2?
                        if (!matchFound && !string.IsNullOrEmpty(machine.Tag2))
                        {
                            if (tagRegEx != null)
                            {
                                matchFound = tagRegEx.IsMatch(machine.Tag2);
                            }
                            else
                            {
                                matchFound = string.Compare(machine.Tag2, tag, true) == 0;
                            }
                        }
                        
                        // Machine have tag_3?
                        if (!matchFound && !string.IsNullOrEmpty(machine.Tag3))
                        {
                            if (tagRegEx != null)
                            {
                                matchFound = tagRegEx.IsMatch(machine.Tag3);
                            }
                            else
                            {
                                matchFound = string.Compare(machine.Tag3, tag, true) == 0;
                            }
                        }

                        if (matchFound)
                        {
                            machineNamesFromTag.Add(machine.Name);
                        }
                    }
                }

                // An empty tag set means no machine could pass the final intersection, so the
                // empty list returns at once. A selection of exactly "*" needs no further parsing
                // and returns the tag set sorted.
                if (machineNamesFromTag.Count <= 0)
                {
                    // no nodes possible!
                    return machineNames;
                }
                else if (machines == "*")
                {
                    machineNames = machineNamesFromTag;
                    machineNames.Sort();
                    return machineNames;
                }
            }
            else if (licensed != null && licensed.Length > 0)
            {
                // Without a tag, a licensed filter alone fills machineNamesFromTag with the names
                // of licensed entities, using the same vendor rules, so it serves as the candidate
                // set below.
                using (var db = PelvatraAtlas_COPIA.GetDbContext())
                {
                    if (licensed.Any(x => x == "*"))
                    {
                        machineNamesFromTag = db.entitys.Where(m => m.entitylicensedproducts.Count > 0).Select(m => m.name).ToList();
                    }
                    else
                    {
                        machineNamesFromTag = db.entitys.Where(m => m.entitylicensedproducts.Any(l => licensed.Contains(l.Vendor))).Select(m => m.name).ToList();
                    }
                }

                if (machineNamesFromTag.Count <= 0)
                {
                    // no nodes possible!
                    return machineNames;
                }
                else if (machines == "*")
                {
                    machineNames = machineNamesFromTag;
                    machineNames.Sort();
                    return machineNames;
                }
            }

            // needFiltering marks branches whose names may lie outside the candidate set. Literal
            // names and monitoring group members are not drawn from that set, so they are
            // intersected with it at the end.
            var needFiltering = false;

            // A selection ending in " (Regex)" is a single pattern: "^web\d+ (Regex)" gives the
            // pattern "^web\d+", matched ignoring case. Its candidates already come from the tag
            // or licensed set, so needFiltering stays false.
            if (machines.EndsWith(" (Regex)"))
            {
                // ARTIFICIAL UI ADD!
                var realMachine = machines.Substring(0, machines.Length - " (Regex)".Length).Trim();

                Regex regex = new Regex(realMachine, RegexOptions.IgnoreCase);

                using (var db = PelvatraAtlas_COPIA.GetDbContext())
                {
                    var machines2 = machineNamesFromTag == null ?
                        (
                            licensed == null || licensed.Length <= 0 ?
                                db.entitys.Select(m => m.name).ToList() :
                            licensed.Any(x => x == "*") ?
                                db.entitys.Where(m => m.entitylicensedproducts.Count > 0).Select(m => m.name).ToList() :
                                db.entitys.Where(m => m.entitylicensedproducts.Any(l => licensed.Contains(l.Vendor))).Select(m => m.name).ToList()
                         ) :
                        machineNamesFromTag.ToList();
                    machineNames = machines2.Where(m => regex.Match(m)?.Success ?? false).ToList();
                }
            }
            else if (machines.StartsWith("&MG_") || machines.ToUpper().StartsWith("SUPERCONSOLE:"))
            {
                // GOT MonitoringGroup
                List<string> monitoringgroups = new List<string>();               
                List<Regex> regexs = new List<Regex>();

                // The "&MG_" check is case-sensitive while "SUPERCONSOLE:" is not. Each
                // comma-separated mask is trimmed, and masks without * or ? are used as group
                // names as written, so the first one keeps its "&MG_" or "SUPERCONSOLE:" text.
                var masks = machines.Split(',').Select(p => p.Trim()).ToList();
                foreach (var mask in masks)
                {
                    if (mask.IndexOfAny(new char[] { '*', '?' }) >= 0)
                    {
                        // WILDCARD
                        regexs.Add(Utilities.IsLikeRegEx(mask));
                    }
                    else
                    {
                        monitoringgroups.Add(mask);
                    }
                }
                if(regexs.Count > 0)
                {
                    using (var dbContext = PelvatraAtlas_COPIA.GetDbContext())
                    {
                        // Group patterns are matched against every monitoring group name in the
                        // database, not against the tag or licensed set.
                        var machines2 = dbContext.monitoringgroups.Select(m => m.name).ToList();
                        var machines3 = machines2.Where(m => regexs.Any(x => x.Match(m)?.Success ?? false)).ToList();
                        monitoringgroups.AddRange(machines3);
                     }
                }
                // Duplicate group names are dropped with the default case-sensitive comparer, so
                // each group is expanded only once.
                monitoringgroups = monitoringgroups.Distinct().ToList();
                using (var dbContext = PelvatraAtlas_COPIA.GetDbContext())
                {
                    foreach (string monitoringgroupName in monitoringgroups)
                    {
                        bool error; string errorMessage;
                        // Members of each group are appended as returned, so a machine in two
                        // groups appears twice until the Distinct near the end.
                        var machinesInMonitoringGroup = GetNodesOfMonitoringGroup(dbContext, monitoringgroupName, out error, out errorMessage);
                        machineNames.AddRange(machinesInMonitoringGroup);
                    }
                }
                needFiltering = true;
            }
            else
            {
                // MACHINE NAME (CASE SENSITIVE??)
                List<Regex> regexs = new List<Regex>();
                // Masks are trimmed, so "srv1, app*" gives "srv1" and "app*". Masks without * or ?
                // are added as names without checking the database, and an empty selection string
                // yields one empty name.
                var masks = machines.Split(',').Select(p => p.Trim()).ToList();

                foreach (var mask in masks)
                {
                    if (mask.IndexOfAny(new char[] { '*', '?' }) >= 0)
                    {
                        // WILDCARD
                        regexs.Add(Utilities.IsLikeRegEx(mask));
                    }
                    else
                    {
                        machineNames.Add(mask);
                    }
                }

                if(regexs.Count > 0)
                {
                    using (var dbContext = PelvatraAtlas_COPIA.GetDbContext())
                    {
                        // Wildcard masks are matched against the tag or licensed set when it
                        // exists, and otherwise against entities chosen by the licensed rules. A
                        // name matching several masks is still added once, because Any stops at
                        // the first match.
                        var machines2 = machineNamesFromTag == null ?
                            (
                                licensed == null || licensed.Length <= 0 ?
                                    dbContext.entitys.Select(m => m.name).ToList() :
                                licensed.Any(x => x == "*") ?
                                    dbContext.entitys.Where(m => m.entitylicensedproducts.Count > 0).Select(m => m.name).ToList() :
                                    dbContext.entitys.Where(m => m.entitylicensedproducts.Any(l => licensed.Contains(l.Vendor))).Select(m => m.name).ToList()
                            ) :
                            machineNamesFromTag.ToList();
                        machines2 = machines2.Where(m => regexs.Any(x => x.Match(m)?.Success ?? false)).ToList();
                        machineNames.AddRange(machines2);
                    }
                }

                needFiltering = true;
            }

            // REAL FILTERING
            machineNames = machineNames.Distinct().ToList();
            
            // The Distinct above is case-sensitive, but the intersection ignores case, so "SRV1"
            // survives when the tag set holds "srv1". Intersect keeps the spelling from
            // machineNames and also merges names that differ only in case.
            if (needFiltering && machineNamesFromTag != null)
            {
                machineNames = machineNames.Intersect(machineNamesFromTag, StringComparer.OrdinalIgnoreCase).ToList();
            }
            
            // List.Sort with no comparer uses the default string comparer, so the order is
            // culture-aware rather than ordinal.
            machineNames.Sort();
            return machineNames;
        }
    }
}
