/*
 * Decides whether a calendar definition accepts a given date, and which dates of a year are
 * holidays. IsDayOK looks up the calendar, runs TestBase on its rule (fixed date, day interval,
 * weekdays, monthly pattern, PowerShell script, holiday or a set of other calendars), and then
 * applies the calendar's holiday option, which can move a match onto a neighbouring day. IsHoliday
 * computes every holiday of a year from the holiday table and keeps the result per year in a
 * static cache. The cache is shared across threads under a lock, and it is cleared when the table
 * reports a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Management.Automation.Runspaces;
using log4net;
using System.Management.Automation;
using CAL_DAL;
using CAL_DATA;
using CAL_DATA.Models;
using RalriTor;
using DrareVel;
using GarroLia;

namespace FenroVo
{
	public static class Test
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Maps a year to its computed holiday dates. It is read and written only while locked on
		/// itself.
		/// </summary>
		private static Dictionary<int, List<DateTime>> cacheHoliday = new Dictionary<int, List<DateTime>>();
		/// <summary>
		/// Created on the first IsHoliday call. Its IsChanged result decides when cacheHoliday is
		/// discarded.
		/// </summary>
		private static SqlTableInfo holidayTableInfo = null;

		/// <summary>
		/// Runs the script in a fresh runspace with the date bound to $dtVar. Only the first output
		/// object is used, and its text must parse as a boolean, such as "True". A non-boolean
		/// text, no output at all, or any exception gives false and sets a message in error.
		/// </summary>
		private static bool TestPS(DateTime dt, string script, out string error)
		{
			error = string.Empty;

			try
			{
				if (string.IsNullOrEmpty(script))
				{
					error = "Empty definition script";
					return false;
				}
				using Runspace runSpace = RunspaceFactory.CreateRunspace();
				runSpace.Open();
				runSpace.SessionStateProxy.SetVariable("dtVar", dt);
				Pipeline pipeLine = runSpace.CreatePipeline(script);
				Collection<PSObject> psObjectCollection = pipeLine.Invoke();
				foreach (PSObject psObject in psObjectCollection)
				{
					try
					{
						string strResult = psObject.ToString();
						bool bResult;
						if (bool.TryParse(strResult, out bResult))
							return bResult;
						error = string.Format("Invalid format in return data: {0}", strResult);
						return false;
					}
					catch (Exception se)
					{
						error = se.Message;
						return false;
					}
				}
				error = "Empty result";
				return false;
			}
			catch (Exception se)
			{
				error = se.Message;
				return false;
			}
		}

		/// <summary>
		/// Database type 0 uses the "dbo" schema. Types 1, 2 and any other type get an empty
		/// schema.
		/// </summary>
		private static string GetDBSchema()
		{
			int dbtype = CAL_COPIA.GetDBType();
			switch (dbtype)
			{
				case 0:
					return "dbo";
				case 1:
					return string.Empty;
				case 2:
					return string.Empty;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns true when dt's calendar day is among the computed holidays of its year. Any
		/// exception is logged and gives false.
		/// </summary>
		public static bool IsHoliday(CAL_DataContext context, DateTime dt)
		{
			try
			{
				List<DateTime> dtHolidays = null;
				int year = dt.Year;
				lock (cacheHoliday)
				{
					// The first call only creates the table tracker and calls IsChanged once,
					// leaving its result unused. The year's holidays are then computed below.
					if (holidayTableInfo == null)
					{
						switch (CAL_COPIA.GetDBType())
						{
							case 0:
							default:
								holidayTableInfo = new SqlTableInfo(SQLType.SQLServer, CAL_COPIA.GetConnectionString(), GetDBSchema(), "VALNEVO_HOLIDAY",
									false, 60);
								break;
							case 1:
								holidayTableInfo = new SqlTableInfo(SQLType.SQLServerCompact, CAL_COPIA.GetConnectionString(), GetDBSchema(), "VALNEVO_HOLIDAY",
									false, 60);
								break;
							case 2:
								holidayTableInfo = new SqlTableInfo(SQLType.SQLite, CAL_COPIA.GetConnectionString(), GetDBSchema(), "VALNEVO_HOLIDAY",
									false, 60);
								break;
						}
						holidayTableInfo.IsChanged();
					}
					else
					{
						// When the table has changed, all cached years are dropped, so this year
						// is recomputed below.
						if (holidayTableInfo.IsChanged())
							cacheHoliday.Clear();
						else if (cacheHoliday.ContainsKey(year))
						{
							// Works on a copy, so the cached list is not enumerated outside the
							// lock.
							dtHolidays = new List<DateTime>();
							foreach (DateTime dtHoliday in cacheHoliday[year])
								dtHolidays.Add(dtHoliday);
						}
					}
				}

				// The year is computed outside the lock. Two threads may compute it at the same
				// time, and the later assignment stays in the cache.
				if (dtHolidays == null)
				{
					List<string> faultyHolidays = new List<string>();
					dtHolidays = new List<DateTime>();
					foreach (HolidayTable holiday in context.holidays.ToList())
					{
						// Every holiday definition is tested against every day of the year. An
						// ADVANCED definition therefore runs its script once per day.
						for (DateTime dtCheck = new DateTime(year, 1, 1); dtCheck.Year == year; dtCheck = dtCheck.AddDays(1))
						{
							// A day that an earlier definition already matched is not tested
							// again, so the list has no duplicates.
							if (dtHolidays.IndexOf(dtCheck) >= 0)
								continue;

							bool bSuccess = false;
							switch (DrareVel.Int2EnumExtension.Int2Enum<Holiday_Definition_Option>(holiday.Option, Holiday_Definition_Option.SPECIFIC))
							{
								default:
								case Holiday_Definition_Option.SPECIFIC:
									if (holiday.Year.HasValue)
									{
										if (holiday.Year.Value != dtCheck.Year)
											continue;
									}
									// Month is stored zero-based. For example, Month 0 with Day 1
									// matches January 1st, and only in holiday.Year when a year is
									// set.
									if ((holiday.Month + 1) != dtCheck.Month)
										continue;
									if (holiday.Day != dtCheck.Day)
										continue;
									dtHolidays.Add(dtCheck);
									break;
								case Holiday_Definition_Option.MONTHLY:
									if (dtCheck.Month != (holiday.MonthOfWeekDay + 1))
										continue;
									switch (dtCheck.DayOfWeek)
									{
										case DayOfWeek.Sunday:
											if (holiday.MonthWeekDay != 0)
												continue;
											break;
										case DayOfWeek.Monday:
											if (holiday.MonthWeekDay != 1)
												continue;
											break;
										case DayOfWeek.Tuesday:
											if (holiday.MonthWeekDay != 2)
												continue;
											break;
										case DayOfWeek.Wednesday:
											if (holiday.MonthWeekDay != 3)
												continue;
											break;
										case DayOfWeek.Thursday:
											if (holiday.MonthWeekDay != 4)
												continue;
											break;
										case DayOfWeek.Friday:
											if (holiday.MonthWeekDay != 5)
												continue;
											break;
										case DayOfWeek.Saturday:
											if (holiday.MonthWeekDay != 6)
												continue;
											break;
									}

									// Values 0–3 pick the first to fourth occurrence. For example,
									// day 10 gives (10+6)/7 = 2, which is the second occurrence,
									// so it needs MonthWeekDayNumber 1. Values of 4 or more mean
									// the last occurrence, which is the one where a week later is
									// in another month.
									if (holiday.MonthWeekDayNumber < 4)
										bSuccess = (dtCheck.Day + 6) / 7 == holiday.MonthWeekDayNumber + 1;
									else
									{
										DateTime dt2 = dtCheck + TimeSpan.FromDays(7);
										bSuccess = (dt2.Month != dtCheck.Month);
									}
									if (!bSuccess)
										continue;
									dtHolidays.Add(dtCheck);
									break;
								case Holiday_Definition_Option.ADVANCED:
									string error;
									bSuccess = TestPS(dtCheck, holiday.PSScript, out error);
									if (bSuccess)
										dtHolidays.Add(dtCheck);
									if (!string.IsNullOrEmpty(error))
									{
										// A failing script is logged only once per definition
										// name, even though it fails for each day of the year.
										if (faultyHolidays.IndexOf(holiday.name) < 0)
										{
											log.ErrorFormat("Failed to test holiday definition '{0}' ({1})", holiday.name, error);
											faultyHolidays.Add(holiday.name);
										}
									}
									break;
							}
						}
					}
					lock (cacheHoliday)
						cacheHoliday[year] = dtHolidays;
				}
				foreach (DateTime dtHoliday in dtHolidays)
				{
					if ((dt.Year == dtHoliday.Year) && (dt.Month == dtHoliday.Month)
						&& (dt.Day == dtHoliday.Day))
						return true;
				}
			}
			catch (Exception se)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, se.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", se.StackTrace);
			}
			return false;
		}

		/// <summary>
		/// Month is zero-based, and Year is checked only when it is set.
		/// </summary>
		private static bool TestSimple(CalendarTable calendar, DateTime dt)
		{
			if (dt.Day != calendar.Day)
				return false;
			if ((dt.Month) != calendar.Month + 1)
				return false;
			if (calendar.Year.HasValue)
			{
				if (calendar.Year.Value != dt.Year)
					return false;
			}
			return true;
		}

		/// <summary>
		/// An interval of 0 or 1 matches every day. Otherwise the day must be a whole multiple of
		/// the interval after StartDateTime, or after the record's local modify date. For example,
		/// with a start on Jan 1 and an interval of 3, Jan 4 gives 3 % 3 = 0 and matches. Dates
		/// before the start also match at multiples, because -3 % 3 is 0.
		/// </summary>
		private static bool TestDayInterval(CalendarTable calendar, DateTime dt)
		{
			if (calendar.DayInterval <= 1)
				return true;

			DateTime dtCheck = (calendar.StartDateTime.HasValue) ? calendar.StartDateTime.Value.Date :
				calendar.record_header.modify_time_utc.ToLocalTime().Date;
			return (((int)(dt.Date - dtCheck).TotalDays % calendar.DayInterval) == 0);
		}

		private static bool TestWeekDay(CalendarTable calendar, DateTime dt)
		{
			switch (dt.DayOfWeek)
			{
				case DayOfWeek.Sunday:
					return calendar.Sunday;
				case DayOfWeek.Monday:
					return calendar.Monday;
				case DayOfWeek.Tuesday:
					return calendar.Tuesday;
				case DayOfWeek.Wednesday:
					return calendar.Wednesday;
				case DayOfWeek.Thursday:
					return calendar.Thursday;
				case DayOfWeek.Friday:
					return calendar.Friday;
				case DayOfWeek.Saturday:
					return calendar.Saturday;
			}
			return false;
		}

		/// <summary>
		/// First the month must be enabled. Then either the day of the month must equal MonthDate,
		/// or a weekday pattern is applied. MonthWeekDay 0–6 picks Sunday–Saturday, 7 and 8 accept
		/// Monday–Friday, and 9 accepts Saturday or Sunday.
		/// </summary>
		private static bool TestMonthly(CalendarTable calendar, DateTime dt)
		{
			switch (dt.Month)
			{
				case 1:
					if (!calendar.January)
						return false;
					break;
				case 2:
					if (!calendar.February)
						return false;
					break;
				case 3:
					if (!calendar.March)
						return false;
					break;
				case 4:
					if (!calendar.April)
						return false;
					break;
				case 5:
					if (!calendar.May)
						return false;
					break;
				case 6:
					if (!calendar.June)
						return false;
					break;
				case 7:
					if (!calendar.July)
						return false;
					break;
				case 8:
					if (!calendar.August)
						return false;
					break;
				case 9:
					if (!calendar.September)
						return false;
					break;
				case 10:
					if (!calendar.October)
						return false;
					break;
				case 11:
					if (!calendar.November)
						return false;
					break;
				case 12:
					if (!calendar.December)
						return false;
					break;
			}

			if (DrareVel.Int2EnumExtension.Int2Enum<Calendar_Definition_Monthly_Option>(calendar.MonthlyOption, Calendar_Definition_Monthly_Option.MONTH_DATE) == Calendar_Definition_Monthly_Option.MONTH_DATE)
				return (dt.Day == calendar.MonthDate);

			switch (dt.DayOfWeek)
			{
				case DayOfWeek.Sunday:
					if ((calendar.MonthWeekDay != 0) && (calendar.MonthWeekDay != 9))
						return false;
					break;
				case DayOfWeek.Monday:
					if ((calendar.MonthWeekDay != 1) && (calendar.MonthWeekDay != 7) &&
						(calendar.MonthWeekDay != 8))
						return false;
					break;
				case DayOfWeek.Tuesday:
					if ((calendar.MonthWeekDay != 2) && (calendar.MonthWeekDay != 7) &&
						(calendar.MonthWeekDay != 8))
						return false;
					break;
				case DayOfWeek.Wednesday:
					if ((calendar.MonthWeekDay != 3) && (calendar.MonthWeekDay != 7) &&
						(calendar.MonthWeekDay != 8))
						return false;
					break;
				case DayOfWeek.Thursday:
					if ((calendar.MonthWeekDay != 4) && (calendar.MonthWeekDay != 7) &&
						(calendar.MonthWeekDay != 8))
						return false;
					break;
				case DayOfWeek.Friday:
					if ((calendar.MonthWeekDay != 5) && (calendar.MonthWeekDay != 7) &&
						(calendar.MonthWeekDay != 8))
						return false;
					break;
				case DayOfWeek.Saturday:
					if ((calendar.MonthWeekDay != 6) && (calendar.MonthWeekDay != 9))
						return false;
					break;
			}

			// Value 7 counts Monday–Friday days. MonthWeekDayNumber n below 4 means the (n+1)-th
			// such day of the month, and 4 or more means the last one.
			if (calendar.MonthWeekDay == 7)
			{
				DateTime dtCheck;
				// Steps backwards, counting only weekdays, until n+1 of them are counted. The day
				// is the (n+1)-th weekday when exactly that count reaches the previous month. For
				// example, with n=1 and Tuesday the 2nd after Monday the 1st: Monday is in the
				// same month, the weekend is skipped, and Friday is in the previous month, so the
				// result is true. Reaching the previous month already at count n means dt is an
				// earlier weekday, so the result is false.
				if (calendar.MonthWeekDayNumber < 4)
				{
					dtCheck = dt;
					int i = 0;
					while (i <= calendar.MonthWeekDayNumber)
					{
						dtCheck = dtCheck.AddDays(-1);
						if ((dtCheck.DayOfWeek == DayOfWeek.Saturday) ||
							(dtCheck.DayOfWeek == DayOfWeek.Sunday))
							continue;
						i++;
						if ((i == calendar.MonthWeekDayNumber) && (dtCheck.Month != dt.Month))
							return false;
					}
					return (dtCheck.Month != dt.Month);
				}
				// For the last weekday, the next Monday–Friday day after dt must fall in another
				// month.
				dtCheck = dt;
				do
				{
					dtCheck = dtCheck.AddDays(1);
				} while ((dtCheck.DayOfWeek == DayOfWeek.Saturday) ||
						(dtCheck.DayOfWeek == DayOfWeek.Sunday));
				return (dtCheck.Month != dt.Month);
			}
			else if ((calendar.MonthWeekDay == 8) || (calendar.MonthWeekDay == 9))
			{
				// Values 8 and 9 use 7-day blocks instead of occurrences. n below 4 requires days
				// 7n+1 to 7n+7. For example, with n=1, day 10 passes because day 10 minus 14 days
				// is in the previous month and day 10 minus 7 days is the 3rd. Otherwise the day
				// must be within the last 7 days of the month.
				int weekNumber = calendar.MonthWeekDayNumber;
				DateTime dtCheck;
				if (weekNumber < 4)
				{
					dtCheck = dt - TimeSpan.FromDays((weekNumber + 1) * 7);
					if (dtCheck.Month == dt.Month)
						return false;
					if (weekNumber > 0)
					{
						dtCheck = dt - TimeSpan.FromDays(weekNumber * 7);
						if (dtCheck.Month != dt.Month)
							return false;
					}
				}
				else
				{
					dtCheck = dt + TimeSpan.FromDays(7);
					if (dtCheck.Month == dt.Month)
						return false;
				}
			}
			else
			{
				// A single named weekday uses the same occurrence arithmetic as the MONTHLY
				// holiday rule.
				if (calendar.MonthWeekDayNumber < 4)
					return ((dt.Day + 6) / 7 == calendar.MonthWeekDayNumber + 1);
				DateTime dt2 = dt + TimeSpan.FromDays(7);
				return (dt2.Month != dt.Month);
			}
			return true;
		}

		/// <summary>
		/// Evaluates only the calendar's own rule, without its holiday option. bExclude inverts
		/// every result except a script error and an unknown option, which both return false
		/// directly.
		/// </summary>
		private static bool TestBase(CAL_DataContext context, CalendarTable calendar, DateTime dt, 
			int recursiveLevel, out string error, ref List<string> dependent_calendars)
		{
			bool bResult = false;
			error = string.Empty;
			switch (DrareVel.Int2EnumExtension.Int2Enum<Calendar_Definition_Option>(calendar.Option, Calendar_Definition_Option.ALL_DAY))
			{
				case Calendar_Definition_Option.ALL_DAY:
					bResult = true;
					break;
				case Calendar_Definition_Option.SPECIFIC:
					bResult = TestSimple(calendar, dt);
					break;
				case Calendar_Definition_Option.DAILY:
					bResult = TestDayInterval(calendar, dt);
					break;
				case Calendar_Definition_Option.WEEKLY:
					bResult = TestWeekDay(calendar, dt);
					break;
				case Calendar_Definition_Option.MONTHLY:
					bResult = TestMonthly(calendar, dt);
					break;
				case Calendar_Definition_Option.ADVANCED:
					bResult = TestPS(dt, calendar.PSScript, out error);
					if (!string.IsNullOrEmpty(error))
						return false;
					break;
				case Calendar_Definition_Option.HOLIDAY:
					bResult = IsHoliday(context, dt);
					break;
				case Calendar_Definition_Option.RECURSIVE:
					// Names are split on commas without trimming, so each must equal a calendar
					// name exactly. A match on any excluded calendar makes the result false.
					// Otherwise the result is true if any calendar in OtherCalendars matches.
					List<string> calendars = (calendar.ExcludeCalendars == null) ? null : calendar.ExcludeCalendars.Split(',').ToList();
					int numberOfRecursive = recursiveLevel;
					if (TestRecursiveCalendars(context, calendars, dt, 
						out error, ref numberOfRecursive, ref dependent_calendars))
						bResult = false;
					else
					{
						calendars = (calendar.OtherCalendars == null) ? null : calendar.OtherCalendars.Split(',').ToList();
						bResult = TestRecursiveCalendars(context, calendars, dt, out error, 
							ref numberOfRecursive, ref dependent_calendars);
					}
					break;
				default:
					return false;
			}
			if (calendar.bExclude)
				bResult = !bResult;
			return bResult;
		}

		/// <summary>
		/// Returns true at the first child calendar whose base rule accepts dt. Each child name
		/// found is added once to dependent_calendars. A missing name sets error and the loop goes
		/// on, but a later child's TestBase call can overwrite that message. Nesting deeper than 10
		/// levels returns false. Children are tested with TestBase only, so their own holiday
		/// options are not applied.
		/// </summary>
		private static bool TestRecursiveCalendars(CAL_DataContext context, List<string> calendars,
			DateTime dt, out string error, ref int recursiveLevel, ref List<string> dependent_calendars)
		{
			error = string.Empty;
			if ((calendars == null) || (calendars.Count <= 0))
				return false;
			if (recursiveLevel > 10)
				return false;
			foreach (string child in calendars)
			{
				CalendarTable td = context.calendars.Where(s => s.name == child).FirstOrDefault();
				if (td != null)
				{
					if (dependent_calendars.IndexOf(child) < 0)
						dependent_calendars.Add(child);
					if (TestBase(context, td, dt, recursiveLevel + 1, out error, ref dependent_calendars))
						return true;
				}
				else
					error = string.Format("Recursively used Calendar definition '{0}' does not exist", child);
			}
			return false;
		}

		/// <summary>
		/// A day the rule accepts is OK, unless the holiday option is anything other than ALLOWED
		/// and the day is a holiday. A day the rule rejects can still be OK if a matching holiday
		/// nearby was shifted onto it.
		/// </summary>
		public static bool IsDayOK(CAL_DataContext context, CalendarTable calendar, 
			DateTime dt, out string error, ref List<string> dependent_calendars)
		{
			error = string.Empty;
			try
			{
				if (!TestBase(context, calendar, dt, 0, out error, ref dependent_calendars))
				{
					if (!string.IsNullOrEmpty(error))
						return false;

					// With ALLOWED or SKIP_COMPLETELY, nothing is shifted, so a day the rule
					// rejects stays rejected.
					switch (DrareVel.Int2EnumExtension.Int2Enum<Calendar_Holiday_Option>(calendar.HolidayOption, Calendar_Holiday_Option.ALLOWED))
					{
						case Calendar_Holiday_Option.ALLOWED:
						case Calendar_Holiday_Option.SKIP_COMPLETELY:
							return false;
					}
					// A holiday cannot receive a shifted holiday.
					if (IsHoliday(context, dt))
						return false;

					switch (DrareVel.Int2EnumExtension.Int2Enum<Calendar_Holiday_Option>(calendar.HolidayOption, Calendar_Holiday_Option.ALLOWED))
					{
						case Calendar_Holiday_Option.ALLOWED:
						case Calendar_Holiday_Option.SKIP_COMPLETELY:
							return false;
						// USE_NEXT_DAY looks at the day before. If that day matched the rule and
						// was a holiday, today is used instead. USE_PRIOR_DAY looks at the day
						// after in the same way.
						case Calendar_Holiday_Option.USE_NEXT_DAY:
							dt = dt.AddDays(-1);
							break;
						case Calendar_Holiday_Option.USE_PRIOR_DAY:
							dt = dt.AddDays(1);
							break;
						// Walks back across weekends and holidays, and stops at the first plain
						// working day. For example, with a Friday rule where that Friday is a
						// holiday, Monday walks back through Sunday and Saturday. It then finds
						// Friday matching and a holiday, and returns true.
						case Calendar_Holiday_Option.USE_NEXT_WORKDAY:
							if ((dt.DayOfWeek == DayOfWeek.Sunday) || (dt.DayOfWeek == DayOfWeek.Saturday))
								return false;
							do
							{
								dt = dt.AddDays(-1);
								if (TestBase(context, calendar, dt, 0, out error, ref dependent_calendars) && IsHoliday(context, dt))
									return true;
							} while ((dt.DayOfWeek == DayOfWeek.Sunday) || (dt.DayOfWeek == DayOfWeek.Saturday) || IsHoliday(context, dt));
							return false;
						// Same as USE_NEXT_WORKDAY, but walks forward, so the holiday moves to the
						// preceding working day.
						case Calendar_Holiday_Option.USE_PRIOR_WORKDAY:
							if ((dt.DayOfWeek == DayOfWeek.Sunday) || (dt.DayOfWeek == DayOfWeek.Saturday))
								return false;
							do
							{
								dt = dt.AddDays(1);
								if (TestBase(context, calendar, dt, 0, out error, ref dependent_calendars) && IsHoliday(context, dt))
									return true;
							} while ((dt.DayOfWeek == DayOfWeek.Sunday) || (dt.DayOfWeek == DayOfWeek.Saturday) || IsHoliday(context, dt));
							return false;
						default:
							return false;
					}
					return (TestBase(context, calendar, dt, 0, out error, ref dependent_calendars) && IsHoliday(context, dt));
				}
				else
				{
					if (calendar.HolidayOption == (int)Calendar_Holiday_Option.ALLOWED)
						return true;
					return (!IsHoliday(context, dt));
				}
			}
			catch (Exception se)
			{
				error = se.Message;
				return false;
			}
		}

		/// <summary>
		/// Opens its own data context for the lookup and disposes it when done. A missing calendar
		/// name gives false with an error.
		/// </summary>
		public static bool IsDayOK(string name, DateTime dt, out string error, ref List<string> dependent_calendars)
		{
			error = string.Empty;
			try
			{
				using (CAL_DataContext context = CAL_COPIA.GetDbContext())
				{
					CalendarTable calendar = context.calendars.Where(s => s.name == name).FirstOrDefault();
					if (calendar == null)
					{
						error = "Calendar definition does not exist";
						return false;
					}
					return IsDayOK(context, calendar, dt, out error, ref dependent_calendars);
				}
			}
			catch (Exception se)
			{
				error = se.Message;
				return false;
			}
		}

		/// <summary>
		/// Starts with an empty dependency list, so the caller does not see which calendars were
		/// consulted.
		/// </summary>
		public static bool IsDayOK(string name, DateTime dt, out string error)
		{
			List<string> dependent_calendars = new List<string>();
			return IsDayOK(name, dt, out error, ref dependent_calendars);
		}
	}
}
