/*
 * Holds process-wide state for matching file-system change events with audit records, plus lookup
 * tables keyed by audit event ID. Producers call ReportFSEvent to stage events, and CommitFSEvents
 * moves each staged batch into g_FSEventList. Only after that commit can MakeupNewFSEvents,
 * FindRenameFSEvent and FindNewFSEvent see the events. Those three pair entries on the same
 * machine within 60 seconds of a given time and remove the entries they consume, while
 * PurgeFSEvents drops anything older than 60 seconds. Every method here locks a list before
 * touching it. GetParsingLogic and GetEventCompares each build a new map from event ID to static
 * tables in AuditEventFieldMap.
 */
using System;
using System.Collections.Generic;
using static ZenriZo.AuditEventFieldMap;

namespace ZenriZo
{
    public static class GlobalVariables
    {
        /// <summary>
        /// Committed file-system events that the matching methods search and consume, guarded by
        /// locking the list itself. MakeupNewFSEvents stops its scan at the first entry past its
        /// cutoff, so it relies on the entries staying in ascending dtEvent order.
        /// </summary>
        public static List<FSEvent> g_FSEventList = new List<FSEvent>();
        /// <summary>
        /// Staging buffer filled by ReportFSEvent and emptied by CommitFSEvents. Reporters lock
        /// only this list, so they never wait on a scan that holds g_FSEventList's lock.
        /// PurgeFSEvents does not touch it, so staged events are not aged out before they are
        /// committed.
        /// </summary>
        public static List<FSEvent> g_FSEventsToCommit = new List<FSEvent>();
        /// <summary>
        /// Two-level lookup from machine name, then logon ID, to a LogonEventId. Both dictionaries
        /// use the default comparer, so both keys are case-sensitive, unlike the case-insensitive
        /// machine comparisons used for file-system events below.
        /// </summary>
        public static Dictionary<string /* Machine */, Dictionary<string /* Logon ID */, LogonEventId>> g_LogonEventIds = new Dictionary<string, Dictionary<string, LogonEventId>>();

        /// <summary>
        /// Stages one event, which the matching methods cannot see until the next CommitFSEvents
        /// call.
        /// </summary>
        public static void ReportFSEvent(FSEvent p)
        {
            lock (g_FSEventsToCommit)
            {
                g_FSEventsToCommit.Add(p);
            }
        }

        /// <summary>
        /// Moves every staged event into g_FSEventList in the order it was reported. The two locks
        /// are taken one after the other, never nested, so the methods need no lock ordering
        /// between them. An event reported between the two blocks waits for the next commit.
        /// </summary>
        public static void CommitFSEvents()
        {
            List<FSEvent> lst = new List<FSEvent>();
            // The snapshot and the clear happen under one lock, so an event reported at the same
            // moment lands in exactly one batch: this one or the next.
            lock (g_FSEventsToCommit)
            {
                lst.AddRange(g_FSEventsToCommit);
                g_FSEventsToCommit.Clear();
            }
            lock (g_FSEventList)
            {
                g_FSEventList.AddRange(lst);
            }
        }

        /// <summary>
        /// Returns true only when csFilePath sits directly inside csFolder, compared
        /// case-insensitively. Example: folder C:\Data\ and file C:\Data\a.txt give C:\Data on both
        /// sides and match. The file C:\Data\sub\a.txt yields C:\Data\sub and does not match.
        /// </summary>
        public static bool IsContainingFolder(string csFolder, string csFilePath)
        {
            // Trailing backslashes are stripped so that C:\Data\ compares equal to the C:\Data
            // form that GetDirectoryName returns.
            csFolder = csFolder.TrimEnd(new char[] { '\\' });
            return string.Compare(System.IO.Path.GetDirectoryName(csFilePath), csFolder, true) == 0;
        }

        /// <summary>
        /// Uses nearby FILE_CREATED or FILE_REPLACED entries to give completed file audit events a
        /// likely cause, then removes the entries it used. For each such entry it walks
        /// CompletedFileAuditEvents in order and stops at the first audit event it changes. An
        /// OPER_ATTRIB on the same path becomes OPER_NEW_FILE, and an OPER_MODIFY on the entry's
        /// parent folder gets an m_extra message. The audit events are changed in place, so the
        /// caller sees the results in its own list.
        /// </summary>
        public static void MakeupNewFSEvents(List<FileAuditEvent> CompletedFileAuditEvents, DateTime dtLastEvent)
        {
            // Moves the cutoff 60 seconds past the last audit event, so file-system entries up to
            // a minute later can still be paired. Example: a last event at 10:00:00 gives a cutoff
            // of 10:01:00.
            dtLastEvent = dtLastEvent.AddSeconds(60);
            List<FSEvent> fsToRemove = new List<FSEvent>();
            lock (g_FSEventList)
            {
                foreach (FSEvent iter in g_FSEventList)
                {
                    // The scan stops, rather than skips, at the first entry at or past the cutoff.
                    // Any later entries are left for a future call, which holds only while the
                    // list is in time order.
                    if (iter.dtEvent >= dtLastEvent)
                        break;
                    // Only creations and replacements are paired here; entries with other actions
                    // stay in the list.
                    if (iter.dwAction == (int)FSEvent.FileStatus.FILE_CREATED ||
                        iter.dwAction == (int)FSEvent.FileStatus.FILE_REPLACED)
                    {
                        bool bSet = false;
                        FileAuditEvent contained = null;                        
                        foreach (FileAuditEvent fae in CompletedFileAuditEvents)
                        {
                            // Once an audit event has taken this entry, no further audit event is
                            // examined. Through bSet, one file-system entry sets at most one
                            // cause.
                            if (bSet)
                                break;
                            // Pairing needs the same machine, compared case-insensitively, and
                            // times no more than 60 seconds apart in either direction. Example: an
                            // audit at 10:00:00 and a creation at 10:00:45 are 45 seconds apart
                            // and pair. A creation at 10:01:01 is 61 seconds away and does not.
                            if (string.Compare(fae.m_machine, iter.csMachine, true) == 0)
                            {
                                if (Math.Abs((iter.dtEvent - fae.m_event_time).TotalSeconds) <= 60)
                                {
                                    switch (fae.m_enumOperation)
                                    {
                                        // An attribute change on exactly the created path is read
                                        // as a file arriving by copy or move. A FILE_REPLACED
                                        // entry never matches this case.
                                        case EnumOperation.OPER_ATTRIB:
                                            if (iter.dwAction == (int)FSEvent.FileStatus.FILE_CREATED &&
                                                string.Compare(fae.m_object_name, iter.csPath, true) == 0)
                                            {
                                                fae.m_enumOperation = EnumOperation.OPER_NEW_FILE;
                                                fae.m_extra = "Possible cause: File copied or moved in";
                                                bSet = true;
                                            }
                                            break;
                                        // For a folder modification, m_object_name is treated as
                                        // the folder, and the entry must be a direct child of it
                                        // as IsContainingFolder decides.
                                        case EnumOperation.OPER_MODIFY:
                                            if (IsContainingFolder(fae.m_object_name, iter.csPath))
                                            {
                                                // Only the first child fills an empty m_extra. If
                                                // the message is already set, the audit event is
                                                // kept in contained instead, and when several events
                                                // qualify, the last one scanned wins.
                                                if (string.IsNullOrEmpty(fae.m_extra))
                                                {
                                                    if (iter.dwAction == (int)FSEvent.FileStatus.FILE_CREATED)
                                                        fae.m_extra = string.Format("Possible cause: File created or moved in ({0})", iter.csPath);
                                                    else if (iter.dwAction == (int)FSEvent.FileStatus.FILE_REPLACED)
                                                        fae.m_extra = string.Format("Possible cause: File replaced or moved in ({0})", iter.csPath);
                                                    bSet = true;
                                                }
                                                else
                                                    contained = fae;
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                        // A direct annotation takes priority. The entry's path is appended as an
                        // extra line to the remembered folder event only when no audit event took
                        // the entry. Either way the entry is marked for removal, so it cannot be
                        // used again.
                        if (bSet)
                            fsToRemove.Add(iter);
                        else if (contained != null)
                        {
                            contained.m_extra += string.Format("\r\nFile created or moved in ({0})", iter.csPath);
                            fsToRemove.Add(iter);
                        }
                    }
                }
                // Removal waits until after the scan because changing g_FSEventList inside its
                // foreach would make the enumerator throw InvalidOperationException.
                g_FSEventList.RemoveAll(m=> fsToRemove.IndexOf(m) >= 0);
            }
        }

        /// <summary>
        /// Drops committed entries more than 60 seconds older than the current local time. Example:
        /// a call at 10:05:00 sets the cutoff to 10:04:00, so an entry at 10:03:59 is removed and
        /// one at 10:04:00 stays.
        /// </summary>
        public static void PurgeFSEvents()
        {
            // DateTime.Now is local time, so the 60-second age holds only when dtEvent values are
            // recorded on that same local clock.
            DateTime dtCutoff = DateTime.Now.Subtract(TimeSpan.FromSeconds(60));
            lock (g_FSEventList)
            {
                g_FSEventList.RemoveAll(m => m.dtEvent < dtCutoff);
            }
        }

        /// <summary>
        /// Looks for a rename of szFileName on szMachine within 60 seconds of dtEvent and returns
        /// the new path through csRenameTo. It first needs a FILE_OLD_NAME_FOR_RENAME entry for
        /// that exact path. It then takes the first FILE_NEW_NAME_FOR_RENAME entry on the same
        /// machine that follows in the list, whatever that entry's path.
        /// </summary>
        public static bool FindRenameFSEvent(DateTime dtEvent, string szMachine, string szFileName, out string csRenameTo)
        {
            // This stays empty whenever the method returns false.
            csRenameTo = string.Empty;
            lock (g_FSEventList)
            {
                bool bFoundOld = false;
                bool bFoundNew = false;
                List<FSEvent> eventsToRemove = new List<FSEvent>();
                foreach (FSEvent iter in g_FSEventList)
                {
                    // Entries outside the window are skipped without ending the scan, so here the
                    // list order need not follow time.
                    if (Math.Abs((iter.dtEvent - dtEvent).TotalSeconds) <= 60)
                    {
                        // New-name entries are ignored until the old-name entry is found. A
                        // new-name entry placed before its old-name entry in the list therefore
                        // cannot be paired.
                        if (!bFoundOld)
                        {
                            if (iter.dwAction == (int)FSEvent.FileStatus.FILE_OLD_NAME_FOR_RENAME &&
                                string.Compare(iter.csMachine, szMachine, true) == 0 && string.Compare(iter.csPath, szFileName, true) == 0)
                            {
                                bFoundOld = true;
                                eventsToRemove.Add(iter);
                            }
                        }
                        else if (iter.dwAction == (int)FSEvent.FileStatus.FILE_NEW_NAME_FOR_RENAME &&
                             string.Compare(iter.csMachine, szMachine, true) == 0)
                        {
                            // The pair is complete, and the scan ends at the first new-name entry
                            // after the old one.
                            bFoundNew = true;
                            eventsToRemove.Add(iter);
                            csRenameTo = iter.csPath;
                            break;
                        }
                    }
                }
                // Entries are removed only as a complete pair. If the old name was found without a
                // new one, nothing is removed, and a later call can still pair it after more
                // events are committed.
                if (bFoundNew)
                    g_FSEventList.RemoveAll(m => eventsToRemove.IndexOf(m) >= 0);
                return bFoundNew;
            }
        }

        /// <summary>
        /// Reports whether a FILE_CREATED entry exists for szFileName on szMachine within 60
        /// seconds of dtEvent, and consumes matching entries along the way.
        /// </summary>
        public static bool FindNewFSEvent(DateTime dtEvent, string szMachine, string szFileName)
        {
            bool bFound = false;
            List<FSEvent> eventsToRemove = new List<FSEvent>();
            lock (g_FSEventList)
            {
                foreach (FSEvent iter in g_FSEventList)
                {
                    // All three conditions must hold: the time window, the machine and the path.
                    // The machine and path are compared case-insensitively.
                    if (Math.Abs((iter.dtEvent - dtEvent).TotalSeconds) <= 60 &&
                        string.Compare(iter.csMachine, szMachine, true) == 0 &&
                        string.Compare(iter.csPath, szFileName, true) == 0)
                    {
                        // FILE_REPLACED entries for the same path are also removed but do not
                        // count as found, so the scan continues past them. Other actions on the
                        // path are left in place.
                        if (iter.dwAction == (int)FSEvent.FileStatus.FILE_CREATED ||
                            iter.dwAction == (int)FSEvent.FileStatus.FILE_REPLACED)
                        {
                            if (iter.dwAction == (int)FSEvent.FileStatus.FILE_CREATED)
                                bFound = true;
                            eventsToRemove.Add(iter);
                        }
                        // The first matching creation ends the scan. At most one FILE_CREATED
                        // entry is consumed per call, together with any replacements seen before
                        // it.
                        if (bFound)
                            break;
                    }
                }
                // Removal runs whether or not a creation was found, so replacements are consumed
                // even when the method returns false.
                g_FSEventList.RemoveAll(m => eventsToRemove.IndexOf(m) >= 0);
            }
            return bFound;
        }

        /// <summary>
        /// Mapping of fields in a Status Code of an event event to the Pelvatra's column names
        /// </summary>
        public static Dictionary<int, AuditEventFieldMap[]> GetParsingLogic()
        {
            // Builds a new dictionary on every call, so changing the result does not affect other
            // callers. Several IDs share one table; for example, 512 and 4608 both map to
            // Audit_SystemEvent_512_And_4608. Each key may appear only once, because a duplicate
            // in this initializer throws ArgumentException when the method runs. For an ID not
            // listed here, the indexer throws KeyNotFoundException while TryGetValue returns
            // false.
            return new Dictionary<int, AuditEventFieldMap[]>()
            {
                {     4624 ,Audit_Logon_Logoff_Info_4264},
                {      528 ,Audit_Logon_Logoff_Info_528},
                {      540 ,Audit_Logon_Logoff_Info_540},
                {     4625 ,Audit_Logon_Logoff_Info_4265},
                {      529 ,Audit_Logon_Logoff_Info_529},
                {      530 ,Audit_Logon_Logoff_Info_530},
                {      531 ,Audit_Logon_Logoff_Info_531},
                {      532 ,Audit_Logon_Logoff_Info_532},
                {      533 ,Audit_Logon_Logoff_Info_533},
                {      534 ,Audit_Logon_Logoff_Info_534},
                {      535 ,Audit_Logon_Logoff_Info_535},
                {      536 ,Audit_Logon_Logoff_Info_536},
                {      537 ,Audit_Logon_Logoff_Info_537},
                {      539 ,Audit_Logon_Logoff_Info_539},
                {     4720 ,Audit_Acct_Info_4720},
                {      624 ,Audit_Acct_Info_624},
                {     4726 ,Audit_Acct_Info_4726},
                {      630 ,Audit_Acct_Info_630},
                {     4722 ,Audit_Acct_Info_4722},
                {      626 ,Audit_Acct_Info_626},
                {     4725 ,Audit_Acct_Info_4725},
                {      629 ,Audit_Acct_Info_629},
                {     4740 ,Audit_Acct_Info_4740},
                {      644 ,Audit_Acct_Info_644},
                {     4767 ,Audit_Acct_Info_4767},
                {      671 ,Audit_Acct_Info_671},
                {     4738 ,Audit_Acct_Info_4738},
                {      642 ,Audit_Acct_Info_642},
                {     4741 ,Audit_Computer_Info_4741},
                {      645 ,Audit_Computer_Info_645},
                {     4743 ,Audit_Computer_Info_4743},
                {      647 ,Audit_Computer_Info_647},
                {     4742 ,Audit_Computer_Info_4742},
                {      646 ,Audit_Computer_Info_646},
                {     4727 ,Audit_Group_Info_4727},
                {     4731 ,Audit_Group_Info_4731},
                {     4744 ,Audit_Group_Info_4744},
                {     4749 ,Audit_Group_Info_4749},
                {     4754 ,Audit_Group_Info_4754},
                {     4759 ,Audit_Group_Info_4759},
                {      631 ,Audit_Group_Info_631},
                {      635 ,Audit_Group_Info_635},
                {      648 ,Audit_Group_Info_648},
                {      653 ,Audit_Group_Info_653},
                {      658 ,Audit_Group_Info_658},
                {      663 ,Audit_Group_Info_663},
                {     4730 ,Audit_Group_Info_4730},
                {     4734 ,Audit_Group_Info_4734},
                {     4748 ,Audit_Group_Info_4748},
                {     4753 ,Audit_Group_Info_4753},
                {     4758 ,Audit_Group_Info_4758},
                {     4763 ,Audit_Group_Info_4763},
                {      634 ,Audit_Group_Info_634},
                {      638 ,Audit_Group_Info_638},
                {      652 ,Audit_Group_Info_652},
                {      657 ,Audit_Group_Info_657},
                {      662 ,Audit_Group_Info_662},
                {      667 ,Audit_Group_Info_667},
                {     4735 ,Audit_Group_Info_4735},
                {     4737 ,Audit_Group_Info_4737},
                {     4745 ,Audit_Group_Info_4745},
                {     4750 ,Audit_Group_Info_4750},
                {     4755 ,Audit_Group_Info_4755},
                {     4760 ,Audit_Group_Info_4760},
                {     4764 ,Audit_Group_Info_4764},
                {      639 ,Audit_Group_Info_639},
                {      641 ,Audit_Group_Info_641},
                {      649 ,Audit_Group_Info_649},
                {      654 ,Audit_Group_Info_654},
                {      659 ,Audit_Group_Info_659},
                {      664 ,Audit_Group_Info_664},
                {      668 ,Audit_Group_Info_668},
                {     4728 ,Audit_Group_Info_4728},
                {     4732 ,Audit_Group_Info_4732},
                {     4746 ,Audit_Group_Info_4746},
                {     4751 ,Audit_Group_Info_4751},
                {     4756 ,Audit_Group_Info_4756},
                {     4761 ,Audit_Group_Info_4761},
                {      632 ,Audit_Group_Info_632},
                {      636 ,Audit_Group_Info_636},
                {      650 ,Audit_Group_Info_650},
                {      655 ,Audit_Group_Info_655},
                {      660 ,Audit_Group_Info_660},
                {      665 ,Audit_Group_Info_665},
                {     4729 ,Audit_Group_Info_4729},
                {     4733 ,Audit_Group_Info_4733},
                {     4747 ,Audit_Group_Info_4747},
                {     4752 ,Audit_Group_Info_4752},
                {     4757 ,Audit_Group_Info_4757},
                {     4762 ,Audit_Group_Info_4762},
                {      633 ,Audit_Group_Info_633},
                {      637 ,Audit_Group_Info_637},
                {      651 ,Audit_Group_Info_651},
                {      656 ,Audit_Group_Info_656},
                {      661 ,Audit_Group_Info_661},
                {      666 ,Audit_Group_Info_666},
                {     4739 ,Audit_Policy_Info_4739},
                {      643 ,Audit_Policy_Info_643},
                {      517 ,Audit_SystemEvent_517},
                {     1102 ,Audit_SystemEvent_1102},
                {      512 ,Audit_SystemEvent_512_And_4608},
                {      513 ,Audit_SystemEvent_513_And_4609},
                {     4608 ,Audit_SystemEvent_512_And_4608},
                {     4609 ,Audit_SystemEvent_513_And_4609},
                {      514 ,Audit_SystemEvent_514_And_4610},
                {     4610 ,Audit_SystemEvent_514_And_4610},
                {      515 ,Audit_SystemEvent_515},
                {     4611 ,Audit_SystemEvent_4611},
                {      516 ,Audit_SystemEvent_516_And_4612},
                {     4612 ,Audit_SystemEvent_516_And_4612},
                {      518 ,Audit_SystemEvent_518_And_4614},
                {     4614 ,Audit_SystemEvent_518_And_4614},
                {      519 ,Audit_SystemEvent_519},
                {     4615 ,Audit_SystemEvent_4615},
                {      520 ,Audit_SystemEvent_520_And_4616},
                {     4616 ,Audit_SystemEvent_520_And_4616},
                {      521 ,Audit_SystemEvent_521},
                {      526 ,Audit_SystemEvent_526},
                {     4649 ,Audit_SystemEvent_4649},
                {      682 ,Audit_HostSession_682},
                {      683 ,Audit_HostSession_683},
                {     4778 ,Audit_HostSession_4778},
                {     4779 ,Audit_HostSession_4779},
                {     6272 ,Audit_NPS_6272},
                {     6273 ,Audit_NPS_6273},
                {     6274 ,Audit_NPS_6274},
                {     6275 ,Audit_NPS_6275},
                {     6276 ,Audit_NPS_6276},
                {     6277 ,Audit_NPS_6277},
                {     6278 ,Audit_NPS_6278},
                {     6279 ,Audit_NPS_6279},
                {     6280 ,Audit_NPS_6280},
                {      566 ,Audit_DS_566},
                {     5136 ,Audit_DS_5136},
                {     5137 ,Audit_DS_5137},
                {     5138 ,Audit_DS_5138},
                {     5139 ,Audit_DS_5139},
                {     5141 ,Audit_DS_5141},
                {     4688 ,Audit_ProcessEvent_Info_4688},
                {     4689 ,Audit_ProcessEvent_Info_4689},
                {      592 ,Audit_ProcessEvent_Info_592},
                {      593 ,Audit_ProcessEvent_Info_593},
                {     4698 ,Audit_TaskEvent_Info_4698},
                {     4699 ,Audit_TaskEvent_Info_4699},
                {     4700 ,Audit_TaskEvent_Info_4700},
                {     4701 ,Audit_TaskEvent_Info_4701},
                {     4702 ,Audit_TaskEvent_Info_4702},
                {      602 ,Audit_TaskEvent_Info_602},
                {     4768 ,Audit_KerberosAuth_Info_4768},
                {     4771 ,Audit_KerberosAuth_Info_4771},
                {      672 ,Audit_KerberosAuth_Info_672},
                {      675 ,Audit_KerberosAuth_Info_675},
                {     5142 ,Audit_Network_Share_5142},
                {     5143 ,Audit_Network_Share_5143},
                {     5144 ,Audit_Network_Share_5144},
                {     5140 ,Audit_ShareAccess_Info_5140},
                {     5145 ,Audit_ShareAccess_Info_5145}
             };

        }

        /// <summary>
        /// Maps audit event IDs to string arrays from AuditEventFieldMap, grouped far more coarsely
        /// than GetParsingLogic. Every logon ID listed, 4624 and 4625 among them, shares
        /// Audit_Logon_Logoff_Info_Compare, and every group ID shares Audit_Group_Info_Compare. ID
        /// 602 is the only task event with its own array, Audit_TaskEvent_Info_602_Compare.
        /// </summary>
        public static Dictionary<int, string[]> GetEventCompares()
        {
            // Like GetParsingLogic, this returns a new dictionary on each call, and a duplicate
            // key in the initializer would throw ArgumentException at run time.
            return new Dictionary<int, string[]>()
            {
                {     4624 ,Audit_Logon_Logoff_Info_Compare},
                {      528 ,Audit_Logon_Logoff_Info_Compare},
                {      540 ,Audit_Logon_Logoff_Info_Compare},
                {     4625 ,Audit_Logon_Logoff_Info_Compare},
                {      529 ,Audit_Logon_Logoff_Info_Compare},
                {      530 ,Audit_Logon_Logoff_Info_Compare},
                {      531 ,Audit_Logon_Logoff_Info_Compare},
                {      532 ,Audit_Logon_Logoff_Info_Compare},
                {      533 ,Audit_Logon_Logoff_Info_Compare},
                {      534 ,Audit_Logon_Logoff_Info_Compare},
                {      535 ,Audit_Logon_Logoff_Info_Compare},
                {      536 ,Audit_Logon_Logoff_Info_Compare},
                {      537 ,Audit_Logon_Logoff_Info_Compare},
                {      539 ,Audit_Logon_Logoff_Info_Compare},
                {     4720 ,Audit_Acct_Info_Compare},
                {      624 ,Audit_Acct_Info_Compare},
                {     4726 ,Audit_Acct_Info_Compare},
                {      630 ,Audit_Acct_Info_Compare},
                {     4722 ,Audit_Acct_Info_Compare},
                {      626 ,Audit_Acct_Info_Compare},
                {     4725 ,Audit_Acct_Info_Compare},
                {      629 ,Audit_Acct_Info_Compare},
                {     4740 ,Audit_Acct_Info_Compare},
                {      644 ,Audit_Acct_Info_Compare},
                {     4767 ,Audit_Acct_Info_Compare},
                {      671 ,Audit_Acct_Info_Compare},
                {     4738 ,Audit_Acct_Info_Compare},
                {      642 ,Audit_Acct_Info_Compare},
                {     4741 ,Audit_Computer_Info_Compare},
                {      645 ,Audit_Computer_Info_Compare},
                {     4743 ,Audit_Computer_Info_Compare},
                {      647 ,Audit_Computer_Info_Compare},
                {     4742 ,Audit_Computer_Info_Compare},
                {      646 ,Audit_Computer_Info_Compare},
                {     4727 ,Audit_Group_Info_Compare},
                {     4731 ,Audit_Group_Info_Compare},
                {     4744 ,Audit_Group_Info_Compare},
                {     4749 ,Audit_Group_Info_Compare},
                {     4754 ,Audit_Group_Info_Compare},
                {     4759 ,Audit_Group_Info_Compare},
                {      631 ,Audit_Group_Info_Compare},
                {      635 ,Audit_Group_Info_Compare},
                {      648 ,Audit_Group_Info_Compare},
                {      653 ,Audit_Group_Info_Compare},
                {      658 ,Audit_Group_Info_Compare},
                {      663 ,Audit_Group_Info_Compare},
                {     4730 ,Audit_Group_Info_Compare},
                {     4734 ,Audit_Group_Info_Compare},
                {     4748 ,Audit_Group_Info_Compare},
                {     4753 ,Audit_Group_Info_Compare},
                {     4758 ,Audit_Group_Info_Compare},
                {     4763 ,Audit_Group_Info_Compare},
                {      634 ,Audit_Group_Info_Compare},
                {      638 ,Audit_Group_Info_Compare},
                {      652 ,Audit_Group_Info_Compare},
                {      657 ,Audit_Group_Info_Compare},
                {      662 ,Audit_Group_Info_Compare},
                {      667 ,Audit_Group_Info_Compare},
                {     4735 ,Audit_Group_Info_Compare},
                {     4737 ,Audit_Group_Info_Compare},
                {     4745 ,Audit_Group_Info_Compare},
                {     4750 ,Audit_Group_Info_Compare},
                {     4755 ,Audit_Group_Info_Compare},
                {     4760 ,Audit_Group_Info_Compare},
                {     4764 ,Audit_Group_Info_Compare},
                {      639 ,Audit_Group_Info_Compare},
                {      641 ,Audit_Group_Info_Compare},
                {      649 ,Audit_Group_Info_Compare},
                {      654 ,Audit_Group_Info_Compare},
                {      659 ,Audit_Group_Info_Compare},
                {      664 ,Audit_Group_Info_Compare},
                {      668 ,Audit_Group_Info_Compare},
                {     4728 ,Audit_Group_Info_Compare},
                {     4732 ,Audit_Group_Info_Compare},
                {     4746 ,Audit_Group_Info_Compare},
                {     4751 ,Audit_Group_Info_Compare},
                {     4756 ,Audit_Group_Info_Compare},
                {     4761 ,Audit_Group_Info_Compare},
                {      632 ,Audit_Group_Info_Compare},
                {      636 ,Audit_Group_Info_Compare},
                {      650 ,Audit_Group_Info_Compare},
                {      655 ,Audit_Group_Info_Compare},
                {      660 ,Audit_Group_Info_Compare},
                {      665 ,Audit_Group_Info_Compare},
                {     4729 ,Audit_Group_Info_Compare},
                {     4733 ,Audit_Group_Info_Compare},
                {     4747 ,Audit_Group_Info_Compare},
                {     4752 ,Audit_Group_Info_Compare},
                {     4757 ,Audit_Group_Info_Compare},
                {     4762 ,Audit_Group_Info_Compare},
                {      633 ,Audit_Group_Info_Compare},
                {      637 ,Audit_Group_Info_Compare},
                {      651 ,Audit_Group_Info_Compare},
                {      656 ,Audit_Group_Info_Compare},
                {      661 ,Audit_Group_Info_Compare},
                {      666 ,Audit_Group_Info_Compare},
                {     4739 ,Audit_ProcessEvent_Info_Compare},
                {      643 ,Audit_ProcessEvent_Info_Compare},
                {      517 ,Audit_SystemEvent_Compare},
                {     1102 ,Audit_SystemEvent_Compare},
                {      512 ,Audit_SystemEvent_Compare},
                {      513 ,Audit_SystemEvent_Compare},
                {     4608 ,Audit_SystemEvent_Compare},
                {     4609 ,Audit_SystemEvent_Compare},
                {      514 ,Audit_SystemEvent_Compare},
                {     4610 ,Audit_SystemEvent_Compare},
                {      515 ,Audit_SystemEvent_Compare},
                {     4611 ,Audit_SystemEvent_Compare},
                {      516 ,Audit_SystemEvent_Compare},
                {     4612 ,Audit_SystemEvent_Compare},
                {      518 ,Audit_SystemEvent_Compare},
                {     4614 ,Audit_SystemEvent_Compare},
                {      519 ,Audit_SystemEvent_Compare},
                {     4615 ,Audit_SystemEvent_Compare},
                {      520 ,Audit_SystemEvent_Compare},
                {     4616 ,Audit_SystemEvent_Compare},
                {      521 ,Audit_SystemEvent_Compare},
                {      526 ,Audit_SystemEvent_Compare},
                {     4649 ,Audit_SystemEvent_Compare},
                {      682 ,Audit_HostSession_Compare},
                {      683 ,Audit_HostSession_Compare},
                {     4778 ,Audit_HostSession_Compare},
                {     4779 ,Audit_HostSession_Compare},
                {     6272 ,Audit_NPS_Compare},
                {     6273 ,Audit_NPS_Compare},
                {     6274 ,Audit_NPS_Compare},
                {     6275 ,Audit_NPS_Compare},
                {     6276 ,Audit_NPS_Compare},
                {     6277 ,Audit_NPS_Compare},
                {     6278 ,Audit_NPS_Compare},
                {     6279 ,Audit_NPS_Compare},
                {     6280 ,Audit_NPS_Compare},
                {      566 ,Audit_Audit_DS_Compare},
                {     5136 ,Audit_Audit_DS_Compare},
                {     5137 ,Audit_Audit_DS_Compare},
                {     5138 ,Audit_Audit_DS_Compare},
                {     5139 ,Audit_Audit_DS_Compare},
                {     5141 ,Audit_Audit_DS_Compare},
                {     4688 ,Audit_ProcessEvent_Info_Compare},
                {     4689 ,Audit_ProcessEvent_Info_Compare},
                {      592 ,Audit_ProcessEvent_Info_Compare},
                {      593 ,Audit_ProcessEvent_Info_Compare},
                {     4698 ,Audit_TaskEvent_Info_Compare},
                {     4699 ,Audit_TaskEvent_Info_Compare},
                {     4700 ,Audit_TaskEvent_Info_Compare},
                {     4701 ,Audit_TaskEvent_Info_Compare},
                {     4702 ,Audit_TaskEvent_Info_Compare},
                {      602 ,Audit_TaskEvent_Info_602_Compare},
                {     4768 ,Audit_KerberosAuth_Info_Compare},
                {     4771 ,Audit_KerberosAuth_Info_Compare},
                {      672 ,Audit_KerberosAuth_Info_Compare},
                {      675 ,Audit_KerberosAuth_Info_Compare},
                {     5142 ,Audit_Network_Share_Compare},
                {     5143 ,Audit_Network_Share_Compare},
                {     5144 ,Audit_Network_Share_Compare},
                {     5140 ,Audit_ShareAccess_Info_Compare},
                {     5145 ,Audit_ShareAccess_Info_Compare}
             };
        }
    }
}
