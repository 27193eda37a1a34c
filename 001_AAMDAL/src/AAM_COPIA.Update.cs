/*
 * Applies a caller-supplied edit to every stored row of type T that matches a predicate, saving
 * each row as soon as it has been edited. The generic argument T selects a branch by exact type.
 * That branch queries the matching table set, narrowing it with OfType for alert and map subtypes
 * and eagerly including child collections for some types, and materializes the matches. For each
 * row it calls func, restamps the record header through Initialize, recomputes md5_checksum and
 * calls SaveChanges. A few branches skip the header and checksum steps. The return value sums the
 * SaveChanges results, and an unlisted T raises MyUserException.
 */
using System;
using System.Linq;
using AAM_DAL;
using AAM_DATA;
using AAM_DATA.Models;
using DrareVel;
using GarroLia;
using System.Linq.Expressions;
using System.Data.Entity;

namespace AAM_DAL
{
    public static partial class AAM_COPIA
    {
        /// <summary>
        /// T is the concrete row type that func edits and that picks the branch. TBase is the type
        /// the predicate is written against: AlertTable for every alert subtype, MapTable for both
        /// map subtypes, and otherwise the same as T. If TBase does not match, the as-cast below
        /// yields null and Queryable.Where rejects it with ArgumentNullException. The caller owns
        /// context, and this method does not dispose it.
        /// </summary>
        public static int Update<T, TBase>(AAM_DataContext context, AAM_COPIA.ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : class
            where TBase : class
        {
            // Accumulates the counts that each per-row SaveChanges reports. With no matching rows
            // the loop never runs and 0 is returned.
            int count = 0;
            // The checks compare types exactly, so Update<AlertSMSTable, AlertTable> takes the
            // AlertSMSTable branch below rather than the AlertTable one, even though both read
            // from context.alerts.
            if (typeof(T) == typeof(AAM_DATA.Models.AAMRuntimeStatTable))
            {
                Expression<Func<AAMRuntimeStatTable, bool>> expr = pr as Expression<Func<AAMRuntimeStatTable, bool>>;
                // ToList runs the query to completion first, so the loop edits and saves rows
                // while no reader from this query is still being enumerated.
                foreach(var it in context.aamruntimestats.Where(expr).ToList())
                {
                    // func receives the shared context and the row cast to T. Because T equals the
                    // entity type here, the cast does not yield null for a loaded row.
                    func(context, it as T);
                    // This branch saves func's changes with no header or checksum step. Saving
                    // inside the loop commits each row separately. If the third of five rows fails
                    // to save, the first two stay written, and the exception leaves the method
                    // without returning count.
                    count += context.SaveChanges();
                }

                // Returning inside the branch means at most one branch runs per call.
                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertTable))
            {
                // pr is cast to the AlertTable predicate type, so the caller passes TBase =
                // AlertTable. The query returns rows of every alert subtype stored in the set.
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.Where(expr).ToList())
                {
                    // func runs first so that the header stamp and the checksum computed next
                    // describe the row as func left it. Computing them before func would store a
                    // checksum of the old values.
                    func(context, it as T);

                    // Initialize receives false as its first argument, as in every branch that
                    // stamps the header, while auditUser and bNoUpdateMTime are passed through
                    // unchanged from the caller.
                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    // The row is loaded as AlertTable, so its runtime subtype decides which
                    // calculateCheckSum runs. The chain tests the twenty subtypes in order, and
                    // the first match wins. A row matching none of them keeps its previous
                    // md5_checksum.
                    if (it as AlertServiceNowTable != null) { it.record_header.md5_checksum = (it as AlertServiceNowTable).calculateCheckSum(); }
                    else if (it as AlertOpsGenieTable != null) { it.record_header.md5_checksum = (it as AlertOpsGenieTable).calculateCheckSum(); }
                    else if (it as AlertServiceManagerTable != null) { it.record_header.md5_checksum = (it as AlertServiceManagerTable).calculateCheckSum(); }
                    else if (it as AlertAS400Table != null) { it.record_header.md5_checksum = (it as AlertAS400Table).calculateCheckSum(); }
                    else if (it as AlertBeepTable != null) { it.record_header.md5_checksum = (it as AlertBeepTable).calculateCheckSum(); }
                    else if (it as AlertCommandTable != null) { it.record_header.md5_checksum = (it as AlertCommandTable).calculateCheckSum(); }
                    else if (it as AlertTeamsTable != null) { it.record_header.md5_checksum = (it as AlertTeamsTable).calculateCheckSum(); }
                    else if (it as AlertEmailTable != null) { it.record_header.md5_checksum = (it as AlertEmailTable).calculateCheckSum(); }
                    else if (it as AlertEventLogTable != null) { it.record_header.md5_checksum = (it as AlertEventLogTable).calculateCheckSum(); }
                    else if (it as AlertHelpDeskTable != null) { it.record_header.md5_checksum = (it as AlertHelpDeskTable).calculateCheckSum(); }
                    else if (it as AlertMessageTable != null) { it.record_header.md5_checksum = (it as AlertMessageTable).calculateCheckSum(); }
                    else if (it as AlertPSTable != null) { it.record_header.md5_checksum = (it as AlertPSTable).calculateCheckSum(); }
                    else if (it as AlertRebootTable != null) { it.record_header.md5_checksum = (it as AlertRebootTable).calculateCheckSum(); }
                    else if (it as AlertServiceTable != null) { it.record_header.md5_checksum = (it as AlertServiceTable).calculateCheckSum(); }
                    else if (it as AlertSMSTable != null) { it.record_header.md5_checksum = (it as AlertSMSTable).calculateCheckSum(); }
                    else if (it as AlertSnmpTable != null) { it.record_header.md5_checksum = (it as AlertSnmpTable).calculateCheckSum(); }
                    else if (it as AlertSqlTable != null) { it.record_header.md5_checksum = (it as AlertSqlTable).calculateCheckSum(); }
                    else if (it as AlertTweetTable != null) { it.record_header.md5_checksum = (it as AlertTweetTable).calculateCheckSum(); }
                    else if (it as AlertUnixActionTable != null) { it.record_header.md5_checksum = (it as AlertUnixActionTable).calculateCheckSum(); }
                    else if (it as AlertWMIActionTable != null) { it.record_header.md5_checksum = (it as AlertWMIActionTable).calculateCheckSum(); }

                    // The header and checksum go out in the same SaveChanges as func's edits, so
                    // the stored checksum is computed from the same values that are stored.
                    count += context.SaveChanges();
                }

                return count;
            }
            // Each alert subtype branch from here through AlertWMIActionTable has the same shape.
            // It queries the shared alerts set, narrows it with OfType to the subtype, filters
            // with the AlertTable predicate and computes the checksum with that subtype's own
            // calculateCheckSum.
            if (typeof(T) == typeof(AAM_DATA.Models.AlertServiceNowTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                // OfType filters before Where, so the predicate only sees rows already of this
                // subtype. Its static type limits it to members visible on AlertTable.
                foreach (var it in context.alerts.OfType<AlertServiceNowTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    // The subtype is known from the query here, so the checksum call needs no type
                    // test.
                    it.record_header.md5_checksum = (it as AlertServiceNowTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertOpsGenieTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertOpsGenieTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertOpsGenieTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertServiceManagerTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertServiceManagerTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertServiceManagerTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertAS400Table))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertAS400Table>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertAS400Table).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertBeepTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                // For example, with two matching Beep rows and one matching Email row,
                // Update<AlertBeepTable, AlertTable> edits and saves only the two Beep rows and
                // returns the sum of two SaveChanges results.
                foreach (var it in context.alerts.OfType<AlertBeepTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertBeepTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertCommandTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertCommandTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertCommandTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertTeamsTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertTeamsTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertTeamsTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertEmailTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertEmailTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertEmailTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertEventLogTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertEventLogTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertEventLogTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertHelpDeskTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertHelpDeskTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertHelpDeskTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertMessageTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertMessageTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertMessageTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertPSTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertPSTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertPSTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertRebootTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertRebootTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertRebootTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertServiceTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertServiceTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertServiceTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertSMSTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertSMSTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertSMSTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertSnmpTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertSnmpTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertSnmpTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertSqlTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertSqlTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertSqlTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertTweetTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertTweetTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertTweetTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertUnixActionTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertUnixActionTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertUnixActionTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.AlertWMIActionTable))
            {
                Expression<Func<AlertTable, bool>> expr = pr as Expression<Func<AlertTable, bool>>;
                foreach (var it in context.alerts.OfType<AlertWMIActionTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as AlertWMIActionTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            // EventConsoleTable rows are loaded with their eventkeywords, eventinstances and
            // eventusermemos collections in the same query. This lets func read or change those
            // children on the tracked entity, and the following SaveChanges writes them along with
            // the row.
            if (typeof(T) == typeof(AAM_DATA.Models.EventConsoleTable))
            {
                Expression<Func<EventConsoleTable, bool>> expr = pr as Expression<Func<EventConsoleTable, bool>>;
                foreach (var it in context.eventconsoles.Include("eventkeywords").Include("eventinstances").Include("eventusermemos").Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    // This type has a single calculateCheckSum, so no subtype test is needed.
                    it.record_header.md5_checksum = it.calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.MacroAlertTable))
            {
                Expression<Func<MacroAlertTable, bool>> expr = pr as Expression<Func<MacroAlertTable, bool>>;
                // Each macro branch eager-loads its item collection by name before filtering. The
                // string must match the navigation property name, or Entity Framework throws when
                // the query runs.
                foreach (var it in context.macroalerts.Include("macroalertitems").Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = it.calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.MacroEmailTable))
            {
                Expression<Func<MacroEmailTable, bool>> expr = pr as Expression<Func<MacroEmailTable, bool>>;
                foreach (var it in context.macroemails.Include("macroemailitems").Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = it.calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.MacroSMSTable))
            {
                Expression<Func<MacroSMSTable, bool>> expr = pr as Expression<Func<MacroSMSTable, bool>>;
                foreach (var it in context.macrosmss.Include("macrosmsitems").Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = it.calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.MacroServiceTable))
            {
                Expression<Func<MacroServiceTable, bool>> expr = pr as Expression<Func<MacroServiceTable, bool>>;
                foreach (var it in context.macroservices.Include("macroserviceitems").Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = it.calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            // MapTable mirrors the AlertTable branch for maps. Rows of any map subtype are
            // returned, and SuperMapTable, then TopologyMapTable, is tested for the checksum. A
            // map row of neither subtype keeps its old checksum.
            if (typeof(T) == typeof(AAM_DATA.Models.MapTable))
            {
                Expression<Func<MapTable, bool>> expr = pr as Expression<Func<MapTable, bool>>;
                foreach (var it in context.maps.Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    if (it as SuperMapTable != null) { it.record_header.md5_checksum = (it as SuperMapTable).calculateCheckSum(); }
                    else if (it as TopologyMapTable != null) { it.record_header.md5_checksum = (it as TopologyMapTable).calculateCheckSum(); }

                    count += context.SaveChanges();
                }

                return count;
            }
            // Both map subtype branches expect TBase = MapTable, since the predicate is cast to
            // the MapTable form and applied after OfType.
            if (typeof(T) == typeof(AAM_DATA.Models.SuperMapTable))
            {
                Expression<Func<MapTable, bool>> expr = pr as Expression<Func<MapTable, bool>>;
                foreach (var it in context.maps.OfType<SuperMapTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as SuperMapTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.TopologyMapTable))
            {
                Expression<Func<MapTable, bool>> expr = pr as Expression<Func<MapTable, bool>>;
                foreach (var it in context.maps.OfType<TopologyMapTable>().Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = (it as TopologyMapTable).calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            // ConfigTable is queried without includes and checksummed directly.
            if (typeof(T) == typeof(AAM_DATA.Models.ConfigTable))
            {
                Expression<Func<ConfigTable, bool>> expr = pr as Expression<Func<ConfigTable, bool>>;
                foreach (var it in context.configs.Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = it.calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            // EventArchiveTable rows, like AAMRuntimeStatTable and EventOccurTable rows, are saved
            // with only func's changes. auditUser and bNoUpdateMTime have no effect in these
            // branches.
            if (typeof(T) == typeof(AAM_DATA.Models.EventArchiveTable))
            {
                Expression<Func<EventArchiveTable, bool>> expr = pr as Expression<Func<EventArchiveTable, bool>>;
                foreach (var it in context.eventarchives.Where(expr).ToList())
                {
                    func(context, it as T);

                    count += context.SaveChanges();
                }

                return count;
            }
            // EventFiredTable, KBTable, MacroUserTable and MacroEventIDTable load without includes
            // but still get the header stamp and checksum.
            if (typeof(T) == typeof(AAM_DATA.Models.EventFiredTable))
            {
                Expression<Func<EventFiredTable, bool>> expr = pr as Expression<Func<EventFiredTable, bool>>;
                foreach (var it in context.eventfireds.Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = it.calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.KBTable))
            {
                Expression<Func<KBTable, bool>> expr = pr as Expression<Func<KBTable, bool>>;
                foreach (var it in context.kbs.Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = it.calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            // MacroProgramTable and MacroAccountTable follow the other macro branches, each
            // including its item collection.
            if (typeof(T) == typeof(AAM_DATA.Models.MacroProgramTable))
            {
                Expression<Func<MacroProgramTable, bool>> expr = pr as Expression<Func<MacroProgramTable, bool>>;
                foreach (var it in context.macroprograms.Include("macroprogramitems").Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = it.calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.MacroAccountTable))
            {
                Expression<Func<MacroAccountTable, bool>> expr = pr as Expression<Func<MacroAccountTable, bool>>;
                foreach (var it in context.macroaccounts.Include("macroaccountitems").Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = it.calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.MacroUserTable))
            {
                Expression<Func<MacroUserTable, bool>> expr = pr as Expression<Func<MacroUserTable, bool>>;
                foreach (var it in context.macrousers.Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = it.calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            if (typeof(T) == typeof(AAM_DATA.Models.MacroEventIDTable))
            {
                Expression<Func<MacroEventIDTable, bool>> expr = pr as Expression<Func<MacroEventIDTable, bool>>;
                foreach (var it in context.macroeventids.Where(expr).ToList())
                {
                    func(context, it as T);

                    it.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    it.record_header.md5_checksum = it.calculateCheckSum();

                    count += context.SaveChanges();
                }

                return count;
            }
            // EventOccurTable is the last listed type, and like every branch it returns 0 when
            // nothing matches.
            if (typeof(T) == typeof(AAM_DATA.Models.EventOccurTable))
            {
                Expression<Func<EventOccurTable, bool>> expr = pr as Expression<Func<EventOccurTable, bool>>;
                foreach (var it in context.eventoccurs.Where(expr).ToList())
                {
                    func(context, it as T);

                    // count adds whatever SaveChanges reports, which can exceed one per row when
                    // func also changed other tracked entities in the context.
                    count += context.SaveChanges();
                }

                return count;
            }
            // Reached for any T not matched exactly above. No query has run and the context is
            // left as the caller passed it.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
    }
}
