/*
 * Prepares a demo installation. It stops the service of each engine listed in two SQL tables and
 * sets DEMO_SITE to YES in each engine's main config. It then imports a fixed set of embedded JSON
 * resources into SQL tables, rebuilds the CMDB-X network groups and entities, and loads the
 * relators with their resolved machine lists. With a positive lookback it also clears stored
 * events and performance data and writes synthetic event and performance work-order files for each
 * interval up to now. The steps share state through GlobalVariables (departments, g_cmdbx,
 * g_relators, g_dictLogic, g_rules), and the services are restarted at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Data;
using log4net;
using DrareVel;
using TalbeVo;
using PelreVel;
using RalriTor;
using AAMHelper;
using TellaVo;
using ElsaLia;
using System.Configuration;
using Newtonsoft.Json;
using PelvatraRTCore;
using System.Text.RegularExpressions;
using DaldeMex;

namespace PririTra
{
	/// <summary>
	/// Console entry class; every member is static and the methods pass data to each other through
	/// GlobalVariables and the shared log field rather than through return values.
	/// </summary>
	class Program
	{
		#region Member Variables

		// Get a specific logger from log4net. As a convention, use the type/class of the log entry as logger name. The logger name gets printed out
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion  // Member Variables

		#region Private Static Methods

        /// <summary>
        /// Rebuilds CMDB-X from scratch in three contexts. It replaces all network groups with one
        /// per department plus a backbone group, then replaces all entities with servers, one Linux
        /// host and one URL object. Next it adds six IP devices with ports, neighbours and SNMP
        /// rows, and finally fills GlobalVariables.g_cmdbx from the stored entities. Exceptions are
        /// logged and swallowed, so a failure before the last step leaves g_cmdbx as it was,
        /// although the generation loop depends on it.
        /// </summary>
        private static void PrepareCMDBX ()
        {
            try
            {
                // Each phase uses its own context, and each deletes by loading every row and
                // marking it Deleted before the new rows are created.
                using (var ctx = JalroRio.PelvatraAtlas_COPIA.GetDbContext())
                {
                    foreach (var one in ctx.networkgroups.ToList())
                    {
                        // Marking a loaded row Deleted removes it on the next SaveChanges; ToList
                        // first brings every row of the table into memory.
                        ctx.Entry(one).State = System.Data.Entity.EntityState.Deleted;
                    }
                    // This save commits the deletions on their own, before any group is added; the
                    // new groups are saved in a second batch at the end of the block.
                    ctx.SaveChanges();

                    foreach (var s in GlobalVariables.g_Departments)
                    {
                        // Location comes from the department name: any name containing _WASH_ maps
                        // to NYC and every other name to YONKER, so a department called X_WASH_Y
                        // goes to NYC.
                        var s2 = (s.IndexOf("_WASH_") >= 0) ? "NYC" : "YONKER";
                        var oneObj = new QuaroVia.Models.NetworkGroupTable()
                        {
                            uuid = Guid.NewGuid(),
                            name = s,
                            location = s2,
                        };
                        // Every record built in this method ends with the same pair, Initialize
                        // and then calculateCheckSum, run after all of its fields have been
                        // assigned.
                        oneObj.record_header.Initialize();
                        oneObj.record_header.md5_checksum = oneObj.calculateCheckSum();
                        ctx.networkgroups.Add(oneObj);
                    }
                    
                    {
                        // A fixed backbone group is added besides the department groups; all six
                        // IP devices created in step 2 name it as their network_group.
                        var oneObj = new QuaroVia.Models.NetworkGroupTable()
                        {
                            uuid = Guid.NewGuid(),
                            name = "BACKBONE NETWORK",
                            location = "NYC",
                        };
                        oneObj.record_header.Initialize();
                        oneObj.record_header.md5_checksum = oneObj.calculateCheckSum();
                        ctx.networkgroups.Add(oneObj);
                    }

                    ctx.SaveChanges();
                }

                // 1. Generate and save list of CMDBX Entities
                using (var ctx = JalroRio.PelvatraAtlas_COPIA.GetDbContext())
                {
                    foreach (var one in ctx.entitys.ToList())
                    {
                        ctx.Entry(one).State = System.Data.Entity.EntityState.Deleted;
                    }
                    // The deletions are committed before any new entity is added, so a server
                    // created below never meets an old row of the same name in this context.
                    ctx.SaveChanges();

                    // nameList records every server name already queued in this context, so the
                    // same name is never added twice across load passes.
                    var nameList = new List<string>();
                    // g_TDGLoad comes from /load:, and one pass runs when it is not set. Each pass
                    // makes up to 49 servers named department_SERVER_pass_index, so /load:3 gives
                    // up to 147 servers, and pass 2, index 7 of department D gives D_SERVER_2_7.
                    for (var iLoad = 0; iLoad < (GlobalVariables.g_TDGLoad ?? 1); iLoad++)
                    {
                        var iDepLen = GlobalVariables.g_Departments.Count;
                        // i starts at 1, so with n departments the first server goes to department
                        // 1, and department 0 is used only when i is a multiple of n. With 10
                        // departments, indexes 10, 20, 30 and 40 land on department 0. An empty
                        // department list makes i % iDepLen throw DivideByZeroException, which the
                        // handler at the end of the method logs.
                        for (var i = 1; i <= 49; i++)
                        {
                            var s = GlobalVariables.g_Departments[i % iDepLen];
                            var s2 = (s.IndexOf("_WASH_") >= 0) ? "NYC" : "YONKER";
                            var oneObj = new QuaroVia.Models.WindowServerTable()
                            {
                                uuid = Guid.NewGuid(),
                                name = s + "_SERVER_" + iLoad.ToString() + "_" + i.ToString(),
                                domain = "A.LOCAL",
                                network_group = s,
                                location = s2,
                                OwnerAccounts = s,
                                OS = "Microsoft Windows Server 2016 Standard",
                                b64Bit = true,
                                entity_type = "windows",
                            };
                            // List.IndexOf is a linear, case-sensitive search; a name already
                            // present skips the whole object, licensed product included.
                            if (nameList.IndexOf(oneObj.name) < 0)
                            {
                                nameList.Add(oneObj.name);
                                // Each server carries one licensed-product child linked back
                                // through mother_uuid, with the same baseline vendor string the
                                // generation loop uses when a rule's vendor is not found.
                                oneObj.entitylicensedproducts = new List<QuaroVia.Models.EntityLicensedProductTable>()
                                {
                                    new QuaroVia.Models.EntityLicensedProductTable {
                                        uuid = Guid.NewGuid(),
                                        mother_uuid = oneObj.uuid,
                                        Vendor = "Pelvatra Omega Baseline",
                                    },
                                };
                                oneObj.record_header.Initialize();
                                oneObj.record_header.md5_checksum = oneObj.calculateCheckSum();
                                ctx.entitys.Add(oneObj);
                            }
                        }

                        // Saving once per pass commits each pass's servers as their own batch.
                        ctx.SaveChanges();
                    }

                    {
                        // The Linux host and the URL object both belong to the first department
                        // and use the COLDSPRING location, like ap2 and ap3 below.
                        var s = GlobalVariables.g_Departments[0];
                        var linux = new QuaroVia.Models.UnixServerTable()
                        {
                            uuid = Guid.NewGuid(),
                            name = s + "_LINUX_DMZ",
                            domain = "A.LOCAL",
                            alternative_ipaddress = "192.168.1.3",
                            network_group = s,
                            location = "COLDSPRING",
                            OwnerAccounts = s,
                            OS = "LINUX",
                            b64Bit = true,
                            entity_type = "unix",
                            entity_subtype = "linux",
                        };
                        linux.entitylicensedproducts = new List<QuaroVia.Models.EntityLicensedProductTable>()
                        {
                            new QuaroVia.Models.EntityLicensedProductTable {
                                uuid = Guid.NewGuid(),
                                mother_uuid = linux.uuid,
                                Vendor = "Pelvatra Omega Baseline",
                            },
                        };
                        linux.record_header.Initialize();
                        linux.record_header.md5_checksum = linux.calculateCheckSum();
                        ctx.entitys.Add(linux);


                        // The URL object is the only entity in this method with two licensed
                        // products: the baseline one and a second vendor's. Every other entity
                        // carries only the baseline product.
                        var url = new QuaroVia.Models.InternetObjectTable()
                        {
                            uuid = Guid.NewGuid(),
                            name = s + "_URL",
                            type = 0,
                            internal_name = "help.vendor.example",
                            network_group = s,
                            location = "COLDSPRING",
                            OwnerAccounts = s,
                            entity_type = "internet_object",
                            entity_subtype = "url",
                        };
                        url.entitylicensedproducts = new List<QuaroVia.Models.EntityLicensedProductTable>()
                        {
                            new QuaroVia.Models.EntityLicensedProductTable {
                                uuid = Guid.NewGuid(),
                                mother_uuid = url.uuid,
                                Vendor = "Pelvatra Omega Baseline",
                            },
                            new QuaroVia.Models.EntityLicensedProductTable {
                                uuid = Guid.NewGuid(),
                                mother_uuid = url.uuid,
                                Vendor = "Pelvatra Omega Web Defender",
                            },
                        };
                        url.record_header.Initialize();
                        url.record_header.md5_checksum = url.calculateCheckSum();
                        ctx.entitys.Add(url);

                        // The Linux host and the URL object are saved together in one batch, after
                        // all server passes.
                        ctx.SaveChanges();
                    }
                }

                // 2. Create all IP devices
                using (var ctx = JalroRio.PelvatraAtlas_COPIA.GetDbContext())
                {
                    // All six devices are owned by the first department and sit in the backbone
                    // group. Their name strings are the values that the neighbour entries below
                    // use to point at each other.
                    var s = GlobalVariables.g_Departments[0];
                    var cisc1 = new QuaroVia.Models.IpDeviceTable()
                    {
                        uuid = Guid.NewGuid(),
                        name = "192.168.2.5",
                        domain = "A.LOCAL",
                        network_group = "BACKBONE NETWORK",
                        location = "NYC",
                        OwnerAccounts = s,
                        entity_type = "ip",
                        tag_1 = "IT Group A",
                    };
                    {
                        // The alias one lets each device block share the same body; entitysnmp
                        // reuses the device's uuid rather than taking a new GUID.
                        var one = cisc1;
                        one.entitysnmp = new QuaroVia.Models.EntitySnmpTable()
                        {
                            uuid = one.uuid,
                        };
                        var ports = new List<QuaroVia.Models.IpDevicePortTable>();
                        // Ten ports whose ifindex and port both equal the loop counter, each at a
                        // line speed of 1,000,000,000. The MAC string ends in the counter padded
                        // to eight digits by {0:D8}, so port 3 ends in 00000003, while the first
                        // group is set separately in each device block.
                        for (var i = 1; i <= 10; i++)
                        {
                            ports.Add(new QuaroVia.Models.IpDevicePortTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                ifindex = i.ToString(),
                                port = i.ToString(),
                                mac_address = String.Format ("00-22-3F-F4-16-{0:D8}", i),
                                ifdesc = String.Format ("Port {0} Gigabit Ethernet", i),
                                line_speed = 1000000000,
                            });
                        }
                        one.ipdeviceports = ports;
                        // cisc1 lists ap1 as its only neighbour; neighbour entries hold the other
                        // device's name string and a port label, not a uuid link.
                        one.ipdeviceneighbors = new List<QuaroVia.Models.IpDeviceNeighborTable>()
                        {
                            new QuaroVia.Models.IpDeviceNeighborTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                neighbor_ip_address = "192.168.2.1",
                                neighbor_port_name = "PORT#1",
                            }
                        };
                        one.entitylicensedproducts = new List<QuaroVia.Models.EntityLicensedProductTable>()
                        {
                            new QuaroVia.Models.EntityLicensedProductTable {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                Vendor = "Pelvatra Omega Baseline",
                            },
                        };
                        one.record_header.Initialize();
                        one.record_header.md5_checksum = one.calculateCheckSum();
                        ctx.entitys.Add(one);
                    }

                    // ap1 is flagged AP, has five ports, and lists cisc1, ap10, ap11 and ap2 as
                    // neighbours, so it is the device every other backbone entry connects through.
                    var ap1 = new QuaroVia.Models.IpDeviceTable()
                    {
                        uuid = Guid.NewGuid(),
                        name = "192.168.2.1",
                        domain = "A.LOCAL",
                        network_group = "BACKBONE NETWORK",
                        location = "NYC",
                        OwnerAccounts = s,
                        entity_type = "ip",
                        tag_1 = "IT Group A",
                        AP = true,
                    };
                    {
                        var one = ap1;
                        one.entitysnmp = new QuaroVia.Models.EntitySnmpTable()
                        {
                            uuid = one.uuid,
                        };
                        var ports = new List<QuaroVia.Models.IpDevicePortTable>();
                        // ap1 gets five ports instead of ten; apart from the count and the first
                        // MAC group, the port rows are built the same way as cisc1's.
                        for (var i = 1; i <= 5; i++)
                        {
                            ports.Add(new QuaroVia.Models.IpDevicePortTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                ifindex = i.ToString(),
                                port = i.ToString(),
                                mac_address = String.Format("01-22-3F-F4-16-{0:D8}", i),
                                ifdesc = String.Format("Port {0} Gigabit Ethernet", i),
                                line_speed = 1000000000,
                            });
                        }
                        one.ipdeviceports = ports;
                        one.ipdeviceneighbors = new List<QuaroVia.Models.IpDeviceNeighborTable>()
                        {
                            new QuaroVia.Models.IpDeviceNeighborTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                neighbor_ip_address = "192.168.2.5",
                                neighbor_port_name = "PORT#1",
                            },
                            new QuaroVia.Models.IpDeviceNeighborTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                neighbor_ip_address = "192.168.3.10",
                                neighbor_port_name = "PORT#1",
                            },
                            new QuaroVia.Models.IpDeviceNeighborTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                neighbor_ip_address = "192.168.3.11",
                                neighbor_port_name = "PORT#1",
                            },
                            new QuaroVia.Models.IpDeviceNeighborTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                neighbor_ip_address = "192.168.1.7",
                                neighbor_port_name = "PORT#1",
                            },
                        };
                        one.entitylicensedproducts = new List<QuaroVia.Models.EntityLicensedProductTable>()
                        {
                            new QuaroVia.Models.EntityLicensedProductTable {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                Vendor = "Pelvatra Omega Baseline",
                            },
                        };
                        one.record_header.Initialize();
                        one.record_header.md5_checksum = one.calculateCheckSum();
                        ctx.entitys.Add(one);
                    }

                    // ap10 and ap11 are both placed at YONKER under IT Group B, and each names ap1
                    // as its only neighbour; only ap11 is flagged AP.
                    var ap10 = new QuaroVia.Models.IpDeviceTable()
                    {
                        uuid = Guid.NewGuid(),
                        name = "192.168.3.10",
                        domain = "A.LOCAL",
                        network_group = "BACKBONE NETWORK",
                        location = "YONKER",
                        OwnerAccounts = s,
                        entity_type = "ip",
                        tag_1 = "IT Group B",
                    };
                    {
                        var one = ap10;
                        one.entitysnmp = new QuaroVia.Models.EntitySnmpTable()
                        {
                            uuid = one.uuid,
                        };
                        var ports = new List<QuaroVia.Models.IpDevicePortTable>();
                        for (var i = 1; i <= 10; i++)
                        {
                            ports.Add(new QuaroVia.Models.IpDevicePortTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                ifindex = i.ToString(),
                                port = i.ToString(),
                                mac_address = String.Format("02-22-3F-F4-16-{0:D8}", i),
                                ifdesc = String.Format("Port {0} Gigabit Ethernet", i),
                                line_speed = 1000000000,
                            });
                        }
                        one.ipdeviceports = ports;
                        one.ipdeviceneighbors = new List<QuaroVia.Models.IpDeviceNeighborTable>()
                        {
                            new QuaroVia.Models.IpDeviceNeighborTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                neighbor_ip_address = "192.168.2.1",
                                neighbor_port_name = "PORT#1",
                            }
                        };
                        one.entitylicensedproducts = new List<QuaroVia.Models.EntityLicensedProductTable>()
                        {
                            new QuaroVia.Models.EntityLicensedProductTable {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                Vendor = "Pelvatra Omega Baseline",
                            },
                        };
                        one.record_header.Initialize();
                        one.record_header.md5_checksum = one.calculateCheckSum();
                        ctx.entitys.Add(one);
                    }

                    var ap11 = new QuaroVia.Models.IpDeviceTable()
                    {
                        uuid = Guid.NewGuid(),
                        name = "192.168.3.11",
                        domain = "A.LOCAL",
                        network_group = "BACKBONE NETWORK",
                        location = "YONKER",
                        OwnerAccounts = s,
                        entity_type = "ip",
                        tag_1 = "IT Group B",
                        AP = true,
                    };
                    {
                        var one = ap11;
                        one.entitysnmp = new QuaroVia.Models.EntitySnmpTable()
                        {
                            uuid = one.uuid,
                        };
                        var ports = new List<QuaroVia.Models.IpDevicePortTable>();
                        for (var i = 1; i <= 10; i++)
                        {
                            ports.Add(new QuaroVia.Models.IpDevicePortTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                ifindex = i.ToString(),
                                port = i.ToString(),
                                mac_address = String.Format("02-22-3F-F4-16-{0:D8}", i),
                                ifdesc = String.Format("Port {0} Gigabit Ethernet", i),
                                line_speed = 1000000000,
                            });
                        }
                        one.ipdeviceports = ports;
                        one.ipdeviceneighbors = new List<QuaroVia.Models.IpDeviceNeighborTable>()
                        {
                            new QuaroVia.Models.IpDeviceNeighborTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                neighbor_ip_address = "192.168.2.1",
                                neighbor_port_name = "PORT#1",
                            }
                        };
                        one.entitylicensedproducts = new List<QuaroVia.Models.EntityLicensedProductTable>()
                        {
                            new QuaroVia.Models.EntityLicensedProductTable {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                Vendor = "Pelvatra Omega Baseline",
                            },
                        };
                        one.record_header.Initialize();
                        one.record_header.md5_checksum = one.calculateCheckSum();
                        ctx.entitys.Add(one);
                    }

                    // ap2 at COLDSPRING names ap1 and also its own name string as neighbours.
                    var ap2 = new QuaroVia.Models.IpDeviceTable()
                    {
                        uuid = Guid.NewGuid(),
                        name = "192.168.1.7",
                        domain = "A.LOCAL",
                        network_group = "BACKBONE NETWORK",
                        location = "COLDSPRING",
                        OwnerAccounts = s,
                        entity_type = "ip",
                        tag_1 = "IT Group C",
                    };
                    {
                        var one = ap2;
                        one.entitysnmp = new QuaroVia.Models.EntitySnmpTable()
                        {
                            uuid = one.uuid,
                        };
                        var ports = new List<QuaroVia.Models.IpDevicePortTable>();
                        for (var i = 1; i <= 10; i++)
                        {
                            ports.Add(new QuaroVia.Models.IpDevicePortTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                ifindex = i.ToString(),
                                port = i.ToString(),
                                mac_address = String.Format("03-22-3F-F4-16-{0:D8}", i),
                                ifdesc = String.Format("Port {0} Gigabit Ethernet", i),
                                line_speed = 1000000000,
                            });
                        }
                        one.ipdeviceports = ports;
                        one.ipdeviceneighbors = new List<QuaroVia.Models.IpDeviceNeighborTable>()
                        {
                            new QuaroVia.Models.IpDeviceNeighborTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                neighbor_ip_address = "192.168.2.1",
                                neighbor_port_name = "PORT#1",
                            },
                            new QuaroVia.Models.IpDeviceNeighborTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                neighbor_ip_address = "192.168.1.7",
                                neighbor_port_name = "PORT#1",
                            },
                        };
                        one.entitylicensedproducts = new List<QuaroVia.Models.EntityLicensedProductTable>()
                        {
                            new QuaroVia.Models.EntityLicensedProductTable {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                Vendor = "Pelvatra Omega Baseline",
                            },
                        };
                        one.record_header.Initialize();
                        one.record_header.md5_checksum = one.calculateCheckSum();
                        ctx.entitys.Add(one);
                    }

                    var ap3 = new QuaroVia.Models.IpDeviceTable()
                    {
                        uuid = Guid.NewGuid(),
                        name = "192.168.1.1",
                        domain = "A.LOCAL",
                        network_group = "BACKBONE NETWORK",
                        location = "COLDSPRING",
                        OwnerAccounts = s,
                        entity_type = "ip",
                        tag_1 = "IT Group C",
                    };
                    {
                        var one = ap3;
                        one.entitysnmp = new QuaroVia.Models.EntitySnmpTable()
                        {
                            uuid = one.uuid,
                        };
                        var ports = new List<QuaroVia.Models.IpDevicePortTable>();
                        // ap3 has five ports and marks only port 5 as the WAN port, through
                        // is_wan_port = (i == 5).
                        for (var i = 1; i <= 5; i++)
                        {
                            ports.Add(new QuaroVia.Models.IpDevicePortTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                ifindex = i.ToString(),
                                port = i.ToString(),
                                mac_address = String.Format("04-22-3F-F4-16-{0:D8}", i),
                                ifdesc = String.Format("Port {0} Gigabit Ethernet", i),
                                line_speed = 1000000000,
                                is_wan_port = (i == 5),
                            });
                        }
                        one.ipdeviceports = ports;
                        one.ipdeviceneighbors = new List<QuaroVia.Models.IpDeviceNeighborTable>()
                        {
                            new QuaroVia.Models.IpDeviceNeighborTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                neighbor_ip_address = "192.168.1.7",
                                neighbor_port_name = "PORT#1",
                            }
                        };
                        one.entitylicensedproducts = new List<QuaroVia.Models.EntityLicensedProductTable>()
                        {
                            new QuaroVia.Models.EntityLicensedProductTable {
                                uuid = Guid.NewGuid(),
                                mother_uuid = one.uuid,
                                Vendor = "Pelvatra Omega Baseline",
                            },
                        };
                        one.record_header.Initialize();
                        one.record_header.md5_checksum = one.calculateCheckSum();
                        ctx.entitys.Add(one);
                    }

                    // One save commits all six devices together with their ports, neighbours, SNMP
                    // rows and licensed products.
                    ctx.SaveChanges();

                    // g_cmdbx is rebuilt from every stored entity, keyed by upper-case name, and a
                    // later entity with the same upper-case name replaces an earlier one. The
                    // generation loop looks machines up with machine.ToUpper(), so every relator
                    // machine needs a matching entry here.
                    GlobalVariables.g_cmdbx = new Dictionary<string, NorviRa.OmegaCMDBXEntity>();
                    foreach (var one in ctx.entitys.ToList())
                    {
                        GlobalVariables.g_cmdbx [one.name.ToUpper()] = one.GetEntity(ctx, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in any of the three phases end here and are not rethrown, so MainHelper
                // goes on to the next import even if CMDB-X was only partly rebuilt.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }


        /// <summary>
        /// Fills GlobalVariables.g_dictLogic with data-generator rules keyed VENDOR:RULE in upper
        /// case. The built-in defaults are used when useNew is set or /json: is new. With no /json:
        /// argument the rules come from OneTestRule.GetJson; otherwise they come from the named
        /// file. Any failure along the way falls back to the defaults, and whenever the defaults or
        /// GetJson supplied the rules, their JSON is written to TDG.json.tmpl beside the
        /// executable.
        /// </summary>
        private static void PrepareLogic (bool useNew=false)
        {
            var b2Save = false;
            var strJson = String.Empty;

            try
            {
                if (useNew)
                {
                    // The exception only serves to jump to the catch block, which builds the
                    // default rules.
                    throw new MyUserException("new");
                }
                else if (String.IsNullOrEmpty(GlobalVariables.g_TDGJson))
                {
                    // With no /json: argument the rules come from OneTestRule.GetJson, and b2Save
                    // makes that same JSON be written out as the template file.
                    strJson = OneTestRule.GetJson();
                    b2Save = true;
                }
                else 
                {
                    // The comparison ignores case, so /json:NEW also selects the built-in
                    // defaults.
                    if (GlobalVariables.g_TDGJson.ToLower() == "new")
                    {
                        throw new MyUserException("new");
                    }

                    // A rooted path is used as given. A relative one, such as TDG.json, is
                    // resolved against the folder of the executing assembly, not the current
                    // directory.
                    var s = Path.IsPathRooted(GlobalVariables.g_TDGJson) ? GlobalVariables.g_TDGJson : Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), GlobalVariables.g_TDGJson);
                    strJson = File.ReadAllText(s);
                }

                // TypeNameHandling.Auto lets the JSON carry $type hints for members holding
                // derived types; a file that fails to read or parse lands in the default branch
                // below.
                var TDGTemplate = JsonConvert.DeserializeObject<List<OneTestRule>>(strJson, new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                });

                GlobalVariables.g_dictLogic = new Dictionary<string, OneTestRule>();
                // Keys join vendor and rule with a colon and are upper-cased. A later entry with
                // the same key replaces an earlier one, and an entry with a null vendor gets a key
                // that begins with the colon.
                TDGTemplate.ForEach(m => { GlobalVariables.g_dictLogic [(m.vendor + ":" + m.rule).ToUpper()] = m; });
            }
            catch
            {
                // The dictionary is recreated, so entries added before the failure are dropped and
                // only the five built-in rules remain.
                GlobalVariables.g_dictLogic = new Dictionary<string, OneTestRule>();

                // NDE_CONNECTIVITY is an SLA rule, and its NDE_ prefix makes the generation loop
                // take each counter instance from the entity type. Its events force value 0 for
                // the listed machines inside the daily windows. Outside them the perfdata entry
                // has minval equal to maxval, so the value is 1.
                var oneTest = new OneTestRule()
                {
                    rule = "NDE_CONNECTIVITY",
                    is_sla = true,
                    summary_not_broken = "Successfully reach server $MACHINE$",
                    message_not_broken = "Successfully reach server $MACHINE$",
                    summary_broken = "Failed to reach server $MACHINE$",
                    message_broken = "Failed to reach server $MACHINE$",
                    events = new List<OneEventData> {
                        new OneEventData {
                            // Machines are matched with List.Contains, which is exact and
                            // case-sensitive, against the relator machine names.
                            machines = new List<string> {
                                "570_WASH_2ND_FLR_ANNEX_A_SERVER_18",
                                "570_WASH_2ND_FLR_ANNEX_B_SERVER_19",
                                "570_WASH_3RD_FLR_SERVER_1",
                                "570_WASH_BASEMENT_SERVER_22",
                            },
                            event_times = new List<OneEventTime>
                            {
                                new OneEventTime {
                                   // Window times are HH:mm on a 24-hour clock and are parsed only
                                   // when the generation loop first meets them. An end earlier
                                   // than the start makes a window that crosses midnight.
                                   start_event_time = "10:00",
                                   end_event_time = "10:30",
                                },
                                new OneEventTime {
                                   start_event_time = "14:00",
                                   end_event_time = "14:10",
                                },
                            },
                            value = 0,
                            instance = "$MACHINE$@NetRemoteTOD",
                        },
                        new OneEventData {
                            machines = new List<string> {
                                "192.168.2.1",
                            },
                            event_times = new List<OneEventTime>
                            {
                                new OneEventTime {
                                   start_event_time = "08:00",
                                   end_event_time = "09:30",
                                },
                                new OneEventTime {
                                   start_event_time = "15:00",
                                   end_event_time = "15:10",
                                },
                            },
                            value = 0,
                            instance = "$MACHINE$@SNMP",
                        },
                     },
                    perfdata = new List <OnePerfData>
                    {
                        new OnePerfData
                        {
                            // With averval, minval and maxval all 1 and no active event, the
                            // generator writes exactly 1 for this counter.
                            perf_object = "Service Level Agreement",
                            perf_counter = "System Alive",
                            perf_instance = "$MACHINE$@NetRemoteTOD",
                            deviation = 0,
                            averval = 1,
                            minval = 1,
                            maxval = 1,
                        },
                    },
                };

                GlobalVariables.g_dictLogic [("Pelvatra Omega Baseline:" + oneTest.rule).ToUpper()] = oneTest;

                // Worked example for the normal path. averval 5 jittered by up to ±3% gives a
                // target of about 4.85 to 5.15. With minval 0 and maxval 90, y is about 0.056 and
                // alpha about 17, so most samples sit near 0, the average stays near 5, and a few
                // samples spike higher.
                oneTest = new OneTestRule()
                {
                    rule = "PRF_RAM_SHORTAGE",
                    summary_not_broken = "\\Memory\\Pages/sec = $VALUE$",
                    message_not_broken = "\\Memory\\Pages/sec = $VALUE$ (<95)",
                    summary_broken = "\\Memory\\Pages/sec > 95",
                    message_broken = "\\Memory\\Pages/sec = $VALUE$ (>95)",
                    perfdata = new List<OnePerfData> {
                        new OnePerfData {
                            perf_object = "Memory",
                            perf_counter = "Pages/sec",
                            deviation = 3,
                            averval = 5,
                            minval = 0,
                            maxval = 90,
                        },
                    },
                };

                GlobalVariables.g_dictLogic[ ("Pelvatra Omega Baseline:" + oneTest.rule).ToUpper() ] = oneTest;

                // averval 1 within 0..3 gives y of about 0.33 and alpha of about 2, so samples
                // average near 1 and never exceed 3.
                oneTest = new OneTestRule()
                {
                    rule = "PRF_NET_OVERLOAD",
                    summary_not_broken = "\\Redirector\\Current Command = $VALUE$",
                    message_not_broken = "\\Redirector\\Current Command = $VALUE$ (<3)",
                    summary_broken = "\\Memory\\Pages/sec > 3",
                    message_broken = "\\Memory\\Pages/sec = $VALUE$ (>3)",
                    perfdata = new List<OnePerfData> {
                        new OnePerfData {
                            perf_object = "Redirector",
                            perf_counter = "Current Command",
                            deviation = 3,
                            averval = 1,
                            minval = 0,
                            maxval = 3,
                        },
                    },
                };

                GlobalVariables.g_dictLogic[ ("Pelvatra Omega Baseline:" + oneTest.rule).ToUpper() ] = oneTest;

                // This one rule yields three counters per machine and step, one per perfdata
                // entry, for instances C:, D: and _Total. For C:, averval 80 within 30..95 gives y
                // of about 0.77 and alpha of about 0.3, so samples lean toward the upper bound.
                oneTest = new OneTestRule()
                {
                    rule = "PRF_DISK_ALL_5",
                    summary_not_broken = "\\LogicalDisk(C:)\\% Free Space = $VALUE$",
                    message_not_broken = "\\LogicalDisk(C:)\\% Free Space = $VALUE$ (<3)",
                    summary_broken = "\\LogicalDisk(C:)\\% Free Space < 3",
                    message_broken = "\\LogicalDisk(C:)\\% Free Space = $VALUE$ (<3)",
                    perfdata = new List<OnePerfData> {
                        new OnePerfData {
                            perf_object = "LogicalDisk",
                            perf_counter = "% Free Space",
                            perf_instance = "C:",
                            deviation = 3,
                            averval = 80,
                            minval = 30,
                            maxval = 95
                        },
                        new OnePerfData {
                            perf_object = "LogicalDisk",
                            perf_counter = "% Free Space",
                            perf_instance = "D:",
                            deviation = 3,
                            averval = 50,
                            minval = 40,
                            maxval = 70
                        },
                        new OnePerfData {
                            perf_object = "LogicalDisk",
                            perf_counter = "% Free Space",
                            perf_instance = "_Total",
                            deviation = 3,
                            averval = 60,
                            minval = 30,
                            maxval = 90
                        },
                    },
                };

                GlobalVariables.g_dictLogic[ ("Pelvatra Omega Baseline:" + oneTest.rule).ToUpper() ] = oneTest;

                // The event sets value 95 with ±3% deviation between 04:00 and 04:20 for one
                // machine, replacing the usual 0..30 range. The event's _TOTAL instance must equal
                // the counter's perf_instance, ignoring case, for the override to apply.
                oneTest = new OneTestRule()
                {
                    rule = "PRF_CPU_OVERLOAD",
                    summary_not_broken = "\\Processor(_TOTAL)\\%Processor Time = $VALUE$",
                    message_not_broken = "\\Processor(_TOTAL)\\%Processor Time = $VALUE$ (<90)",
                    summary_broken = "\\Processor(_TOTAL)\\%Processor Time > 90",
                    message_broken = "\\Processor(_TOTAL)\\%Processor Time = $VALUE$ (>90)",
                    events = new List<OneEventData> {
                        new OneEventData {
                            machines = new List<string> {
                                "570_WASH_2ND_FLR_ANNEX_A_SERVER_3",
                            },
                            event_times = new List<OneEventTime>
                            {
                                new OneEventTime {
                                   start_event_time = "04:00",
                                   end_event_time = "04:20",
                                },
                            },
                            value = 95,
                            deviation = 3,
                            instance = "_TOTAL",
                        },
                     },
                    perfdata = new List<OnePerfData> {
                        new OnePerfData {
                            perf_object = "Processor",
                            perf_counter = "%Processor Time",
                            perf_instance = "_TOTAL",
                            deviation = 3,
                            averval = 10,
                            minval = 0,
                            maxval = 30
                        },
                    },
                };

                GlobalVariables.g_dictLogic[ ("Pelvatra Omega Baseline:" + oneTest.rule).ToUpper() ] = oneTest;

                // Null members are left out, so the saved template holds only the fields each rule
                // sets.
                strJson = JsonConvert.SerializeObject(GlobalVariables.g_dictLogic.Values.ToList(), Formatting.Indented, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
                b2Save = true;
            }

            if (b2Save)
            {
                // This write sits outside the try, so a failure to write the template reaches
                // MainHelper's outer handler and ends the run before any history is generated.
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TDG.json.tmpl"), strJson);
            }
        }

        /// <summary>
        /// Treats an empty prefix and the literal strings null and undefined as the baseline case;
        /// GetRule uses this to pick DalvoTia.Api instead of an OmegaDomainShell.
        /// </summary>
        static bool IsBaselineAssembly(string assemblyPrefix)
        {
            if (String.IsNullOrEmpty(assemblyPrefix) || assemblyPrefix == "null" || assemblyPrefix == "undefined")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads a rule object by name, from DalvoTia.Api for baseline prefixes or through an
        /// OmegaDomainShell opened for the prefix. The shell is disposed as soon as GetByName
        /// returns. Within this class it is called only when g_rules has no cached entry for the
        /// rule.
        /// </summary>
        static OmegaRuleBase GetRule (string assemblyPrefix, string name)
        {
            if (IsBaselineAssembly(assemblyPrefix))
            {
                var api = new DalvoTia.Api();
                return api.GetRule(name);
            }

            using (var shell = new OmegaDomainShell (assemblyPrefix))
            {
                return shell.api.GetByName(name);
            }
        }

		// Load program configuration and apply required settings
		static private bool ConfigureLogger()
		{
			// Any exception from Log4NetWrapper is swallowed and reported as false; MainHelper
			// ignores the result, so the run goes on even when logging could not be configured.
			try
			{
				return new Log4NetWrapper().ConfigureLog4Net();
			}
			catch (Exception)
			{
			}

			return false;
		}

        static private void ShowUsage()
        {
            // Takes the file name from the entry assembly's location, so the usage text shows the
            // executable's actual file name.
            var strExeName = Path.GetFileName(Assembly.GetEntryAssembly().Location);

            Console.WriteLine("Usage: {0} [/help | /?]", strExeName);
            Console.WriteLine("Usage: {0} [/lookback:days] [/interval:minutes] [/json:TDG.json] [/load:nnn]", strExeName);
        }

        /// <summary>
        /// Reads arguments left to right and returns true only when every one is recognised; no
        /// arguments at all also return true. Option names match case-insensitively. /engine_alias:
        /// values are upper-cased, /json: is kept as typed, and /load:, /lookback: and /interval:
        /// go through int.Parse, so a non-numeric value throws, is logged as fatal, and returns
        /// false.
        /// </summary>
        static private bool ParseArguments(string[] args)
        {
            try
            {
                for (var i = 0; i < args.Length; i++)
                {
                    string arg = args[i];
                    // /? must match exactly while /help ignores case; either one prints usage and
                    // stops parsing, so arguments after it are not applied.
                    if (arg == "/?" || arg.ToLower() == "/help")
                    {
                        ShowUsage();
                        return false;
                    }
                    else if (arg.ToLower().StartsWith("/engine_alias:"))
                    {
                        GlobalVariables.g_EngineAlias = arg.Substring("/engine_alias:".Length).ToUpper();
                    }
                    else if (arg.ToLower().StartsWith("/json:"))
                    {
                        GlobalVariables.g_TDGJson = arg.Substring("/json:".Length);
                    }
                    else if (arg.ToLower().StartsWith("/load:"))
                    {
                        // A repeated option overwrites the earlier value, so /load:2 /load:5
                        // leaves 5.
                        GlobalVariables.g_TDGLoad = int.Parse(arg.Substring("/load:".Length));
                    }
                    else if (arg.ToLower().StartsWith("/lookback:"))
                    {
                        GlobalVariables.g_Lookback = int.Parse(arg.Substring("/lookback:".Length));
                    }
                    else if (arg.ToLower().StartsWith("/interval:"))
                    {
                        // g_Interval is the step length in minutes of the generation loop; with a
                        // positive lookback it must be positive, because a zero or negative step
                        // never brings the loop past the current time.
                        GlobalVariables.g_Interval = int.Parse(arg.Substring("/interval:".Length));
					}
					else
					{
						log.WarnFormat("Unknown argument: {0}", arg);
                        return false;
					}
                }

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }


		/// <summary>
		/// Test the TDG SQL backend
		/// </summary>
		static private bool NativeTestSqlBackend(ref string maskedConnectionString)
		{
			try
			{
				// For the file-based SQL Server Compact and SQLite types no connection test runs:
				// the masked configured connection string is returned and the method succeeds.
				// Every other type goes through TestSqlBackend, which supplies both the result and
				// the connection string.
				switch (GlobalVariables.g_SQLDbCfgInfo.SqlType)
				{
					case SQLType.SQLServerCompact:
					case SQLType.SQLite:
						maskedConnectionString = DrareVel.Utilities.MaskConnectionString(ObnoLia.PelvatraOmega_COPIA.GetConnectionString(), false);
						return true;
				}

				string strConString;
				bool ret = ObnoLia.PelvatraOmega_COPIA.TestSqlBackend(out strConString);

				maskedConnectionString = DrareVel.Utilities.MaskConnectionString(strConString, false);
				return ret;
			}
			catch (Exception ex)
			{
				// On an exception the ref argument keeps the value the caller passed in, which
				// MainHelper then logs with the error.
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}

			return false;
		}

        #endregion  // Private Static Methods


        #region Configuration and environment Methods


        /// <summary>
        /// This function returns an entire configuration file for a different application.
        /// </summary>
        /// <param name="toPath">The path.</param>
        public static Configuration GetOmegaSvcMainConfiguration(string toPath)
        {
            // The file name is joined with a backslash, so toPath must be the folder itself.
            // MainHelper passes either the local home path or a remote share path.
            return Utilities.GetExternalConfiguration(toPath + "\\PelvatraOmegaMain.exe.config");
        }


        #endregion Configuration and environment Methods


        #region Program Main

		/// <summary>
		/// Installs the assembly resolver and then delegates. Keeping the work in MainHelper means
		/// the assemblies it refers to are looked up when MainHelper is first compiled, after the
		/// hook is active.
		/// </summary>
		static void Main (string[] args)
		{
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            MainHelper(args);
        }

        /// <summary>
        /// Runs the whole preparation inside one try; an exception that escapes any step is logged
        /// as fatal and also skips the service restarts at the end. Order matters: SQL settings
        /// before any query, the service stop before config edits and imports, the relator import
        /// before relators are read back, and PrepareCMDBX and PrepareLogic before the loop that
        /// reads g_cmdbx and g_dictLogic.
        /// </summary>
        static private void MainHelper (string[] args)
		{
			try
			{
                ConfigureLogger();

				/////////////////////////////////////////////////////////////////////////////////////

				if (!ParseArguments(args))
				{
					// Help, an unknown option or a bad number ends the run here, before any
					// service is touched.
					return;
				}

                // Loads the main SQL settings into g_SQLDbCfgInfo, which the connection-string log
                // and NativeTestSqlBackend read. The next three calls fill the AAM, AOF and SIEM
                // settings from their home directories or this assembly's folder.
                ElsaLia.Link.GetOmegaSqlSettings(false, ref GlobalVariables.g_SQLDbCfgInfo, GlobalVariables.g_bSqlLog, Utilities.GetCurrentAssemblyDirectory());

                log.Info(Utilities.PairValues("SQL Connection String", DrareVel.Utilities.MaskConnectionString(ObnoLia.PelvatraOmega_COPIA.GetConnectionString(), false), 40));

                Link.GetAAMSqlSettings(ref GlobalVariables.g_Shared_SQLDbCfgInfo, GlobalVariables.g_bSqlLog, GlobalVariables.GetAAMHomeDir());
                Link.GetAOFSqlSettings(ref GlobalVariables.g_AOF_SQLDbCfgInfo, GlobalVariables.g_bSqlLog, GlobalVariables.GetAOFHomeDir());
                Link.GetSIEMSqlSettings(false, ref GlobalVariables.g_SIEM_SQLDbCfgInfo, GlobalVariables.g_bSqlLog, Utilities.GetCurrentAssemblyDirectory());

                string maskedConnectionString = String.Empty;
				// A failed backend test stops the run before any service is stopped.
				if (!NativeTestSqlBackend(ref maskedConnectionString))
				{
					log.ErrorFormat("Failed to connect to SQL backend: {0}", maskedConnectionString);
					return;
				}

				log.InfoFormat("Connected SQL backend: {0}", maskedConnectionString);

				// g_motors receives the OmegaMotorTable rows first and then the OmegaDaughterTable
				// rows flagged bDaughter. Each list is sorted by name on its own, so every
				// daughter row follows every motor row.
				var list = ZalriLix.PelvatraGSO_COPIA.Query<ArgentGSO_DATA.Models.OmegaMotorTable>(null)
					.OrderBy(m => m.name).Select(m => new MotorInfo()
				{
					name = m.name,
					netbios = m.NETBIOS,
					homePath = m.home_path,
					share = m.share,
				}).ToList();

                GlobalVariables.g_motors.AddRange(list);
                list = ObnoLia.PelvatraOmega_COPIA.Query<TorsaTor.Models.OmegaDaughterTable>(null)
                    .OrderBy(m => m.name).Select(m => new MotorInfo()
                {
                    name = m.name,
                    netbios = m.NETBIOS,
                    homePath = m.home_path,
                    share = m.share,
                    bDaughter = true,
                }).ToList();

                GlobalVariables.g_motors.AddRange(list);

                // Departments.txt is an embedded resource; if it is missing,
                // GetManifestResourceStream returns null and the StreamReader constructor throws,
                // ending the run through the outer handler.
                var inp = Assembly.GetExecutingAssembly().GetManifestResourceStream("PririTra.Resource.Departments.txt");
                var txt = new StreamReader(inp).ReadToEnd();

                // Splits on CRLF, CR or LF, trims each line and drops blank ones, so a trailing
                // newline adds no empty department. Order matters: PrepareCMDBX assigns servers by
                // index and uses entry 0 for the Linux host, the URL object and the device owner.
                GlobalVariables.g_Departments = Array.ConvertAll(txt.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None), p => p.Trim()).Where (m => !String.IsNullOrEmpty (m)).ToList();

                foreach (var oneMotor in GlobalVariables.g_motors)
                {
                    string engine = String.Empty;
                    string machine;

                    // Without an engine alias, the row's name is the machine and the service-name
                    // helpers get an empty engine. With one, the NetBIOS name is the machine and
                    // the row's name is passed as the engine.
                    if (!oneMotor.UseEngineAlias)
                    {
                        machine = oneMotor.name;
                        engine = String.Empty;
                    }
                    else
                    {
                        machine = oneMotor.netbios;
                        engine = oneMotor.name;
                    }

                    // Stop service
                    var serviceName = Utilities.GetServiceInternalString(oneMotor.bDaughter ? "PelvatraSecondaryGeneratorService" : "PelvatraOmegaService", engine);
					var displayName = Utilities.GetServiceDisplayString(oneMotor.bDaughter ? "Pelvatra Omega Secondary Generator" : "Pelvatra Omega", engine);

                    log.InfoFormat("Stopping service {0} at machine '{1}'...", displayName, machine);

					try
					{
						ServiceInstaller.StopService(machine, serviceName);
                        System.Threading.Thread.Sleep(10000);				// give the omega service object time to stop.

                        log.Info("Stopped");
					}
					catch (Exception ex)
					{
						// The first stop failure returns at once: services stopped for earlier
						// rows stay stopped, and no imports or restarts happen.
						log.ErrorFormat("Could not stop service {0} at machine '{1}' ({2})", displayName, machine, ex.ExceptionToString());

						// Need manual intervention
						return;
					}

                    // A row for this very machine, compared ignoring case, edits the config under
                    // its home path directly; any other machine is reached through the share path
                    // built by GetRemoteEngineShare.
                    var path = String.Equals(machine, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ? oneMotor.homePath : Utilities.GetRemoteEngineShare (oneMotor.name, oneMotor.netbios, oneMotor.homePath, oneMotor.share, "PelvatraOmega");
                    var cp_main = GetOmegaSvcMainConfiguration(path);
                    // DEMO_SITE is created when absent and otherwise overwritten, so it is YES
                    // after every run; Save writes the change back to the file it was opened from.
                    var omega_app = cp_main.AppSettings.Settings["DEMO_SITE"];
                    if (omega_app == null)
                    {
                        cp_main.AppSettings.Settings.Add(new KeyValueConfigurationElement("DEMO_SITE", "YES"));
                    }
                    else
                    {
                        omega_app.Value = "YES";
                    }
                    cp_main.Save();

                    log.InfoFormat("UPDATED {0} at machine '{1}' for DEMO site", "PelvatraOmegaMain.exe.config", oneMotor.MotorName);
                }

                // Backslashes are trimmed from both ends of the temp folder, so the paths below
                // add exactly one separator.
                var tmpFolder = Path.GetTempPath().Trim(new char[] { '\\' });
                var tmpFile = tmpFolder + "\\" + @"VALNEVO_OMEGA_LOCATION.json";

                log.Info("Preparing Locations...");
                {
                    // Each import writes an embedded JSON resource to a temp file, runs
                    // ImportOneSqlTable on the temp folder with OVERWRITE, then deletes the file
                    // in finally. In every block the dictionary key equals the temp file's base
                    // name, while SqlTableName is the target table. Import errors are not caught
                    // here; after cleanup they end the run.
                    try
                    {
                        var resource = "PririTra.Resource.VALNEVO_OMEGA_LOCATION.json";
                        var fileContent = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)).ReadToEnd();
                        File.WriteAllText(tmpFile, fileContent);
                        var dictCfg = new Dictionary<string, OmegaXferDataInfo>();
                        dictCfg["VALNEVO_OMEGA_LOCATION"] = new OmegaXferDataInfo
                        {
                            SqlTableName = "VALNEVO_OMEGA_LOCATION",
                            rowCount = -1,
                            lastModifyUTC = null,
                        };

                        // Locations are imported first, before CMDB-X is rebuilt.
                        RalriTor.OmegaXferDataJson.ImportOneSqlTable<DaldeMex.XferData.LocationXferDataJson>(tmpFolder, true, OmegaRestoreOption.OVERWRITE, null, Guid.Empty, false, false, String.Empty, null, dictCfg, null);
                    }
                    finally
                    {
                        try
                        {
                            // Deletion errors are ignored, so an exception from File.Delete cannot
                            // replace the import's own exception or stop the run.
                            File.Delete(tmpFile);
                        }
                        catch
                        {
                        }
                    }

                    log.Info("Done");

                    log.Info("Prepare CMDB-X...");
                    // PrepareCMDBX sits between the location and monitoring-group imports and logs
                    // its own failures, so the run continues even when it fails.
                    PrepareCMDBX();
                    log.Info("Done");

                    log.Info("Preparing Monitoring Groups...");
                    // tmpFile is reassigned for each block, so each finally deletes only the file
                    // written by its own block.
                    tmpFile = tmpFolder + "\\" + @"VALNEVO_MONITORING_GROUP.json";
                    try
                    {
                        var resource = "PririTra.Resource.VALNEVO_MONITORING_GROUP.json";
                        var fileContent = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)).ReadToEnd();
                        File.WriteAllText(tmpFile, fileContent);
                        var dictCfg = new Dictionary<string, OmegaXferDataInfo>();
                        dictCfg["VALNEVO_MONITORING_GROUP"] = new OmegaXferDataInfo
                        {
                            SqlTableName = "VALNEVO_MONITORING_GROUP",
                            rowCount = -1,
                            lastModifyUTC = null,
                        };

                        // Monitoring groups are imported after CMDB-X is rebuilt; the relator
                        // block below resolves its machine lists through these groups.
                        RalriTor.OmegaXferDataJson.ImportOneSqlTable<PelreVel.XferData.MonitoringGroupXferDataJson>(tmpFolder, true, OmegaRestoreOption.OVERWRITE, null, Guid.Empty, false, false, String.Empty, null, dictCfg, null);
                    }
                    finally
                    {
                        try
                        {
                            File.Delete(tmpFile);
                        }
                        catch
                        {
                        }
                    }

                    log.Info("Preparing Email Alerts...");
                    tmpFile = tmpFolder + "\\" + @"VALNEVO_AAM_ALERT.json";
                    try
                    {
                        var resource = "PririTra.Resource.VALNEVO_AAM_ALERT.json";
                        var fileContent = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)).ReadToEnd();
                        File.WriteAllText(tmpFile, fileContent);
                        var dictCfg = new Dictionary<string, OmegaXferDataInfo>();
                        dictCfg["VALNEVO_AAM_ALERT"] = new OmegaXferDataInfo
                        {
                            SqlTableName = "VALNEVO_AAM_ALERT",
                            rowCount = -1,
                            lastModifyUTC = null,
                        };

                        // Only the AAM and console-bookmark imports pass a name such as alertemail
                        // in this string argument; the other imports pass an empty string.
                        RalriTor.OmegaXferDataJson.ImportOneSqlTable<AAMHelper.XferData.AlertXferDataJson>(tmpFolder, true, OmegaRestoreOption.OVERWRITE, null, Guid.Empty, false, false, "alertemail", null, dictCfg, null);
                    }
                    finally
                    {
                        try
                        {
                            File.Delete(tmpFile);
                        }
                        catch
                        {
                        }
                    }

                    log.Info("Preparing Pelvatra SuperMap...");
                    tmpFile = tmpFolder + "\\" + @"VALNEVO_AAM_SUPERMAP.json";
                    try
                    {
                        var resource = "PririTra.Resource.VALNEVO_AAM_SUPERMAP.json";
                        var fileContent = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)).ReadToEnd();
                        File.WriteAllText(tmpFile, fileContent);
                        var dictCfg = new Dictionary<string, OmegaXferDataInfo>();
                        dictCfg["VALNEVO_AAM_SUPERMAP"] = new OmegaXferDataInfo
                        {
                            SqlTableName = "VALNEVO_AAM_SUPERMAP",
                            rowCount = -1,
                            lastModifyUTC = null,
                        };

                        RalriTor.OmegaXferDataJson.ImportOneSqlTable<AAMHelper.XferData.SuperMapXferDataJson>(tmpFolder, true, OmegaRestoreOption.OVERWRITE, null, Guid.Empty, false, false, "supermap", null, dictCfg, null);
                    }
                    finally
                    {
                        try
                        {
                            File.Delete(tmpFile);
                        }
                        catch
                        {
                        }
                    }

                    log.Info("Preparing Network Topology Map...");
                    tmpFile = tmpFolder + "\\" + @"VALNEVO_AAM_TOPOLOGY_MAP.json";
                    try
                    {
                        var resource = "PririTra.Resource.VALNEVO_AAM_TOPOLOGY_MAP.json";
                        var fileContent = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)).ReadToEnd();
                        File.WriteAllText(tmpFile, fileContent);
                        var dictCfg = new Dictionary<string, OmegaXferDataInfo>();
                        // The topology-map file is keyed by its own name but targets the
                        // VALNEVO_AAM_MAP table.
                        dictCfg["VALNEVO_AAM_TOPOLOGY_MAP"] = new OmegaXferDataInfo
                        {
                            SqlTableName = "VALNEVO_AAM_MAP",
                            rowCount = -1,
                            lastModifyUTC = null,
                        };

                        RalriTor.OmegaXferDataJson.ImportOneSqlTable<AAMHelper.XferData.TopologyMapXferDataJson>(tmpFolder, true, OmegaRestoreOption.OVERWRITE, null, Guid.Empty, false, false, "topologymap", null, dictCfg, null);
                    }
                    finally
                    {
                        try
                        {
                            File.Delete(tmpFile);
                        }
                        catch
                        {
                        }
                    }

                    log.Info("Preparing Global Status...");
                    tmpFile = tmpFolder + "\\" + @"VALNEVO_OMEGA_REALTIME_BOOKMARK.json";
                    try
                    {
                        var resource = "PririTra.Resource.VALNEVO_OMEGA_REALTIME_BOOKMARK.json";
                        var fileContent = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)).ReadToEnd();
                        File.WriteAllText(tmpFile, fileContent);
                        var dictCfg = new Dictionary<string, OmegaXferDataInfo>();
                        dictCfg["VALNEVO_OMEGA_REALTIME_BOOKMARK"] = new OmegaXferDataInfo
                        {
                            SqlTableName = "VALNEVO_OMEGA_REALTIME_BOOKMARK",
                            rowCount = -1,
                            lastModifyUTC = null,
                        };

                        RalriTor.OmegaXferDataJson.ImportOneSqlTable<AlbeRia.OmegaSLABookmarkXferDataJson>(tmpFolder, true, OmegaRestoreOption.OVERWRITE, null, Guid.Empty, false, false, string.Empty, null, dictCfg, null);
                    }
                    finally
                    {
                        try
                        {
                            File.Delete(tmpFile);
                        }
                        catch
                        {
                        }
                    }

                    log.Info("Preparing Dashboard...");
                    tmpFile = tmpFolder + "\\" + @"PELVATRA_FORECASTER_CONSOLE_BOOKMARK_DASHBOARD.json";
                    try
                    {
                        var resource = "PririTra.Resource.PELVATRA_FORECASTER_CONSOLE_BOOKMARK_DASHBOARD.json";
                        var fileContent = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)).ReadToEnd();
                        File.WriteAllText(tmpFile, fileContent);
                        var dictCfg = new Dictionary<string, OmegaXferDataInfo>();
                        // The dashboard, performance-graph and SLA bookmark files all go into the
                        // same PELVATRA_FORECASTER_CONSOLE_BOOKMARK table, each through its own
                        // XferData type and name argument.
                        dictCfg["PELVATRA_FORECASTER_CONSOLE_BOOKMARK_DASHBOARD"] = new OmegaXferDataInfo
                        {
                            SqlTableName = "PELVATRA_FORECASTER_CONSOLE_BOOKMARK",
                            rowCount = -1,
                            lastModifyUTC = null,
                        };

                        RalriTor.OmegaXferDataJson.ImportOneSqlTable<AOFHelper.XferData.BookmarkDashboardXferDataJson>(tmpFolder, true, OmegaRestoreOption.OVERWRITE, null, Guid.Empty, false, false, "bookmarkdashboard", null, dictCfg, null);
                    }
                    finally
                    {
                        try
                        {
                            File.Delete(tmpFile);
                        }
                        catch
                        {
                        }
                    }

                    log.Info("Preparing Performance Graph...");
                    tmpFile = tmpFolder + "\\" + @"PELVATRA_FORECASTER_CONSOLE_BOOKMARK_PERFGRAPH.json";
                    try
                    {
                        var resource = "PririTra.Resource.PELVATRA_FORECASTER_CONSOLE_BOOKMARK_PERFGRAPH.json";
                        var fileContent = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)).ReadToEnd();
                        File.WriteAllText(tmpFile, fileContent);
                        var dictCfg = new Dictionary<string, OmegaXferDataInfo>();
                        dictCfg["PELVATRA_FORECASTER_CONSOLE_BOOKMARK_PERFGRAPH"] = new OmegaXferDataInfo
                        {
                            SqlTableName = "PELVATRA_FORECASTER_CONSOLE_BOOKMARK",
                            rowCount = -1,
                            lastModifyUTC = null,
                        };

                        RalriTor.OmegaXferDataJson.ImportOneSqlTable<AOFHelper.XferData.BookmarkPerfGraphXferDataJson>(tmpFolder, true, OmegaRestoreOption.OVERWRITE, null, Guid.Empty, false, false, "bookmarkperfgraph", null, dictCfg, null);
                    }
                    finally
                    {
                        try
                        {
                            File.Delete(tmpFile);
                        }
                        catch
                        {
                        }
                    }

                    log.Info("Preparing SLA Graph...");
                    tmpFile = tmpFolder + "\\" + @"PELVATRA_FORECASTER_CONSOLE_BOOKMARK_SLA.json";
                    try
                    {
                        var resource = "PririTra.Resource.PELVATRA_FORECASTER_CONSOLE_BOOKMARK_SLA.json";
                        var fileContent = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)).ReadToEnd();
                        File.WriteAllText(tmpFile, fileContent);
                        var dictCfg = new Dictionary<string, OmegaXferDataInfo>();
                        dictCfg["PELVATRA_FORECASTER_CONSOLE_BOOKMARK_SLA"] = new OmegaXferDataInfo
                        {
                            SqlTableName = "PELVATRA_FORECASTER_CONSOLE_BOOKMARK",
                            rowCount = -1,
                            lastModifyUTC = null,
                        };

                        RalriTor.OmegaXferDataJson.ImportOneSqlTable<AOFHelper.XferData.BookmarkSLAXferDataJson>(tmpFolder, true, OmegaRestoreOption.OVERWRITE, null, Guid.Empty, false, false, "bookmarksla", null, dictCfg, null);
                    }
                    finally
                    {
                        try
                        {
                            File.Delete(tmpFile);
                        }
                        catch
                        {
                        }
                    }

                    log.Info("Preparing Performance Consoles...");
                    tmpFile = tmpFolder + "\\" + @"PELVATRA_FORECASTER_PERFVIEW_LAYOUT.json";
                    try
                    {
                        var resource = "PririTra.Resource.PELVATRA_FORECASTER_PERFVIEW_LAYOUT.json";
                        var fileContent = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)).ReadToEnd();
                        File.WriteAllText(tmpFile, fileContent);
                        var dictCfg = new Dictionary<string, OmegaXferDataInfo>();
                        dictCfg["PELVATRA_FORECASTER_PERFVIEW_LAYOUT"] = new OmegaXferDataInfo
                        {
                            SqlTableName = "PELVATRA_FORECASTER_PERFVIEW_LAYOUT",
                            rowCount = -1,
                            lastModifyUTC = null,
                        };

                        RalriTor.OmegaXferDataJson.ImportOneSqlTable<AOFHelper.XferData.PerfViewLayoutXferDataJson>(tmpFolder, true, OmegaRestoreOption.OVERWRITE, null, Guid.Empty, false, false, string.Empty, null, dictCfg, null);
                    }
                    finally
                    {
                        try
                        {
                            File.Delete(tmpFile);
                        }
                        catch
                        {
                        }
                    }

                    log.Info("Preparing Relators...");
                    // Relators are imported last because the block right after this one reads them
                    // back from the database.
                    tmpFile = tmpFolder + "\\" + @"VALNEVO_OMEGA_RELATOR.json";
                    try
                    {
                        var resource = "PririTra.Resource.VALNEVO_OMEGA_RELATOR.json";
                        var fileContent = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)).ReadToEnd();
                        File.WriteAllText(tmpFile, fileContent);
                        var dictCfg = new Dictionary<string, OmegaXferDataInfo>();
                        dictCfg["VALNEVO_OMEGA_RELATOR"] = new OmegaXferDataInfo
                        {
                            SqlTableName = "VALNEVO_OMEGA_RELATOR",
                            rowCount = -1,
                            lastModifyUTC = null,
                        };

                        RalriTor.OmegaXferDataJson.ImportOneSqlTable<AlbeRia.OmegaRelatorXferDataJson>(tmpFolder, true, OmegaRestoreOption.OVERWRITE, null, Guid.Empty, false, false, string.Empty, null, dictCfg, null);
                    }
                    finally
                    {
                        try
                        {
                            File.Delete(tmpFile);
                        }
                        catch
                        {
                        }
                    }

                    using (var ctx = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
                    {
                        // Only relators with testmode false are loaded. Each becomes a RelatorInfo
                        // holding its rules and the machines of all its monitoring groups.
                        foreach (var one in ctx.omegarelators.Where (m => m.testmode == false).ToList())
                        {
                            var oneRelator = new RelatorInfo()
                            {
                                name = one.name,
                            };
                            // Each rule keeps its assembly_prefix, which later picks both the
                            // vendor name and whether GetRule uses the baseline API.
                            oneRelator.rules = one.omegarelatorrules.Select(m => new RelatorRuleInfo() { rule = m.rule, assembly_prefix = m.assembly_prefix }).ToList();
                            foreach (var mgroup in one.omegarelatormgroups.ToList())
                            {
                                var oneMGroup = mgroup.mgroup;

                                // The node names returned here later become keys into g_cmdbx and
                                // the machine names matched by the rule templates.
                                var lists = oneMGroup.GetNodesOfMonitoringGroup();

                                // exclude_nodes
                                if (!String.IsNullOrEmpty(mgroup.exclude_nodes))
                                {
                                    // exclude_nodes is a comma-separated list with spaces trimmed,
                                    // so 'A, B' removes nodes A and B; the match is exact and
                                    // case-sensitive.
                                    var excludes = Array.ConvertAll(mgroup.exclude_nodes.Split(new char[] { ',' }), p => p.Trim()).ToList();
                                    lists = lists.Where(m => excludes.IndexOf (m) < 0).ToList();
                                }

                                oneRelator.machines.AddRange(lists);
                            }

                            // Distinct drops a machine reached through several groups, so each
                            // relator handles it once per rule; the comparison is case-sensitive.
                            oneRelator.machines = oneRelator.machines.Distinct().ToList();
                            GlobalVariables.g_relators.Add(oneRelator);
                        }
                    }

                    // Rule templates load even without a lookback, so TDG.json.tmpl is still
                    // written in that case whenever the defaults or GetJson are used.
                    PrepareLogic();

                    // The cleanup of stored events and performance data, and the generation of new
                    // history, run only with a positive /lookback: value.
                    if (GlobalVariables.g_Lookback > 0)
                    {
                        ///////////////////////////////////////////////////////////////////////////////

                        // 1. Prepare all stuff.

                        using (var ctx = AAM_DAL.AAM_COPIA.GetDbContext())
                        {
                            // Every AAM event-console row is deleted before new events are queued.
                            foreach (var one in ctx.eventconsoles.ToList())
                            {
                                ctx.Entry(one).State = System.Data.Entity.EntityState.Deleted;
                            }
                            ctx.SaveChanges();
                        }

                        // Clears raw daughter data by AOF database type. Type 0 drops every table
                        // whose upper-cased name starts with PELVATRA_FORECASTER_PRD_DAUGHTER_.
                        // Type 2 deletes all rows of the RAW table, and type 1 truncates it. Any
                        // other type clears nothing here.
                        switch (AOF_DAL.AOF_COPIA.GetDBType())
                        {
                            case 0:     // SQL Server
                                using (var conn = new System.Data.SqlClient.SqlConnection(AOF_DAL.AOF_COPIA.GetConnectionString()))
                                {
                                    conn.Open();
                                    // GetSchema returns a DataTable filled before the loop starts,
                                    // so dropping tables during the loop does not change the rows
                                    // being enumerated.
                                    foreach (DataRow row in conn.GetSchema("Tables").Rows)
                                    {
                                        string schema = (string)row["table_schema"];
                                        string tablename = (string)row["table_name"];

                                        if (tablename.ToUpper().StartsWith ("PELVATRA_FORECASTER_PRD_DAUGHTER_"))
                                        {
                                            // Schema and table names are bracket-quoted with every
                                            // ] doubled, the SQL Server escape for such
                                            // identifiers; a name a]b becomes [a]]b].
                                            using (var cmd = new System.Data.SqlClient.SqlCommand(String.Format("DROP TABLE [{0}].[{1}]", schema.Replace("]", "]]"), tablename.Replace("]", "]]")), conn))
                                            {
                                                cmd.ExecuteNonQuery();
                                            }
                                        }
                                    }
                                    conn.Close();
                                }
                                break;

                            case 2:     // SQL Lite
                                using (var conn = new System.Data.SQLite.SQLiteConnection(AOF_DAL.AOF_COPIA.GetConnectionString()))
                                {
                                    conn.Open();
                                    using (var cmd = new System.Data.SQLite.SQLiteCommand(String.Format("DELETE FROM {0}", "PELVATRA_FORECASTER_PRD_DAUGHTER_RAW"), conn))
                                    {
                                        cmd.ExecuteNonQuery();
                                    }
                                    conn.Close();
                                }
                                break;

                            case 1:     // SQL CE
                                using (var conn = new System.Data.SqlServerCe.SqlCeConnection(AOF_DAL.AOF_COPIA.GetConnectionString()))
                                {
                                    conn.Open();
                                    using (var cmd = new System.Data.SqlServerCe.SqlCeCommand(String.Format("TRUNCATE TABLE {0}", "PELVATRA_FORECASTER_PRD_DAUGHTER_RAW"), conn))
                                    {
                                        cmd.ExecuteNonQuery();
                                    }
                                    conn.Close();
                                }
                                break;
                        }

                        // Both performance tables are emptied row by row, each followed by its own
                        // save.
                        using (var ctx = AOF_DAL.AOF_COPIA.GetDbContext())
                        {
                            foreach (var one in ctx.perfdatamothers.ToList())
                            {
                                ctx.Entry(one).State = System.Data.Entity.EntityState.Deleted;
                            }
                            ctx.SaveChanges();

                            foreach (var one in ctx.perfaggrdatas.ToList())
                            {
                                ctx.Entry(one).State = System.Data.Entity.EntityState.Deleted;
                            }
                            ctx.SaveChanges();
                        }

                        // Vendors are kept by display name and abbreviation; the abbreviation is
                        // what a relator rule's assembly_prefix is compared with.
                        GlobalVariables.g_Vendors = PelvatraOmegaRTInfo.VendorInfo.GetVendors().Select(m => new DrareVel.OmegaProduct()
                        {
                            name = m.name,
                            assemblyPrefix = m.abbrev,
                        }).ToList();

                        // 2. Generate SLA Events
                        var aamWcfDir = GlobalVariables.GetAAMHomeDir() + "\\WO";
                        // Event work orders go to the WO folder under the AAM home and performance
                        // work orders to the one under the AOF home.
                        var aofWcfDir = GlobalVariables.GetAOFHomeDir() + "\\WO";

                        // Seeding from a fresh GUID's hash makes each run produce different
                        // values.
                        var rnd = new Random(Guid.NewGuid().GetHashCode());

                        // bZeroPerf turns true after the first step, so missing-generator warnings
                        // appear only during the first step, once per rule name.
                        bool bZeroPerf = false;
                        var vendor_not_found_list = new List<string>();
                        var dtNow = DateTime.Now;
                        // The start is midnight of the day lookback days back. With /lookback:2,
                        // /interval:15 and the time now 15:20, steps run from that midnight
                        // through 15:15 today: 96 steps for each of the two full days plus 62
                        // today, 254 in all.
                        var dtLookbackTime = dtNow.Subtract(TimeSpan.FromDays(GlobalVariables.g_Lookback)).Date;
                        var tspInterval = TimeSpan.FromMinutes(GlobalVariables.g_Interval);
                        string retMessage;
                        for (var dtTime = dtLookbackTime; dtTime < dtNow; dtTime += tspInterval)
                        {
                            log.InfoFormat("(Historical Data) Time: {0}", dtTime.ToString("yyyy-MM-dd HH:mm"));
                            // Timestamps written into work orders use UTC, while the window checks
                            // below use the local dtTime.
                            var dtTimeUTC = dtTime.ToUniversalTime();

                            // One AOF work order per step collects the counters of every relator,
                            // rule and machine.
                            AOFWO.WorkOrder aofWO = new AOFWO.WorkOrder()
                            {
								request_server = Environment.MachineName,
                                request_datetime_utc = dtTimeUTC,
                            };

                            // Generate All Perfdata and Events for each of machines for each of rules in that time interval.
                            foreach (var oneRelator in GlobalVariables.g_relators)
                            {
                                foreach (var rule in oneRelator.rules)
                                {
                                    // The vendor is found by comparing assembly_prefix with each
                                    // vendor's abbreviation, ignoring case; with no match the
                                    // baseline vendor name is used.
                                    var vendor = GlobalVariables.g_Vendors.Where(m => string.Compare(m.assemblyPrefix, rule.assembly_prefix, true) == 0).FirstOrDefault();
                                    var vendor_name = vendor == null ? "Pelvatra Omega Baseline" : vendor.name;

                                    OmegaRuleBase oneTest;
                                    try
                                    {
                                        // g_rules caches rule objects under VENDOR:RULE in upper
                                        // case. A missing key throws KeyNotFoundException, which
                                        // makes the rule load through GetRule and be stored. A
                                        // GetRule failure is not caught here and ends the run.
                                        oneTest = GlobalVariables.g_rules[(vendor_name + ":" + rule.rule).ToUpper()];
                                    }
                                    catch
                                    {
                                        oneTest = GetRule(rule.assembly_prefix, rule.rule);
                                        GlobalVariables.g_rules[(vendor_name + ":" + rule.rule).ToUpper()] = oneTest;
                                    }

                                    foreach (var machine in oneRelator.machines)
                                    {
                                        // This lookup sits outside the inner try, so a relator
                                        // machine with no CMDB-X entry of the same upper-case name
                                        // ends the whole run through the outer handler.
                                        var entity = GlobalVariables.g_cmdbx[machine.ToUpper()];

                                        // Each machine has one OneMachineWO per step, found
                                        // ignoring case, so counters from different relators and
                                        // rules for that machine collect in it.
                                        var oneWo = aofWO.counters.Where(m => string.Compare(m.machine, machine, true) == 0).FirstOrDefault();
                                        if (oneWo == null)
                                        {
                                            oneWo = new AOFWO.OneMachineWO()
                                            {
                                                machine = machine,
                                                datastore = "DS_DEMO",
                                            };
                                            aofWO.counters.Add(oneWo);
                                        }

                                        try
                                        {
                                            // Templates are keyed the same way as g_rules; a rule
                                            // without a template throws here and is handled by the
                                            // catch at the end of this try.
                                            var found = GlobalVariables.g_dictLogic[(vendor_name + ":" + rule.rule).ToUpper()];

                                            // Rules whose name starts with NDE_ take their counter
                                            // instance from the entity type instead of the
                                            // template's perf_instance.
                                            bool bPing = found.rule.StartsWith("NDE_");

                                            var events = new List<OneEventData>();
                                            if (found.events != null)
                                            {
                                                // Keeps the template events that list this machine
                                                // and have a window covering the current step; an
                                                // event with several windows is kept once if any of
                                                // them matches.
                                                foreach (var one in found.events.Where(m => m.machines.Contains(machine)).ToList())
                                                {
                                                    // Make sure event timeslot is still configured as configuration.
                                                    bool b2Save = false;
                                                    foreach (var slot in one.event_times)
                                                    {
                                                        // Parsed times are cached on the slot objects held
                                                        // in g_dictLogic, so each HH:mm string is parsed
                                                        // once per run. A value not in HH:mm form throws and
                                                        // is handled by the catch below.
                                                        if (slot.dtStart == null)
                                                        {
                                                            slot.dtStart = DateTime.ParseExact(slot.start_event_time, "HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                                                        }
                                                        if (slot.dtEnd == null)
                                                        {
                                                            slot.dtEnd = DateTime.ParseExact(slot.end_event_time, "HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                                                        }

                                                        // Only the time of day of the parsed values is used,
                                                        // placed on the calendar day of the current step.
                                                        var dtSlotStart = new DateTime(dtTime.Year, dtTime.Month, dtTime.Day, (int)(slot.dtStart?.Hour), (int)(slot.dtStart?.Minute), (int)(slot.dtStart?.Second));
                                                        var dtSlotEnd = new DateTime(dtTime.Year, dtTime.Month, dtTime.Day, (int)(slot.dtEnd?.Hour), (int)(slot.dtEnd?.Minute), (int)(slot.dtEnd?.Second));

                                                        b2Save = false;
                                                        // A normal window is half-open: with 15-minute
                                                        // steps, 10:00-10:30 covers 10:00 and 10:15 but not
                                                        // 10:30. When the end is earlier than the start, the
                                                        // window wraps midnight: 22:00-02:00 covers 23:30
                                                        // and 01:00 but not 03:00.
                                                        if (dtSlotStart <= dtSlotEnd)
                                                        {
                                                            b2Save = (dtTime >= dtSlotStart && dtTime < dtSlotEnd);
                                                        }
                                                        else
                                                        {
                                                            b2Save = (dtTime >= dtSlotStart || dtTime < dtSlotEnd);
                                                        }

                                                        if (b2Save)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    if (b2Save)
                                                    {
                                                        events.Add(one);
                                                    }
                                                }
                                            }

                                            // Events are written only for steps where at least one
                                            // window matched; all matching events for this machine
                                            // and rule go into one AAM work-order file.
                                            if (events.Count > 0)
                                            {
                                                ///////////////////////////
                                                // 2-1. WRITE OUT EVENTS //
                                                ///////////////////////////

                                                var event_vendor = String.IsNullOrEmpty(found.vendor) ? "Pelvatra Omega Baseline" : found.vendor;

                                                // The order and its requests use event_vendor, which
                                                // is the template's own vendor or the baseline name
                                                // when it has none; it can differ from the
                                                // vendor_name used for counters.
                                                var aamReq = new AAMWO.AAMWorkOrder()
                                                {
                                                    RequestServer = GlobalVariables.EngineName,
                                                    RequestUser = Environment.UserDomainName + "\\" + Environment.UserName,
                                                    Vendor = event_vendor,
                                                };

                                                foreach (var one in events)
                                                {
                                                    // $VALUE$ is filled with the event's value in n2
                                                    // format, so 95 becomes 95.00 under an English
                                                    // culture; $MACHINE$ is the machine name as the
                                                    // relator lists it.
                                                    var summary = found.summary_broken.Replace("$MACHINE$", machine).Replace("$VALUE$", one.value.ToString("n2"));
                                                    var message = found.message_broken.Replace("$MACHINE$", machine).Replace("$VALUE$", one.value.ToString("n2"));
                                                    var keywords = new List<string>();

                                                    string instance;
                                                    // $INSTANCE$ is replaced and a keyword is added only
                                                    // when the event has an instance; otherwise any
                                                    // $INSTANCE$ text stays in the summary and message.
                                                    if (!String.IsNullOrEmpty(one.instance))
                                                    {
                                                        instance = one.instance.Replace("$MACHINE$", machine);

                                                        summary = summary.Replace("$INSTANCE$", instance);
                                                        message = message.Replace("$INSTANCE$", instance);

                                                        keywords.Add(instance);
                                                    }

                                                    // Each request gets a new uuid and the step time in
                                                    // UTC. The alert occurrence count applies only when
                                                    // the rule has check_occurrence set and is 0
                                                    // otherwise. SLA is false when the template leaves
                                                    // is_sla unset.
                                                    var req = new AAMWO.FireEventReq()
                                                    {
                                                        Uuid = Guid.NewGuid(),
                                                        Vendor = event_vendor,
                                                        EventTime = dtTimeUTC,
                                                        Machine = machine,
                                                        Relator = oneRelator.name,
                                                        Rule = found.rule,
                                                        RuleCategory = Guid.Empty.ToString(),
                                                        SLA = found.is_sla ?? false,
                                                        Application = oneTest.application,
                                                        Summary = summary,
                                                        Message = message,
                                                        Keywords = keywords,
                                                        ConsoleComment = oneTest.console_comment,
                                                        AlertAfterOccurTimes = oneTest.check_occurrence ? (oneTest.occurrence ?? 0) : 0,
														IgnoreSameEventLookback = oneTest.ignore_same_event_lookback,
														iAlwaysNotifyConsoleAfter = oneTest.logeach_after,
														AlwaysNotifyConsole = true,
														Scheduler = GlobalVariables.EngineName,
														Engine = GlobalVariables.EngineName,
                                                        bNoResponseRequired = true,
                                                    };

                                                    aamReq.Collection.Add(req);
                                                }

                                                // The doubled braces put literal braces around the
                                                // GUID, giving a path of the form
                                                // WO-folder\ENGINE_{guid}.WO with the engine name
                                                // upper-cased.
                                                var wo_file = string.Format("{0}\\{2}_{{{1}}}.WO", aamWcfDir, Guid.NewGuid(), GlobalVariables.EngineName.ToUpper());
                                                if (!aamReq.WriteWO(wo_file, true, out retMessage))
                                                {
                                                    // This exception is thrown inside the try, so the
                                                    // catch below absorbs it in the same way as a
                                                    // missing template.
                                                    throw new MyUserException("Failed to write out WO: {0}. Error: {1}", wo_file, retMessage);
                                                }
                                            }

                                            // Each perfdata entry becomes one counter for this
                                            // machine in this step, plus one extra counter per
                                            // port for NDE_ rules on IP devices.
                                            if (found.perfdata != null)
                                            {
                                                foreach (var one in found.perfdata)
                                                {
                                                    string instance;
                                                    // For IP entities the instance names SNMP when the
                                                    // entity has SNMP data and Ping otherwise. Windows,
                                                    // unix and internet-object entities get
                                                    // NetRemoteTOD, SSH and URL, and any other kind
                                                    // falls back to Ping. The (object) casts make each
                                                    // null test a reference comparison, bypassing any ==
                                                    // operator those types define.
                                                    if (bPing)
                                                    {
                                                        // Judge whether this is a...
                                                        if ((object)entity.ip != null)
                                                        {
                                                            if (entity.snmp != null)
                                                            {
                                                                instance = entity.name + "@SNMP";

                                                            }
                                                            else
                                                            {
                                                                instance = entity.name + "@Ping";
                                                            }

                                                        }
                                                        else if ((object)entity.windows != null)
                                                        {
                                                            instance = entity.name + "@NetRemoteTOD";
                                                        }
                                                        else if ((object)entity.unix != null)
                                                        {
                                                            instance = entity.name + "@SSH";
                                                        }
                                                        else if ((object)entity.internet_object != null)
                                                        {
                                                            instance = entity.name + "@URL";
                                                        }
                                                        else
                                                        {
                                                            instance = entity.name + "@Ping";
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Other rules use the template's perf_instance with
                                                        // $MACHINE$ replaced; a null or empty instance is
                                                        // passed on unchanged.
                                                        instance = one.perf_instance;
                                                        if (!String.IsNullOrEmpty(instance))
                                                        {
                                                            instance = instance.Replace("$MACHINE$", machine);
                                                        }
                                                    }

                                                    var counter = new AOFWO.OnePerfCounterWO()
                                                    {
                                                        perf_object = one.perf_object,
                                                        perf_counter = one.perf_counter,
                                                        perf_instance = instance,
                                                    };
                                                    counter.vendor = vendor_name;

                                                    double value;

                                                    // An active event overrides the generated value when
                                                    // it has no instance, or when its instance with
                                                    // $MACHINE$ replaced equals the counter instance
                                                    // ignoring case; the first such event wins.
                                                    var found_event = events.Where(m => (m.instance == null || (instance != null && String.Compare(m.instance.Replace("$MACHINE$", machine), instance, true) == 0))).FirstOrDefault();
                                                    if (found_event != null)
                                                    {
                                                        value = found_event.value;
                                                        if (found_event.deviation != null)
                                                        {
                                                            // Deviation is a percentage applied in both
                                                            // directions. Value 95 with deviation 3 gets a
                                                            // factor from 0.97 up to just under 1.03, giving
                                                            // about 92.15 to 97.85.
                                                            value *= (1 + ((-1.0 + 2.0 * rnd.NextDouble()) * (int)(found_event.deviation ?? 0)) / 100.0);
                                                        }
                                                    }
                                                    else if (one.minval == one.maxval)
                                                    {
                                                        // Equal bounds give a constant, which is how the SLA
                                                        // System Alive counter reports 1 whenever no event
                                                        // is active.
                                                        value = one.minval;
                                                    }
                                                    else // <-- normal case
                                                    {
                                                        // The target average is averval moved by up to plus
                                                        // or minus deviation percent; a target outside
                                                        // minval..maxval is clamped to the nearer bound and
                                                        // used as the value.
                                                        var averVal = (one.averval * (1.0 + (-1.0 + 2 * rnd.NextDouble()) * one.deviation / 100));

                                                        if (averVal < one.minval)
                                                        {
                                                            value = one.minval;
                                                        }
                                                        else if (averVal > one.maxval)
                                                        {
                                                            value = one.maxval;
                                                        }
                                                        else
                                                        {
                                                            // y is the target's position between the bounds and
                                                            // alpha = 1/y - 1. A uniform random number raised to
                                                            // alpha has mean y, so samples average to the
                                                            // target. With min 0 and max 90, a target of 45
                                                            // gives alpha 1, a plain uniform draw, and a target
                                                            // of 9 gives alpha 9, mostly small values. A target
                                                            // equal to minval makes alpha infinite, so the value
                                                            // is minval.
                                                            var y = (averVal - one.minval) / (one.maxval - one.minval);
                                                            var alpha = 1 / y - 1;
                                                            value = Math.Pow(rnd.NextDouble(), alpha) * (one.maxval - one.minval) + one.minval;
                                                            // Results below 0.001 are set to exactly 0.
                                                            if (value < 0.001)
                                                            {
                                                                value = 0;
                                                            }
                                                        }
                                                    }

                                                    // Each counter carries a single data point stamped
                                                    // with the step's UTC time.
                                                    counter.data.Add(new AOFWO.OnePerfDataPointWO()
                                                    {
                                                        metric = value,
                                                        snaptime_utc = dtTimeUTC,
                                                    });
                                                    oneWo.counters.Add(counter);

                                                    // Logic Dev for WebDefender
                                                    if (bPing)
                                                    {
                                                        // NDE_ rules on IP devices also emit one counter per
                                                        // port with the same value; the instance is the
                                                        // device name followed directly by SNMP(Port#n), for
                                                        // example SNMP(Port#3) for port 3.
                                                        if (entity.ip?.ports != null)
                                                        {
                                                            foreach (var port in entity.ip.ports)
                                                            {
                                                                counter = new AOFWO.OnePerfCounterWO()
                                                                {
                                                                    perf_object = one.perf_object,
                                                                    perf_counter = one.perf_counter,
                                                                    perf_instance = entity.name + "SNMP(Port#" + port.port + ")",
                                                                    vendor = vendor_name,
                                                                };
                                                                counter.data.Add(new AOFWO.OnePerfDataPointWO()
                                                                {
                                                                    metric = value,
                                                                    snaptime_utc = dtTimeUTC,
                                                                });
                                                                oneWo.counters.Add(counter);
                                                            }
                                                        }
                                                    }
                                                    // End Logic Dev for WebDefender
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            // Any failure for this machine and rule only produces
                                            // this warning: a missing template, a bad slot time,
                                            // or a failed AAM write. Counters added to oneWo
                                            // earlier in the same try stay in the work order.
                                            if (!bZeroPerf)
                                            {
                                                if (!vendor_not_found_list.Contains(rule.rule))
                                                {
                                                    vendor_not_found_list.Add(rule.rule);

                                                    log.WarnFormat("*** No data generator defined for Rule '{0}'", rule.rule);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Set after the first step, so later steps log no further warnings for
                            // missing generators.
                            bZeroPerf = true;

                            // Write WO
                            if (aofWO.counters.Count > 0)
                            {
                                string fileName;
                                // Steps without counters write no file; a failed write throws out
                                // of the loop, and the run ends without restarting services.
                                if (aofWO.WriteXmlToFolder(aofWcfDir, out fileName, out retMessage))
                                {
                                    log.InfoFormat("Successfully saved Work Order file: {0}", fileName);
                                }
                                else
                                {
                                    throw new MyUserException("Failed to save Work Order file to folder: {0} ({1})", aofWcfDir, retMessage);
                                }
                            }
                        }
                    }
                }

                // Restarts services with the same machine and service naming as the stop loop;
                // this runs whether or not a lookback was given.
                foreach (MotorInfo oneMotor in GlobalVariables.g_motors)
                {
                    string engine = String.Empty;
                    string machine;

                    if (!oneMotor.UseEngineAlias)
                    {
                        machine = oneMotor.name;
                        engine = String.Empty;
                    }
                    else
                    {
                        machine = oneMotor.netbios;
                        engine = oneMotor.name;
                    }

                    // Start service
                    var serviceName = Utilities.GetServiceInternalString(oneMotor.bDaughter ? "PelvatraSecondaryGeneratorService" : "PelvatraOmegaService", engine);
                    var displayName = Utilities.GetServiceDisplayString(oneMotor.bDaughter ? "Pelvatra Omega Secondary Generator" : "Pelvatra Omega", engine);

                    try
					{
						ServiceInstaller.StartService(machine, serviceName);
						log.InfoFormat("Started service {0} at machine '{1}'", displayName, machine);
					}
					catch (Exception ex)
					{
						// The first start failure returns at once, so engines later in g_motors
						// are not started.
						log.ErrorFormat("Could not started service {0} at machine '{1}' ({2})", displayName, machine, ex.ExceptionToString());

						// Need manual intervention
						return;
					}
				}
            }
			catch (Exception ex)
			{
                // Anything reaching this handler is logged and ends the run, and services stopped
                // earlier are not restarted.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}
        }

        #endregion Program Main
    }
}
