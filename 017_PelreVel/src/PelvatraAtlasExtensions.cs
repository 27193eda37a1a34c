/*
 * Extension helpers over the QuaroViaContext entity model. They turn a stored credential into a
 * PSCredential, and they load an entity by name in two steps: a raw SQL read of its discriminator,
 * then a typed query made by reflection. They also derive type and subtype labels from the
 * entity's concrete class and flatten child collections into sorted string lists. The list getters
 * return null when a navigation collection is null, so callers that need them filled can load them
 * first with LoadAuditChildCollections. Several methods find EntityTable subclasses by scanning
 * the assembly that defines EntityTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Management.Automation;
using DrareVel;
using GarroLia;
using ValroVan;
using RalriTor;
using NorviRa;
using QuaroVia;
using QuaroVia.Models;

namespace PelreVel
{
    public static partial class PelvatraAtlasExtensions
    {
        /// <summary>
        /// Looks up a password-type credential by exact name, runs the stored password through
        /// Utilities.EncryptOrDecryptPassword with the logon and false, and wraps the result in a
        /// PSCredential; a missing credential or an empty logon throws MyUserException.
        /// </summary>
        public static PSCredential GetOmegaCredential(this string cred)
        {
            using (var db = JalroRio.PelvatraAtlas_COPIA.GetDbContext(null))
            {
                var credObj = db.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(m => m.name == cred).FirstOrDefault();
                if (credObj == null)
                {
                    throw new MyUserException("No such credential defined: {0}", cred);
                }
                var logon = credObj?.logon;
                var password = Utilities.EncryptOrDecryptPassword(credObj.logon, credObj.password, false);
                if (String.IsNullOrEmpty(logon))
                {
                    throw new MyUserException("Empty credential: {0}", cred);
                }
                // PSCredential takes a SecureString, so the plain result is copied into one
                // character by character.
                SecureString securePassword = new SecureString();
                foreach (char character in password)
                {
                    securePassword.AppendChar(character);
                }
                return new PSCredential(logon, securePassword);
            }
        }

        /// <summary>
        /// Maps a discriminator to a subclass by comparing class names, ignoring case, with the
        /// discriminator plus "table". For example "WindowServer" matches WindowServerTable. With
        /// no match it falls back to the EntityTable base type. The assembly is scanned again on
        /// every call.
        /// </summary>
        static Type DetermineEntityType(string discriminator)
        {
            var raids = typeof(EntityTable).Assembly.GetTypes().Where(m=>m.IsSubclassOf(typeof(EntityTable)));
            var query = raids.ToList().Where(m => String.Compare(m.Name, discriminator + "table", true) == 0);
            var result = query.FirstOrDefault();
            if (result != null)
            {
                return result;
            }
            return typeof(EntityTable);
        }


        /// <summary>
        /// Runs one query for T only for its side effect on the context and discards the result; it
        /// is found by its name string through reflection, so renaming it breaks both callers.
        /// </summary>
        static void InternalPrimeEFType<T>(QuaroViaContext context) where T: EntityTable
        {
            var s = context.entitys.OfType<T>().FirstOrDefault();
        }
        /// <summary>
        /// Issues one FirstOrDefault query per EntityTable subclass on a single context, timed
        /// under a BenchmarkTest.
        /// </summary>
        public static void PrimeEFInternalViewCache()
        {
            using (var context = JalroRio.PelvatraAtlas_COPIA.GetDbContext(null))
            {
                using (var bm = new BenchmarkTest("CMDB-X: PrimeEFInternalViewCache"))
                {
                    var types = typeof(EntityTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(EntityTable))).ToList();
                    // The lookup needs NonPublic and Static because the target method is private
                    // static; MakeGenericMethod then binds each subclass in turn.
                    var mi= typeof(PelvatraAtlasExtensions).GetMethod("InternalPrimeEFType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                    foreach (var t in types)
                    {
                        mi.MakeGenericMethod(t).Invoke(null, new object[] { context });
                    }
                }
            }
        }

        /// <summary>
        /// Typed half of the name lookup: filters entities of T by exact name and returns the first
        /// or null.
        /// </summary>
        static EntityTable InternalGetEntityByNameAndType<T>(QuaroViaContext context, string name) where T : EntityTable
        {
            return context.entitys.OfType<T>().Where(m => m.name == name).FirstOrDefault();
        }

        /// <summary>
        /// Needs two round trips: the first reads only the discriminator column for the name, and
        /// the second queries through the matching subclass so the result has that concrete type.
        /// Returns null when no row has the name.
        /// </summary>
        public static EntityTable GetEntityByName(this QuaroViaContext context, string name)
        {
            // Only the constant table name is formatted into the SQL; the entity name goes in as
            // parameter @p0.
            var sql = String.Format("select [DISCRIMINATOR] from {0} where NAME = @p0", "VALNEVO_CMDBX_ENTITY");
            // If several rows share the name, only the first discriminator returned is used.
            var subType = context.Database.SqlQuery<String>(sql, name).FirstOrDefault();
            if (subType == null)
            {
                return null;
            }
            var objType = DetermineEntityType(subType);
            return typeof(PelvatraAtlasExtensions).GetMethod("InternalGetEntityByNameAndType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).MakeGenericMethod(objType).Invoke(null, new object[] { context, name }) as EntityTable;
        }

        /// <summary>
        /// Writes the derived labels back onto the entity; types that GetEntityType does not
        /// recognise get empty strings.
        /// </summary>
        public static void UpdateEntityType(this EntityTable entity)
        {
            string type, subtype;
            entity.GetEntityType(out type, out subtype);
            entity.entity_type = type;
            entity.entity_subtype = subtype;
        }

        /// <summary>
        /// The first matching is-check decides the type, so the order of the branches matters if
        /// one table class derives from another. Both outputs start empty, so any unmatched type,
        /// or a subtype switch with no matching case, leaves them empty.
        /// </summary>
        public static void GetEntityType(this EntityTable entity, out string type, out string subtype)
        {
            type = String.Empty;
            subtype = string.Empty;
            if (entity is WindowServerTable)
            {
                type = "windows";
                var winEntity = entity as WindowServerTable;
                // An explicit bWS value wins; only when it is null does the OS string decide. For
                // example, bWS null with IsWorkstation true gives "workstation", and any non-true
                // result gives "server".
                var isWs = winEntity.bWS == null ? winEntity.OS.IsWorkstation() : winEntity.bWS;
                subtype = isWs == true ? "workstation" : "server";
            }
            else if (entity is UnixServerTable)
            {
                type = "unix";
                // A subtype already stored on the entity is kept, and one is derived from the OS
                // only when it is empty.
                subtype = entity.entity_subtype;
                if (String.IsNullOrEmpty(subtype))
                {
                    // Matching is on lowercase substrings with linux checked first, so an empty or
                    // null OS gives "linux". For example, "SunOS 5.11" becomes "sunos 5.11" and
                    // maps to "sun solaris"; any unrecognised OS also falls back to "linux".
                    var osString = (entity as UnixServerTable).OS?.ToLower();
                    if (String.IsNullOrEmpty(osString) || osString.IndexOf("linux") >= 0)
                    {
                        subtype = "linux";
                    }
                    else if (osString.IndexOf("aix") >=0 )
                    {
                        subtype = "aix";
                    }
                    else if (osString.IndexOf("hp-ux") >=0)
                    {
                        subtype = "hp-ux";
                    }
                    else if (osString.IndexOf("sun solaris") >= 0 || osString.IndexOf("sunos") >= 0)
                    {
                        subtype = "sun solaris";
                    }
                    else if (osString.IndexOf("sco") >= 0)
                    {
                        subtype = "sco";
                    }
                    else
                    {
                        subtype = "linux";
                    }
                }
            }
            else if (entity is IpDeviceTable)
            {
                type = "ip";
            }
            else if (entity is AS400ServerTable)
            {
                type = "as400";
            }
            else if (entity is XenServerTable)
            {
                type = "xenserver";
            }
            else if (entity is WindowClusterTable)
            {
                type = "windows_cluster";
                var s = entity as WindowClusterTable;
                switch (s.type)
                {
                    // Cluster codes start at 1. Codes outside 1 to 4 leave the subtype empty.
                    case 1: subtype = "cluster group"; break;
                    case 2: subtype = "cluster network"; break;
                    case 3: subtype = "cluster interface"; break;
                    case 4: subtype = "cluster resource"; break;
                    default: break;
                }
            }
            else if (entity is PrinterQueueTable)
            {
                type = "printer_queue";
            }
            else if (entity is VMwareObjectTable)
            {
                type = "vmware";
                var s = entity as VMwareObjectTable;
                switch (s.type)
                {
                    // VMware codes start at 0. Codes outside 0 to 3 leave the subtype empty.
                    case 0: subtype = "esx"; break;
                    case 1: subtype = "vm_datacenter"; break;
                    case 2: subtype = "vm_cluster"; break;
                    case 3: subtype = "vm_rspl"; break;
                    default: break;
                }
            }
            else if (entity is InternetObjectTable)
            {
                type = "internet_object";
                var s = entity as InternetObjectTable;
                switch (s.type)
                {
                    // Unlike the other switches, both 0 and any unknown code map to "url", so
                    // internet objects always get a subtype.
                    case 1: subtype = "mail"; break;
                    case 2: subtype = "ftp"; break;
                    case 0:
                    default: subtype = "url"; break;
                }
            }
            else if (entity is Office365Table)
            {
                type = "office365";
            }
            else if (entity is AzureSQLMITable)
            {
                type = "sqlmi";
            }
            else if (entity is LinkTable)
            {
                type = "link";
            }
            else if (entity is EAPTable)
            {
                type = "eap";
            } else if (entity is GenericObjectTable)
            {
                type = "generic";
            }
        }

        /// <summary>
        /// Returns vendor strings sorted alphabetically, keeping any duplicates; null when the
        /// collection is null.
        /// </summary>
        public static List<string> GetLicensedVendors(this EntityTable b)
        {
            var licvendors = b.entitylicensedproducts;
            if(licvendors == null)
            {
                return null;
            }
            return licvendors.OrderBy(m => m.Vendor).Select(m => m.Vendor).ToList();
        }


        /// <summary>
        /// Same pattern as the vendor list, but over application names.
        /// </summary>
        public static List<string> GetApplications(this EntityTable b)
        {
            var licvendors = b.entityapplications;
            if (licvendors == null)
            {
                return null;
            }
            return licvendors.OrderBy(m => m.name).Select(m => m.name).ToList();
        }

        /// <summary>
        /// Same pattern over role names.
        /// </summary>
        public static List<string> GetRoles(this EntityTable b)
        {
            var licvendors = b.entityroles;
            if (licvendors == null)
            {
                return null;
            }
            return licvendors.OrderBy(m => m.name).Select(m => m.name).ToList();
        }

        /// <summary>
        /// Only replaces a slot that already exists; an index at or beyond Count, a null entity or
        /// schedule, or an empty end leaves the schedule untouched. An empty start is still
        /// accepted.
        /// </summary>
        static void SetMaintenanceScheduleSlot(OmegaCMDBXEntity entity, int index, String start, String end, String calendar)
        {
            if(entity?.MaintenanceSchedule == null || entity.MaintenanceSchedule.Count <= index)
            {
                return;
            }
            if(String.IsNullOrEmpty(end))
            {
                return;
            }
            entity.MaintenanceSchedule[index] = new OmegaCMDBXEntityMaint()
            {
                MaintenanceStart = start,
                MaintenanceEnd = end,
                MaintenanceCalendar = calendar
            };
        }

        /// <summary>
        /// Orders by rank rather than alphabetically, so the list keeps the stored dependency
        /// order.
        /// </summary>
        public static List<string> GetDependencyList(this EntityTable b)
        {
            var se = b.entitydependencys;
            if(se == null)
            {
                return null;
            }
            return se.OrderBy(m => m.rank).Select(m => m.name).ToList();
        }

        /// <summary>
        /// Returns the engine values ordered by rank; null when the collection is null.
        /// </summary>
        public static List<string> GetPrefereEngineList(this EntityTable b)
        {
            var se = b.entitypreferredengines;
            if(se == null)
            {
                return null;
            }
            return se.OrderBy(m => m.rank).Select(m => m.engine).ToList();
        }

        /// <summary>
        /// Explicitly loads six collections and four single references, one query each, so the list
        /// getters above see filled collections; a null server does nothing.
        /// </summary>
        public static void LoadAuditChildCollections(this EntityTable server, QuaroViaContext context)
        {
            if(server == null)
            {
                return;
            }
            context.Entry(server).Collection(m => m.entityapplications).Load();
            context.Entry(server).Collection(m => m.entityroles).Load();
            context.Entry(server).Collection(m => m.entitylicensedproducts).Load();
            context.Entry(server).Collection(m => m.entitydependencys).Load();
            context.Entry(server).Collection(m => m.entityextendedpropertys).Load();
            context.Entry(server).Collection(m => m.entitypreferredengines).Load();
            context.Entry(server).Reference(m => m.entitysnmp).Load();
            context.Entry(server).Reference(m => m.entitysql).Load();
            context.Entry(server).Reference(m => m.entityoracle).Load();
            context.Entry(server).Reference(m => m.entityexchange).Load();
        }

       /// <summary>
       /// Only Windows servers and Windows cluster objects produce cluster info; every other entity
       /// type returns null.
       /// </summary>
       public static OmegaCMDBXEntityPropCluster GetClusterInfo(this EntityTable b)
        {
            if(b is WindowServerTable)
            {
                var w = b as WindowServerTable;
                // A Windows server with no cluster name is not clustered, so null is returned.
                if(String.IsNullOrEmpty(w.cluster))
                {
                    return null;
                }
                return new OmegaCMDBXEntityPropCluster()
                {
                    cluster = w.cluster,
                    type = WindowsClusterObjectType.CONCRETE_SERVER,
                    internal_name = b.internal_name
                };
            }
            else if(b is WindowClusterTable)
            {
                var w = b as WindowClusterTable;
                return new OmegaCMDBXEntityPropCluster()
                {
                    cluster = w.cluster,
                    type = w.type.Int2Enum(WindowsClusterObjectType.CONCRETE_SERVER),
                    internal_name = b.internal_name
                };
            }
            return null;
        }
    }
}
