/*
 * Extension methods on DateTime that truncate times and compute reporting windows.
 * GetLastRangeStartUtc does most of the work. For a chosen unit, from minute up to year, it
 * returns the start of a window reaching lookback units back from endUtc. Through an out parameter
 * it also gives the window's end, which is either endUtc itself or one second before the current
 * unit began. When bUseUtc is false, the DAY-and-larger cases align boundaries in the machine's
 * local time zone and then convert back to UTC. StartOfWeek is used by the WEEK case to snap to
 * Sunday.
 */
using System;
using log4net;
using System.Data.SqlClient;

namespace DrareVel
{
    public static class DateTimeExtensions
    {
        //
        // Summary:
        //     Strips the seconds off a .NET date time structure
        public static DateTime DateTimeStripSeconds(this DateTime dt)
        {
            // Subtracting the remainder of Ticks modulo one minute also drops milliseconds, so
            // 21:45:10.500 becomes 21:45:00.000, and the Kind of the input is kept.
            return dt.AddTicks(-(dt.Ticks % TimeSpan.TicksPerMinute));
        }

        /// <summary>
        /// Returns midnight of the most recent startOfWeek day on or before dt; if dt already falls
        /// on that day, the result is dt's own date.
        /// </summary>
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // DayOfWeek runs from Sunday=0 to Saturday=6, so the difference is the number of days
            // to go back, and it is negative when startOfWeek comes later in the enum; Tuesday(2)
            // with Thursday(4) gives -2, and adding 7 gives 5 days back to the previous Thursday.
            int diff = dt.DayOfWeek - startOfWeek;
            if (diff < 0)
            {
                diff = diff + 7;
            }
            // .Date zeroes the time of day while keeping the Kind of dt.
            return dt.AddDays(-1 * diff).Date;            
        }

        /// <summary>
        /// Returns the start of a window lookback units before endUtc and writes the window's end
        /// to realEndUtc. realEndUtc starts as endUtc. When until_past_end is true, it is pulled
        /// back to one second before the start of the unit containing endUtc (for WEEK, to one
        /// second before start plus lookback weeks), so the window covers only whole past units.
        /// bUseUtc only changes the DAY and larger cases.
        /// </summary>
        public static DateTime GetLastRangeStartUtc(this DateTime endUtc, int lookback, REPORT_PAST_UNIT unit, bool until_past_end, out DateTime realEndUtc, bool bUseUtc = false)
        {
            DateTime range_starttUtc;
            // This default end is used whenever until_past_end is false, and always for
            // YEAR_TO_DATE.
            realEndUtc = endUtc;

            DateTime time_local;

            switch (unit)
            {
                case REPORT_PAST_UNIT.MINUTE:
                    // Rebuilding from the fields drops the seconds and stamps the value as UTC
                    // whatever its incoming Kind; with lookback 15 and endUtc 21:45:10 the start
                    // is 21:30:00 and, with until_past_end, realEndUtc is 21:44:59.
                    endUtc = new DateTime(endUtc.Year, endUtc.Month, endUtc.Day, endUtc.Hour, endUtc.Minute, 0, DateTimeKind.Utc); //08-13 21:45:10 -> 08-13 21:45:00
                    range_starttUtc = (endUtc.Subtract(TimeSpan.FromMinutes(lookback)));
                    if (until_past_end)
                    {
                        realEndUtc = endUtc;
                        // Stepping back one second makes the end fall inside the last whole past
                        // unit without reaching into the current one.
                        realEndUtc = realEndUtc.AddSeconds(-1);
                    }
                    break;
                case REPORT_PAST_UNIT.HOUR:
                    // Same as MINUTE at hour granularity: 21:45:10 with lookback 2 gives a start
                    // of 19:00:00 and, with until_past_end, an end of 20:59:59.
                    endUtc = new DateTime(endUtc.Year, endUtc.Month, endUtc.Day, endUtc.Hour, 0, 0, DateTimeKind.Utc);
                    range_starttUtc = (endUtc.Subtract (TimeSpan.FromHours(lookback)));
                    if (until_past_end)
                    {
                        realEndUtc = endUtc;
                        realEndUtc = realEndUtc.AddSeconds(-1);
                    }                    
                    break;
                case REPORT_PAST_UNIT.DAY:
                    if (bUseUtc)
                    {
                        // Whole days are subtracted before truncating, so lookback 1 with endUtc
                        // on the 2nd at 10:00 starts on the 1st at 00:00.
                        range_starttUtc = endUtc.Subtract(TimeSpan.FromDays(lookback)).Date;
                    }
                    else
                    {
                        // ToLocalTime treats an Unspecified Kind as UTC; the boundary is local
                        // midnight converted back to UTC, so the resulting UTC start can carry a
                        // non-zero hour.
                        time_local = endUtc.Subtract(TimeSpan.FromDays(lookback));
                        time_local = time_local.ToLocalTime();
                        time_local = time_local.Date;
                        range_starttUtc = time_local.ToUniversalTime();
                    }

                    if (until_past_end)
                    {
                        if (bUseUtc)
                        {
                            realEndUtc = endUtc.Date;
                        }
                        else
                        {
                            time_local = endUtc.ToLocalTime();
                            time_local = time_local.Date;
                            realEndUtc = time_local.ToUniversalTime();
                        }
                        // In UTC mode, endUtc on the 2nd at 10:00 gives an end of the 1st at
                        // 23:59:59.
                        realEndUtc = realEndUtc.AddSeconds(-1);
                    }

                    break;
                case REPORT_PAST_UNIT.WEEK:
                    // Stepping back 7*lookback days lands inside the target week, and StartOfWeek
                    // then snaps to that week's Sunday midnight.
                    DateTime temp = endUtc.Subtract(TimeSpan.FromDays(7 * lookback));
                    if (bUseUtc)
                    {                        
                        range_starttUtc = StartOfWeek(temp, DayOfWeek.Sunday);
                    }
                    else
                    {
                        temp = temp.ToLocalTime();
                        time_local = StartOfWeek(temp, DayOfWeek.Sunday);
                        range_starttUtc = time_local.ToUniversalTime();                        
                    }
                    if (until_past_end)
                    {
                        // The end is derived from the start rather than from endUtc: for lookback
                        // 1 with endUtc on a Wednesday, the start is the previous week's Sunday
                        // and the end is the Saturday at 23:59:59 just before the current week's
                        // Sunday.
                        realEndUtc = range_starttUtc.AddDays(7 * lookback);
                        realEndUtc = realEndUtc.AddSeconds(-1);
                    }
                    break;
                case REPORT_PAST_UNIT.MONTH:
                    DateTime dt2;
                    if (bUseUtc)
                    {
                        dt2 = endUtc;
                    }
                    else
                    {
                        dt2 = endUtc.ToLocalTime();
                    }
                    int this_year = dt2.Year;
                    int this_month = dt2.Month;

                    if (until_past_end)
                    {
                        if (bUseUtc)
                        {
                            // The end is one second before the first of endUtc's month; any endUtc
                            // in March gives the last day of February at 23:59:59.
                            time_local = new DateTime(this_year, this_month, 1, 0, 0, 0, DateTimeKind.Utc);
                            realEndUtc = time_local.AddSeconds(-1);                            
                        }
                        else
                        {
                            // The value is built with Unspecified Kind, which ToUniversalTime
                            // treats as local, so the local month boundary minus one second is
                            // converted to UTC.
                            time_local = new DateTime(this_year, this_month, 1, 0, 0, 0);
                            time_local = time_local.AddSeconds(-1);
                            realEndUtc = time_local.ToUniversalTime();                            
                        }
                    }

                    // Walks back one month per lookback step and wraps the year: from March with
                    // lookback 3 it visits February, January and then December of the previous
                    // year, giving a start of 1 December.
                    for (int i = 0; i < lookback; i++ )
                    {
                        if (this_month> 1)
                        {
                            this_month--;
                        }
                        else
                        {
                            this_year--;
                            this_month = 12;
                        }
                    }
                    if (bUseUtc)
                    {
                        range_starttUtc = new DateTime(this_year, this_month, 1, 0, 0, 0, DateTimeKind.Utc);
                    }
                    else
                    {
                        time_local = new DateTime(this_year, this_month, 1, 0, 0, 0);                        
                        range_starttUtc = time_local.ToUniversalTime();                        
                    }
                    break;
                case REPORT_PAST_UNIT.QUATER:
                    DateTime dt;
                    if (bUseUtc)
                    {
                        dt = endUtc;
                    }
                    else
                    {
                        dt = endUtc.ToLocalTime();
                    } 

                    int this_year2 = dt.Year;
                    int this_month2 = dt.Month;
                    bool until_set = false;

                    // Each pass moves to the first month of the previous quarter. From May the
                    // first pass gives January, because May's quarter starts in April, and each
                    // later pass steps back a full quarter, so January becomes October of the
                    // prior year.
                    for (int i = 0; i < lookback; i++)
                    {
                        if (this_month2 <= 3)
                        {
                            this_month2 = 10;
                            this_year2--;
                        }
                        else if (this_month2 <= 6)
                        {
                            this_month2 = 1;
                        }
                        else if (this_month2 <= 9)
                        {
                            this_month2 = 4;
                        }
                        else
                        {
                            this_month2 = 7;
                        }
                        // Only the first pass sets the end, so realEndUtc marks the end of the
                        // quarter just before the one containing endUtc; May with lookback 2 ends
                        // on 31 March at 23:59:59 and starts on 1 October of the previous year.
                        if (!until_set)
                        {
                            until_set = true;
                            if (until_past_end)
                            {
                                switch (this_month2)
                                {
                                    case 1:
                                        if (bUseUtc)
                                        {
                                            time_local = new DateTime(this_year2, 4, 1, 0, 0, 0, DateTimeKind.Utc);
                                            realEndUtc = time_local.AddSeconds(-1);
                                        }
                                        else
                                        {
                                            time_local = new DateTime(this_year2, 4, 1, 0, 0, 0);
                                            time_local = time_local.AddSeconds(-1);
                                            realEndUtc = time_local.ToUniversalTime();
                                        }
                                        break;
                                    case 4:                            
                                        if (bUseUtc)
                                        {
                                            time_local = new DateTime(this_year2, 7, 1, 0, 0, 0, DateTimeKind.Utc);
                                            realEndUtc = time_local.AddSeconds(-1);
                                        }
                                        else
                                        {
                                            time_local = new DateTime(this_year2, 7, 1, 0, 0, 0);
                                            time_local = time_local.AddSeconds(-1);
                                            realEndUtc = time_local.ToUniversalTime();
                                        }
                                        break;
                                    case 7:
                                        if (bUseUtc)
                                        {
                                            time_local = new DateTime(this_year2, 10, 1, 0, 0, 0, DateTimeKind.Utc);
                                            realEndUtc = time_local.AddSeconds(-1);
                                        }
                                        else
                                        {
                                            time_local = new DateTime(this_year2, 10, 1, 0, 0, 0);
                                            time_local = time_local.AddSeconds(-1);
                                            realEndUtc = time_local.ToUniversalTime();
                                        }
                                        break;
                                    // The year was already decremented when stepping back from the
                                    // first quarter, so the end of the October quarter falls in
                                    // this_year2 + 1.
                                    case 10:
                                        if (bUseUtc)
                                        {
                                            time_local = new DateTime(this_year2 + 1, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                            realEndUtc = time_local.AddSeconds(-1);
                                        }
                                        else
                                        {
                                            time_local = new DateTime(this_year2 + 1, 1, 1, 0, 0, 0);
                                            time_local = time_local.AddSeconds(-1);
                                            realEndUtc = time_local.ToUniversalTime();
                                        }
                                        break;
                                }
                            }                                                      
                        }                        
                    }
                    // With lookback 0 the loop never runs, so the start is the first of endUtc's
                    // own month and realEndUtc stays endUtc.
                    if (bUseUtc)
                    {
                        range_starttUtc = new DateTime(this_year2, this_month2, 1, 0, 0, 0, DateTimeKind.Utc);
                    }
                    else
                    {
                        time_local = new DateTime(this_year2, this_month2, 1, 0, 0, 0);                        
                        range_starttUtc = time_local.ToUniversalTime();                        
                    } 
                    break;
                case REPORT_PAST_UNIT.YEAR:

                    DateTime dt3;
                    if (bUseUtc)
                    {
                        dt3 = endUtc;
                    }
                    else
                    {
                        dt3 = endUtc.ToLocalTime();
                    }

                    // The start is 1 January of the year lookback years back, and lookback 0 means
                    // endUtc's own year.
                    int this_year3 = dt3.Year - lookback;
                    if (bUseUtc)
                    {
                        range_starttUtc = new DateTime(this_year3, 1, 1, 0, 0, 0, DateTimeKind.Utc);                        
                    }
                    else
                    {
                        time_local = new DateTime(this_year3, 1, 1, 0, 0, 0);
                        range_starttUtc = time_local.ToUniversalTime();                        
                    }
                    if (until_past_end)
                    {
                        if (bUseUtc)
                        {
                            // The end is 31 December at 23:59:59 of the year before endUtc's year.
                            time_local = new DateTime(dt3.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                            realEndUtc = time_local.AddSeconds(-1);
                        }
                        else
                        {
                            // Here the local midnight is converted to UTC before the second is
                            // subtracted, whereas the MONTH and QUATER cases subtract first.
                            time_local = new DateTime(dt3.Year, 1, 1, 0, 0, 0);
                            time_local = time_local.ToUniversalTime();
                            realEndUtc = time_local.AddSeconds(-1);
                        }
                    }
                    break;
                // Starts at 1 January of endUtc's year, ignores lookback and until_past_end, and
                // ends at endUtc itself.
                case REPORT_PAST_UNIT.YEAR_TO_DATE:
                    DateTime dt4;
                    if (bUseUtc)
                    {
                        dt4 = endUtc;
                    }
                    else
                    {
                        dt4 = endUtc.ToLocalTime();
                    } 
                    if (bUseUtc)
                    {
                        range_starttUtc = new DateTime(dt4.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);                        
                    }
                    else
                    {
                        time_local = new DateTime(dt4.Year, 1, 1, 0, 0, 0);
                        range_starttUtc = time_local.ToUniversalTime();                        
                    }
                    realEndUtc = endUtc;
                    break;
                // Any other unit is handled like HOUR.
                default:
                    time_local = endUtc;
                    endUtc = new DateTime(endUtc.Year, endUtc.Month, endUtc.Day, endUtc.Hour, 0, 0, DateTimeKind.Utc);//08-13 21:00:00
                    range_starttUtc = endUtc.Subtract(TimeSpan.FromHours(lookback));
                    if (until_past_end)
                    {
                        realEndUtc = endUtc;
                        realEndUtc = realEndUtc.AddSeconds(-1);
                    }
                    break;
            }
            return range_starttUtc;
        }
    }
}
