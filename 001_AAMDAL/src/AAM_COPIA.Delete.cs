/*
 * Deletes the rows of one entity type that match a caller-supplied LINQ predicate, using an Entity
 * Framework context the caller provides. Delete<T,TBase> picks a branch by exact match on T and
 * casts the predicate to an expression over the entity type that branch queries. It then loads
 * every match into memory, marks each Deleted and calls SaveChanges once. Alert and map subtypes
 * are read from the shared alerts or maps set, narrowed with OfType, with a predicate written
 * against the base AlertTable or MapTable. Any other T throws MyUserException.
 */
using System;
using System.Data.SqlClient;
using System.Linq;

namespace AAM_DAL
{
    public static partial class AAM_COPIA
    {

        /// <summary>
        /// T selects the entity set, and TBase is the type the predicate is written for. TBase must
        /// be the type that branch casts to: the entity itself for standalone tables, AlertTable
        /// for alert subtypes, and MapTable for SuperMapTable and TopologyMapTable. For example,
        /// Delete&lt;AlertSMSTable, AlertTable&gt;(ctx, a =&gt; ...) reaches the AlertSMSTable
        /// branch. Returns the count from SaveChanges; the context is neither created nor disposed
        /// here.
        /// </summary>
        public static int Delete<T,TBase>(AAM_DATA.AAM_DataContext context, System.Linq.Expressions.Expression<Func<TBase, bool>> pr, GarroLia.DbAuditUser auditUser = null)
           where T : class
           where TBase : class
        {
            // Exact type equality is used, so AlertTable and each alert subtype get separate
            // branches, and the order of the checks does not matter.
            if (typeof(T) == typeof(AAM_DATA.Models.AAMRuntimeStatTable))
            {
                // When TBase is AAMRuntimeStatTable, pr already has this expression type; the
                // as-cast only changes its static type so it can be passed to Where on this set.
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AAMRuntimeStatTable, bool>>;
                // ToList runs the query and materialises every match before any entry state
                // changes, so the loop edits tracked objects rather than a live query.
                foreach (var item in context.aamruntimestats.Where(pr2).ToList())
                {
                    // Setting the state to Deleted only schedules the removal; nothing reaches the
                    // database until SaveChanges.
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                // SaveChanges writes every pending change on the context in one go, including
                // changes the caller made before this call, and returns the number of entries
                // written. With only these deletions pending, matching 3 rows returns 3 and
                // matching none returns 0.
                return context.SaveChanges();
            }

            // The base alert branch queries the whole alerts set without OfType, so its predicate
            // can match rows of every alert kind held in that set.
            if (typeof(T) == typeof(AAM_DATA.Models.AlertTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            // Alert subtypes live in the shared alerts set, so OfType first limits the query to
            // this subtype. The predicate is then applied as an AlertTable predicate, which these
            // rows satisfy because they are AlertTable instances.
            if (typeof(T) == typeof(AAM_DATA.Models.AlertServiceNowTable))
            {
                // The cast targets AlertTable, not AlertServiceNowTable, so callers pass TBase =
                // AlertTable here and in every alert subtype branch below.
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertServiceNowTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            // Same pattern as above: narrow the alerts set to this subtype, filter with the
            // AlertTable predicate, mark the matches Deleted and save once.
            if (typeof(T) == typeof(AAM_DATA.Models.AlertOpsGenieTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertOpsGenieTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertServiceManagerTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertServiceManagerTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertAS400Table))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertAS400Table>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertBeepTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertBeepTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertCommandTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertCommandTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertTeamsTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertTeamsTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertEmailTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertEmailTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertEventLogTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertEventLogTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertHelpDeskTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertHelpDeskTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertMessageTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertMessageTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertPSTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertPSTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertRebootTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertRebootTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertServiceTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertServiceTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            // Each alert branch calls SaveChanges and returns at once, so one call deletes rows of
            // only one subtype.
            if (typeof(T) == typeof(AAM_DATA.Models.AlertSMSTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertSMSTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertSnmpTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertSnmpTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertSqlTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertSqlTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertTweetTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertTweetTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertUnixActionTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertUnixActionTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.AlertWMIActionTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.AlertTable, bool>>;
                foreach (var item in context.alerts.OfType<AAM_DATA.Models.AlertWMIActionTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            // From here on, standalone tables use a predicate over their own entity type, so TBase
            // equals T.
            if (typeof(T) == typeof(AAM_DATA.Models.EventConsoleTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.EventConsoleTable, bool>>;
                foreach (var item in context.eventconsoles.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            // Macro tables are deleted through their parent set only; the predicate is over the
            // parent type, and no item rows are queried by this branch.
            if (typeof(T) == typeof(AAM_DATA.Models.MacroAlertTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.MacroAlertTable, bool>>;
                foreach (var item in context.macroalerts.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.MacroEmailTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.MacroEmailTable, bool>>;
                foreach (var item in context.macroemails.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.MacroSMSTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.MacroSMSTable, bool>>;
                foreach (var item in context.macrosmss.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.MacroServiceTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.MacroServiceTable, bool>>;
                foreach (var item in context.macroservices.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            // Deleting through MapTable queries the whole maps set, so the predicate can also
            // match SuperMapTable and TopologyMapTable rows.
            if (typeof(T) == typeof(AAM_DATA.Models.MapTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.MapTable, bool>>;
                foreach (var item in context.maps.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            // SuperMapTable and TopologyMapTable follow the alert pattern: OfType narrows the maps
            // set, and the predicate stays typed on MapTable.
            if (typeof(T) == typeof(AAM_DATA.Models.SuperMapTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.MapTable, bool>>;
                foreach (var item in context.maps.OfType<AAM_DATA.Models.SuperMapTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.TopologyMapTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.MapTable, bool>>;
                foreach (var item in context.maps.OfType<AAM_DATA.Models.TopologyMapTable>().Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            // Rows are removed one entity at a time rather than by a single bulk statement, so a
            // broad predicate first loads every matching row into memory.
            if (typeof(T) == typeof(AAM_DATA.Models.ConfigTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.ConfigTable, bool>>;
                foreach (var item in context.configs.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.EventArchiveTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.EventArchiveTable, bool>>;
                foreach (var item in context.eventarchives.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.EventFiredTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.EventFiredTable, bool>>;
                foreach (var item in context.eventfireds.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.KBTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.KBTable, bool>>;
                foreach (var item in context.kbs.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.MacroProgramTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.MacroProgramTable, bool>>;
                foreach (var item in context.macroprograms.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.MacroAccountTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.MacroAccountTable, bool>>;
                foreach (var item in context.macroaccounts.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.MacroUserTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.MacroUserTable, bool>>;
                foreach (var item in context.macrousers.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(AAM_DATA.Models.MacroEventIDTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.MacroEventIDTable, bool>>;
                foreach (var item in context.macroeventids.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            // This is the last branch; a T matched by none of the checks reaches the throw below
            // without touching the context.
            if (typeof(T) == typeof(AAM_DATA.Models.EventOccurTable))
            {
                var pr2 = pr as System.Linq.Expressions.Expression<Func<AAM_DATA.Models.EventOccurTable, bool>>;
                foreach (var item in context.eventoccurs.Where(pr2).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            // The exception message carries the type; on this path nothing has been marked Deleted
            // or saved.
            throw new DrareVel.MyUserException("Unknown object type: {0}", typeof(T));
        }



    }
    
   
}
