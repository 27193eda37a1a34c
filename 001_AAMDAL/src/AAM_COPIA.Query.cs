/*
 * Returns every record of a known table type, or only those matching a predicate, as a fully
 * loaded list. Query<T> picks a branch by exact type equality and applies Include for tables with
 * child collections. It filters only when a predicate is given and calls ToList, so the query runs
 * before the method returns. The context-free overload relies on that, because its context is
 * disposed right afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;

using AAM_DATA;
using AAM_DATA.Models;

using AAM_DB_MSSQL;

using AAM_DB_SQLITE;


using DrareVel;
using RalriTor;
namespace AAM_DAL
{
	// AAM DAL: STATIC METHODS

	public static partial class AAM_COPIA
	{
		/// <summary>
		/// Queries the records of a table type, optionally filtered by a predicate.
		/// Child records are included where the table has them.
		/// Raises an exception for an unknown table type.
		/// </summary>
		public static ICollection<T> Query<T> (AAM_DATA.AAM_DataContext context,
											   System.Linq.Expressions.Expression<Func<T, bool>> pr = null) // predicate
			where T : class
		{
			// ToList yields a List of exactly T, so the as-cast to ICollection<T> succeeds. A
			// query with no matches gives an empty list, not null.
			if (typeof(T) == typeof(AAMRuntimeStatTable))
			{
				// A null predicate means no Where at all, so every row of the table is loaded.
				if (pr == null)
					return (context.aamruntimestats.ToList() as ICollection<T>);
				else
					return (context.aamruntimestats.Where(pr as System.Linq.Expressions.Expression<Func<AAMRuntimeStatTable, bool>>).ToList() as ICollection<T>);
			}

			if (typeof(T) == typeof(AlertTable))
			{
				// Entity Framework materializes each row of the base alert set as its most derived
				// type, so the list can hold alerts of several derived classes.
				if (pr == null)
					return (context.alerts.ToList() as ICollection<T>);
				else
					return (context.alerts.Where(pr as System.Linq.Expressions.Expression<Func<AlertTable, bool>>).ToList() as ICollection<T>);
			}

			// Include is applied before Where, and the children of each returned console row come
			// back in the same query.
			if (typeof(T) == typeof(EventConsoleTable))
			{
				if (pr == null)
					return (context.eventconsoles.Include("eventkeywords").Include("eventinstances").Include("eventusermemos").ToList() as ICollection<T>);
				else
					return (context.eventconsoles.Include("eventkeywords").Include("eventinstances").Include("eventusermemos").Where(pr as System.Linq.Expressions.Expression<Func<EventConsoleTable, bool>>).ToList() as ICollection<T>);
			}

			// Each macro table includes its item collection; the other tables are loaded flat.
			if (typeof(T) == typeof(MacroAlertTable))
			{
				if (pr == null)
					return (context.macroalerts.Include("macroalertitems").ToList() as ICollection<T>);
				else
					return (context.macroalerts.Include("macroalertitems").Where(pr as System.Linq.Expressions.Expression<Func<MacroAlertTable, bool>>).ToList() as ICollection<T>);
			}

			if (typeof(T) == typeof(MacroEmailTable))
			{
				if (pr == null)
					return (context.macroemails.Include("macroemailitems").ToList() as ICollection<T>);
				else
					return (context.macroemails.Include("macroemailitems").Where(pr as System.Linq.Expressions.Expression<Func<MacroEmailTable, bool>>).ToList() as ICollection<T>);
			}

			if (typeof(T) == typeof(MacroSMSTable))
			{
				if (pr == null)
					return (context.macrosmss.Include("macrosmsitems").ToList() as ICollection<T>);
				else
					return (context.macrosmss.Include("macrosmsitems").Where(pr as System.Linq.Expressions.Expression<Func<MacroSMSTable, bool>>).ToList() as ICollection<T>);
			}

			if (typeof(T) == typeof(MacroServiceTable))
			{
				if (pr == null)
					return (context.macroservices.Include("macroserviceitems").ToList() as ICollection<T>);
				else
					return (context.macroservices.Include("macroserviceitems").Where(pr as System.Linq.Expressions.Expression<Func<MacroServiceTable, bool>>).ToList() as ICollection<T>);
			}

			// Only exact types match here, so map and alert subtypes reach the exception below;
			// Query<T, TBase> handles them.
			if (typeof(T) == typeof(MapTable))
			{
				if (pr == null)
					return (context.maps.ToList() as ICollection<T>);
				else
					return (context.maps.Where(pr as System.Linq.Expressions.Expression<Func<MapTable, bool>>).ToList() as ICollection<T>);
			}

			// The config and event tables follow the same null-or-filter pattern without children.
			if (typeof(T) == typeof(ConfigTable))
			{
				if (pr == null)
					return (context.configs.ToList() as ICollection<T>);
				else
					return (context.configs.Where(pr as System.Linq.Expressions.Expression<Func<ConfigTable, bool>>).ToList() as ICollection<T>);
			}

			if (typeof(T) == typeof(EventArchiveTable))
			{
				if (pr == null)
					return (context.eventarchives.ToList() as ICollection<T>);
				else
					return (context.eventarchives.Where(pr as System.Linq.Expressions.Expression<Func<EventArchiveTable, bool>>).ToList() as ICollection<T>);
			}

			if (typeof(T) == typeof(EventFiredTable))
			{
				if (pr == null)
					return (context.eventfireds.ToList() as ICollection<T>);
				else
					return (context.eventfireds.Where(pr as System.Linq.Expressions.Expression<Func<EventFiredTable, bool>>).ToList() as ICollection<T>);
			}

			// No ordering is applied anywhere, so list order is whatever the database returns.
			if (typeof(T) == typeof(KBTable))
			{
				if (pr == null)
					return (context.kbs.ToList() as ICollection<T>);
				else
					return (context.kbs.Where(pr as System.Linq.Expressions.Expression<Func<KBTable, bool>>).ToList() as ICollection<T>);
			}

			if (typeof(T) == typeof(MacroProgramTable))
			{
				// Macro program and macro account tables include their item collections like the
				// other macro tables.
				if (pr == null)
					return (context.macroprograms.Include("macroprogramitems").ToList() as ICollection<T>);
				else
					return (context.macroprograms.Include("macroprogramitems").Where(pr as System.Linq.Expressions.Expression<Func<MacroProgramTable, bool>>).ToList() as ICollection<T>);
			}

			if (typeof(T) == typeof(MacroAccountTable))
			{
				if (pr == null)
					return (context.macroaccounts.Include("macroaccountitems").ToList() as ICollection<T>);
				else
					return (context.macroaccounts.Include("macroaccountitems").Where(pr as System.Linq.Expressions.Expression<Func<MacroAccountTable, bool>>).ToList() as ICollection<T>);
			}

			if (typeof(T) == typeof(MacroUserTable))
			{
				if (pr == null)
					return (context.macrousers.ToList() as ICollection<T>);
				else
					return (context.macrousers.Where(pr as System.Linq.Expressions.Expression<Func<MacroUserTable, bool>>).ToList() as ICollection<T>);
			}

			if (typeof(T) == typeof(MacroEventIDTable))
			{
				if (pr == null)
					return (context.macroeventids.ToList() as ICollection<T>);
				else
					return (context.macroeventids.Where(pr as System.Linq.Expressions.Expression<Func<MacroEventIDTable, bool>>).ToList() as ICollection<T>);
			}

			if (typeof(T) == typeof(EventOccurTable))
			{
				if (pr == null)
					return (context.eventoccurs.ToList() as ICollection<T>);
				else
					return (context.eventoccurs.Where(pr as System.Linq.Expressions.Expression<Func<EventOccurTable, bool>>).ToList() as ICollection<T>);
			}

			// A type outside the list fails here rather than returning an empty collection.
			throw new MyUserException("Unknown object type: {0}", typeof(T));
		}

		/// <summary>
		/// Opens its own context with no audit user; pr defaults to null, which returns the whole
		/// table.
		/// </summary>
		public static ICollection<T> Query<T> (System.Linq.Expressions.Expression<Func<T, bool>> pr = null) where T : class
		{
			using (var context = GetDbContext(null))
			{
				// The list, with its included children, is fully loaded before the using block
				// disposes the context.
				return Query<T>(context, pr);
			}
		}

	}
}
