/*
 * Converts network group rows into their transfer model and turns a monitoring group's filter
 * fields into a LinqKit predicate over entities. GetNetworkGroup copies the header and settings
 * fields, adds the preferred engines in rank order through GetPrefereEngineList, and adds extended
 * properties unless a simple copy is asked for. The node-list helpers split a group's stored
 * include and exclude strings into trimmed names. GetDynamicPredicate ANDs together one clause per
 * filled-in filter field and ORs the comma-separated values inside a field, so an entity must
 * satisfy every active field but only one value within each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LinqKit;
using QuaroVia.Models;
using NorviRa;

namespace PelreVel
{
    public static partial class PelvatraAtlasExtensions
    {

        /// <summary>
        /// Returns the engine names sorted by ascending rank. When the collection is absent it
        /// returns null rather than an empty list, so callers must handle null.
        /// </summary>
        public static List<string> GetPrefereEngineList(this NetworkGroupTable b)
        {
            var items = b.networkgrouppreferredengines;
            if (items == null)
                return null;

            return items.OrderBy(m => m.rank).Select(m => m.engine).ToList();
        }

        /// <summary>
        /// Builds the transfer model from a network group row. Passing bSimple as true leaves out
        /// the extended properties. record_header must be non-null because its fields are read
        /// directly.
        /// </summary>
        public static OmegaCMDBXNetworkGroup GetNetworkGroup(this NetworkGroupTable x, bool bSimple)
        {
            OmegaCMDBXNetworkGroup b = new OmegaCMDBXNetworkGroup
            {
                uuid = x.uuid,
                create_domain = x.record_header.create_domain,
                create_user = x.record_header.create_user,
                create_time_utc = x.record_header.create_time_utc,
                modify_time_utc = x.record_header.modify_time_utc,
                name = x.name,
                description = x.description,
                location = x.location,
                contact = x.contact,
                vmware = x.vmware,
                xenserver = x.xenserver,
                hyperv = x.hyperv,
                azure = x.azure,
                snmp = x.snmp,
            };

            // preferred_engines stays unset when the row has no engine collection.
            if (x.networkgrouppreferredengines != null)
            {
                b.preferred_engines = GetPrefereEngineList(x);
            }

            if (!bSimple && x.networkgroupextendedpropertys != null)
            {
                // The list is created only if the new object has none, so properties are appended
                // to whatever it already holds.
                if (b.ExtendedPropertyList == null)
                {
                    b.ExtendedPropertyList = new List<OmegaCMDBXExtendedProp>();
                }
                foreach (var p in x.networkgroupextendedpropertys)
                {

                    // Each stored property is copied field by field into a new transfer object, in
                    // the order the row's collection yields them.
                    OmegaCMDBXExtendedProp ep = new OmegaCMDBXExtendedProp { Vendor = p.Vendor, Key = p.Key, Value = p.Value };
                    b.ExtendedPropertyList.Add(ep);
                }
            }

            return b;
        }
        
        /// <summary>
        /// Splits include_nodes_string on commas only, drops empty pieces and trims each name, and
        /// an empty or null string yields null. Example: 'a, b,,c ' gives [a, b, c].
        /// </summary>
        public static List<string> GetIncludeNodes(this MonitoringGroupTable mgroup)
        {
            if (string.IsNullOrEmpty(mgroup.include_nodes_string))
                return null;
            return Array.ConvertAll(mgroup.include_nodes_string.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), p => p.Trim()).ToList();
        }
        
        /// <summary>
        /// Unlike the include list, semicolons also separate names here, so 'a;b, c' gives [a, b,
        /// c].
        /// </summary>
        public static List<string> GetExcludeNodes(this MonitoringGroupTable mgroup)
        {
            if (string.IsNullOrEmpty(mgroup.exclude_nodes_string))
                return null;
            return Array.ConvertAll(mgroup.exclude_nodes_string.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries), p => p.Trim()).ToList();
        }

        /// <summary>
        /// A group counts as SQL-driven whenever sql_query holds any text, whatever its other
        /// fields say.
        /// </summary>
        public static bool UseSqlQuery(this MonitoringGroupTable mgroup)
        {
            return !string.IsNullOrEmpty(mgroup.sql_query);
        }

        /// <summary>
        /// Starts from an always-true predicate and adds one AND clause per active filter field. An
        /// empty field or the '*' wildcard leaves that field unfiltered. The result is an
        /// expression built by LinqKit, so the query must apply it through AsExpandable for the
        /// combined OR chains to translate.
        /// </summary>
        public static ExpressionStarter<EntityTable> GetDynamicPredicate(OmegaCMDBXMonitoringGroup mgroup)
        {
            var predicate = PredicateBuilder.New<EntityTable>(true);
            if (!string.IsNullOrEmpty(mgroup.toolset))
            {
                // For toolset, '*' means the entity must have at least one licensed product,
                // whereas in the other fields '*' removes the filter.
                if (mgroup.toolset == "*")
                {
                    predicate = predicate.And(e => e.entitylicensedproducts.Any());
                }
                else
                {
                    var topset_list = Array.ConvertAll(mgroup.toolset.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), p => p.Trim()).ToList();
                    if (topset_list.Count > 0)
                    {
                        // The first Or applied to a fresh ExpressionStarter replaces its true
                        // default, so p2 becomes exactly the OR of the listed vendors. Example:
                        // 'A, B' requires a licensed product whose Vendor is A or B.
                        var p2 = PredicateBuilder.New<EntityTable>(true);
                        foreach (var product in topset_list)
                        {
                            // Each foreach iteration has its own product variable, so every lambda
                            // keeps its own vendor value.
                            p2 = p2.Or(e => e.entitylicensedproducts.Any(m => m.Vendor == product));
                        }
                        predicate = predicate.And(p2);
                    }
                }
            }
            if (!string.IsNullOrEmpty(mgroup.node_type) && mgroup.node_type != "*")
            {
                List<string> node_type_list = Array.ConvertAll(mgroup.node_type.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), p => p.Trim()).ToList();
                var p2 = PredicateBuilder.New<EntityTable>(true);
                foreach (var node_type in node_type_list)
                {
                    // Each recognised label maps to an entity_type plus an optional subtype or
                    // flag test. A label with no matching case adds nothing to p2.
                    switch (node_type)
                    {
                        case "Domain Controller":
                            p2 = p2.Or(e => e.entity_type == "windows" && e.bDomainController == true);
                            break;
                        case "Windows Machine":
                            p2 = p2.Or(e => e.entity_type == "windows" );
                            break;
                        case "Windows Server":
                            // Servers are windows entities whose bWS is false or null, while
                            // workstations below need bWS to be true.
                            p2 = p2.Or(e => e.entity_type == "windows" && e.bWS != true);
                            break;
                        case "Windows Workstation":
                            p2 = p2.Or(e => e.entity_type == "windows" && e.bWS == true);
                            break;
                        case "Linux":
                        case "AIX":
                        case "HP-UX":
                        case "Sun Solaris":
                            // The four unix labels share one clause that also requires the label
                            // text inside the OS field. For example, 'AIX' matches an OS value
                            // containing 'AIX'.
                            p2 = p2.Or(e => e.entity_type == "unix" && e.OS.Contains(node_type));
                            break;
                        case "IP Address":
                            p2 = p2.Or(e => e.entity_type == "ip");
                            break;
                        case "iSeries Server":
                            p2 = p2.Or(e => e.entity_type == "as400");
                            break;
                        case "Xen Server":
                            p2 = p2.Or(e => e.entity_type == "xenserver");
                            break;
                        case "Windows Cluster Node":
                            p2 = p2.Or(e => e.entity_type == "windows" && string.IsNullOrEmpty(e.cluster)==false);
                            break;
                        case "Windows Cluster Group":
                            p2 = p2.Or(e => e.entity_type == "windows_cluster" && e.entity_subtype == "cluster group");
                            break;
                        case "Windows Cluster Interface":
                            p2 = p2.Or(e => e.entity_type == "windows_cluster" && e.entity_subtype == "cluster interface");
                            break;
                        case "Windows Cluster Network":
                            p2 = p2.Or(e => e.entity_type == "windows_cluster" && e.entity_subtype == "cluster network");
                            break;
                        case "Windows Cluster Resource":
                            p2 = p2.Or(e => e.entity_type == "windows_cluster" && e.entity_subtype == "cluster resource");
                            break;
                        case "Printer Queue":
                            p2 = p2.Or(e => e.entity_type == "printer_queue");
                            break;
                        case "VMware ESX Host":
                            p2 = p2.Or(e => e.entity_type == "vmware" && e.entity_subtype == "esx");
                            break;
                        case "VMware Datacenter":
                            p2 = p2.Or(e => e.entity_type == "vmware" && e.entity_subtype == "vm_datacenter");
                            break;
                        case "VMware Cluster":
                            p2 = p2.Or(e => e.entity_type == "vmware" && e.entity_subtype == "vm_cluster");
                            break;
                        case "VMware Resource Pool":
                            p2 = p2.Or(e => e.entity_type == "vmware" && e.entity_subtype == "vm_rspl");
                            break;
                        case "URL Object":
                            p2 = p2.Or(e => e.entity_type == "internet_object" && e.entity_subtype == "url");
                            break;
                        case "Mail Object":
                            p2 = p2.Or(e => e.entity_type == "internet_object" && e.entity_subtype == "mail");
                            break;
                        case "FTP Object":
                            p2 = p2.Or(e => e.entity_type == "internet_object" && e.entity_subtype == "ftp");
                            break;
                        case "Microsoft 365 Service Unit":
                            p2 = p2.Or(e => e.entity_type == "office365");
                            break;
                        case "Azure SQL Managed Instance":
                            p2 = p2.Or(e => e.entity_type == "sqlmi");
                            break;
                        case "Link Object":
                            p2 = p2.Or(e => e.entity_type == "link");
                            break;
                        case "Enterprise Application Object":
                            p2 = p2.Or(e => e.entity_type == "eap");
                            break;
                        case "Generic Object":
                            p2 = p2.Or(e => e.entity_type == "generic");
                            break;
                    }
                }
                predicate = predicate.And(p2);
            }
            if (!string.IsNullOrEmpty(mgroup.location) && mgroup.location != "*")
            {
                var locations=Array.ConvertAll(mgroup.location.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), p => p.Trim()).ToList();
                if (locations.Count>0)
                {
                    // The whole list is captured, so the query keeps entities whose location
                    // equals any listed value exactly. For example, 'North, South' becomes [North,
                    // South].
                    predicate = predicate.And(e => locations.Contains(e.location));
                }
            }
            if (!string.IsNullOrEmpty(mgroup.contact) && mgroup.contact != "*")
            {
                var contacts = Array.ConvertAll(mgroup.contact.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), p => p.Trim()).ToList();
                if (contacts.Count > 0)
                {
                    predicate = predicate.And(e => contacts.Contains(e.contact));
                }
            }
            if (!string.IsNullOrEmpty(mgroup.tag) && mgroup.tag != "*")
            {
                var tags = Array.ConvertAll(mgroup.tag.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), p => p.Trim()).ToList();
                if (tags.Count > 0)
                {
                    // An entity matches if any listed tag appears in any of its three tag columns.
                    predicate = predicate.And(e => tags.Contains(e.tag_1) || tags.Contains(e.tag_2) || tags.Contains(e.tag_3));
                }
            }
            if (!string.IsNullOrEmpty(mgroup.application) && mgroup.application != "*")
            {
                var al = Array.ConvertAll(mgroup.application.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), p => p.Trim()).ToList();

                if (al.Count > 0)
                {
                    var p2 = PredicateBuilder.New<EntityTable>(true);
                    foreach (var application in al)
                    {
                        // As with toolset, each application name adds an OR branch that tests the
                        // entity's related application rows by name.
                        p2 = p2.Or(e => e.entityapplications.Any(m => m.name == application));
                    }
                    predicate = predicate.And(p2);
                }
            }
            if (!string.IsNullOrEmpty(mgroup.role) && mgroup.role != "*")
            {
                var al = Array.ConvertAll(mgroup.role.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), p => p.Trim()).ToList();

                if (al.Count > 0)
                {
                    var p2 = PredicateBuilder.New<EntityTable>(true);
                    foreach (var role in al)
                    {
                        p2 = p2.Or(e => e.entityroles.Any(m => m.name == role));
                    }
                    predicate = predicate.And(p2);
                }
            }
            // A tier of 0 or below disables the tier filter. monitor_level, by contrast, filters
            // for any value of 0 or more, so only a negative value turns that filter off.
            if (mgroup.tier > 0)
            {
                predicate = predicate.And(e => e.tier == mgroup.tier);
            }
            if (mgroup.monitor_level>=0)
            {
                predicate = predicate.And(e => e.monitor_level == mgroup.monitor_level);
            }
            if (mgroup.exclude_ignored)
            {
                predicate = predicate.And(e => e.ignore_flag == false);
            }
            if (mgroup.critical_only)
            {
                predicate = predicate.And(e => e.critical_flag == true);
            }
            // Each installed value from 0 to 3 requires one related record, named in its clause,
            // to exist. Any other value adds no clause.
            if (mgroup.installed == 0)
            {
                predicate = predicate.And(e => e.entitysnmp != null);
            }
            else if (mgroup.installed == 1)
            {
                predicate = predicate.And(e => e.entitysql != null);
            }
            else if (mgroup.installed == 2)
            {
                predicate = predicate.And(e => e.entityoracle != null);
            }
            else if (mgroup.installed == 3)
            {
                predicate = predicate.And(e => e.entityexchange != null);
            }
            // Each hosting value from 0 to 4 requires an equal HostingEnv. Any other value leaves
            // hosting unfiltered.
            if (mgroup.hosting == 0)
            {
                predicate = predicate.And(e => e.HostingEnv == 0);
            }
            else if (mgroup.hosting == 1)
            {
                predicate = predicate.And(e => e.HostingEnv == 1);
            }
            else if (mgroup.hosting == 2)
            {
                predicate = predicate.And(e => e.HostingEnv == 2);
            }
            else if (mgroup.hosting == 3)
            {
                predicate = predicate.And(e => e.HostingEnv == 3);
            }
            else if (mgroup.hosting == 4)
            {
                predicate = predicate.And(e => e.HostingEnv == 4);
            }

            return predicate;

        }
    }
}
