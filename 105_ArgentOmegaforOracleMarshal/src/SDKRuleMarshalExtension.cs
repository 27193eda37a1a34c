/*
 * Converts stored rule records into rule objects, and loads a stored rule by name when its
 * concrete record type is known only at run time. TranslateDbObject tests the runtime type of an
 * OmegaSDKRuleTable against a fixed chain of table types. For the first match it builds the paired
 * rule object, runs the shared AssignOmegaRuleBaseData step, copies that type's own fields and
 * sets the node types it supports. GetRuleByName reads the stored discriminator for a name with
 * raw SQL, DetermineRuleType turns that text into a table type by scanning two assemblies, and a
 * reflected call to the generic InternalGetRuleByNameAndType then loads the entity as that type.
 * GetRuleByName returns an OmegaSDKRuleTable, which is what TranslateDbObject accepts, so the two
 * can be chained; no state is kept between calls.
 */
using TellaVo;
using RalriTor;
using WellaFen.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using JalreTec;
using WellaFen;

namespace PelvatraOmegaforOracleMarshal
{
    /// <summary>
    /// Static class of extension methods, so callers write rule.TranslateDbObject() and
    /// context.GetRuleByName(name). Its two private helpers are reached only from GetRuleByName,
    /// and InternalGetRuleByNameAndType only through reflection.
    /// </summary>
    public static class SDKRuleMarshalExtension
    {
        /// <summary>
        /// Returns null for a null rule; otherwise returns a new rule object chosen by the first
        /// is-test that the rule's runtime type passes. Because is also matches subclasses and the
        /// tests run top to bottom, a table type derived from one tested earlier would be taken by
        /// the earlier branch and lose its own fields. Each branch sets only the fields it names,
        /// so a field added to a table type stays unmapped until its branch copies it. A type with
        /// no branch ends at the exception at the bottom.
        /// </summary>
        public static OmegaRuleBase TranslateDbObject(this OmegaSDKRuleTable rule)
        {
            // A null input gives a null result rather than an exception, so the result of a lookup
            // that found nothing, such as GetRuleByName for an unknown name, can be passed
            // straight through.
            if (rule == null)
            {
                return null;
            }

            //sdk rule service
            if (rule is OmegaSDKRuleServiceTable)
            {
                // This branch and the PowerShell one below are the only two that build a baseline
                // rule type instead of an OmegaSDKRule type, and the only two that set product and
                // offer cluster nodes.
                OmegaBaselineRuleService result = new OmegaBaselineRuleService();
                // Shared step that every branch runs on its fresh result before setting any
                // type-specific field. If it writes a field that the branch also writes
                // afterwards, the branch's value wins.
                result.AssignOmegaRuleBaseData(rule);
                // The is-test above guarantees that this as-cast gives a non-null src, so the
                // reads below cannot fail on a null from the cast itself.
                var src = rule as OmegaSDKRuleServiceTable;
                // The service state flags from stalled through pause_pending are copied one by one
                // with no check on how they combine, so the selection is passed on exactly as
                // stored.
                result.stalled = src.stalled;
                result.installed = src.installed;
                result.not_installed = src.not_installed;
                result.running = src.running;
                result.stopped = src.stopped;
                result.paused = src.paused;
                result.start_pending = src.start_pending;
                result.stop_pending = src.stop_pending;
                result.continue_pending = src.continue_pending;
                result.pause_pending = src.pause_pending;
                // method and action are copied as stored values with no mapping or default, so a
                // missing or unusual value reaches the rule unchanged.
                result.method = src.method;
                result.action = src.action;
                // The firing and ignore options are copied as stored; how they affect evaluation
                // is decided by whatever consumes the rule, not here.
                result.fire_even_corrected = src.fire_even_corrected;
                result.fire_individual = src.fire_individual;
                result.fina = src.fina;
                result.ignore_disabled = src.ignore_disabled;
                // A null child collection leaves omegaruleoneservices as the new object already
                // had it, which need not be an empty list. An empty collection instead produces an
                // empty list.
                if (src.omegasdkruleoneservices != null)
                {
                    result.omegaruleoneservices = new List<OmegaRuleOneService>();
                    // Sorts the services by display_name with the default string comparer, so
                    // output order does not depend on storage order. OrderBy is stable, so equal
                    // names keep their stored order, and null names come first. ToList takes a
                    // snapshot before the loop runs.
                    foreach (var item in src.omegasdkruleoneservices.OrderBy(m => m.display_name).ToList())
                    {
                        // Each child becomes a new OmegaRuleOneService with four copied fields, so
                        // the result's list holds fresh objects rather than the stored child
                        // entities, and changing them does not touch the source rows.
                        result.omegaruleoneservices.Add(new OmegaRuleOneService()
                        {
                            display_name = item.display_name,
                            service_name = item.service_name,
                            use_regexp = item.use_regexp,
                            use_macro = item.use_macro
                        });
                    }
                }
                // product is set only here and in the PowerShell branch. Every Oracle branch below
                // leaves it as the constructor or AssignOmegaRuleBaseData left it.
                result.product = Marshal.GetProductName();
                // Service rules list windows and cluster node, while every Oracle branch lists
                // windows and unix. A new list is made on each call, so a caller that edits it
                // affects only this result.
                result.supported_node_types = new List<string>() { "windows", "cluster node" };
                return result;
            }

            //sdk rule powerssehll
            if (rule is OmegaSDKRulePSTable)
            {
                // PowerShell branch: same outline as the service branch, with a script and its
                // options plus a sorted parameter list.
                OmegaBaselineRulePS result = new OmegaBaselineRulePS();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRulePSTable;
                // timeout and broken_if_timeout are copied together as stored, with no default put
                // in for zero or for a missing value.
                result.timeout = src.timeout;
                result.broken_if_timeout = src.broken_if_timeout;
                // The script body and title are copied verbatim; hide_script is only carried along
                // as a flag and does not change what is copied into script.
                result.script = src.script;
                result.title = src.title;
                result.hide_script = src.hide_script;
                // As with services, a null parameter collection leaves parameters untouched, while
                // an empty one produces an empty list.
                if (src.omegasdkrulepsparams != null)
                {
                    result.parameters = new List<OmegaRulePSParam>();
                    // Parameters are sorted by name, so anything that reads them by position sees
                    // alphabetical order. For example, parameters stored as "b" then "a" come out
                    // as "a", "b".
                    foreach (var item in src.omegasdkrulepsparams.OrderBy(m => m.name).ToList())
                    {
                        // name, value and type are copied into a fresh OmegaRulePSParam each; type
                        // is not interpreted or checked against value here.
                        result.parameters.Add(new OmegaRulePSParam()
                        {
                            name = item.name,
                            value = item.value,
                            type = item.type
                        });
                    }
                }
                // Same product and node-type settings as the service branch: product from
                // Marshal.GetProductName() and a new windows / cluster node list.
                result.product = Marshal.GetProductName();
                result.supported_node_types = new List<string>() { "windows", "cluster node" };
                return result;
            }

            //rule oracle Data File
            if (rule is OmegaSDKRuleDataFileTable)
            {
                // Oracle threshold rules follow one outline: run the shared step, copy low, medium
                // and critical, copy the two BreakRuleWhen flags, then set windows and unix.
                OmegaSDKRuleDataFile result = new OmegaSDKRuleDataFile();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleDataFileTable;
                // The three thresholds are copied without checking their order, so a stored low
                // above critical reaches the rule unchanged.
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                // Every Oracle branch copies these two flags, including the branches that carry no
                // thresholds at all.
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                // Oracle rules list windows and unix and never cluster node, the reverse of the
                // second entry in the service and PowerShell branches.
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            //rule oracle Data File Size by File Name
              if (rule is OmegaSDKRuleDataFileSizeByFileNameTable)
            {
                // Data file size by file name adds a file-name filter, with its exclude,
                // skip-offline and aggregate switches, to the threshold outline.
                OmegaSDKRuleDataFileSizeByFileName result = new OmegaSDKRuleDataFileSizeByFileName();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleDataFileSizeByFileNameTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                // DataFileName is copied as stored text. Any effect ExcludeSpecified has on how it
                // is matched is left to whatever consumes the rule.
                result.DataFileName = src.DataFileName;
                result.ExcludeSpecified = src.ExcludeSpecified;
                result.SkipOfflineTablespaces = src.SkipOfflineTablespaces;
                // AggregateByTablespace is copied here and in the by-tablespace branch below, but
                // in none of the temporary or undo tablespace branches.
                result.AggregateByTablespace = src.AggregateByTablespace;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            //rule oracle Data File Size by Tablespace
            if (rule is OmegaSDKRuleDataFileSizeByTablespaceTable)
            {
                // Same field set as the file-name branch, with TableSpaceName in place of
                // DataFileName, mapped into a separate result type.
                OmegaSDKRuleDataFileSizeByTablespace result = new OmegaSDKRuleDataFileSizeByTablespace();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleDataFileSizeByTablespaceTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                // TableSpaceName is copied as stored, alongside the same ExcludeSpecified and
                // SkipOfflineTablespaces switches as the file-name branch.
                result.TableSpaceName = src.TableSpaceName;
                result.ExcludeSpecified = src.ExcludeSpecified;
                result.SkipOfflineTablespaces = src.SkipOfflineTablespaces;
                result.AggregateByTablespace = src.AggregateByTablespace;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            //rule oracle Temporary Tablespace Size by Tablespace
            if (rule is OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable)
            {
                // Temporary tablespace size by tablespace has the name filter and skip-offline
                // switch, but no AggregateByTablespace.
                OmegaSDKRuleTemporaryTablespaceSizeByTablespace result = new OmegaSDKRuleTemporaryTablespaceSizeByTablespace();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                // TempTablespaceName is the filter for this type; it is copied as stored together
                // with ExcludeSpecified.
                result.TempTablespaceName = src.TempTablespaceName;
                result.ExcludeSpecified = src.ExcludeSpecified;
                result.SkipOfflineTablespaces = src.SkipOfflineTablespaces;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

                //rule oracle Data File Free Space
            if (rule is OmegaSDKRuleDataFileFreeSpaceTable)
            {
                // Data file free space carries only the thresholds and the two flags, with no name
                // filter.
                OmegaSDKRuleDataFileFreeSpace result = new OmegaSDKRuleDataFileFreeSpace();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleDataFileFreeSpaceTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }
                
                

            //rule oracle Temporary Tablespace Free % by Tablespace
            if (rule is OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable)
            {
                // Same fields as the temporary tablespace size-by-tablespace branch, mapped into
                // the free-percentage result type.
                OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpace result = new OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpace();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.TempTablespaceName = src.TempTablespaceName;
                result.ExcludeSpecified = src.ExcludeSpecified;
                result.SkipOfflineTablespaces = src.SkipOfflineTablespaces;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            //rule Tablespace Extent % 
            if (rule is OmegaSDKRuleTablespaceExtentsPercentageTable)
            {
                // Tablespace extents percentage follows the plain threshold outline with no
                // filters.
                OmegaSDKRuleTablespaceExtentsPercentage result = new OmegaSDKRuleTablespaceExtentsPercentage();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleTablespaceExtentsPercentageTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //Temporary Tablespace Size
            if (rule is OmegaSDKRuleTemporaryTablespaceTable)
            {
                // The plain temporary tablespace type is tested after its by-tablespace
                // counterparts. That order only matters if one of them derives from another.
                OmegaSDKRuleTemporaryTablespace result = new OmegaSDKRuleTemporaryTablespace();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleTemporaryTablespaceTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            //rule oracle Temporary Tablespace Free Space in %
            if (rule is OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable)
            {
                // Temporary tablespace free-space percentage carries only thresholds and flags,
                // unlike the by-tablespace percentage branch above, which also has a name filter.
                OmegaSDKRuleTemporaryTablespaceFreeSpacePCT result = new OmegaSDKRuleTemporaryTablespaceFreeSpacePCT();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;

                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule oracle Undo Tablespace
            if (rule is OmegaSDKRuleUndoTablespaceTable)
            {
                // Undo tablespace follows the plain threshold outline.
                OmegaSDKRuleUndoTablespace result = new OmegaSDKRuleUndoTablespace();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleUndoTablespaceTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //Undo Tablespace Size in Bytes
            if (rule is OmegaSDKRuleUndoTablespaceSizeByTablespaceTable)
            {
                // Undo size by tablespace adds SkipExpiredTablespaces, which only the undo
                // by-tablespace branches copy, to the usual name filter and switches.
                OmegaSDKRuleUndoTablespaceSizeByTablespace result = new OmegaSDKRuleUndoTablespaceSizeByTablespace();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleUndoTablespaceSizeByTablespaceTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.UndoTablespaceName = src.UndoTablespaceName;
                // SkipExpiredTablespaces and SkipOfflineTablespaces are independent flags, copied
                // side by side with no check on how they combine.
                result.SkipExpiredTablespaces = src.SkipExpiredTablespaces;
                result.SkipOfflineTablespaces = src.SkipOfflineTablespaces;
                result.ExcludeSpecified = src.ExcludeSpecified;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            //Undo Tablespace Free % 
            if (rule is OmegaSDKRuleUndoTablespaceFreePCTTable)
            {
                // Undo free percentage carries only thresholds and flags.
                OmegaSDKRuleUndoTablespaceFreePCT result = new OmegaSDKRuleUndoTablespaceFreePCT();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleUndoTablespaceFreePCTTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule Undo Tablespace Free % by Tablespace
            if (rule is OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable)
            {
                // Same field set as the undo size-by-tablespace branch, mapped into the undo
                // free-percentage-by-tablespace result type.
                OmegaSDKRuleUndoTablespaceFreePCTByTablespace result = new OmegaSDKRuleUndoTablespaceFreePCTByTablespace();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.UndoTablespaceName = src.UndoTablespaceName;
                result.SkipExpiredTablespaces = src.SkipExpiredTablespaces;
                result.SkipOfflineTablespaces = src.SkipOfflineTablespaces;
                result.ExcludeSpecified = src.ExcludeSpecified;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule table space offline
            if (rule is OmegaSDKRuleTablespaceOfflineTable)
            {
                // No thresholds here. Any low, medium or critical members the result type may have
                // keep whatever values the constructor or shared step gave them.
                OmegaSDKRuleTablespaceOffline result = new OmegaSDKRuleTablespaceOffline();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleTablespaceOfflineTable;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule table log file size
            if (rule is OmegaSDKRuleTableLogFileSizeTable)
            {
                // Table log file size follows the plain threshold outline.
                OmegaSDKRuleTableLogFileSize result = new OmegaSDKRuleTableLogFileSize();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleTableLogFileSizeTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule partition table free space
            if (rule is OmegaSDKRulePartitionTableFreeSpaceTable)
            {
                // Partition table free space follows the plain threshold outline.
                OmegaSDKRulePartitionTableFreeSpace result = new OmegaSDKRulePartitionTableFreeSpace();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRulePartitionTableFreeSpaceTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule oracle query
            if (rule is OmegaSDKRuleOracleQueryTable)
            {
                // The query rule has no thresholds. It carries a statement, its execution and
                // comparison options, output switches and a parameter list.
                OmegaSDKRuleOracleQuery result = new OmegaSDKRuleOracleQuery();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleOracleQueryTable;
                // StatementToExecute is copied as stored text, with no parsing or validation in
                // this method.
                result.StatementToExecute = src.StatementToExecute;
                // SQLTimeout is copied without substituting a default for zero.
                result.SQLTimeout = src.SQLTimeout;
                // CheckOption, ComparisonColumn, ExecuteOption, PerfColumn and RuleCondition are
                // copied as independent values; nothing here checks that they agree with one
                // another or with the statement.
                result.CheckOption = src.CheckOption;
                result.ComparisonColumn = src.ComparisonColumn;
                result.ExecuteOption = src.ExecuteOption;
                result.PerfColumn = src.PerfColumn;
                result.RuleCondition = src.RuleCondition;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                // The result-shaping switches are copied one by one, so each can be set
                // independently of the others.
                result.IncludeCompleteQueryResult = src.IncludeCompleteQueryResult;
                result.SaveFirstRow = src.SaveFirstRow;
                result.SavePerfData = src.SavePerfData;
                result.ShowQueryInResult = src.ShowQueryInResult;
                result.ShowResultInTabularFormat = src.ShowResultInTabularFormat;
                // Object, Counter and Instance are copied as stored strings with no lookup or
                // defaulting.
                result.Object = src.Object;
                result.Counter = src.Counter;
                result.Instance = src.Instance;
                // A null parameter collection leaves omegasdkrulequeryparams as the new object had
                // it; an empty collection produces an empty list.
                if (src.omegasdkrulequeryparams != null)
                {
                    result.omegasdkrulequeryparams = new List<OmegaSDKRuleQueryParam>();
                    // Unlike the service and PowerShell children, query parameters are not sorted.
                    // They keep whatever order the collection yields, and anything that binds them
                    // by position depends on that order.
                    foreach (var item in src.omegasdkrulequeryparams.ToList())
                    {
                        // Each parameter becomes a new OmegaSDKRuleQueryParam that copies
                        // direction as well as name, type and value.
                        OmegaSDKRuleQueryParam obj = new OmegaSDKRuleQueryParam();
                        obj.name = item.name;
                        obj.type = item.type;
                        obj.value = item.value;
                        obj.direction = item.direction;
                        result.omegasdkrulequeryparams.Add(obj);
                    }
                }
                // product is not set in this branch, as in every other Oracle branch; only the
                // node types are assigned.
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule oracle parse cpu usage
            if (rule is OmegaSDKRuleParseCPUUsageTable)
            {
                // Parse CPU usage follows the plain threshold outline.
                OmegaSDKRuleParseCPUUsage result = new OmegaSDKRuleParseCPUUsage();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleParseCPUUsageTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule Oracle Excessive CPU Usage
            if (rule is OmegaSDKRuleExcessiveCPUUsageTable)
            {
                // Excessive CPU usage follows the plain threshold outline.
                OmegaSDKRuleExcessiveCPUUsage result = new OmegaSDKRuleExcessiveCPUUsage();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleExcessiveCPUUsageTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule recursive cpu usage
            if (rule is OmegaSDKRuleRecursiveCPUUsageTable)
            {
                // Recursive CPU usage follows the plain threshold outline.
                OmegaSDKRuleRecursiveCPUUsage result = new OmegaSDKRuleRecursiveCPUUsage();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleRecursiveCPUUsageTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

                //rule memory usage
            if (rule is OmegaSDKRuleMemoryUsageTable)
            {
                // Memory usage follows the plain threshold outline.
                OmegaSDKRuleMemoryUsage result = new OmegaSDKRuleMemoryUsage();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleMemoryUsageTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule buffer Nowait Ratio
            if (rule is OmegaSDKRuleBufferNowaitRatioTable)
            {
                // Buffer no-wait ratio follows the plain threshold outline; the thresholds are
                // copied with no ratio range check.
                OmegaSDKRuleBufferNowaitRatio result = new OmegaSDKRuleBufferNowaitRatio();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleBufferNowaitRatioTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule redo nowait ratio
            if (rule is OmegaSDKRuleRedoNowaitRatioTable)
            {
                // Redo no-wait ratio follows the plain threshold outline.
                OmegaSDKRuleRedoNowaitRatio result = new OmegaSDKRuleRedoNowaitRatio();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleRedoNowaitRatioTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule soft parse ratio
            if (rule is OmegaSDKRuleSoftParseRatioTable)
            {
                // Soft parse ratio follows the plain threshold outline.
                OmegaSDKRuleSoftParseRatio result = new OmegaSDKRuleSoftParseRatio();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleSoftParseRatioTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            //rule physical reads
            if (rule is OmegaSDKRulePhysicalReadsTable)
            {
                // Physical reads follows the plain threshold outline.
                OmegaSDKRulePhysicalReads result = new OmegaSDKRulePhysicalReads();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRulePhysicalReadsTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule busy server
            if (rule is OmegaSDKRuleBusyServerTable)
            {
                // Busy server follows the plain threshold outline.
                OmegaSDKRuleBusyServer result = new OmegaSDKRuleBusyServer();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleBusyServerTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule available process percentage
            if (rule is OmegaSDKRuleAvailableProcessPercentageTable)
            {
                // Available process percentage follows the plain threshold outline, with no 0 to
                // 100 check on the copied values.
                OmegaSDKRuleAvailableProcessPercentage result = new OmegaSDKRuleAvailableProcessPercentage();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleAvailableProcessPercentageTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            //rule excessive execution time
            if (rule is OmegaSDKRuleExcessiveExecutionTimeTable)
            {
                // Excessive execution time follows the plain threshold outline.
                OmegaSDKRuleExcessiveExecutionTime result = new OmegaSDKRuleExcessiveExecutionTime();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleExcessiveExecutionTimeTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule excessive query parse time
            if (rule is OmegaSDKRuleExcessiveQueryParseTimeTable)
            {
                // Excessive query parse time follows the plain threshold outline.
                OmegaSDKRuleExcessiveQueryParseTime result = new OmegaSDKRuleExcessiveQueryParseTime();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleExcessiveQueryParseTimeTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            //rule buffer cache usage
            if (rule is OmegaSDKRuleBufferCacheUsageTable)
            {
                // Buffer cache usage follows the plain threshold outline.
                OmegaSDKRuleBufferCacheUsage result = new OmegaSDKRuleBufferCacheUsage();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleBufferCacheUsageTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule library cache usage
            if (rule is OmegaSDKRuleLibraryCacheUsageTable)
            {
                // Library cache usage follows the plain threshold outline.
                OmegaSDKRuleLibraryCacheUsage result = new OmegaSDKRuleLibraryCacheUsage();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleLibraryCacheUsageTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule dictionary cache usage
            if (rule is OmegaSDKRuleDictionaryCacheUsageTable)
            {
                // Dictionary cache usage follows the plain threshold outline.
                OmegaSDKRuleDictionaryCacheUsage result = new OmegaSDKRuleDictionaryCacheUsage();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleDictionaryCacheUsageTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule long session uasge
            if (rule is OmegaSDKRuleLongSessionUsageTable)
            {
                // Long session usage follows the plain threshold outline.
                OmegaSDKRuleLongSessionUsage result = new OmegaSDKRuleLongSessionUsage();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleLongSessionUsageTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            //rule session count
            if (rule is OmegaSDKRuleSessionCountTable)
            {
                // Session count follows the plain threshold outline.
                OmegaSDKRuleSessionCount result = new OmegaSDKRuleSessionCount();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleSessionCountTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule system global area db buffer
            if (rule is OmegaSDKRuleSystemGlobalAreaDBBufferTable)
            {
                // System global area DB buffer follows the plain threshold outline.
                OmegaSDKRuleSystemGlobalAreaDBBuffer result = new OmegaSDKRuleSystemGlobalAreaDBBuffer();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleSystemGlobalAreaDBBufferTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule system global area redo buffer
            if (rule is OmegaSDKRuleSystemGlobalAreaRedoBufferTable)
            {
                // System global area redo buffer follows the plain threshold outline.
                OmegaSDKRuleSystemGlobalAreaRedoBuffer result = new OmegaSDKRuleSystemGlobalAreaRedoBuffer();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleSystemGlobalAreaRedoBufferTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule system global area variable
            if (rule is OmegaSDKRuleSystemGlobalAreaVariableTable)
            {
                // System global area variable follows the plain threshold outline.
                OmegaSDKRuleSystemGlobalAreaVariable result = new OmegaSDKRuleSystemGlobalAreaVariable();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleSystemGlobalAreaVariableTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule prallel processing
            if (rule is OmegaSDKRuleParallelProcessingTable)
            {
                // Parallel processing copies only the two flags; nothing type-specific is mapped.
                OmegaSDKRuleParallelProcessing result = new OmegaSDKRuleParallelProcessing();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleParallelProcessingTable;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule oracle bad file count
            if (rule is OmegaSDKRuleBadFileCountTable)
            {
                // Bad file count copies only the two flags, even though the name suggests a count,
                // so no thresholds are mapped.
                OmegaSDKRuleBadFileCount result = new OmegaSDKRuleBadFileCount();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleBadFileCountTable;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

                 //rule database mode
            if (rule is OmegaSDKRuleDatabaseModeTable)
            {
                // Database mode copies only the two flags.
                OmegaSDKRuleDatabaseMode result = new OmegaSDKRuleDatabaseMode();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleDatabaseModeTable;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule logon trigger status
            if (rule is OmegaSDKRuleLogonTriggerStatusTable)
            {
                // Logon trigger status copies only the two flags.
                OmegaSDKRuleLogonTriggerStatus result = new OmegaSDKRuleLogonTriggerStatus();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleLogonTriggerStatusTable;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule object name
            if (rule is OmegaSDKRuleObjectNameTable)
            {
                // Object name copies only the two flags, with no name field mapped.
                OmegaSDKRuleObjectName result = new OmegaSDKRuleObjectName();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleObjectNameTable;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule backup crashed
            if (rule is OmegaSDKRuleBackupCrashedTable)
            {
                // Backup crashed copies only the two flags.
                OmegaSDKRuleBackupCrashed result = new OmegaSDKRuleBackupCrashed();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleBackupCrashedTable;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule owner count
            if (rule is OmegaSDKRuleOwnerCountTable)
            {
                // Owner count follows the plain threshold outline.
                OmegaSDKRuleOwnerCount result = new OmegaSDKRuleOwnerCount();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleOwnerCountTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule backup pending
            if (rule is OmegaSDKRuleBackupPendingTable)
            {
                // Backup pending follows the plain threshold outline.
                OmegaSDKRuleBackupPending result = new OmegaSDKRuleBackupPending();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleBackupPendingTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            //rule table count
            if (rule is OmegaSDKRuleTableCountTable)
            {
                // Table count follows the plain threshold outline.
                OmegaSDKRuleTableCount result = new OmegaSDKRuleTableCount();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleTableCountTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule process count
            if (rule is OmegaSDKRuleProcessCountTable)
            {
                // Process count follows the plain threshold outline.
                OmegaSDKRuleProcessCount result = new OmegaSDKRuleProcessCount();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleProcessCountTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule datafile offline
            if (rule is OmegaSDKRuleDatafileOfflineTable)
            {
                // Datafile offline adds one field to the flags-only outline.
                OmegaSDKRuleDatafileOffline result = new OmegaSDKRuleDatafileOffline();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleDatafileOfflineTable;
                // datafile_name is the only type-specific field and is copied as stored. It is a
                // different member from the DataFileName used by the size-by-file-name branch.
                result.datafile_name = src.datafile_name;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule sort to disk ratio
            if (rule is OmegaSDKRuleSortToDiskRatioTable)
            {
                // Sort to disk ratio follows the plain threshold outline.
                OmegaSDKRuleSortToDiskRatio result = new OmegaSDKRuleSortToDiskRatio();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleSortToDiskRatioTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

                 //rule controle file count
            if (rule is OmegaSDKRuleControlFileCountTable)
            {
                // Control file count copies only the two flags.
                OmegaSDKRuleControlFileCount result = new OmegaSDKRuleControlFileCount();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleControlFileCountTable;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule activity
            if (rule is OmegaSDKRuleActivityTable)
            {
                // Activity copies only the two flags.
                OmegaSDKRuleActivity result = new OmegaSDKRuleActivity();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleActivityTable;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule blocked session
            if (rule is OmegaSDKRuleBlockedSessionTable)
            {
                // Blocked session copies only the two flags, while the longest-blocked-session
                // branch below also carries thresholds.
                OmegaSDKRuleBlockedSession result = new OmegaSDKRuleBlockedSession();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleBlockedSessionTable;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

              //rule longest blocked session
            if (rule is OmegaSDKRuleLongestBlockedSessionTable)
            {
                // Longest blocked session follows the plain threshold outline.
                OmegaSDKRuleLongestBlockedSession result = new OmegaSDKRuleLongestBlockedSession();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleLongestBlockedSessionTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

             //rule sequence
            if (rule is OmegaSDKRuleSequenceTable)
            {
                // Sequence follows the plain threshold outline.
                OmegaSDKRuleSequence result = new OmegaSDKRuleSequence();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleSequenceTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            //rule oracle logon
            if (rule is OmegaSDKRuleOracleLogonTable)
            {
                // Oracle logon is the last branch tested and copies only the two flags.
                OmegaSDKRuleOracleLogon result = new OmegaSDKRuleOracleLogon();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleOracleLogonTable;
                result.BreakRuleWhenOracleNotAvailable = src.BreakRuleWhenOracleNotAvailable;
                result.BreakRuleWhenAnyErrorOccured = src.BreakRuleWhenAnyErrorOccured;
                result.supported_node_types = new List<string>() { "windows", "unix" };
                return result;
            }

            // Reached by a non-null rule whose runtime type passes none of the tests above, such
            // as a plain OmegaSDKRuleTable instance. A table type added without a matching branch
            // here makes every translation of it throw.
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Maps discriminator text to a table type by name. It tries subclasses of
        /// OmegaSDKRuleTable in WellaFenContext's assembly first, then in OmegaSDKRuleTable's own
        /// assembly, and otherwise falls back to OmegaSDKRuleTable itself, so it never returns
        /// null. Nothing is cached, so each call scans the assemblies again.
        /// </summary>
        private static Type DetermineRuleType(string discriminator)
        {
            // The match ignores case and appends "table" to the discriminator. For example,
            // "OmegaSDKRuleSessionCount" becomes "OmegaSDKRuleSessionCounttable", which compares
            // equal to OmegaSDKRuleSessionCountTable. IsSubclassOf excludes OmegaSDKRuleTable
            // itself, and if several types match, FirstOrDefault takes the first in GetTypes
            // order.
            var result = typeof(WellaFenContext).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList().Where(m => string.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
            if (result != null)
            {
                return result;
            }

            // Second scan over the assembly that defines OmegaSDKRuleTable. When that is the same
            // assembly as the context's, this repeats the first scan and finds nothing new.
            result = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList().Where(m => string.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
            if (result != null)
            {
                return result;
            }

            // The fallback still satisfies the OmegaSDKRuleTable constraint of
            // InternalGetRuleByNameAndType, so MakeGenericMethod accepts it. The entity is then
            // queried through the base type instead of a specific subclass.
            return typeof(OmegaSDKRuleTable);
        }

        /// <summary>
        /// Generic loader that GetRuleByName calls through reflection with a type chosen at run
        /// time. A type argument must be known at compile time for a direct call, which is why this
        /// method is reached by MakeGenericMethod. It is looked up by its name string, so renaming
        /// it or changing its parameters breaks GetRuleByName only when that code runs.
        /// </summary>
        private static OmegaSDKRuleTable InternalGetRuleByNameAndType<T>(WellaFenContext context, string name) where T : OmegaSDKRuleTable
        {
            // OfType narrows the rule set to T before the name filter. FirstOrDefault gives null
            // when no rule of that type has the name, and an arbitrary one of them when several
            // do.
            return context.omegasdkrules.OfType<T>().Where(m => m.name == name).FirstOrDefault();
        }

        /// <summary>
        /// Loads a rule by name in two database round trips: one raw query for the stored
        /// discriminator, then a typed query through InternalGetRuleByNameAndType. Returns null
        /// when no row has that name or when its discriminator is null.
        /// </summary>
        public static OmegaSDKRuleTable GetRuleByName(this WellaFenContext context, string name)
        {
            // Only the constant table name is formatted into the SQL; the rule name is bound as
            // parameter @p0 through SqlQuery's parameter array rather than spliced into the text.
            string queryString = string.Format("select [DISCRIMINATOR] from {0} where NAME = @p0", "VALNEVO_OMEGA_ORACLE_RULE");
            // SqlQuery maps the single selected column to a string. FirstOrDefault yields null
            // when no row matches, and when names repeat it takes one row with no defined order.
            string ruleType = context.Database.SqlQuery<string>(queryString, name).FirstOrDefault();
            // Stops before any reflection when no discriminator was found, so the second query
            // runs only for names that exist.
            if (ruleType == null)
            {
                return null;
            }
            // Never null, because DetermineRuleType falls back to OmegaSDKRuleTable when no
            // subclass name matches.
            var specifiedType = DetermineRuleType(ruleType);
            // GetMethod needs Static and NonPublic because the helper is private and static. It
            // returns null if the method is renamed, and MakeGenericMethod then fails on that
            // null; it also throws if the type breaks the helper's constraint.
            var method = typeof(SDKRuleMarshalExtension).GetMethod("InternalGetRuleByNameAndType", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(new Type[] { specifiedType });
            // Invoke gets a null target because the method is static, and wraps any exception from
            // the query in a TargetInvocationException. The as-cast passes a null result through
            // as null.
            return method.Invoke(null, new object[] { context, name }) as OmegaSDKRuleTable;
        }
    }
}
