/*
 * Prepares the Omega, SIEM and GSO databases during setup, records a license and this engine, and
 * tests a license's products against their prerequisites. PrepareOmegaDatabase works through the
 * data layers that InitializeCOPIA points at the chosen database (PelvatraAM, PelvatraDA and
 * PelvatraSI are aliases for them). It checks the schemas, optionally clears tables, and on a
 * primary generator seeds data, writes the license row and loads each licensed product assembly in
 * its own AppDomain to check and seed that product's tables. It then adds or updates the engine
 * row. Progress and messages go through the callbacks that Initialize stores in GlobalVariables.
 * The ?. calls skip any callback that is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelvatraAM = ObnoLia.PelvatraOmega_COPIA;
using PelvatraDA = ZalriLix.PelvatraGSO_COPIA;
using PelvatraSI = MivoVio.PelvatraSIEM_COPIA;
using System.IO;
using DrareVel;
using NorriTix;
using System.Reflection;
using System.Security.Principal;
using ObnoLia;
using CyleDex;
using TellaVo;
using PelvatraOmegaRTInfo;
using TorraBex;
using nsoftware.IPWorksZip;
using TorsaTor;
using log4net;
using log4net.Core;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// Routes one message from a product API or from setup. Messages from another AppDomain are
        /// only stored in g_OtherAppDomainMsg, and each call overwrites the previous one. Messages
        /// from the main domain go to the progress callback unless g_bRunACL is set. Both kinds are
        /// then written to log4net at the matching level. The method returns true in every case.
        /// </summary>
        public static bool LogWebApiMessage(OmegaErrLevel level, string message, bool bOtherAppDomain)
        {
            if(bOtherAppDomain==true)
            {
                GlobalVariables.g_OtherAppDomainMsg=message;
            }
            else
            {
                // A percent of 0 with a message updates the progress text. The step calls
                // elsewhere in this file pass a percent and a null message instead.
                if(GlobalVariables.g_bRunACL==false) GlobalVariables.g_fnShowProgress?.Invoke(0, message);
            }

            // A level outside these four cases is not logged, but the method still returns true.
            switch(level)
            {
                case OmegaErrLevel.INFORMATIONAL: { log.Info(message); break; }
                case OmegaErrLevel.WARNING: { log.Warn(message); break; }
                case OmegaErrLevel.ERROR: { log.Error(message); break; }
                case OmegaErrLevel.CRITICAL: { log.Fatal(message); break; }
            }

            return true;
        }

        /// <summary>
        /// Wrapper with the (level, message) shape for callers in the setup's own AppDomain, such
        /// as the sample repository message in PrepareOmegaDatabase.
        /// </summary>
        public static bool MainAppDomainLogWebApiMessage(OmegaErrLevel level, string message)
        {
            return LogWebApiMessage(level, message, false);
        }

        /// <summary>
        /// Passed to each product's DomainHost in PrepareOmegaDatabase, so messages raised inside a
        /// loaded product domain take the stored-message path and never call the progress callback.
        /// </summary>
        public static bool OtherAppDomainLogWebApiMessage(OmegaErrLevel level, string message)
        {
            return LogWebApiMessage(level, message, true);
        }

        /// <summary>
        /// bResetData clears the engine, license, daughter, agent, config and watermark tables, and
        /// reseeds the sample, contact and license data. Without it, existing rows stay, and
        /// seeding runs only on an upgrade. The data layers must already be initialised, because
        /// every call here goes through the static COPIA classes.
        /// </summary>
        private static void PrepareOmegaDatabase(bool bResetData)
        {
            // Each progress checkpoint reports the same value, g_OrgProgessPer + nStepSize. With
            // g_OrgProgessPer at 40, every call below reports 45.
            int nStepSize = 5;
            //Init Omega Database:
            GlobalVariables.g_fnShowProgress?.Invoke(0, "Preparing SQL database ({0})...", "Pelvatra Omega Baseline");
            // The Omega and SIEM schemas are checked before the SIEM config loop below, which
            // reads and adds rows in the SIEM config table.
            PelvatraAM.CheckDatabase();
            PelvatraSI.CheckDatabase();
            // the purge's default settings (PrivaNo reads them): no repository chosen, no retention; kept where set
            foreach (string key in new[] { "DEFAULT_REPOSITORY", "DEFAULT_RETAIN_DAYS", "DEFAULT_LTA", "DEFAULT_LTA_RETAIN_DAYS" })
                if (PelvatraSI.Get<NorveNex.Models.ConfigTable>(m => m.key_name == key) == null)
                    PelvatraSI.Add(new NorveNex.Models.ConfigTable() { key_name = key, key_value = key.EndsWith("_DAYS") ? "0" : "{default}" });
            // The GSO schema is checked before the engine and contact tables below are cleared or
            // written.
            PelvatraDA.CheckDatabase();
            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + nStepSize, null);
            // Clearing the engine table here means the Get at the end of this method finds no row,
            // so this engine is re-added with a freshly chosen cluster.
            if (bResetData==true)
            {
                PelvatraDA.ClearObjectDB<ArgentGSO_DATA.Models.OmegaMotorTable>();
                PelvatraAM.ClearObjectDB<TorsaTor.Models.OmegaLicenseTable>();
                PelvatraAM.ClearObjectDB<TorsaTor.Models.OmegaDaughterTable>();
                PelvatraAM.ClearObjectDB<TorsaTor.Models.OmegaAgentTable>();
                PelvatraAM.ClearObjectDB<TorsaTor.Models.OmegaConfigTable>();
                PelvatraAM.ClearObjectDB<TorsaTor.Models.OmegaJobWatermarkTable>();
                GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + nStepSize, null);
            }

            // Only a primary generator seeds data, writes the license and prepares product
            // databases. The other engine types go straight to the engine-row step.
            if(GlobalVariables.g_eOmegaServiceType== EngineType.PRIMARY_GENERATOR)
            {
                // Seeding runs on a reset or an upgrade. The same flag also decides whether each
                // product's SeedDatabase runs in the assembly loop below.
                bool bIfInitDatabase = bResetData || (GlobalVariables.g_operation == SetupOper.SETUP_UPGRADE);
                //Seed Baseline database
                if (bIfInitDatabase == true)
                {
                    // Each seed step receives bResetData, so it can tell a reset from an upgrade.
                    SeedOmegaBaslineDatabase(bResetData);
                    SeedReportTable(bResetData);
                    SeedRDLTable(bResetData);
                    SeedPolicyTable(bResetData);
                    SeedUserTable(bResetData);
                    GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + nStepSize, null);
                }
                //Seed SIEM table
                if (bResetData == true)
                {
                    // Every archive repository is removed, then one sample repository is added
                    // with sharding 0 and sharding_unit 1, so a reset leaves exactly one.
                    PelvatraSI.ClearObjectDB<NorveNex.Models.ArchiveRepositoryTable>();
                    PelvatraSI.Add(new NorveNex.Models.ArchiveRepositoryTable()
                    {
                        uuid = Guid.NewGuid(),
                        name = "AR_DEMO",
                        sharding = 0,
                        sharding_unit = 1
                    });
                    // Uses the main-domain path, so the text also reaches the progress callback
                    // unless g_bRunACL is set.
                    MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample Archive Repository '{0}'", "AR_DEMO"));
                    GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + nStepSize, null);
                }                


                //Seed PelvatraGSO database
                if (bResetData == true)
                {
                    // The contact comes from the Lite request or from the license file's account.
                    // It must not be null, because Replace is called on it next.
                    string contact = GlobalVariables.g_bLiteLicense ? GlobalVariables.g_LiteRequest.contact : GlobalVariables.g_rt.account.contact;
                    // The contact name is normalised into a row key, for example "Ops Team"
                    // becomes "OPS_TEAM".
                    contact = contact.Replace(' ', '_').ToUpper();
                    ArgentGSO_DATA.Models.OmegaContactTable contactTable = new ArgentGSO_DATA.Models.OmegaContactTable()
                    {
                        uuid = Guid.NewGuid(),
                        name = contact
                    };
                    if(GlobalVariables.g_bLiteLicense)
                    {
                        contactTable.PointOfContact = GlobalVariables.g_LiteRequest.contact;
                        contactTable.ContactEmail = GlobalVariables.g_LiteRequest.email;
                        contactTable.SystemOwner = GlobalVariables.g_LiteRequest.company;
                    }
                    else
                    {
                        contactTable.PointOfContact = GlobalVariables.g_rt.account.contact;
                        contactTable.ContactEmail = GlobalVariables.g_rt.account.email;
                        contactTable.SystemOwner = GlobalVariables.g_rt.account.company;
                    }
                    // Any row with the same normalised name is deleted before the add, so a
                    // repeated reset leaves one contact row for that name.
                    PelvatraDA.Delete<ArgentGSO_DATA.Models.OmegaContactTable>(m => m.name == contact);
                    PelvatraDA.Add(contactTable);
                    GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + nStepSize, null);
                }

                //License database
                if (bResetData == true)
                {
                    // Every license row is removed, so the row added below is the only one. The
                    // read-back below takes the first row it finds.
                    PelvatraAM.Delete<TorsaTor.Models.OmegaLicenseTable>(m => true);
                    TorsaTor.Models.OmegaLicenseTable table;
                    if(GlobalVariables.g_bLiteLicense)
                    {
                        // A Lite license is built in memory instead of read from a file. It is
                        // stamped with the current user, domain and machine, and it expires at
                        // midnight UTC at the start of the day fourteen days ahead. For example, a
                        // run at 15:00 UTC gets an expiry of 00:00 UTC fourteen days later.
                        RTInfo rt = new RTInfo() { create_time_utc = DateTime.UtcNow, keymaker = Environment.UserDomainName + "\\" + Environment.UserName, workstation = Environment.MachineName, version = GlobalVariables.ProductVersion };
                        rt.account = new RTAccount() { company = GlobalVariables.g_LiteRequest.company, contact = GlobalVariables.g_LiteRequest.contact, email = GlobalVariables.g_LiteRequest.email };
                        rt.license = new RTLicense() { domain = Environment.UserDomainName, server = Environment.MachineName, licensePackage = "Pelvatra Omega Lite", licenseTier = null, expiration_utc = DateTime.UtcNow.AddDays(14).Date, bProductKey = false, bPelvatraReporterLicensed = false, bPelvatraSIEMCompleteLicensed = false, bDisableCallback = false};

                        //Add OmegaBaseline
                        RTProduct product = new RTProduct() { name = "Pelvatra Omega Baseline", ip = 9999, internet_object = 1 };
                        // Products added to the in-memory license: Baseline, SNMP and Active
                        // Directory.
                        rt.license.products.Add(product);

                        //Add SNMP
                        product = new RTProduct() { name = "Pelvatra Omega for SNMP", ip = 9999 };
                        rt.license.products.Add(product);

                        //Add AD
                        product = new RTProduct() { name = "Pelvatra Omega for Active Directory", windows = 1 };
                        rt.license.products.Add(product);

                        // The checksum is computed last, after the account, license and product
                        // entries are set.
                        rt.checksum = rt.CalcCheckSum();

                        //Database table
                        table = new TorsaTor.Models.OmegaLicenseTable()
                        {
                            uuid = Guid.NewGuid(),
                            apply_license_time_utc = DateTime.UtcNow,
                            license_file_name = "Pelvatra Omega Lite",
                            licensed_domain = Environment.UserDomainName,
                            licensed_server = Environment.MachineName,
                            expiration_utc = DateTime.UtcNow.AddDays(14).Date,
                            is_lite_license = true,
                            is_production_license = false,
                            is_pelvatra_reporter_licensed =false,
                            is_pelvatra_siem_complete_licensed=false,
                            is_total_application_assurance_licensed = false,
                            cloud_subscription_size=null,
                            disable_callback = true,
                            company = rt.account.company,
                            contact = rt.account.contact,
                            email = rt.account.email,
                        };

                        //JSON license
                        string str_license = Newtonsoft.Json.JsonConvert.SerializeObject(rt, Newtonsoft.Json.Formatting.Indented,
                            new Newtonsoft.Json.JsonSerializerSettings() { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });
                        // The indented JSON of the license is passed through
                        // EncryptOrDecryptPassword with a seed ending in "@Lite", and the result
                        // is stored as the row's license text. Nulls are left out, and type names
                        // are written where the declared type differs.
                        table.license = DrasaRex.CoreHelper.EncryptOrDecryptPassword(null, str_license, true, RTInfo.RTSeed + "@Lite", true);


                        // These product rows are separate from the products inside the JSON and
                        // carry their own counts. Baseline has no abbrev, so the read-back below
                        // loads assemblies only for SNMP and Active Directory.
                        table.omegalicenseproducts = new List<TorsaTor.Models.OmegaLicenseProductTable>();
                        //Add OmegaBaseline
                        TorsaTor.Models.OmegaLicenseProductTable prodTable = new TorsaTor.Models.OmegaLicenseProductTable()
                        {
                            uuid = Guid.NewGuid(),
                            mother_uuid = table.uuid,
                            name = "Pelvatra Omega Baseline",
                            abbrev = null,
                            ip = 20,
                            internet_object = 1,
                        };
                        // Baseline product row with no abbrev.
                        table.omegalicenseproducts.Add(prodTable);

                        //Add SNMP
                        prodTable = new TorsaTor.Models.OmegaLicenseProductTable()
                        {
                            uuid = Guid.NewGuid(),
                            mother_uuid = table.uuid,
                            name = "Pelvatra Omega for SNMP",
                            abbrev = "PelvatraOmegaforSNMP",
                            ip = 20,
                        };
                        // SNMP product row. Its abbrev is the assembly prefix used by the loader
                        // below.
                        table.omegalicenseproducts.Add(prodTable);

                        //Add AD
                        prodTable = new TorsaTor.Models.OmegaLicenseProductTable()
                        {
                            uuid = Guid.NewGuid(),
                            mother_uuid = table.uuid,
                            name = "Pelvatra Omega for Active Directory",
                            abbrev = "PelvatraOmegaforActiveDirectory",
                            windows = 1,
                        };
                        // Active Directory product row. Its abbrev is the assembly prefix used by
                        // the loader below.
                        table.omegalicenseproducts.Add(prodTable);

                    }
                    else
                    {
                        // The vendor list supplies each product's abbrev, which later serves as
                        // its assembly prefix.
                        List<VendorInfo> lst = VendorInfo.GetVendors();
                        table = new TorsaTor.Models.OmegaLicenseTable()
                        {
                            uuid = Guid.NewGuid(),
                            apply_license_time_utc = DateTime.UtcNow,
                            license_file_name = Path.GetFileName(GlobalVariables.g_LicenseFileName),
                            licensed_domain = GlobalVariables.g_rt.license.domain,
                            licensed_server = GlobalVariables.g_rt.license.server,
                            licensed_package = GlobalVariables.g_rt.license.licensePackage,
                            licensed_tier = GlobalVariables.g_rt.license.licenseTier,
                            expiration_utc = GlobalVariables.g_rt.license.expiration_utc,
                            is_lite_license = false,
                            is_production_license = GlobalVariables.g_rt.license.bProductKey,
                            is_pelvatra_reporter_licensed = GlobalVariables.g_rt.license.bPelvatraReporterLicensed,
                            is_pelvatra_siem_complete_licensed = GlobalVariables.g_rt.license.bPelvatraSIEMCompleteLicensed,
                            is_total_application_assurance_licensed = GlobalVariables.g_rt.license.bTotalApplicationAssuranceLicensed,
                            cloud_subscription_size = GlobalVariables.g_rt.license.CloudSubscriptionSize,
                            disable_callback = GlobalVariables.g_rt.license.bDisableCallback,
                            company = GlobalVariables.g_rt.account.company,
                            contact = GlobalVariables.g_rt.account.contact,
                            email = GlobalVariables.g_rt.account.email,
                            phone = GlobalVariables.g_rt.account.phone,
                            address_1 = GlobalVariables.g_rt.account.address_1,
                            address_2 = GlobalVariables.g_rt.account.address_2,
                            city = GlobalVariables.g_rt.account.city,
                            zipcode = GlobalVariables.g_rt.account.zipcode,
                            state = GlobalVariables.g_rt.account.state,
                            country = GlobalVariables.g_rt.account.country,
                            salerep = GlobalVariables.g_rt.account.salerep,
                            license = GlobalVariables.g_rt_value
                        };
                        // The license row copies the parsed license file. Only the products that
                        // pass the filters in this loop get a product row.
                        table.omegalicenseproducts = new List<TorsaTor.Models.OmegaLicenseProductTable>();
                        foreach (RTProduct product in GlobalVariables.g_rt.license.products)
                        {
                            // Names match without regard to case, and the first matching vendor
                            // wins. A product that matches no vendor is logged and gets no row.
                            VendorInfo vi = lst.Where(m => string.Compare(m.name, product.name, true)==0).FirstOrDefault();
                            if (vi == null)
                            {
                                log.ErrorFormat("*** Found in license unknown Pelvatra Omega SDK package: {0}", product.name);
                                continue;
                            }
                            // Baseline is always recorded. Any other product must appear in
                            // g_licensed_products.
                            if (string.Compare(product.name, "Pelvatra Omega Baseline", true) != 0)
                            {
                                if (GlobalVariables.g_licensed_products.IndexOf(product.name) < 0)
                                {
                                    // A product missing from g_licensed_products is skipped,
                                    // unless the '/relax' flag sets g_relaxRequirement. In that
                                    // case it is recorded with a warning.
                                    if (GlobalVariables.g_relaxRequirement == false)
                                    {
                                        log.InfoFormat("{0} is not licensed because prerequisites are not satisfied", product.name);
                                        continue;
                                    }
                                    log.WarnFormat("*** {0} is to be licensed event prerequisites are NOT satisfied. Reason: Setup flag '/relax' is used", product.name);
                                }
                            }

                            // Per-platform counts are copied from the license file's product, and
                            // vi.abbrev becomes the product's assembly prefix.
                            TorsaTor.Models.OmegaLicenseProductTable prodTable = new TorsaTor.Models.OmegaLicenseProductTable()
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = table.uuid,
                                name = product.name,
                                abbrev = vi.abbrev,
                                windows = product.windows,
                                workstation = product.workstation,
                                unix = product.unix,
                                ip = product.ip,
                                as400 = product.as400,
                                cluster = product.cluster,
                                printer = product.printer,
                                xenhost = product.xenhost,
                                vmware_object = product.vmware_object,
                                internet_object = product.internet_object,
                                office365 = product.office365,
                                link = product.link,
                                eap = product.eap,
                                generic = product.generic
                            };
                            table.omegalicenseproducts.Add(prodTable);

                        }
                    }
                    // Stores the license row along with the product list attached to it.
                    PelvatraAM.Add(table);
                    GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + nStepSize, null);
                }

                //Assemblies
                SQLDbCfgInfo cfg = new SQLDbCfgInfo() { SqlType = GlobalVariables.g_SqlType.Int2Enum(SQLType.SQLServer), SqlServer = GlobalVariables.g_SqlServer, SqlDatabase = GlobalVariables.GetOmegaDatabase(), LogonOption = GlobalVariables.g_SMILogonOption, SqlLogon = GlobalVariables.g_SqlLogon, SqlPassword = GlobalVariables.g_SqlPassword };
                List<DrareVel.OmegaProduct> lstProducts = null;
                // This block runs on every primary-generator run, reset or not. It reads back
                // whichever license row exists, either the one just written or the one kept from
                // an earlier install.
                using (TorsaTorContext context = PelvatraAM.GetDbContext(null))
                {
                    TorsaTor.Models.OmegaLicenseTable table = context.omegalicenses.FirstOrDefault();
                    // Only product rows with an abbrev become loadable assemblies. With no license
                    // row, lstProducts stays null and no product is prepared.
                    lstProducts = table?.omegalicenseproducts.Where(m => string.IsNullOrEmpty(m.abbrev)==false).Select(m => new DrareVel.OmegaProduct { name = m.name, assemblyPrefix = m.abbrev }).ToList();
                    // Copies the license's company, contact and email into NorriTix globals. They
                    // are null when there is no license row.
                    NorriTix.GlobalVariables.g_LicenseCompany = table?.company;
                    NorriTix.GlobalVariables.g_LicenseContact = table?.contact;
                    NorriTix.GlobalVariables.g_LicenseEmail = table?.email;
                }

                if (lstProducts != null)
                {
                    // One log file path is shared by all product domains.
                    string strLogFile = Utilities.GetLogFilePath();
                    foreach (DrareVel.OmegaProduct product in lstProducts)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(0, "Preparing SQL database ({0})...", product.name);
                        // Loads the product assembly named by its prefix into a separate
                        // AppDomain, given the database settings, log path, install path and
                        // engine name.
                        OmegaDomain domain = OmegaDomain.Get(product.assemblyPrefix, cfg, strLogFile, GlobalVariables.g_OmegaInstallPath, GlobalVariables.EngineName, false, false, true);
                        try
                        {
                            // The host routes the product's messages through
                            // OtherAppDomainLogWebApiMessage.
                            domain.api.Initialize(new TellaVo.DomainHost(OtherAppDomainLogWebApiMessage, null));
                            //API CheckDatabase
                            domain.api.CheckDatabase();
                            //API SeedDatabase
                            if (bIfInitDatabase == true)
                            {
                                // Product data is seeded only when the Omega seeding above also
                                // ran. Otherwise the product's schema is only checked.
                                domain.api.SeedDatabase(bResetData);
                            }
                        }
                        finally
                        {
                            // The domain is unloaded even when CheckDatabase or SeedDatabase
                            // throws. The exception still propagates, and the remaining products
                            // are not prepared.
                            AppDomain.Unload(domain.domain);
                        }
                        GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + nStepSize, null);
                    }
                }
            }

            // The cluster name is chosen in this order. An explicit g_ClusterName wins. A
            // secondary generator otherwise gets a unique pool name, "Secondary_Generator_Pool_"
            // plus 32 uppercase hex digits. Any other engine gets the fixed name.
            string ClusterName;
            if (string.IsNullOrEmpty(GlobalVariables.g_ClusterName)==false)
            {
                ClusterName = GlobalVariables.g_ClusterName;
            }
            else if (GlobalVariables.g_eOmegaServiceType== EngineType.SECONDARY_GENERATOR)
            {
                ClusterName = "Secondary_Generator_Pool_" + Guid.NewGuid().ToString("N").ToUpper();
            }
            else
            {
                ClusterName = "Pelvatra Advanced Clustering";
            }

            // Looks up the engine row by EngineName. A new row starts with weight 100 and status
            // 1. tz_bias is the local offset in minutes, so a zone five hours behind UTC gives
            // -300, or -240 while daylight saving is in effect.
            if (PelvatraDA.Get<ArgentGSO_DATA.Models.OmegaMotorTable>(e => e.name == GlobalVariables.EngineName, false) == null)
            {
                PelvatraDA.Add(new ArgentGSO_DATA.Models.OmegaMotorTable()
                {
                    uuid = Guid.NewGuid(),
                    name = GlobalVariables.EngineName,
                    weight = 100,
                    NETBIOS = Environment.MachineName,
                    home_path = GlobalVariables.g_OmegaInstallPath,
                    share = GetOmegaShare(),
                    aam_home_path = GlobalVariables.g_AAMInstallPath,
                    aam_share = GetAAMShare(),
                    aof_home_path = GlobalVariables.g_AOFInstallPath,
                    aof_share = GetAOFShare(),
                    version = Assembly.GetEntryAssembly().GetName().Version.ToString(),
                    cluster = ClusterName,
                    status = 1,
                    dr_backup_engine = GlobalVariables.g_bDR,
                    TZ = TimeZoneInfo.Local.DisplayName,
                    use_dst = TimeZoneInfo.Local.SupportsDaylightSavingTime,
                    tz_bias = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes,
                    location = GlobalVariables.ComputerLocation
                });
            }
            else
            {
                //Reinstall or upgrade
                PelvatraDA.Update<ArgentGSO_DATA.Models.OmegaMotorTable>(
                    (context, m) => {
                        // An existing row gets fresh install paths, shares, version and DR flag.
                        // Its cluster, weight, status and time-zone fields are left as they were.
                        m.home_path = GlobalVariables.g_OmegaInstallPath;
                        m.share = GetOmegaShare();
                        m.aam_home_path = GlobalVariables.g_AAMInstallPath;
                        m.aam_share = GetAAMShare();
                        m.aof_home_path = GlobalVariables.g_AOFInstallPath;
                        m.aof_share = GetAOFShare(); 
                        m.version = Assembly.GetEntryAssembly().GetName().Version.ToString();
                        m.dr_backup_engine = GlobalVariables.g_bDR;
                    },
                    m => m.name == GlobalVariables.EngineName);
            }
            //Update all engine clusters
            if(GlobalVariables.g_bOmegaInstalled==false)
            {
                // When Omega was not installed before, every engine row in another cluster is
                // moved to ClusterName, including rows for other generators. All engines then
                // share one cluster.
                PelvatraDA.Update<ArgentGSO_DATA.Models.OmegaMotorTable>(
                (context, e) => {
                    e.cluster = ClusterName;
                },
                e => e.cluster != ClusterName);
            }
        }

        /// <summary>
        /// Reads a license file and tests it. A missing file, a failed basic test or a failed
        /// expiration test throws MyUserException. An expiration problem that only sets bWarning
        /// comes back as "Warning: ..." text instead, and product prerequisite results fill
        /// lstLicensedProductStatus.
        /// </summary>
        public static void TestSelectedLicense(string licPath, ref List<LicensedProductStatus> lstLicensedProductStatus, out RTInfo rt, out string rt_value, out string warning)
        {
            warning = string.Empty;
            if (File.Exists(licPath) == false) throw new MyUserException("License file does not exist: {0}", licPath);

            rt = RTInfo.ReadJson(licPath, out rt_value);

            //basic license test
            warning = string.Empty;
            bool bWarning = false;
            // The error text from the basic test is passed by ref into the expiration test, which
            // may replace it with its own message.
            if (rt.TestLicenseBasic(out string error) == false) throw new MyUserException("Could not apply the selected license. Error: {0}", error);
            if (rt.TestLicenseExpiration(ref error, ref bWarning) == false) throw new MyUserException("Could not apply the selected license. Error: {0}", error);
            if (bWarning==true)
            {
                warning = string.Format("Warning: {0}", error);
            }

            //product license test
            TestSelectedLicense(rt, ref lstLicensedProductStatus);
        }

        /// <summary>
        /// Clears the list, then adds one status entry for each licensed product except Baseline. A
        /// product with no prerequisite XML is logged and gets no entry.
        /// </summary>
        public static void TestSelectedLicense(RTInfo rt, ref List<LicensedProductStatus> lstLicensedProductStatus)
        {
            lstLicensedProductStatus.Clear();
            //product license test
            foreach (RTProduct prod in rt.license.products)
            {
                if (string.Compare(prod.name, "Pelvatra Omega Baseline", true) == 0) continue;
                string strXml = VendorInfo.GetPrequisiteXml(prod.name);
                if (strXml == null)
                {
                    log.WarnFormat("Licensed product '{0}' has been removed from production release", prod.name);
                    continue;
                }

                // The entry is added before its fields are filled, so it stays in the list even if
                // TestPrerequisites throws.
                LicensedProductStatus productStatus = new LicensedProductStatus() { name = prod.name };
                lstLicensedProductStatus.Add(productStatus);
                // passed comes straight from TestPrerequisites. dicTestResult maps each
                // prerequisite to its status and is used to build the detail text.
                productStatus.passed = TorraBex.Test.TestPrerequisites(strXml, out Dictionary<PelvatraPrerequisiteXml.Prerequiste, TorraBex.OneTestStatus> dicTestResult, false);
                if (productStatus.passed == false)
                {
                    // For a failed product, detail opens with a FAILED section listing every
                    // failed prerequisite as "Name - Description". short_detail keeps only the
                    // first one.
                    productStatus.detail = "     *** FAILED ***" + Environment.NewLine + Environment.NewLine;
                    foreach (KeyValuePair<PelvatraPrerequisiteXml.Prerequiste, TorraBex.OneTestStatus> kvp in dicTestResult)
                    {
                        if (kvp.Value.status == TestStatus.FAILURE)
                        {
                            if(string.IsNullOrEmpty(productStatus.short_detail)) productStatus.short_detail = string.Format("{0} - {1}", kvp.Key.Name, kvp.Value.Description);
                            productStatus.detail += string.Format("     {0} - {1}", kvp.Key.Name, kvp.Value.Description) + Environment.NewLine;
                        }
                    }
                }
                else
                {
                    productStatus.detail = string.Empty;
                }

                // A PASSED section is added whenever any test passed or was skipped, even if the
                // product failed, so detail can hold both sections. For example, with A failed and
                // B passed, detail lists "A - desc" under FAILED and "B - OK" under PASSED, and
                // short_detail is "A - desc".
                if (dicTestResult.Any(m => m.Value.status == TestStatus.PASS || m.Value.status == TestStatus.SKIPPED))
                {
                    if (string.IsNullOrEmpty(productStatus.detail) == false)  productStatus.detail += Environment.NewLine;
                    productStatus.detail += "     *** PASSED ***" + Environment.NewLine + Environment.NewLine;
                    foreach (KeyValuePair<PelvatraPrerequisiteXml.Prerequiste, TorraBex.OneTestStatus> kvp in dicTestResult)
                    {
                        if (kvp.Value.status == TestStatus.PASS)
                        {
                            productStatus.detail += string.Format("     {0} - OK", kvp.Key.Name) + Environment.NewLine;
                        }
                    }
                    foreach (KeyValuePair<PelvatraPrerequisiteXml.Prerequiste, TorraBex.OneTestStatus> kvp in dicTestResult)
                    {
                        if (kvp.Value.status == TestStatus.SKIPPED)
                        {
                            productStatus.detail += string.Format("{0} - No Need to Test", kvp.Key.Name) + Environment.NewLine;
                        }
                    }
                }

                // A final section lists prerequisites whose status was UNKNOWN, then those with an
                // empty test set.
                if (dicTestResult.Any(m => m.Value.status == TestStatus.UNKNOWN || m.Value.status == TestStatus.EMPTY))
                {
                    if (string.IsNullOrEmpty(productStatus.detail) == false) productStatus.detail += Environment.NewLine;
                    productStatus.detail += "     *** UNKNOWN ***" + Environment.NewLine + Environment.NewLine;
                    foreach (KeyValuePair<PelvatraPrerequisiteXml.Prerequiste, TorraBex.OneTestStatus> kvp in dicTestResult)
                    {
                        if (kvp.Value.status == TestStatus.UNKNOWN)
                        {
                            productStatus.detail += string.Format("     {0}", kvp.Key.Name) + Environment.NewLine;
                        }
                    }
                    foreach (KeyValuePair<PelvatraPrerequisiteXml.Prerequiste, TorraBex.OneTestStatus> kvp in dicTestResult)
                    {
                        if (kvp.Value.status == TestStatus.EMPTY)
                        {
                            productStatus.detail += string.Format("     {0} (Empty Test Set)", kvp.Key.Name) + Environment.NewLine;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the UI callbacks and the g_bRunACL flag in GlobalVariables for all the methods
        /// here to use. When g_bRunACL is true, main-domain messages are logged but not passed to
        /// the progress callback.
        /// </summary>
        public static void Initialize(DisplayMessage fnDisplayMessage, ShowProgress fnShowProgress, ShowErrorMessage fnShowErrorMessage, bool bRunACL)
        {
            GlobalVariables.g_fnDisplayMessage=fnDisplayMessage;
            GlobalVariables.g_fnShowErrorMessage=fnShowErrorMessage;
            GlobalVariables.g_fnShowProgress=fnShowProgress;
            GlobalVariables.g_bRunACL=bRunACL;
        }
    }
}
