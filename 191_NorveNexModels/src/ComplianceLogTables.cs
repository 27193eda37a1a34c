/*
 * Declares the compliance record classes, each a flat set of machine and event columns
 * implementing COPIA_Object, plus ShareDACLTable as a child of ComplianceShareTable. Every
 * COPIA_Object class here follows one path: calculateCheckSum builds a list of child checksums,
 * hands it to a protected virtual calculateCheckSumHelper, and that helper calls
 * Utilities.calculateCheckSum with the object and the list. Only ComplianceShareTable fills the
 * list, with one checksum per entry in sharedacls; the others pass it empty. All of them report no
 * big-integer id, no standard header, no lock and an empty unique-key array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using RalriTor;
using RalriTor.Helper;
namespace NorveNex.Models { 
	/// <summary>
	/// Row for one hotfix on one machine. INSTALLED_ON_UTC is nullable, so a row can be stored with
	/// no install time.
	/// </summary>
	public class ComplianceHotfixTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String MACHINE_VC256 { get; set; }
        public String HOTFIX_ID_VC256 { get; set; }
        public String INSTALLED_BY_VC256 { get; set; }
		public Nullable<DateTime> INSTALLED_ON_UTC { get; set; }
        public String DESCRIPTION_TX1024 { get; set; }

        /// <summary>
        /// Empty because this class has no child collection. It is still created, so the helper
        /// always receives a non-null list.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<string>();
            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// calculateCheckSum always routes through here, so overriding this in a subclass changes
        /// the checksum for every caller.
        /// </summary>
        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        public Boolean UseBigIntId()
        {
            return false;
        }

        /// <summary>
        /// Returns false, and this class has no record_header property, unlike
        /// ArchiveRepositoryTable and ConfigTable, which return true.
        /// </summary>
        public bool StandardHeaderSupported()
        {
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        /// <summary>
        /// Empty array, not null: no property or combination of properties is declared unique for
        /// these rows.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<String>();
            return uniqueKeys.ToArray();
        }

    }
    /// <summary>
    /// Per-machine row with display name, version, install location, publisher and install time.
    /// MSI is a non-nullable Boolean, so it reads false unless set, while INSTALLED_ON_UTC may stay
    /// null.
    /// </summary>
    public class ComplianceMSITable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String MACHINE_VC256 { get; set; }
        public String DISPLAY_NAME_VC256 { get; set; }
        public String DISPLAY_VERSION_VC256 { get; set; }
        public String INSTALL_LOCATION_VC256 { get; set; }
        public String PUBLISHER_VC256 { get; set; }
		public Nullable<DateTime> INSTALLED_ON_UTC { get; set; }
        public Boolean MSI { get; set; }

        /// <summary>
        /// Same empty-list path as the other flat classes here; no collection on this class adds to
        /// the checksum.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<string>();
            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        public Boolean UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        /// <summary>
        /// Empty, as in every class of this file, so nothing here marks a row as a duplicate of
        /// another by key.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<String>();
            return uniqueKeys.ToArray();
        }

        
    }
    /// <summary>
    /// CORE_UUID is a nullable Guid kept apart from the non-null uuid. SOURCE_PORT_INT is a
    /// nullable int, while the address, share and access fields are strings.
    /// </summary>
    public class ComplianceShareAccessTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public Nullable<Guid> CORE_UUID { get; set; }
        public String MACHINE_VC256 { get; set; }
		public Nullable<DateTime> EVENT_TIME_UTC { get; set; }
        public Nullable<int> EVENT_ID_INT { get; set; }
        public Nullable<int> EVENT_SEVERITY_INT { get; set; }
        public String SOURCE_VC256 { get; set; }
        public String REMARKS_TX1024 { get; set; }
        public String USER_NAME_VC256 { get; set; }
        public String DOMAIN_VC256 { get; set; }
        public String LOGIN_ID_VC256 { get; set; }
        public String OPERATION_TYPE_VC256 { get; set; }
        public String SOURCE_ADDRESS_VC256 { get; set; }
        public Nullable<int> SOURCE_PORT_INT { get; set; }
        public String SHARE_NAME_VC256 { get; set; }
        public String SHARE_PATH_TX1024 { get; set; }
        public String RELATIVE_TARGET_NAME_VC256 { get; set; }
        public String ACCESSES_TX1024 { get; set; }
        public String ACCESS_MASK_VC256 { get; set; }
        public String RESULT_VC256 { get; set; }

        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<string>();
            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        public Boolean UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        public String[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<String>();
            return uniqueKeys.ToArray();
        }
        
    }

    /// <summary>
    /// The only class in this file with a child collection. Its sharedacls entries point back here
    /// through their parent property and mother_uuid.
    /// </summary>
    public class ComplianceShareTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public String MACHINE_VC256 { get; set; }
        public String SHARE_NAME_VC256 { get; set; }
        public String SHARE_PATH_VC256 { get; set; }
        public String STATUS { get; set; }
        public String MAX_ALLOWED { get; set; }
        public String DESCRIPTION { get; set; }

        /// <summary>
        /// Virtual, so Entity Framework proxies can load it lazily when that is enabled. It may
        /// also be null, which calculateCheckSum handles.
        /// </summary>
        public virtual ICollection<ShareDACLTable> sharedacls { get; set; }

        /// <summary>
        /// Collects one checksum per ACL entry before computing this row's checksum. Example: with
        /// two entries A and B enumerated in that order, the helper receives
        /// [A.calculateCheckSum(), B.calculateCheckSum()]. With sharedacls null or empty, it
        /// receives an empty list, the same as the flat classes.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<string>();
            // A collection that was never assigned is treated like an empty one instead of
            // throwing.
            if (sharedacls != null)
            {
                // Entries are added in the collection's enumeration order, so the list order
                // depends on how sharedacls was filled.
                foreach (ShareDACLTable daA in sharedacls)
                {
                    childCheckSums.Add(daA.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        public Boolean UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        public String[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<String>();
            return uniqueKeys.ToArray();
        }

    }

    /// <summary>
    /// Child row of a share. It does not implement COPIA_Object, so it has no id, header, lock or
    /// unique-key methods, only its own checksum, which ComplianceShareTable gathers.
    /// </summary>
    public class ShareDACLTable
    {
        public Guid uuid { get; set; }
        /// <summary>
        /// Holds the owning share's uuid. The ForeignKey attribute below names it as the key
        /// property for parent.
        /// </summary>
        public Guid mother_uuid { get; set; }

        /// <summary>
        /// Maps the parent navigation onto mother_uuid instead of a conventionally named key
        /// property.
        /// </summary>
        [ForeignKey("mother_uuid")]
        public virtual ComplianceShareTable parent { get; set; }

        public String Account { get; set; }
        public String Permission { get; set; }
        public Boolean Directory { get; set; }
        /// <summary>
        /// AceType, AceFlags and AccessMask are plain ints, so they always have a value (0 if never
        /// set), unlike the nullable ints on the event tables.
        /// </summary>
        public int AceType { get; set; }
        public int AceFlags { get; set; }
        public int AccessMask { get; set; }

        /// <summary>
        /// Uses the one-argument overload with no child list and no virtual helper, because this
        /// class holds no collection of its own.
        /// </summary>
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }
    }

    /// <summary>
    /// Account-management event row. It has event metadata first, then the account acted on, the
    /// caller, and account attributes, all strings apart from the Guid, DateTime and int columns.
    /// </summary>
    public class ComplianceAccountManagementTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        /// <summary>
        /// Nullable, unlike uuid, so a row can exist without a CORE_UUID value.
        /// </summary>
        public Nullable<Guid> CORE_UUID { get; set; }
        public String MACHINE_VC256 { get; set; }
		public Nullable<DateTime> EVENT_TIME_UTC { get; set; }
        public Nullable<int> EVENT_ID_INT { get; set; }
        public Nullable<int> EVENT_SEVERITY_INT { get; set; }
        public String SOURCE_VC256 { get; set; }
        public String REMARKS_TX1024 { get; set; }
        public String ACCOUNT_MGMT_TYPE_VC256 { get; set; }
        public String ACCOUNT_NAME_VC256 { get; set; }
        public String ACCOUNT_DOMAIN_VC256 { get; set; }
        public String ACCOUNT_SID_VC256 { get; set; }
        public String CALLER_USER_NAME_VC256 { get; set; }
        public String CALLER_USER_DOMAIN_VC256 { get; set; }
        public String CALLER_LOGON_ID_VC256 { get; set; }
        public String CALLER_USER_SID_VC256 { get; set; }
        public String CALLER_MACHINE_NAME_VC256 { get; set; }
        public String SAM_ACCOUNT_NAME_VC256 { get; set; }
        public String SID_HISTORY_VC256 { get; set; }
        public String OLD_ACCOUNT_NAME_VC256 { get; set; }
        public String LOGON_HOURS_VC256 { get; set; }
        public String USER_PRINCIPAL_NAME_VC256 { get; set; }
        public String DISPLAY_NAME_VC256 { get; set; }
        public String PRIVILEGES_VC256 { get; set; }
        public String HOME_DIRECTORY_TX1024 { get; set; }
        public String HOME_DRIVE_VC256 { get; set; }
        public String SCRIPT_PATH_TX1024 { get; set; }
        public String PROFILE_PATH_TX1024 { get; set; }
        public String PWD_LAST_SET_VC256 { get; set; }
		public String ACCOUNT_EXPIRY_DATE_VC256 { get; set; }
        public String PRIMARY_GROUP_ID_VC256 { get; set; }
        public String ALLOWED_TO_DELEGATE_TO_VC256 { get; set; }
        public String OLD_UAC_VALUE_VC256 { get; set; }
        public String NEW_UAC_VALUE_VC256 { get; set; }
        public String USER_ACCOUNT_CONTROL_VC256 { get; set; }
        public String LOGON_TO_VC256 { get; set; }
        public String USER_PARAMETERS_VC256 { get; set; }

        /// <summary>
        /// Flat class, so the helper always receives an empty list here.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<string>();
            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        public Boolean UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        public String[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<String>();
            return uniqueKeys.ToArray();
        }
    }

    /// <summary>
    /// Has every column of ComplianceAccountManagementTable, but with COMP_MGMT_TYPE_VC256 in place
    /// of ACCOUNT_MGMT_TYPE_VC256, plus DNS_HOST_NAME_VC256 and SERVICE_PRINCIPAL_NAME_VC256.
    /// Neither class derives from the other, so a column added to one is not added to the other.
    /// </summary>
    public class ComplianceComputerManagementTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public Nullable<Guid> CORE_UUID { get; set; }
        public String MACHINE_VC256 { get; set; }
		public Nullable<DateTime> EVENT_TIME_UTC { get; set; }
        public Nullable<int> EVENT_ID_INT { get; set; }
        public Nullable<int> EVENT_SEVERITY_INT { get; set; }
        public String SOURCE_VC256 { get; set; }
        public String REMARKS_TX1024 { get; set; }
        public String COMP_MGMT_TYPE_VC256 { get; set; }
        public String ACCOUNT_NAME_VC256 { get; set; }
        public String ACCOUNT_DOMAIN_VC256 { get; set; }
        public String ACCOUNT_SID_VC256 { get; set; }
        public String CALLER_USER_NAME_VC256 { get; set; }
        public String CALLER_USER_DOMAIN_VC256 { get; set; }
        public String CALLER_LOGON_ID_VC256 { get; set; }
        public String CALLER_USER_SID_VC256 { get; set; }
        public String CALLER_MACHINE_NAME_VC256 { get; set; }
        public String SAM_ACCOUNT_NAME_VC256 { get; set; }
        public String SID_HISTORY_VC256 { get; set; }
        public String OLD_ACCOUNT_NAME_VC256 { get; set; }
        public String LOGON_HOURS_VC256 { get; set; }
        public String USER_PRINCIPAL_NAME_VC256 { get; set; }
        public String DISPLAY_NAME_VC256 { get; set; }
        public String PRIVILEGES_VC256 { get; set; }
        public String HOME_DIRECTORY_TX1024 { get; set; }
        public String HOME_DRIVE_VC256 { get; set; }
        public String SCRIPT_PATH_TX1024 { get; set; }
        public String PROFILE_PATH_TX1024 { get; set; }
        public String PWD_LAST_SET_VC256 { get; set; }
		public String ACCOUNT_EXPIRY_DATE_VC256 { get; set; }
        public String PRIMARY_GROUP_ID_VC256 { get; set; }
        public String ALLOWED_TO_DELEGATE_TO_VC256 { get; set; }
        public String OLD_UAC_VALUE_VC256 { get; set; }
        public String NEW_UAC_VALUE_VC256 { get; set; }
        public String USER_ACCOUNT_CONTROL_VC256 { get; set; }
        public String LOGON_TO_VC256 { get; set; }
        public String USER_PARAMETERS_VC256 { get; set; }
        public String DNS_HOST_NAME_VC256 { get; set; }
        public String SERVICE_PRINCIPAL_NAME_VC256 { get; set; }

        /// <summary>
        /// Empty child list, as for the other event rows; any checksum difference comes only from
        /// this object's own fields as Utilities.calculateCheckSum reads them.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<string>();
            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        public Boolean UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        public String[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<String>();
            return uniqueKeys.ToArray();
        }

    }
    /// <summary>
    /// Directory-object event row. It records who acted (USER_ fields and LOGON_ID_VC256), which
    /// object (DS_ and OBJECT_ fields), which attribute and value, and two correlation ids.
    /// </summary>
    public class ComplianceDSObjectTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public Nullable<Guid> CORE_UUID { get; set; }
        public String MACHINE_VC256 { get; set; }
		public Nullable<DateTime> EVENT_TIME_UTC { get; set; }
        public Nullable<int> EVENT_ID_INT { get; set; }
        public Nullable<int> EVENT_SEVERITY_INT { get; set; }
        public String SOURCE_VC256 { get; set; }
        public String REMARKS_TX1024 { get; set; }
        public String DS_MGMT_TYPE_VC256 { get; set; }
        public String USER_SID_VC256 { get; set; }
        public String USER_NAME_VC256 { get; set; }
        public String USER_DOMAIN_VC256 { get; set; }
        public String LOGON_ID_VC256 { get; set; }
        public String DS_NAME_VC256 { get; set; }
        public String DS_TYPE_VC256 { get; set; }
        public String OBJECT_DN_VC256 { get; set; }
        public String OBJECT_OLD_DN_VC256 { get; set; }
        public String OBJECT_GUID_VC256 { get; set; }
        public String OBJECT_CLASS_VC256 { get; set; }
        public String ATTRIB_LDAP_DISPLAY_VC256 { get; set; }
        public String ATTRIB_SYNTAX_OID_VC256 { get; set; }
        public String ATTRIB_VALUE_VC256 { get; set; }
        public String OPERATION_TYPE_VC256 { get; set; }
        public String CORRELATION_ID_VC256 { get; set; }
        public String APP_CORRELATION_ID_VC256 { get; set; }
        public String TREE_DELETE_VC256 { get; set; }

        /// <summary>
        /// Same empty-list checksum path as the flat classes above.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<string>();
            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        public Boolean UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        public String[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<String>();
            return uniqueKeys.ToArray();
        }
    }

    /// <summary>
    /// Object-access event row with separate PRIMARY_ and CLIENT_ identity columns, plus process,
    /// access and transaction fields. RESTRICTED_SID_COUNT_VC256 is stored as a string like the
    /// rest.
    /// </summary>
    public class ComplianceFileSystemTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public Nullable<Guid> CORE_UUID { get; set; }
        public String MACHINE_VC256 { get; set; }
		public Nullable<DateTime> EVENT_TIME_UTC { get; set; }
        public Nullable<int> EVENT_ID_INT { get; set; }
        public Nullable<int> EVENT_SEVERITY_INT { get; set; }
        public String SOURCE_VC256 { get; set; }
        public String REMARKS_TX1024 { get; set; }
        public String OBJECT_SERVER_VC256 { get; set; }
        public String OPERATION_TYPE_VC256 { get; set; }
        public String OBJECT_TYPE_VC256 { get; set; }
        public String OBJECT_NAME_VC256 { get; set; }
        public String HANDLE_ID_VC256 { get; set; }
        public String OPERATION_ID_VC256 { get; set; }
        public String PRIMARY_USER_NAME_VC256 { get; set; }
        public String PRIMARY_DOMAIN_VC256 { get; set; }
        public String PRIMARY_LOGIN_ID_VC256 { get; set; }
        public String CLIENT_USER_NAME_VC256 { get; set; }
        public String CLIENT_DOMAIN_VC256 { get; set; }
        public String CLIENT_LOGIN_ID_VC256 { get; set; }
        public String RESTRICTED_SID_COUNT_VC256 { get; set; }
        public String ACCESSES_TX1024 { get; set; }
        public String PROCESS_ID_VC256 { get; set; }
        public String PROCESS_NAME_VC256 { get; set; }
        public String PRIVILEGES_VC256 { get; set; }
        public String TRANSACTION_ID_VC256 { get; set; }
        public String CLIENT_MC_NAME_VC256 { get; set; }
        public String CLIENT_HOST_NAME_VC256 { get; set; }
        public String ACCESS_MASK_VC256 { get; set; }

        /// <summary>
        /// The list stays empty; this class has no child collection.
        /// </summary>
        public string calculateCheckSum()
        {
            List<String> childCheckSums = new List<string>();
            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        public Boolean UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        /// <summary>
        /// Empty, as in every class of this file, so no column set here is reported as unique.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<String>();
            return uniqueKeys.ToArray();
        }

    }

}
