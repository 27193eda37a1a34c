/*
 * Holds rule-service members for the two datastore rule types, database seeding, and export of
 * every rule type to JSON files. The two Save methods share one find-by-name then update-or-insert
 * flow, each copying its own field set onto an entity inside one context per call. SeedDatabase
 * hands each rule table type and a name to SeedOneTable. ExportRules reads each type from the
 * shared omegasdkrules set and writes one file per type. The list of rule types recurs in
 * SeedDatabase, ExportRules and Copy, and a new type needs an entry in each to be seeded, exported
 * and copyable.
 */
using System;

using System.IO;
using System.Xml.Serialization;
using System.Linq;
using System.Data.SqlClient;
using System.Data;


using log4net;
using log4net.Config;
using System.IO.Compression;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using DrareVel;
using TellaVo;
using RalriTor;
using BrireVia;
using GarroLia;


using EvdeNix;
using CyneTec;
using FenraBex;
using FenraBex.Models;
using DraleTo;




namespace SyviLio
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Saves a datastore volume rule by name and returns its uuid. insert=true demands an
        /// unused name and throws on a duplicate. insert=false updates a matching row of this type,
        /// and when no row has the name it inserts one, so false does not mean update-only.
        /// </summary>
        private Guid SaveDatastoreVolumeRule(OmegaSDKRuleDatastoreVolume rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The audit user is given to the context here and passed again to Update and Add
            // below.
            using (FenraBexContext ctx = FenteZo_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rt;

                try
                {
                    rt = ctx.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert && rt != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (rt != null)
                {
                    // A same-named rule of any other type, for example a datastore visibility
                    // rule, is refused instead of being turned into a volume rule.
                    if (rt is OmegaSDKRuleDatastoreVolumeTable == false)
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    else
                    {
                        // Update takes the setter lambda and a name predicate; a return of zero or
                        // less is treated as nothing written and raised as an error.
                        if (FenteZo_COPIA.Update<OmegaSDKRuleDatastoreVolumeTable, OmegaSDKRuleTable>(ctx, (FenraBexContext ctx2, OmegaSDKRuleDatastoreVolumeTable rc) =>
                        {
                            //set values
                            rc.AssignOmegaRuleBaseTable(rule);

                            // This field set matches the insert branch below and the volume branch
                            // of Copy; the three must be kept in step.
                            rc.datastore = rule.datastore;
                            rc.datastore_if_condition = rule.datastore_if_condition;
                            rc.datastore_match_case = rule.datastore_match_case;
                            rc.datastore_match_whole_word = rule.datastore_match_whole_word;
                            rc.counter = rule.counter;
                            rc.only_monitored_object = rule.only_monitored_object;
                            rc.ignore_offline = rule.ignore_offline;
                            rc.test_delta = rule.test_delta;

                            rc.scale = rule.scale;
                            rc.rule_option = rule.rule_option;
                            rc.compare = rule.compare;
                            rc.value_1 = rule.value_1;
                            rc.value_2 = rule.value_2;
                            rc.acceptable_operation = rule.acceptable_operation;
                            rc.approaching_limit = rule.approaching_limit;
                            rc.at_limit = rule.at_limit;
                            rc.exceed_limit = rule.exceed_limit;
                            rc.major_overload = rule.major_overload;
                            rc.save_prd_only = rule.save_prd_only;
                            rc.fire_individual = rule.fire_individual;
                            rc.fina = rule.fina;
                        }, m => m.name == rule.name, this.GetDbAuditUser(auditUser), false) <= 0)
                        {
                            throw new MyUserException("Failed to update rule definition");
                        }


                        // Returns the uuid of the record found before the update.
                        return rt.uuid;
                    }
                }
                else
                {
                    // Insert path, reached whenever no row has this name, whether insert was true
                    // or false.
                    OmegaSDKRuleDatastoreVolumeTable nrule = new OmegaSDKRuleDatastoreVolumeTable()
                    {
                        name = rule.name
                    };

                    //set values
                    nrule.AssignOmegaRuleBaseTable(rule);

                    nrule.datastore = rule.datastore;
                    nrule.datastore_if_condition = rule.datastore_if_condition;
                    nrule.datastore_match_case = rule.datastore_match_case;
                    nrule.datastore_match_whole_word = rule.datastore_match_whole_word;
                    nrule.counter = rule.counter;
                    nrule.only_monitored_object = rule.only_monitored_object;
                    nrule.ignore_offline = rule.ignore_offline;
                    nrule.test_delta = rule.test_delta;

                    nrule.scale = rule.scale;
                    nrule.rule_option = rule.rule_option;
                    nrule.compare = rule.compare;
                    nrule.value_1 = rule.value_1;
                    nrule.value_2 = rule.value_2;
                    nrule.acceptable_operation = rule.acceptable_operation;
                    nrule.approaching_limit = rule.approaching_limit;
                    nrule.at_limit = rule.at_limit;
                    nrule.exceed_limit = rule.exceed_limit;
                    nrule.major_overload = rule.major_overload;
                    nrule.save_prd_only = rule.save_prd_only;
                    nrule.fire_individual = rule.fire_individual;
                    nrule.fina = rule.fina;


                    // The count from Add decides the outcome. On success nrule.uuid is read after
                    // the call, so it holds the value the entity carries once added.
                    if (FenteZo_COPIA.Add<OmegaSDKRuleDatastoreVolumeTable>(ctx, nrule, this.GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }
                    else
                    {
                        return nrule.uuid;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same flow as SaveDatastoreVolumeRule with the smaller visibility field set:
        /// the datastore matching options plus fire_individual and fina.
        /// </summary>
        private Guid SaveDatastoreVisibilityRule(OmegaSDKRuleDatastoreVisibility rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (FenraBexContext ctx = FenteZo_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rt;

                try
                {
                    rt = ctx.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert && rt != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (rt != null)
                {
                    // A same-named rule of any other type, including a datastore volume rule, is
                    // rejected here.
                    if (rt is OmegaSDKRuleDatastoreVisibilityTable == false)
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    else
                    {
                        if (FenteZo_COPIA.Update<OmegaSDKRuleDatastoreVisibilityTable, OmegaSDKRuleTable>(ctx, (FenraBexContext ctx2, OmegaSDKRuleDatastoreVisibilityTable rc) =>
                        {
                            //set values
                            rc.AssignOmegaRuleBaseTable(rule);

                            // Keep this list equal to the insert branch below and to the
                            // visibility branch of Copy.
                            rc.datastore = rule.datastore;
                            rc.datastore_if_condition = rule.datastore_if_condition;
                            rc.datastore_match_case = rule.datastore_match_case;
                            rc.datastore_match_whole_word = rule.datastore_match_whole_word;
                            rc.fire_individual = rule.fire_individual;
                            rc.fina = rule.fina;
                        }, m => m.name == rule.name, this.GetDbAuditUser(auditUser), false) <= 0)
                        {
                            throw new MyUserException("Failed to update rule definition");
                        }


                        return rt.uuid;
                    }
                }
                else
                {
                    // Reached with insert either true or false whenever the name is unused.
                    OmegaSDKRuleDatastoreVisibilityTable nrule = new OmegaSDKRuleDatastoreVisibilityTable()
                    {
                        name = rule.name
                    };

                    //set values
                    nrule.AssignOmegaRuleBaseTable(rule);

                    nrule.datastore = rule.datastore;
                    nrule.datastore_if_condition = rule.datastore_if_condition;
                    nrule.datastore_match_case = rule.datastore_match_case;
                    nrule.datastore_match_whole_word = rule.datastore_match_whole_word;
                    nrule.fire_individual = rule.fire_individual;
                    nrule.fina = rule.fina;

                    if (FenteZo_COPIA.Add<OmegaSDKRuleDatastoreVisibilityTable>(ctx, nrule, this.GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }
                    else
                    {
                        return nrule.uuid;
                    }
                }
            }
        }

        /// <summary>
        /// Calls SeedOneTable once per rule table type, in the order written, passing a type name
        /// and bFresh through unchanged.
        /// </summary>
        public void SeedDatabase(bool bFresh)
        {
            SeedOneTable<OmegaSDKRulePSTable>("PS", bFresh);
            SeedOneTable<OmegaSDKRuleVMwarePerformanceTable>("VMwarePerformance", bFresh);
            SeedOneTable<OmegaSDKRuleVMwareSummaryTable>("VMwareSummary", bFresh);

            SeedOneTable<OmegaSDKRuleHostStatusTable>("HostStatus", bFresh);
            SeedOneTable<OmegaSDKRuleVMwareStatusTable>("VMwareStatus", bFresh);
            SeedOneTable<OmegaSDKRuleHardwareStatusTable>("HardwareStatus", bFresh);
            SeedOneTable<OmegaSDKRuleSnapshotTable>("Snapshot", bFresh);
            SeedOneTable<OmegaSDKRuleVersionAndPatchTable>("VersionAndPatch", bFresh);
            SeedOneTable<OmegaSDKRulevCenterIdleSessionTable>("vCenterIdleSession", bFresh);
            SeedOneTable<OmegaSDKRuleGuestToolTable>("GuestTool", bFresh);
            
            
            SeedOneTable<OmegaSDKRuleDatastoreVolumeTable>("DatastoreVolume", bFresh);
            SeedOneTable<OmegaSDKRuleDatastoreVisibilityTable>("DatastoreVisibility", bFresh);
        }

        /// <summary>
        /// Writes one JSON file per rule type into folder, creating the folder first when it is
        /// missing.
        /// </summary>
        public void ExportRules(string folder)
        {
            if (Directory.Exists(folder) == false)
            {
                Directory.CreateDirectory(folder);
            }

            // The context is opened with a null audit user; this method only reads from the
            // database.
            using (FenraBexContext ctx = FenteZo_COPIA.GetDbContext(null))
            {
                // OfType narrows the shared rule set to one table type. OrderBy name gives each
                // file a stable order, so rules 'b' and 'a' are written as 'a' then 'b'.
                var PsRules = ctx.omegasdkrules.OfType<OmegaSDKRulePSTable>().OrderBy(a => a.name).ToList();
                // ReferenceLoopHandling.Ignore makes Json.NET skip a property that points back to
                // an object already being written instead of throwing. JToken.ToString then
                // produces indented JSON text.
                File.WriteAllText(folder + @"\ps.json".ToLower(), JToken.FromObject(PsRules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                var VMwarePerformanceRules = ctx.omegasdkrules.OfType<OmegaSDKRuleVMwarePerformanceTable>().OrderBy(a => a.name).ToList();
                // ToLower applies only to the literal, so '\VMwarePerformance.json' becomes
                // '\vmwareperformance.json' while folder keeps its case. With folder 'Out', the
                // file is 'Out\vmwareperformance.json'.
                File.WriteAllText(folder + @"\VMwarePerformance.json".ToLower(), JToken.FromObject(VMwarePerformanceRules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                var VMwareSummaryRules = ctx.omegasdkrules.OfType<OmegaSDKRuleVMwareSummaryTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\VMwareSummary.json".ToLower(), JToken.FromObject(VMwareSummaryRules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                var HostStatusRules = ctx.omegasdkrules.OfType<OmegaSDKRuleHostStatusTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\HostStatus.json".ToLower(), JToken.FromObject(HostStatusRules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                var VMwareStatusRules = ctx.omegasdkrules.OfType<OmegaSDKRuleVMwareStatusTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\VMwareStatus.json".ToLower(), JToken.FromObject(VMwareStatusRules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                var HardwareStatusRules = ctx.omegasdkrules.OfType<OmegaSDKRuleHardwareStatusTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\HardwareStatus.json".ToLower(), JToken.FromObject(HardwareStatusRules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                var SnapshotRules = ctx.omegasdkrules.OfType<OmegaSDKRuleSnapshotTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\Snapshot.json".ToLower(), JToken.FromObject(SnapshotRules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                var VersionAndPatchRules = ctx.omegasdkrules.OfType<OmegaSDKRuleVersionAndPatchTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\VersionAndPatch.json".ToLower(), JToken.FromObject(VersionAndPatchRules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                var vCenterIdleSessionRules = ctx.omegasdkrules.OfType<OmegaSDKRulevCenterIdleSessionTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\vCenterIdleSession.json".ToLower(), JToken.FromObject(vCenterIdleSessionRules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                var GuestToolRules = ctx.omegasdkrules.OfType<OmegaSDKRuleGuestToolTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\GuestTool.json".ToLower(), JToken.FromObject(GuestToolRules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // WriteAllText replaces any existing file, and a type with no rules still produces
                // a file holding an empty JSON array.
                var DatastoreVolumeRules = ctx.omegasdkrules.OfType<OmegaSDKRuleDatastoreVolumeTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\DatastoreVolume.json".ToLower(), JToken.FromObject(DatastoreVolumeRules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                var DatastoreVisibilityRules = ctx.omegasdkrules.OfType<OmegaSDKRuleDatastoreVisibilityTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\DatastoreVisibility.json".ToLower(), JToken.FromObject(DatastoreVisibilityRules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
            }
        }

        /// <summary>
        /// Logger named after the declaring type, created once when the class is initialized.
        /// </summary>
        static private readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }

}
