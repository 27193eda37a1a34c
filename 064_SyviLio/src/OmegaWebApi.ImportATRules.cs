/*
 * Imports monitoring rule definitions from an XML export into the rule tables of the FenraBex
 * database, as one method on the partial OmegaWebApi class. Each record that RSCache.ReadXml
 * yields first passes name-based include and exclude filters. A RULE_TYPE check then diverts some
 * types to summary lists, and a lookup by name decides between creating a new rule entity and
 * updating an existing one of the matching subtype. The record's RULE_DEF_1 to RULE_DEF_3 columns
 * are parsed into that subtype's fields, the header and checksum are refreshed, and the one shared
 * context is saved unless simulating. Outcomes are tallied in an ImportBKUSummary that is handed
 * to _host in every case, while the boolean result only reports whether the record loop ran to its
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DrareVel;
using GarroLia;
using RalriTor;
using RalriTor.Helper;

using EvdeNix;
using DraleTo;
using CyneTec;
using FenraBex;
using FenraBex.Models;

using TellaVo;

namespace SyviLio
{
	public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
		/// <summary>
		/// xmlPath is the file given to RSCache.ReadXml, and suffix is forwarded to it with the
		/// NAME key column. bOverwrite lets an existing rule of the same name be updated, and
		/// bSimulate skips SaveChanges but still counts. explictObjects, when non-null, limits the
		/// import to the names it holds. implicitObjects adds names on top and stops those from
		/// overwriting anything. excludeUuids and usedRuleNames only exclude a record when
		/// explictObjects is null and the name is not in implicitObjects. Returns true when every
		/// record was walked and false when an exception escaped the loop.
		/// </summary>
		public bool ImportATRules(
              string xmlPath
            , bool bOverwrite
            , bool bSimulate
            , List<string> usedRuleNames
            , List<Guid> excludeUuids
            , List<string> explictObjects
            , List<string> implicitObjects
            , string suffix = "_RUL" )
        {
            // Fixed identifiers compared against each record's RULE_TYPE and used as target folder
            // ids for the rules built below. The if-chains pair them up: for example, type
            // CPU_GA_U gets folder CPU_GA_D and type MEM_B_U gets MEM_B_D. Several are only ever
            // used as folders, such as CPU_U, CPU_G, DSK_BG, NET_BG and TOOLS_TI.
            Guid CPU_GA_U = new Guid("0B6EE098-8B3C-47A8-BBCD-9CA84EAE52CC");
            Guid CPU_GA_D = new Guid("04F99533-7BE4-485C-AC8D-EEA99E3BF115");
            Guid CPU_RA_U = new Guid("E35BB693-B37F-4D41-AF5E-1B93695A41B6");
            Guid CPU_RA_D = new Guid("B3897FB9-3AAA-412A-9C01-1C493F070119");
            Guid CPU_D    = new Guid("CF0E22FB-D5B0-40C9-B5CC-881B495EE01E");
            Guid CPU_U    = new Guid("8B27C03E-807A-476E-B44C-62FD5C834151");
            Guid CPU_R    = new Guid("09B053C7-5884-4155-842E-46AEFF46F4BD");
            Guid CPU_G    = new Guid("D286292A-0713-4B55-8863-F89F4115BEB0");
            Guid MEM_GA_U = new Guid("F59FE145-D5A5-477E-8140-65C932C44FA4");
            Guid MEM_GA_D = new Guid("B5F8107B-123A-47BF-B164-6B2A97286F37");
            Guid MEM_BG_U = new Guid("76FF170F-6D92-47B8-B90F-F773601589FD");
            Guid MEM_BG_D = new Guid("2333F2FB-093C-4CFE-B69A-50C633C8C5C5");
            Guid MEM_RA_U = new Guid("DA7F0251-15AF-4914-974A-861AB43E2E73");
            Guid MEM_RA_D = new Guid("24E44A38-60F8-47C3-8DFB-931AF427E74C");
            Guid MEM_B_U  = new Guid("5A4AECAC-1358-4351-B293-734223DB8FF7");
            Guid MEM_B_D  = new Guid("8B98061F-08C0-4C3A-81FE-51D9AC1CA440");
            Guid MEM_R_U  = new Guid("9637B9A5-CD18-4AA6-B21C-8327547A3943");
            Guid MEM_R_D  = new Guid("141AD815-4600-44B8-9C04-3B7D18539BF8");
            Guid MEM_G_U  = new Guid("083CE2E2-4662-4B00-8DD6-6C02DD17A449");
            Guid MEM_G_D  = new Guid("A078CF3D-22B3-43D6-A25B-424CBF97C567");
            Guid DSK_GA   = new Guid("EF7C52BB-96C4-4AA4-8F65-A977D4B0143B");
            Guid DSK_BG   = new Guid("4225F1AC-AF0E-43B1-985C-1DA23E304F40");
            Guid NET_GA   = new Guid("3B6CB213-A35C-4500-BEEE-4D8B49F10439");
            Guid NET_BG   = new Guid("F6057B37-FAEC-46F1-9A7F-E1D318331AB7");
            Guid OVR_U    = new Guid("834704A0-D77E-4C7B-BF86-62AC767FCF99");
            Guid OVR_D    = new Guid("1099E973-A017-4F81-B782-76146B6B3842");
            Guid OVR_I    = new Guid("325013E8-D98B-4B24-81A8-EB480F1D18E8");
            Guid DRS      = new Guid("1099E973-A017-4F81-B782-76146B6B3842");
            Guid REG      = new Guid("7BC096D2-1790-4BD0-865D-587A8E2F4DE4");
            Guid FT       = new Guid("B7B18F67-DD45-47D1-B971-F5CCCE15952F");
            Guid DRS_D    = new Guid("7F835A1C-4213-4123-A5CC-570B7A111188");
            Guid DSVOLUSE = new Guid("870F7366-E715-4FA4-88D5-AA1C991B9C4C");
            Guid DSMOUNT  = new Guid("8DDFD0DC-D2BF-408D-AE27-50CBBF13A0BB");
            Guid VMWARETL = new Guid("49ABEAD0-237C-43F1-9F30-C518A2EE0803");
            Guid VMWARETV = new Guid("70B0052E-366F-4CE3-8921-3BFE6403382B");
            Guid VMWARETI = new Guid("E0F8D50F-93CA-4FAE-BA41-07E338A17055");
            Guid TOOLS_I  = new Guid("9FA3038A-BF93-48C4-A2B1-E95C2CE35B9E");
            Guid TOOLS_M  = new Guid("0508B288-FCEE-47F9-B724-F13223D8C47F");
            Guid TOOLS_TU = new Guid("5EB02812-B3C9-4BCF-BDD5-D91C3AC5E0FF");
            Guid TOOLS_TV = new Guid("1283BD0F-3AD7-4C15-B3EB-B41F8264AE0D");
            Guid TOOLS_TI = new Guid("2EA9B1A5-C628-4B60-B0BD-6C27FD271CD6");
            Guid VCSESSION = new Guid("E7C4C1CB-7005-4D16-B901-E6A1A4E16FCC");
            Guid DSSTATUS  = new Guid("77006CCE-D52A-4F42-BABC-EE6EDF13E8FE");
            Guid DSACCESS  = new Guid("76BF6445-41C9-4EB8-9232-479B06F65CD6");
            Guid CHAINED   = new Guid("A5359EC4-1679-4510-A91C-9A9036D428E1");
            // AFD01 to AFD15 are further type ids. All but AFD10, AFD11 and AFD15 appear in
            // folderFilters. AFD10 and AFD15 are imported through ImportATEx.ImportPS, and AFD11
            // is their folder.
            Guid AFD01     = new Guid("cfb8421c-5bd0-48ab-b963-632de1ae419e");
            Guid AFD02     = new Guid("a2144d82-66c4-45ea-b39a-ec484b9d53ef");
            Guid AFD03     = new Guid("f467deea-4716-48ef-8c82-e4c8ee6c50e5");
            Guid AFD04     = new Guid("74aea934-d7e5-48be-9715-77c3aedc3e5f");
            Guid AFD05     = new Guid("fc81ccf8-b149-462b-86e1-33c2241c6b56");
            Guid AFD06     = new Guid("b69ca1e3-af4d-468c-a2af-0b4ee64c4323");
            Guid AFD07     = new Guid("a848a0e9-cd0a-4ce9-9b8f-cf42e112b2e9");
            Guid AFD08     = new Guid("29c297a7-26df-4219-a7bb-5bd7a0a848c3");
            Guid AFD09     = new Guid("421e0b4e-ed71-41c9-b801-eb6b47ce5f08");
            Guid AFD10     = new Guid("9555e9d5-8deb-480a-80c1-fb44b9bc10b3");
            Guid AFD11     = new Guid("e2b7fc90-93cf-4aac-a45f-f6ee31b46b2b");
            Guid AFD12     = new Guid("b6ff55fd-d2a9-4f71-9db3-ef96a2e1b671");
            Guid AFD13     = new Guid("359f6592-9566-4a47-86cc-6fb2c344587f");
            Guid AFD14     = new Guid("61b982d8-6049-4f6f-a983-0855d911597a");
            Guid AFD15     = new Guid("33674550-ceee-488e-85f8-e4169091590d");
            // Collects every counter, name list and id mapping produced by the run. It is created
            // before the try so that the finally block can hand a summary to _host whether the
            // import succeeds or fails.
            ImportBKUSummary bku = new ImportBKUSummary();

            // Any exception not caught inside the loop ends the whole import here and leads to the
            // false return at the end. Examples are a RULE_TYPE that Guid.Parse rejects and a
            // failure while reading the XML.
            try
            {
                log.InfoFormat("Reading Pelvatra for VMware Rules...");

                // Counts records that reached the end of processing, including those whose parsing
                // or save threw. Records that are excluded, skipped, diverted to summary lists or
                // dropped through a bare continue are not counted.
                int count = 0;

                // One context serves the whole run: the existing-rule lookup, every new or changed
                // entity and each SaveChanges go through it. A record that fails part way
                // therefore resets it before the next record is handled.
                using (FenraBexContext context = FenteZo_COPIA.GetDbContext())
                {
                    // Seeds definedRules with the name of every rule already stored, keyed by its
                    // upper-case form so later lookups ignore case. New rules are added to the
                    // same map after they are built.
                    context.omegasdkrules.Select(m => m.name).ToList().ForEach(m => { bku.definedRules[m.ToUpper()] = m; });

                    // Rule types listed here are never turned into entities. Five of them are
                    // recorded by name in summary lists and the other seven are counted as
                    // skipped. AFD10 and AFD15 are absent, so they go on to the entity code.
                    Guid[] folderFilters = new Guid[12] { AFD02, AFD03, AFD01, AFD04, AFD07, AFD05, AFD06, AFD08, AFD09, AFD12, AFD13, AFD14 };

                    // Passed by reference to GetATFolderName for each imported rule, so the same
                    // dictionary is shared across all records of this run.
                    Dictionary<Guid, string> topfldrs = new Dictionary<Guid, string>();

                    // ReadXml receives the suffix, the NAME key column and dictOld2NewRules. Each
                    // cache it yields carries the record's uuid and a column-to-value map that the
                    // code below reads.
                    foreach (RSCache cache in RSCache.ReadXml(xmlPath, suffix, "NAME", bku.dictOld2NewRules))
                    {
                        string name = cache.dictCol2Val["NAME"];
                        // orgname keeps the name as read. It is the form checked against
                        // usedRuleNames and stored upper-cased as the key in definedRules.
                        string orgname = name;

                        bool? bImport = null;

                        // bImport ends up in one of three states: null when explictObjects is
                        // null, true when the name is in it, false when it is not. Names compare
                        // case-insensitively, so "Cpu Rule" matches "CPU RULE".
                        bImport = explictObjects?.Any(m => string.Compare(m, name, true) == 0);

                        // A name in implicitObjects forces the import even when explictObjects
                        // leaves it out. bCheckType later stops such a rule from overwriting an
                        // existing one, even when bOverwrite is set.
                        bool bCheckType = implicitObjects?.Any(m => string.Compare(m, name, true) == 0) ?? false;
                        if (bCheckType)
                        {
                            bImport = true;
                        }

                        // Only a non-null explictObjects can make bImport false. A record is
                        // therefore dropped here only when an explicit list exists and neither it
                        // nor implicitObjects names the record.
                        if (bImport == false)
                        {
                            bku.excluded++;

                            // IGNORED marks records outside the explicit list, while EXCLUDED
                            // below marks records removed by uuid.
                            log.InfoFormat("IGNORED - {0}", name);

                            continue;
                        }

                        // This test applies only while bImport is still null, meaning no list
                        // chose the record. It excludes a record whose uuid is in excludeUuids
                        // unless its name is in usedRuleNames. A null excludeUuids makes the
                        // lifted comparison false and a null usedRuleNames fails the third test,
                        // so in either case the record goes on.
                        if ((bImport != true)
                            && (excludeUuids?.IndexOf(cache.uuid) >= 0)
                            && (usedRuleNames != null)
                            && (!usedRuleNames.Any(m => string.Compare(m, orgname, true) == 0)))
                        {
                            bku.excluded++;

                            log.InfoFormat("EXCLUDED - {0}", name);

                            continue;
                        }

                        // ruleFolder stays empty until a type branch below picks the folder. It is
                        // then passed to FillRuleBaseInfo and stored in the gso mapping.
                        Guid ruleFolder = Guid.Empty;
                        // Guid.Parse throws on a value it cannot read. Because this sits outside
                        // the per-record try, such a record ends the entire import through the
                        // outer catch.
                        Guid ruleType = Guid.Parse(cache.dictCol2Val.GetStringValue("RULE_TYPE"));

                        // Diverted types: names of AFD13, AFD14, AFD05, AFD06 and AFD07 go to the
                        // down, sla, perf, service and eventlog lists of the summary without
                        // touching any counter. No entity is looked up or written for any filtered
                        // type.
                        if (folderFilters.Any(m => m == ruleType))
                        {
                            if (ruleType == AFD13)
                            {
                                bku.down.Add(name);
                            }
                            else if (ruleType == AFD14)
                            {
                                bku.sla.Add(name);
                            }
                            else if (ruleType == AFD05)
                            {
                                bku.perf.Add(name);
                            }
                            else if (ruleType == AFD06)
                            {
                                bku.service.Add(name);
                            }
                            else if (ruleType == AFD07)
                            {
                                bku.eventlog.Add(name);
                            }
                            else
                            {
                                // The seven filtered types without a list (AFD01 to AFD04, AFD08,
                                // AFD09 and AFD12) are counted as skipped and logged as
                                // unsupported.
                                bku.skipped++;

                                log.WarnFormat("SKIPPED - {0} (Migration Not Supported)", name);
                            }


                            // Reached by every filtered type, including the listed ones, so the
                            // rest of the loop body never sees them.
                            continue;
                        }

                        // The lookup is by the record's name only. The entity found may be any
                        // rule subtype, which the update branch checks against the record's type
                        // before changing anything.
                        OmegaSDKRuleTable entity = context.GetRuleByName(name);

                        // An existing rule is left alone when overwriting is off, and also when
                        // the name came through implicitObjects, because bCheckType wins over
                        // bOverwrite. Example: bOverwrite true, name in implicitObjects, rule
                        // exists, so the record is skipped.
                        if ((entity != null) && (!bOverwrite || bCheckType))
                        {
                            // Existing-rule skips count in skipped. The type mismatches further
                            // down are only logged.
                            bku.skipped++;

                            log.InfoFormat("SKIPPED - {0} (Existing)", name);

                            continue;
                        }

                        // bNew drives the rest. New rules get a fresh entity with a new uuid and
                        // are added to the context after parsing. Existing ones are edited in
                        // place and counted as updated.
                        bool bNew = (entity == null);

                        // Exceptions from entity creation or field parsing are caught per record
                        // below. One bad definition therefore only counts as failed, and the loop
                        // moves on to the next record.
                        try
                        {
                            // Each branch creates the table subtype that the parsing section
                            // further down casts to with as. A rule type paired here with a
                            // different table than there would give a null cast, and the first
                            // field write would throw into the catch.
                            if (bNew)
                            {
                                // The four CPU types share the performance table and differ only
                                // in folder: CPU_GA_U to CPU_GA_D, CPU_RA_U to CPU_RA_D, CPU_D to
                                // CPU_U, and CPU_R to CPU_G.
                                if (ruleType == CPU_GA_U)
                                {
                                    entity = new OmegaSDKRuleVMwarePerformanceTable()
                                                    {
                                                        uuid = System.Guid.NewGuid(),
                                                        name = name
                                                    };

                                    ruleFolder = CPU_GA_D;
                                }
                                else if (ruleType == CPU_RA_U)
                                {
                                    entity = new OmegaSDKRuleVMwarePerformanceTable()
                                                    {
                                                        uuid = System.Guid.NewGuid(),
                                                        name = name
                                                    };

                                    ruleFolder = CPU_RA_D;
                                }
                                else if (ruleType == CPU_D)
                                {
                                    entity = new OmegaSDKRuleVMwarePerformanceTable()
                                                    {
                                                        uuid = System.Guid.NewGuid(),
                                                        name = name
                                                    };

                                    ruleFolder = CPU_U;
                                }
                                else if (ruleType == CPU_R)
                                {
                                    entity = new OmegaSDKRuleVMwarePerformanceTable()
                                                    {
                                                        uuid = System.Guid.NewGuid(),
                                                        name = name
                                                    };

                                    ruleFolder = CPU_G;
                                }
                                else if (ruleType == MEM_GA_U)
                                {
                                    // The four status types MEM_GA_U, MEM_BG_U, MEM_RA_U and
                                    // MEM_B_U all build the status table, each with its own _D
                                    // folder. MEM_B_D is later used to pick the power-state layout
                                    // of RULE_DEF_1.
                                    entity = new OmegaSDKRuleVMwareStatusTable()
                                                    {
                                                        uuid = System.Guid.NewGuid(),
                                                        name = name
                                                    };

                                    ruleFolder = MEM_GA_D;
                                }
                                else if (ruleType == MEM_BG_U)
                                {
                                    entity = new OmegaSDKRuleVMwareStatusTable()
                                                    {
                                                        uuid = System.Guid.NewGuid(),
                                                        name = name
                                                    };

                                    ruleFolder = MEM_BG_D;
                                }
                                else if (ruleType == MEM_RA_U)
                                {
                                    entity = new OmegaSDKRuleVMwareStatusTable()
                                                    {
                                                        uuid = System.Guid.NewGuid(),
                                                        name = name
                                                    };

                                    ruleFolder = MEM_RA_D;
                                }
                                else if (ruleType == MEM_B_U)
                                {
                                    entity = new OmegaSDKRuleVMwareStatusTable()
                                                    {
                                                        uuid = System.Guid.NewGuid(),
                                                        name = name
                                                    };

                                    ruleFolder = MEM_B_D;
                                }
                                else if (ruleType == MEM_R_U)
                                {
                                    // MEM_R_U alone uses the host status table, whose flags differ
                                    // from those of the other status types.
                                    entity = new OmegaSDKRuleHostStatusTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = MEM_R_D;
                                }
                                else if (ruleType == MEM_G_U)
                                {
                                    // MEM_G_U, DSK_GA, NET_GA, OVR_U and OVR_I all build the
                                    // summary table. The folder chosen here later selects the list
                                    // of counter names, so changing a folder also changes which
                                    // names can be assigned.
                                    entity = new OmegaSDKRuleVMwareSummaryTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = MEM_G_D;
                                }
                                else if (ruleType == DSK_GA)
                                {
                                    entity = new OmegaSDKRuleVMwareSummaryTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = DSK_BG;
                                }
                                else if (ruleType == NET_GA)
                                {
                                    entity = new OmegaSDKRuleVMwareSummaryTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = NET_BG;
                                }
                                else if (ruleType == OVR_U)
                                {
                                    entity = new OmegaSDKRuleVMwareSummaryTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = OVR_D;
                                }
                                else if (ruleType == OVR_I)
                                {
                                    entity = new OmegaSDKRuleVMwareSummaryTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = DRS;
                                }
                                else if (ruleType == REG)
                                {
                                    // REG builds the hardware status table and takes FT as its
                                    // folder.
                                    entity = new OmegaSDKRuleHardwareStatusTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = FT;
                                }
                                else if (ruleType == DRS_D)
                                {
                                    // The remaining one-to-one pairs follow. DRS_D goes to the
                                    // snapshot table, DSMOUNT to the version-and-patch table and
                                    // VMWARETV to the idle-session table. VCSESSION and DSACCESS
                                    // go to the datastore volume and visibility tables.
                                    entity = new OmegaSDKRuleSnapshotTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = DSVOLUSE;
                                }
                                else if (ruleType == DSMOUNT)
                                {
                                    entity = new OmegaSDKRuleVersionAndPatchTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = VMWARETL;
                                }
                                else if (ruleType == VMWARETV)
                                {
                                    entity = new OmegaSDKRulevCenterIdleSessionTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = VMWARETI;
                                }
                                else if (ruleType == TOOLS_I)
                                {
                                    // All four TOOLS types share the guest tool table and the
                                    // single folder TOOLS_TI. Which of its fields gets filled
                                    // depends on the type, not the folder.
                                    entity = new OmegaSDKRuleGuestToolTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = TOOLS_TI;
                                }
                                else if (ruleType == TOOLS_M)
                                {
                                    entity = new OmegaSDKRuleGuestToolTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = TOOLS_TI;
                                }
                                else if (ruleType == TOOLS_TU)
                                {
                                    entity = new OmegaSDKRuleGuestToolTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = TOOLS_TI;
                                }
                                else if (ruleType == TOOLS_TV)
                                {
                                    entity = new OmegaSDKRuleGuestToolTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = TOOLS_TI;
                                }
                                else if (ruleType == VCSESSION)
                                {
                                    entity = new OmegaSDKRuleDatastoreVolumeTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = DSSTATUS;
                                }
                                else if (ruleType == DSACCESS)
                                {
                                    entity = new OmegaSDKRuleDatastoreVisibilityTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = CHAINED;
                                }
                                else if ((ruleType == AFD10) || (ruleType == AFD15))
                                {
                                    // AFD10 and AFD15 share one table and the folder AFD11. Their
                                    // fields are filled by ImportATEx.ImportPS rather than by the
                                    // parsing below.
                                    entity = new OmegaSDKRulePSTable()
                                    {
                                        uuid = System.Guid.NewGuid(),
                                        name = name
                                    };

                                    ruleFolder = AFD11;
                                }
                                else
                                {
                                    // A type that is neither filtered nor mapped is logged and
                                    // dropped without touching any summary counter or count.
                                    log.ErrorFormat( "Unknown Pelvatra for VMware Rule Type ({0})", ruleType );

                                    continue;
                                }
                            }
                            else
                            {
                                // For an existing rule the same type-to-folder map applies, but
                                // the stored subtype must already match the record's type. A rule
                                // stored as another subtype is logged as skipped and left
                                // unchanged, with no summary counter incremented.
                                if (ruleType == CPU_GA_U)
                                {
                                    if (!(entity is OmegaSDKRuleVMwarePerformanceTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = CPU_GA_D;
                                }

                                else if (ruleType == CPU_RA_U)
                                {
                                    if (!(entity is OmegaSDKRuleVMwarePerformanceTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = CPU_RA_D;
                                }
                                else if (ruleType == CPU_D)
                                {
                                    if (!(entity is OmegaSDKRuleVMwarePerformanceTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = CPU_U;
                                }
                                else if (ruleType == CPU_R)
                                {
                                    if (!(entity is OmegaSDKRuleVMwarePerformanceTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = CPU_G;
                                }
                                else if (ruleType == MEM_GA_U)
                                {
                                    if (!(entity is OmegaSDKRuleVMwareStatusTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = MEM_GA_D;
                                }
                                else if (ruleType == MEM_BG_U)
                                {
                                    if (!(entity is OmegaSDKRuleVMwareStatusTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = MEM_BG_D;
                                }
                                else if (ruleType == MEM_RA_U)
                                {
                                    if (!(entity is OmegaSDKRuleVMwareStatusTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = MEM_RA_D;
                                }
                                else if (ruleType == MEM_B_U)
                                {
                                    if (!(entity is OmegaSDKRuleVMwareStatusTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = MEM_B_D;
                                }
                                else if (ruleType == MEM_R_U)
                                {
                                    if (!(entity is OmegaSDKRuleHostStatusTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = MEM_R_D;
                                }
                                else if (ruleType == MEM_G_U)
                                {
                                    if (!(entity is OmegaSDKRuleVMwareSummaryTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = MEM_G_D;
                                }
                                else if (ruleType == DSK_GA)
                                {
                                    if (!(entity is OmegaSDKRuleVMwareSummaryTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = DSK_BG;
                                }
                                else if (ruleType == NET_GA)
                                {
                                    if (!(entity is OmegaSDKRuleVMwareSummaryTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = NET_BG;
                                }
                                else if (ruleType == OVR_U)
                                {
                                    if (!(entity is OmegaSDKRuleVMwareSummaryTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = OVR_D;
                                }
                                else if (ruleType == OVR_I)
                                {
                                    if (!(entity is OmegaSDKRuleVMwareSummaryTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = DRS;
                                }
                                else if (ruleType == REG)
                                {
                                    if (!(entity is OmegaSDKRuleHardwareStatusTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = FT;
                                }
                                else if (ruleType == DRS_D)
                                {
                                    if (!(entity is OmegaSDKRuleSnapshotTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = DSVOLUSE;
                                }
                                else if (ruleType == DSMOUNT)
                                {
                                    if (!(entity is OmegaSDKRuleVersionAndPatchTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = VMWARETL;
                                }
                                else if (ruleType == VMWARETV)
                                {
                                    if (!(entity is OmegaSDKRulevCenterIdleSessionTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = VMWARETI;
                                }
                                else if (ruleType == TOOLS_I)
                                {
                                    if (!(entity is OmegaSDKRuleGuestToolTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = TOOLS_TI;
                                }
                                else if (ruleType == TOOLS_M)
                                {
                                    if (!(entity is OmegaSDKRuleGuestToolTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = TOOLS_TI;
                                }
                                else if (ruleType == TOOLS_TU)
                                {
                                    if (!(entity is OmegaSDKRuleGuestToolTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = TOOLS_TI;
                                }
                                else if (ruleType == TOOLS_TV)
                                {
                                    if (!(entity is OmegaSDKRuleGuestToolTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = TOOLS_TI;
                                }
                                else if (ruleType == VCSESSION)
                                {
                                    if (!(entity is OmegaSDKRuleDatastoreVolumeTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = DSSTATUS;
                                }
                                else if (ruleType == DSACCESS)
                                {
                                    if (!(entity is OmegaSDKRuleDatastoreVisibilityTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }
                                    ruleFolder = CHAINED;
                                }
                                else if ((ruleType == AFD10) || (ruleType == AFD15))
                                {
                                    if (!(entity is OmegaSDKRulePSTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                        continue;
                                    }

                                    ruleFolder = AFD11;
                                }
                                else
                                {
                                    // On the update path, unknown types are dropped the same way
                                    // as on the create path.
                                    log.ErrorFormat("Unknown Pelvatra for VMware Rule Type ({0})", ruleType);
                                    continue;
                                }

                            }

                            // Called for both new and existing rules, once the folder is known and
                            // before the type-specific parsing below. Any exception it throws is
                            // caught per record.
                            cache.FillRuleBaseInfo( entity, ruleFolder );

                            // RULE_DEF_1 holds one counter definition per line. A single line
                            // fills a one-counter rule (rule_option 0) directly, while two or more
                            // lines become child counter rows with rule_option 2. RULE_DEF_2 and
                            // RULE_DEF_3 are read afterwards whether RULE_DEF_1 is empty or not.
                            if ((ruleType == CPU_GA_U) || (ruleType == CPU_RA_U) || (ruleType == CPU_D) || (ruleType == CPU_R))
                            {
                                OmegaSDKRuleVMwarePerformanceTable rule = entity as OmegaSDKRuleVMwarePerformanceTable;

                                string perf_def_1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");

                                if (!string.IsNullOrEmpty( perf_def_1 ))
                                {
                                    // The line count decides the layout. A definition with one
                                    // counter line plus an OR line has two lines, so it is treated
                                    // as multi-counter.
                                    List<string> subDefs = perf_def_1.ParseStringByNewLine().ToList();

                                    if (subDefs.Count == 1)
                                    {
                                        rule.rule_option = 0;

                                        string counter_def = subDefs.First();

                                        // Text from the first (char)1 character onward is removed,
                                        // so the later searches for '@' and tabs only see what
                                        // comes before it.
                                        Int32 idx = counter_def.IndexOf( (char)1 );
                                        if (idx >= 0)
                                        {
                                            string[] split = counter_def.Substring(idx+1).Split(new char[] { ',' }).Select(p => p.Trim()).ToArray();

                                            counter_def = counter_def.Substring(0, idx);
                                        }

                                        // After '@' come one or two comma-separated numbers:
                                        // calculation and, optionally, delta_interval. Example:
                                        // "...@5" gives calculation 5 and delta_interval 10, and
                                        // "...@3, 30" gives calculation 3 and delta_interval 30.
                                        // The suffix is then cut off.
                                        idx = counter_def.IndexOf( '@' );
                                        if (idx >= 0)
                                        {
                                            string[] split = counter_def.Substring(idx+1).Split(new char[] { ',' }).Select(p => p.Trim()).ToArray();

                                            if (split.Length == 1)
                                            {
                                                rule.calculation = split.GetIntValue(0) ?? 0;

                                                if (rule.calculation == 5)
                                                {
                                                    rule.delta_interval = 10;
                                                }
                                            }
                                            else if (split.Length == 2)
                                            {
                                                // A failure while reading the pair is swallowed,
                                                // keeping whatever calculation and delta_interval
                                                // held before. delta_interval takes the nullable
                                                // result directly, so a missing second number stores
                                                // null.
                                                try
                                                {
                                                    rule.calculation = split.GetIntValue(0) ?? 0;
                                                    rule.delta_interval = split.GetIntValue(1);
                                                }
                                                catch
                                                {
                                                }
                                            }

                                            counter_def = counter_def.Substring(0, idx);
                                        }

                                        // The counter part ends at the first tab. A line without a
                                        // tab cannot be split, so the whole record is abandoned:
                                        // the context is reset and the loop moves on without
                                        // counting it.
                                        idx = counter_def.IndexOf( '\t' );
                                        if (idx < 0)
                                        {
                                            RalriTor.Helper.Utilities.ResetContext(context);
                                            continue;
                                        }

                                        // counters is the counter path or expression before the
                                        // tab, and counter_def keeps the text after it.
                                        string counters = counter_def.Substring(0, idx);
                                        if (counters.ToUpper().StartsWith( "EXPR" ) && counters.EndsWith(")") )
                                        {
                                        }
                                        else   // Atomic
                                        {
                                            string perf_obj;
                                            string perf_cnt;
                                            string perf_inst;

                                            // ParseCounterPath splits the path into object,
                                            // counter and instance. The instance is replaced below
                                            // by the third tab field.
                                            counters.ParseCounterPath(out perf_obj, out perf_cnt, out perf_inst);

                                            rule.perf_object = perf_obj;
                                            rule.perf_counter = perf_cnt;
                                            rule.perf_instance = perf_inst;

                                            counter_def = counter_def.Substring(idx+1);

                                            // The text after the tab is split into trimmed tab
                                            // fields: 0 aggregation algorithm, 1 instance include
                                            // flag, 2 instance, 3 condition. Fewer than four
                                            // fields abandons the record.
                                            string[] others = counter_def.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                            if (others.Length > 3)
                                            {
                                                // The algorithm is read only for wildcard paths
                                                // containing "(*)"; for any other path it is forced
                                                // to 0. Example: a path ending in (*) with field 0
                                                // "max" gives algorithm 2, matched
                                                // case-insensitively, and an unrecognised word gives
                                                // 0.
                                                if (counters.IndexOf("(*)") < 0)
                                                {
                                                    rule.algorithm = 0;
                                                }
                                                else
                                                {
                                                    switch (others.GetStringValue(0)?.ToUpper())
                                                    {
                                                        case "AVER":
                                                            rule.algorithm = 1;
                                                            break;
                                                        case "MAX":
                                                            rule.algorithm = 2;
                                                            break;
                                                        case "MIN":
                                                            rule.algorithm = 3;
                                                            break;
                                                        case "SUM":
                                                            rule.algorithm = 4;
                                                            break;
                                                        case "ALL":
                                                            rule.algorithm = 5;
                                                            break;
                                                        default:
                                                            rule.algorithm = 0;
                                                            break;
                                                    }
                                                }

                                                try
                                                {
                                                    // A 0 in field 1 means include, so include becomes
                                                    // true. Any other number, or a null from
                                                    // GetIntValue, gives false, and only an exception
                                                    // while reading the field gives true.
                                                    rule.perf_instance_include = others.GetIntValue(1) == 0;
                                                }
                                                catch
                                                {
                                                    rule.perf_instance_include = true;
                                                }

                                                // Field 2 overwrites the instance that
                                                // ParseCounterPath produced, even when the field is
                                                // empty.
                                                rule.perf_instance = others.GetStringValue(2);

                                                string condStr = others.GetStringValue(3);

                                                // An empty condition leaves compare and value_1 as
                                                // they were. "Predictor", in any letter case, only
                                                // sets save_prd_only. Any other text is tokenized as
                                                // an operator followed by a number.
                                                if (!string.IsNullOrEmpty( condStr ))
                                                {
                                                    if (string.Compare( condStr, "Predictor", true ) == 0)
                                                    {
                                                        rule.save_prd_only = true;
                                                    }
                                                    else
                                                    {
                                                        // ATStringTokens hands back the condition one token
                                                        // at a time: first the operator or AS, then the
                                                        // threshold.
                                                        ATStringTokens tokens = new ATStringTokens(condStr);

                                                        string op;

                                                        // A condition with no tokens, or one starting with
                                                        // AS, abandons the whole record after resetting the
                                                        // context. The multi-counter path instead stores the
                                                        // AS name in var_name.
                                                        if (!tokens.GetNextToken(out op))
                                                        {
                                                            RalriTor.Helper.Utilities.ResetContext(context);
                                                            continue;
                                                        }

                                                        if (op.ToUpper() == "AS")
                                                        {
                                                            tokens.GetNextToken(out op);
                                                            RalriTor.Helper.Utilities.ResetContext(context);
                                                            continue;
                                                        }

                                                        // The OR EQUAL forms map to the same compare values
                                                        // as the strict ones. The greater forms and any
                                                        // unrecognised operator give 0, and the less forms
                                                        // give 1.
                                                        switch (op.ToUpper())
                                                        {
                                                            case "GREATER THAN":
                                                            case "GREATER THAN OR EQUAL":
                                                                rule.compare = 0;
                                                                break;
                                                            case "LESS THAN":
                                                            case "LESS THAN OR EQUAL":
                                                                rule.compare = 1;
                                                                break;
                                                            default:
                                                                rule.compare = 0;
                                                                break;
                                                        }

                                                        // A missing threshold token abandons the record like
                                                        // a missing operator.
                                                        if (!tokens.GetNextToken(out op))
                                                        {
                                                            RalriTor.Helper.Utilities.ResetContext(context);
                                                            continue;
                                                        }

                                                        try
                                                        {
                                                            // The threshold must be an integer. Thousands
                                                            // separators are stripped first, so "1,500" stores
                                                            // 1500, while "12.5" fails Int32.Parse and abandons
                                                            // the record.
                                                            rule.value_1 = Int32.Parse( op.Replace( ",", "" ) );
                                                        }
                                                        catch
                                                        {
                                                            RalriTor.Helper.Utilities.ResetContext(context);
                                                            continue;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Fewer than four tab fields after the counter path
                                                // also abandons the record.
                                                RalriTor.Helper.Utilities.ResetContext(context);
                                                continue;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Multi-counter layout: rule_option 2 and subrule_logic 1
                                        // by default. A line reading OR anywhere in the list
                                        // switches subrule_logic to 0 for the whole rule, whatever
                                        // its position.
                                        rule.rule_option = 2;
                                        rule.subrule_logic = 1;

                                        // When updating, the existing child counters are marked
                                        // Deleted through the context so that the newly parsed
                                        // list replaces them on save. The loop walks a ToList
                                        // snapshot so that state changes touching the collection
                                        // cannot disturb the enumeration.
                                        if (rule.omegasdkrulevmwareperformanceonecounters == null)
                                        {
                                            rule.omegasdkrulevmwareperformanceonecounters = new List<OmegaSDKRuleVMwarePerformanceOneCounterTable>();
                                        }
                                        else
                                        {
                                            foreach (OmegaSDKRuleVMwarePerformanceOneCounterTable one in rule.omegasdkrulevmwareperformanceonecounters.ToList())
                                            {
                                                context.Entry(one).State = System.Data.Entity.EntityState.Deleted;
                                            }
                                        }

                                        // ordering numbers only the counters actually added, so
                                        // skipped sub-definitions and OR lines leave no gaps.
                                        // Three good lines with a bad one between them get ranks
                                        // 1, 2 and 3.
                                        Int32 ordering = 0;

                                        foreach (string subdef in subDefs)
                                        {
                                            string counter_def = subdef;

                                            if (string.Compare( counter_def, "OR", true ) == 0)
                                            {
                                                rule.subrule_logic = 0;                                                
                                            }
                                            else
                                            {


                                                // Each sub-definition line becomes one child counter
                                                // row. Any parse problem below continues to the next
                                                // line, discarding only this counter rather than the
                                                // whole record as the single-counter path does.
                                                OmegaSDKRuleVMwarePerformanceOneCounterTable one = new OmegaSDKRuleVMwarePerformanceOneCounterTable();

                                                // Same trimming as the single-counter path: text
                                                // from (char)1 onward is removed, then the '@'
                                                // suffix gives calculation and delta_interval.
                                                Int32 idx = counter_def.IndexOf( (char)1 );
                                                if (idx >= 0)
                                                {
                                                    string[] split = counter_def.Substring(idx+1).Split(new char[] { ',' }).Select(p => p.Trim()).ToArray();

                                                    counter_def = counter_def.Substring(0, idx);
                                                }

                                                idx = counter_def.IndexOf( '@' );
                                                if (idx >= 0)
                                                {
                                                    string[] split = counter_def.Substring(idx+1).Split(new char[] { ',' }).Select(p => p.Trim()).ToArray();

                                                    if (split.Length == 1)
                                                    {
                                                        try
                                                        {
                                                            one.calculation = split.GetIntValue(0) ?? 0;
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        // As in the single case, calculation 5 with no
                                                        // explicit interval gets delta_interval 10.
                                                        if (one.calculation == 5)
                                                        {
                                                            one.delta_interval = 10;
                                                        }
                                                    }
                                                    else if (split.Length == 2)
                                                    {
                                                        // With two numbers, a missing interval becomes 0
                                                        // here rather than null.
                                                        try
                                                        {
                                                            one.calculation = split.GetIntValue(0) ?? 0;
                                                            one.delta_interval = split.GetIntValue(1) ?? 0;
                                                        }
                                                        catch
                                                        {
                                                        }
                                                    }

                                                    counter_def = counter_def.Substring(0, idx);
                                                }

                                                // No tab means no counter can be split off, so only
                                                // this line is skipped.
                                                idx = counter_def.IndexOf( '\t' );
                                                if (idx < 0)
                                                {
                                                    continue;
                                                }

                                                string counter = counter_def.Substring(0, idx);

                                                counter_def = counter_def.Substring(idx+1);

                                                // An expression counter such as "EXPR_Total(a + b)"
                                                // becomes subrule_type 1. Its formula is "a + b",
                                                // the trimmed text between the first '(' and the
                                                // final ')', and its var_name is "Total". A name
                                                // without the EXPR_ prefix leaves var_name unset at
                                                // this point.
                                                if (counter.ToUpper().StartsWith("EXPR") && counter.EndsWith(")"))
                                                {
                                                    one.subrule_type = 1;

                                                    idx = counter.IndexOf( '(' );
                                                    if (idx < 0)
                                                    {
                                                        continue;
                                                    }

                                                    one.formula = counter.Substring(idx+1);
                                                    one.formula = one.formula.Substring(0, one.formula.Length-1).Trim();

                                                    counter = counter.Substring(0, idx);

                                                    if (counter.ToUpper().StartsWith("EXPR_"))
                                                    {
                                                        one.var_name = counter.Substring(5);
                                                    }

                                                    // For an expression, the condition is the whole
                                                    // remaining text rather than a tab field.
                                                    // "Predictor" discards this expression counter
                                                    // entirely, so it is never added.
                                                    if (string.Compare( counter_def, "Predictor", true ) == 0)
                                                    {
                                                        continue;
                                                    }

                                                    // A condition with no tokens drops this counter.
                                                    ATStringTokens tokens = new ATStringTokens(counter_def);

                                                    string op;

                                                    if (!tokens.GetNextToken(out op))
                                                    {
                                                        continue;
                                                    }

                                                    // AS followed by a name overrides var_name, so "AS
                                                    // Load" after "EXPR_Total(...)" yields var_name
                                                    // "Load". Otherwise the operator and integer
                                                    // threshold are read as on the single-counter path,
                                                    // and a missing or non-integer threshold drops the
                                                    // counter.
                                                    if (op.ToUpper() == "AS")
                                                    {
                                                        if (!tokens.GetNextToken(out op))
                                                        {
                                                            continue;
                                                        }

                                                        one.var_name = op;
                                                    }
                                                    else
                                                    {
                                                        switch (op.ToUpper())
                                                        {
                                                            case "GREATER THAN":
                                                            case "GREATER THAN OR EQUAL":
                                                                one.compare = 0;
                                                                break;
                                                            case "LESS THAN":
                                                            case "LESS THAN OR EQUAL":
                                                                one.compare = 1;
                                                                break;
                                                            default:
                                                                one.compare = 0;
                                                                break;
                                                        }

                                                        if (!tokens.GetNextToken(out op))
                                                        {
                                                            continue;
                                                        }

                                                        try
                                                        {
                                                            one.value_1 = Int32.Parse(op.Replace(",", ""));
                                                        }
                                                        catch
                                                        {
                                                            continue;
                                                        }
                                                    }
                                                }
                                                else   // Atomic
                                                {
                                                    // An atomic counter takes its path apart with
                                                    // ParseCounterPath and then reads four trimmed tab
                                                    // fields, as in the single-counter case.
                                                    one.subrule_type = 0;

                                                    string perf_obj;
                                                    string perf_cnt;
                                                    string perf_inst;

                                                    counter.ParseCounterPath( out perf_obj, out perf_cnt, out perf_inst );

                                                    one.perf_object = perf_obj;
                                                    one.perf_counter = perf_cnt;
                                                    one.perf_instance = perf_inst;

                                                    string[] others = counter_def.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                                    if (others.Length > 3)
                                                    {
                                                        // The algorithm rules are the same as for a single
                                                        // counter: only a path containing "(*)" reads field
                                                        // 0.
                                                        if (counter.IndexOf("(*)") < 0)
                                                        {
                                                            one.algorithm = 0;
                                                        }
                                                        else
                                                        {
                                                            switch (others.GetStringValue(0)?.ToUpper())
                                                            {
                                                                case "AVER":
                                                                    one.algorithm = 1;
                                                                    break;
                                                                case "MAX":
                                                                    one.algorithm = 2;
                                                                    break;
                                                                case "MIN":
                                                                    one.algorithm = 3;
                                                                    break;
                                                                case "SUM":
                                                                    one.algorithm = 4;
                                                                    break;
                                                                case "ALL":
                                                                    one.algorithm = 5;
                                                                    break;
                                                                default:
                                                                    one.algorithm = 0;
                                                                    break;
                                                            }
                                                        }

                                                        try
                                                        {
                                                            // Same include rule as the single case: 0 gives
                                                            // true, other numbers or null give false, and an
                                                            // exception gives true.
                                                            one.perf_instance_include = others.GetIntValue(1) == 0;
                                                        }
                                                        catch
                                                        {
                                                            one.perf_instance_include = true;
                                                        }

                                                        // Unlike the single-counter path, field 2 fills the
                                                        // instance only when the counter path did not
                                                        // already supply one.
                                                        if (string.IsNullOrEmpty( one.perf_instance ))
                                                        {
                                                            one.perf_instance = others.GetStringValue(2);
                                                        }

                                                        string condStr = others.GetStringValue(3);
                                                        if (!string.IsNullOrEmpty( condStr ))
                                                        {
                                                            // Predictor on an atomic counter marks the parent
                                                            // rule save_prd_only but still adds the counter,
                                                            // whereas on an expression counter it drops the
                                                            // counter.
                                                            if (string.Compare( condStr, "Predictor", true ) == 0)
                                                            {
                                                                rule.save_prd_only = true;
                                                            }
                                                            else
                                                            {
                                                                ATStringTokens tokens = new ATStringTokens(condStr);

                                                                string op;

                                                                if (!tokens.GetNextToken(out op))
                                                                {
                                                                    continue;
                                                                }

                                                                // AS gives the counter a var_name instead of a
                                                                // comparison. A missing name after AS drops the
                                                                // counter.
                                                                if (op.ToUpper() == "AS")
                                                                {
                                                                    if (!tokens.GetNextToken(out op))
                                                                    {
                                                                        continue;
                                                                    }

                                                                    one.var_name = op;
                                                                }
                                                                else
                                                                {
                                                                    switch (op.ToUpper())
                                                                    {
                                                                        case "GREATER THAN":
                                                                        case "GREATER THAN OR EQUAL":
                                                                            one.compare = 0;
                                                                            break;
                                                                        case "LESS THAN":
                                                                        case "LESS THAN OR EQUAL":
                                                                            one.compare = 1;
                                                                            break;
                                                                        default:
                                                                            one.compare = 0;
                                                                            break;
                                                                    }

                                                                    if (!tokens.GetNextToken(out op))
                                                                    {
                                                                        continue;
                                                                    }

                                                                    try
                                                                    {
                                                                        one.value_1 = Int32.Parse(op.Replace(",", ""));
                                                                    }
                                                                    catch
                                                                    {
                                                                        continue;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Fewer than four tab fields drops only this
                                                        // counter.
                                                        continue;
                                                    }
                                                }

                                                one.rank = ++ordering;

                                                // Counters are appended in file order, after any old
                                                // rows were marked Deleted above.
                                                rule.omegasdkrulevmwareperformanceonecounters.Add( one );
                                            }
                                        }
                                    }
                                }

                                // RULE_DEF_2 is used only when it has exactly two tab fields. The
                                // first becomes continue_check as the nullable number, and the
                                // second becomes fire_individual, false when the field is not a
                                // bool. A failure reading either field is swallowed and leaves the
                                // old value.
                                string otherDef = cache.dictCol2Val.GetStringValue( "RULE_DEF_2");
                                if (!string.IsNullOrEmpty( otherDef ))
                                {
                                    string[] others = otherDef.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    if (others.Length == 2)
                                    {
                                        try
                                        {
                                            rule.continue_check = others.GetIntValue(0);
                                        }
                                        catch
                                        {
                                        }

                                        try
                                        {
                                            rule.fire_individual = others.GetBoolValue(1) ?? false;
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }

                                // RULE_DEF_3 sets match_instance to whether its number is
                                // non-zero: "0" gives false and "2" gives true. Text that
                                // Int32.Parse rejects leaves the previous value.
                                string instanceMatched = cache.dictCol2Val.GetStringValue("RULE_DEF_3");
                                if (!string.IsNullOrEmpty( instanceMatched ))
                                {
                                    try
                                    {
                                        rule.match_instance = Int32.Parse(instanceMatched) != 0;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            else if ((ruleType == MEM_GA_U) || (ruleType == MEM_BG_U) || (ruleType == MEM_RA_U) || (ruleType == MEM_B_U))
                            {
                                // For the status types, RULE_DEF_1 is a tab list. Only for folder
                                // MEM_B_D, its first field says whether the bit mask describes
                                // power states. The mask and the final flag follow; other status
                                // folders start directly with the mask.
                                OmegaSDKRuleVMwareStatusTable rule = entity as OmegaSDKRuleVMwareStatusTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    bool isVCPowerState = false;

									Int32 inPloic;
									bool isFinal;

                                    // The extra leading field shifts the indexes: MEM_B_D reads
                                    // mask and final flag from fields 1 and 2, the others from 0
                                    // and 1. A null from GetIntValue does not compare as greater
                                    // than 0, so a missing flag field means false.
                                    if (ruleFolder == MEM_B_D)
                                    {
                                        isVCPowerState = subDefs.GetIntValue(0) > 0;

                                        inPloic = subDefs.GetIntValue(1) ?? 0;
										isFinal = subDefs.GetIntValue(2) > 0;
                                    }
                                    else
                                    {
                                        inPloic = subDefs.GetIntValue(0) ?? 0;
										isFinal = subDefs.GetIntValue(1) > 0;
                                    }

                                    // Power-state mode maps bit 1 to poweron, 2 to poweroff and 4
                                    // to suspended. Otherwise bits 1, 2, 4 and 8 set green,
                                    // yellow, red and gray. Example: mask 5 gives green and red,
                                    // or poweron and suspended in power-state mode. The set not
                                    // chosen keeps its existing values.
                                    if (isVCPowerState)
                                    {
                                        rule.poweron = (inPloic & 1) != 0;
                                        rule.poweroff = (inPloic & 2) != 0;
                                        rule.suspended = (inPloic & 4) != 0;
                                    }
                                    else
                                    {
                                        rule.green = (inPloic & 1) != 0;
                                        rule.yellow = (inPloic & 2) != 0;
                                        rule.red = (inPloic & 4) != 0;
                                        rule.gray = (inPloic & 8) != 0;
                                    }

                                    // fina takes the final flag read from the field after the
                                    // mask.
                                    rule.fina = isFinal;
                                }
                            }
                            else if (ruleType == MEM_R_U)
                            {
                                // Host status uses the same mask-then-final layout with its own
                                // bits: 1 connected, 2 disconnected, 4 unresponsive, 8
                                // maintenance. Mask 9 sets only connected and maintenance.
                                OmegaSDKRuleHostStatusTable rule = entity as OmegaSDKRuleHostStatusTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    Int32 inPloic = subDefs.GetIntValue(0) ?? 0;

                                    bool isFinal = subDefs.GetIntValue(1) > 0;

                                    rule.connected = (inPloic & 1) != 0;
                                    rule.disconnected = (inPloic & 2) != 0;
                                    rule.unresponsive = (inPloic & 4) != 0;
                                    rule.maintenance = (inPloic & 8) != 0;

                                    rule.fina = isFinal;
                                }
                            }
                            else if ((ruleType == MEM_G_U) || (ruleType == DSK_GA) || (ruleType == NET_GA) || (ruleType == OVR_U))
                            {
                                // The summary types read a threshold, a counter index and a third
                                // flag. rule_option and compare are both fixed at 0. A threshold
                                // of 0 or below, including a missing one, sets save_prd_only.
                                OmegaSDKRuleVMwareSummaryTable rule = entity as OmegaSDKRuleVMwareSummaryTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    Int32 value = subDefs.GetIntValue(0) ?? 0;

                                    Int32 counter_i = subDefs.GetIntValue(1) ?? 0;

                                    bool inverse = subDefs.GetIntValue(2) > 0;

                                    rule.rule_option = 0;
                                    rule.compare = 0;

                                    rule.value_1 = value;
                                    rule.save_prd_only = (value <= 0);

                                    // The counter index selects a name from a list chosen by
                                    // folder, and an index outside the list leaves counter_name as
                                    // it was. Example: index 7 under MEM_G_D gives "Total Used
                                    // Memory (%)", while index 4 under DSK_BG matches nothing.
                                    if (ruleFolder == MEM_G_D)
                                    {
                                        string[] names = new string[]
                                        {
                                            "Total Used CPU (MHz)",
                                            "Total Used Memory (MB)",
                                            "Effective CPU (MHz)",
                                            "Effective Memory (MB)",
                                            "Total CPU (MHz)",
                                            "Total Memory (MB)",
                                            "Total Used CPU (%)",
                                            "Total Used Memory (%)",
                                            "Effective CPU (%)",
                                            "Effective Memory (%)"
                                        };

                                        if ((counter_i >= 0) && (counter_i < names.Length))
                                        {
                                            rule.counter_name = names[counter_i];
                                        }
                                    }
                                    else if (ruleFolder == DSK_BG)
                                    {
                                        string[] names = new string[]
                                        {
                                            "CPU Usage (MHZ)",
                                            "CPU Usage (%)",
                                            "Memory Usage (MB)",
                                            "Memory Usage (%)"
                                        };

                                        if ((counter_i >= 0) && (counter_i < names.Length))
                                        {
                                            rule.counter_name = names[counter_i];
                                        }
                                    }
                                    else if (ruleFolder == NET_BG)
                                    {
                                        string[] names = new string[]
                                        {
                                            "Consumed Host CPU (MHz)",
                                            "Consumed Host Memory (MB)",
                                            "Consumed Host CPU %",
                                            "Consumed Host Memory %"
                                        };

                                        if ((counter_i >= 0) && (counter_i < names.Length))
                                        {
                                            rule.counter_name = names[counter_i];
                                        }
                                    }
                                    else if (ruleFolder == OVR_D)
                                    {
                                        string[] names = new string[]
                                        {
                                            "Consumed Host CPU",
                                            "Consumed Host Memory (MB)",
                                            "Active Guest Memory (MB)"
                                        };

                                        if ((counter_i >= 0) && (counter_i < names.Length))
                                        {
                                            rule.counter_name = names[counter_i];
                                        }
                                    }
                                }
                            }
                            else if (ruleType == OVR_I)
                            {
                                // OVR_I reads the same three fields, but the third becomes
                                // ignore_total and the index picks from the storage names list.
                                OmegaSDKRuleVMwareSummaryTable rule = entity as OmegaSDKRuleVMwareSummaryTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    Int32 value = subDefs.GetIntValue(0) ?? 0;

                                    Int32 counter_i = subDefs.GetIntValue(1) ?? 0;

                                    bool ignoreTotal = subDefs.GetIntValue(2) > 0;

                                    rule.rule_option = 0;
                                    rule.compare = 0;
                                    rule.value_1 = value;

                                    rule.ignore_total = ignoreTotal;

                                    rule.save_prd_only = (value <= 0);

                                    string[] names = new string[]
                                    {
                                        "Unused Provisioned Storage (MB)",
                                        "Unused Provisioned Storage (%)",
                                        "Free Guest Disk Space (MB)",
                                        "Free Guest Disk Space (%)"
                                    };

                                    if ((counter_i >= 0) && (counter_i < names.Length))
                                    {
                                        rule.counter_name = names[counter_i];
                                    }
                                }
                            }
                            else if (ruleType == REG)
                            {
                                // Hardware status fields, in order: sensor flag, state mask,
                                // sensor name, NIC name, final flag.
                                OmegaSDKRuleHardwareStatusTable rule = entity as OmegaSDKRuleHardwareStatusTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    bool isSensor =  subDefs.GetIntValue(0) > 0;
                                    Int32 states =  subDefs.GetIntValue(1) ?? 0;
                                    string sensorName =  subDefs.GetStringValue(2);
                                    string nicName =  subDefs.GetStringValue(3);

                                    bool isFinal = subDefs.GetIntValue(4) > 0;

                                    // The sensor flag only controls the NIC filter. With it set,
                                    // an empty NIC name becomes condition 0 matching "*" and a
                                    // given name becomes condition 1. Without it, nic_condition is
                                    // null and nic_name is left as it was.
                                    if( isSensor)
                                    {
                                        if( string.IsNullOrEmpty( nicName ))
                                        {
                                            rule.nic_condition = 0;
                                            rule.nic_name = "*";
                                        }
                                        else
                                        {
                                            rule.nic_condition = 1;
                                            rule.nic_name = nicName;
                                        }
                                    }
                                    else
                                    {
                                        rule.nic_condition = null;
                                    }
                                    
                                    // A sensor name turns on the state filter: sensor_condition 0,
                                    // sensor_name "*", and mask bits 1, 2, 4 and 8 set green,
                                    // yellow, red and gray. Without a name the sensor condition
                                    // becomes null, both names become "*" and every color is
                                    // false.
                                    if( !string.IsNullOrEmpty( sensorName ))
                                    {
                                        rule.sensor = sensorName;
                                        rule.sensor_condition = 0;
                                        rule.sensor_name = "*";
                                        rule.green = (states & 1) != 0 ;
                                        rule.yellow = (states & 2) != 0 ;
                                        rule.red = (states & 4) != 0 ;
                                        rule.gray = (states & 8) != 0 ;
                                    }
                                    else
                                    {
                                        rule.sensor_condition = null;
                                        rule.sensor = "*";
                                        rule.sensor_name = "*";
                                        rule.green = false;
                                        rule.yellow = false;
                                        rule.red = false;
                                        rule.gray = false;
                                    }

                                    rule.fina = isFinal;
                                }
                            }
                            else if (ruleType == DRS_D)
                            {
                                // Snapshot fields: 0 older flag, 1 age, 2 age unit, 3 count flag,
                                // 4 count, 5 size flag, 6 size, 7 size unit, 8 vm name, 9 template
                                // flag, 10 excluding flag.
                                OmegaSDKRuleSnapshotTable rule = entity as OmegaSDKRuleSnapshotTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    bool isOlder =  subDefs.GetIntValue(0) > 0;
                                    Int32 olderThan =  subDefs.GetIntValue(1) ?? 0;
                                    Int32 olderThanUnit =  subDefs.GetIntValue(2) ?? 0;

                                    bool isExceedCount =  subDefs.GetIntValue(3) > 0;
                                    Int32 exceedCount =  subDefs.GetIntValue(4) ?? 0;

                                    bool isExceedSize =  subDefs.GetIntValue(5) > 0;
                                    Int32 exceedSize =  subDefs.GetIntValue(6) ?? 0;
                                    Int32 exceedSizeUnit =  subDefs.GetIntValue(7) ?? 0;

                                    string vmName =  subDefs.GetStringValue(8);

                                    bool isIncludingTemplate =  subDefs.GetIntValue(9) > 0;
                                    bool isExcluding =  subDefs.GetIntValue(10) > 0;

                                    rule.vm_name = vmName;
                                    // vm_condition combines two flags: template and excluding give
                                    // 5, template alone 4, excluding alone 1, neither 0.
                                    rule.vm_condition = (isIncludingTemplate)? (isExcluding? 5 : 4) : (isExcluding? 1 : 0);

                                    // Each disabled limit is stored as null with a fixed unit: an
                                    // unset age gets unit 1, an unset size gets unit 0, and an
                                    // unset count has no unit. Example: fields "1\t7\t2" store
                                    // older_than 7 with unit 2.
                                    if( isOlder)
                                    {
                                        rule.older_than = olderThan;
                                        rule.older_than_unit = olderThanUnit;
                                    }
                                    else
                                    {
                                        rule.older_than = null;
                                        rule.older_than_unit = 1;
                                    }

                                    if( isExceedCount)
                                    {
                                        rule.exceed_count = exceedCount;
                                    }
                                    else
                                    {
                                        rule.exceed_count = null;
                                    }

                                    if( isExceedSize)
                                    {
                                        rule.exceed_size = exceedSize;
                                        rule.exceed_size_unit = exceedSizeUnit;
                                    }
                                    else
                                    {
                                        rule.exceed_size = null;
                                        rule.exceed_size_unit = 0;
                                    }
                                }
                            }
                            else if (ruleType == DSMOUNT)
                            {
                                // Version-and-patch fields: build number, version index, final
                                // flag.
                                OmegaSDKRuleVersionAndPatchTable rule = entity as OmegaSDKRuleVersionAndPatchTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    Int32 build =  subDefs.GetIntValue(0) ?? 0;
                                    Int32 version =  subDefs.GetIntValue(1) ?? 0;
                                    
                                    bool isFinal = subDefs.GetIntValue(2) > 0;

									// Version indexes 0, 1 and 2 map to "4.0", "3.5" and "3.0",
									// and any other index leaves version unchanged. A missing
									// field reads as 0 and so gives "4.0".
									switch( version )
									{
										case 0:
                                        	rule.version = "4.0";
											break;
										case 1:
                                        	rule.version = "3.5";
											break;
										case 2:
                                        	rule.version = "3.0";
											break;
									}
                                    // build is stored as text, so a missing field gives "0".
                                    rule.build = build.ToString();

                                    rule.fina = isFinal;
                                }
                            }
                            else if (ruleType == VMWARETV)
                            {
                                OmegaSDKRulevCenterIdleSessionTable rule = entity as OmegaSDKRulevCenterIdleSessionTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    // Idle-session fields: session count limit, idle minutes, user
                                    // name, include-list flag, final flag. Count and minutes
                                    // default to 0 when missing.
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    Int32 exceedCount =  subDefs.GetIntValue(0) ?? 0;
                                    Int32 minutes =  subDefs.GetIntValue(1) ?? 0;

                                    string user =  subDefs.GetStringValue(2);

                                    bool isIncludingList =  subDefs.GetIntValue(3) > 0;
                                    bool isFinal = subDefs.GetIntValue(4) > 0;

                                    rule.exceed_count = exceedCount;
                                    rule.idle_more_than_minutes = minutes;

                                    // With the include flag set, the user filter is condition 0 on
                                    // the given name, or on "*" when none is given. Without it
                                    // terminate_user_condition is null and the stored name is left
                                    // alone.
                                    if (isIncludingList)
                                    {
                                        rule.terminate_user_condition = 0;
                                        rule.terminate_user_name = string.IsNullOrEmpty( user )? "*" : user;
                                    }
                                    else
                                    {
                                        rule.terminate_user_condition = null;
                                    }

                                    rule.fina = isFinal;
                                }
                            }
                            else if (ruleType == TOOLS_I)
                            {
                                // The four guest tool types fill different fields of the same
                                // table from field 0, and all take the final flag from field 1.
                                // TOOLS_I stores the nullable result of GetIntValue as test_state,
                                // so a null is written through.
                                OmegaSDKRuleGuestToolTable rule = entity as OmegaSDKRuleGuestToolTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    Int32? testState =  subDefs.GetIntValue(0);
                                    bool isFinal =  subDefs.GetIntValue(1) > 0;

                                    rule.test_state = testState;
                                    rule.fina = isFinal;
                                }
                            }
                            else if (ruleType == TOOLS_M)
                            {
                                // TOOLS_M writes test_version the same way.
                                OmegaSDKRuleGuestToolTable rule = entity as OmegaSDKRuleGuestToolTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    Int32? testVersion =  subDefs.GetIntValue(0);
                                    bool isFinal =  subDefs.GetIntValue(1) > 0;

                                    rule.test_version = testVersion;
                                    rule.fina = isFinal;
                                }
                            }
                            else if (ruleType == TOOLS_TU)
                            {
                                // TOOLS_TU writes test_just_boot_minutes the same way.
                                OmegaSDKRuleGuestToolTable rule = entity as OmegaSDKRuleGuestToolTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    Int32? bootMinutes =  subDefs.GetIntValue(0);
                                    bool isFinal =  subDefs.GetIntValue(1) > 0;

                                    rule.test_just_boot_minutes = bootMinutes;
                                    rule.fina = isFinal;
                                }
                            }
                            else if (ruleType == TOOLS_TV)
                            {
                                // TOOLS_TV reads field 0 as a color mask: bits 1, 2, 4 and 8 set
                                // green, yellow, red and gray, so 12 sets red and gray.
                                OmegaSDKRuleGuestToolTable rule = entity as OmegaSDKRuleGuestToolTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    Int32 inPloic = subDefs.GetIntValue(0) ?? 0;

                                    bool isFinal = subDefs.GetIntValue(1) > 0;

                                    rule.green = (inPloic & 1) != 0;
                                    rule.yellow = (inPloic & 2) != 0;
                                    rule.red = (inPloic & 4) != 0;
                                    rule.gray = (inPloic & 8) != 0;

                                    rule.fina = isFinal;
                                }
                            }
                            else if (ruleType == VCSESSION)
                            {
                                OmegaSDKRuleDatastoreVolumeTable rule = entity as OmegaSDKRuleDatastoreVolumeTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    // Datastore volume fields: value, counter index, visualized,
                                    // ignore offline, datastore name, final, include-list, test
                                    // delta. compare is fixed at 1, and the counter index is
                                    // stored as a number rather than turned into a name.
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    Int32 value = subDefs.GetIntValue(0) ?? 0;
                                    Int32 counter_i = subDefs.GetIntValue(1) ?? 0;

                                    bool visualized = subDefs.GetIntValue(2) > 0;
                                    bool ignoreOffline = subDefs.GetIntValue(3) > 0;

                                    string dsName = subDefs.GetStringValue(4);
                                    bool isFinal = subDefs.GetIntValue(5) > 0;
                                    bool isIncludingList = subDefs.GetIntValue(6) > 0;
                                    bool testDelta = subDefs.GetIntValue(7) > 0;

                                    rule.counter = counter_i;
                                    rule.compare = 1;
                                    rule.value_1 = value;
                                    rule.only_monitored_object = visualized;

                                    rule.ignore_offline = ignoreOffline;
                                    rule.test_delta = testDelta;

                                    // A real datastore name is kept, with condition 1 when the
                                    // include flag is set and 0 otherwise. An empty name or "*"
                                    // becomes condition 0 on "*". Example: "ds1" with include flag
                                    // 0 stores condition 0 on "ds1".
                                    if (!string.IsNullOrEmpty( dsName ) && (dsName != "*"))
                                    {
                                        if (isIncludingList)
                                        {
                                            rule.datastore_if_condition = 1;
                                            rule.datastore = dsName;
                                        }
                                        else
                                        {
                                            rule.datastore_if_condition = 0;
                                            rule.datastore = dsName;
                                        }
                                    }
                                    else
                                    {
                                        rule.datastore_if_condition = 0;
                                        rule.datastore = "*";
                                    }

                                    rule.fina = isFinal;
                                }
                            }
                            else if (ruleType == DSACCESS)
                            {
                                OmegaSDKRuleDatastoreVisibilityTable rule = entity as OmegaSDKRuleDatastoreVisibilityTable;

                                string def1 = cache.dictCol2Val.GetStringValue( "RULE_DEF_1");
                                if (!string.IsNullOrEmpty( def1 ))
                                {
                                    // Visibility fields: datastore name, the flag read as
                                    // ignoreOffline, include-list flag. The name handling matches
                                    // the volume rule.
                                    string[] subDefs = def1.Split(new char[] { '\t' }).Select(p => p.Trim()).ToArray();

                                    string dsName = subDefs.GetStringValue(0);

                                    bool ignoreOffline = subDefs.GetIntValue(1) > 0;
                                    bool isIncludingList = subDefs.GetIntValue(2) > 0;

                                    if (!string.IsNullOrEmpty( dsName ) && (dsName != "*"))
                                    {
                                        if (isIncludingList)
                                        {
                                            rule.datastore_if_condition = 1;
                                            rule.datastore = dsName;
                                        }
                                        else
                                        {
                                            rule.datastore_if_condition = 0;
                                            rule.datastore = dsName;
                                        }
                                    }
                                    else
                                    {
                                        rule.datastore_if_condition = 0;
                                        rule.datastore = "*";
                                    }

                                    // fina is set from the second field, the one read into
                                    // ignoreOffline.
                                    rule.fina = ignoreOffline;
                                }
                            }
                            else if ((ruleType == AFD10) || (ruleType == AFD15))
                            {
                                // ImportPS fills these rules from the cache using the shared
                                // context. A false return is turned into an exception so that the
                                // catch below counts the record as failed and resets the context.
                                if (!ImportATEx.ImportPS(cache, entity, context, null))
                                {
                                    throw new MyUserException("Bad Definition");
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // A failure here counts in both failed and count. The context is reset
                            // so that partial edits or a half-built entity are not saved with the
                            // next record, and this record is not saved.
                            bku.failed++;
                            count++;

                            log.ErrorFormat(" *** FAILED *** - {0} ({1})", name, exc.ExceptionSimpleToString());

                            RalriTor.Helper.Utilities.ResetContext(context);

                            continue;
                        }

                        // The header is initialised and the checksum calculated only after every
                        // field assignment above, so both reflect the values about to be saved.
                        entity.record_header.Initialize(bNew);

                        entity.record_header.md5_checksum = entity.calculateCheckSum();

                        // Only new rules are added to the context and to definedRules, in
                        // simulation too; existing ones are changed in place.
                        if (bNew)
                        {
                            bku.definedRules[orgname.ToUpper()] = name;
                            context.omegasdkrules.Add( entity );
                        }

                        // Called for every rule that got this far, in simulation as well, with the
                        // same topfldrs dictionary each time.
                        string topFldrName = GetATFolderName( ruleType, ref topfldrs );

                        // Records how the source object maps onto the imported rule: source uuid
                        // and folder paths alongside the rule's uuid and folder. The entry is
                        // added before saving, so it exists even if SaveChanges fails below.
                        bku.gso.Add(new ImportBKUGSO()
                        {
                            name = name,
                            AT_object_uuid = cache.uuid,
                            AT_object_folderPath = entity.folderPath,
                            AT_top_folderPath = topFldrName,
                            Omega_object_uuid = entity.uuid,
                            Omega_folder_uuid = ruleFolder
                        });

                        try
                        {
                            // Simulation counts added and updated as a real run would but never
                            // calls SaveChanges. New entities still remain added to the context.
                            if (bSimulate)
                            {
                                if (bNew)
                                {
                                    bku.added++;

                                    log.InfoFormat("(Simulation) ADDED - {0}", name);
                                }
                                else
                                {
                                    bku.updated++;

                                    log.InfoFormat("(Simulation) UPDATED - {0}", name);
                                }
                            }
                            else
                            {
                                // Each record is saved on its own, so a failure concerns this
                                // record's changes plus anything still pending in the context.
                                context.SaveChanges();

                                if (bNew)
                                {
                                    bku.added++;

                                    log.InfoFormat("ADDED - {0}", name);
                                }
                                else
                                {
                                    bku.updated++;

                                    log.InfoFormat("UPDATED - {0}", name);
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // A failed save counts as failed and, by falling through, also in
                            // count. The context is reset before the next record, as after a parse
                            // failure.
                            bku.failed++;
                            log.ErrorFormat(" *** FAILED *** - {0} ({1})", name, exc.ExceptionSimpleToString());

                            RalriTor.Helper.Utilities.ResetContext(context);
                        }

                        // Reached after a saved, simulated or failed save, so count covers every
                        // record that reached the save step.
                        count++;
                    }

                    // The message depends on count: none, one, or a total formatted with group
                    // separators such as "Total of 1,234 records".
                    if (count >= 0)
                    {
                        if (count == 0)
                        {
                            log.Info("No records are imported");
                        }
                        else if (count == 1)
                        {
                            log.Info("One record are imported");
                        }
                        else
                        {
                            log.InfoFormat("Total of {0:n0} records are imported", count);
                        }
                    }
                }

                // Returns true once every record has been read, even if some of them failed.
                return true;
            }
            catch (Exception exc)
            {
                // Logs the exception that stopped the run. After the finally block the method
                // returns false.
                log.ErrorFormat("*** FAILED *** Importing Pelvatra for VMware Rules ({0})", exc.ExceptionSimpleToString());
            }
            finally
            {
                // Runs on both outcomes and publishes a new ImportBKUSummary built from bku to
                // _host, so the tallies, lists and mappings of a partial run are available as
                // well.
                _host.bku = new ImportBKUSummary(bku);
            }

            return false;
        }
    }
}
