/*
 * Converts one stored EntityTable row, whose runtime class decides the shape, into a new
 * OmegaCMDBXEntity. Common columns are copied first. Then come the network-group defaults, one
 * hosting block, the optional SNMP, SQL, Oracle and Exchange blocks, the maintenance slots and
 * list properties, and finally one type-specific block chosen by the row's class. Settings left
 * empty or set to "{default}" fall back to the row's network group, which is queried at most once
 * per call and shared by every fallback. Named credentials come from the context's
 * omegacredentials set, and stored passwords go through Utilities.EncryptOrDecryptPassword only
 * when bDecrypt is true.
 */
using ValroVan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuaroVia;
using DrareVel;
using NorviRa;
using BrireVia;
using QuaroVia.Models;
using System.Data.Common;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using RalriTor;
using log4net;
using System.Management.Instrumentation;
using System.Security.AccessControl;
using LinqKit;
using GarroLia;
using System.Transactions;

namespace PelreVel
{
    public static partial class PelvatraAtlasExtensions
    {
        /// <summary>
        /// Builds the entity in a fixed order, and later steps rely on fields set by earlier ones.
        /// HostingEnv must exist before the hosting test reads it. The network-group cache must be
        /// shared by all fallbacks. The subclass ladder runs last, so it can overwrite type and
        /// subtype. bDecrypt only decides whether password columns pass through
        /// EncryptOrDecryptPassword, with their own logon and false; when it is false, every
        /// password field holds the column value as stored. Each lookup queries a context set
        /// directly, so one call may run several queries.
        /// </summary>
        public static OmegaCMDBXEntity GetEntity(this EntityTable server, QuaroViaContext context, bool bDecrypt = true)
        {
            // GetEntityType fills both strings from the row, and they seed type and subtype. Each
            // matched subclass branch later replaces type with its own literal, and VMware rows
            // with types 0 to 3 also replace subtype. The values set here therefore survive only
            // for rows that no branch matches, or for parts that a branch leaves alone.
            var typestring = "";
            var subtypestring = "";
            GetEntityType(server, out typestring, out subtypestring);

            // Columns with matching names are copied one to one. monitor_level is the only integer
            // turned into an enum in this initializer, with MonitorLevel.NORMAL passed to Int2Enum
            // as its second argument. record_header is dereferenced with no null check, so the row
            // must carry its header. Location and contact are copied raw and may still read
            // "{default}" until the block below resolves them.
            var entity = new OmegaCMDBXEntity
            {
                #region OmegaDbObject
                uuid = server.uuid,
                create_domain = server.record_header.create_domain,
                create_user = server.record_header.create_user,
                create_time_utc = server.record_header.create_time_utc,
                modify_time_utc = server.record_header.modify_time_utc,
                name = server.name,
                #endregion

                #region OmegaCommonEntity
                ping_blocked = server.ping_blocked,
                critical_flag = server.critical_flag,
                ignore_flag = server.ignore_flag,
                sysinfo_cache_minutes = server.sysinfo_cache_minutes,
                alias = server.alias,
                FQDN = server.FQDN,
                serial_number = server.serial_number,
                category = server.category,
                subcategory = server.subcategory,
                networkgroup = server.network_group,
                datastore = server.datastore,
                archive_repository = server.archive_repository,
                monitor_level = Int2EnumExtension.Int2Enum<MonitorLevel>(server.monitor_level, MonitorLevel.NORMAL),
                tier = server.tier,
                tag_1 = server.tag_1,
                tag_2 = server.tag_2,
                tag_3 = server.tag_3,
                location = server.location,
                contact = server.contact,
                description = server.description,
                default_alert = server.default_alert,
                default_email = server.default_email,
                default_sms = server.default_sms,
                default_alert_executor = server.default_alert_executor,
                TZ = server.TZ,
                bNoDST = server.bNoDST,
                TZ_QUERY_METHOD = server.TZ_QUERY_METHOD,
                #endregion

                AssociateEntity = server.AssociateEntity,
                cpu = server.cpu,
                processor = server.processor,
                core = server.core,
                memory = server.memory,
                HardwareUtc = server.HardwareUtc,

                type = typestring,
                subtype = subtypestring,
            };

            // networkGroupTable and its flag form a per-call lazy cache. The first fallback that
            // needs the network group runs the query and sets the flag. Every later fallback in
            // this call reuses the result, even when that result is null because no group matched.
            // A second query is never issued.
            NetworkGroupTable networkGroupTable = null;
            bool bNetworkGroupTableRetrieved = false;
            {
                // A location counts as unset when it is null, empty, or equal to "{default}" in
                // any letter case, because the true argument makes Compare ignore case. So
                // "{DEFAULT}" also falls back to the network group, while a value like "
                // {default}" with a space does not.
                if (string.IsNullOrEmpty(entity.location) || string.Compare(entity.location, "{default}", true) == 0)
                {
                    if (bNetworkGroupTableRetrieved == false)
                    {
                        // An entity with no network group is treated as belonging to the group
                        // named "First Network Group". That literal has to match a stored group
                        // name for the fallback to find anything.
                        string group_name = (string.IsNullOrEmpty(entity.networkgroup) ? "First Network Group" : entity.networkgroup);
                        // FirstOrDefault takes the first matching group with no ordering applied,
                        // so duplicate names resolve to whichever row the query yields first. It
                        // returns null when no group matches.
                        networkGroupTable = context.networkgroups.Where(m => m.name == group_name).FirstOrDefault();
                        bNetworkGroupTableRetrieved = true;
                    }
                    // When no group was found, the null-conditional yields null. A "{default}"
                    // location therefore becomes null rather than staying as the placeholder.
                    entity.location = networkGroupTable?.location;
                }
                // Same unset test as for location. If the location fallback already ran the query,
                // this branch reuses the cached group instead of querying again. Example: with
                // both fields "{default}", only one query runs.
                if (string.IsNullOrEmpty(entity.contact) || string.Compare(entity.contact, "{default}", true) == 0)
                {
                    if (bNetworkGroupTableRetrieved == false)
                    {
                        string group_name = (string.IsNullOrEmpty(entity.networkgroup) ? "First Network Group" : entity.networkgroup);
                        networkGroupTable = context.networkgroups.Where(m => m.name == group_name).FirstOrDefault();
                        bNetworkGroupTableRetrieved = true;
                    }
                    entity.contact = networkGroupTable?.contact;
                }
            }

            // Timeout and Retry are copied as stored, with no network-group fallback.
            entity.Timeout = server.Timeout;
            entity.Retry = server.Retry;
            // HostingEnv has to be converted before the test below reads it.
            // HostingEnvironment.NONE is passed to Int2Enum as its second argument.
            entity.HostingEnv = Int2EnumExtension.Int2Enum< HostingEnvironment>(server.HostingEnv, HostingEnvironment.NONE);
            // The branches are exclusive, so at most one of azure, vmware, xenhost and hyperv is
            // filled. Office365 and SQL MI rows take the Azure branch because of their class, even
            // when their HostingEnv column holds another value. Their own blocks later force
            // HostingEnv to AZURE to match.
            if (entity.HostingEnv == HostingEnvironment.AZURE || server is Office365Table || server is AzureSQLMITable)
            {
                // vpc falls back to false and the other Azure fields to null when the row has no
                // entityazure record, so the block is still built without one.
                entity.azure = new OmegaCMDBXEntityPropAzure
                {
                    internal_name = server.internal_name,
                    vpc = server.entityazure?.vpc ?? false,
                    resource_group = server.entityazure?.resource_group,
                    az_location = server.entityazure?.az_location,
                    subscription = server.entityazure?.subscription,
                    subscription_name = server.entityazure?.subscription_name,

                    Hosting = server.Hosting,
                };
                {
                    // The resolved name goes into a local variable. entity.azure.Hosting therefore
                    // keeps the raw value, including "{default}", and only the credential lookup
                    // uses the network group's azure column.
                    string Hosting = entity.azure.Hosting;
                    if (string.IsNullOrEmpty(Hosting) || string.Compare(Hosting, "{default}", true) == 0)
                    {
                        if (bNetworkGroupTableRetrieved == false)
                        {
                            string group_name = (string.IsNullOrEmpty(entity.networkgroup) ? "First Network Group" : entity.networkgroup);
                            networkGroupTable = context.networkgroups.Where(m => m.name == group_name).FirstOrDefault();
                            bNetworkGroupTableRetrieved = true;
                        }
                        Hosting = networkGroupTable?.azure;
                    }
                    // If the name is still empty after the fallback, no credential is looked up
                    // and entity.credentials stays as it was, possibly null.
                    if (!string.IsNullOrEmpty(Hosting))
                    {
                        // The search covers only Azure-typed credentials. A credential of another
                        // type with the same name is ignored, and if none is found, nothing is
                        // added.
                        var azureCred = (context.omegacredentials.OfType<OmegaCredentialAzureTable>().Where(m => m.name == Hosting).FirstOrDefault());
                        if (azureCred != null)
                        {
                            // credentials is created on first use, so it stays null for an entity
                            // with no resolved credential of any kind. Callers must handle both a
                            // null dictionary and a missing key. The keys written in this method
                            // are "azure", "vmware", "xen", "hyperv" and "snmp".
                            if (entity.credentials == null) entity.credentials = new Dictionary<string, OmegaCredential>();
                            entity.credentials["azure"] = azureCred != null ? azureCred.GetCredential(true) : null;
                        }
                    }
                }
            } else if (entity.HostingEnv == HostingEnvironment.VMWARE)
            {
                // Only VMware-hosted entities get this block. It describes where the entity runs,
                // separate from entity.vmware_object, which the subclass ladder fills for VMware
                // inventory rows.
                entity.vmware = new OmegaCMDBXEntityPropVMware
                {
                    internal_name = server.internal_name,
                    VMObjectId = server.VMObjectId,

                    Hosting = server.Hosting,
                };
                // bVCenter is read only from Windows server rows. For any other class it stays
                // unassigned on the new property object.
                if (server is WindowServerTable)
                {
                    WindowServerTable windowServerTable = (server as WindowServerTable);
                    entity.vmware.bVCenter = windowServerTable.bVCenter;
                }
                {
                    // Resolution mirrors the Azure branch. It falls back to the group's vmware
                    // column, searches VMware-typed credentials, and stores the result under the
                    // "vmware" key.
                    string Hosting = entity.vmware.Hosting;
                    if (string.IsNullOrEmpty(Hosting) || string.Compare(Hosting, "{default}", true) == 0)
                    {
                        if (bNetworkGroupTableRetrieved == false)
                        {
                            string group_name = (string.IsNullOrEmpty(entity.networkgroup) ? "First Network Group" : entity.networkgroup);
                            networkGroupTable = context.networkgroups.Where(m => m.name == group_name).FirstOrDefault();
                            bNetworkGroupTableRetrieved = true;
                        }
                        Hosting = networkGroupTable?.vmware;
                    }
                    if (!string.IsNullOrEmpty(Hosting))
                    {
                        var vmwareCred = (context.omegacredentials.OfType<OmegaCredentialVMwareTable>().Where(m => m.name == Hosting).FirstOrDefault());
                        if (vmwareCred != null)
                        {
                            if (entity.credentials == null) entity.credentials = new Dictionary<string, OmegaCredential>();
                            entity.credentials["vmware"] = vmwareCred != null ? vmwareCred.GetCredential(true) : null;
                        }
                    }
                }
            }else if (entity.HostingEnv == HostingEnvironment.XENSERVER)
            {
                // The credential for XenServer hosting is stored under the key "xen", not
                // "xenserver". An unset Hosting value falls back to the group's xenserver column.
                entity.xenhost = new OmegaCMDBXEntityPropXenHost
                {
                    internal_name = server.internal_name,

                    Hosting = server.Hosting
                };
                {
                    string Hosting = entity.xenhost.Hosting;
                    if (string.IsNullOrEmpty(Hosting) || string.Compare(Hosting, "{default}", true) == 0)
                    {
                        if (bNetworkGroupTableRetrieved == false)
                        {
                            string group_name = (string.IsNullOrEmpty(entity.networkgroup) ? "First Network Group" : entity.networkgroup);
                            networkGroupTable = context.networkgroups.Where(m => m.name == group_name).FirstOrDefault();
                            bNetworkGroupTableRetrieved = true;
                        }
                        Hosting = networkGroupTable?.xenserver;
                    }
                    if (!string.IsNullOrEmpty(Hosting))
                    {
                        var xenCred = (context.omegacredentials.OfType<OmegaCredentialXenTable>().Where(m => m.name == Hosting).FirstOrDefault());
                        if (xenCred != null)
                        {
                            if (entity.credentials == null) entity.credentials = new Dictionary<string, OmegaCredential>();
                            entity.credentials["xen"] = xenCred != null ? xenCred.GetCredential(true) : null;
                        }
                    }
                }
            }
            else if (entity.HostingEnv == HostingEnvironment.HYPERV)
            {
                // Hyper-V hosting copies no internal_name. Only the Hosting name is copied, and it
                // is resolved through the group's hyperv column like the other hosting kinds.
                entity.hyperv = new OmegaCMDBXEntityPropHyperVHost
                {
                    Hosting = server.Hosting
                };
                {
                    string Hosting = entity.hyperv.Hosting;
                    if (string.IsNullOrEmpty(Hosting) || string.Compare(Hosting, "{default}", true) == 0)
                    {
                        if (bNetworkGroupTableRetrieved == false)
                        {
                            string group_name = (string.IsNullOrEmpty(entity.networkgroup) ? "First Network Group" : entity.networkgroup);
                            networkGroupTable = context.networkgroups.Where(m => m.name == group_name).FirstOrDefault();
                            bNetworkGroupTableRetrieved = true;
                        }
                        Hosting = networkGroupTable?.hyperv;
                    }
                    if (!string.IsNullOrEmpty(Hosting))
                    {
                        var hypervCred = (context.omegacredentials.OfType<OmegaCredentialHyperVTable>().Where(m => m.name == Hosting).FirstOrDefault());
                        if (hypervCred != null)
                        {
                            if (entity.credentials == null) entity.credentials = new Dictionary<string, OmegaCredential>();
                            entity.credentials["hyperv"] = hypervCred != null ? hypervCred.GetCredential(true) : null;
                        }
                    }
                }
            }

            // SNMP does not depend on the hosting branch. An entity can therefore hold both a
            // hosting credential and an "snmp" credential in the same dictionary. The block exists
            // only when the row has an entitysnmp record.
            if (server.entitysnmp != null)
            {
                entity.snmp = new OmegaCMDBXEntityPropSnmp
                {
                    SysObjectId = server.entitysnmp.SysObjectId,

                    Hosting = server.entitysnmp.Hosting,
                };
                {
                    // Unlike the hosting kinds, the raw name comes from entitysnmp.Hosting rather
                    // than from the row's Hosting column. The fallback still comes from the
                    // network group's snmp column.
                    string Hosting = entity.snmp.Hosting;
                    if (string.IsNullOrEmpty(Hosting) || string.Compare(Hosting, "{default}", true) == 0)
                    {
                        if (bNetworkGroupTableRetrieved == false)
                        {
                            string group_name = (string.IsNullOrEmpty(entity.networkgroup) ? "First Network Group" : entity.networkgroup);
                            networkGroupTable = context.networkgroups.Where(m => m.name == group_name).FirstOrDefault();
                            bNetworkGroupTableRetrieved = true;
                        }
                        Hosting = networkGroupTable?.snmp;
                    }
                    if (!string.IsNullOrEmpty(Hosting))
                    {
                        var snmpCred = (context.omegacredentials.OfType<OmegaCredentialSnmpTable>().Where(m => m.name == Hosting).FirstOrDefault());
                        if (snmpCred != null)
                        {
                            if (entity.credentials == null) entity.credentials = new Dictionary<string, OmegaCredential>();
                            entity.credentials["snmp"] = snmpCred != null ? snmpCred.GetCredential(true) : null;
                        }
                    }
                }
            }

            // The SQL block is built only for rows with an entitysql record. Each password in it
            // is passed to EncryptOrDecryptPassword together with its own instance's logon.
            // TrustServerCertificate and Encrypt are copied for the main instance and for every
            // other instance.
            if (server.entitysql != null)
            {
                entity.sql = new OmegaCMDBXEntityPropSQL
                {
                    instance = server.entitysql.instance,
                    port = server.entitysql.port,
                    database = server.entitysql.database,
                    sql_logon = server.entitysql.Logon,
                    sql_password = bDecrypt ? Utilities.EncryptOrDecryptPassword(server.entitysql.Logon, server.entitysql.Password, false) : server.entitysql.Password,
                    impersonation = server.entitysql.impersonation,
                    TrustServerCertificate = server.entitysql.TrustServerCertificate,
                    Encrypt = server.entitysql.Encrypt,
                };
                // impersonation names a password credential, and it applies only to the main
                // instance. When the credential is found, its logon and password are added next to
                // sql_logon and sql_password, which stay unchanged. An unknown name leaves
                // impersonation_user and impersonation_password unassigned.
                if (!string.IsNullOrEmpty(entity.sql.impersonation))
                {
                    var sqlCred = (context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(m => m.name == entity.sql.impersonation).FirstOrDefault());
                    if (sqlCred != null)
                    {
                        entity.sql.impersonation_user = sqlCred.logon;
                        entity.sql.impersonation_password = bDecrypt ? Utilities.EncryptOrDecryptPassword(sqlCred.logon, sqlCred.password, false) : sqlCred.password;
                    }
                }
                // The null-conditional plus "> 0" treats a missing collection and an empty one
                // alike: sqlotherinstances stays null instead of becoming an empty list. Instances
                // are ordered by instance name, so stored names "SQL2" and "DEV" come out as
                // "DEV", then "SQL2".
                if (server.entitysql.entitysqlotherinstances?.Count > 0)
                {
                    entity.sql.sqlotherinstances = new List<OmegaCMDBXEntityPropSQLInstance>();
                    foreach (var eosi in server.entitysql.entitysqlotherinstances.OrderBy(m => m.instance).ToList())
                    {
                        entity.sql.sqlotherinstances.Add(new OmegaCMDBXEntityPropSQLInstance {
                            instance = eosi.instance,
                            port = eosi.port,
                            database = eosi.database,
                            sql_logon = eosi.Logon,
                            sql_password = bDecrypt ? Utilities.EncryptOrDecryptPassword(eosi.Logon, eosi.Password, false) : eosi.Password,
                            TrustServerCertificate = eosi.TrustServerCertificate,
                            Encrypt = eosi.Encrypt,
                        });
                    }
                }
            }

            // Oracle follows the SQL pattern: the main connection from entityoracle, its password
            // decoded with its own logon, and extra instances only when there is at least one.
            if (server.entityoracle != null)
            {
                entity.oracle = new OmegaCMDBXEntityPropOracle
                {
                    port = server.entityoracle.port,
                    service_name = server.entityoracle.service_name,
                    logon = server.entityoracle.Logon,
                    password = bDecrypt ? Utilities.EncryptOrDecryptPassword(server.entityoracle.Logon, server.entityoracle.Password, false) : server.entityoracle.Password,
                };
                // An empty or missing collection leaves oracleotherinstances null. Otherwise the
                // entries are ordered by service_name and each password is decoded with that
                // entry's logon.
                if (server.entityoracle.entityoracleotherinstances?.Count > 0)
                {
                    entity.oracle.oracleotherinstances = new List<OmegaCMDBXEntityPropOracleInstance>();
                    foreach (var eoso in server.entityoracle.entityoracleotherinstances.OrderBy(m => m.service_name).ToList())
                    {
                        entity.oracle.oracleotherinstances.Add(new OmegaCMDBXEntityPropOracleInstance
                        {
                            port = eoso.port,
                            service_name = eoso.service_name,
                            logon = eoso.Logon,
                            password = bDecrypt ? Utilities.EncryptOrDecryptPassword(eoso.Logon, eoso.Password, false) : eoso.Password,
                        });
                    }
                }
            }

            // Exchange settings are copied exactly as stored. No credential is resolved and no
            // password is decoded for this block.
            if (server.entityexchange != null)
            {
                entity.exchange = new OmegaCMDBXEntityPropExchange
                {
                    version = server.entityexchange.version,
                    connection_uri = server.entityexchange.connection_uri,
                    exchange_auth = server.entityexchange.exchange_auth,
                    exchange_ssl = server.entityexchange.exchange_ssl,
                    exchange_cluster_nodes = server.entityexchange.exchange_cluster_nodes,
                };
            }

            // The FN and FS fields are copied as stored, with no defaulting or conversion.
            entity.FN1 = server.FN1;
            entity.FN2 = server.FN2;
            entity.FN3 = server.FN3;
            entity.FS1 = server.FS1;
            entity.FS2 = server.FS2;
            entity.FS3 = server.FS3;
            // Owner and suspension fields are copied as stored. This method does not compare
            // SuspendedStartUtc or SuspendedUntilUtc with the current time.
            entity.OwnerAccounts = server.OwnerAccounts;
            entity.SuspensionMode = server.SuspensionMode;
            entity.SuspendedStartUtc = server.SuspendedStartUtc;
            entity.SuspendedUntilUtc = server.SuspendedUntilUtc;
            entity.SuspensionCollectData = server.SuspensionCollectData;
            // The schedule gets ten empty entries before any slot is set, so indexes 0 through 9
            // already exist when SetMaintenanceScheduleSlot receives them.
            entity.MaintenanceSchedule = new List<OmegaCMDBXEntityMaint>();
            for (int slot = 0; slot < 10; ++slot)
            {
                entity.MaintenanceSchedule.Add(new OmegaCMDBXEntityMaint());
            }
            entity.MaintenanceUseLocalTZ = server.MaintenanceUseLocalTZ;
            entity.MaintenaceCollectData = server.MaintenaceCollectData;
            // The unsuffixed maintenance columns go to slot 0, and the columns suffixed _1 to _9
            // go to the slot with the same number. Example: MaintenanceStart_3, MaintenanceEnd_3
            // and MaintenanceCalendar_3 fill slot 3.
            SetMaintenanceScheduleSlot(entity, 0, server.MaintenanceStart, server.MaintenanceEnd, server.MaintenanceCalendar);
            SetMaintenanceScheduleSlot(entity, 1, server.MaintenanceStart_1, server.MaintenanceEnd_1, server.MaintenanceCalendar_1);
            SetMaintenanceScheduleSlot(entity, 2, server.MaintenanceStart_2, server.MaintenanceEnd_2, server.MaintenanceCalendar_2);
            SetMaintenanceScheduleSlot(entity, 3, server.MaintenanceStart_3, server.MaintenanceEnd_3, server.MaintenanceCalendar_3);
            SetMaintenanceScheduleSlot(entity, 4, server.MaintenanceStart_4, server.MaintenanceEnd_4, server.MaintenanceCalendar_4);
            SetMaintenanceScheduleSlot(entity, 5, server.MaintenanceStart_5, server.MaintenanceEnd_5, server.MaintenanceCalendar_5);
            SetMaintenanceScheduleSlot(entity, 6, server.MaintenanceStart_6, server.MaintenanceEnd_6, server.MaintenanceCalendar_6);
            SetMaintenanceScheduleSlot(entity, 7, server.MaintenanceStart_7, server.MaintenanceEnd_7, server.MaintenanceCalendar_7);
            SetMaintenanceScheduleSlot(entity, 8, server.MaintenanceStart_8, server.MaintenanceEnd_8, server.MaintenanceCalendar_8);
            SetMaintenanceScheduleSlot(entity, 9, server.MaintenanceStart_9, server.MaintenanceEnd_9, server.MaintenanceCalendar_9);
            // The helpers called here are members of this static class, and each receives the row
            // itself. None of them is given the context.
            entity.LicensedProductList = GetLicensedVendors(server);
            entity.ApplicationList = GetApplications(server);
            entity.RoleList = GetRoles(server);
            entity.LogicDependencyList = GetDependencyList(server);
            entity.preferred_engines = GetPrefereEngineList(server);

            // ExtendedPropertyList is null when the row has no extended property collection.
            // Otherwise it is sorted by Vendor, then Key. Example: (B,x), (A,z), (A,y) becomes
            // (A,y), (A,z), (B,x).
            entity.ExtendedPropertyList = server.entityextendedpropertys?.OrderBy(m => m.Vendor).ThenBy(m => m.Key).Select(m => new OmegaCMDBXExtendedProp {
                Vendor = m.Vendor,
                Key = m.Key,
                Value = m.Value,
            }).ToList();

            // The subclass tests form an else-if ladder, so a row gets at most one type-specific
            // block, and the first test that matches wins. A class that matches no test keeps type
            // and subtype from GetEntityType and gets no block.
            if (server is WindowServerTable)
            {
                // Each matched branch overwrites type with a fixed literal: windows, unix, ip,
                // as400, xenserver, windows_cluster, printer_queue, vmware, internet_object,
                // office365, sqlmi, generic, link or eap.
                entity.type = "windows";
                entity.FQDN = server.FQDN;
                WindowServerTable windowsServerTable = (server as WindowServerTable);
                // Stored Logon and Password are set first, so they stay in effect when Auth is
                // empty or names no password credential. FileAuditPaths and ShareAuditPaths are
                // split on newlines into arrays; they become null, not empty arrays, when the
                // column is null or empty.
                entity.windows = new OmegaCMDBXEntityPropWindows
                {
                    Domain = windowsServerTable.domain,
                    Cluster = windowsServerTable.cluster,
                    netbios = windowsServerTable.NETBIOS,
                    bWS = windowsServerTable.bWS,
                    os = windowsServerTable.OS,
                    sp = windowsServerTable.service_pack,
                    version = windowsServerTable.version,
                    b64Bit = windowsServerTable.b64Bit,
                    ou = windowsServerTable.OU,
                    bDomainController = windowsServerTable.bDomainController,

                    Logon = windowsServerTable.Logon,
                    Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(windowsServerTable.Logon, windowsServerTable.Password, false) : windowsServerTable.Password,

                    Auth = windowsServerTable.Auth,
                    Impersonation = windowsServerTable.Impersonation,
                    bPSHttps = windowsServerTable.bPSHttps,
                    PSPort = windowsServerTable.PSPort,

                    RDPAuth = windowsServerTable.RDPAuth,
                    RDPAdminConsole = windowsServerTable.RDPAdminConsole,
                    RDPPort = windowsServerTable.RDPPort,
                    RDPUseMSTSC = windowsServerTable.RDPUseMSTSC,

                    DrivesNotMonitored = windowsServerTable.DrivesNotMonitored,

                    EventLogAPI = windowsServerTable.EventLogAPI,

                    FileAuditPaths = string.IsNullOrEmpty(windowsServerTable.FileAuditPaths) ? null : windowsServerTable.FileAuditPaths.ParseStringByNewLine().ToArray(),
                    ShareAuditPaths = string.IsNullOrEmpty(windowsServerTable.ShareAuditPaths) ? null : windowsServerTable.ShareAuditPaths.ParseStringByNewLine().ToArray(),
                    CorrelateShareAuditEvent = windowsServerTable.CorrelateShareAuditEvent,


                    DedicatedProcess = windowsServerTable.DedicatedProcess,

                    KB5003635 = windowsServerTable.KB5003635,
                    UseWMI = windowsServerTable.UseWMI,
                };

                // A named Auth credential overrides the stored logon and password. If the name
                // matches nothing, the stored values stay. The overriding password is decoded with
                // the credential's own logon, not the row's.
                if (!string.IsNullOrEmpty(windowsServerTable.Auth))
                {
                    var authCred = context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(m => m.name == windowsServerTable.Auth).FirstOrDefault();
                    if (authCred != null)
                    {
                        entity.windows.Logon = authCred?.logon;
                        entity.windows.Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(authCred.logon, authCred.password, false) : authCred.password;
                    }
                }
                // RDPAuth works the same way but fills RDPUser and RDPPassword, which otherwise
                // stay unassigned. The main Logon and Password are not touched by this lookup.
                if (!string.IsNullOrEmpty(windowsServerTable.RDPAuth))
                {
                    var rdpCred = context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(m => m.name == windowsServerTable.RDPAuth).FirstOrDefault();
                    if (rdpCred != null)
                    {
                        entity.windows.RDPUser = rdpCred?.logon;
                        entity.windows.RDPPassword = bDecrypt ? Utilities.EncryptOrDecryptPassword(rdpCred.logon, rdpCred.password, false) : rdpCred.password;
                    }
                }
            }
            else if (server is UnixServerTable)
            {
                entity.type = "unix";
                UnixServerTable unixServerTable = (server as UnixServerTable);
                // Only Password is passed through EncryptOrDecryptPassword in this block.
                // ElevatePassword is copied exactly as stored, even when bDecrypt is true.
                entity.unix = new OmegaCMDBXEntityPropUnix
                {
                    alternative_ipaddress = unixServerTable.alternative_ipaddress,
                    Domain = unixServerTable.domain,
                    os = unixServerTable.OS,
                    version = unixServerTable.version,
                    b64Bit =  unixServerTable.b64Bit,

                    Logon = unixServerTable.Logon,
                    Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(unixServerTable.Logon, unixServerTable.Password, false) : unixServerTable.Password,

                    Auth = unixServerTable.Auth,
                    Impersonation = unixServerTable.Impersonation,

                    Port = unixServerTable.Port,
                    UnixRuleEngine = unixServerTable.UnixRuleEngine,
                    RelayHosts = unixServerTable.RelayHosts,
                    bUseRelaySequential = unixServerTable.bUseRelaySequential,
                    bUsePLink = unixServerTable.bUsePLink,
                    SSHTimeout = unixServerTable.SSHTimeout,
                    PPK = unixServerTable.PPK,
                    PlinkOtherParameters = unixServerTable.PlinkOtherParameters,

                    LogonPrompt = unixServerTable.LogonPrompt,
                    PasswordPrompt = unixServerTable.PasswordPrompt,
                    ShellPrompt = unixServerTable.ShellPrompt,
                    TerminalType = unixServerTable.TerminalType,
                    ExtraAfterPassword = unixServerTable.ExtraAfterPassword,
                    InititalScript = unixServerTable.InititalScript,

                    DirCommand = unixServerTable.DirCommand,
                    DirColumn = unixServerTable.DirColumn,

                    ElevatePassword = unixServerTable.ElevatePassword,
                    RequireDismissBanner = unixServerTable.RequireDismissBanner,
                };
                // The Auth override follows the same rule as for Windows servers: it replaces
                // Logon and Password only when the named credential exists.
                if (!string.IsNullOrEmpty(unixServerTable.Auth))
                {
                    var authCred = context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(m => m.name == unixServerTable.Auth).FirstOrDefault();
                    if (authCred != null)
                    {
                        entity.unix.Logon = authCred?.logon;
                        entity.unix.Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(authCred.logon, authCred.password, false) : authCred.password;
                    }
                }
                // Column values map to enum members by the cases below, not by enum position. 0
                // gives aproveo_evo, and 1 or any unlisted value falls to unix through the shared
                // default label. Example: a CommOption of 7 yields UnixCommOption.unix.
                switch(unixServerTable.CommOption)
                {
                    case 0:  // aproveo evo
                        entity.unix.CommOption = UnixCommOption.aproveo_evo;
                        break;
                    case 1: // unix
                    default:
                        entity.unix.CommOption = UnixCommOption.unix;
                        break;
                    case 2:  // aproveo
                        entity.unix.CommOption = UnixCommOption.aproveo;
                        break;
                    case 3:  // ssh
                        entity.unix.CommOption = UnixCommOption.ssh;
                        break;
                    case 4:
                        entity.unix.CommOption = UnixCommOption.ssh_corp;
                        break;
                }
                // 0 and unlisted values give uid, 1 gives manual and 2 gives noshell. Example: a
                // LogonOption of -1 yields uid.
                switch (unixServerTable.LogonOption)
                {
                    case 0: default: entity.unix.LogonOption = UnixLogonOption.uid; break;
                    case 1: entity.unix.LogonOption = UnixLogonOption.manual; break;
                    case 2: entity.unix.LogonOption = UnixLogonOption.noshell; break;
                }

            }
            else if (server is IpDeviceTable)
            {
                entity.type = "ip";
                IpDeviceTable ipDevice = (server as IpDeviceTable);
                // The device fields are copied as stored. bIgnoreDisabledPorts is passed through,
                // but this method filters no ports by it.
                entity.ip = new OmegaCMDBXEntityPropIp
                {
                    alternative_ipaddress = ipDevice.alternative_ipaddress,
                    mac_address = ipDevice.mac_address,
                    vendor = ipDevice.vendor,
                    make = ipDevice.make,
                    model = ipDevice.model,
                    bIgnoreDisabledPorts = ipDevice.bIgnoreDisabledPorts,
                    AP = ipDevice.AP,
                    WifiScript = ipDevice.WifiScript,
                    bUseMeraki = ipDevice.bUseMeraki,
                    guestSSIDs = ipDevice.guestSSIDs,
                };
                // Ports are built only when ipdeviceports is not null, and so are the neighbors,
                // console and backup blocks nested inside this test. A device with a null port
                // collection gets none of the four, even if it has console or backup records.
                if (ipDevice.ipdeviceports != null)
                {
                    entity.ip.ports = new List<OmegaCMDBXEntityPropIpDevicePort>();
                    // Each stored port becomes one entry carrying its own tags, tier and ignore
                    // flag. Ports with ignore_flag set are still included.
                    ipDevice.ipdeviceports.ToList().ForEach(m =>
                    {
                        OmegaCMDBXEntityPropIpDevicePort ipDevicePort = new OmegaCMDBXEntityPropIpDevicePort
                        {
                            port = m.port,
                            mac_address = m.mac_address,
                            ifindex = m.ifindex,
                            ifdesc = m.ifdesc,
                            ifname = m.ifname,
                            ifalias = m.ifalias,
                            line_speed = m.line_speed,
                            vlan = m.vlan,
                            type = m.type,
                            tier = m.tier,
                            tag_1 = m.tag_1,
                            tag_2 = m.tag_2,
                            tag_3 = m.tag_3,
                            ignore_flag = m.ignore_flag,
                            is_wan_port = m.is_wan_port,
                            description = m.description,
                        };
                        entity.ip.ports.Add(ipDevicePort);
                    });
                    // Ports are sorted by the name GetNativePortName returns, using
                    // string.Compare's default culture-sensitive text comparison. Numbers are
                    // compared as text, so "Gi1/10" sorts before "Gi1/2".
                    entity.ip.ports.Sort((m1, m2) =>
                    {
                        var s1 = m1.GetNativePortName();
                        var s2 = m2.GetNativePortName();
                        return string.Compare(s1, s2);
                    });
                    // Neighbors keep the order in which the collection yields them and are not
                    // sorted, unlike ports. neighbors stays null when the collection is null.
                    if (ipDevice.ipdeviceneighbors != null)
                    {
                        entity.ip.neighbors = new List<OmegaCMDBXEntityPropIpDeviceNeighbor>();
                        ipDevice.ipdeviceneighbors.ToList().ForEach(m =>
                        {
                            OmegaCMDBXEntityPropIpDeviceNeighbor ipDeviceNeighbor = new OmegaCMDBXEntityPropIpDeviceNeighbor
                            {
                                neighbor_sysname = m.neighbor_sysname,
                                neighbor_mac_address = m.neighbor_mac_address,
                                neighbor_ip_address = m.neighbor_ip_address,
                                neighbor_port_name = m.neighbor_port_name,
                                local_ifindex = m.local_ifindex,
                                neighbor_polling_method = m.neighbor_polling_method,
                            };
                            entity.ip.neighbors.Add(ipDeviceNeighbor);
                        });
                    }
                    // The console's Logon and Password come from the device row, not from
                    // ipdeviceconsole, and ElevatePassword is also decoded with the device logon.
                    // CommOption and LogonOption are converted with Int2Enum without a second
                    // argument.
                    if (ipDevice.ipdeviceconsole != null)
                    {
                        entity.ip.console = new OmegaCMDBXEntityPropIpDeviceConsole
                        {
                            Logon = ipDevice.Logon,
                            Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(ipDevice.Logon, ipDevice.Password, false) : ipDevice.Password,
                            CommOption = Int2EnumExtension.Int2Enum<DeviceCommOption>(ipDevice.ipdeviceconsole.CommOption),
                            Port = ipDevice.ipdeviceconsole.Port,
                            LogonOption = Int2EnumExtension.Int2Enum<UnixLogonOption>(ipDevice.ipdeviceconsole.LogonOption),
                            SSHTimeout = ipDevice.ipdeviceconsole.SSHTimeout,
                            StepTimeout = ipDevice.ipdeviceconsole.StepTimeout,
                            PPK = ipDevice.ipdeviceconsole.PPK,
                            PlinkOtherParameters = ipDevice.ipdeviceconsole.PlinkOtherParameters,
                            LogonPrompt = ipDevice.ipdeviceconsole.LogonPrompt,
                            PasswordPrompt = ipDevice.ipdeviceconsole.PasswordPrompt,
                            RequireElevate = ipDevice.ipdeviceconsole.RequireElevate,
                            ElevateCommand = ipDevice.ipdeviceconsole.ElevateCommand,
                            TerminalCommand = ipDevice.ipdeviceconsole.TerminalCommand,
                            TerminalPrompt = ipDevice.ipdeviceconsole.TerminalPrompt,
                            ElevatePassword = bDecrypt ? Utilities.EncryptOrDecryptPassword(ipDevice.Logon, ipDevice.ipdeviceconsole.ElevatePassword, false) : ipDevice.ipdeviceconsole.ElevatePassword,
                            RequireDismissBanner = ipDevice.ipdeviceconsole.RequireDismissBanner,
                            ShowMacAddressTable = ipDevice.ipdeviceconsole.ShowMacAddressTable,
                            ShowMacAddressMacColumn = ipDevice.ipdeviceconsole.ShowMacAddressMacColumn,
                            ShowMacAddressPortColumn = ipDevice.ipdeviceconsole.ShowMacAddressPortColumn,
                            ShowARPTable = ipDevice.ipdeviceconsole.ShowARPTable,
                            ShowARPMacColumn = ipDevice.ipdeviceconsole.ShowARPMacColumn,
                            ShowARPIPColumn = ipDevice.ipdeviceconsole.ShowARPIPColumn,
                        };
                    }
                    // The three backup command groups are copied slot for slot. CommOption is
                    // converted to IpDeviceBackup with Int2Enum, and no password is involved in
                    // this block.
                    if (ipDevice.ipdevicebackup != null)
                    {
                        entity.ip.backup = new OmegaCMDBXEntityPropIpDeviceBackup
                        {
                            CommOption = Int2EnumExtension.Int2Enum<IpDeviceBackup>(ipDevice.ipdevicebackup.CommOption),
                            SCPSourcePath = ipDevice.ipdevicebackup.SCPSourcePath,
                            SCPDestinationPath = ipDevice.ipdevicebackup.SCPDestinationPath,
                            SCPAppendDateTimeSufix = ipDevice.ipdevicebackup.SCPAppendDateTimeSufix,
                            SCPTestChange = ipDevice.ipdevicebackup.SCPTestChange,
                            KeepLastVersions = ipDevice.ipdevicebackup.KeepLastVersions,

                            BackupCommand_1 = ipDevice.ipdevicebackup.BackupCommand_1,
                            BackupCommandTimeout_1 = ipDevice.ipdevicebackup.BackupCommandTimeout_1,
                            IgnoreLines_1 = ipDevice.ipdevicebackup.IgnoreLines_1,
                            Validator_1 = ipDevice.ipdevicebackup.Validator_1,
                            SkipBeforeValidator_1 = ipDevice.ipdevicebackup.SkipBeforeValidator_1,
                            IgnoreLinePattern_1 = ipDevice.ipdevicebackup.IgnoreLinePattern_1,

                            BackupCommand_2 = ipDevice.ipdevicebackup.BackupCommand_2,
                            BackupCommandTimeout_2 = ipDevice.ipdevicebackup.BackupCommandTimeout_2,
                            IgnoreLines_2 = ipDevice.ipdevicebackup.IgnoreLines_2,
                            Validator_2 = ipDevice.ipdevicebackup.Validator_2,
                            SkipBeforeValidator_2 = ipDevice.ipdevicebackup.SkipBeforeValidator_2,
                            IgnoreLinePattern_2 = ipDevice.ipdevicebackup.IgnoreLinePattern_2,

                            BackupCommand_3 = ipDevice.ipdevicebackup.BackupCommand_3,
                            BackupCommandTimeout_3 = ipDevice.ipdevicebackup.BackupCommandTimeout_3,
                            IgnoreLines_3 = ipDevice.ipdevicebackup.IgnoreLines_3,
                            Validator_3 = ipDevice.ipdevicebackup.Validator_3,
                            SkipBeforeValidator_3 = ipDevice.ipdevicebackup.SkipBeforeValidator_3,
                            IgnoreLinePattern_3 = ipDevice.ipdevicebackup.IgnoreLinePattern_3,
                        };
                    }
                }
            }
            else if (server is AS400ServerTable)
            {
                entity.type = "as400";
                AS400ServerTable as400Server = (server as AS400ServerTable);
                // AS400 rows copy Port and bUseUTC as stored. Logon and Password start from the
                // row's columns before the Auth override below.
                entity.as400 = new OmegaCMDBXEntityPropAS400
                {
                    alternative_ipaddress = as400Server.alternative_ipaddress,
                    internal_name = as400Server.internal_name,

                    Logon = as400Server.Logon,
                    Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(as400Server.Logon, as400Server.Password, false) : as400Server.Password,

                    Port = as400Server.Port,
                    bUseUTC = as400Server.bUseUTC,

                    Auth = as400Server.Auth,
                    Impersonation = as400Server.Impersonation,
                };
                // The same Auth override applies here: a credential found by name replaces the
                // AS400 logon and password, and a missing name leaves the stored pair.
                if (!string.IsNullOrEmpty(as400Server.Auth))
                {
                    var authCred = context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(m => m.name == as400Server.Auth).FirstOrDefault();
                    if (authCred != null)
                    {
                        entity.as400.Logon = authCred?.logon;
                        entity.as400.Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(authCred.logon, authCred.password, false) : authCred.password;
                    }
                }
            }
            else if (server is XenServerTable)
            {
                entity.type = "xenserver";
                XenServerTable xenServer = (server as XenServerTable);
                // This is the XenServer object itself, stored in entity.xen. It is distinct from
                // entity.xenhost, which the hosting branch fills for entities hosted on XenServer.
                entity.xen = new OmegaCMDBXEntityPropXenServer
                {
                    alternative_ipaddress = xenServer.alternative_ipaddress,
                    internal_name = xenServer.internal_name,
                    Port = xenServer.Port,

                    Logon = xenServer.Logon,
                    Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(xenServer.Logon, xenServer.Password, false) : xenServer.Password,

                    Auth = xenServer.Auth,
                    Impersonation = xenServer.Impersonation,
                };
                // A named Auth credential replaces the stored XenServer logon and password,
                // decoded with the credential's own logon.
                if (!string.IsNullOrEmpty(xenServer.Auth))
                {
                    var authCred = context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(m => m.name == xenServer.Auth).FirstOrDefault();
                    if (authCred != null)
                    {
                        entity.xen.Logon = authCred?.logon;
                        entity.xen.Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(authCred.logon, authCred.password, false) : authCred.password;
                    }
                }
            }
            else if (server is WindowClusterTable)
            {
                entity.type = "windows_cluster";
                WindowClusterTable windowCluster = (server as WindowClusterTable);
                // Cluster rows start from their own Logon and Password. The Auth override below
                // may replace both.
                entity.cluster = new OmegaCMDBXEntityPropCluster
                {
                    cluster = windowCluster.cluster,
                    internal_name = windowCluster.internal_name,
                    Auth = windowCluster.Auth,

                    Logon = windowCluster.Logon,
                    Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(windowCluster.Logon, windowCluster.Password, false) : windowCluster.Password,

                    Impersonation = windowCluster.Impersonation,
                };
                if (!string.IsNullOrEmpty(windowCluster.Auth))
                {
                    var authCred = context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(m => m.name == windowCluster.Auth).FirstOrDefault();
                    if (authCred != null)
                    {
                        entity.cluster.Logon = authCred?.logon;
                        entity.cluster.Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(authCred.logon, authCred.password, false) : authCred.password;
                    }
                }
                // Only the values 1 to 4 are mapped. Any other value, including 0, leaves
                // cluster.type as the new OmegaCMDBXEntityPropCluster initialized it.
                switch (windowCluster.type)
                {
                    case 1: entity.cluster.type = WindowsClusterObjectType.windows; break;
                    case 2: entity.cluster.type = WindowsClusterObjectType.enterprise; break;
                    case 3: entity.cluster.type = WindowsClusterObjectType.exchange; break;
                    case 4: entity.cluster.type = WindowsClusterObjectType.appfabric; break;
                }
            }
            else if (server is PrinterQueueTable)
            {
                entity.type = "printer_queue";
                PrinterQueueTable printerQueue = (server as PrinterQueueTable);
                // Printer queues copy an Auth name, but this method runs no credential lookup for
                // them. The stored Logon and Password are returned even when Auth names a
                // credential.
                entity.printer = new OmegaCMDBXEntityPropPrinter
                {
                    internal_name = printerQueue.internal_name,

                    computer = printerQueue.COMPUTER,
                    share_name = printerQueue.SHARE_NAME,
                    local_name = printerQueue.LOCAL_NAME,
                    method = printerQueue.METHOD,

                    Logon = printerQueue.Logon,
                    Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(printerQueue.Logon, printerQueue.Password, false) : printerQueue.Password,

                    Auth = printerQueue.Auth,
                    Impersonation = printerQueue.Impersonation,

                    bPSHttps = printerQueue.bPSHttps,
                    PSPort = printerQueue.PSPort,
                };
            }
            else if (server is VMwareObjectTable)
            {
                entity.type = "vmware";
                VMwareObjectTable vm = (server as VMwareObjectTable);
                {
                    // entity.vmware_object describes the VMware inventory object itself.
                    // entity.vmware, filled earlier, describes where an entity is hosted.
                    entity.vmware_object = new OmegaCMDBXEntityPropVMObject();
                    entity.vmware_object.internal_name = vm.internal_name;
                    // Only type 0 (ESX) copies host and SSH settings; types 1 to 3 set just
                    // subtype and the enum. An unlisted value sets neither, so subtype keeps the
                    // value from GetEntityType and vmware_object.type is left unassigned.
                    switch (vm.type)
                    {
                        case 0:
                            entity.subtype = "esx";
                            entity.vmware_object.type = VMwareObjectType.ESX;
                            entity.vmware_object.domain = vm.domain;
                            entity.vmware_object.alternative_ipaddress = vm.alternative_ipaddress;
                            entity.vmware_object.os = vm.OS;
                            entity.vmware_object.version = vm.version;
                            entity.vmware_object.SSHPort = vm.SSHPort;
                            entity.vmware_object.SSHTimeout = vm.SSHTimeout;
                            entity.vmware_object.PPK = vm.PPK;
                            entity.vmware_object.bUsePLink = vm.bUsePLink;
                            entity.vmware_object.PlinkOtherParameters = vm.PlinkOtherParameters;
                            // 0 and unlisted values give ESXLogonOption.uuid; 1 gives manual and 2
                            // gives noshell.
                            switch(vm.LogonOption)
                            {
                                case 0: default: entity.vmware_object.LogonOption = ESXLogonOption.uuid; break;
                                case 1: entity.vmware_object.LogonOption = ESXLogonOption.manual; break;
                                case 2: entity.vmware_object.LogonOption = ESXLogonOption.noshell; break;
                            }
                            break;
                        case 1:
                            entity.subtype = "vm_datacenter";
                            entity.vmware_object.type = VMwareObjectType.Datacenter;
                            break;
                        case 2:
                            entity.subtype = "vm_cluster";
                            entity.vmware_object.type = VMwareObjectType.Cluster;
                            break;
                        case 3:
                            entity.subtype = "vm_rspl";
                            entity.vmware_object.type = VMwareObjectType.ResourcePool;
                            break;
                    }
                }
            }
            else if (server is InternetObjectTable)
            {
                entity.type = "internet_object";
                InternetObjectTable io = (server as InternetObjectTable);
                // Internet objects start from their stored credentials. The fields that depend on
                // the type are filled by the switch below.
                entity.internet_object = new OmegaCMDBXEntityPropInternetObject
                {
                    internal_name = io.internal_name,

                    Logon = io.Logon,
                    Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(io.Logon, io.Password, false) : io.Password,

                    Auth = io.Auth,
                    Impersonation = io.Impersonation,

                    Port = io.Port,
                    AuthMode = io.AuthMode,
                    SSLMode = io.SSLMode,
                    Service = io.Service,

                };
                // A credential found by name replaces the internet object's logon and password. A
                // missing name leaves the stored pair.
                if (!string.IsNullOrEmpty(io.Auth))
                {
                    var authCred = context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(m => m.name == io.Auth).FirstOrDefault();
                    if (authCred != null)
                    {
                        entity.internet_object.Logon = authCred?.logon;
                        entity.internet_object.Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(authCred.logon, authCred.password, false) : authCred.password;
                    }
                }
                // 0 and unlisted values are treated as URL checks. The proxy password is decoded
                // with UrlProxyUser as its logon.
                switch (io.type)
                {
                    case 0:
                    default:
                        entity.internet_object.type = InternetObjectType.URL;
                        entity.internet_object.UrlProxyServer = io.UrlProxyServer;
                        entity.internet_object.UrlProxyPort = io.UrlProxyPort;
                        entity.internet_object.UrlProxyUser = io.UrlProxyUser;
                        entity.internet_object.UrlProxyPassword = bDecrypt ? Utilities.EncryptOrDecryptPassword(io.UrlProxyUser, io.UrlProxyPassword, false) : io.UrlProxyPassword;
                        entity.internet_object.UrlProxyAuthMode = io.UrlProxyAuthMode;
                        entity.internet_object.UrlProxySSL = io.UrlProxySSL;
                        entity.internet_object.UrlProxyAutoDetect = io.UrlProxyAutoDetect;
                        entity.internet_object.bAcceptAnyCert = io.bAcceptAnyCert;
                        // urls is filled only when the row has at least one URL, ordered by rank,
                        // so ranks 3, 1, 2 come out as 1, 2, 3. Otherwise urls stays null.
                        if (io.internetobjecturlss?.Count > 0)
                        {
                            entity.internet_object.urls = new List<OmegaCMDBXEntityPropInternetObjectUrl>();
                            foreach (var ts in io.internetobjecturlss.OrderBy(m => m.rank).ToList())
                            {
                                entity.internet_object.urls.Add(new OmegaCMDBXEntityPropInternetObjectUrl { url = ts.url });
                            }
                        }
                        break;
                    case 1:
                        entity.internet_object.type = InternetObjectType.Mail;
                        entity.internet_object.DestinationEmailAddress = io.DestinationEmailAddress;
                        // For mail checks, AssociateEntity names another internet object, which is
                        // looked up by name among the InternetObjectTable rows of context.entitys.
                        // A missing match leaves associate unassigned. The associate's Auth is not
                        // resolved, so its stored logon and password are used.
                        if (!string.IsNullOrEmpty(entity.AssociateEntity))
                        {
                            InternetObjectTable associateIo = context.entitys.OfType<InternetObjectTable>().Where(m => m.name == entity.AssociateEntity).FirstOrDefault();
                            if (associateIo != null)
                            {
                                entity.internet_object.associate = new OmegaCMDBXEntityPropInternetAssociateObject
                                {
                                    internal_name = associateIo.internal_name,

                                    Logon = associateIo.Logon,
                                    Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(associateIo.Logon, associateIo.Password, false) : associateIo.Password,

                                    Port = associateIo.Port,
                                    AuthMode = associateIo.AuthMode,
                                    SSLMode = associateIo.SSLMode,
                                    Service = associateIo.Service,
                                };
                            }
                        }
                        break;
                    // Ping checks carry only the type. The proxy, URL and mail fields are left
                    // unassigned.
                    case 2:
                        entity.internet_object.type = InternetObjectType.ping;
                        break;
                }
            }
            else if (server is Office365Table)
            {
                entity.type = "office365";
                Office365Table office365 = (server as Office365Table);
                {
                    // HostingEnv is forced to AZURE after the hosting branch has already run. That
                    // branch also tests for Office365Table, so the Azure block and credential were
                    // built either way.
                    entity.HostingEnv = HostingEnvironment.AZURE;
                    // The Office 365 fields, GlobalAdmin included, are copied exactly as stored.
                    // No credential lookup or password decoding happens in this block.
                    entity.office365 = new OmegaCMDBXEntityPropOffice365
                    {
                        GlobalAdmin = office365.GlobalAdmin,
                        Hosting = office365.Hosting,
                        Organization = office365.Organization,
                        SPUrl = office365.SPUrl,

                        SKU = office365.SKU,
                        SKUEnabled = office365.SKUEnabled,
                    };
                }
            }
            else if (server is AzureSQLMITable)
            {
                entity.type = "sqlmi";
                AzureSQLMITable sqlmi = (server as AzureSQLMITable);
                {
                    // As with Office 365 rows, HostingEnv is forced to AZURE. The Azure hosting
                    // block was already chosen for this class earlier.
                    entity.HostingEnv = HostingEnvironment.AZURE;
                    entity.sqlmi = new OmegaCMDBXEntityPropSQLMI
                    {
                        Hosting = sqlmi.Hosting,
                        internal_name = sqlmi.internal_name,
                        Port = sqlmi.Port,
                        PublicEndPoint = sqlmi.PublicEndPoint,
                        EndPointUri = sqlmi.EndPointUri,
                        database = sqlmi.database,

                        LogonOption =  Int2EnumExtension.Int2Enum<SQLMILogonOption>(sqlmi.LogonOption),
                        Logon = sqlmi.Logon,
                        Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(sqlmi.Logon, sqlmi.Password, false) : sqlmi.Password,

                        Auth = sqlmi.Auth,
                        Impersonation = sqlmi.Impersonation,
                    };
                    // A credential found by name replaces the SQL MI logon and password, decoded
                    // with the credential's own logon.
                    if (!string.IsNullOrEmpty(sqlmi.Auth))
                    {
                        var authCred = context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(m => m.name == sqlmi.Auth).FirstOrDefault();
                        if (authCred != null)
                        {
                            entity.sqlmi.Logon = authCred?.logon;
                            entity.sqlmi.Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(authCred.logon, authCred.password, false) : authCred.password;
                        }
                    }
                    // When LogonOption is SQLMILogonOption.msi, Auth, Logon and Password are
                    // cleared after the credential lookup, so any values the lookup filled in are
                    // discarded. If this test ran before the lookup, a resolved credential would
                    // reappear.
                    if (entity.sqlmi.LogonOption == SQLMILogonOption.msi)
                    {
                        entity.sqlmi.Auth = null;
                        entity.sqlmi.Logon = null;
                        entity.sqlmi.Password = null;
                    }
                }
            }
            else if (server is GenericObjectTable)
            {
                entity.type = "generic";
                GenericObjectTable generic = (server as GenericObjectTable);
                {
                    // Generic objects carry ObjectTypeUUID alongside the usual logon, password and
                    // Auth fields.
                    entity.generic = new OmegaCMDBXEntityPropGeneric
                    {
                        internal_name = generic.internal_name,
                        ObjectTypeUUID = generic.ObjectTypeUUID,

                        Logon = generic.Logon,
                        Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(generic.Logon, generic.Password, false) : generic.Password,

                        Auth = generic.Auth,
                        Impersonation = generic.Impersonation,
                    };
                    // The usual Auth override applies: a credential found by name replaces the
                    // stored logon and password.
                    if (!string.IsNullOrEmpty(generic.Auth))
                    {
                        var authCred = context.omegacredentials.OfType<OmegaCredentialPasswordTable>().Where(m => m.name == generic.Auth).FirstOrDefault();
                        if (authCred != null)
                        {
                            entity.generic.Logon = authCred?.logon;
                            entity.generic.Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(authCred.logon, authCred.password, false) : authCred.password;
                        }
                    }
                }
            }
            else if (server is LinkTable)
            {
                entity.type = "link";
                LinkTable link = (server as LinkTable);
                {
                    // Link endpoints and devices_in_between are copied as stored. The named
                    // devices are not looked up here.
                    entity.link = new OmegaCMDBXEntityPropLink
                    {
                        link_to_location = link.link_to_location,
                    };
                    entity.link.device_1 = link.device_1;
                    entity.link.device_2 = link.device_2;
                    entity.link.system_name_1 = link.system_name_1;
                    entity.link.system_name_2 = link.system_name_2;
                    entity.link.port_1 = link.port_1;
                    entity.link.port_2 = link.port_2;
                    entity.link.devices_in_between = link.devices_in_between;
                }
            }
            else if (server is EAPTable)
            {
                entity.type = "eap";
                EAPTable eap = (server as EAPTable);
                {
                    // option is converted to EAPOption with Int2Enum without a second argument,
                    // and threshold is copied as stored.
                    entity.eap = new OmegaCMDBXEntityPropEAP
                    {
                        option = Int2EnumExtension.Int2Enum<EAPOption>(eap.option),
                        threshold = eap.threshold,
                    };

                    // objects is null when eapobjects is null, but an empty list when the
                    // collection is empty. This differs from the SQL and Oracle instance lists,
                    // which stay null when empty. Objects are ordered by device.
                    if (eap.eapobjects != null)
                    {
                        entity.eap.objects = new List<OmegaCMDBXEAPObject>();
                        foreach (var eapObject in eap.eapobjects.OrderBy(m => m.device).ToList())
                        {
                            OmegaCMDBXEAPObject omegaCMDBXEAPObject = new OmegaCMDBXEAPObject
                            {
                                device = eapObject.device,
                                option = Int2EnumExtension.Int2Enum<EAPRuleOption>(eapObject.option),
                                weight = eapObject.weight,
                                threshold = eapObject.threshold,
                                one_up_all_up = eapObject.one_up_all_up,
                            };
                            // The object is added to the list before its rules are filled. The
                            // list holds the same reference, so the rules added below still appear
                            // on the entry.
                            entity.eap.objects.Add(omegaCMDBXEAPObject);
                            if (eapObject.eapobjectrules != null)
                            {
                                omegaCMDBXEAPObject.rules = new List<OmegaCMDBXEAPObjectRule>();
                                // Rules are ordered by toolset, then by rule. Example: (B,1),
                                // (A,2), (A,1) becomes (A,1), (A,2), (B,1).
                                foreach (var eapObjectRule in eapObject.eapobjectrules.OrderBy(m => m.toolset).ThenBy(m => m.rule).ToList())
                                {
                                    OmegaCMDBXEAPObjectRule omegaCMDBXEAPObjectRule = new OmegaCMDBXEAPObjectRule
                                    {
                                        toolset = eapObjectRule.toolset,
                                        rule = eapObjectRule.rule,
                                        weight = eapObjectRule.weight,
                                        use_outstanding_event = eapObjectRule.use_outstanding_event,
                                    };
                                    omegaCMDBXEAPObject.rules.Add(omegaCMDBXEAPObjectRule);
                                }
                            }
                        }
                    }
                }
            }

            // The entity is returned even when no subclass branch matched. In that case it carries
            // only the common fields, hosting blocks, maintenance slots and list properties.
            return entity;
        }
    }
}
