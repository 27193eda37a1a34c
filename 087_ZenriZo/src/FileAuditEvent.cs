/*
 * Holds the fields of one file audit event and turns its classified operation into display text.
 * m_enumOperation selects both the short label from GetOperationType and the sentence from
 * GetRemark. GetRemark fills in m_object_name and, depending on the case, m_process_name,
 * m_object_is_folder or m_rename_to. Those fields must already be set before either method is
 * called, because the class itself does no parsing.
 */
using System;

namespace ZenriZo
{
    public class FileAuditEvent
    {
        public EnumFileAuditStep m_enumFileAuditStep;
        public EnumOperation m_enumOperation;

        public bool m_bConfirmed;

        public Guid m_core_uuid;
        public string m_machine;
        public int m_event_id;
        public DateTime m_event_time;
        public int m_event_severity;
        public string m_event_source;
        public string m_remark;

        public string m_object_server;
        public string m_operation_type;
        public string m_object_type;
        public string m_object_name;
        public string m_handle_id;
        public string m_operation_id;

        public string m_process_id;
        public string m_process_name;

        public string m_primary_user_name;
        public string m_primary_domain;
        public string m_primary_login_id;

        public string m_client_user_name;
        public string m_client_domain;
        public string m_client_login_id;

        public string m_accesses;
        public string m_privileges;
        public string m_restricted_sid_count;
        public string m_access_mask;

        public string m_transaction_id;

        public string m_primary_user_sid;

        public string m_rename_to;

        public string m_duplicate_handle_id;
        public string m_duplicate_process_id;

        public bool m_object_is_folder;

        public string m_extra;
        public string client_mc_name;
        public string client_host_name;

        /// <summary>
        /// Compares case-insensitively against a path ending in \explorer.exe, so
        /// "C:\Windows\Explorer.EXE" matches while a bare "explorer.exe" with no backslash does
        /// not; m_process_name must be non-null here.
        /// </summary>
        public bool IsFileExplorerProcess()
        {
            return m_process_name.ToLower().EndsWith("\\explorer.exe");
        }

        /// <summary>
        /// Same test, except that a null or empty process name counts as a match and returns true.
        /// </summary>
        public bool IsFileExplorerOrSystemProcess()
        {
            if (string.IsNullOrEmpty(m_process_name))
                return true;

            return m_process_name.ToLower().EndsWith("\\explorer.exe");
        }

        /// <summary>
        /// Maps each known operation to a fixed label; any other value falls back to the raw
        /// m_operation_type string, which may be null.
        /// </summary>
        public string GetOperationType()
        {
            switch (this.m_enumOperation)
            {
                case EnumOperation.OPER_AUDIT_FAILURE:
                    return "Failed to Access";

                case EnumOperation.OPER_READ:
                    return "File Read";

                case EnumOperation.OPER_ATTRIB:
                    return "File Attributes Changed";

                case EnumOperation.OPER_MODIFY:
                    return "File Modified";

                case EnumOperation.OPER_DELETE:
                    return "File Deleted";

                case EnumOperation.OPER_NEW_FILE:
                    return "File Created";

                case EnumOperation.OPER_RENAME:
                    return "File Renamed";

                default:
                    return m_operation_type;
            }
        }

        /// <summary>
        /// Builds a one-line description of the operation; unlike GetOperationType, an unrecognised
        /// operation yields "Unknown" instead of a stored string.
        /// </summary>
        public string GetRemark()
        {
            switch (this.m_enumOperation)
            {
                case EnumOperation.OPER_AUDIT_FAILURE:
                    return string.Format("Failed to access object ({0})", m_object_name);

                case EnumOperation.OPER_READ:
                    // The blank-name test comes first, so IsFileExplorerProcess is only reached
                    // with a non-empty name; a blank name is reported as a possible remote copy
                    // and Explorer as a possible local copy.
                    if(string.IsNullOrWhiteSpace(m_process_name))
                        return string.Format("File read and possible remote file copy ({0})", m_object_name);

                    else if (this.IsFileExplorerProcess())    
                        return string.Format("File read and possible file copy ({0})", m_object_name );
                    
                    // Any other process is named in the text, e.g. "File read using C:\tools\a.exe
                    // (D:\x.txt)".
                    return string.Format("File read using {0} ({1})", this.m_process_name, m_object_name);

                case EnumOperation.OPER_ATTRIB:
                    return string.Format("{0} attributes changed ({1})", m_object_is_folder ? "Folder" : "File", m_object_name);

                case EnumOperation.OPER_MODIFY:
                    // A folder reported as modified is worded as a possible file move into it.
                    if(m_object_is_folder)
                        return string.Format("Folder modified and possible file moved in ({0})", m_object_name);

                    return string.Format("File modified ({0})", m_object_name);

                case EnumOperation.OPER_DELETE:
                    return string.Format("{0} deleted ({1}) and possible moved to another folder", m_object_is_folder ? "Folder" : "File", m_object_name);

                case EnumOperation.OPER_NEW_FILE:
                    return string.Format("File created ({0})", m_object_name);

                case EnumOperation.OPER_RENAME:
                    // The new name is appended only when m_rename_to is non-empty; otherwise only
                    // the old name appears.
                    if (!string.IsNullOrEmpty(m_rename_to))
                        return string.Format("{0} renamed ({1}) to {2}", m_object_is_folder ? "Folder" : "File", m_object_name, m_rename_to);

                    return string.Format("{0} renamed ({1})", m_object_is_folder ? "Folder" : "File", m_object_name);

                default:
                    return "Unknown";
            }
        }
    }
}
