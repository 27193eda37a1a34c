/*
 * Lists the rules held for the current subtype as import entries, each carrying the rule's name
 * and the modify time, user, domain and machine from its record header. The lowered subtype picks
 * one of the in-memory rule lists of this class, such as those SyncFromDatabase fills. The five
 * unix flavours all read the shared unix list and keep only the rows whose category matches.
 * Subtypes without a case, including the umbrella baseline name and the plain omegaruleunix name,
 * give null instead of a selection.
 */
using DrareVel;
using RalriTor;
using ArgentGSO_DATA.Models;
using TorsaTor.Models;
using NorveNex.Models;
using System;
using System.Linq;

namespace AlbeRia
{
    public partial class OmegaBaselineRuleXferDataJson : CoreXferDataJson
    {
        /// <summary>
        /// A new selection is built on each call. When the chosen list is null, the ?. leaves
        /// objects null rather than making an empty list. Callers can therefore see two kinds of
        /// nothing: a null selection for a subtype with no case, and a selection with null objects
        /// for a list that was never loaded.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
			// The subtype is lowered here, so its stored case does not matter. A null subtype
			// makes the switch value null, which reaches the default branch.
			switch (subtype?.ToLower())
			{
                // Each entry reads its fields through m.record_header, so a rule with a null
                // header would throw NullReferenceException here. Entries keep the order of the
                // source list.
                case "omegarulesla":
                    // ToList runs the projection at once, so rules added to sla afterwards do not
                    // appear in the returned selection.
                    return new ImportSelection { objects = sla?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegarulecommand":
                    return new ImportSelection { objects = command?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegarulewus":
                    return new ImportSelection { objects = wus?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegaruleprinter":
                    return new ImportSelection { objects = printer?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegarulereg":
                    return new ImportSelection { objects = reg?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegarulefile":
                    return new ImportSelection { objects = file?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegaruleconnect":
                    return new ImportSelection { objects = connect?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegarulesslcert":
                    return new ImportSelection { objects = sslcert?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegaruleps":
                    return new ImportSelection { objects = ps?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegarulewmi":
                    return new ImportSelection { objects = wmi?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegaruledown":
                    return new ImportSelection { objects = down?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegaruleservice":
                    return new ImportSelection { objects = service?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

				case "omegaruleperf":
                    return new ImportSelection { objects = perf?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                // Linux rules live in the unix list beside the other unix flavours. The Where
                // keeps only rows whose category equals the Linux enum value, cast to int to match
                // the stored integer. For a list holding two Linux rows and one AIX row, this
                // returns the two Linux rows.
                case "omegarulelinux":
                    return new ImportSelection { objects = unix?.Where(m => m.category == (int)TorsaTor.Models.OmegaRuleUnixTable.type.eLinuxRule).Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                // This is the same filter as the Linux case, using the AIX category. The HP-UX,
                // Solaris and SCO cases below follow the same pattern, each matching one enum
                // value.
                case "omegaruleaix":
                    return new ImportSelection { objects = unix?.Where(m => m.category == (int)TorsaTor.Models.OmegaRuleUnixTable.type.eAIXRule).Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegarulehpux":
                    return new ImportSelection { objects = unix?.Where(m => m.category == (int)TorsaTor.Models.OmegaRuleUnixTable.type.eHPUXRule).Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegarulesolaris":
                    return new ImportSelection { objects = unix?.Where(m => m.category == (int)TorsaTor.Models.OmegaRuleUnixTable.type.eSolarisRule).Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegarulesco":
                    return new ImportSelection { objects = unix?.Where(m => m.category == (int)TorsaTor.Models.OmegaRuleUnixTable.type.eSCORule).Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                // From here on, the proc and AS400 lists each map straight to their own field with
                // no category filter, like the lists before the unix cases.
                case "omegaruleproc":
                    return new ImportSelection { objects = proc?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegaruleas400status":
                    return new ImportSelection { objects = as400status?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegaruleas400perf":
                    return new ImportSelection { objects = as400perf?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegaruleas400text":
                    return new ImportSelection { objects = as400text?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

                case "omegaruleas400msgq":
                    return new ImportSelection { objects = as400msgq?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };

				// This branch is reached for a null subtype, for the umbrella baseline name, for
				// the plain omegaruleunix name and for any unknown value, since none of these has
				// a case above.
				default:
					return null;
			}
		}
	}
}
