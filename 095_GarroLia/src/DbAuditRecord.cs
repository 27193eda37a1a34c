/*
 * Defines the data that flows through auditing: the operation and level enums, a row key that
 * identifies an audited entity, per-property before and after values, one log per changed row, and
 * the user context. That context can carry a delegate that takes over storing the logs. Each type
 * is marked for both binary and data-contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GarroLia
{
    [Serializable]
    [DataContract]
    public enum DbAuditLogOperation
    {
        [EnumMember]
        NONE,
        
        [EnumMember]
        ADD,

        [EnumMember]
        DELETE,

        [EnumMember]
        UPDATE
    };

    /// <summary>
    /// NONE saves without auditing, SIMPLE records one row without values, and DETAILED records
    /// property differences for each changed entity.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum DbAuditLogLevel
    {
        [EnumMember]
        NONE,

        [EnumMember]
        SIMPLE,

        [EnumMember]
        DETAILED
    };

    /// <summary>
    /// When set on DbAuditUser, it replaces the built-in audit save and receives each group of logs
    /// with its batch id.
    /// </summary>
    public delegate void ExternalSaveAuditLogs(List<DbAuditLog> logs, Guid batchId, DbAuditUser auditUser);

    [DataContract]
    [Serializable]
    public class DbAuditRowKey : IEquatable<DbAuditRowKey>
    {
        [DataMember]
        public string EntityName { get; set; }

        [DataMember]
        public Guid PrimaryKey { get; set; }

        public DbAuditRowKey(string entityName, Guid primaryKey)
        {
            EntityName = entityName;
            PrimaryKey = primaryKey;
        }

        /// <summary>
        /// Upper-cases the text so hashes agree with the case-insensitive Equals; 'Order' and
        /// 'ORDER' with the same key hash alike and match as dictionary keys.
        /// </summary>
        public override int GetHashCode()
        {
            return (EntityName + "\t" + PrimaryKey.ToString()).ToUpper().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Anything that is not a DbAuditRowKey becomes null and compares unequal.
            return Equals(obj as DbAuditRowKey);
        }

        public bool Equals(DbAuditRowKey obj)
        {
            return ((obj != null)
                && (string.Compare(obj.EntityName, EntityName, true) == 0)
                && (obj.PrimaryKey == PrimaryKey));
        }
    }

    [Serializable]
    [DataContract]
    public class DbAuditValue
    {
        [DataMember]
        public string PropertyName { get; set; }

        /// <summary>
        /// Both values are ToString results; null means there is no value on that side, such as the
        /// original of an inserted row.
        /// </summary>
        [DataMember]
        public string originalValue { get; set; }

        [DataMember]
        public string currentValue { get; set; }
    }

    [Serializable]
    [DataContract]
    public class DbAuditLog
    {
        [DataMember]
        public DbAuditRowKey rowKey { get; set; }

        [DataMember]
        public DbAuditLogOperation operation { get; set; }


        // Parent entity details:
        [DataMember]
        public string objectname { get; set; } // Textual description of the parent object.

        /// <summary>
        /// Null for SIMPLE-level logs, which then store an empty string.
        /// </summary>
        [DataMember]
        public List<DbAuditValue> values { get; set; }
    }

    // The external user information that is associated with any changes somehow i.e. that gets recorded in the audit logs.
    [Serializable]
    [DataContract]
    public class DbAuditUser
    {
        [DataMember]
        public string user { get; set; }// The current active user.

        [DataMember]
        public string workstation { get; set; }

        // Level: Controls how deeply the audit functionality is engaged.
        [DataMember]
        public DbAuditLogLevel level { get; set; } = DbAuditLogLevel.SIMPLE;

        [DataMember]
        public string newOwner { get; set; } // The new owner if ownership has changed.

        // Parent entity details:
        [DataMember]
        public string objectname { get; set; } // Textual description of the parent object.

        /// <summary>
        /// When null, the context's own SaveAuditLogs stores the logs.
        /// </summary>
        [DataMember]
        public ExternalSaveAuditLogs fnExternalSaveAuditLogs { get; set; }
    }
}
