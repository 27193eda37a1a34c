/*
 * Runs the alert manager end to end against new SQLite files in a temporary folder for each test.
 * NewSqlite points AAM_COPIA's static settings at a file and creates the schema, so it must run
 * before any row is added. DropWorkOrder sets ProgramDll's home folder and engine alias and writes
 * a .WO file; ProcessWorkOrders and ProcessDueAlerts are then called, and the tests read back
 * console events, memos, escalation and delay rows, and the mail and SMS work orders left for
 * sending. Later tests move alerts and macros through the JSON transfer classes, and the last two
 * start AAMMain and AAMSvc as mono child processes and poll for what they do.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using AAM_DAL;
using AAM_DATA.Models;
using AAMCommon;
using AAMHelper;
using AAMHelper.XferData;
using AAMMainDll;
using RalriTor;
using AAMWO;
using Xunit;

namespace Backend.Tests
{
    // The alert manager (AAM): 001 AAM_COPIA over 003 (SQLite), 005 helper, 175 AAMMain and 130 AAMSvc.
    // AAM_COPIA keeps its settings in statics: one test at a time.
    [Collection("AAM_COPIA")]
    public class AlertManagerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each fact, so every test gets its own folder of
        /// databases and work orders; the N format gives 32 hex digits with no dashes.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "aam-" + Guid.NewGuid().ToString("N"));

        public AlertManagerTests() { Directory.CreateDirectory(dir); }

        /// <summary>
        /// Deletes the folder and everything in it; any error is swallowed so that cleanup never
        /// turns a passing test into a failure.
        /// </summary>
        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        /// <summary>
        /// Points AAM_COPIA's static settings at a new SQLite file under the test folder, lets
        /// CheckDatabase create the tables, and returns the path. A second call moves every later
        /// AAM_COPIA call to the new file, which is how the transfer tests switch from a source
        /// database to a target.
        /// </summary>
        string NewSqlite(string name)
        {
            string path = Path.Combine(dir, name);
            Assert.True(AAM_COPIA.Initialize(AAM_DBType.SQLite, AAM_COPIA.GetSqliteJson(path), null));
            Assert.True(AAM_COPIA.CheckDatabase());
            return path;
        }

        /// <summary>
        /// The subject and message are the $SUMMARY$ and $MESSAGE$ placeholders, and To may be a
        /// plain address or an &amp;RM_ macro name that is expanded when the alert fires.
        /// </summary>
        static AlertEmailTable EmailAlert(string name, string to) => new AlertEmailTable
        {
            name = name, alert_type = "EMAIL", To = to, Subject = "$SUMMARY$", MessageText = "$MESSAGE$"
        };

        [Fact]
        public void SqliteCheckDatabaseCreatesTablesAndKeepsAnAlert()
        {
            NewSqlite("aam.db");
            using (var context = AAM_COPIA.GetDbContext())
            {
                var tables = context.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                // Only tables with the VALNEVO_AAM_ prefix are counted, so SQLite's own tables are
                // left out; the schema check is expected to create 36 of them.
                Assert.Equal(36, tables.Count(t => t.StartsWith("VALNEVO_AAM_")));
                // a check of the map comes to its child tables and makes a lost one again
                context.Database.ExecuteSqlCommand("DROP TABLE VALNEVO_AAM_MAP_STICKER");
                // CheckObjectDB on MapTable returns true after it has recreated the dropped child
                // table, and the next line finds that table in sqlite_master once.
                Assert.True(AAM_COPIA.CheckObjectDB<MapTable>());
                Assert.Equal(1L, context.Database.SqlQuery<long>("SELECT count(*) FROM sqlite_master WHERE name = 'VALNEVO_AAM_MAP_STICKER'").Single());
            }

            // Add returns the number of rows written, so 1 means the alert was stored.
            Assert.Equal(1, AAM_COPIA.Add(EmailAlert("Mail Ops", "ops@example.com")));
            var read = AAM_COPIA.Get<AlertTable>(a => a.name == "Mail Ops");
            // A read through the base AlertTable still yields an AlertEmailTable, so the alert's
            // kind and its email fields survive the round trip.
            var mail = Assert.IsType<AlertEmailTable>(read);
            Assert.Equal("ops@example.com", mail.To);
            // Query with two type arguments reads through the base set and keeps only email
            // alerts; Single also proves that no duplicate row was written.
            Assert.Equal("ops@example.com", Assert.Single(AAM_COPIA.Query<AlertEmailTable, AlertTable>(a => a.name == "Mail Ops")).To);
            // Add fills the record header's md5 checksum, so the value is never left empty.
            Assert.False(string.IsNullOrEmpty(mail.record_header.md5_checksum));
        }
    
        // AAMMain's work-order loop, on a home folder of its own
        void DropWorkOrder(string name, params WOBase[] reqs)
        {
            // Both values are statics. WODir and the mail and SMS folders are read only after
            // g_HomeDir is set, and each of them lies under that home folder.
            ProgramDll.g_HomeDir = dir;
            ProgramDll.g_EngineAlias = "ENG1";
            Directory.CreateDirectory(ProgramDll.WODir);
            var wo = new AAMWorkOrder { Vendor = "Tests" };
            wo.Collection.AddRange(reqs);
            // err carries the reason shown in the assert message if writing the work order fails.
            Assert.True(wo.WriteWO(Path.Combine(ProgramDll.WODir, name), true, out string err), err);
        }

        /// <summary>
        /// Each call gets a new Uuid, so even two requests for the same rule are separate requests.
        /// The summary is the rule followed by " broken", which the SMS text is later checked
        /// against, and each alert name becomes one alert request.
        /// </summary>
        static FireEventReq Fire(string rule, params string[] alerts) => new FireEventReq
        {
            Uuid = Guid.NewGuid(), Machine = "SRV1", Relator = "Monitor", Rule = rule, Summary = rule + " broken", Message = rule + " detail",
            Alert_Collection = alerts.Select(a => new AAM_Alert_Request { Name = a }).ToList()
        };

        /// <summary>
        /// Loads instances, their alert memos and the user memos eagerly, because the context is
        /// disposed before the caller reads them; Single throws if the rule has no event or more
        /// than one.
        /// </summary>
        static EventConsoleTable Event(string rule)
        {
            using (var ctx = AAM_COPIA.GetDbContext())
                return ctx.eventconsoles.Include("eventinstances.eventalertmemos").Include("eventusermemos").Single(e => e.Rule == rule);
        }

        [Fact]
        public void FireWorkOrderPostsEventAndLeavesMailAndSmsWorkOrders()
        {
            NewSqlite("aam.db");
            // The macro holds one address, so the email alert that names &RM_OPS must expand to
            // that one address in the mail work order.
            AAM_COPIA.Add(new MacroEmailTable { name = "&RM_OPS", macroemailitems = new List<MacroEmailItemTable>
                { new MacroEmailItemTable { uuid = Guid.NewGuid(), EmailAddress = "ops@example.com", Rank = 1 } } });
            AAM_COPIA.Add(EmailAlert("Mail Ops", "&RM_OPS"));
            // Two numbers separated by a semicolon and a space; the SMS work order is expected to
            // hold them as two separate entries without the spaces.
            AAM_COPIA.Add(new AlertSMSTable { name = "Text Ops", alert_type = "SMS", PhoneNumber = "+100; +200" });
            // "Nowhere" names no stored alert, so its memo records a failure while the other two
            // alerts still fire.
            DropWorkOrder("fire.WO", Fire("CPU", "Mail Ops", "Text Ops", "Nowhere"));

            // The loop returns the number of requests it handled (one fire request here) and
            // removes the work-order file it consumed, which leaves WODir empty.
            Assert.Equal(1, ProgramDll.ProcessWorkOrders());
            Assert.Empty(Directory.GetFiles(ProgramDll.WODir));

            var ev = Event("CPU");
            // A newly fired event stays PENDING until it is answered or resolved.
            Assert.Equal((int)AAM_Console_Event_Status.PENDING, ev.Status);
            // A first occurrence makes one instance; keying the memos by alert name lets each
            // alert's status be checked on its own.
            var memos = ev.eventinstances.Single().eventalertmemos.ToDictionary(m => m.AlertName);
            Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Mail Ops"].AlertFireStatus);
            Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Text Ops"].AlertFireStatus);
            Assert.Equal((int)AAM_Console_Alert_Status.FAILURE, memos["Nowhere"].AlertFireStatus);

            // the generators' own reader takes the work orders
            WOBase ReadOne(string folder)
            {
                string wo = Assert.Single(Directory.GetFiles(folder, "*.WO"));
                Assert.True(AAMWorkOrder.ReadWO(wo, false, AAMWorkOrder.AAMWorkOrderType.MIXED_REQ, out _, out _, out _, out List<WOBase> reqs, out string err, out _), err);
                return Assert.Single(reqs);
            }
            var mail = Assert.IsType<MailWOReq>(ReadOne(ProgramDll.MailWODir));
            Assert.Equal("ops@example.com", mail.Recipients);
            // The mail request carries the console event's uuid, which ties the sent mail back to
            // its event.
            Assert.Equal(ev.uuid, mail.EventUUID);
            var sms = Assert.IsType<SMSWOReq>(ReadOne(ProgramDll.SMSWODir));
            // "+100; +200" becomes two entries, with the separator and the space removed.
            Assert.Equal(new[] { "+100", "+200" }, sms.arrPhoneNumber);
            // The SMS text is the event summary, not the longer message.
            Assert.Equal("CPU broken", sms.Message);
        }

        [Fact]
        public void ResolveAndAnswerWorkOrdersChangeTheirEvents()
        {
            NewSqlite("aam.db");
            // One work order holds two fire requests, and the loop counts each request, so it
            // returns 2.
            DropWorkOrder("fire.WO", Fire("CPU"), Fire("DISK"));
            Assert.Equal(2, ProgramDll.ProcessWorkOrders());
            Guid disk = Event("DISK").uuid;

            // The answer finds its event by uuid and the resolve finds its event by machine and
            // rule; both requests sit in one file and each counts once.
            DropWorkOrder("answer.WO", new AnswerEventReq { Uuid = Guid.NewGuid(), EventUuid = disk, Memo = "on it" },
                                       new ResolveEventReq { Uuid = Guid.NewGuid(), Machine = "SRV1", Rule = "CPU", OKDetail = "back to normal" });
            Assert.Equal(2, ProgramDll.ProcessWorkOrders());

            var answered = Event("DISK");
            Assert.Equal((int)AAM_Console_Event_Status.ANSWERED, answered.Status);
            // Answering stamps AnswerTimeUtc and stores the answer's memo as the event's one user
            // memo.
            Assert.NotNull(answered.AnswerTimeUtc);
            Assert.Equal("on it", answered.eventusermemos.Single().Memo);
            var resolved = Event("CPU");
            Assert.Equal((int)AAM_Console_Event_Status.RESOLVED, resolved.Status);
            // The resolve request's OKDetail text is stored as the resolved event's user memo.
            Assert.Equal("back to normal", resolved.eventusermemos.Single().Memo);

            // a new occurrence of a resolved event opens a new console event; one of a pending event adds an instance
            DropWorkOrder("again.WO", Fire("CPU"), Fire("DISK"));
            Assert.Equal(2, ProgramDll.ProcessWorkOrders());
            using (var ctx = AAM_COPIA.GetDbContext())
            {
                // The resolved CPU event is joined by a new one, giving two. The answered DISK
                // event remains a single event that takes the repeat as a second instance.
                Assert.Equal(2, ctx.eventconsoles.Count(e => e.Rule == "CPU"));
                Assert.Equal(2, ctx.eventconsoles.Include("eventinstances").Single(e => e.Rule == "DISK").eventinstances.Count);
            }
        }

        [Fact]
        public void MalformedWorkOrderIsSetAsideAndOccurrenceThresholdHoldsThePost()
        {
            NewSqlite("aam.db");
            // No DropWorkOrder call here, so the home folder is set by hand before WODir is used.
            ProgramDll.g_HomeDir = dir;
            Directory.CreateDirectory(ProgramDll.WODir);
            // An XML document that is never closed, so it cannot be read as a work order.
            File.WriteAllText(Path.Combine(ProgramDll.WODir, "broken.WO"), "<AAM_WORKORDERS><WORKORDERS>");
            // A file that fails to parse counts as no handled requests and is renamed with a .BAD
            // suffix appended to its full name.
            Assert.Equal(0, ProgramDll.ProcessWorkOrders());
            Assert.True(File.Exists(Path.Combine(ProgramDll.WODir, "broken.WO.BAD")));

            var twice = Fire("MEM");
            // With AlertAfterOccurTimes at 2, the first occurrence posts no console event; the
            // next assert checks that none exists yet.
            twice.AlertAfterOccurTimes = 2;
            DropWorkOrder("first.WO", twice);
            ProgramDll.ProcessWorkOrders();
            using (var ctx = AAM_COPIA.GetDbContext())
                Assert.Empty(ctx.eventconsoles.Where(e => e.Rule == "MEM"));
            // The same request object is sent again, with the same machine, rule and Uuid; this
            // second occurrence reaches the threshold and posts the event as PENDING.
            DropWorkOrder("second.WO", twice);
            ProgramDll.ProcessWorkOrders();
            Assert.Equal((int)AAM_Console_Event_Status.PENDING, Event("MEM").Status);
        }
    
        // A test alert fires its command under the work order's variables, with no console event, and answers in <wo>.WR
        [Fact]
        public void TestAlertWorkOrderFiresItsAlertAndAnswers()
        {
            NewSqlite("aam.db");
            string file = Path.Combine(dir, "alert.txt");
            // The command runs through sh -c, so the shell expands $TESTVAR and writes its value
            // into the file, whose path is built into the argument string.
            AAM_COPIA.Add(new AlertCommandTable { name = "Touch", alert_type = "COMMANDS", Command = "sh", Arguments = "-c \"echo $TESTVAR > " + file + "\"", Timeout = 30 });
            var test = new TestAlertReq { Uuid = Guid.NewGuid(), AlertName = "Touch", Machine = "SRV1" };
            // The variable is supplied only through the work order, never set in this process.
            test.EnvironmentVariable_Collection.Add(new FireEventEnvironmentVar { Key = "TESTVAR", Value = "from-wo" });
            DropWorkOrder("test.WO", test);

            Assert.Equal(1, ProgramDll.ProcessWorkOrders());
            Assert.Equal("from-wo", File.ReadAllText(file).Trim());
            // After the run the variable is absent from this process's environment, so the work
            // order's variables do not stay behind for later work.
            Assert.Null(Environment.GetEnvironmentVariable("TESTVAR"));
            Assert.Empty(AAM_COPIA.Query<EventConsoleTable>());
            // The answer file has the work order's name with a .WR extension and sits in the same
            // WODir; it is read with the same reader as the work orders.
            Assert.True(AAMWorkOrder.ReadWO(Path.Combine(ProgramDll.WODir, "test.WR"), false, AAMWorkOrder.AAMWorkOrderType.MIXED_REQ, out _, out _, out _, out List<WOBase> reqs, out string err, out _), err);
            var response = Assert.IsType<WOResponse>(Assert.Single(reqs));
            // The response carries the request's Uuid so that it can be matched to the request,
            // and it is not flagged critical.
            Assert.Equal(test.Uuid, response.Uuid);
            Assert.False(response.bCritical);
        }

        /// <summary>
        /// ToList reads every escalation row before the short-lived context is disposed.
        /// </summary>
        static List<EscalationAlertTable> Escalations()
        {
            using (var ctx = AAM_COPIA.GetDbContext())
                return ctx.Set<EscalationAlertTable>().ToList();
        }

        // Escalations are rows due after their minutes (0 here: due at once); the loop fires them, moves a repeating one on, and an answer drops them
        [Fact]
        public void EscalationsFireWhenDueRepeatAndStopWhenTheEventIsAnswered()
        {
            NewSqlite("aam.db");
            AAM_COPIA.Add(new AlertSMSTable { name = "Text Ops", alert_type = "SMS", PhoneNumber = "+100" });
            AAM_COPIA.Add(new AlertSMSTable { name = "Text Boss", alert_type = "SMS", PhoneNumber = "+200" });
            var fire = Fire("CPU");
            // Three escalations: Text Ops due at once and repeating every minute, Text Boss due at
            // once with no repeat, and Text Boss again after 60 minutes. The first due pass should
            // therefore fire two of them and leave the third waiting.
            fire.Escalation_Collection.Add(new AAM_Escalation_Request { AfterMinutes = 0, RepeatMinutes = 1, Name = "Text Ops" });
            fire.Escalation_Collection.Add(new AAM_Escalation_Request { AfterMinutes = 0, Name = "Text Boss" });
            fire.Escalation_Collection.Add(new AAM_Escalation_Request { AfterMinutes = 60, Name = "Text Boss" });
            DropWorkOrder("fire.WO", fire);
            Assert.Equal(1, ProgramDll.ProcessWorkOrders());
            // Posting the event stores one row for each escalation request, and none of them fires
            // yet.
            Assert.Equal(3, Escalations().Count);

            // Taken before the due pass so that the repeating row's next time can be bounded from
            // below and above.
            DateTime before = DateTime.UtcNow;
            // The two rows with AfterMinutes 0 are due; each one fires and leaves an SMS work
            // order.
            Assert.Equal(2, ProgramDll.ProcessDueAlerts());
            Assert.Equal(2, Directory.GetFiles(ProgramDll.SMSWODir, "*.WO").Length);
            // The request named no direct alerts, so every memo on the instance comes from an
            // escalation and is marked as one.
            Assert.All(Event("CPU").eventinstances.Single().eventalertmemos, m => Assert.True(m.bEscalation));
            // The immediate row without a repeat is gone. What remains is the repeating row
            // (RepeatMinutes has a value) and the 60-minute row (no value), so the two keys differ
            // and ToDictionary does not throw.
            var rows = Escalations().ToDictionary(r => r.RepeatMinutes.HasValue);
            Assert.Equal(2, rows.Count);
            // RepeatMinutes 1 moves the next fire to about 60 seconds after the pass; the window
            // from 50 to 70 seconds allows for the time the pass itself took.
            Assert.InRange(rows[true].NextFireTimeUtc, before.AddSeconds(50), before.AddSeconds(70));
            // Nothing is due right after the pass: one row waits about a minute and the other an
            // hour.
            Assert.Equal(0, ProgramDll.ProcessDueAlerts());

            DropWorkOrder("answer.WO", new AnswerEventReq { Uuid = Guid.NewGuid(), EventUuid = Event("CPU").uuid });
            Assert.Equal(1, ProgramDll.ProcessWorkOrders());
            // Answering the event removes every escalation row still waiting for it, so neither
            // the repeat nor the 60-minute row will fire.
            Assert.Empty(Escalations());
        }

        // An alert fires inside its time range, is discarded outside it, and with FIRE_LATER waits as a row that the loop fires when due
        [Fact]
        public void AlertsFollowTheirTimeRangesAndDelayedOnesFireWhenDue()
        {
            NewSqlite("aam.db");
            foreach (string name in new[] { "Inside", "Outside", "Later" })
                AAM_COPIA.Add(new AlertSMSTable { name = name, alert_type = "SMS", PhoneNumber = "+100" });
            // One reference time for all the ranges, so the delay row's due time can be compared
            // with it.
            DateTime now = DateTime.UtcNow;
            // Each range is 60 minutes long and starts the given number of minutes from now:
            // Range(-30) runs from 30 minutes ago to 30 minutes ahead and contains now, while
            // Range(60) opens in an hour.
            DrareVel.Use_Time_Range Range(int from, bool later) => new DrareVel.Use_Time_Range { StartTime = now.AddMinutes(from), EndTime = now.AddMinutes(from + 60), bFireLater = later };
            var fire = Fire("CPU");
            fire.Alert_Collection.Add(new AAM_Alert_Request { Name = "Inside", UseTimeRange = Range(-30, false) });
            fire.Alert_Collection.Add(new AAM_Alert_Request { Name = "Outside", UseTimeRange = Range(60, false) });
            // Same closed window as Outside, but bFireLater keeps the alert as a delay row instead
            // of discarding it.
            fire.Alert_Collection.Add(new AAM_Alert_Request { Name = "Later", UseTimeRange = Range(60, true) });
            DropWorkOrder("fire.WO", fire);
            Assert.Equal(1, ProgramDll.ProcessWorkOrders());

            var memos = Event("CPU").eventinstances.Single().eventalertmemos.ToDictionary(m => m.AlertName);
            Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Inside"].AlertFireStatus);
            Assert.Equal((int)AAM_Console_Alert_Status.DISCARDED, memos["Outside"].AlertFireStatus);
            Assert.Equal((int)AAM_Console_Alert_Status.DELAYED, memos["Later"].AlertFireStatus);
            // Only the alert inside its range wrote an SMS work order.
            Assert.Single(Directory.GetFiles(ProgramDll.SMSWODir, "*.WO"));
            // The delay row is not due until its range opens, so the due pass fires nothing.
            Assert.Equal(0, ProgramDll.ProcessDueAlerts());

            using (var ctx = AAM_COPIA.GetDbContext())
            {
                var delay = ctx.Set<EventDelayAlertTable>().Single();
                Assert.Equal("Later", delay.AlertName);
                // The row's next test time is the start of its range, one hour from now, within a
                // second.
                Assert.InRange(delay.NextTestTimeUtc, now.AddMinutes(60).AddSeconds(-1), now.AddMinutes(60).AddSeconds(1));
                delay.NextTestTimeUtc = now.AddSeconds(-1);     // as when the range has opened
                ctx.SaveChanges();
            }
            // Once the row is due, the loop fires the alert, adds the second SMS work order and
            // deletes the row.
            Assert.Equal(1, ProgramDll.ProcessDueAlerts());
            Assert.Equal(2, Directory.GetFiles(ProgramDll.SMSWODir, "*.WO").Length);
            using (var ctx = AAM_COPIA.GetDbContext())
                Assert.Empty(ctx.Set<EventDelayAlertTable>());
        }

        [Fact]
        public void EmailMacroExpandsByTierWithFallbackAndNesting()
        {
            NewSqlite("aam.db");
            // Items choose addresses by tier through option and value_1. As the asserts below
            // show, EQUAL_TIER_AS 1 applies at tier 1, LOWER_TIER_THAN 1 applies at tier 2, and
            // FALLBACK applies when no tier is given; importance is reported from the items that
            // are picked.
            var oncall = new MacroEmailTable { name = "&RM_ONCALL", macroemailitems = new List<MacroEmailItemTable>
            {
                new MacroEmailItemTable { uuid = Guid.NewGuid(), EmailAddress = "first@example.com", option = (int)EmailMacroItemOption.EQUAL_TIER_AS, value_1 = 1, importance = 3, Rank = 1 },
                new MacroEmailItemTable { uuid = Guid.NewGuid(), EmailAddress = "boss@example.com", option = (int)EmailMacroItemOption.LOWER_TIER_THAN, value_1 = 1, importance = 1, Rank = 2 },
                new MacroEmailItemTable { uuid = Guid.NewGuid(), EmailAddress = "desk@example.com", option = (int)EmailMacroItemOption.FALLBACK, Rank = 3 },
                // only outside a range that spans the day: skipped, so its importance does not count either
                new MacroEmailItemTable { uuid = Guid.NewGuid(), EmailAddress = "night@example.com", option = (int)EmailMacroItemOption.EQUAL_TIER_AS, value_1 = 1, importance = 1, Rank = 4,
                    bWithinTimeRange = false, StartTime = new DateTime(2000, 1, 1), EndTime = new DateTime(2000, 1, 1, 23, 59, 59), bUseUtc = true },
            }};
            AAM_COPIA.Add(oncall);
            AAM_COPIA.Add(new MacroEmailTable { name = "&RM_TEAM", macroemailitems = new List<MacroEmailItemTable>
            {
                new MacroEmailItemTable { uuid = Guid.NewGuid(), EmailAddress = "&RM_ONCALL", Rank = 1 },
                new MacroEmailItemTable { uuid = Guid.NewGuid(), EmailAddress = "team@example.com", Rank = 2 },
            }});

            // ReplaceEmailAddressMacro rewrites the recipients in place and reports an importance
            // through its ref argument, so the local function starts the importance at 0 and
            // returns both values.
            string Expand(string recipients, int tier, out int importance)
            {
                importance = 0;
                Helper.ReplaceEmailAddressMacro(ref recipients, ref importance, tier);
                return recipients;
            }

            // At tier 1 the plain address stays ahead of the macro's tier-1 item and the list is
            // joined with commas and no spaces. Importance 3 is that item's value; the fourth item
            // also matches tier 1 but is skipped by its time range.
            Assert.Equal("ops@example.com,first@example.com", Expand("ops@example.com; &RM_ONCALL", 1, out int imp1));
            Assert.Equal(3, imp1);
            // At tier 2 only the LOWER_TIER_THAN item applies, so the result is its address alone
            // and the importance is its 1.
            Assert.Equal("boss@example.com", Expand("&RM_ONCALL", 2, out int imp2));
            Assert.Equal(1, imp2);
            // no tier item applies without a tier: the fallback address
            Assert.Equal("desk@example.com", Expand("&RM_ONCALL", 0, out _));
            // a macro inside a macro is expanded too
            Assert.Equal("team@example.com,first@example.com", string.Join(",", Expand("&RM_TEAM", 1, out _).Split(',').OrderByDescending(a => a.StartsWith("team"))));
        }

        // AAMMain opens the calendars with the alert manager's database: a macro item limited to a calendar that covers
        // today reaches its address, one limited to a calendar of no day is skipped
        [Fact]
        public void MailMacroItemsLimitedByCalendarsFollowTheCalendarsAAMMainOpens()
        {
            // OpenDatabase reads SQLConfig.xml from the folder it is given; here the file names
            // SQLite and a database file in the test folder.
            File.WriteAllText(Path.Combine(dir, "SQLConfig.xml"), "<SQL_SERVER_CONFIGURATION><SQL_TYPE>SQLite</SQL_TYPE><SQL_DATABASE>" + Path.Combine(dir, "aam.db") + "</SQL_DATABASE></SQL_SERVER_CONFIGURATION>");
            Assert.True(ProgramDll.OpenDatabase(dir));
            Assert.True(CAL_DAL.CAL_COPIA.CheckDatabase());     // the tables, as the setup makes them
            CAL_DAL.CAL_COPIA.Add(new CAL_DATA.Models.CalendarTable { name = "Every day", Option = (int)DrareVel.Calendar_Definition_Option.WEEKLY,
                Sunday = true, Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true });
            // A weekly calendar with no weekday set, so it covers no day at all.
            CAL_DAL.CAL_COPIA.Add(new CAL_DATA.Models.CalendarTable { name = "No day", Option = (int)DrareVel.Calendar_Definition_Option.WEEKLY });
            // The window runs from midnight to 86399 seconds later, one second before the next
            // midnight, in UTC, so the time of day never excludes an item and the calendar alone
            // decides.
            DateTime day = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            MacroEmailItemTable Item(string address, string calendar, int rank) => new MacroEmailItemTable { uuid = Guid.NewGuid(), EmailAddress = address, Rank = rank,
                bWithinTimeRange = true, StartTime = day, EndTime = day.AddSeconds(86399), Calendar = calendar, bUseUtc = true };
            AAM_COPIA.Add(new MacroEmailTable { name = "&RM_CAL", macroemailitems = new List<MacroEmailItemTable> { Item("daily@example.com", "Every day", 1), Item("never@example.com", "No day", 2) } });
            AAM_COPIA.Add(EmailAlert("Mail Cal", "&RM_CAL"));
            DropWorkOrder("fire.WO", Fire("CPU", "Mail Cal"));

            Assert.Equal(1, ProgramDll.ProcessWorkOrders());
            string wo = Assert.Single(Directory.GetFiles(ProgramDll.MailWODir, "*.WO"));
            Assert.True(AAMWorkOrder.ReadWO(wo, false, AAMWorkOrder.AAMWorkOrderType.MIXED_REQ, out _, out _, out _, out List<WOBase> reqs, out string err, out _), err);
            // Only the item tied to the every-day calendar is left after expansion.
            Assert.Equal("daily@example.com", Assert.IsType<MailWOReq>(Assert.Single(reqs)).Recipients);
        }

        [Fact]
        public void AlertsExportToJsonAndImportIntoEmptyDatabase()
        {
            NewSqlite("source.db");
            AAM_COPIA.Add(EmailAlert("Mail Ops", "ops@example.com"));
            AAM_COPIA.Add(new AlertCommandTable { name = "Restart", alert_type = "COMMANDS", Command = "restart.sh", Timeout = 30 });
            AAM_COPIA.Add(new AlertUnixActionTable { name = "Unix Fix", alert_type = "UNIX", Script = "fix.sh", Timeout = 30 });

            // The export fills this dictionary with each table's metadata, and the imports below
            // are given the same dictionary.
            var metadata = new Dictionary<string, OmegaXferDataInfo>();
            Assert.True(OmegaXferDataJson.ExportOneSqlTable<AlertXferDataJson>(dir, true, metadata));
            // The file path is the folder and the table name joined with a backslash, the same
            // form the export wrote.
            string json = File.ReadAllText(dir + "\\" + "VALNEVO_AAM_ALERT.json");
            Assert.Contains("\"Mail Ops\"", json);

            NewSqlite("target.db");
            // The target file is new, so the restore starts from no alerts.
            Assert.Empty(AAM_COPIA.Query<AlertTable>());
            // RESTORE into the empty database brings back all three alert kinds, each with its own
            // fields.
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<AlertXferDataJson>(dir, true, OmegaRestoreOption.RESTORE,
                null, Guid.NewGuid(), false, false, null, null, metadata));

            var restored = AAM_COPIA.Query<AlertTable>().OrderBy(a => a.name).ToList();
            Assert.Equal(new[] { "Mail Ops", "Restart", "Unix Fix" }, restored.Select(a => a.name));
            Assert.Equal("ops@example.com", Assert.IsType<AlertEmailTable>(restored[0]).To);
            Assert.Equal("restart.sh", Assert.IsType<AlertCommandTable>(restored[1]).Command);
            // a restore of a selected name keeps the alerts outside the selection
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<AlertXferDataJson>(dir, true, OmegaRestoreOption.OVERWRITE,
                null, Guid.NewGuid(), false, false, null, new List<string> { "Restart" }, metadata));
            Assert.Equal(new[] { "Mail Ops", "Restart", "Unix Fix" }, AAM_COPIA.Query<AlertTable>().Select(a => a.name).OrderBy(n => n));
            // the notification and correction groups restore what they export
            var groups = new[] { "notification", "correction" };
            // One export per group; when both groups are imported into an empty database, all
            // three alerts come back.
            foreach (var group in groups)
                Assert.True(OmegaXferDataJson.ExportOneSqlTable<AlertXferDataJson>(dir, true, metadata, null, group));
            // A third, empty database, so the restored rows can only come from the group files.
            NewSqlite("groups.db");
            foreach (var group in groups)
                Assert.True(OmegaXferDataJson.ImportOneSqlTable<AlertXferDataJson>(dir, true, OmegaRestoreOption.OVERWRITE,
                    null, Guid.NewGuid(), false, false, group, null, metadata));
            Assert.Equal(new[] { "Mail Ops", "Restart", "Unix Fix" }, AAM_COPIA.Query<AlertTable>().Select(a => a.name).OrderBy(n => n));
        }

        // Keep Both: a restored account or user macro that meets a changed one of its name is added under a new name
        [Fact]
        public void MacroKeepBothRestoreKeepsTheChangedMacro()
        {
            NewSqlite("backup.db");
            AAM_COPIA.Add(new MacroAccountTable { name = "&ACC", macroaccountitems = new List<MacroAccountItemTable>() });
            AAM_COPIA.Add(new MacroUserTable { name = "&USR", definition = "backup" });
            var metadata = new Dictionary<string, OmegaXferDataInfo>();
            Assert.True(OmegaXferDataJson.ExportOneSqlTable<MacroAccountXferDataJson>(dir, true, metadata));
            Assert.True(OmegaXferDataJson.ExportOneSqlTable<MacroUserXferDataJson>(dir, true, metadata));

            NewSqlite("live.db");
            AAM_COPIA.Add(new MacroAccountTable { name = "&ACC", macroaccountitems = new List<MacroAccountItemTable>() });
            // The live database already holds macros of both names, and the user macro's
            // definition differs from the one in the backup.
            AAM_COPIA.Add(new MacroUserTable { name = "&USR", definition = "live" });
            // RENAME keeps each live macro and adds the restored one with _1 appended to its name.
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<MacroAccountXferDataJson>(dir, true, OmegaRestoreOption.RENAME,
                null, Guid.NewGuid(), false, false, null, null, metadata));
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<MacroUserXferDataJson>(dir, true, OmegaRestoreOption.RENAME,
                null, Guid.NewGuid(), false, false, null, null, metadata));
            Assert.Equal(new[] { "&ACC", "&ACC_1" }, AAM_COPIA.Query<MacroAccountTable>().Select(m => m.name).OrderBy(n => n));
            Assert.Equal(new[] { "&USR", "&USR_1" }, AAM_COPIA.Query<MacroUserTable>().Select(m => m.name).OrderBy(n => n));
        }

        // An export that cannot read its table fails and leaves the last export file as it was
        [Fact]
        public void MacroExportFailsAndKeepsTheLastFileWhenTheDatabaseCannotBeRead()
        {
            NewSqlite("aam.db");
            AAM_COPIA.Add(new MacroEmailTable { name = "&RM_OPS", macroemailitems = new List<MacroEmailItemTable>
                { new MacroEmailItemTable { uuid = Guid.NewGuid(), EmailAddress = "ops@example.com", Rank = 1 } } });
            var metadata = new Dictionary<string, OmegaXferDataInfo>();
            Assert.True(OmegaXferDataJson.ExportOneSqlTable<MacroEmailXferDataJson>(dir, true, metadata));
            string file = dir + "\\" + "VALNEVO_AAM_MACRO_EMAIL.json";
            string json = File.ReadAllText(file);
            Assert.Contains("ops@example.com", json);

            // Dropping the item table leaves the next export unable to read the macro items.
            using (var context = AAM_COPIA.GetDbContext())
                context.Database.ExecuteSqlCommand("DROP TABLE VALNEVO_AAM_MACRO_EMAIL_ITEM");
            // The export reports failure, and the JSON file from the earlier successful export is
            // read back unchanged.
            Assert.False(OmegaXferDataJson.ExportOneSqlTable<MacroEmailXferDataJson>(dir, true, metadata));
            Assert.Equal(json, File.ReadAllText(file));
        }
    
        [Fact]
        public void AAMMainOpensConfiguredDatabaseAndProcessesDroppedWorkOrders()
        {
            string db = Path.Combine(dir, "aam.db");
            // AAMMain finds its database through SQLConfig.xml in its home folder.
            File.WriteAllText(Path.Combine(dir, "SQLConfig.xml"), "<SQL_SERVER_CONFIGURATION><SQL_TYPE>SQLite</SQL_TYPE><SQL_DATABASE>" + db + "</SQL_DATABASE></SQL_SERVER_CONFIGURATION>");
            // AAMMain runs under mono with the test folder as its home and ENG1 as its engine
            // alias.
            var psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(Run.Out, "AAMMain.exe") + "\" /HOME:" + dir + " /ENGINE_ALIAS:ENG1")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = dir };
            // MONO_IOMAP=all has mono map Windows-style backslash paths and file names that differ
            // only in case onto the file system.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                // Both streams are read and discarded so the child never blocks on a full pipe.
                p.OutputDataReceived += (s, e) => { };
                p.ErrorDataReceived += (s, e) => { };
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                try
                {
                    // The same home folder and alias as the child, so the file lands in the WODir
                    // the child watches.
                    DropWorkOrder("fire.WO", Fire("CPU"));
                    string wo = Path.Combine(ProgramDll.WODir, "fire.WO");
                    // Waits up to 60 × 500 ms, 30 seconds, for the child to take the file.
                    for (int i = 0; i < 60 && File.Exists(wo); i++) System.Threading.Thread.Sleep(500);
                    Assert.False(File.Exists(wo), "AAMMain did not take the work order");

                    // ReadWO takes the file before the event is written
                    Assert.True(AAM_COPIA.Initialize(AAM_DBType.SQLite, AAM_COPIA.GetSqliteJson(db), null));
                    // Polls up to 20 × 500 ms, 10 seconds, for the first console event to appear.
                    for (int i = 0; i < 20 && !AAM_COPIA.Query<EventConsoleTable>().Any(); i++) System.Threading.Thread.Sleep(500);
                    Assert.Equal((int)AAM_Console_Event_Status.PENDING, Event("CPU").Status);
                    // The child is still running after handling the work order.
                    Assert.False(p.HasExited);
                }
                finally
                {
                    // Killing the child in finally means a failed assert does not leave it
                    // running.
                    if (!p.HasExited) p.Kill();
                }
            }
        }
    
        [Fact]
        public void AAMSvcRestartsAAMMainWhenItEnds()
        {
            // Without an AAM database configured in out/, AAMMain ends at once: AAMSvc's minute check starts it again
            var psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(Run.Out, "AAMSvc.exe") + "\" /ACL")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true, WorkingDirectory = dir };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            var output = new System.Text.StringBuilder();
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                // Both streams feed one buffer under a lock, since the handlers run on other
                // threads.
                p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                p.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                try
                {
                    string text = "";
                    // Polls once a second for up to 100 seconds, which spans the service's minute
                    // check; once the restart line appears it waits two more seconds for the
                    // second start line.
                    for (int i = 0; i < 100; i++)
                    {
                        System.Threading.Thread.Sleep(1000);
                        lock (output) text = output.ToString();
                        if (text.Contains("Attempt to restart")) { System.Threading.Thread.Sleep(2000); break; }
                    }
                    lock (output) text = output.ToString();
                    Assert.Contains("Daughter Process terminated unexpectedly. Attempt to restart", text);
                    // The AAMMain start line appears exactly twice: the first launch and the
                    // restart.
                    Assert.Equal(2, text.Split('\n').Count(l => l.Contains("Started Daughter Process: " + Path.Combine(Run.Out, "AAMMain.exe"))));
                }
                finally
                {
                    if (!p.HasExited) p.Kill();
                    // Waits up to 10 seconds for the killed process to exit before it is disposed.
                    p.WaitForExit(10000);
                }
            }
        }
    }
}
