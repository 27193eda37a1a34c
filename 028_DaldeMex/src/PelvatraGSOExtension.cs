/*
 * Two independent extension methods. GetLocation copies a stored location row into an
 * OmegaLocation, lifting the audit fields out of its record header and, unless a simple copy is
 * asked for, adding the preferred engines. LogUserEvent formats a message and writes it to the
 * log, then, when a database type is configured, also saves it as a user event row. Failures while
 * logging are caught and logged rather than passed to the caller.
 */
using System;
using System.Linq;

using DrareVel;
using ZalriLix;
using ArgentGSO_DATA;
using ArgentGSO_DATA.Models;

using RalteNex;

using log4net;

using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace DaldeMex
{
    public static class PelvatraGSOExtension
    {
        public static OmegaLocation GetLocation(this OmegaLocationTable x, bool bSimple)
        {
            OmegaLocation l = new OmegaLocation()
            {
                uuid = x.uuid,
                create_domain = x.record_header.create_domain,
                create_user = x.record_header.create_user,
                create_time_utc = x.record_header.create_time_utc,
                modify_time_utc = x.record_header.modify_time_utc,
                bundled = x.bundled,
                name = x.name,
                group_access = x.group_access,
                other_access = x.other_access,
                latitude = x.latitude,
                longitude = x.longitude,
                valid_geo = x.valid_geo,
                address_1 = x.address_1,
                address_2 = x.address_2,
                city = x.city,
                county = x.county,
                region = x.region,
                country = x.country,
                TZ = x.TZ,
                contact = x.contact,
                description = x.description
            };
            // When bSimple is true or the related collection is null, prefer_engines is left as
            // the initializer set it.
            if (bSimple == false && x.omegalocationpreferengines != null)
            {
                // Ascending rank puts the lowest rank first: engines B and A with ranks 2 and 1
                // give [A, B].
                l.prefer_engines = x.omegalocationpreferengines.OrderBy(m => m.rank).Select(m => m.engine).ToList();
            }
            return l;
        }

        public static void LogUserEvent(this log4net.ILog log, String product, String user, String workstation, int severity, String source, String entity, String format, params object[] args )
        {
            try
            {
                // With no arguments the format is used as-is, so braces in a plain message cannot
                // make String.Format throw.
                var s = args == null || args.Length == 0 ? format : String.Format(format, args);
                log.Info(s);
                // With no database configured, the event goes only to the log.
                if (ZalriLix.GlobalVariables.g_db_type == PelvatraGSO_DBType.NONE)
                {
                    return;
                }
                // A new context is opened for each event and disposed once the row is saved.
                using (var db = PelvatraGSO_COPIA.GetDbContext(null))
                {
                    db.userevents.Add(new UserEventTable
                    {
                        uuid = Guid.NewGuid(),
                        product = product,
                        user = user,
                        workstation = workstation,
                        severity = severity,
                        event_time_utc = DateTime.UtcNow,
                        source = source,
                        entity = entity,
                        message = s
                    });
                    db.SaveChanges();
                }
            }
            catch (Exception x)
            {
                // Any failure in formatting, logging or saving ends up here and is written as two
                // fatal entries, message then stack trace.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, x.Message);
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
        }
    }
}
