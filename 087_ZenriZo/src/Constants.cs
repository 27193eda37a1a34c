/*
 * Gathers the string constants that name audit tables and their columns, a few integer timing
 * limits, and two enums for file-audit steps and operation kinds. Nothing here runs: every member
 * is a compile-time const or an enum value. That makes each string the one spelling for its table
 * or column wherever audit rows are written or read. Table constants end in _SUFFIX and hold only
 * the trailing part of a table name. Most column values equal the constant name minus the
 * SQLDAL_FIELD_ prefix, so a name found in code can be searched for directly in the schema.
 */
namespace ZenriZo
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Because these are const, their values are copied into every compiled caller. Changing one
    /// means rebuilding the assemblies that use it and renaming the matching database objects, or
    /// readers and writers will use different names. Column constants are not tied to any table: a
    /// name declared under one region is the same string for every table that uses it.
    /// </summary>
    public static class Constants
    {
        #region "Serve Audit API"

        /// <summary>
        /// Follows the table pattern: the value is the constant name with SQLDAL_TABLE_ and _SUFFIX
        /// removed, so SQLDAL_TABLE_AUDIT_SHARE_ACCESS_SUFFIX holds AUDIT_SHARE_ACCESS.
        /// SQLDAL_TABLE_AUDIT_SYSTEM_SUFFIX is the one table constant that breaks this pattern.
        /// </summary>
        public const string SQLDAL_TABLE_AUDIT_SHARE_ACCESS_SUFFIX = @"AUDIT_SHARE_ACCESS";

        public const string SQLDAL_FIELD_LOGIN_ID_VC256 = @"LOGIN_ID_VC256";
        public const string SQLDAL_FIELD_SOURCE_ADDRESS_VC256 = @"SOURCE_ADDRESS_VC256";
        /// <summary>
        /// SOURCE_PORT_INT and SOURCE_PORT_VC256, further down under logon and logoff, are two
        /// separate column names that differ only in their ending. Pick the one the target table
        /// actually declares.
        /// </summary>
        public const string SQLDAL_FIELD_SOURCE_PORT_INT = @"SOURCE_PORT_INT";
        public const string SQLDAL_FIELD_SHARE_NAME_VC256 = @"SHARE_NAME_VC256";
        public const string SQLDAL_FIELD_SHARE_PATH_TX1024 = @"SHARE_PATH_TX1024";
        public const string SQLDAL_FIELD_RELATIVE_TARGET_NAME_VC256 = @"RELATIVE_TARGET_NAME_VC256";
        public const string SQLDAL_FIELD_ACCESS_MASK_VC256 = @"ACCESS_MASK_VC256";

        public const string SQLDAL_TABLE_AUDIT_FILE_SYSTEM_SUFFIX = @"AUDIT_FILE_SYSTEM";
        public const string SQLDAL_FIELD_PRIMARY_USER_NAME_VC256 = @"PRIMARY_USER_NAME_VC256";
        public const string SQLDAL_FIELD_PRIMARY_DOMAIN_VC256 = @"PRIMARY_DOMAIN_VC256";
        public const string SQLDAL_FIELD_OBJECT_TYPE_VC256 = @"OBJECT_TYPE_VC256";
        public const string SQLDAL_FIELD_OBJECT_NAME_VC256 = @"OBJECT_NAME_VC256";
        public const string SQLDAL_FIELD_ACCESSES_TX1024 = @"ACCESSES_TX1024";
        public const string SQLDAL_FIELD_OBJECT_SERVER_VC256 = @"OBJECT_SERVER_VC256";

        /// <summary>
        /// The account columns after this, from ACCOUNT_NAME_VC256 through
        /// SERVICE_PRINCIPAL_NAME_VC256, are plain shared strings. The account management block
        /// near the end declares only its own type column, so any other account column it needs
        /// comes from this list.
        /// </summary>
        public const string SQLDAL_TABLE_AUDIT_COMPUTER_MANAGEMENT_SUFFIX = @"AUDIT_COMPUTER_MANAGEMENT";
        public const string SQLDAL_FIELD_COMP_MGMT_TYPE_VC256 = @"COMP_MGMT_TYPE_VC256";
        public const string SQLDAL_FIELD_ACCOUNT_NAME_VC256 = @"ACCOUNT_NAME_VC256";
        public const string SQLDAL_FIELD_ACCOUNT_DOMAIN_VC256 = @"ACCOUNT_DOMAIN_VC256";
        public const string SQLDAL_FIELD_ACCOUNT_SID_VC256 = @"ACCOUNT_SID_VC256";
        public const string SQLDAL_FIELD_CALLER_MACHINE_NAME_VC256 = @"CALLER_MACHINE_NAME_VC256";
        public const string SQLDAL_FIELD_SAM_ACCOUNT_NAME_VC256 = @"SAM_ACCOUNT_NAME_VC256";
        public const string SQLDAL_FIELD_SID_HISTORY_VC256 = @"SID_HISTORY_VC256";
        public const string SQLDAL_FIELD_OLD_ACCOUNT_NAME_VC256 = @"OLD_ACCOUNT_NAME_VC256";
        public const string SQLDAL_FIELD_LOGON_HOURS_VC256 = @"LOGON_HOURS_VC256";
        public const string SQLDAL_FIELD_USER_PRINCIPAL_NAME_VC256 = @"USER_PRINCIPAL_NAME_VC256";
        public const string SQLDAL_FIELD_DISPLAY_NAME_VC256 = @"DISPLAY_NAME_VC256";
        public const string SQLDAL_FIELD_PRIVILEGES_VC256 = @"PRIVILEGES_VC256";
        public const string SQLDAL_FIELD_HOME_DIRECTORY_TX1024 = @"HOME_DIRECTORY_TX1024";
        public const string SQLDAL_FIELD_HOME_DRIVE_VC256 = @"HOME_DRIVE_VC256";
        public const string SQLDAL_FIELD_SCRIPT_PATH_TX1024 = @"SCRIPT_PATH_TX1024";
        public const string SQLDAL_FIELD_PROFILE_PATH_TX1024 = @"PROFILE_PATH_TX1024";
        public const string SQLDAL_FIELD_PWD_LAST_SET_VC256 = @"PWD_LAST_SET_VC256";
        public const string SQLDAL_FIELD_ACCOUNT_EXPIRY_DATE_VC256 = @"ACCOUNT_EXPIRY_DATE_VC256";
        public const string SQLDAL_FIELD_PRIMARY_GROUP_ID_VC256 = @"PRIMARY_GROUP_ID_VC256";
        public const string SQLDAL_FIELD_ALLOWED_TO_DELEGATE_TO_VC256 = @"ALLOWED_TO_DELEGATE_TO_VC256";
        public const string SQLDAL_FIELD_OLD_UAC_VALUE_VC256 = @"OLD_UAC_VALUE_VC256";
        public const string SQLDAL_FIELD_NEW_UAC_VALUE_VC256 = @"NEW_UAC_VALUE_VC256";
        public const string SQLDAL_FIELD_USER_ACCOUNT_CONTROL_VC256 = @"USER_ACCOUNT_CONTROL_VC256";
        public const string SQLDAL_FIELD_LOGON_TO_VC256 = @"LOGON_TO_VC256";
        public const string SQLDAL_FIELD_USER_PARAMETERS_VC256 = @"USER_PARAMETERS_VC256";
        public const string SQLDAL_FIELD_DNS_HOST_NAME_VC256 = @"DNS_HOST_NAME_VC256";
        public const string SQLDAL_FIELD_SERVICE_PRINCIPAL_NAME_VC256 = @"SERVICE_PRINCIPAL_NAME_VC256";

        /// <summary>
        /// These limits carry no unit here. They only have meaning in the code that compares event
        /// times against them. As declared, the rename lapse (1) is below the complete file-access
        /// lapse (5), which is below the lapse for ignoring a partial event (10). Changing one
        /// alters how the three relate to each other.
        /// </summary>
        public const int LAPSE_TO_COMBINE_COMPLETE_FA_EVENT = 5;
        public const int LAPSE_TO_COMBINE_COMPLETE_RENAME_EVENT = 1;
        public const int LAPSE_TO_IGNORE_PARTIAL_FA_EVENT = 10;

        /// <summary>
        /// Stored as a bare int like the lapse values above, and larger than any of them (60
        /// against at most 10).
        /// </summary>
        public const int DEFAULT_TIME_DELTA = 60;

        #endregion

        /// <summary>
        /// These columns belong to no region and can appear in any audit table. PK_UUID breaks the
        /// naming pattern: its value is just UUID, with no PK_ part.
        /// </summary>
        public const string SQLDAL_FIELD_PK_UUID = @"UUID";
        public const string SQLDAL_FIELD_CORE_UUID = @"CORE_UUID";
        public const string SQLDAL_FIELD_MACHINE_VC256 = @"MACHINE_VC256";
        public const string SQLDAL_FIELD_LOG_NAME_VC256 = @"LOG_NAME_VC256";
        public const string SQLDAL_FIELD_EVENT_ID_INT = @"EVENT_ID_INT";
        public const string SQLDAL_FIELD_EVENT_TIME_UTC = @"EVENT_TIME_UTC";
        public const string SQLDAL_FIELD_EVENT_SEVERITY_INT = @"EVENT_SEVERITY_INT";
        public const string SQLDAL_FIELD_SOURCE_VC256 = @"SOURCE_VC256";
        public const string SQLDAL_FIELD_REMARKS_TX1024 = @"REMARKS_TX1024";
        /// <summary>
        /// The leading ### sets this value apart from every real column name declared here, so it
        /// cannot equal any of them. It also does not follow the prefix-stripping pattern.
        /// </summary>
        public const string SQLDAL_FIELD_EVENT_COMPARE = @"###EVENT_COMPARE";
        /// <summary>
        /// Holds the four-character text null, not a C# null reference. A string compared to it
        /// with == matches only that text, and a null reference does not match it.
        /// </summary>
        public const string SQL_NULL_VALUE = "null";

        #region "AD Object Audit"
        /// <summary>
        /// The directory object table. Its columns cover the object's distinguished name, old name,
        /// GUID and class, plus attribute details and correlation ids.
        /// </summary>
        public const string SQLDAL_TABLE_AUDIT_DS_OBJECT_SUFFIX = @"AUDIT_DS_OBJECT";

        public const string SQLDAL_FIELD_DS_MGMT_TYPE_VC256 = @"DS_MGMT_TYPE_VC256";
        /// <summary>
        /// USER_DOMAIN_VC256 is a different string from PRIMARY_DOMAIN_VC256, ACCOUNT_DOMAIN_VC256
        /// and DOMAIN_VC256, all declared in other blocks. Each names its own column.
        /// </summary>
        public const string SQLDAL_FIELD_USER_DOMAIN_VC256 = @"USER_DOMAIN_VC256";
        public const string SQLDAL_FIELD_DS_NAME_VC256 = @"DS_NAME_VC256";
        public const string SQLDAL_FIELD_DS_TYPE_VC256 = @"DS_TYPE_VC256";
        public const string SQLDAL_FIELD_OBJECT_DN_VC256 = @"OBJECT_DN_VC256";
        public const string SQLDAL_FIELD_OBJECT_OLD_DN_VC256 = @"OBJECT_OLD_DN_VC256";
        public const string SQLDAL_FIELD_OBJECT_GUID_VC256 = @"OBJECT_GUID_VC256";
        public const string SQLDAL_FIELD_OBJECT_CLASS_VC256 = @"OBJECT_CLASS_VC256";
        public const string SQLDAL_FIELD_ATTRIB_LDAP_DISPLAY_VC256 = @"ATTRIB_LDAP_DISPLAY_VC256";
        public const string SQLDAL_FIELD_ATTRIB_SYNTAX_OID_VC256 = @"ATTRIB_SYNTAX_OID_VC256";
        public const string SQLDAL_FIELD_ATTRIB_VALUE_VC256 = @"ATTRIB_VALUE_VC256";
        public const string SQLDAL_FIELD_OPERATION_TYPE_VC256 = @"OPERATION_TYPE_VC256";
        public const string SQLDAL_FIELD_CORRELATION_ID_VC256 = @"CORRELATION_ID_VC256";
        public const string SQLDAL_FIELD_APP_CORRELATION_ID_VC256 = @"APP_CORRELATION_ID_VC256";
        public const string SQLDAL_FIELD_TREE_DELETE_VC256 = @"TREE_DELETE_VC256";
        #endregion "AD Object Audit"

        #region "AD Group Audit

        /// <summary>
        /// The group changes table. GROUP_MGMT_TYPE_VC256 parallels the COMP_MGMT, DS_MGMT and
        /// ACCOUNT_MGMT type columns of the other tables.
        /// </summary>
        public const string SQLDAL_TABLE_AUDIT_GROUP_MANAGEMENT_SUFFIX = @"AUDIT_GROUP_MANAGEMENT";

        public const string SQLDAL_FIELD_GROUP_MGMT_TYPE_VC256 = @"GROUP_MGMT_TYPE_VC256";
        public const string SQLDAL_FIELD_GROUP_TYPE_VC256 = @"GROUP_TYPE_VC256";
        public const string SQLDAL_FIELD_GROUP_SCOPE_VC256 = @"GROUP_SCOPE_VC256";
        public const string SQLDAL_FIELD_MEMBER_NAME_VC256 = @"MEMBER_NAME_VC256";
        public const string SQLDAL_FIELD_MEMBER_SID_VC256 = @"MEMBER_SID_VC256";
        /// <summary>
        /// Each of these three attribute columns ends in TX1024 instead of VC256. That ending is
        /// part of the column name itself, so keep it intact when using or renaming.
        /// </summary>
        public const string SQLDAL_FIELD_ATTRIBUTES_TEXT_TX1024 = @"ATTRIBUTES_TEXT_TX1024";
        public const string SQLDAL_FIELD_ATTRIBUTES_NEW_VALUE_TX1024 = @"ATTRIBUTES_NEW_VALUE_TX1024";
        public const string SQLDAL_FIELD_ATTRIBUTES_OLD_VALUE_TX1024 = @"ATTRIBUTES_OLD_VALUE_TX1024";

        #endregion "AD Group Audit

        #region "Host Session Processing"

        public const string SQLDAL_TABLE_AUDIT_HOST_SESSION_SUFFIX = @"AUDIT_HOST_SESSION";

        /// <summary>
        /// USER_NAME_VC256 here and USERNAME_VC256 under logon and logoff differ only by an
        /// underscore. They are separate column names, so swapping them points at a column the
        /// table may not have.
        /// </summary>
        public const string SQLDAL_FIELD_USER_NAME_VC256 = @"USER_NAME_VC256";
        public const string SQLDAL_FIELD_SESSION_NAME_VC256 = @"SESSION_NAME_VC256";
        public const string SQLDAL_FIELD_CLIENT_NAME_VC256 = @"CLIENT_NAME_VC256";
        public const string SQLDAL_FIELD_CLIENT_ADDRESS_VC256 = @"CLIENT_ADDRESS_VC256";

        #endregion "Host Session Processing"

        #region "Kerberos Processing"

        public const string SQLDAL_TABLE_AUDIT_KERBEROS_AUTH_SUFFIX = @"AUDIT_KERBEROS_AUTH";

        public const string SQLDAL_FIELD_USER_ID_VC256 = @"USER_ID_VC256";
        public const string SQLDAL_FIELD_REALM_NAME_VC256 = @"REALM_NAME_VC256";
        public const string SQLDAL_FIELD_SERVICE_NAME_VC256 = @"SERVICE_NAME_VC256";
        public const string SQLDAL_FIELD_SERVICE_ID_VC256 = @"SERVICE_ID_VC256";
        /// <summary>
        /// CLIENT_HOSTNAME_VC256 here and CLIENT_HOST_NAME_VC256 under logon and logoff also differ
        /// only by an underscore, and they name different columns.
        /// </summary>
        public const string SQLDAL_FIELD_CLIENT_HOSTNAME_VC256 = @"CLIENT_HOSTNAME_VC256";
        public const string SQLDAL_FIELD_CLIENT_PORT_VC256 = @"CLIENT_PORT_VC256";
        public const string SQLDAL_FIELD_TICKET_OPTIONS_VC256 = @"TICKET_OPTIONS_VC256";
        public const string SQLDAL_FIELD_RESULT_CODE_VC256 = @"RESULT_CODE_VC256";
        public const string SQLDAL_FIELD_RESULT_CODE_TEXT_VC256 = @"RESULT_CODE_TEXT_VC256";
        public const string SQLDAL_FIELD_ENCRYPTION_TYPE_VC256 = @"ENCRYPTION_TYPE_VC256";
        public const string SQLDAL_FIELD_PRE_AUTH_TYPE_VC256 = @"PRE_AUTH_TYPE_VC256";
        public const string SQLDAL_FIELD_CERT_ISSUER_VC256 = @"CERT_ISSUER_VC256";
        public const string SQLDAL_FIELD_CERT_SN_VC256 = @"CERT_SN_VC256";
        public const string SQLDAL_FIELD_CERT_THUMBPRINT_VC256 = @"CERT_THUMBPRINT_VC256";
        #endregion "Kerberos Processing"

        #region "Logon Logoff Processing"

        public const string SQLDAL_TABLE_AUDIT_LOGON_LOGOFF_SUFFIX = @"AUDIT_LOGON_LOGOFF";

        public const string SQLDAL_FIELD_USERNAME_VC256 = @"USERNAME_VC256";
        public const string SQLDAL_FIELD_CLIENT_MC_NAME_VC256 = @"CLIENT_MC_NAME_VC256";
        public const string SQLDAL_FIELD_CLIENT_HOST_NAME_VC256 = @"CLIENT_HOST_NAME_VC256";
        public const string SQLDAL_FIELD_USER_SID_VC256 = @"USER_SID_VC256";
        public const string SQLDAL_FIELD_LOGON_ID_VC256 = @"LOGON_ID_VC256";
        public const string SQLDAL_FIELD_DOMAIN_VC256 = @"DOMAIN_VC256";
        public const string SQLDAL_FIELD_LOGON_TYPE_VC256 = @"LOGON_TYPE_VC256";
        public const string SQLDAL_FIELD_LOGON_PROCESS_VC256 = @"LOGON_PROCESS_VC256";
        public const string SQLDAL_FIELD_AUTHENTICATION_PACKAGE_VC256 = @"AUTHENTICATION_PACKAGE_VC256";
        public const string SQLDAL_FIELD_CALLER_USER_NAME_VC256 = @"CALLER_USER_NAME_VC256";
        public const string SQLDAL_FIELD_CALLER_USER_DOMAIN_VC256 = @"CALLER_USER_DOMAIN_VC256";
        public const string SQLDAL_FIELD_CALLER_LOGON_ID_VC256 = @"CALLER_LOGON_ID_VC256";
        public const string SQLDAL_FIELD_CALLER_USER_SID_VC256 = @"CALLER_USER_SID_VC256";
        public const string SQLDAL_FIELD_SOURCE_PORT_VC256 = @"SOURCE_PORT_VC256";
        public const string SQLDAL_FIELD_LOGOFF_EVENT_TIME_UTC = @"LOGOFF_EVENT_TIME_UTC";
        public const string SQLDAL_FIELD_ERROR_CODE_VC256 = @"ERROR_CODE_VC256";
        public const string SQLDAL_FIELD_ERROR_CODE_TEXT_VC256 = @"ERROR_CODE_TEXT_VC256";
        public const string SQLDAL_FIELD_LOGON_STATUS_INT = @"LOGON_STATUS_INT";
        /// <summary>
        /// A fixed number, not computed from the constants around it. Adding or removing a logon or
        /// logoff column leaves it at 26 unless it is edited by hand.
        /// </summary>
        public const int SQLDAL_COLCNT_AUDIT_LOGON_LOGOFF = 26;

        #endregion "Logon Logoff Processing"

        #region "NPS Radius Processing"

        /// <summary>
        /// The network policy server table. Its columns cover calling and called stations, the
        /// access server address, identifier and port, the policies applied, the authentication
        /// details, and the result and reason.
        /// </summary>
        public const string SQLDAL_TABLE_AUDIT_NPS_OPERATION_SUFFIX = @"AUDIT_NPS_OPERATION";

        public const string SQLDAL_FIELD_CALLER_CANONICAL_NAME_VC256 = @"CALLER_CANONICAL_NAME_VC256";
        public const string SQLDAL_FIELD_CANONICAL_NAME_VC256 = @"CANONICAL_NAME_VC256";
        public const string SQLDAL_FIELD_OS_VERSION_VC256 = @"OS_VERSION_VC256";
        public const string SQLDAL_FIELD_CALLED_STATION_VC256 = @"CALLED_STATION_VC256";
        public const string SQLDAL_FIELD_CALLING_STATION_VC256 = @"CALLING_STATION_VC256";
        public const string SQLDAL_FIELD_NAS_IPV4_ADDRESS_VC256 = @"NAS_IPV4_ADDRESS_VC256";
        public const string SQLDAL_FIELD_NAS_IPV6_ADDRESS_VC256 = @"NAS_IPV6_ADDRESS_VC256";
        public const string SQLDAL_FIELD_NAS_IDENTIFIER_VC256 = @"NAS_IDENTIFIER_VC256";
        public const string SQLDAL_FIELD_NAS_PORT_TYPE_VC256 = @"NAS_PORT_TYPE_VC256";
        public const string SQLDAL_FIELD_NAS_PORT_VC256 = @"NAS_PORT_VC256";
        public const string SQLDAL_FIELD_REQUEST_POLICY_NAME_VC256 = @"REQUEST_POLICY_NAME_VC256";
        public const string SQLDAL_FIELD_NETWORK_POLICY_NAME_VC256 = @"NETWORK_POLICY_NAME_VC256";
        public const string SQLDAL_FIELD_AUTHENTICATION_PROVIDER_VC256 = @"AUTHENTICATION_PROVIDER_VC256";
        public const string SQLDAL_FIELD_AUTHENTICATION_SERVER_VC256 = @"AUTHENTICATION_SERVER_VC256";
        public const string SQLDAL_FIELD_AUTHENTICATION_TYPE_VC256 = @"AUTHENTICATION_TYPE_VC256";
        public const string SQLDAL_FIELD_EAP_TYPE_VC256 = @"EAP_TYPE_VC256";
        public const string SQLDAL_FIELD_ACCOUNT_SESSION_ID_VC256 = @"ACCOUNT_SESSION_ID_VC256";
        public const string SQLDAL_FIELD_RESULT_VC256 = @"RESULT_VC256";
        public const string SQLDAL_FIELD_SESSION_IDENTIFIER_VC256 = @"SESSION_IDENTIFIER_VC256";
        public const string SQLDAL_FIELD_REASON_CODE_VC256 = @"REASON_CODE_VC256";
        public const string SQLDAL_FIELD_REASON_TX1024 = @"REASON_TX1024";
        public const string SQLDAL_FIELD_EXTENDED_RESULT_VC256 = @"EXTENDED_RESULT_VC256";
        public const string SQLDAL_FIELD_HELP_URL_TX1024 = @"HELP_URL_TX1024";
        public const string SQLDAL_FIELD_SYSTEM_HEALTH_VLD_RESULT_VC256 = @"SYSTEM_HEALTH_VLD_RESULT_VC256";
        public const string SQLDAL_FIELD_QUARANTINE_GRACE_TIME_VC256 = @"QUARANTINE_GRACE_TIME_VC256";
        #endregion "NPS Radius Processing"

        #region "Policy Change Processing"
        /// <summary>
        /// The policy change table. Its columns hold password, lockout and domain settings as VC256
        /// strings, and they list changed properties in MODIFIED_PROPS_TX1024.
        /// </summary>
        public const string SQLDAL_TABLE_AUDIT_POLICY_CHANGE_SUFFIX = @"AUDIT_POLICY_CHANGE";

        public const string SQLDAL_FIELD_MIN_PASSWORD_AGE_VC256 = @"MIN_PASSWORD_AGE_VC256";
        public const string SQLDAL_FIELD_MAX_PASSWORD_AGE_VC256 = @"MAX_PASSWORD_AGE_VC256";
        public const string SQLDAL_FIELD_FORCE_LOGOFF_VC256 = @"FORCE_LOGOFF_VC256";
        public const string SQLDAL_FIELD_LOCKOUT_THRESHOLD_VC256 = @"LOCKOUT_THRESHOLD_VC256";
        public const string SQLDAL_FIELD_LOCKOUT_OBSERV_WINDOW_VC256 = @"LOCKOUT_OBSERV_WINDOW_VC256";
        public const string SQLDAL_FIELD_LOCKOUT_DURATION_VC256 = @"LOCKOUT_DURATION_VC256";
        public const string SQLDAL_FIELD_PASSWORD_PROP_VC256 = @"PASSWORD_PROP_VC256";
        public const string SQLDAL_FIELD_MIN_PASSWORD_LENGTH_VC256 = @"MIN_PASSWORD_LENGTH_VC256";
        public const string SQLDAL_FIELD_PASSWORD_HIST_LENGTH_VC256 = @"PASSWORD_HIST_LENGTH_VC256";
        public const string SQLDAL_FIELD_MACH_ACCOUNT_QUOTA_VC256 = @"MACH_ACCOUNT_QUOTA_VC256";
        public const string SQLDAL_FIELD_MIXED_DOMAIN_MODE_VC256 = @"MIXED_DOMAIN_MODE_VC256";
        public const string SQLDAL_FIELD_DOMAIN_BEHAV_VERSION_VC256 = @"DOMAIN_BEHAV_VERSION_VC256";
        public const string SQLDAL_FIELD_OEM_INFO_VC256 = @"OEM_INFO_VC256";
        public const string SQLDAL_FIELD_MODIFIED_PROPS_TX1024 = @"MODIFIED_PROPS_TX1024";
        #endregion "Policy Change Processing"

        #region "Process Events Processing"

        public const string SQLDAL_TABLE_AUDIT_PROCESS_EVENT_SUFFIX = @"AUDIT_PROCESS_EVENT";

        public const string SQLDAL_FIELD_PROCESS_ID_VC256 = @"PROCESS_ID_VC256";
        public const string SQLDAL_FIELD_CREATOR_PROCESS_ID_VC256 = @"CREATOR_PROCESS_ID_VC256";
        /// <summary>
        /// The only process column with a VC1024 ending. The ending is part of the stored name, so
        /// it cannot be shortened to match its neighbours.
        /// </summary>
        public const string SQLDAL_FIELD_IMAGE_FILE_NAME_VC1024 = @"IMAGE_FILE_NAME_VC1024";
        public const string SQLDAL_FIELD_TOKEN_ELEVATION_TYPE_VC256 = @"TOKEN_ELEVATION_TYPE_VC256";
        public const string SQLDAL_FIELD_EXIT_STATUS_VC256 = @"EXIT_STATUS_VC256";

        #endregion "Process Events Processing"

        #region "System Events Processing"

        /// <summary>
        /// Breaks the table pattern: the value is AUDIT_SYSTEM_EVENT, while the constant name ends
        /// in AUDIT_SYSTEM_SUFFIX. Searching the schema for the constant's wording will not find
        /// this table.
        /// </summary>
        public const string SQLDAL_TABLE_AUDIT_SYSTEM_SUFFIX = @"AUDIT_SYSTEM_EVENT";

        public const string SQLDAL_FIELD_SYSTEM_EVENT_TYPE_VC256 = @"SYSTEM_EVENT_TYPE_VC256";

        #endregion "System Events Processing"

        #region "Task Manager Processing"

        public const string SQLDAL_TABLE_AUDIT_TASK_EVENT_SUFFIX = @"AUDIT_TASK_EVENT";

        public const string SQLDAL_FIELD_TASK_NAME_VC256 = @"TASK_NAME_VC256";
        public const string SQLDAL_FIELD_TASK_CONTENT_TX1024 = @"TASK_CONTENT_TX1024";
        /// <summary>
        /// FILE_NAME_VC1024 and IMAGE_FILE_NAME_VC1024 in the process block are separate columns,
        /// even though one name is contained in the other.
        /// </summary>
        public const string SQLDAL_FIELD_FILE_NAME_VC1024 = @"FILE_NAME_VC1024";
        public const string SQLDAL_FIELD_COMMAND_VC1024 = @"COMMAND_VC1024";
        public const string SQLDAL_FIELD_TRIGGER_VC256 = @"TRIGGER_VC256";
        public const string SQLDAL_FIELD_DATE_VC256 = @"DATE_VC256";
        public const string SQLDAL_FIELD_TIME_VC256 = @"TIME_VC256";
        public const string SQLDAL_FIELD_FLAGS_VC256 = @"FLAGS_VC256";
        public const string SQLDAL_FIELD_TARGET_USER_VC256 = @"TARGET_USER_VC256";

        #endregion "Task Manager Processing"

        #region "Account Management"

        /// <summary>
        /// The account management table declares only its type column here. Other account columns
        /// reuse the shared strings declared in the computer management block.
        /// </summary>
        public const string SQLDAL_TABLE_AUDIT_ACCOUNT_MANAGEMENT_SUFFIX = @"AUDIT_ACCOUNT_MANAGEMENT";

        public const string SQLDAL_FIELD_ACCOUNT_MGMT_TYPE_VC256 = @"ACCOUNT_MGMT_TYPE_VC256";

        #endregion "Account Management"
    }

    /// <summary>
    /// Members without explicit values count up from the first, so STEP_OPEN is 0, STEP_ACCESS is 1
    /// and STEP_CLOSE is 2. Inserting or reordering members shifts these numbers, along with any
    /// integer form already stored or compared.
    /// </summary>
    public enum EnumFileAuditStep
    {
        STEP_OPEN = 0,
        STEP_ACCESS,
        STEP_CLOSE
    };

    /// <summary>
    /// Values count up from OPER_UNKNOWN = 0. That gives READ 1, ATTRIB 2, MODIFY 3, DELETE 4,
    /// NEW_FILE 5, RENAME 6 and AUDIT_FAILURE 7. New members belong at the end, so existing numbers
    /// keep their meaning.
    /// </summary>
    public enum EnumOperation
    {
        /// <summary>
        /// Because it is 0, this is default(EnumOperation). An EnumOperation field or array slot
        /// that was never assigned reads as OPER_UNKNOWN.
        /// </summary>
        OPER_UNKNOWN = 0,
        OPER_READ,
        OPER_ATTRIB,
        OPER_MODIFY,
        OPER_DELETE,
        OPER_NEW_FILE,
        OPER_RENAME,
        /// <summary>
        /// The last member, so its value 7 is the largest. Appending after it leaves every existing
        /// member's number unchanged.
        /// </summary>
        OPER_AUDIT_FAILURE
    };

}
