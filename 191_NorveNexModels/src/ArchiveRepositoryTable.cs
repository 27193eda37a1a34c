/*
 * Describes one archive repository record: its name, access settings, folder path, database
 * connection fields, sharding and retention numbers, and a header and lock object. Each string
 * property carries length attributes for each data source. calculateCheckSum starts with an empty
 * child list and passes it through the virtual calculateCheckSumHelper to
 * Utilities.calculateCheckSum, so a subclass can change the checksum by overriding only the
 * helper. The other methods return fixed answers: no big-integer id, standard header and lock both
 * supported, and "name" as the only unique key.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorveNex.Models
{
    /// <summary>
    /// Implements COPIA_Object. Every attributed string property below has exactly four
    /// ConditionalLength attributes, one each for Sqlite, SqlServer, MySql and Postgresql.
    /// </summary>
    public class ArchiveRepositoryTable : COPIA_Object 
    {
        public Guid uuid { get; set; }

        [ConditionalLength(TargetDataSource.Sqlite, 400)]
        [ConditionalLength(TargetDataSource.SqlServer, 400)]
        [ConditionalLength(TargetDataSource.MySql, 400)]
        [ConditionalLength(TargetDataSource.Postgresql, 400)]
        public String name { get; set; }


        public Nullable<int> group_access { get; set; }


        public Nullable<int> other_access { get; set; }

        public bool bundled { get; set; }


        [ConditionalLength(TargetDataSource.Sqlite, 1024)]
        [ConditionalLength(TargetDataSource.SqlServer, 1024)]
        [ConditionalLength(TargetDataSource.MySql, 1024)]
        [ConditionalLength(TargetDataSource.Postgresql, 1024)]
        public String description { get; set; }

        [ConditionalLength(TargetDataSource.Sqlite, 2048)]
        [ConditionalLength(TargetDataSource.SqlServer, 2048)]
        [ConditionalLength(TargetDataSource.MySql, 2048)]
        [ConditionalLength(TargetDataSource.Postgresql, 2048)]
        public String folderPath { get; set; }


        /// <summary>
        /// sql_server, sql_database, sql_logon_user and sql_table_prefix give 255 for Sqlite but
        /// 128 for the other three sources. Changing one source's value leaves the others as they
        /// are.
        /// </summary>
        [ConditionalLength(TargetDataSource.Sqlite, 255)]
        [ConditionalLength(TargetDataSource.SqlServer, 128)]
        [ConditionalLength(TargetDataSource.MySql, 128)]
        [ConditionalLength(TargetDataSource.Postgresql, 128)]
        public String sql_server { get; set; }


        [ConditionalLength(TargetDataSource.Sqlite, 255)]
        [ConditionalLength(TargetDataSource.SqlServer, 128)]
        [ConditionalLength(TargetDataSource.MySql, 128)]
        [ConditionalLength(TargetDataSource.Postgresql, 128)]
        public String sql_database { get; set; }


        [ConditionalLength(TargetDataSource.Sqlite, 255)]
        [ConditionalLength(TargetDataSource.SqlServer, 128)]
        [ConditionalLength(TargetDataSource.MySql, 128)]
        [ConditionalLength(TargetDataSource.Postgresql, 128)]
        public String sql_logon_user { get; set; }

        [ConditionalLength(TargetDataSource.Sqlite, 4096)]
        [ConditionalLength(TargetDataSource.SqlServer, 4096)]
        [ConditionalLength(TargetDataSource.MySql, 4096)]
        [ConditionalLength(TargetDataSource.Postgresql, 4096)]
        public String sql_logon_password { get; set; }

        public bool TrustServerCertificate { get; set; }

        public bool Encrypt { get; set; }


        /// <summary>
        /// Unlike the other sql_ string fields, sql_schema uses 128 for Sqlite as well.
        /// </summary>
        [ConditionalLength(TargetDataSource.Sqlite, 128)]
        [ConditionalLength(TargetDataSource.SqlServer, 128)]
        [ConditionalLength(TargetDataSource.MySql, 128)]
        [ConditionalLength(TargetDataSource.Postgresql, 128)]
        public String sql_schema { get; set; }


        [ConditionalLength(TargetDataSource.Sqlite, 255)]
        [ConditionalLength(TargetDataSource.SqlServer, 128)]
        [ConditionalLength(TargetDataSource.MySql, 128)]
        [ConditionalLength(TargetDataSource.Postgresql, 128)]
        public String sql_table_prefix { get; set; }
        public int sharding { get; set; }
        public int sharding_unit { get; set; }
        public int retain_days { get; set; }

        [ConditionalLength(TargetDataSource.Sqlite, 1024)]
        [ConditionalLength(TargetDataSource.SqlServer, 1024)]
        [ConditionalLength(TargetDataSource.MySql, 1024)]
        [ConditionalLength(TargetDataSource.Postgresql, 1024)]
        public String long_term_archive { get; set; }

        public int lta_retain_days { get; set; }

        public DateTime? last_used_utc { get; set; }

        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Starts as a new STHeader, so a freshly built record already has a header object to fill.
        /// StandardHeaderSupported returns true for this class.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();

        /// <summary>
        /// Likewise starts as a new STLock, matching LockSupported returning true.
        /// </summary>
        public STLock record_lock { get; set; } = new STLock();

        /// <summary>
        /// The list is empty because this class has no child collections to contribute checksums.
        /// It is still created, so the helper never receives null.
        /// </summary>
        public string calculateCheckSum()
        {
            List<string> emptyChildCheckSums = new List<string>();
            return calculateCheckSumHelper(emptyChildCheckSums);
        }

        /// <summary>
        /// Protected and virtual, so a derived class can change what goes into the checksum while
        /// callers keep using calculateCheckSum.
        /// </summary>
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
            return true;
        }

        public bool LockSupported()
        {
            return true;
        }

        /// <summary>
        /// The single entry is the property name exactly as spelled on this class, so renaming the
        /// name property would leave this string pointing at nothing.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            return new List<String>() { "name" }.ToArray();
        }

    }
}
