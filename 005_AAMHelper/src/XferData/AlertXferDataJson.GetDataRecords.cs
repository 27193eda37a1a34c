/*
 * Turns the alert list held for the current subtype into an ImportSelection that lists each alert
 * by name with its modify time, user, domain and machine, so a caller can compare records without
 * handling the full alert entities. Each case reads one of the per-kind lists that
 * SyncFromDatabase fills, and the five Unix OS subtypes share the unix list and are told apart by
 * Category. A null or empty subtype, or one with no case here, gives null. A matched subtype whose
 * list is null gives a selection whose objects are null.
 */
using System;
using System.Data;
using System.Linq;

using AAM_DATA.Models;
using RalriTor;

namespace AAMHelper.XferData
{
    public partial class AlertXferDataJson : AAMXferDataJson
    {
        /// <summary>
        /// Only the name and four record_header fields are copied into each ImportObject; the alert
        /// entities themselves are not placed in the selection, and the order of the source list is
        /// kept.
        /// </summary>
        public override ImportSelection GetDataRecords() {

            // With no subtype there is no single list to describe, so null is returned here
            // instead of a selection that merges every kind.
            if (String.IsNullOrEmpty(subtype)) return null;

            // Case labels are all lowercase and the subtype is lowercased first, so 'AlertEmail'
            // reaches the alertemail branch.
            switch (subtype.ToLower()) {
                // servicenow is loaded by SyncFromDatabase when the subtype is empty,
                // 'alertservicenow' or 'notification'. The ?. operator leaves objects null if the
                // list was never loaded, while an empty list gives an empty objects list.
                case "alertservicenow" :
                    return new ImportSelection {
                        objects = servicenow?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // Reads servicemanager, a separate list from servicenow and service;
                // SyncFromDatabase loads it for 'alertservicemanager' or the 'notification' group.
                case "alertservicemanager":
                    return new ImportSelection {
                        objects = servicemanager?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // beep is part of the 'notification' group both in SyncFromDatabase and in the
                // change filter, but here it is reached only by its own subtype name.
                case "alertbeep":
                    return new ImportSelection {
                        objects = beep?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // A list of three email alerts yields three ImportObjects in the same order, each
                // carrying that alert's name and its record_header modify fields.
                case "alertemail":
                    return new ImportSelection {
                        objects = email?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // Reads the message list, which SyncFromDatabase refreshes for 'alertmessage' or
                // 'notification'.
                case "alertmessage":
                    return new ImportSelection {
                        objects = message?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // reboot is one of the 'correction' kinds and is loaded for 'alertreboot' or
                // 'correction'.
                case "alertreboot":
                    return new ImportSelection {
                        objects = reboot?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // snmp belongs to the 'notification' group; this case reports only the alerts
                // currently held in that list.
                case "alertsnmp":
                    return new ImportSelection {
                        objects = snmp?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // command is one of the 'correction' kinds, loaded for 'alertcommand' or
                // 'correction'.
                case "alertcommand":
                    return new ImportSelection {
                        objects = command?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // as400 is loaded for 'alertas400' or 'correction' and holds AlertAS400Table
                // entities.
                case "alertas400":
                    return new ImportSelection {
                        objects = as400?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // sql holds AlertSqlTable entities and belongs to the 'correction' group.
                case "alertsql":
                    return new ImportSelection {
                        objects = sql?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // service is its own list of AlertServiceTable entities, distinct from servicenow
                // and servicemanager, and belongs to the 'correction' group.
                case "alertservice":
                    return new ImportSelection {
                        objects = service?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // sms holds AlertSMSTable entities and is refreshed for 'alertsms' or
                // 'notification'.
                case "alertsms":
                    return new ImportSelection {
                        objects = sms?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // Reads the wmi list, which holds AlertWMIActionTable entities.
                case "alertwmi":
                    return new ImportSelection {
                        objects = wmi?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // helpdesk belongs to the 'notification' group and holds AlertHelpDeskTable
                // entities.
                case "alerthelpdesk":
                    return new ImportSelection {
                        objects = helpdesk?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // eventlog holds AlertEventLogTable entities and is refreshed for 'alerteventlog'
                // or 'notification'.
                case "alerteventlog":
                    return new ImportSelection {
                        objects = eventlog?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // ps holds AlertPSTable entities and is refreshed for 'alertps' or 'notification'.
                case "alertps":
                    return new ImportSelection {
                        objects = ps?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // tweet is the last single-list case; the cases below all read the shared unix
                // list.
                case "alerttweet":
                    return new ImportSelection {
                        objects = tweet?.Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // GetEntityList loads every AlertUnixActionTable row into unix, so each OS subtype
                // filters that list by Category; an alert whose Category is the LINUX value
                // appears only under 'alertlinux'.
                case "alertlinux":
                    return new ImportSelection {
                        objects = unix?.Where(m => m.Category == (int)AAMCommon.AAM_Alert_UnixAction_Category.LINUX).Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // With a unix list of two AIX alerts and one SCO alert, this case gives two
                // objects and the 'alertsco' case gives one.
                case "alertaix":
                    return new ImportSelection {
                        objects = unix?.Where(m => m.Category == (int)AAMCommon.AAM_Alert_UnixAction_Category.AIX).Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // Keeps only unix alerts whose Category equals the HPUX value; a null unix list
                // still gives null objects, because ?. skips the Where as well.
                case "alerthpux":
                    return new ImportSelection {
                        objects = unix?.Where(m => m.Category == (int)AAMCommon.AAM_Alert_UnixAction_Category.HPUX).Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // The 'alertsolaris' subtype maps to the SUNOS category value, as it does in the
                // change filter.
                case "alertsolaris":
                    return new ImportSelection {
                        objects = unix?.Where(m => m.Category == (int)AAMCommon.AAM_Alert_UnixAction_Category.SUNOS).Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // Keeps only unix alerts whose Category equals the SCO value.
                case "alertsco":
                    return new ImportSelection {
                        objects = unix?.Where(m => m.Category == (int)AAMCommon.AAM_Alert_UnixAction_Category.SCO).Select(m => new ImportObject {
                            name = m.name,
                            modify_time_utc = m.record_header.modify_time_utc,
                            modify_user = m.record_header.modify_user,
                            modify_domain = m.record_header.modify_domain,
                            modify_machine = m.record_header.modify_machine,
                        }).ToList()
                    };
                // Other values, including the 'notification', 'correction' and 'alertunixaction'
                // groups and 'alertopsgenie' or 'alertteams', have no case here and give null.
                default:
                    return null;
            }
        }
    }
}
