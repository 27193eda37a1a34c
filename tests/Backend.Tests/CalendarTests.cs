/*
 * Tests CAL_COPIA against new SQLite files in a temporary folder for each test: creating and
 * repairing the schema, add, get, update and delete with record locks and audit logs,
 * FenroVo.Test.IsDayOK's weekday and holiday rules, and JSON export and import of calendars.
 * NewSqlite points CAL_COPIA's static settings at a new file and creates the tables; every later
 * call uses that file until NewSqlite runs again. The SQL Server Compact case runs SceRun in a
 * separate AppDomain, where CAL_COPIA's statics are apart from this domain's.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CAL_DAL;
using CAL_DATA.Models;
using DrareVel;
using GarroLia;
using RalriTor;
using RalriTor.Helper;
using ValdaBex.XferData;
using Xunit;

namespace Backend.Tests
{
    // The calendar stack on the database framework: 154 CAL_COPIA over 192 (SQLite) and 103 (SCE on the stubs/ stand-in),
    // 097 FenroVo's rules engine and 132's JSON backup/restore. CAL_COPIA keeps its settings in statics: one test at a time.
    [Collection("CAL_COPIA")]
    public class CalendarTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one class instance for each fact, so each test has its own folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "cal-" + Guid.NewGuid().ToString("N"));

        public CalendarTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            // Errors are swallowed so that cleanup never fails a test.
            try { File.Delete(dir + "\\VALNEVO_CALENDAR.json"); Directory.Delete(dir, true); } catch { } // without MONO_IOMAP the JSON lies beside dir
        }

        /// <summary>
        /// Points CAL_COPIA at a new SQLite file and lets CheckDatabase create the tables; a second
        /// call moves all later calls to the new file.
        /// </summary>
        string NewSqlite(string name)
        {
            string path = Path.Combine(dir, name);
            Assert.True(CAL_COPIA.Initialize(CAL_DBType.SQLite, CAL_COPIA.GetSqliteJson(path), null));
            Assert.True(CAL_COPIA.CheckDatabase());
            return path;
        }

        /// <summary>
        /// Monday to Friday set and the weekend left false; the holiday option decides what happens
        /// to a weekday that is a holiday.
        /// </summary>
        static CalendarTable Weekdays(string name, Calendar_Holiday_Option holidays) => new CalendarTable
        {
            name = name, Option = (int)Calendar_Definition_Option.WEEKLY, HolidayOption = (int)holidays,
            Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true
        };

        /// <summary>
        /// Months count from 0 here: the rules test treats Month 0, Day 1 as the first day of the
        /// year.
        /// </summary>
        static HolidayTable NewYear() => new HolidayTable { name = "New Year", Option = (int)Holiday_Definition_Option.SPECIFIC, Month = 0, Day = 1 };

        [Fact]
        public void SqliteInitCreatesTablesAndCrudKeepsLockAndAudit()
        {
            NewSqlite("cal.db");
            using (var context = CAL_COPIA.GetDbContext())
            {
                var tables = context.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                Assert.Contains("VALNEVO_CALENDAR", tables);
                Assert.Contains("VALNEVO_HOLIDAY", tables);
            }

            Assert.Equal(1, CAL_COPIA.Add(Weekdays("Weekdays", Calendar_Holiday_Option.SKIP_COMPLETELY)));
            Assert.Equal(1, CAL_COPIA.Add(NewYear()));
            var read = CAL_COPIA.Get<CalendarTable>(c => c.name == "Weekdays");
            Assert.True(read.Monday && !read.Sunday);
            // The stored checksum equals one recomputed from the row's fields, so Add fills the
            // header from the data it writes.
            Assert.Equal(read.calculateCheckSum(), read.record_header.md5_checksum);

            // Lock, update under the lock with an audit user, release.
            var audit = new List<DbAuditLog>();
            // A DETAILED audit user whose external save callback collects the logs into the list;
            // the user string puts a domain before the backslash.
            var user = new DbAuditUser { user = @"CORP\alice", workstation = "WS1", level = DbAuditLogLevel.DETAILED, fnExternalSaveAuditLogs = (logs, batch, u) => audit.AddRange(logs) };
            using (var context = CAL_COPIA.GetDbContext(user))
            {
                // requireLock marks the row as held. A separate Get outside this context also sees
                // it held, so the lock is stored in the row itself.
                var locked = CAL_COPIA.Get<CalendarTable>(context, c => c.name == "Weekdays", requireLock: true);
                Assert.Equal(LockStatus.LOCK_STATUS_HELD, locked.record_lock.status);
                Assert.Equal(LockStatus.LOCK_STATUS_HELD, CAL_COPIA.Get<CalendarTable>(c => c.name == "Weekdays").record_lock.status);
                // Cleared so that only the update's log is counted.
                audit.Clear();
                // Update takes a setter and a filter and returns the number of rows changed; it
                // runs in the context that holds the lock.
                Assert.Equal(1, CAL_COPIA.Update<CalendarTable>(context, (ctx, c) => c.Saturday = true, c => c.name == "Weekdays", user));
            }
            var log = Assert.Single(audit);
            Assert.Equal(DbAuditLogOperation.UPDATE, log.operation);
            // Values are logged as strings: the Saturday flag goes from "False" to "True".
            var value = Assert.Single(log.values, v => v.PropertyName == "Saturday");
            Assert.Equal("False", value.originalValue);
            Assert.Equal("True", value.currentValue);

            // The row stays LOCK_STATUS_HELD until it is released.
            CAL_COPIA.ReleaseLock<CalendarTable>(c => c.name == "Weekdays");
            var updated = CAL_COPIA.Get<CalendarTable>(c => c.name == "Weekdays");
            Assert.True(updated.Saturday);
            Assert.Equal(LockStatus.LOCK_STATUS_FREE, updated.record_lock.status);
            // The audit user string is split at the backslash: the part after it becomes
            // modify_user and the part before it modify_domain.
            Assert.Equal("alice", updated.record_header.modify_user);
            Assert.Equal("CORP", updated.record_header.modify_domain);

            // Delete returns the number of rows removed, and both tables end empty.
            Assert.Equal(1, CAL_COPIA.Delete<CalendarTable>(c => c.name == "Weekdays"));
            Assert.Equal(1, CAL_COPIA.Delete<HolidayTable>(c => c.name == "New Year"));
            Assert.Empty(CAL_COPIA.Query<CalendarTable>());
            Assert.Empty(CAL_COPIA.Query<HolidayTable>());
        }

        [Fact]
        public void SqliteCheckAddsAMissingRequiredTextColumnToATableWithRows()
        {
            // a holiday table from before the NAME column, holding a row: the check adds the column and keeps the row
            NewSqlite("old.db");
            Assert.Equal(1, CAL_COPIA.Add(NewYear()));
            using (var context = CAL_COPIA.GetDbContext())
            {
                // The index on NAME is dropped first, because SQLite refuses to drop a column that
                // an index uses.
                context.Database.ExecuteSqlCommand("DROP INDEX [IX_NAME_A8EBC2EB-164E-43CC-8DE1-92EA7A65A6AE]");
                context.Database.ExecuteSqlCommand("ALTER TABLE VALNEVO_HOLIDAY DROP COLUMN NAME");
            }

            // The check must add a required text column to a table that already holds a row, and
            // the row is kept with its Option intact.
            Assert.True(CAL_COPIA.CheckDatabase());
            Assert.Equal(Holiday_Definition_Option.SPECIFIC, (Holiday_Definition_Option)Assert.Single(CAL_COPIA.Query<HolidayTable>()).Option);
        }

        [Fact]
        public void SqliteCheckAddsAMissingRequiredDateTimeColumn()
        {
            // a holiday table from before the MODIFY_TIME_UTC column, holding a row: the check adds the column and keeps the row
            NewSqlite("old-time.db");
            Assert.Equal(1, CAL_COPIA.Add(NewYear()));
            using (var context = CAL_COPIA.GetDbContext())
                context.Database.ExecuteSqlCommand("ALTER TABLE VALNEVO_HOLIDAY DROP COLUMN MODIFY_TIME_UTC");

            // The required date-time column is added back while the existing row, and its name,
            // are kept.
            Assert.True(CAL_COPIA.CheckDatabase());
            Assert.Equal("New Year", Assert.Single(CAL_COPIA.Query<HolidayTable>()).name);
        }

        [Fact]
        public void LockHeldByAnotherProcessIsRefusedUntilStale()
        {
            NewSqlite("lock.db");
            var cal = Weekdays("Locked", Calendar_Holiday_Option.ALLOWED);
            // A lock held from another machine with process id -1 and stamped now, so it belongs
            // to neither this process nor a stale holder.
            cal.record_lock = new STLock { status = LockStatus.LOCK_STATUS_HELD, user = "bob", domain = "CORP", machine = "OTHER", process_id = -1, lock_time_utc = DateTime.UtcNow };
            CAL_COPIA.Add(cal);

            // Asking for the lock while someone else holds it throws, and the message names the
            // holder's domain and user.
            var ex = Assert.ThrowsAny<Exception>(() => CAL_COPIA.Get<CalendarTable>(c => c.name == "Locked", requireLock: true));
            Assert.Contains("locked by CORP\\bob", ex.Message);

            // A lock older than lock_stale_minutes is taken over.
            CAL_COPIA.Update<CalendarTable>((ctx, c) => c.record_lock.lock_time_utc = DateTime.UtcNow.AddMinutes(-GlobalVariables.g_lock_stale_minutes - 1), c => c.name == "Locked");
            var stolen = CAL_COPIA.Get<CalendarTable>(c => c.name == "Locked", requireLock: true);
            // The stale lock is taken over by the current user.
            Assert.Equal(Environment.UserName, stolen.record_lock.user);
        }

        [Fact]
        public void IsDayOkFollowsWeekdaysAndHolidays()
        {
            NewSqlite("rules.db");
            CAL_COPIA.Add(Weekdays("Weekdays", Calendar_Holiday_Option.SKIP_COMPLETELY));
            CAL_COPIA.Add(Weekdays("WeekdaysEvenHolidays", Calendar_Holiday_Option.ALLOWED));
            CAL_COPIA.Add(NewYear());
            // MonthOfWeekDay 8, MonthWeekDay 1 and MonthWeekDayNumber 0 are read by the asserts
            // below as the first Monday of September.
            CAL_COPIA.Add(new HolidayTable { name = "Labour Day", Option = (int)Holiday_Definition_Option.MONTHLY, MonthOfWeekDay = 8, MonthWeekDay = 1, MonthWeekDayNumber = 0 });

            string error;
            // On a SKIP_COMPLETELY calendar a day passes only if it is a selected weekday and not
            // a holiday.
            Assert.True(FenroVo.Test.IsDayOK("Weekdays", new DateTime(2026, 1, 6), out error)); // Tuesday
            Assert.False(FenroVo.Test.IsDayOK("Weekdays", new DateTime(2026, 1, 3), out error)); // Saturday
            Assert.False(FenroVo.Test.IsDayOK("Weekdays", new DateTime(2026, 1, 1), out error)); // Thursday, holiday
            // ALLOWED keeps a selected weekday even when it is a holiday.
            Assert.True(FenroVo.Test.IsDayOK("WeekdaysEvenHolidays", new DateTime(2026, 1, 1), out error));
            Assert.False(FenroVo.Test.IsDayOK("Weekdays", new DateTime(2026, 9, 7), out error)); // first Monday of September
            // The next Monday of that month is no holiday, so it passes.
            Assert.True(FenroVo.Test.IsDayOK("Weekdays", new DateTime(2026, 9, 14), out error));

            // a Monday rule shifted to the work day before it, a Friday rule to the work day after it: weekends and holidays are passed over
            CAL_COPIA.Add(new CalendarTable { name = "Mondays", Option = (int)Calendar_Definition_Option.WEEKLY, HolidayOption = (int)Calendar_Holiday_Option.USE_PRIOR_WORKDAY, Monday = true });
            CAL_COPIA.Add(new CalendarTable { name = "Fridays", Option = (int)Calendar_Definition_Option.WEEKLY, HolidayOption = (int)Calendar_Holiday_Option.USE_NEXT_WORKDAY, Friday = true });
            foreach (int day in new[] { 3, 9, 12 }) // Saturday, Friday, Monday
                CAL_COPIA.Add(new HolidayTable { name = "Jan " + day, Option = (int)Holiday_Definition_Option.SPECIFIC, Month = 0, Day = day });
            // USE_PRIOR_WORKDAY moves only a Monday that is a holiday; the Monday that follows
            // this Friday is not one, so the Friday does not stand in for it.
            Assert.False(FenroVo.Test.IsDayOK("Mondays", new DateTime(2026, 1, 2), out error)); // Friday before a Saturday holiday, Monday 5th no holiday
            // The holiday Monday moves back past the weekend and past the holiday Friday, and
            // lands on the Thursday.
            Assert.True(FenroVo.Test.IsDayOK("Mondays", new DateTime(2026, 1, 8), out error)); // Thursday before holidays Friday 9th and Monday 12th
            // The holiday Friday moves forward past the weekend and past the holiday Monday, and
            // lands on the Tuesday.
            Assert.True(FenroVo.Test.IsDayOK("Fridays", new DateTime(2026, 1, 13), out error)); // Tuesday after them
            CAL_COPIA.Add(new CalendarTable { name = "FridaysNextDay", Option = (int)Calendar_Definition_Option.WEEKLY, HolidayOption = (int)Calendar_Holiday_Option.USE_NEXT_DAY, Friday = true });
            // USE_NEXT_DAY moves the holiday Friday to the very next day, a Saturday, without
            // skipping days off.
            Assert.True(FenroVo.Test.IsDayOK("FridaysNextDay", new DateTime(2026, 1, 10), out error)); // Saturday after the Friday holiday

            // An unknown calendar returns false and sets the error text rather than throwing.
            Assert.False(FenroVo.Test.IsDayOK("Missing", new DateTime(2026, 1, 6), out error));
            Assert.Equal("Calendar definition does not exist", error);
        }

        [Fact]
        public void CalendarXferExportsJsonAndImportsIntoEmptyDatabase()
        {
            NewSqlite("source.db");
            CAL_COPIA.Add(Weekdays("Weekdays", Calendar_Holiday_Option.SKIP_COMPLETELY));
            CAL_COPIA.Add(new CalendarTable { name = "Every3Days", Option = (int)Calendar_Definition_Option.DAILY, DayInterval = 3 });

            var metadata = new Dictionary<string, OmegaXferDataInfo>();
            Assert.True(OmegaXferDataJson.ExportOneSqlTable<CalendarXferDataJson>(dir, true, metadata));
            string json = File.ReadAllText(dir + "\\" + "VALNEVO_CALENDAR.json");
            Assert.Contains("\"Every3Days\"", json);
            // The metadata holds a row count for each exported table, keyed by the table's name.
            Assert.Equal(2, metadata["VALNEVO_CALENDAR"].rowCount);

            NewSqlite("target.db");
            Assert.Empty(CAL_COPIA.Query<CalendarTable>());
            // RESTORE into the empty target brings back both calendars with their fields.
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<CalendarXferDataJson>(dir, true, OmegaRestoreOption.RESTORE,
                null, Guid.NewGuid(), false, false, null, null, metadata));

            var restored = CAL_COPIA.Query<CalendarTable>().OrderBy(c => c.name).ToList();
            Assert.Equal(new[] { "Every3Days", "Weekdays" }, restored.Select(c => c.name));
            Assert.Equal(3, restored[0].DayInterval);
            Assert.True(restored[1].Friday);

            // an overwrite of the names chosen keeps the other calendars
            CAL_COPIA.Add(new CalendarTable { name = "Every5Days", Option = (int)Calendar_Definition_Option.DAILY, DayInterval = 5 });
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<CalendarXferDataJson>(dir, true, OmegaRestoreOption.OVERWRITE,
                null, Guid.NewGuid(), false, false, null, new List<string> { "Weekdays" }, metadata));
            Assert.Equal(new[] { "Every3Days", "Every5Days", "Weekdays" }, CAL_COPIA.Query<CalendarTable>().Select(c => c.name).OrderBy(n => n));
        }

        // Keep Both: a restored calendar that meets a changed one of its name takes a name that no other restored calendar has
        [Fact]
        public void CalendarKeepBothRestoreRenamesToAFreeName()
        {
            NewSqlite("backup.db");
            CAL_COPIA.Add(Weekdays("Weekdays", Calendar_Holiday_Option.SKIP_COMPLETELY));
            // The backup holds both Weekdays and Weekdays_1, so a renamed copy cannot take the _1
            // name.
            CAL_COPIA.Add(Weekdays("Weekdays_1", Calendar_Holiday_Option.ALLOWED));
            var metadata = new Dictionary<string, OmegaXferDataInfo>();
            Assert.True(OmegaXferDataJson.ExportOneSqlTable<CalendarXferDataJson>(dir, true, metadata));

            NewSqlite("live.db");
            CAL_COPIA.Add(Weekdays("Weekdays", Calendar_Holiday_Option.ALLOWED));
            // The restored Weekdays has a different holiday option from the live one, so RENAME
            // keeps the live row and adds the restored one as Weekdays_2, while Weekdays_1 comes
            // back under its own name.
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<CalendarXferDataJson>(dir, true, OmegaRestoreOption.RENAME,
                null, Guid.NewGuid(), false, false, null, null, metadata));
            Assert.Equal(new[] { "Weekdays", "Weekdays_1", "Weekdays_2" }, CAL_COPIA.Query<CalendarTable>().Select(c => c.name).OrderBy(n => n));
        }

        [Fact]
        public void SceSettingRunsOnTheStandIn()
        {
            // EF allows one DbConfiguration per AppDomain: the SCE context runs in a domain of its own
            // (not unloaded: Mono aborts unloading a domain that loaded the native SQLite library).
            var domain = AppDomain.CreateDomain("sce", null, AppDomain.CurrentDomain.SetupInformation);
            // SceRun derives from MarshalByRefObject, so CreateInstanceAndUnwrap builds it in the
            // new domain and returns a proxy; Crud then runs there with that domain's own statics.
            var run = (SceRun)domain.CreateInstanceAndUnwrap(typeof(SceRun).Assembly.FullName, typeof(SceRun).FullName);
            // The whole sequence is checked through one summary string, so only a plain string
            // crosses back from the other domain.
            Assert.Equal("tables:True added:1 locked:LOCK_STATUS_HELD updated:True deleted:1 left:0", run.Crud(Path.Combine(dir, "cal.sdf")));
        }

        public class SceRun : MarshalByRefObject
        {
            /// <summary>
            /// Initializes CAL_COPIA for SQL Server Compact on the given .sdf file, then adds a
            /// row, gets it under a lock, updates it, reads it back and deletes it, reporting each
            /// result in one string. tables is true only if setup succeeded and the file exists.
            /// </summary>
            public string Crud(string sdf)
            {
                bool tables = CAL_COPIA.Initialize(CAL_DBType.SQLServerCompact, CAL_COPIA.GetSqlServerCompactJson(sdf), null) && CAL_COPIA.CheckDatabase();
                int added = CAL_COPIA.Add(Weekdays("Weekdays", Calendar_Holiday_Option.ALLOWED));
                var locked = CAL_COPIA.Get<CalendarTable>(c => c.name == "Weekdays", requireLock: true);
                // The update runs while this process still holds the lock taken by the Get, and it
                // succeeds.
                CAL_COPIA.Update<CalendarTable>((ctx, c) => c.Sunday = true, c => c.name == "Weekdays");
                bool updated = CAL_COPIA.Get<CalendarTable>(c => c.name == "Weekdays").Sunday;
                int deleted = CAL_COPIA.Delete<CalendarTable>(c => c.name == "Weekdays");
                return $"tables:{tables && File.Exists(sdf)} added:{added} locked:{locked.record_lock.status} updated:{updated} deleted:{deleted} left:{CAL_COPIA.Query<CalendarTable>().Count}";
            }
        }
    }
}
