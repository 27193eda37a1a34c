/*
 * Duplicates an existing rule under a new name. The rule is looked up by its old name and a new
 * entity of the same concrete rule type is built. The source is passed to CopyOmegaRuleBaseTable,
 * the type-specific fields are assigned one by one, and the result is inserted through
 * PelvatraOmegaforOracle_COPIA.Add. Dispatch is a chain of runtime type tests, one per rule kind,
 * each ending by storing the insert count and the new entity's uuid. Child rows for service
 * entries, script parameters and query parameters are rebuilt as new objects. A missing rule, an
 * unhandled type or a non-positive insert count raises MyUserException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrareVel;
using BrireVia;
using RalriTor;
using TellaVo;
using WellaFen;
using WellaFen.Models;
using SolraNix;
using PelvatraOmegaforOracleMarshal;
using serviceTable = RalriTor.OmegaSDKRuleServiceTable;

namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Returns the uuid of the inserted copy and passes the source rule's uuid back through
        /// old_uuid. The context and the Add call each receive an audit user built from auditUser
        /// by a separate GetDbAuditUser call. The lookup and the insert both run inside this one
        /// context, which is disposed on return and on any exception.
        /// </summary>
        public Guid Copy(string old_name, string new_name, OmegaDbAuditUser auditUser, out Guid old_uuid)
        {
            // Holds Add's integer result. It is checked once, after whichever branch ran, and only
            // a value above zero counts as success.
            int result;
            // Read from the new entity after Add returns, so it holds whatever uuid the entity has
            // once Add has run.
            Guid new_uuid;
            using (var db = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // The runtime type of the returned rule, not its declared type, decides which
                // branch below builds the copy.
                var table = db.GetRuleByName(old_name);
                if (table == null)
                {
                    // old_name is formatted into the message. Nothing has been created, and
                    // old_uuid is never assigned on this path.
                    throw new MyUserException("Rule '{0}' does not exist", old_name);
                }
                // Set before type dispatch, so every successful return hands the caller the source
                // rule's uuid.
                old_uuid = table.uuid;
                // Branches are tested top to bottom and the first matching type wins; if a rule
                // type derived from one listed earlier, the earlier branch would handle it. The
                // service type is referred to through the serviceTable alias.
                if (table is serviceTable)
                {
                    // The copy starts with only its name set. It then receives the source through
                    // CopyOmegaRuleBaseTable, and the service fields are assigned afterwards.
                    serviceTable new_table = new serviceTable
                    {
                        name = new_name
                    };
                    // Every branch makes this call right after construction and before its own
                    // field assignments, with the looked-up source entity as argument.
                    new_table.CopyOmegaRuleBaseTable(table);
                    // The as cast cannot yield null here, because the is test above already
                    // matched the same type.
                    serviceTable old_table = table as serviceTable;
                    // Each service-state flag from stalled through pause_pending takes the
                    // source's value. A flag added to the type must also be added to this list, or
                    // the copy keeps the value the new object was created with.
                    new_table.stalled = old_table.stalled;
                    new_table.installed = old_table.installed;
                    new_table.not_installed = old_table.not_installed;
                    new_table.running = old_table.running;
                    new_table.stopped = old_table.stopped;
                    new_table.paused = old_table.paused;
                    new_table.start_pending = old_table.start_pending;
                    new_table.stop_pending = old_table.stop_pending;
                    new_table.continue_pending = old_table.continue_pending;
                    new_table.pause_pending = old_table.pause_pending;
                    // method, action and the fire, fina and ignore_disabled options are the
                    // remaining service settings carried across; the child entries follow.
                    new_table.method = old_table.method;
                    new_table.action = old_table.action;
                    new_table.fire_even_corrected = old_table.fire_even_corrected;
                    new_table.fire_individual = old_table.fire_individual;
                    new_table.fina = old_table.fina;
                    new_table.ignore_disabled = old_table.ignore_disabled;
                    // When the source has no child list, omegasdkruleoneservices on the copy is
                    // left as it was after construction; an empty source list yields an empty new
                    // list.
                    if (old_table.omegasdkruleoneservices != null)
                    {
                        // A new list is created so the copy never shares the source's collection
                        // object.
                        new_table.omegasdkruleoneservices = new List<OmegaSDKRuleOneServiceTable>();
                        // Entries are added in display_name order, so the copy's list order can
                        // differ from the order in which the source enumerates them.
                        foreach (var item in old_table.omegasdkruleoneservices.OrderBy(m=>m.display_name).ToList())
                        {
                            // Each entry is a new object carrying display_name, service_name,
                            // use_regexp and use_macro. Any other member of the entry keeps its
                            // default value, and no source entry object is attached to the copy.
                            new_table.omegasdkruleoneservices.Add(
                                new OmegaSDKRuleOneServiceTable
                                {
                                    display_name = item.display_name,
                                    service_name = item.service_name,
                                    use_regexp = item.use_regexp,
                                    use_macro = item.use_macro,
                                }
                            );
                        }
                    }
                    // Add receives the open context, the new entity and a freshly built audit
                    // user. Its result goes into result, which is checked after the branch chain.
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    // Captured inside the branch so the final return can hand it back once result
                    // has been checked.
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRulePSTable)
                {
                    // Script rule: the timeout, the broken_if_timeout flag and the script text
                    // carry over, followed by the parameters below.
                    OmegaSDKRulePSTable new_table = new OmegaSDKRulePSTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRulePSTable;
                    new_table.timeout = old_table.timeout;
                    new_table.broken_if_timeout = old_table.broken_if_timeout;
                    new_table.script = old_table.script;
                    // A null parameter list on the source leaves the copy's list untouched.
                    // Otherwise parameters are copied in the source's enumeration order, with no
                    // sorting as in the service branch.
                    if (old_table.omegasdkrulepsparams != null)
                    {
                        new_table.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
                        foreach(OmegaSDKRulePSParamTable item in old_table.omegasdkrulepsparams) {
                            // A new parameter object with name, value and type gives the copy its
                            // own rows instead of the source's objects.
                            OmegaSDKRulePSParamTable elem = new OmegaSDKRulePSParamTable();
                            elem.name = item.name;
                            elem.value = item.value;
                            elem.type = item.type;
                            new_table.omegasdkrulepsparams.Add(elem);
                        }
                    }
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleDataFileTable)
                {
                    // Data-file rule: the low, medium and critical values plus the two BreakRule
                    // flags make up all of the type-specific state copied here.
                    OmegaSDKRuleDataFileTable new_table = new OmegaSDKRuleDataFileTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleDataFileTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleDataFileSizeByFileNameTable)
                {
                    // Size by file name adds DataFileName and the exclude, skip-offline and
                    // aggregate flags to the low, medium and critical values and the BreakRule
                    // flags.
                    OmegaSDKRuleDataFileSizeByFileNameTable new_table = new OmegaSDKRuleDataFileSizeByFileNameTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleDataFileSizeByFileNameTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.DataFileName = old_table.DataFileName;
                    new_table.ExcludeSpecified = old_table.ExcludeSpecified;
                    new_table.SkipOfflineTablespaces = old_table.SkipOfflineTablespaces;
                    new_table.AggregateByTablespace = old_table.AggregateByTablespace;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleDataFileSizeByTablespaceTable)
                {
                    // Same shape as the previous branch, with TableSpaceName in place of
                    // DataFileName; AggregateByTablespace is carried over here as well.
                    OmegaSDKRuleDataFileSizeByTablespaceTable new_table = new OmegaSDKRuleDataFileSizeByTablespaceTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleDataFileSizeByTablespaceTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.TableSpaceName = old_table.TableSpaceName;
                    new_table.ExcludeSpecified = old_table.ExcludeSpecified;
                    new_table.SkipOfflineTablespaces = old_table.SkipOfflineTablespaces;
                    new_table.AggregateByTablespace = old_table.AggregateByTablespace;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable)
                {
                    // Temporary-tablespace size: TempTablespaceName, ExcludeSpecified and
                    // SkipOfflineTablespaces carry over, but this branch copies no aggregate flag.
                    OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable new_table = new OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.TempTablespaceName = old_table.TempTablespaceName;
                    new_table.ExcludeSpecified = old_table.ExcludeSpecified;
                    new_table.SkipOfflineTablespaces = old_table.SkipOfflineTablespaces;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleDataFileFreeSpaceTable)
                {
                    // Data-file free space copies only the three level values and the two
                    // BreakRule flags.
                    OmegaSDKRuleDataFileFreeSpaceTable new_table = new OmegaSDKRuleDataFileFreeSpaceTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleDataFileFreeSpaceTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable)
                {
                    // Copies the same name and selection fields as the temporary-tablespace size
                    // branch, here for the free-percentage-by-tablespace type.
                    OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable new_table = new OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.TempTablespaceName = old_table.TempTablespaceName;
                    new_table.ExcludeSpecified = old_table.ExcludeSpecified;
                    new_table.SkipOfflineTablespaces = old_table.SkipOfflineTablespaces;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleTablespaceExtentsPercentageTable)
                {
                    // Extents percentage: only the level values and the BreakRule flags are
                    // copied.
                    OmegaSDKRuleTablespaceExtentsPercentageTable new_table = new OmegaSDKRuleTablespaceExtentsPercentageTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleTablespaceExtentsPercentageTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleTemporaryTablespaceTable)
                {
                    // Tested after the longer-named temporary-tablespace types. These are separate
                    // classes, so the order matters only if one derives from another.
                    OmegaSDKRuleTemporaryTablespaceTable new_table = new OmegaSDKRuleTemporaryTablespaceTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleTemporaryTablespaceTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable)
                {
                    // Temporary-tablespace free-space percentage copies only the level values and
                    // the BreakRule flags; unlike the by-tablespace variant above, it takes no
                    // tablespace name.
                    OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable new_table = new OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleUndoTablespaceTable)
                {
                    // Undo tablespace rule: the level values and the BreakRule flags, with no
                    // tablespace name.
                    OmegaSDKRuleUndoTablespaceTable new_table = new OmegaSDKRuleUndoTablespaceTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleUndoTablespaceTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleUndoTablespaceSizeByTablespaceTable)
                {
                    // Undo size by tablespace adds UndoTablespaceName and three flags. One of
                    // them, SkipExpiredTablespaces, is copied only in the two undo by-tablespace
                    // branches.
                    OmegaSDKRuleUndoTablespaceSizeByTablespaceTable new_table = new OmegaSDKRuleUndoTablespaceSizeByTablespaceTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleUndoTablespaceSizeByTablespaceTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.UndoTablespaceName = old_table.UndoTablespaceName;
                    new_table.SkipExpiredTablespaces = old_table.SkipExpiredTablespaces;
                    new_table.SkipOfflineTablespaces = old_table.SkipOfflineTablespaces;
                    new_table.ExcludeSpecified = old_table.ExcludeSpecified;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleUndoTablespaceFreePCTTable)
                {
                    // Undo free percentage copies no tablespace name, unlike the by-tablespace
                    // variant in the next branch.
                    OmegaSDKRuleUndoTablespaceFreePCTTable new_table = new OmegaSDKRuleUndoTablespaceFreePCTTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleUndoTablespaceFreePCTTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable)
                {
                    // Copies the same name and flag set as the undo size-by-tablespace branch:
                    // UndoTablespaceName, SkipExpiredTablespaces, SkipOfflineTablespaces and
                    // ExcludeSpecified.
                    OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable new_table = new OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.UndoTablespaceName = old_table.UndoTablespaceName;
                    new_table.SkipExpiredTablespaces = old_table.SkipExpiredTablespaces;
                    new_table.SkipOfflineTablespaces = old_table.SkipOfflineTablespaces;
                    new_table.ExcludeSpecified = old_table.ExcludeSpecified;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleTablespaceOfflineTable)
                {
                    // Offline tablespace rule: no low, medium or critical values are copied, only
                    // the two BreakRule flags.
                    OmegaSDKRuleTablespaceOfflineTable new_table = new OmegaSDKRuleTablespaceOfflineTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleTablespaceOfflineTable;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleTableLogFileSizeTable)
                {
                    // Log file size copies the three level values and the BreakRule flags, like
                    // most measurement kinds.
                    OmegaSDKRuleTableLogFileSizeTable new_table = new OmegaSDKRuleTableLogFileSizeTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleTableLogFileSizeTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRulePartitionTableFreeSpaceTable)
                {
                    // Partition table free space: level values and BreakRule flags only.
                    OmegaSDKRulePartitionTableFreeSpaceTable new_table = new OmegaSDKRulePartitionTableFreeSpaceTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRulePartitionTableFreeSpaceTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleOracleQueryTable)
                {
                    // Query rule carries the statement text, SQLTimeout, the check, comparison,
                    // execute and perf-column settings, and RuleCondition. It also takes the
                    // result display and save options and the Object, Counter and Instance values,
                    // then the bound parameters below.
                    OmegaSDKRuleOracleQueryTable new_table = new OmegaSDKRuleOracleQueryTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleOracleQueryTable;
                    new_table.StatementToExecute = old_table.StatementToExecute;
                    new_table.SQLTimeout = old_table.SQLTimeout;
                    new_table.CheckOption = old_table.CheckOption;
                    new_table.ComparisonColumn = old_table.ComparisonColumn;
                    new_table.ExecuteOption = old_table.ExecuteOption;
                    new_table.PerfColumn = old_table.PerfColumn;
                    new_table.RuleCondition = old_table.RuleCondition;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    new_table.IncludeCompleteQueryResult = old_table.IncludeCompleteQueryResult;
                    new_table.SaveFirstRow = old_table.SaveFirstRow;
                    new_table.SavePerfData = old_table.SavePerfData;
                    new_table.ShowQueryInResult = old_table.ShowQueryInResult;
                    new_table.ShowResultInTabularFormat = old_table.ShowResultInTabularFormat;
                    new_table.Object = old_table.Object;
                    new_table.Counter = old_table.Counter;
                    new_table.Instance = old_table.Instance;
                    // As with the other child lists, a null source list leaves the copy's
                    // parameter list untouched.
                    if (old_table.omegasdkrulequeryparams != null)
                    {
                        new_table.omegasdkrulequeryparams = new List<OmegaSDKRuleQueryParamTable>();
                        // ToList snapshots the source parameters in their order. Each copy also
                        // carries direction, which the script parameters above do not have.
                        foreach (OmegaSDKRuleQueryParamTable item in old_table.omegasdkrulequeryparams.ToList())
                        {
                            OmegaSDKRuleQueryParamTable elem = new OmegaSDKRuleQueryParamTable();
                            elem.name = item.name;
                            elem.type = item.type;
                            elem.value = item.value;
                            elem.direction = item.direction;
                            new_table.omegasdkrulequeryparams.Add(elem);
                        }
                    }
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleParseCPUUsageTable)
                {
                    // From here the CPU, memory and cache kinds share one shape: the three level
                    // values, then the two BreakRule flags.
                    OmegaSDKRuleParseCPUUsageTable new_table = new OmegaSDKRuleParseCPUUsageTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleParseCPUUsageTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleExcessiveCPUUsageTable)
                {
                    // Excessive CPU usage: same five fields as the parse-CPU branch.
                    OmegaSDKRuleExcessiveCPUUsageTable new_table = new OmegaSDKRuleExcessiveCPUUsageTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleExcessiveCPUUsageTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleRecursiveCPUUsageTable)
                {
                    // Recursive CPU usage: same five fields.
                    OmegaSDKRuleRecursiveCPUUsageTable new_table = new OmegaSDKRuleRecursiveCPUUsageTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleRecursiveCPUUsageTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleMemoryUsageTable)
                {
                    // Memory usage: level values and BreakRule flags.
                    OmegaSDKRuleMemoryUsageTable new_table = new OmegaSDKRuleMemoryUsageTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleMemoryUsageTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleBufferNowaitRatioTable)
                {
                    // Buffer no-wait ratio: the same level-and-flag copy as the CPU kinds.
                    OmegaSDKRuleBufferNowaitRatioTable new_table = new OmegaSDKRuleBufferNowaitRatioTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleBufferNowaitRatioTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleRedoNowaitRatioTable)
                {
                    // Redo no-wait ratio: same copy as the buffer no-wait branch.
                    OmegaSDKRuleRedoNowaitRatioTable new_table = new OmegaSDKRuleRedoNowaitRatioTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleRedoNowaitRatioTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleSoftParseRatioTable)
                {
                    // Soft parse ratio: level values and BreakRule flags.
                    OmegaSDKRuleSoftParseRatioTable new_table = new OmegaSDKRuleSoftParseRatioTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleSoftParseRatioTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRulePhysicalReadsTable)
                {
                    // Physical reads: level values and BreakRule flags.
                    OmegaSDKRulePhysicalReadsTable new_table = new OmegaSDKRulePhysicalReadsTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRulePhysicalReadsTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleBusyServerTable)
                {
                    // Busy server: level values and BreakRule flags.
                    OmegaSDKRuleBusyServerTable new_table = new OmegaSDKRuleBusyServerTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleBusyServerTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleAvailableProcessPercentageTable)
                {
                    // Available process percentage: level values and BreakRule flags.
                    OmegaSDKRuleAvailableProcessPercentageTable new_table = new OmegaSDKRuleAvailableProcessPercentageTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleAvailableProcessPercentageTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleExcessiveExecutionTimeTable)
                {
                    // Excessive execution time: level values and BreakRule flags.
                    OmegaSDKRuleExcessiveExecutionTimeTable new_table = new OmegaSDKRuleExcessiveExecutionTimeTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleExcessiveExecutionTimeTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleExcessiveQueryParseTimeTable)
                {
                    // Excessive query parse time: same five fields as the execution-time branch.
                    OmegaSDKRuleExcessiveQueryParseTimeTable new_table = new OmegaSDKRuleExcessiveQueryParseTimeTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleExcessiveQueryParseTimeTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleBufferCacheUsageTable)
                {
                    // Buffer cache usage opens the three cache kinds, each copying the level
                    // values and BreakRule flags.
                    OmegaSDKRuleBufferCacheUsageTable new_table = new OmegaSDKRuleBufferCacheUsageTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleBufferCacheUsageTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleLibraryCacheUsageTable)
                {
                    // Library cache usage: same copy as the buffer cache branch.
                    OmegaSDKRuleLibraryCacheUsageTable new_table = new OmegaSDKRuleLibraryCacheUsageTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleLibraryCacheUsageTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleDictionaryCacheUsageTable)
                {
                    // Dictionary cache usage: same copy as the other two cache branches.
                    OmegaSDKRuleDictionaryCacheUsageTable new_table = new OmegaSDKRuleDictionaryCacheUsageTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleDictionaryCacheUsageTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleLongSessionUsageTable)
                {
                    // Long session usage: level values and BreakRule flags.
                    OmegaSDKRuleLongSessionUsageTable new_table = new OmegaSDKRuleLongSessionUsageTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleLongSessionUsageTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleSessionCountTable)
                {
                    // Session count: level values and BreakRule flags.
                    OmegaSDKRuleSessionCountTable new_table = new OmegaSDKRuleSessionCountTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleSessionCountTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleSystemGlobalAreaDBBufferTable)
                {
                    // The three global-area kinds that start here each copy the level values and
                    // BreakRule flags.
                    OmegaSDKRuleSystemGlobalAreaDBBufferTable new_table = new OmegaSDKRuleSystemGlobalAreaDBBufferTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleSystemGlobalAreaDBBufferTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleSystemGlobalAreaRedoBufferTable)
                {
                    // Redo buffer variant of the global-area rule; same fields as the DB buffer
                    // branch.
                    OmegaSDKRuleSystemGlobalAreaRedoBufferTable new_table = new OmegaSDKRuleSystemGlobalAreaRedoBufferTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleSystemGlobalAreaRedoBufferTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleSystemGlobalAreaVariableTable)
                {
                    // Variable-area variant of the global-area rule; same fields again.
                    OmegaSDKRuleSystemGlobalAreaVariableTable new_table = new OmegaSDKRuleSystemGlobalAreaVariableTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleSystemGlobalAreaVariableTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleParallelProcessingTable)
                {
                    // First of a run of flag-only kinds: for parallel processing, bad file count,
                    // database mode, logon trigger status, object name and backup crashed, only
                    // the two BreakRule flags are copied after the base copy.
                    OmegaSDKRuleParallelProcessingTable new_table = new OmegaSDKRuleParallelProcessingTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleParallelProcessingTable;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleBadFileCountTable)
                {
                    // Bad file count: flag-only copy.
                    OmegaSDKRuleBadFileCountTable new_table = new OmegaSDKRuleBadFileCountTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleBadFileCountTable;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleDatabaseModeTable)
                {
                    // Database mode: flag-only copy.
                    OmegaSDKRuleDatabaseModeTable new_table = new OmegaSDKRuleDatabaseModeTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleDatabaseModeTable;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleLogonTriggerStatusTable)
                {
                    // Logon trigger status: flag-only copy.
                    OmegaSDKRuleLogonTriggerStatusTable new_table = new OmegaSDKRuleLogonTriggerStatusTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleLogonTriggerStatusTable;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleObjectNameTable)
                {
                    // Object name: flag-only copy, with no object name field assigned in this
                    // branch.
                    OmegaSDKRuleObjectNameTable new_table = new OmegaSDKRuleObjectNameTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleObjectNameTable;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleBackupCrashedTable)
                {
                    // Backup crashed: flag-only copy, ending the run that began with parallel
                    // processing.
                    OmegaSDKRuleBackupCrashedTable new_table = new OmegaSDKRuleBackupCrashedTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleBackupCrashedTable;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleOwnerCountTable)
                {
                    // Owner count goes back to copying the low, medium and critical values along
                    // with the flags.
                    OmegaSDKRuleOwnerCountTable new_table = new OmegaSDKRuleOwnerCountTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleOwnerCountTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleBackupPendingTable)
                {
                    // Backup pending copies level values, unlike backup crashed, which copies only
                    // flags.
                    OmegaSDKRuleBackupPendingTable new_table = new OmegaSDKRuleBackupPendingTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleBackupPendingTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleTableCountTable)
                {
                    // Table count: level values and BreakRule flags.
                    OmegaSDKRuleTableCountTable new_table = new OmegaSDKRuleTableCountTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleTableCountTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleProcessCountTable)
                {
                    // Process count: level values and BreakRule flags.
                    OmegaSDKRuleProcessCountTable new_table = new OmegaSDKRuleProcessCountTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleProcessCountTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleDatafileOfflineTable)
                {
                    // Offline datafile rule: datafile_name, spelt in lower case with an underscore
                    // unlike the other name fields, is its one extra setting besides the flags; no
                    // level values are copied.
                    OmegaSDKRuleDatafileOfflineTable new_table = new OmegaSDKRuleDatafileOfflineTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleDatafileOfflineTable;
                    new_table.datafile_name = old_table.datafile_name;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleSortToDiskRatioTable)
                {
                    // Sort-to-disk ratio: level values and BreakRule flags.
                    OmegaSDKRuleSortToDiskRatioTable new_table = new OmegaSDKRuleSortToDiskRatioTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleSortToDiskRatioTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleControlFileCountTable)
                {
                    // Control file count: flag-only copy.
                    OmegaSDKRuleControlFileCountTable new_table = new OmegaSDKRuleControlFileCountTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleControlFileCountTable;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleActivityTable)
                {
                    // Activity: flag-only copy.
                    OmegaSDKRuleActivityTable new_table = new OmegaSDKRuleActivityTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleActivityTable;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleBlockedSessionTable)
                {
                    // Blocked session: flag-only copy.
                    OmegaSDKRuleBlockedSessionTable new_table = new OmegaSDKRuleBlockedSessionTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleBlockedSessionTable;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleLongestBlockedSessionTable)
                {
                    // Longest blocked session copies the level values, although the
                    // blocked-session branch before it copies only flags.
                    OmegaSDKRuleLongestBlockedSessionTable new_table = new OmegaSDKRuleLongestBlockedSessionTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleLongestBlockedSessionTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleSequenceTable)
                {
                    // Sequence: level values and BreakRule flags.
                    OmegaSDKRuleSequenceTable new_table = new OmegaSDKRuleSequenceTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleSequenceTable;
                    new_table.low = old_table.low;
                    new_table.medium = old_table.medium;
                    new_table.critical = old_table.critical;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else if (table is OmegaSDKRuleOracleLogonTable)
                {
                    // Last handled kind; Oracle logon copies only the two BreakRule flags.
                    OmegaSDKRuleOracleLogonTable new_table = new OmegaSDKRuleOracleLogonTable
                    {
                        name = new_name
                    };
                    new_table.CopyOmegaRuleBaseTable(table);
                    var old_table = table as OmegaSDKRuleOracleLogonTable;
                    new_table.BreakRuleWhenOracleNotAvailable = old_table.BreakRuleWhenOracleNotAvailable;
                    new_table.BreakRuleWhenAnyErrorOccured = old_table.BreakRuleWhenAnyErrorOccured;
                    result = PelvatraOmegaforOracle_COPIA.Add(db, new_table, GetDbAuditUser(auditUser));
                    new_uuid = new_table.uuid;
                }
                else
                {
                    // Any rule type without a branch ends here before anything is inserted; a new
                    // rule kind needs its own branch above before it can be copied.
                    throw new MyUserException("Not implemented");
                }
                // Checked after whichever branch ran: zero or a negative count raises the error,
                // and the exception leaves through the using block, which disposes the context.
                if (result <= 0) throw new MyUserException("Failed to insert record");
                // Reached only when a branch ran and Add reported at least one record.
                return new_uuid;
            }
        }
    }
}
