/*
 * Fills gaps in one monitored-entity record from another record of the same kind, such as a row
 * read from CSV, without overwriting values the target already holds. MergeCommon handles the
 * fields shared by every EntityTable, its child collections and its one-to-one child records.
 * MergeWindows and MergeUnix add the platform-specific fields, but only when the source has the
 * matching subtype. Scalar fields are copied when the target's value is empty, null, zero or
 * false, while a few numeric levels keep the larger value instead. SQL Server and Oracle children
 * are merged by adding unseen instances as extra instance rows, with ExistSqlInstance and
 * ExistOracleInstance testing for duplicates against the target's primary and extra instances.
 */
using QuaroVia.Models;
using DrareVel;
using System.Linq;

namespace TorlaTix
{
    /// <summary>
    /// Every method mutates its first argument in place and returns nothing, except the two Exist
    /// methods, which only read and return a bool.
    /// </summary>
    internal static class SqlExtension
    {
        /// <summary>
        /// 检测Sql实例是否存在
        /// </summary>
        public static bool ExistSqlInstance(this EntitySQLTable sql, string instance)
        {
            // Checks the primary instance first and then the extra instance rows. An empty or null
            // name matches only an empty primary or an empty extra instance, so the default
            // instance is tracked apart from named ones. If the extra-instance list is null, the
            // lifted comparison ?.Count > 0 is false and the method falls through to false.
            if (string.IsNullOrEmpty(instance))
            {
                if (string.IsNullOrEmpty(sql.instance))
                {
                    return true;
                }
                else if (sql.entitysqlotherinstances?.Count > 0)
                {
                    // ToList snapshots the collection before the scan, and a match on any one
                    // extra row is enough.
                    return sql.entitysqlotherinstances.ToList().Any(m=> string.IsNullOrEmpty(m.instance));
                }
            }
            else
            {
                // A named instance is compared through IsEqualWithNullOrEmpty against the primary
                // first, then against each extra row.
                if (instance.IsEqualWithNullOrEmpty(sql.instance))
                {
                    return true;
                }
                else if (sql.entitysqlotherinstances?.Count > 0)
                {
                    return sql.entitysqlotherinstances.ToList().Any(m => instance.IsEqualWithNullOrEmpty(m.instance));
                }
            }
            // Reached when neither the primary nor any extra row matched, including when the extra
            // list is null or empty. Example: asking for an empty name when the primary is named
            // and the extra list is null ends here with false.
            return false;
        }

        /// <summary>
        /// 检测Oracle实例是否存在
        /// </summary>
        public static bool ExistOracleInstance(this EntityOracleTable sql, string instance)
        {
            // Same rules as ExistSqlInstance, with service_name in place of the instance name and
            // the Oracle extra-instance rows in place of the SQL ones.
            if (string.IsNullOrEmpty(instance))
            {
                if (string.IsNullOrEmpty(sql.service_name))
                {
                    return true;
                }
                else if (sql.entityoracleotherinstances?.Count > 0)
                {
                    return sql.entityoracleotherinstances.ToList().Any(m => string.IsNullOrEmpty(m.service_name));
                }
            }
            else
            {
                if (instance.IsEqualWithNullOrEmpty(sql.service_name))
                {
                    return true;
                }
                else if (sql.entityoracleotherinstances?.Count > 0)
                {
                    return sql.entityoracleotherinstances.ToList().Any(m => instance.IsEqualWithNullOrEmpty(m.service_name));
                }
            }
            return false;
        }

        /// <param name="xs">方便从CSV继续补齐</param>
        public static void MergeWindows(this WindowServerTable server, EntityTable xs)
        {
            // Does nothing unless xs is actually a WindowServerTable, so passing a Unix or base
            // record leaves the target unchanged. Each field is taken from xs only when the
            // target's own value counts as unset: an empty string, zero, a null nullable, or
            // false.
            if (xs is WindowServerTable)
            {
                var CSVxs = (xs as WindowServerTable);

                if (string.IsNullOrEmpty(server.OU))
                {
                    server.OU = CSVxs.OU;
                }

                // The port and its HTTPS flag travel together, and only when xs has a positive
                // port. When both ports are 0, bPSHttps is left untouched as well.
                if (server.PSPort == 0 && CSVxs.PSPort > 0)
                {
                    server.bPSHttps = CSVxs.bPSHttps;
                    server.PSPort = CSVxs.PSPort;
                }

                if (!server.UseWMI.HasValue)
                {
                    server.UseWMI = CSVxs.UseWMI;
                }

                // RDPPort having no value stands for the whole RDP group being unset, so all four
                // RDP settings are copied as a set, even if some were already filled on the
                // target.
                if (!server.RDPPort.HasValue)
                {
                    server.RDPAuth = CSVxs.RDPAuth;
                    server.RDPAdminConsole = CSVxs.RDPAdminConsole;
                    server.RDPPort = CSVxs.RDPPort;
                    server.RDPUseMSTSC = CSVxs.RDPUseMSTSC;
                }

                // DrivesNotMonitored, FileAuditPaths and ShareAuditPaths are each filled
                // independently when empty.
                if (string.IsNullOrEmpty(server.DrivesNotMonitored))
                {
                    server.DrivesNotMonitored = CSVxs.DrivesNotMonitored;
                }

                if (server.EventLogAPI == 0)
                {
                    server.EventLogAPI = CSVxs.EventLogAPI;
                }

                if (string.IsNullOrEmpty(server.FileAuditPaths))
                {
                    server.FileAuditPaths = CSVxs.FileAuditPaths;
                }

                if (string.IsNullOrEmpty(server.ShareAuditPaths))
                {
                    server.ShareAuditPaths = CSVxs.ShareAuditPaths;
                }

                // For plain bools, false counts as unset, so a true from xs can turn the flag on,
                // but a true on the target is never turned off.
                if (!server.CorrelateShareAuditEvent)
                {
                    server.CorrelateShareAuditEvent = CSVxs.CorrelateShareAuditEvent;
                }

                if (!server.DedicatedProcess.HasValue)
                {
                    server.DedicatedProcess = CSVxs.DedicatedProcess;
                }

                if (!server.KB5003635.HasValue)
                {
                    server.KB5003635 = CSVxs.KB5003635;
                }

                if (!server.bVCenter)
                {
                    server.bVCenter = CSVxs.bVCenter;
                }
            }
        }

        /// <param name="xs">方便从CSV继续补齐</param>
        public static void MergeUnix(this UnixServerTable server, EntityTable xs)
        {
            // Like MergeWindows, this has no effect unless xs is a UnixServerTable.
            if (xs is UnixServerTable)
            {
                var CSVxs = (xs as UnixServerTable);

                if (string.IsNullOrEmpty(server.PPK))
                {
                    server.PPK = CSVxs.PPK;
                }

                // PlinkOtherParameters is overwritten whenever the target's bUsePLink is false,
                // even if xs also has bUsePLink false, because the two are handled as one setting.
                if (!server.bUsePLink)
                {
                    server.bUsePLink = CSVxs.bUsePLink;
                    server.PlinkOtherParameters = CSVxs.PlinkOtherParameters;
                }
            }
        }

        /// <param name="x">方便从CSV继续补齐</param>
        public static void MergeCommon(this EntityTable server,EntityTable x)
        {
            // Unlike the subtype methods, this applies to any pair of EntityTable records and does
            // not check their runtime types. Scalars follow the fill-if-unset rule, and
            // collections are unioned by a case-insensitive key. One-to-one children are copied
            // only when the target lacks them.
            if (!server.ping_blocked)
            {
                server.ping_blocked = x.ping_blocked;
            }

            // monitor_level keeps the larger of the two values rather than filling a blank, and
            // tier and level below follow the same rule. Example: target 1 and source 3 gives 3,
            // while target 3 and source 1 stays 3.
            if (server.monitor_level < x.monitor_level)
            {
                server.monitor_level = x.monitor_level;
            }

            if (!server.ignore_flag)
            {
                server.ignore_flag = x.ignore_flag;
            }

            if (!server.ignore_flag)
            {
                server.ignore_flag = x.ignore_flag;
            }

            // Zero or negative cache minutes count as unset.
            if (server.sysinfo_cache_minutes <= 0)
            {
                server.sysinfo_cache_minutes = x.sysinfo_cache_minutes;
            }

            if (string.IsNullOrEmpty(server.alias))
            {
                server.alias = x.alias;
            }

            if (string.IsNullOrEmpty(server.domain))
            {
                server.domain = x.domain;
            }

            if (string.IsNullOrEmpty(server.alternative_ipaddress))
            {
                server.alternative_ipaddress = x.alternative_ipaddress;
            }

            if (string.IsNullOrEmpty(server.FQDN))
            {
                server.FQDN = x.FQDN;
            }

            if (string.IsNullOrEmpty(server.serial_number))
            {
                server.serial_number = x.serial_number;
            }

            if (string.IsNullOrEmpty(server.category))
            {
                server.category = x.category;
            }

            if (string.IsNullOrEmpty(server.subcategory))
            {
                server.subcategory = x.subcategory;
            }

            // Nullable flags such as bWS are filled only while they have no value, so an explicit
            // false on the target is kept.
            if (!server.bWS.HasValue)
            {
                server.bWS = x.bWS;
            }

            if (string.IsNullOrEmpty(server.subcategory))
            {
                server.subcategory = x.subcategory;
            }

            // Credentials move only as a pair, and only when the source has both a logon and a
            // password. A source with a logon but an empty password leaves the target's blank
            // logon alone.
            if (string.IsNullOrEmpty(server.Logon) && !string.IsNullOrEmpty(x.Logon) && !string.IsNullOrEmpty(x.Password))
            {
                server.Logon = x.Logon;
                server.Password = x.Password;
            }

            if (string.IsNullOrEmpty(server.Auth))
            {
                server.Auth = x.Auth;
            }

            // Impersonation of zero or less counts as unset.
            if (server.Impersonation<=0)
            {
                server.Impersonation = x.Impersonation;
            }

            if (!server.bDomainController.HasValue)
            {
                server.bDomainController = x.bDomainController;
            }

            if (string.IsNullOrEmpty(server.OS))
            {
                server.OS = x.OS;
            }

            if (string.IsNullOrEmpty(server.service_pack))
            {
                server.service_pack = x.service_pack;
            }

            if (string.IsNullOrEmpty(server.version))
            {
                server.version = x.version;
            }

            if (!server.b64Bit.HasValue)
            {
                server.b64Bit = x.b64Bit;
            }

            if (string.IsNullOrEmpty(server.cpu))
            {
                server.cpu = x.cpu;
            }

            if (!server.processor.HasValue)
            {
                server.processor = x.processor;
            }

            if (!server.core.HasValue)
            {
                server.core = x.core;
            }

            if (!server.memory.HasValue)
            {
                server.memory = x.memory;
            }

            if (!server.HardwareUtc.HasValue)
            {
                server.HardwareUtc = x.HardwareUtc;
            }

            if (string.IsNullOrEmpty(server.cluster))
            {
                server.cluster = x.cluster;
            }

            if (string.IsNullOrEmpty(server.default_alert))
            {
                server.default_alert = x.default_alert;
            }

            if (string.IsNullOrEmpty(server.default_email))
            {
                server.default_email = x.default_email;
            }

            if (string.IsNullOrEmpty(server.default_sms))
            {
                server.default_sms = x.default_sms;
            }

            if (string.IsNullOrEmpty(server.default_alert_executor))
            {
                server.default_alert_executor = x.default_alert_executor;
            }

            if (string.IsNullOrEmpty(server.network_group))
            {
                server.network_group = x.network_group;
            }

            if (string.IsNullOrEmpty(server.datastore))
            {
                server.datastore = x.datastore;
            }

            if (string.IsNullOrEmpty(server.archive_repository))
            {
                server.archive_repository = x.archive_repository;
            }

            if (server.tier < x.tier)
            {
                server.tier = x.tier;
            }

            if (string.IsNullOrEmpty(server.tag_1))
            {
                server.tag_1 = x.tag_1;
            }

            if (string.IsNullOrEmpty(server.tag_2))
            {
                server.tag_2 = x.tag_2;
            }

            if (string.IsNullOrEmpty(server.tag_3))
            {
                server.tag_3 = x.tag_3;
            }

            if (server.level < x.level)
            {
                server.level = x.level;
            }

            if (string.IsNullOrEmpty(server.location))
            {
                server.location = x.location;
            }

            if (string.IsNullOrEmpty(server.contact))
            {
                server.contact = x.contact;
            }

            // An empty TZ means the whole time-zone group is taken from x, including bNoDST and
            // TZ_QUERY_METHOD, whatever the target held for those two.
            if (string.IsNullOrEmpty(server.TZ))
            {
                server.TZ = x.TZ;
                server.bNoDST = x.bNoDST;
                server.TZ_QUERY_METHOD = x.TZ_QUERY_METHOD;
            }

            if (string.IsNullOrEmpty(server.AssociateEntity))
            {
                server.AssociateEntity = x.AssociateEntity;
            }

            if (string.IsNullOrEmpty(server.internal_name))
            {
                server.internal_name = x.internal_name;
            }

            if (string.IsNullOrEmpty(server.VMObjectId))
            {
                server.VMObjectId = x.VMObjectId;
            }

            // Hosting and internal_name filled here may be replaced again by the HostingEnv switch
            // further down when the target's HostingEnv is zero or less.
            if (string.IsNullOrEmpty(server.Hosting))
            {
                server.Hosting = x.Hosting;
            }

            // Timeout and Retry treat zero or negative values as unset.
            if (server.Timeout <= 0)
            {
                server.Timeout = x.Timeout;
            }

            if (server.Retry <= 0)
            {
                server.Retry = x.Retry;
            }

            if (string.IsNullOrEmpty(server.OwnerAccounts))
            {
                server.OwnerAccounts = x.OwnerAccounts;
            }

            // A SuspensionMode of 0 lets the source supply the mode together with its start, end
            // and data-collection setting.
            if (server.SuspensionMode == 0)
            {
                server.SuspensionMode = x.SuspensionMode;
                server.SuspendedStartUtc = x.SuspendedStartUtc;
                server.SuspendedUntilUtc = x.SuspendedUntilUtc;
                server.SuspensionCollectData = x.SuspensionCollectData;
            }


            // The maintenance window is copied only when both its start and end are empty on the
            // target, so a half-filled window is kept as it is. The calendar, local time-zone flag
            // and MaintenaceCollectData come along with it.
            if (string.IsNullOrEmpty(server.MaintenanceStart) && string.IsNullOrEmpty(server.MaintenanceEnd))
            {
                server.MaintenanceStart = x.MaintenanceStart;
                server.MaintenanceEnd = x.MaintenanceEnd;
                server.MaintenanceCalendar = x.MaintenanceCalendar;
                server.MaintenanceUseLocalTZ = x.MaintenanceUseLocalTZ;
                server.MaintenaceCollectData = x.MaintenaceCollectData;
            }

            // The target list is created before merging so the Any checks and Add calls below
            // never see null. This runs even when x has no products, leaving an empty list.
            if (server.entitylicensedproducts == null)
            {
                server.entitylicensedproducts = new System.Collections.Generic.List<EntityLicensedProductTable>();
            }

            if (x.entitylicensedproducts?.Count > 0)
            {
                foreach (var p in x.entitylicensedproducts.ToList())
                {
                    // Products match on Vendor alone, ignoring case, and string.Compare treats two
                    // null vendors as equal. Each new row gets a fresh uuid, points at the target
                    // through mother_uuid, and carries over only Vendor.
                    if (!server.entitylicensedproducts.Any(m =>
                    {
                        return string.Compare(m.Vendor, p.Vendor, true) == 0;
                    }))
                    {
                        EntityLicensedProductTable add = new EntityLicensedProductTable()
                        {
                            uuid = System.Guid.NewGuid(),
                            mother_uuid = server.uuid,
                            Vendor = p.Vendor,
                        };
                        server.entitylicensedproducts.Add(add);
                    }
                }
            }

            if (server.entityextendedpropertys == null)
            {
                server.entityextendedpropertys = new System.Collections.Generic.List<EntityExtendedPropertyTable>();
            }

            if (x.entityextendedpropertys?.Count > 0)
            {
                foreach (var p in x.entityextendedpropertys.ToList())
                {
                    // A property counts as present only when Vendor, Key and Value all match,
                    // ignoring case, with null treated as an empty string. Example: the target has
                    // (V, k, 1) and the source has (v, K, 2); the values differ, so a second row
                    // is added.
                    if (!server.entityextendedpropertys.Any(m =>
                    {
                        if (string.Compare(m.Vendor ?? "", p.Vendor ?? "", true) == 0)
                        {
                            if (string.Compare(m.Key ?? "", p.Key ?? "", true) == 0)
                            {
                                return string.Compare(m.Value ?? "", p.Value ?? "", true) == 0;
                            }
                        }
                        return false;
                    }))
                    {
                        EntityExtendedPropertyTable add = new EntityExtendedPropertyTable()
                        {
                            uuid = System.Guid.NewGuid(),
                            mother_uuid = server.uuid,
                            Vendor = p.Vendor,
                            Key = p.Key,
                            Value = p.Value
                        };
                        server.entityextendedpropertys.Add(add);
                    }
                }
            }

            // Roles and applications below both match on name, ignoring case, and copy only the
            // name into a new row with a fresh uuid and the target as mother_uuid.
            if (server.entityroles == null)
            {
                server.entityroles = new System.Collections.Generic.List<EntityRoleTable>();
            }

            if (x.entityroles?.Count > 0)
            {
                foreach (var p in x.entityroles.ToList())
                {
                    if (!server.entityroles.Any(m =>
                    {
                        return string.Compare(m.name, p.name, true) == 0;
                    }))
                    {
                        EntityRoleTable add = new EntityRoleTable()
                        {
                            uuid = System.Guid.NewGuid(),
                            mother_uuid = server.uuid,
                            name = p.name
                        };
                        server.entityroles.Add(add);
                    }
                }
            }

            if (server.entityapplications == null)
            {
                server.entityapplications = new System.Collections.Generic.List<EntityApplicationTable>();
            }

            if (x.entityapplications?.Count > 0)
            {
                foreach (var p in x.entityapplications.ToList())
                {
                    if (!server.entityapplications.Any(m =>
                    {
                        return string.Compare(m.name, p.name, true) == 0;
                    }))
                    {
                        EntityApplicationTable add = new EntityApplicationTable()
                        {
                            uuid = System.Guid.NewGuid(),
                            mother_uuid = server.uuid,
                            name = p.name
                        };
                        server.entityapplications.Add(add);
                    }
                }
            }

            if (server.entitydependencys == null)
            {
                server.entitydependencys = new System.Collections.Generic.List<EntityDependencyTable>();
            }

            if (x.entitydependencys?.Count > 0)
            {
                // Dependencies are walked in ascending rank, and the Any check runs against the
                // growing target list, so among duplicates in x the lowest-ranked one wins.
                // Example: x holds B rank 2, a rank 1 and A rank 3, and the target has none. Then
                // a and B are added with ranks 1 and 2, and A is skipped as a match for a.
                foreach (var p in x.entitydependencys.OrderBy(m=> m.rank).ToList())
                {
                    if (!server.entitydependencys.Any(m =>
                    {
                        return string.Compare(m.name, p.name, true) == 0;
                    }))
                    {
                        EntityDependencyTable add = new EntityDependencyTable()
                        {
                            uuid = System.Guid.NewGuid(),
                            mother_uuid = server.uuid,
                            name = p.name,
                            rank = p.rank
                        };
                        server.entitydependencys.Add(add);
                    }
                }
            }

            if (server.entitypreferredengines == null)
            {
                server.entitypreferredengines = new System.Collections.Generic.List<EntityPreferredEngineTable>();
            }

            if (x.entitypreferredengines?.Count > 0)
            {
                // Preferred engines use the same rank-ordered, first-wins scheme, keyed by engine
                // name.
                foreach (var p in x.entitypreferredengines.OrderBy(m => m.rank).ToList())
                {
                    if (!server.entitypreferredengines.Any(m =>
                    {
                        return string.Compare(m.engine, p.engine, true) == 0;
                    }))
                    {
                        EntityPreferredEngineTable add = new EntityPreferredEngineTable()
                        {
                            uuid = System.Guid.NewGuid(),
                            mother_uuid = server.uuid,
                            engine = p.engine,
                            rank = p.rank
                        };
                        server.entitypreferredengines.Add(add);
                    }
                }
            }

            // The hosting environment is rebuilt from x only when the target's HostingEnv is zero
            // or less, so a target with a positive value keeps its hosting data.
            if (server.HostingEnv <= 0)
            {
                // Int2Enum converts x's integer to the enum, with NONE passed as its second
                // argument.
                switch (x.HostingEnv.Int2Enum(ValroVan.HostingEnvironment.NONE))
                {
                    //default通常不会出现，除非出现未知的类型
                    default:
                    // NONE, VMWARE, HYPERV and any unlisted value all reset the target to 0 and
                    // clear Hosting, internal_name and the Azure child. This overrides anything
                    // the fill steps above copied into those fields.
                    case ValroVan.HostingEnvironment.NONE:
                    case ValroVan.HostingEnvironment.VMWARE:
                    case ValroVan.HostingEnvironment.HYPERV:
                        server.HostingEnv = 0;
                        server.Hosting = null;
                        server.internal_name = null;
                        server.entityazure = null;
                        break;
                    // AZURE keeps Hosting and internal_name from x but does not build an
                    // entityazure child.
                    case ValroVan.HostingEnvironment.AZURE:
                        server.HostingEnv = 1;
                        server.Hosting = x.Hosting;
                        server.internal_name = x.internal_name;
                        break;
                    // IAAS also builds an EntityAzureTable from x's one when it is present, keyed
                    // by the target's own uuid as a one-to-one child.
                    case ValroVan.HostingEnvironment.IAAS:
                        server.HostingEnv = 4;
                        server.Hosting = x.Hosting;
                        server.internal_name = x.internal_name;
                        if (x.entityazure != null)
                        {
                            server.entityazure = new EntityAzureTable()
                            {
                                uuid = server.uuid,
                                vpc = x.entityazure.vpc,
                                resource_group = x.entityazure.resource_group,
                                az_location = x.entityazure.az_location,
                                subscription = x.entityazure.subscription,
                                subscription_name = x.entityazure.subscription_name
                            };
                        }
                        break;
                }
            }

            // The SNMP child is copied only when the target has none. It shares the target's uuid
            // rather than getting a new one, unlike the list rows above.
            if (server.entitysnmp == null && x.entitysnmp != null)
            {
                server.entitysnmp = new EntitySnmpTable()
                {
                    uuid = server.uuid,
                    SysObjectId = x.entitysnmp.SysObjectId,
                    Hosting = x.entitysnmp.Hosting,
                    DefaultContextName = x.entitysnmp.DefaultContextName
                };
            }

            // SQL merging runs whenever x has a SQL child. Its primary instance becomes the
            // target's primary if the target has none; otherwise it is added as an extra instance
            // unless ExistSqlInstance already finds it.
            if (x.entitysql != null)
            {
                if (server.entitysql == null)
                {
                    // Copied field by field into a new record keyed by the target's uuid. x's
                    // extra-instance list is not attached here, because the loop below adds those
                    // rows.
                    server.entitysql = new EntitySQLTable()
                    {
                        uuid = server.uuid,
                        instance = x.entitysql.instance,
                        port = x.entitysql.port,
                        database = x.entitysql.database,
                        Logon = x.entitysql.Logon,
                        Password = x.entitysql.Password,
                        impersonation = x.entitysql.impersonation,
                        TrustServerCertificate = x.entitysql.TrustServerCertificate, 
                        Encrypt = x.entitysql.Encrypt
                    };
                }
                else
                {
                    if (!server.entitysql.ExistSqlInstance(x.entitysql.instance))
                    {
                        // The list is created only when the first extra row is about to be added.
                        if (server.entitysql.entitysqlotherinstances == null)
                        {
                            server.entitysql.entitysqlotherinstances = new System.Collections.Generic.List<EntitySQLOtherInstanceTable>();
                        }

                        var add = new EntitySQLOtherInstanceTable()
                        {
                            uuid = System.Guid.NewGuid(),
                            mother_uuid = server.uuid,
                            instance = x.entitysql.instance,
                            port = x.entitysql.port,
                            database = x.entitysql.database,
                            Logon = x.entitysql.Logon,
                            Password = x.entitysql.Password,
                            TrustServerCertificate = x.entitysql.TrustServerCertificate,
                            Encrypt = x.entitysql.Encrypt
                        };
                        server.entitysql.entitysqlotherinstances.Add(add);
                    }
                }

                if (x.entitysql.entitysqlotherinstances?.Count > 0)
                {
                    // Each of x's extra instances is checked against the target's primary and all
                    // extra rows, including ones just added, so duplicates in x collapse to one
                    // row. Example: target primary A and x primary B with extras A and C; B is
                    // added, A is skipped and C is added, when IsEqualWithNullOrEmpty pairs equal
                    // names.
                    foreach (var y in x.entitysql.entitysqlotherinstances.ToList())
                    {
                        if (!server.entitysql.ExistSqlInstance(y.instance))
                        {
                            // Checked again inside the loop because no row may have been added yet
                            // if the target had no extra list.
                            if (server.entitysql.entitysqlotherinstances == null)
                            {
                                server.entitysql.entitysqlotherinstances = new System.Collections.Generic.List<EntitySQLOtherInstanceTable>();
                            }

                            var add = new EntitySQLOtherInstanceTable()
                            {
                                uuid = System.Guid.NewGuid(),
                                mother_uuid = server.uuid,
                                instance = y.instance,
                                port = y.port,
                                database = y.database,
                                Logon = y.Logon,
                                Password = y.Password,
                                TrustServerCertificate = y.TrustServerCertificate,
                                Encrypt = y.Encrypt
                            };
                            server.entitysql.entitysqlotherinstances.Add(add);
                        }
                    }
                }
            }

            // Exchange settings are copied only into a target that has no Exchange child, and the
            // new child shares the target's uuid.
            if (server.entityexchange == null && x.entityexchange != null)
            {
                server.entityexchange = new EntityExchangeTable()
                {
                    uuid = server.uuid,
                    version = x.entityexchange.version,
                    connection_uri = x.entityexchange.connection_uri,
                    exchange_auth = x.entityexchange.exchange_auth,
                    exchange_ssl = x.entityexchange.exchange_ssl,
                    exchange_cluster_nodes = x.entityexchange.exchange_cluster_nodes
                };
            }

            // Oracle children merge by the same scheme as SQL, matched on service_name through
            // ExistOracleInstance.
            if (x.entityoracle != null)
            {
                if (server.entityoracle == null)
                {
                    server.entityoracle = new EntityOracleTable()
                    {
                        uuid = server.uuid,
                        port = x.entityoracle.port,
                        service_name = x.entityoracle.service_name,
                        Logon = x.entityoracle.Logon,
                        Password = x.entityoracle.Password
                    };
                }
                else
                {
                    if (!server.entityoracle.ExistOracleInstance(x.entityoracle.service_name))
                    {
                        if (server.entityoracle.entityoracleotherinstances == null)
                        {
                            server.entityoracle.entityoracleotherinstances = new System.Collections.Generic.List<EntityOracleOtherInstanceTable>();
                        }

                        var add = new EntityOracleOtherInstanceTable()
                        {
                            uuid = System.Guid.NewGuid(),
                            mother_uuid = server.uuid,
                            service_name = x.entityoracle.service_name,
                            Logon = x.entityoracle.Logon,
                            Password = x.entityoracle.Password
                        };
                        server.entityoracle.entityoracleotherinstances.Add(add);
                    }
                }

                // As with SQL, x's extra Oracle instances are tested one by one against the target
                // as it grows, so repeats within x are added only once.
                if (x.entityoracle.entityoracleotherinstances?.Count > 0)
                {
                    foreach (var y in x.entityoracle.entityoracleotherinstances.ToList())
                    {
                        if (!server.entityoracle.ExistOracleInstance(y.service_name))
                        {
                            if (server.entityoracle.entityoracleotherinstances == null)
                            {
                                server.entityoracle.entityoracleotherinstances = new System.Collections.Generic.List<EntityOracleOtherInstanceTable>();
                            }

                            var add = new EntityOracleOtherInstanceTable()
                            {
                                uuid = System.Guid.NewGuid(),
                                mother_uuid = server.uuid,
                                service_name = y.service_name,
                                Logon = y.Logon,
                                Password = y.Password
                            };
                            server.entityoracle.entityoracleotherinstances.Add(add);
                        }
                    }
                }
            }
        }
    }
}
