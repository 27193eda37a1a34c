/*
 * Turns raw Windows security audit records into file audit events. HandleFileAuditEvent keys each
 * open, access, delete, duplicate and close record by handle id plus process id. It keeps an
 * in-progress entry in the caller's partial list and refines that entry's operation from the
 * access names it sees. When a handle closes, MergeFileAuditEvent applies the exclude callback,
 * spots delete-after-modify renames, folds repeats of the same file and raises the delete
 * notification. CleanUpPartialFileAuditEvents flushes entries older than ten seconds and
 * reconciles the completed list with GlobalVariables. The backward searches expect records in
 * rough time order, with the newest at the end of each list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Reflection;
using ObleDor;
using log4net;

namespace ZenriZo
{
    /// <summary>
    /// Holds no state apart from the logger: every list and callback comes from the caller, and the
    /// only shared state touched is GlobalVariables.
    /// </summary>
    public static class FileAuditEventExtension
    {
        /// <summary>
        /// Returns the name of the immediate parent segment, not a full path: "C:\Data\a.txt"
        /// splits into "C:", "Data" and "a.txt" and yields "Data". A name with no backslash yields
        /// an empty string. Two files in same-named folders on different paths therefore give equal
        /// results here.
        /// </summary>
        public static string GetObjectFolder(this string objectName)
        {
            // Each segment is trimmed, so spaces around a backslash do not change the result.
            string[] m = Array.ConvertAll<string, string>(objectName.Split('\\'), p => { return p.Trim(); }).ToArray();
            if (m.Length < 2) return string.Empty;
            return m[m.Length - 2];
        }
        /// <summary>
        /// Places a finished record into the completed list in one of three ways: as a rename
        /// replacing a recent modify, folded into a recent record of the same file, or appended as
        /// new. Only the appended case can fire the delete notification, and excluded records are
        /// dropped with a debug log before any of this.
        /// </summary>
        public static void MergeFileAuditEvent(this FileAuditEvent pEvent, List<FileAuditEvent> CompletedFileAuditEvents, NotifyDataLoss lpfnNotify_FileDelete, object pData, ExcludeFile lpfnExcludeFiles, object pExcludeFileData, bool bDetectRenameEvent)
        {
            bool bCombined = false;
            // The exclude callback receives the object type, the object name and the caller's
            // opaque data; a true result means the record is never stored.
            if (lpfnExcludeFiles != null && lpfnExcludeFiles(pEvent.m_object_type, pEvent.m_object_name, pExcludeFileData))
            {
                log.DebugFormat("IGNORED File Audit Event on server '{0}': {1}", pEvent.m_machine, pEvent.GetRemark());
                return;
            }

            // A delete counts as a rename when, within one second before it, the same machine and
            // process made a modify in a folder of the same name. The modify is removed and the
            // delete, relabelled RENAME, is appended. Example: a modify at 09:00:00.4 and a delete
            // at 09:00:01.2 are 0.8 s apart, so they pair; at 1.5 s apart the loop stops.
            if (bDetectRenameEvent && pEvent.m_enumOperation == EnumOperation.OPER_DELETE)
            {
                // Try to see if the operation is actuall RENAME
                string strObjectFolder = GetObjectFolder(pEvent.m_object_name);
                // Walks from newest to oldest and stops at the first entry more than a second
                // older, so entries behind it are never examined even if they would match.
                for (int i = CompletedFileAuditEvents.Count - 1; i >= 0; i--)
                {
                    FileAuditEvent m = CompletedFileAuditEvents[i];
                    double dblSecondsInBetween = pEvent.m_event_time.Subtract(m.m_event_time).TotalSeconds;
                    if (dblSecondsInBetween > 1.0) break;
                    if (pEvent.m_machine != m.m_machine) continue;;
                    if (pEvent.m_process_id != m.m_process_id) continue;;
                    if (m.m_enumOperation != EnumOperation.OPER_MODIFY) continue;
                    if (GetObjectFolder(m.m_object_name) != strObjectFolder) continue;
                    CompletedFileAuditEvents.RemoveAt(i);
                    pEvent.m_enumOperation = EnumOperation.OPER_RENAME;
                    CompletedFileAuditEvents.Add(pEvent);
                    // Returning here skips both the folding step and the delete notification.
                    return;
                }
            }

            // The folding window reaches five seconds back. A match needs the same machine, the
            // same process and an exact, case-sensitive object name. Only the newest match is
            // considered, because both outcomes break the loop.
            for (int i = CompletedFileAuditEvents.Count - 1; i >= 0; i--)
            {
                FileAuditEvent m = CompletedFileAuditEvents[i];
                double dblSecondsInBetween = pEvent.m_event_time.Subtract(m.m_event_time).TotalSeconds;
                if (dblSecondsInBetween > 5.0) break;
                if (pEvent.m_machine != m.m_machine) continue;;
                if (pEvent.m_process_id != m.m_process_id) continue;;
                if (m.m_object_name != pEvent.m_object_name) continue;;
                bCombined = true;
                // Relies on the numeric order of EnumOperation: if the new record's value is
                // larger, it replaces the stored one and moves to the end. Otherwise the new
                // record is discarded and the stored one stays where it was.
                if (pEvent.m_enumOperation > m.m_enumOperation)
                {
                    CompletedFileAuditEvents.RemoveAt(i);
                    CompletedFileAuditEvents.Add(pEvent);
                    break;
                }
                break;
            }

            // Reached when nothing matched within the window, including when the completed list is
            // empty.
            if (!bCombined)
            {
                CompletedFileAuditEvents.Add(pEvent);

                // The notification text is built from the object type and name; pData is passed
                // through untouched.
                if (pEvent.m_enumOperation == EnumOperation.OPER_DELETE)
                {
                    if (lpfnNotify_FileDelete != null)
                    {
                        lpfnNotify_FileDelete(enumNotifyEventType.EVENT_DELETE_FILE,
                            string.Format("{0} '{1} is deleted", pEvent.m_object_type, pEvent.m_object_name), pData);
                    }
                }
            }
        }
        /// <summary>
        /// True when any access name appears in the pattern list. The comparison is exact and
        /// case-sensitive, so "ReadEA" matches the pattern "ReadEA" but "READEA" does not. An empty
        /// access list gives false.
        /// </summary>
        private static bool MatchAccessPattern(string[] arrAccess, string[] szPatterns)
        {
            foreach (string s in arrAccess)
            {
                if (szPatterns.Contains<string>(s)) return true;
            }
            return false;
        }
        /// <summary>
        /// Fills the rename target of the newest RENAME record that is within one second, on the
        /// same machine and process, has no target yet, and sits in the same directory as the new
        /// name, ignoring case. Unlike GetObjectFolder, this compares whole directory paths. It
        /// does nothing when rename detection is off and returns whether a record was updated.
        /// </summary>
        private static bool UpdateRenameFileAuditEvent(string szMachine, DateTime dtEventTime, string szObjectName,
            string szProcId, List<FileAuditEvent> CompletedFileAuditEvents, bool bDetectRenameEvent)
        {
            if (!bDetectRenameEvent) return false;
            string curDir = Path.GetDirectoryName(szObjectName);
            for (int i = CompletedFileAuditEvents.Count - 1; i >= 0; i--)
            {
                FileAuditEvent m = CompletedFileAuditEvents[i];
                double dblSecondsInBetween = dtEventTime.Subtract(m.m_event_time).TotalSeconds;
                if (dblSecondsInBetween > 1.0) break;
                if (m.m_machine != szMachine) continue;;
                if (m.m_process_id != szProcId) continue;;
                if (m.m_enumOperation != EnumOperation.OPER_RENAME) continue;
                // Skipping records that already have a target keeps one rename from absorbing two
                // later names.
                if (!string.IsNullOrEmpty(m.m_rename_to)) continue;
                if (string.Compare(Path.GetDirectoryName(m.m_object_name), curDir, true) != 0) continue;
                m.m_rename_to = szObjectName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Dispatches on the event id. It returns true for every id it recognizes, even when the
        /// record is skipped for short or unrelated data, and false for any other id, so the caller
        /// can tell whether the event belonged here. Each case reads fixed UserData positions and
        /// bails out when the array is null or shorter than its highest index.
        /// </summary>
        public static bool HandleFileAuditEvent(this RawWinEvent p, Guid coreUUID, string szMachine,
            int dwOSMajor, int dwOSMinor,
            List<FileAuditEvent> PartialFileAuditEvents,
            List<FileAuditEvent> CompletedFileAuditEvents,
            NotifyDataLoss lpfnNotify_FileDelete,
            object pData,
            ExcludeFile lpfnExcludeFiles,
            object pExcludeFileData,
            bool bDetectRenameEvent)
        {
            switch (p.EventId)
            {
             // Opens or refreshes a partial record. A record with the same handle and process id
             // is reused and moved to the end of the list. Its step and operation are left as they
             // were, while every descriptive field below is overwritten.
             case 560 :
                if (p.UserData == null) return true;
                if (p.UserData.Length < 18) return true;
                string csObjectType560 = p.UserData[1].ToUpper();
                // Only FILE and FOLDER objects are tracked, compared after upper-casing.
                if ((csObjectType560 != "FILE") && (csObjectType560 != "FOLDER")) return true;
                string csHandleId560 = p.UserData[3];
                string csProcessId560 = p.UserData[6];
                FileAuditEvent evt560 = PartialFileAuditEvents.Where<FileAuditEvent>(m => ((m.m_handle_id == csHandleId560) && (m.m_process_id == csProcessId560))).FirstOrDefault();
                if (evt560 == null)
                {
                    evt560 = new FileAuditEvent();
                }
                else
                {
                    PartialFileAuditEvents.Remove(evt560);
                }
                // Adding before the fields are filled is fine because the list holds the same
                // object reference that the assignments below update.
                PartialFileAuditEvents.Add(evt560);
                evt560.m_core_uuid = coreUUID;
                evt560.m_machine = szMachine;
                evt560.m_event_id = p.EventId;
                evt560.m_event_time = p.EventTimeUtc;
                evt560.m_event_severity = p.EventSeverity;
                evt560.m_event_source = p.EventSource;
                evt560.m_object_server = p.UserData[0];
                evt560.m_object_type = p.UserData[1];
                evt560.m_object_name = p.UserData[2];
                evt560.m_handle_id = p.UserData[3];
                // Joins two UserData fields in braces, so "0" and "1234" become "{0, 1234}".
                evt560.m_operation_id = string.Format("{{{0}, {1}}}", p.UserData[4], p.UserData[5]);
                evt560.m_process_id = p.UserData[6];
                evt560.m_process_name = p.UserData[7];
                evt560.m_primary_user_name = p.UserData[8];
                evt560.m_primary_domain = p.UserData[9];
                evt560.m_primary_login_id = p.UserData[10];
                evt560.m_client_user_name = p.UserData[11];
                evt560.m_client_domain = p.UserData[12];
                evt560.m_client_login_id = p.UserData[13];
                evt560.m_accesses = p.UserData[14];
                evt560.m_privileges = p.UserData[15];
                evt560.m_restricted_sid_count = p.UserData[16];
                evt560.m_access_mask = p.UserData[17];
                evt560.m_transaction_id = string.Empty;
                evt560.m_primary_user_sid = string.Empty;
                return true;
            
             // On handle close, a record still at the open step or with no known operation is
             // dropped, since it produced nothing worth reporting. Otherwise the record is marked
             // closed, removed from the partial list and merged into the completed list. A close
             // for an unknown handle is ignored.
             case 562 :
                if (p.UserData == null) return true;
                if (p.UserData.Length < 4) return true;
                string csHandleId562 = p.UserData[1];
                string csProcessId562 = p.UserData[2];
                FileAuditEvent evt562 = PartialFileAuditEvents.Where<FileAuditEvent>(m => ((m.m_handle_id == csHandleId562) && (m.m_process_id == csProcessId562))).FirstOrDefault();
                if (evt562 == null) return true;
                if ((evt562.m_enumFileAuditStep == EnumFileAuditStep.STEP_OPEN)
                    || (evt562.m_enumOperation == EnumOperation.OPER_UNKNOWN))
                {
                    PartialFileAuditEvents.Remove(evt562);
                }
                else
                {
                    evt562.m_enumFileAuditStep = EnumFileAuditStep.STEP_CLOSE;
                    PartialFileAuditEvents.Remove(evt562);
                    MergeFileAuditEvent(evt562, CompletedFileAuditEvents,
                        lpfnNotify_FileDelete, pData,
                        lpfnExcludeFiles, pExcludeFileData,
                        bDetectRenameEvent);
                }
                return true;
            
             // Marks the matching open record as a delete regardless of its earlier operation; an
             // unmatched handle is ignored.
             case 564 :
                if (p.UserData == null) return true;
                if (p.UserData.Length < 4) return true;
                string csHandleId564 = p.UserData[1];
                string csProcessId564 = p.UserData[2];
                FileAuditEvent evt564 = PartialFileAuditEvents.Where<FileAuditEvent>(m => ((m.m_handle_id == csHandleId564) && (m.m_process_id == csProcessId564))).FirstOrDefault();
                if (evt564 == null) return true;
                evt564.m_enumFileAuditStep = EnumFileAuditStep.STEP_ACCESS;
                evt564.m_enumOperation = EnumOperation.OPER_DELETE;
                return true;
            
             // Derives one operation from the newline-separated access names at UserData[5].
             // DELETE is final once seen, whatever its position. A write or append name upgrades
             // unknown, attribute or read, while an attribute or DACL write upgrades only unknown
             // or read. So "WriteAttributes" then "WriteData (or AddFile)" gives MODIFY, and the
             // reverse order also gives MODIFY.
             case 567 :
                if (p.UserData == null) return true;
                if (p.UserData.Length < 7) return true;
                string csObjectType567 = p.UserData[2].ToUpper();
                if ((csObjectType567 != "FILE") && (csObjectType567 != "FOLDER")) return true;
                string csHandleId567 = p.UserData[1];
                string csProcessId567 = p.UserData[3];
                string[] strAccess567 = Array.ConvertAll<string, string>(p.UserData[5].Split('\n'), m => { return m.Trim(); }).ToArray();
                EnumOperation operation567 = EnumOperation.OPER_UNKNOWN;
                for (int i567 = 0; i567 < strAccess567.Length; i567++)
                {
                    string s567 = strAccess567[i567].ToUpper();
                    if (s567 == "DELETE")
                    {
                        operation567 = EnumOperation.OPER_DELETE;
                        continue;
                    }
                    if (s567.Contains("WRITEDATA") || s567.Contains("ADDFILE") || s567.Contains("APPENDDATA"))
                    {
                        if ((operation567 != EnumOperation.OPER_UNKNOWN)
                            && (operation567 != EnumOperation.OPER_ATTRIB)
                            && (operation567 != EnumOperation.OPER_READ))
                            continue;
                        operation567 = EnumOperation.OPER_MODIFY;
                        continue;
                    }
                    if (s567.Contains("WRITEATTRIBUTES") || s567.Contains("WRITE_DAC"))
                    {
                        if ((operation567 == EnumOperation.OPER_UNKNOWN)
                            || (operation567 == EnumOperation.OPER_READ))
                            operation567 = EnumOperation.OPER_ATTRIB;
                        continue;
                    }
                }
                // An access list with no write, attribute or delete name leaves the partial record
                // untouched.
                if (operation567 == EnumOperation.OPER_UNKNOWN) return true;
                FileAuditEvent evt567 = PartialFileAuditEvents.Where<FileAuditEvent>(m => ((m.m_handle_id == csHandleId567) && (m.m_process_id == csProcessId567))).FirstOrDefault();
                if (evt567 == null) return true;
                evt567.m_enumFileAuditStep = EnumFileAuditStep.STEP_ACCESS;
                // The first classified access sets the operation; later ones only refresh the
                // step.
                if (evt567.m_enumOperation == EnumOperation.OPER_UNKNOWN) evt567.m_enumOperation = operation567;
                return true;
             // Starts or reuses the partial record for a handle request. Both layouts below then
             // share the DELETE scan and the logon lookup.
             case 4656 :
            FileAuditEvent evt4656;
            // The first branch reads the 16-field layout, with process id at 14 and name at 15. It
            // applies to OS major 6 with minor at least 1, any higher major, or version 0.0 with
            // at least 16 fields. Everything else uses the 15-field layout, with process id at 13.
            if ((dwOSMajor == 6 && dwOSMinor >= 1) || 
                (dwOSMajor > 6 || ((dwOSMajor == 0) && (dwOSMinor == 0) && p.UserData != null && p.UserData.Length >= 16)))
            {
                if (p.UserData == null) return true;
                if (p.UserData.Length < 16) return true;
                string csObjectType4656 = p.UserData[5].ToUpper();
                if ((csObjectType4656 != "FILE") && (csObjectType4656 != "FOLDER")) return true;
                string csHandleId4656 = p.UserData[7];
                string csProcessId4656 = p.UserData[14];
                evt4656 = PartialFileAuditEvents.Where<FileAuditEvent>(m => ((m.m_handle_id == csHandleId4656) && (m.m_process_id == csProcessId4656))).FirstOrDefault();
                if (evt4656 == null)
                {
                    evt4656 = new FileAuditEvent();
                }
                else
                {
                    PartialFileAuditEvents.Remove(evt4656);
                }
                // A failed request skips the partial list and lands directly in the completed
                // list. It never passes through MergeFileAuditEvent, so exclusion, folding and the
                // delete notification do not apply to it.
                if ((p.EventSeverity & 0x0010) != 0)
                {
                    // This is operation failure
                    // Add to completed events list as it is
                    evt4656.m_enumFileAuditStep = EnumFileAuditStep.STEP_CLOSE;
                    evt4656.m_enumOperation = EnumOperation.OPER_AUDIT_FAILURE;
                    CompletedFileAuditEvents.Add(evt4656);
                }
                else
                {
                    PartialFileAuditEvents.Add(evt4656);
                }
                evt4656.m_core_uuid = coreUUID;
                evt4656.m_machine = szMachine;
                evt4656.m_event_id = p.EventId;
                evt4656.m_event_time = p.EventTimeUtc;
                evt4656.m_event_severity = p.EventSeverity;
                evt4656.m_event_source = p.EventSource;
                evt4656.m_object_server = p.UserData[4];
                evt4656.m_object_type = p.UserData[5];
                evt4656.m_object_name = p.UserData[6];
                evt4656.m_handle_id = p.UserData[7];
                evt4656.m_operation_id = string.Empty;
                evt4656.m_process_id = p.UserData[14];
                evt4656.m_process_name = p.UserData[15];
                evt4656.m_primary_user_name = p.UserData[1];
                evt4656.m_primary_domain = p.UserData[2];
                evt4656.m_primary_login_id = p.UserData[3];
                evt4656.m_client_user_name = string.Empty;
                evt4656.m_client_domain = string.Empty;
                evt4656.m_client_login_id = string.Empty;
                evt4656.m_accesses = p.UserData[9];
                evt4656.m_privileges = p.UserData[12];
                evt4656.m_restricted_sid_count = p.UserData[13];
                evt4656.m_access_mask = p.UserData[11];
                evt4656.m_transaction_id = p.UserData[8];

                evt4656.m_primary_user_sid = p.UserData[0];
            }
            else
            {
                // Let us do our own find and pair.
                // Note: Multiple open actions may be available
                // before one close. So, need to close the prior
                // ones in such case.
                if (p.UserData == null) return true;
                // The 15-field layout reads indexes up to 14.
                if (p.UserData.Length < 15) return true;

                string csObjectType4656 = p.UserData[5].ToUpper();
                if ((csObjectType4656 != "FILE") && (csObjectType4656 != "FOLDER")) return true;

                string csHandleId4656 = p.UserData[7];
                string csProcessId4656 = p.UserData[13];

                evt4656 = null;
                // The index advances only past non-matching entries, since RemoveAt shifts the
                // next entry into slot i. Matching entries already classified NEW_FILE are flushed
                // to the completed list one by one. The first matching entry with any other
                // operation stops the scan and is reused. After the loop, evt4656 is non-null only
                // in that break case.
                for (int i = 0; i < PartialFileAuditEvents.Count; )
                {
                    evt4656 = PartialFileAuditEvents[i];
                    if ((evt4656.m_handle_id == csHandleId4656) && (evt4656.m_process_id == csProcessId4656))
                    {
                        if (evt4656.m_enumOperation != EnumOperation.OPER_NEW_FILE) break;
                        // This registration is a prior registration not closed yet
                        // Export it as a new file and continue
                        evt4656.m_enumFileAuditStep = EnumFileAuditStep.STEP_CLOSE;
                        PartialFileAuditEvents.RemoveAt(i);
                        MergeFileAuditEvent(evt4656, CompletedFileAuditEvents,
                            lpfnNotify_FileDelete, pData,
                            lpfnExcludeFiles, pExcludeFileData,
                            bDetectRenameEvent);
                        evt4656 = null;
                        continue;
                    }
                    evt4656 = null;
                    i++;
                }
                if (evt4656 == null)
                {
                    evt4656 = new FileAuditEvent();
                }
                else
                {
                    // A reused record is removed here and re-added below, or sent to the completed
                    // list on failure, which moves it to the end.
                    PartialFileAuditEvents.Remove(evt4656);
                }
                if ((p.EventSeverity & 0x0010) != 0)
                {
                    // This is operation failure
                    // Add to completed events list as it is
                    evt4656.m_enumFileAuditStep = EnumFileAuditStep.STEP_CLOSE;
                    evt4656.m_enumOperation = EnumOperation.OPER_AUDIT_FAILURE;
                    CompletedFileAuditEvents.Add(evt4656);
                }
                else
                {
                    PartialFileAuditEvents.Add(evt4656);
                }
                evt4656.m_core_uuid = coreUUID;
                evt4656.m_machine = szMachine;
                evt4656.m_event_id = p.EventId;
                evt4656.m_event_time = p.EventTimeUtc;
                evt4656.m_event_severity = p.EventSeverity;
                evt4656.m_event_source = p.EventSource;
                evt4656.m_object_server = p.UserData[4];
                evt4656.m_object_type = p.UserData[5];
                evt4656.m_object_name = p.UserData[6];
                evt4656.m_handle_id = p.UserData[7];
                evt4656.m_operation_id = string.Empty;
                evt4656.m_process_id = p.UserData[13];
                evt4656.m_process_name = p.UserData[14];
                evt4656.m_primary_user_name = p.UserData[1];
                evt4656.m_primary_domain = p.UserData[2];
                evt4656.m_primary_login_id = p.UserData[3];
                evt4656.m_client_user_name = string.Empty;
                evt4656.m_client_domain = string.Empty;
                evt4656.m_client_login_id = string.Empty;
                evt4656.m_accesses = p.UserData[9];
                evt4656.m_privileges = p.UserData[11];
                evt4656.m_restricted_sid_count = p.UserData[12];
                evt4656.m_access_mask = p.UserData[10];
                evt4656.m_transaction_id = p.UserData[8];

                evt4656.m_primary_user_sid = p.UserData[0];
            }

            // Both layouts guarantee that UserData[9] exists. A DELETE among the requested
            // accesses marks the record as a delete at request time, before any access event
            // arrives.
            foreach (string s4656 in Array.ConvertAll<string, string>(p.UserData[9].Split('\n'), m => { return m.Trim(); }).ToArray())
            {
                if (s4656.ToUpper() == "DELETE")
                {
                    evt4656.m_enumFileAuditStep = EnumFileAuditStep.STEP_ACCESS;
                    evt4656.m_enumOperation = EnumOperation.OPER_DELETE;
                    break;
                }
            }

            // try to assign client_host_name and client_mc_name
            lock (GlobalVariables.g_LogonEventIds)
            {
                try
                {
                    // g_LogonEventIds is shared, so it is read under its lock. Keys are the
                    // upper-cased machine name and primary logon id. A missing entry throws and
                    // the exception is swallowed, leaving the client host fields as they were.
                    LogonEventId sessionId = GlobalVariables.g_LogonEventIds[szMachine.ToUpper()][evt4656.m_primary_login_id.ToUpper()];
                    evt4656.client_host_name = sessionId.CLIENT_HOST_NAME;
                    evt4656.client_mc_name = sessionId.CLIENT_MC_NAME;
                }
                catch { }
            }

            return true;

         // Same close logic as the earlier close case, but the handle and process ids sit at
         // indexes 5 and 6.
         case 4658 :
            if (p.UserData == null) return true;
            if (p.UserData.Length < 8) return true;
            string csHandleId4658 = p.UserData[5];
            string csProcessId4658 = p.UserData[6];
            FileAuditEvent evt4658 = PartialFileAuditEvents.Where<FileAuditEvent>(m => ((m.m_handle_id == csHandleId4658) && (m.m_process_id == csProcessId4658))).FirstOrDefault();
            if (evt4658 == null) return true;
            if ((evt4658.m_enumFileAuditStep == EnumFileAuditStep.STEP_OPEN)
                || (evt4658.m_enumOperation == EnumOperation.OPER_UNKNOWN))
            {
                PartialFileAuditEvents.Remove(evt4658);
            }
            else
            {
                evt4658.m_enumFileAuditStep = EnumFileAuditStep.STEP_CLOSE;
                PartialFileAuditEvents.Remove(evt4658);
                MergeFileAuditEvent(evt4658, CompletedFileAuditEvents,
                    lpfnNotify_FileDelete, pData,
                    lpfnExcludeFiles, pExcludeFileData,
                    bDetectRenameEvent);
            }
            return true;
            
         // Same delete marking as the earlier delete case, with the ids at indexes 5 and 6.
         case 4660 :
            if (p.UserData == null) return true;
            if (p.UserData.Length < 9) return true;
            string csHandleId4660 = p.UserData[5];
            string csProcessId4660 = p.UserData[6];
            FileAuditEvent evt4660 = PartialFileAuditEvents.Where<FileAuditEvent>(m => ((m.m_handle_id == csHandleId4660) && (m.m_process_id == csProcessId4660))).FirstOrDefault();
            if (evt4660 == null) return true;
            evt4660.m_enumFileAuditStep = EnumFileAuditStep.STEP_ACCESS;
            evt4660.m_enumOperation = EnumOperation.OPER_DELETE;
            return true;

         // Handles the access case that decides most final operations. The names at UserData[8]
         // are classified like the earlier access case, except that the write upgrade leaves out
         // READ, since operation4663 is never set to READ. Two flags also record read-attribute or
         // read-data access and READ_CONTROL.
         case 4663 :
            if (p.UserData == null) return true;
            if (p.UserData.Length < 12) return true;
            string csObjectType4663 = p.UserData[5].ToUpper();
            if ((csObjectType4663 != "FILE") && (csObjectType4663 != "FOLDER")) return true;
            string szObjectName = p.UserData[6];
            string csHandleId4663 = p.UserData[7];
            string csProcessId4663 = p.UserData[10];
            string[] strAccess4663 = Array.ConvertAll<string, string>(p.UserData[8].Split('\n'), m => { return m.Trim(); }).ToArray();
            EnumOperation operation4663 = EnumOperation.OPER_UNKNOWN;
            bool bHasReadAttributesRight = false;
            bool bHasReadRight = false;
            for (int i4663 = 0; i4663 < strAccess4663.Length; i4663++)
            {
                string s4663 = strAccess4663[i4663].ToUpper();
                if (s4663 == "DELETE")
                {
                    operation4663 = EnumOperation.OPER_DELETE;
                    continue;
                }
                if (s4663.Contains("WRITEDATA") || s4663.Contains("ADDFILE") || s4663.Contains("APPENDDATA"))
                {
                    if ((operation4663 != EnumOperation.OPER_UNKNOWN) && (operation4663 != EnumOperation.OPER_ATTRIB)) continue;
                    operation4663 = EnumOperation.OPER_MODIFY;
                    continue;
                }
                if (s4663.Contains("WRITEATTRIBUTES") || s4663.Contains("WRITE_DAC"))
                {
                    if (operation4663 == EnumOperation.OPER_UNKNOWN) operation4663 = EnumOperation.OPER_ATTRIB;
                    continue;
                }
                // These names are matched exactly after upper-casing, so only these exact forms
                // set the flag.
                if ((s4663 == "READATTRIBUTES") || (s4663 == "READDATA (OR LISTDIRECTORY)"))
                {
                    bHasReadAttributesRight = true;
                    continue;
                }
                if (s4663 == "READ_CONTROL")
                {
                    bHasReadRight = true;
                }
            }
            // An access that neither writes, deletes, changes attributes nor reads data or
            // attributes ends here. If it carried READ_CONTROL, its name is offered as the target
            // of the newest open RENAME record.
            if ((operation4663 == EnumOperation.OPER_UNKNOWN) && (!bHasReadAttributesRight))
            {
                if (bHasReadRight)
                {
                    UpdateRenameFileAuditEvent(szMachine, p.EventTimeUtc, szObjectName,
                        csProcessId4663, CompletedFileAuditEvents, bDetectRenameEvent);
                }
                return true;
            }
            // The record can be found through its own handle or through a duplicate handle
            // recorded by the duplication case.
            FileAuditEvent evt4663 = PartialFileAuditEvents.Where<FileAuditEvent>(
                m => ((m.m_handle_id == csHandleId4663) && (m.m_process_id == csProcessId4663))
                   || ((m.m_duplicate_handle_id == csHandleId4663) && (m.m_duplicate_process_id == csProcessId4663))
                ).FirstOrDefault();
            if (evt4663 == null) return true;

            evt4663.m_enumFileAuditStep = EnumFileAuditStep.STEP_ACCESS;
            // Reclassification happens when the record is unknown, a read, or an unconfirmed
            // delete for which IsFileExplorerOrSystemProcess returns true. NEW_FILE records take
            // the else-if branch, and any other operation only has its step updated.
            if ((evt4663.m_enumOperation == EnumOperation.OPER_UNKNOWN)
                || (evt4663.m_enumOperation == EnumOperation.OPER_READ)
                || ((evt4663.m_enumOperation == EnumOperation.OPER_DELETE)
                  && (evt4663.m_bConfirmed == false)
                  && (evt4663.IsFileExplorerOrSystemProcess())))
            {
                // The record's own accesses, requested when the handle was opened, are re-read to
                // judge what this access means.
                strAccess4663 = Array.ConvertAll<string, string>(evt4663.m_accesses.Split('\n'), m => { return m.Trim(); }).ToArray();
                // Here operation4663 is unknown only when a read-attribute or read-data flag was
                // set, because the earlier return covers every other unknown case.
                if (operation4663 == EnumOperation.OPER_UNKNOWN)
                {
                    for (int i = 0; i < strAccess4663.Length; i++)
                    {
                        string s4663 = strAccess4663[i].ToUpper();
                        // A handle opened with WriteData or AppendData rights that so far shows
                        // only reads becomes a confirmed NEW_FILE.
                        if (s4663.StartsWith("WRITEDATA") || s4663.StartsWith("APPENDDATA"))
                        {
                            evt4663.m_enumOperation = EnumOperation.OPER_NEW_FILE;
                            evt4663.m_bConfirmed = true;
                            break;
                        }
                    }
                    // Primary user names ending in '$' are skipped. For other users, a requested
                    // access matching the read patterns makes the record a read, and the pattern
                    // spelling must equal the trimmed requested name exactly.
                    if ((evt4663.m_enumOperation == EnumOperation.OPER_UNKNOWN) 
                        && (!evt4663.m_primary_user_name.EndsWith("$")))
                    {
                        string[] szPatterns1 = new string[] {
                            "READ_CONTROL", "SYNCHRONIZE",
                            "ReadData (or ListDirectory)", "ReadEA", "ReadAttributes"
                        };
                        if (MatchAccessPattern(strAccess4663, szPatterns1))
                        {
                            evt4663.m_enumOperation = EnumOperation.OPER_READ;
                        }
                    }
                    // A record that is still unknown, or a read for which
                    // IsFileExplorerOrSystemProcess returns true, is offered as a rename target
                    // before returning.
                    if ((evt4663.m_enumOperation == EnumOperation.OPER_UNKNOWN)
                        || ((evt4663.m_enumOperation == EnumOperation.OPER_READ)
                          && (evt4663.IsFileExplorerOrSystemProcess())))
                    {
                        UpdateRenameFileAuditEvent(szMachine, p.EventTimeUtc, szObjectName,
                            csProcessId4663, CompletedFileAuditEvents, bDetectRenameEvent);
                    }
                    return true;
                }
                // An unconfirmed delete followed by a write becomes NEW_FILE with an explanatory
                // remark. Every other case adopts this access's operation, so a write on a read
                // record becomes MODIFY.
                if (evt4663.m_enumOperation == EnumOperation.OPER_DELETE
                    && (!evt4663.m_bConfirmed)
                    && (operation4663 == EnumOperation.OPER_MODIFY))
                {
                    evt4663.m_extra = "Possible cause: File copied or moved in and replacing existing one";
                    evt4663.m_enumOperation = EnumOperation.OPER_NEW_FILE;
                }
                else
                {
                    evt4663.m_enumOperation = operation4663;
                }
                // When the stored name starts with \Device\ and this event carries a name, the
                // event's name replaces it.
                if (!string.IsNullOrEmpty(szObjectName) && evt4663.m_object_name.ToUpper().StartsWith("\\DEVICE\\"))
                {
                    evt4663.m_object_name = szObjectName;
                }

                // Once confirmed, the record no longer qualifies for the unconfirmed-delete
                // reclassification above.
                evt4663.m_bConfirmed = true;
            }
            else if (evt4663.m_enumOperation == EnumOperation.OPER_NEW_FILE)
            {
                // For a NEW_FILE record, a read-only access just confirms it. An attribute change
                // confirms it with the replace remark only if DELETE was requested at open. A
                // delete or write replaces the operation.
                if (operation4663 == EnumOperation.OPER_UNKNOWN)
                {
                    evt4663.m_bConfirmed = true;
                    return true;
                }
                if (operation4663 == EnumOperation.OPER_ATTRIB)
                {
                    strAccess4663 = Array.ConvertAll<string, string>(evt4663.m_accesses.Split('\n'), m => { return m.Trim(); }).ToArray();
                    string[] szPatterns1 = new string[] { "DELETE" };
                    if (MatchAccessPattern(strAccess4663, szPatterns1))
                    {
                        evt4663.m_extra = "Possible cause: File copied or moved in and replacing existing one";
                        evt4663.m_bConfirmed = true;
                    }
                }
                else if (operation4663 != EnumOperation.OPER_READ)
                {
                    evt4663.m_enumOperation = operation4663;
                }
            }
            return true;
         // Records the duplicate handle id and process so that later access events on the
         // duplicated handle resolve to the same partial record.
         case 4690 :
            if (p.UserData == null) return true;
            if (p.UserData.Length < 8) return true;
            string csHandleId4690 = p.UserData[4];
            string csProcessId4690 = p.UserData[5];
            FileAuditEvent evt4690 = PartialFileAuditEvents.Where<FileAuditEvent>(m => ((m.m_handle_id == csHandleId4690) && (m.m_process_id == csProcessId4690))).FirstOrDefault();
            if (evt4690 == null) return true;
            evt4690.m_duplicate_handle_id = p.UserData[6];
            evt4690.m_duplicate_process_id = p.UserData[7];
            return true;
            }
            // Any other event id is not handled here.
            return false;
        }

        /// <summary>
        /// Flushes partial records timed ten seconds or more before dtLatestEvent, then reconciles
        /// the completed list. Example: a latest event at 12:00:30 gives a cutoff of 12:00:20, so a
        /// record from 12:00:20 is flushed and one from 12:00:21 is kept for the next call.
        /// </summary>
        public static void CleanUpPartialFileAuditEvents(this DateTime dtLatestEvent,
            List<FileAuditEvent> PartialFileAuditEvents,
            List<FileAuditEvent> CompletedFileAuditEvents,
            NotifyDataLoss lpfnNotify_FileDelete,
            object pData,
            ExcludeFile lpfnExcludeFiles,
            object pExcludeFileData)
        {
            DateTime dtCutoff = dtLatestEvent.Subtract(TimeSpan.FromSeconds(10));
            foreach (FileAuditEvent m in PartialFileAuditEvents)
            {
                if (m.m_event_time > dtCutoff) continue;
                // Stale records that never got past open, or never got an operation, are logged
                // and dropped. The rest are merged with rename detection forced on.
                if ((m.m_enumFileAuditStep == EnumFileAuditStep.STEP_OPEN)
                    || (m.m_enumOperation == EnumOperation.OPER_UNKNOWN))
                {
                    log.DebugFormat(
                        "Ignore unmatched file audit event '{0}' ({1}, {2})",
                        m.m_event_id, m.m_machine, m.m_event_time.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else
                {
                    MergeFileAuditEvent(m, CompletedFileAuditEvents,
                        lpfnNotify_FileDelete, pData,
                        lpfnExcludeFiles, pExcludeFileData, true);
                }
            }
            // Removal waits until after the loop because changing a list while foreach enumerates
            // it throws. MergeFileAuditEvent touches only the completed list, so the loop itself
            // never changes the partial list.
            PartialFileAuditEvents.RemoveAll(m => m.m_event_time <= dtCutoff);
            // The GlobalVariables calls run in this order: CommitFSEvents, the per-record matching
            // loop, MakeupNewFSEvents, then PurgeFSEvents.
            GlobalVariables.CommitFSEvents();
            DateTime? dtEarliestFileEvent = null;
            // A DELETE record becomes RENAME when FindRenameFSEvent returns true, and the out
            // argument writes m_rename_to directly on the record. A RENAME record has m_rename_to
            // overwritten by the same call whatever it returns. MODIFY becomes NEW_FILE when
            // FindNewFSEvent returns true; for NEW_FILE, that result is ignored.
            foreach (FileAuditEvent m in CompletedFileAuditEvents)
            {
                // Assigned on every iteration, so the variable ends up holding the time of the
                // last record in list order. It stays null only for an empty list.
                dtEarliestFileEvent = m.m_event_time;
                if (m.m_enumOperation == EnumOperation.OPER_DELETE)
                {
                    if (GlobalVariables.FindRenameFSEvent(m.m_event_time, m.m_machine, m.m_object_name, out m.m_rename_to))
                    {
                        m.m_enumOperation = EnumOperation.OPER_RENAME;
                    }
                }
                else if (m.m_enumOperation == EnumOperation.OPER_RENAME)
                {
                    GlobalVariables.FindRenameFSEvent(m.m_event_time, m.m_machine, m.m_object_name, out m.m_rename_to);
                }
                else if (m.m_enumOperation == EnumOperation.OPER_MODIFY)
                {
                    if (GlobalVariables.FindNewFSEvent(m.m_event_time, m.m_machine, m.m_object_name))
                    {
                        m.m_enumOperation = EnumOperation.OPER_NEW_FILE;
                    }
                }
                else if (m.m_enumOperation == EnumOperation.OPER_NEW_FILE)
                {
                    GlobalVariables.FindNewFSEvent(m.m_event_time, m.m_machine, m.m_object_name);
                }
            }
            if (dtEarliestFileEvent.HasValue)
            {
                GlobalVariables.MakeupNewFSEvents(CompletedFileAuditEvents, dtEarliestFileEvent.Value);
            }
            GlobalVariables.PurgeFSEvents();

            // Matches are collected first and removed afterwards, for the same foreach reason. The
            // removed records are attribute changes by a process whose path ends in \wmiprvse.exe,
            // under the same domain and user name as the current process, compared ignoring case.
            List<FileAuditEvent> eventsToRemove = new List<FileAuditEvent>();
            foreach (FileAuditEvent m in CompletedFileAuditEvents)
            {
                if (m.m_enumOperation != EnumOperation.OPER_ATTRIB) continue;
                if (!m.m_process_name.ToLower().EndsWith("\\wmiprvse.exe")) continue;
                if (string.Compare(m.m_primary_domain, Environment.UserDomainName, true) != 0) continue;
                if (string.Compare(m.m_primary_user_name, Environment.UserName, true) != 0) continue;
                eventsToRemove.Add(m);
            }
            CompletedFileAuditEvents.RemoveAll(new Predicate<FileAuditEvent>(m => eventsToRemove.IndexOf(m) >= 0));
        }

        /// <summary>
        /// log4net logger named after this class and shared by all its methods.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
