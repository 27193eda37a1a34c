/*
 * AAMMainDll.ProgramDll: test alerts, escalations and delayed alerts.
 * A TestAlertReq fires the alert it names for its machine through FireAlert, with no console event, under the work
 * order's environment variables; the result is logged and, unless the request needs no response, left in <wo name>.WR
 * beside the work order, as the mail and SMS generators leave theirs.
 * An alert with a time range (Use_Time_Range, tested with IsDateTimeOK as AAMHelper tests macro items) fires inside it;
 * outside it, it is discarded, or with FIRE_LATER kept as an EventDelayAlertTable row due when the range opens.
 * Each escalation of a posted instance is kept as an EscalationAlertTable row due after its minutes. The main loop fires
 * the due rows while their event is neither answered nor resolved, and moves an escalation on by its repeat minutes or
 * drops it; answering, resolving or resetting an event drops its rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AAM_DAL;
using AAM_DATA.Models;
using AAMCommon;
using AAMWO;
using DrareVel;
using FenroVo;

namespace AAMMainDll
{
    public static partial class ProgramDll
    {
        // A calendar may exclude many days in a row: the days looked ahead for the opening of a FIRE_LATER range
        const int TimeRangeLookAhead = 62;

        // Fires the alert of a test-alert work order for its machine, with no console event
        static void TestAlert(TestAlertReq req, string vendor, AAMWorkOrder responses)
        {
            DateTime now = DateTime.UtcNow;
            var ev = new EventConsoleTable { Machine = req.Machine, Service = req.ServiceName, Rule = "Test alert", Vendor = vendor };
            var inst = new EventInstanceTable { AlertTimeUtc = req.EventTime == default(DateTime) ? now : req.EventTime, RecordTimeUtc = now,
                                                ShortDescription = "Test alert " + req.AlertName, LongDescription = "Test alert " + req.AlertName + " for " + req.Machine };
            var saved = new Dictionary<string, string>();
            foreach (var v in req.EnvironmentVariable_Collection.Where(v => !string.IsNullOrEmpty(v.Key)))
            {
                if (!saved.ContainsKey(v.Key))
                    saved[v.Key] = Environment.GetEnvironmentVariable(v.Key);
                Environment.SetEnvironmentVariable(v.Key, v.Value);
            }
            EventAlertMemoTable memo;
            try
            {
                using (var ctx = AAM_COPIA.GetDbContext())
                    memo = FireAlert(ctx, new AAM_Alert_Request { Name = req.AlertName }, ev, inst, now);
            }
            finally
            {
                foreach (var v in saved)
                    Environment.SetEnvironmentVariable(v.Key, v.Value);
            }
            if (!req.bNoResponseRequired)
                responses.Collection.Add(new WOResponse { Uuid = req.Uuid, Vendor = vendor, bCritical = memo.AlertFireStatus != (int)AAM_Console_Alert_Status.SUCCESS, Comment = memo.Memo });
        }

        static void WriteResponses(string wo, string vendor, AAMWorkOrder responses)
        {
            if (responses.Collection.Count == 0)
                return;
            responses.Vendor = vendor;
            string file = Path.Combine(Path.GetDirectoryName(wo), Path.GetFileNameWithoutExtension(wo) + ".WR");
            if (!responses.WriteWO(file, true, out string err))
                log.ErrorFormat("Failed to write out response WO: {0}\r\n{1}", file, err);
        }

        // Whether a time range lets an alert fire now; if not, for a FIRE_LATER range, when it opens (local time)
        static bool InTimeRange(Use_Time_Range range, out DateTime? opens)
        {
            opens = null;
            if (range == null || range.IsDateTimeOK(out DateTime next))
                return true;
            for (int i = 0; range.bFireLater && i < TimeRangeLookAhead; i++)
            {
                if (range.IsDateTimeOK(next, out DateTime after))
                {
                    opens = next;
                    break;
                }
                next = after;
            }
            return false;
        }

        // Fires an alert of a posted instance inside its time range; outside it, discards it or delays it until the range opens
        static EventAlertMemoTable FireAlertInTimeRange(AAM_DATA.AAM_DataContext ctx, AAM_Alert_Request request, EventConsoleTable ev, EventInstanceTable inst, DateTime now)
        {
            if (InTimeRange(request.UseTimeRange, out DateTime? opens))
                return FireAlert(ctx, request, ev, inst, now);

            var memo = new EventAlertMemoTable { uuid = Guid.NewGuid(), AlertName = request.Name, AlertSubmitTimeUtc = now };
            if (opens.HasValue)
            {
                var delay = new EventDelayAlertTable { uuid = Guid.NewGuid(), NextTestTimeUtc = opens.Value.ToUniversalTime(), AlertName = request.Name,
                                                       Parameter_1 = request.Parameter_1, Parameter_2 = request.Parameter_2 };
                inst.eventdelayalerts.Add(delay);
                memo.AlertFireStatus = (int)AAM_Console_Alert_Status.DELAYED;
                memo.Memo = "Outside its time range: delayed until " + delay.NextTestTimeUtc.ToString("u");
            }
            else
            {
                memo.AlertFireStatus = (int)AAM_Console_Alert_Status.DISCARDED;
                memo.Memo = "Outside its time range: not fired";
            }
            log.InfoFormat("Alert {0} of event {1}/{2}: {3}", request.Name, ev.Machine, ev.Rule, memo.Memo);
            return memo;
        }

        // The escalations of a posted instance, each due after its minutes
        static List<EscalationAlertTable> NewEscalations(FireEventReq req, DateTime now)
        {
            return req.Escalation_Collection.Select(e => new EscalationAlertTable
            {
                uuid = Guid.NewGuid(), NextFireTimeUtc = now.AddMinutes(e.AfterMinutes), AlertName = e.Name, Parameter_1 = e.Parameter_1, Parameter_2 = e.Parameter_2,
                RepeatMinutes = e.RepeatMinutes, bWithinTimeRange = e.UseTimeRange?.bWithinTimeRange, StartTime = e.UseTimeRange?.StartTime, EndTime = e.UseTimeRange?.EndTime,
                bUseUtc = e.UseTimeRange?.bUseUtc ?? true, bFireLater = e.UseTimeRange?.bFireLater ?? false, Calendar = e.UseTimeRange?.Calendar
            }).ToList();
        }

        /// <summary>Fires the escalations and delayed alerts that are due; returns the number of alerts fired.</summary>
        public static int ProcessDueAlerts()
        {
            DateTime now = DateTime.UtcNow;
            int fired = 0;
            using (var ctx = AAM_COPIA.GetDbContext())
            {
                var events = ctx.Set<EscalationAlertTable>().Where(r => r.NextFireTimeUtc <= now).Select(r => r.parent.mother_uuid)
                                .Union(ctx.Set<EventDelayAlertTable>().Where(r => r.NextTestTimeUtc <= now).Select(r => r.parent.mother_uuid)).ToList();
                foreach (Guid id in events)
                    AAM_COPIA.Update<EventConsoleTable>(ctx, (c, ev) => fired += FireDueAlerts(c, ev, now), e => e.uuid == id);
            }
            return fired;
        }

        static int FireDueAlerts(AAM_DATA.AAM_DataContext ctx, EventConsoleTable ev, DateTime now)
        {
            bool open = ev.Status != (int)AAM_Console_Event_Status.ANSWERED && ev.Status != (int)AAM_Console_Event_Status.RESOLVED;
            int fired = 0;
            foreach (var row in ctx.Set<EscalationAlertTable>().Where(r => r.parent.mother_uuid == ev.uuid && r.NextFireTimeUtc <= now).ToList())
            {
                if (!open)
                {
                    ctx.Set<EscalationAlertTable>().Remove(row);
                    continue;
                }
                var range = new Use_Time_Range { StartTime = row.StartTime, EndTime = row.EndTime, Calendar = row.Calendar, bFireLater = row.bFireLater,
                                                 bWithinTimeRange = row.bWithinTimeRange ?? true, bUseUtc = row.bUseUtc };
                if (InTimeRange(range, out DateTime? opens))
                    fired += FireDueAlert(ctx, ev, row.mother_uuid, row.AlertName, row.Parameter_1, row.Parameter_2, true, now);
                else if (opens.HasValue)
                {
                    row.NextFireTimeUtc = opens.Value.ToUniversalTime();
                    log.InfoFormat("Escalation {0} of event {1}/{2}: outside its time range, delayed until {3:u}", row.AlertName, ev.Machine, ev.Rule, row.NextFireTimeUtc);
                    continue;
                }
                else
                    log.InfoFormat("Escalation {0} of event {1}/{2}: outside its time range, not fired", row.AlertName, ev.Machine, ev.Rule);

                if (row.RepeatMinutes > 0)
                {
                    row.NextFireTimeUtc = row.NextFireTimeUtc.AddMinutes(row.RepeatMinutes.Value);
                    if (row.NextFireTimeUtc <= now)     // after a stop, repeat from now rather than once per missed period
                        row.NextFireTimeUtc = now.AddMinutes(row.RepeatMinutes.Value);
                }
                else
                    ctx.Set<EscalationAlertTable>().Remove(row);
            }
            foreach (var row in ctx.Set<EventDelayAlertTable>().Where(r => r.parent.mother_uuid == ev.uuid && r.NextTestTimeUtc <= now).ToList())
            {
                if (open)
                    fired += FireDueAlert(ctx, ev, row.mother_uuid, row.AlertName, row.Parameter_1, row.Parameter_2, false, now);
                ctx.Set<EventDelayAlertTable>().Remove(row);
            }
            return fired;
        }

        // Fires an escalation or delayed alert of an event instance and keeps its memo
        static int FireDueAlert(AAM_DATA.AAM_DataContext ctx, EventConsoleTable ev, Guid instance, string name, string parameter1, string parameter2, bool escalation, DateTime now)
        {
            var memo = FireAlert(ctx, new AAM_Alert_Request { Name = name, Parameter_1 = parameter1, Parameter_2 = parameter2 }, ev, ev.eventinstances.First(i => i.uuid == instance), now);
            memo.mother_uuid = instance;
            memo.bEscalation = escalation;
            ctx.Set<EventAlertMemoTable>().Add(memo);
            ev.LatestAlertFireTimeUtc = now;
            return 1;
        }

        // Drops the escalations and delayed alerts still waiting for these events (answered, resolved or reset)
        static void DropPendingAlerts(AAM_DATA.AAM_DataContext ctx, ICollection<Guid> events)
        {
            var escalations = ctx.Set<EscalationAlertTable>().Where(r => events.Contains(r.parent.mother_uuid)).ToList();
            var delays = ctx.Set<EventDelayAlertTable>().Where(r => events.Contains(r.parent.mother_uuid)).ToList();
            ctx.Set<EscalationAlertTable>().RemoveRange(escalations);
            ctx.Set<EventDelayAlertTable>().RemoveRange(delays);
            if (escalations.Count + delays.Count > 0)
                log.InfoFormat("{0} escalation(s) and {1} delayed alert(s) dropped", escalations.Count, delays.Count);
        }
    }
}
