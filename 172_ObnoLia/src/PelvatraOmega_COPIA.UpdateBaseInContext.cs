/*
 * Applies a caller-supplied edit to every row of one entity type that matches a predicate, saving
 * each row through the given context. The generic argument T picks a branch. Each branch casts the
 * predicate to its entity type, loads the matches (with child collections for some types) and, for
 * each entity, calls func. Many branches then refresh record_header and md5_checksum before
 * SaveChanges. Subtype branches query the base set through OfType and so expect the predicate to
 * be written against the base type. The result is the sum of all SaveChanges return values, and a
 * T with no branch raises MyUserException.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using DrareVel;
using TorsaTor.Models;
using TorsaTor;
using GarroLia;
using System.Data.SqlClient;
using log4net;
using System.Security.Cryptography;
using RalriTor;
using System.Data.Entity;

namespace ObnoLia
{
    public static partial class PelvatraOmega_COPIA
    {
        /// <summary>
        /// T is the entity type func edits; TBase is the type pr is written against. In most
        /// branches TBase must equal T. In the rule and network-scan subtype branches it must be
        /// OmegaBaselineRuleTable or OmegaNetworkScanTable, because the cast of pr succeeds only on
        /// an exact type match. auditUser and bNoUpdateMTime are only passed through to
        /// record_header.Initialize, and only in branches that call it. The context is not disposed
        /// here, and the loaded entities stay tracked by it after return.
        /// </summary>
        public static int Update<T, TBase>(TorsaTorContext context, ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : class
            where TBase : class
        {
            // Running total of SaveChanges results. It counts state entries written, not matched
            // objects, so one entity can add several (when func also changed loaded children) or
            // zero (when nothing was modified).
            int iRows = 0;
            // typeof(T) is compared by exact equality, so a subtype T never lands in its base
            // type's branch. Each subtype has its own branch further down, and exactly one branch
            // runs per call.
            if (typeof(T) == typeof(OmegaLicenseTable))
            {
                // Expression<Func<...>> is a class, so this as-cast yields a tree only when TBase
                // is exactly OmegaLicenseTable. Otherwise pr2 is null and the Where call below
                // throws ArgumentNullException before any row is read.
                var pr2 = pr as Expression<Func<OmegaLicenseTable, bool>>;
                // Include loads the omegalicenseproducts collection in the same query, so func and
                // calculateCheckSum find it filled and SaveChanges writes edits made to it. ToList
                // runs the whole query first, so no SaveChanges call below is issued while the
                // query's results are still being read.
                var arr = context.omegalicenses.Include("omegalicenseproducts").Where(pr2).ToList();
                // When nothing matches, the loop is skipped: func is never called and 0 is
                // returned.
                foreach (var obj in arr)
                {
                    // T equals OmegaLicenseTable here, so the cast always returns obj itself. func
                    // also receives the context, which lets it query, add or remove other rows
                    // that the following SaveChanges will include.
                    func(context, obj as T);
                    // Called after func, so the header update lands on the already edited record.
                    // The first argument is false in every branch of this method.
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    // Computed after both func and Initialize, so the stored value covers anything
                    // either of them changed; computing it earlier would leave those changes out
                    // of the checksum.
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    // Each entity is saved on its own. If a later SaveChanges throws, rows already
                    // saved stay written and the exception propagates without a count. Example:
                    // three matching licenses, each saving its own row plus one edited product,
                    // give 2 + 2 + 2 = 6.
                    iRows += context.SaveChanges();
                }
                // Every branch returns from inside itself, so the branches never fall through into
                // one another.
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaSLAStatusTable))
            {
                var pr2 = pr as Expression<Func<OmegaSLAStatusTable, bool>>;
                // Plain branch: nothing is eager-loaded, and this method touches neither
                // record_header nor md5_checksum for these rows, so only what func changes is
                // saved.
                var arr = context.omegaslastatuss.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    // Returns 0 for an entity that func left unmodified, so iRows can be smaller
                    // than the number of matches.
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleExecutionTable))
            {
                var pr2 = pr as Expression<Func<OmegaRuleExecutionTable, bool>>;
                // Same plain pattern as the SLA status branch: load the matches, let func edit
                // each one, save each one separately.
                var arr = context.omegaruleexecutions.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaExcessiveAuditFailureTable))
            {
                var pr2 = pr as Expression<Func<OmegaExcessiveAuditFailureTable, bool>>;
                // No header refresh or checksum step here; func alone decides what changes before
                // each save.
                var arr = context.omegaexcessiveauditfailures.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaDaughterTable))
            {
                var pr2 = pr as Expression<Func<OmegaDaughterTable, bool>>;
                // Unlike the plain branches, daughters get the header refresh and checksum after
                // func. The query itself loads no child collections.
                var arr = context.omegadaughters.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaAgentTable))
            {
                var pr2 = pr as Expression<Func<OmegaAgentTable, bool>>;
                // Agents follow the header-and-checksum pattern with no eager-loaded children, so
                // any related rows func needs must come through the context it receives.
                var arr = context.omegaagents.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaConfigTable))
            {
                var pr2 = pr as Expression<Func<OmegaConfigTable, bool>>;
                // Config rows get the same func, Initialize, checksum, save sequence as licenses,
                // without an Include.
                var arr = context.omegaconfigs.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaTaskStateTable))
            {
                var pr2 = pr as Expression<Func<OmegaTaskStateTable, bool>>;
                // Task states are saved with only func's edits; no header or checksum work is done
                // for them here.
                var arr = context.omegataskstates.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaJobWatermarkTable))
            {
                var pr2 = pr as Expression<Func<OmegaJobWatermarkTable, bool>>;
                // omegaexecjobs is loaded with each watermark, so func can edit those jobs and the
                // following SaveChanges writes them in the same call.
                var arr = context.omegajobwatermarks.Include("omegaexecjobs").Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    // No checksum is recomputed for watermarks, so func's edits to the watermark
                    // or its jobs are saved as they are.
                    func(context, obj as T);
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRelatorTable))
            {
                var pr2 = pr as Expression<Func<OmegaRelatorTable, bool>>;
                // All seven child collections are loaded with each relator. This matters because
                // func may edit them and calculateCheckSum runs over the loaded entity afterwards.
                var arr = context.omegarelators.Include("omegarelatorrules").Include("omegarelatormgroups").Include("omegarelatoralerts").Include("omegarelatorescalations").Include("omegarelatornotifications").Include("omegarelatorschedules").Include("omegarelatorscheduleexcludes").Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    // func sees the relator with its rules, groups, alerts, escalations,
                    // notifications, schedules and schedule excludes already present.
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaWorkflowTable))
            {
                var pr2 = pr as Expression<Func<OmegaWorkflowTable, bool>>;
                // Six child collections are loaded with each workflow, so edits func makes to
                // steps or schedules are tracked and saved with the parent.
                var arr = context.omegaworkflows.Include("omegaworkflowsteps").Include("omegaworkflowalerts").Include("omegaworkflowescalations").Include("omegaworkflownotifications").Include("omegaworkflowschedules").Include("omegaworkflowscheduleexcludes").Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaPerfLastValueTable))
            {
                var pr2 = pr as Expression<Func<OmegaPerfLastValueTable, bool>>;
                // Last-value rows get no header refresh or checksum here; each is saved right
                // after func runs.
                var arr = context.omegaperflastvalues.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleExtraTable))
            {
                var pr2 = pr as Expression<Func<OmegaRuleExtraTable, bool>>;
                // Rule extras use the header-and-checksum pattern without eager-loaded children.
                var arr = context.omegaruleextras.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaBaselineRuleTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // The base rule set returns rows of every rule subtype that pr matches. Each
                // element is statically OmegaBaselineRuleTable, so the checksum has to be picked
                // by runtime type below.
                var arr = context.omegabaselinerules.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    // When T is the base type, func receives the base-typed reference even though
                    // the object is a concrete rule subtype.
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    // The first matching is-test picks which subtype's calculateCheckSum runs. A
                    // row whose type matches none of the nineteen tests keeps its previous
                    // md5_checksum but is still saved.
                    if (obj is OmegaRuleSLATable)
                    {
                        // The as-cast cannot give null here because the is-test just above
                        // succeeded for the same object.
                        obj.record_header.md5_checksum = (obj as OmegaRuleSLATable).calculateCheckSum();
                    }
                    else if (obj is OmegaRulePSTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRulePSTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleWMITable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleWMITable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleUnixTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleUnixTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleDownTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleDownTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleServiceTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleServiceTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleProcTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleProcTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRulePerfTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRulePerfTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleSSLCertTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleSSLCertTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleCommandTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleCommandTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleFileTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleFileTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleConnectTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleConnectTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleRegTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleRegTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRulePrinterTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRulePrinterTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleWUSTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleWUSTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleAS400StatusTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleAS400StatusTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleAS400PerfTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleAS400PerfTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleAS400TextTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleAS400TextTable).calculateCheckSum();
                    }
                    else if (obj is OmegaRuleAS400MsgQTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaRuleAS400MsgQTable).calculateCheckSum();
                    }
                    // Runs whichever subtype test matched, including the case where none did.
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleSLATable))
            {
                // The predicate is cast to the base-type expression, not to T. The caller must
                // therefore pass TBase = OmegaBaselineRuleTable, or pr2 is null and Where throws.
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // OfType narrows the base set to SLA rules in the query. Because IQueryable is
                // covariant, Where with a base-typed predicate returns
                // IQueryable<OmegaBaselineRuleTable>, so the list elements are statically the base
                // type even though each is an OmegaRuleSLATable.
                var arr = context.omegabaselinerules.OfType<OmegaRuleSLATable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    // The cast to T always succeeds, since OfType admitted only objects of this
                    // exact type or types derived from it.
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    // The explicit cast is needed because obj is statically the base rule type;
                    // without it the call would not resolve to the SLA rule's calculateCheckSum.
                    obj.record_header.md5_checksum = (obj as OmegaRuleSLATable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRulePSTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // Same OfType pattern, limited to PS rules. Base-type rows of other subtypes
                // matched by pr are not visited, since only this branch runs.
                var arr = context.omegabaselinerules.OfType<OmegaRulePSTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRulePSTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleWMITable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // WMI rules only. pr must still be written against OmegaBaselineRuleTable, e.g. r
                // => r.record_header != null, not against OmegaRuleWMITable.
                var arr = context.omegabaselinerules.OfType<OmegaRuleWMITable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleWMITable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleUnixTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // Unix rules only, using the same base-typed predicate rule as the SLA branch.
                var arr = context.omegabaselinerules.OfType<OmegaRuleUnixTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleUnixTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleDownTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // Down rules only. The subtype filter is applied by the query, so non-matching
                // rule types are never materialized.
                var arr = context.omegabaselinerules.OfType<OmegaRuleDownTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleDownTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleServiceTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // Service rules only; each match is edited, re-headed, re-checksummed and saved on
                // its own.
                var arr = context.omegabaselinerules.OfType<OmegaRuleServiceTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleServiceTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleProcTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // Proc rules only. The explicit cast below selects this subtype's
                // calculateCheckSum.
                var arr = context.omegabaselinerules.OfType<OmegaRuleProcTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleProcTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRulePerfTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // Perf rules only, using the same base-typed predicate and per-row save as the
                // other subtype branches.
                var arr = context.omegabaselinerules.OfType<OmegaRulePerfTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRulePerfTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleSSLCertTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // SSL certificate rules only.
                var arr = context.omegabaselinerules.OfType<OmegaRuleSSLCertTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleSSLCertTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleCommandTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // Command rules only. Three matches mean three func calls and three separate
                // SaveChanges.
                var arr = context.omegabaselinerules.OfType<OmegaRuleCommandTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleCommandTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleFileTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // File rules only.
                var arr = context.omegabaselinerules.OfType<OmegaRuleFileTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleFileTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleConnectTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // Connect rules only.
                var arr = context.omegabaselinerules.OfType<OmegaRuleConnectTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleConnectTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleRegTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // Registry rules only, named here by the Reg subtype.
                var arr = context.omegabaselinerules.OfType<OmegaRuleRegTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleRegTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRulePrinterTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // Printer rules only. This branch filters OmegaBaselineRuleTable and is distinct
                // from the printer network-scan branch, which filters OmegaNetworkScanTable.
                var arr = context.omegabaselinerules.OfType<OmegaRulePrinterTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRulePrinterTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleWUSTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // WUS rules only.
                var arr = context.omegabaselinerules.OfType<OmegaRuleWUSTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleWUSTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleAS400StatusTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // AS400 status rules only.
                var arr = context.omegabaselinerules.OfType<OmegaRuleAS400StatusTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleAS400StatusTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleAS400PerfTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // AS400 perf rules only.
                var arr = context.omegabaselinerules.OfType<OmegaRuleAS400PerfTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleAS400PerfTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleAS400TextTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // AS400 text rules only.
                var arr = context.omegabaselinerules.OfType<OmegaRuleAS400TextTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleAS400TextTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRuleAS400MsgQTable))
            {
                var pr2 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                // AS400 message-queue rules only; this is the last of the rule subtype branches.
                var arr = context.omegabaselinerules.OfType<OmegaRuleAS400MsgQTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaRuleAS400MsgQTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaNetworkScanTable))
            {
                var pr2 = pr as Expression<Func<OmegaNetworkScanTable, bool>>;
                // The base scan set returns scans of every subtype pr matches, statically typed as
                // OmegaNetworkScanTable.
                var arr = context.omeganetworkscans.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    // The checksum is picked by the first matching subtype test among seven. A
                    // scan matching none keeps its old md5_checksum but is still saved.
                    if (obj is OmegaNetworkScanADTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaNetworkScanADTable).calculateCheckSum();
                    }
                    else if (obj is OmegaNetworkScanClusterTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaNetworkScanClusterTable).calculateCheckSum();
                    }
                    else if (obj is OmegaNetworkScanPrinterTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaNetworkScanPrinterTable).calculateCheckSum();
                    }
                    else if (obj is OmegaNetworkScanIPTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaNetworkScanIPTable).calculateCheckSum();
                    }
                    else if (obj is OmegaNetworkScanSnmpTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaNetworkScanSnmpTable).calculateCheckSum();
                    }
                    else if (obj is OmegaNetworkScanVimTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaNetworkScanVimTable).calculateCheckSum();
                    }
                    else if (obj is OmegaNetworkScanAzureTable)
                    {
                        obj.record_header.md5_checksum = (obj as OmegaNetworkScanAzureTable).calculateCheckSum();
                    }
                    // Saves whichever checksum path was taken, including the case where none was.
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaNetworkScanADTable))
            {
                // As with rule subtypes, pr must be an Expression<Func<OmegaNetworkScanTable,
                // bool>>. OfType narrows the set to AD scans, and the elements stay statically
                // base-typed.
                var pr2 = pr as Expression<Func<OmegaNetworkScanTable, bool>>;
                var arr = context.omeganetworkscans.OfType<OmegaNetworkScanADTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    // The cast resolves the AD scan's own calculateCheckSum and always succeeds
                    // because of the OfType filter.
                    obj.record_header.md5_checksum = (obj as OmegaNetworkScanADTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaNetworkScanClusterTable))
            {
                var pr2 = pr as Expression<Func<OmegaNetworkScanTable, bool>>;
                // Cluster scans only, using the same base-typed predicate rule.
                var arr = context.omeganetworkscans.OfType<OmegaNetworkScanClusterTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaNetworkScanClusterTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaNetworkScanPrinterTable))
            {
                var pr2 = pr as Expression<Func<OmegaNetworkScanTable, bool>>;
                // Printer scans only.
                var arr = context.omeganetworkscans.OfType<OmegaNetworkScanPrinterTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaNetworkScanPrinterTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaNetworkScanIPTable))
            {
                var pr2 = pr as Expression<Func<OmegaNetworkScanTable, bool>>;
                // IP scans only.
                var arr = context.omeganetworkscans.OfType<OmegaNetworkScanIPTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaNetworkScanIPTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaNetworkScanSnmpTable))
            {
                var pr2 = pr as Expression<Func<OmegaNetworkScanTable, bool>>;
                // SNMP scans only.
                var arr = context.omeganetworkscans.OfType<OmegaNetworkScanSnmpTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaNetworkScanSnmpTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaNetworkScanVimTable))
            {
                var pr2 = pr as Expression<Func<OmegaNetworkScanTable, bool>>;
                // Vim scans only.
                var arr = context.omeganetworkscans.OfType<OmegaNetworkScanVimTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaNetworkScanVimTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaNetworkScanAzureTable))
            {
                var pr2 = pr as Expression<Func<OmegaNetworkScanTable, bool>>;
                // Azure scans only; this is the last of the network-scan subtype branches.
                var arr = context.omeganetworkscans.OfType<OmegaNetworkScanAzureTable>().Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = (obj as OmegaNetworkScanAzureTable).calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(BookmarkTable))
            {
                var pr2 = pr as Expression<Func<BookmarkTable, bool>>;
                // Bookmarks use the header-and-checksum pattern with no eager loading.
                var arr = context.bookmarks.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaReportTable))
            {
                var pr2 = pr as Expression<Func<OmegaReportTable, bool>>;
                // Params, nodes, perfs and columns are loaded with each report, so func can change
                // them and the following checksum is computed over the loaded report.
                var arr = context.omegareports.Include("omegareportparams").Include("omegareportnodes").Include("omegareportperfs").Include("omegareportcolumns").Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaRDLTable))
            {
                var pr2 = pr as Expression<Func<OmegaRDLTable, bool>>;
                // RDL rows use the header-and-checksum pattern.
                var arr = context.omegardls.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaEasyAutomatorTable))
            {
                var pr2 = pr as Expression<Func<OmegaEasyAutomatorTable, bool>>;
                // Easy automator rows use the header-and-checksum pattern.
                var arr = context.omegaeasyautomators.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaReportGroupTable))
            {
                var pr2 = pr as Expression<Func<OmegaReportGroupTable, bool>>;
                // omegareportgroupitems is loaded with each group, so items func edits are saved
                // by the same SaveChanges call.
                var arr = context.omegareportgroups.Include("omegareportgroupitems").Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(OmegaDaughterEventTable))
            {
                var pr2 = pr as Expression<Func<OmegaDaughterEventTable, bool>>;
                // Keywords are loaded with each daughter event, but no header or checksum work is
                // done here; only func's changes are saved.
                var arr = context.omegadaughterevents.Include("omegadaughtereventkeywords").Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(DeviceConfigurationTaskTable))
            {
                var pr2 = pr as Expression<Func<DeviceConfigurationTaskTable, bool>>;
                // deviceconfigurationexecjobs is loaded with each task; as in the watermark
                // branch, no checksum is recomputed after func.
                var arr = context.deviceconfigurationtasks.Include("deviceconfigurationexecjobs").Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(WindowsUpdateManagerTable))
            {
                var pr2 = pr as Expression<Func<WindowsUpdateManagerTable, bool>>;
                // Windows update manager rows use the header-and-checksum pattern.
                var arr = context.windowsupdatemanagers.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    obj.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    obj.record_header.md5_checksum = obj.calculateCheckSum();
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(PendingUpdateTable))
            {
                var pr2 = pr as Expression<Func<PendingUpdateTable, bool>>;
                // Pending updates are saved with only func's edits.
                var arr = context.pendingupdates.Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else if (typeof(T) == typeof(WorkflowAuditTable))
            {
                var pr2 = pr as Expression<Func<WorkflowAuditTable, bool>>;
                // workflowstepaudits is loaded with each workflow audit; each audit and any steps
                // func changed are saved per parent.
                var arr = context.workflowaudits.Include("workflowstepaudits").Where(pr2).ToList();
                foreach (var obj in arr)
                {
                    func(context, obj as T);
                    iRows += context.SaveChanges();
                }
                return iRows;
            }
            else
            {
                // Reached for any T with no branch above. It is thrown before any query runs, so
                // nothing is read or written.
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            }
        }

    }
}
