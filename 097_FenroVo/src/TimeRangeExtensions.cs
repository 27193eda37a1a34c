/*
 * Decides whether a moment lies in an allowed daily time window, optionally limited to days that a
 * named calendar accepts. dtNextTest is set to the local time at which the answer may next change.
 */
using DrareVel;
using log4net;
using System;
using System.Reflection;

namespace FenroVo
{
	public static class TimeRangeExtensions
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static bool IsDateTimeOK(this Use_Time_Range UseTimeRange)
		{
			DateTime dt;
			return IsDateTimeOK(UseTimeRange, out dt);
		}

		public static bool IsDateTimeOK(this Use_Time_Range UseTimeRange, out DateTime dtNextTest)
		{
			return IsDateTimeOK(UseTimeRange, DateTime.Now, out dtNextTest);
		}

		/// <summary>
		/// Without both times set, every moment is OK. A calendar rejection gives false with
		/// dtNextTest at the next midnight. bWithinTimeRange chooses whether inside or outside the
		/// window counts as OK. Any exception is logged and gives false.
		/// </summary>
		public static bool IsDateTimeOK(this Use_Time_Range UseTimeRange, DateTime dt, out DateTime dtNextTest)
		{
			dtNextTest = dt.Date.Add(TimeSpan.FromDays(1));
			try
			{
				if ((UseTimeRange.StartTime == null) || (UseTimeRange.EndTime == null))
					return true;
				if (!string.IsNullOrEmpty(UseTimeRange.Calendar))
				{
					string error;
					if (!Test.IsDayOK(UseTimeRange.Calendar, dt, out error))
					{
						if (!string.IsNullOrEmpty(error))
							log.ErrorFormat("Error when testing Calendar '{0}' ({1})", UseTimeRange.Calendar, error);
						return false;
					}
				}
				DateTime st = UseTimeRange.StartTime.Value;
				DateTime et = UseTimeRange.EndTime.Value;

				DateTime dtLocal = ((UseTimeRange.bUseUtc) ? dt.ToUniversalTime() : dt.ToLocalTime());
				// The window is rebuilt on dt's own date, using only the hour, minute and second
				// of StartTime and EndTime, in UTC or local time as bUseUtc selects.
				DateTime dtStart = new DateTime(dtLocal.Year, dtLocal.Month, dtLocal.Day, st.Hour, st.Minute, st.Second, ((UseTimeRange.bUseUtc) ? DateTimeKind.Utc : DateTimeKind.Local));
				DateTime dtEnd = new DateTime(dtLocal.Year, dtLocal.Month, dtLocal.Day, et.Hour, et.Minute, et.Second, ((UseTimeRange.bUseUtc) ? DateTimeKind.Utc : DateTimeKind.Local));
				if (dtStart <= dtEnd)
				{
					if (dtLocal < dtStart)
					{
						dtNextTest = dtStart.ToLocalTime();
						return (!UseTimeRange.bWithinTimeRange);
					}
					if (dtLocal >= dtEnd)
					{
						dtNextTest = dtStart.Add(TimeSpan.FromDays(1)).ToLocalTime();
						return (!UseTimeRange.bWithinTimeRange);
					}
					dtNextTest = dtEnd.ToLocalTime();
					return UseTimeRange.bWithinTimeRange;
				}
				// Here start is after end, so the window wraps midnight. For example, with
				// 22:00–06:00, 23:00 is at or after the start, so it is inside, and the next test
				// is at 06:00 tomorrow. At 12:00 the time is outside, and the next test is at
				// 22:00 today.
				if (dtLocal < dtEnd)
				{
					dtNextTest = dtEnd.ToLocalTime();
					return UseTimeRange.bWithinTimeRange;
				}
				if (dtLocal >= dtStart)
				{
					dtNextTest = dtEnd.Add(TimeSpan.FromDays(1)).ToLocalTime();
					return UseTimeRange.bWithinTimeRange;
				}
				dtNextTest = dtStart.ToLocalTime();
				return (!UseTimeRange.bWithinTimeRange);
			}
			catch (Exception se)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, se.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", se.StackTrace);
			}
			return false;
		}
	}
}
