/*
 * Maps the GSO model classes onto SQLite tables for Entity Framework 6. The constructor switches
 * the database initializer off, so EF neither creates nor checks the schema, and the tables must
 * already exist, as the CREATE TABLE scripts of the Prepare classes make them. OnModelCreating
 * runs the base mapping first. It then gives each entity its table name, key, column names, types,
 * lengths and required flags, and declares its indexes through HasIndex. It ends by calling
 * PrepareAuditModelBuilder for the audit table. EF writes its SQL from this mapping alone, so
 * every column name here has to match the table script exactly.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using RalriTor;
using RalriTor.Helper;
using ArgentGSO_DATA.Models;
using log4net;
using System.Data.Entity.Core.Common;

// GSO data context on SQLite.
// The table and column mapping repeats the one of the SQL CE context (178 MelvaVik): a context derived from that one
// would load its SQL CE DbConfiguration, and EF allows one DbConfiguration per application. SQLite has no rowversion type.
namespace ArgentGSO_DB_SQLITE
{
    /// <summary>
    /// EF reads this attribute when the context type is first used and takes SqliteDbConfiguration
    /// as the code-based DbConfiguration for this context.
    /// </summary>
    [DbConfigurationType(typeof(SqliteDbConfiguration))]
    public class PelvatraGSO_DataContext : ArgentGSO_DATA.ArgentGSO_DataContext
    {
        /// <summary>
        /// Hands the connection string and bLog straight to the base context. SetInitializer is
        /// keyed by context type, not by instance, so the null set here holds for every
        /// PelvatraGSO_DataContext in the process. A missing table then shows up as an error from
        /// SQLite on the first command that touches it, rather than as a table EF creates.
        /// </summary>
        public PelvatraGSO_DataContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            // To ensure ef proceed way only, not use database initializer.
            Database.SetInitializer<PelvatraGSO_DataContext>(null);
        }        
        
        /// <summary>
        /// EF6 builds the model here once and caches it per context type, so every instance shares
        /// these mappings. Each block below follows one pattern: ToTable and HasKey, the uuid with
        /// DatabaseGeneratedOption.None, the record header columns where the entity has them, its
        /// own columns, then its indexes.
        /// </summary>
        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            // Kept first so the base configuration is on the builder before the entities below are
            // configured and before the audit mapping at the end.
            base.OnModelCreating(modelBuilder);
            
            // System events, keyed by uuid. DatabaseGeneratedOption.None on the key means EF puts
            // the caller's uuid into the INSERT and reads no value back, so uuid has to be set
            // before the entity is added. The script makes UUID the primary key, so a uuid already
            // in the table fails the insert.
            modelBuilder.Entity<SystemEventTable>()
                .ToTable("VALNEVO_OMEGA_SYSTEM_EVENT")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<SystemEventTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // record_header is a nested object, not an entity. Each of its members is mapped to a
            // column of this same table, so the header is loaded and saved with the row without
            // any join. The CREATE_ and MODIFY_ groups each hold one time and three 256-character
            // texts, as the script declares them.
            modelBuilder.Entity<SystemEventTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            // The 256 here and on the other header texts matches nvarchar(256) in the scripts.
            // SQLite itself stores longer text in such a column without complaint, so the declared
            // length puts no limit on the database side.
            modelBuilder.Entity<SystemEventTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").
                HasMaxLength(256);
            modelBuilder.Entity<SystemEventTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<SystemEventTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<SystemEventTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<SystemEventTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").
                HasMaxLength(256);
            modelBuilder.Entity<SystemEventTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<SystemEventTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").
                HasMaxLength(256);
            // The limit of 32 fits an MD5 digest written as hex, 16 bytes at two digits each, and
            // matches MD5_CHECKSUM nvarchar(32) in the script.
            modelBuilder.Entity<SystemEventTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").
                HasMaxLength(32);
            modelBuilder.Entity<SystemEventTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION"); // SQLite has no rowversion type: a plain column, as the table script makes it
            
            // product and machine are required and capped at 256, as PRODUCT and MACHINE are
            // nvarchar(256) NOT NULL in the script; event_type stays optional.
            modelBuilder.Entity<SystemEventTable>().Property(c => c.product).HasColumnName("PRODUCT").HasMaxLength(256).IsRequired();
            modelBuilder.Entity<SystemEventTable>().Property(c => c.machine).HasColumnName("MACHINE").HasMaxLength(256).IsRequired();
            // event_time_utc is required and is the only column of IX_EVENT_TIME_UTC below. That
            // index is declared without IndexOptions.Unique, so many events may share one time.
            modelBuilder.Entity<SystemEventTable>().Property(c => c.event_time_utc).HasColumnName("EVENT_TIME_UTC").HasColumnType("datetime").IsRequired();
            modelBuilder.Entity<SystemEventTable>().Property(c => c.event_type).HasColumnName("EVENT_TYPE").HasMaxLength(256);
            modelBuilder.Entity<SystemEventTable>().Property(c => c.severity).HasColumnName("SEVERITY");            
            // first_event_time_utc is required, while resolution_time_utc may stay empty, matching
            // NOT NULL and NULL on the two script columns.
            modelBuilder.Entity<SystemEventTable>().Property(c => c.first_event_time_utc).HasColumnName("FIRST_EVENT_TIME_UTC").HasColumnType("datetime").IsRequired();
            modelBuilder.Entity<SystemEventTable>().Property(c => c.resolution_time_utc).HasColumnName("RESOLUTION_TIME_UTC").HasColumnType("datetime");            
            // IsMaxLength leaves DETAIL without a length limit, in line with its ntext type in the
            // script.
            modelBuilder.Entity<SystemEventTable>().Property(c => c.detail).HasColumnName("DETAIL").IsMaxLength();
            
            // Indexes
            modelBuilder.Entity<SystemEventTable>().HasIndex("IX_EVENT_TIME_UTC", e=>e.Property(x=>x.event_time_utc));
            
            // GSO entries in VALNEVO_OMEGA_GSO, with the record header and ROWVERSION like the
            // system event table but without record_lock columns.
            modelBuilder.Entity<OmegaGSOTable>()
                .ToTable("VALNEVO_OMEGA_GSO")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // The same nine header columns as the system event block, mapped again because each
            // entity needs its own Property calls.
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").
                HasMaxLength(32);
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION"); // SQLite has no rowversion type: a plain column, as the table script makes it
            
            // name is required, capped at 256 and declared unique through IX_NAME below, so a name
            // identifies one GSO row.
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
            // description, denied, read_only and read_write all use IsMaxLength, so each holds
            // text of any length rather than a 256-character value.
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.description).HasColumnName("DESCRIPTION").IsMaxLength();
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.denied).HasColumnName("DENIED").IsMaxLength();
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.read_only).HasColumnName("READ_ONLY").IsMaxLength();
            modelBuilder.Entity<OmegaGSOTable>().Property(c => c.read_write).HasColumnName("READ_WRITE").IsMaxLength();

            // Indexes
            modelBuilder.Entity<OmegaGSOTable>().HasIndex("IX_NAME",IndexOptions.Unique,e=>e.Property(x=>x.name));
            
            // User accounts in VALNEVO_OMEGA_USER. The columns below follow the
            // PrepareOmegaUserTable script one for one, so a property added here needs a column
            // added there.
            modelBuilder.Entity<OmegaUserTable>()
                .ToTable("VALNEVO_OMEGA_USER")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").
                HasMaxLength(32);
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION"); // SQLite has no rowversion type: a plain column, as the table script makes it
            // name is required and declared unique through IX_NAME, and the script's unique index
            // on NAME makes a second account with the same name fail on insert or rename.
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.original_name).HasColumnName("ORIGINAL_NAME").HasMaxLength(256);
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.group).HasColumnName("GROUP").HasMaxLength(256);
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.description).HasColumnName("DESCRIPTION").IsMaxLength();
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.demo_password).HasColumnName("DEMO_PASSWORD").HasMaxLength(256);                        
            // user_type, failure_count, locked_out, not_allowed and readonly_account are required.
            // They match int and bit NOT NULL columns that have no default in the script, so every
            // insert must carry them.
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.user_type).HasColumnName("USER_TYPE").IsRequired();
            // expiration_utc is an optional datetime, because the script leaves EXPIRATION_UTC
            // nullable.
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.expiration_utc).HasColumnName("EXPIRATION_UTC").HasColumnType("datetime");            
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.failure_count).HasColumnName("FAILURE_COUNT").IsRequired();            
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.locked_out).HasColumnName("LOCKED_OUT").IsRequired();
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.not_allowed).HasColumnName("NOT_ALLOWED").IsRequired();
            // allowed_ip_address and operator_scope are unbounded like the ntext columns behind
            // them, while roles is held to 256 characters.
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.allowed_ip_address).HasColumnName("ALLOWED_IP_ADDRESS").IsMaxLength();
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.roles).HasColumnName("ROLES").HasMaxLength(256);
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.operator_scope).HasColumnName("OPERATOR_SCOPE").IsMaxLength();
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.readonly_account).HasColumnName("READONLY_ACCOUNT").IsRequired();
            // mfa_email and mfa_secret are capped at 256, matching their nvarchar(256) NULL
            // columns in the script.
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.mfa_email).HasColumnName("MFA_EMAIL").HasMaxLength(256);            
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.mfa_secret).HasColumnName("MFA_SECRET").HasMaxLength(256);
            // keep_me_sign_in is the one flag here not marked required, matching KEEP_ME_SIGN_IN
            // bit NULL in the script.
            modelBuilder.Entity<OmegaUserTable>().Property(c => c.keep_me_sign_in).HasColumnName("KEEP_ME_SIGN_IN");

            // Indexes
            modelBuilder.Entity<OmegaUserTable>().HasIndex("IX_NAME",IndexOptions.Unique,e=>e.Property(x=>x.name));

            // Security rows have no record header or ROWVERSION: only uuid, object_guid, a folder
            // path, two access values and gso, as in the PrepareOmegaSecurityTable script.
            modelBuilder.Entity<OmegaSecurityTable>()
                .ToTable("VALNEVO_OMEGA_SECURITY")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<OmegaSecurityTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);            
            // object_guid is required and indexed by IX_OBJECT_GUID below without
            // IndexOptions.Unique, so one object_guid may have several rows.
            modelBuilder.Entity<OmegaSecurityTable>().Property(c => c.object_guid).HasColumnName("OBJECT_GUID").IsRequired();
            // folderPath maps to FOLDER_PATH, so raw SQL must use the column name rather than the
            // property name. Paths get 512 characters, twice the 256 of the other texts.
            modelBuilder.Entity<OmegaSecurityTable>().Property(c => c.folderPath).HasColumnName("FOLDER_PATH").HasMaxLength(512);
            modelBuilder.Entity<OmegaSecurityTable>().Property(c => c.group_access).HasColumnName("GROUP_ACCESS");
            modelBuilder.Entity<OmegaSecurityTable>().Property(c => c.other_access).HasColumnName("OTHER_ACCESS");
            modelBuilder.Entity<OmegaSecurityTable>().Property(c => c.gso).HasColumnName("GSO").HasMaxLength(256);

            // Indexes
            modelBuilder.Entity<OmegaSecurityTable>().HasIndex("IX_OBJECT_GUID",e=>e.Property(x=>x.object_guid));
            
            // Object locks in VALNEVO_OMEGA_LOCK, also without record header or ROWVERSION. Each
            // row records user, machine, module, process_id, thread_id and lock_time_utc against
            // an object_guid.
            modelBuilder.Entity<OmegaLockTable>()
                .ToTable("VALNEVO_OMEGA_LOCK")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<OmegaLockTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);            
            // object_guid is required and indexed without uniqueness, so the mapping itself allows
            // more than one lock row per object.
            modelBuilder.Entity<OmegaLockTable>().Property(c => c.object_guid).HasColumnName("OBJECT_GUID").IsRequired();
            modelBuilder.Entity<OmegaLockTable>().Property(c => c.user).HasColumnName("USER").HasMaxLength(256);
            modelBuilder.Entity<OmegaLockTable>().Property(c => c.machine).HasColumnName("MACHINE").HasMaxLength(256);
            modelBuilder.Entity<OmegaLockTable>().Property(c => c.module).HasColumnName("MODULE").HasMaxLength(256);
            modelBuilder.Entity<OmegaLockTable>().Property(c => c.process_id).HasColumnName("PROCESS_ID");
            modelBuilder.Entity<OmegaLockTable>().Property(c => c.thread_id).HasColumnName("THREAD_ID");
            modelBuilder.Entity<OmegaLockTable>().Property(c => c.lock_time_utc).HasColumnName("LOCK_TIME_UTC").HasColumnType("datetime");
            // Indexes
            modelBuilder.Entity<OmegaLockTable>().HasIndex("IX_OBJECT_GUID",e=>e.Property(x=>x.object_guid));            

            // Start - OmegaLocationTable
            {
            // Location records. The braces around this section and the preferred-engine section
            // only group them and declare no variables. Besides the record header, a location also
            // maps its record_lock object.
            modelBuilder.Entity<OmegaLocationTable>()
                .ToTable("VALNEVO_OMEGA_LOCATION")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").
                HasMaxLength(32);
                        
            // record_lock is a nested object like record_header. Its ten members, status through
            // lock_time_utc, become LOCK_-prefixed columns of the location row, so the lock state
            // is saved and loaded together with the location.
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_lock.status).HasColumnName("LOCK_STATUS");
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_lock.component).HasColumnName("LOCK_COMPONENT");
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_lock.user_type).HasColumnName("LOCK_USER_TYPE");
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_lock.user).HasColumnName("LOCK_USER").HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_lock.domain).HasColumnName("LOCK_DOMAIN").HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_lock.machine).HasColumnName("LOCK_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_lock.module).HasColumnName("LOCK_MODULE").HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_lock.process_id).HasColumnName("LOCK_PROCESS_ID");
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_lock.thread_id).HasColumnName("LOCK_THREAD_ID");
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.record_lock.lock_time_utc).HasColumnName("LOCK_TIME_UTC").HasColumnType("datetime");            
            
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION"); // SQLite has no rowversion type: a plain column, as the table script makes it
            // name is required, capped at 256 and declared unique through IX_NAME below.
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
            // longitude, latitude, valid_geo and bundled are required, so EF maps them as
            // non-nullable. The address and contact fields below are optional and capped at 256.
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.longitude).HasColumnName("LONGITUDE").IsRequired();
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.latitude).HasColumnName("LATITUDE").IsRequired();
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.valid_geo).HasColumnName("VALID_GEO").IsRequired();
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.address_1).HasColumnName("ADDRESS_1").HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.address_2).HasColumnName("ADDRESS_2").HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.city).HasColumnName("CITY").HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.county).HasColumnName("COUNTY").HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.region).HasColumnName("REGION").HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.country).HasColumnName("COUNTRY").HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.TZ).HasColumnName("TZ").HasMaxLength(256);
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.contact).HasColumnName("CONTACT").HasMaxLength(256);
            // group_access and other_access carry no IsRequired, like the same pair on
            // OmegaSecurityTable and OmegaContactTable.
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.group_access).HasColumnName("GROUP_ACCESS");
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.other_access).HasColumnName("OTHER_ACCESS");
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.bundled).HasColumnName("BUNDLED").IsRequired();            
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.description).HasColumnName("DESCRIPTION").IsMaxLength();
            // FOLDER_PATH gets 512 characters here as on the security table.
            modelBuilder.Entity<OmegaLocationTable>().Property(c => c.folderPath).HasColumnName("FOLDER_PATH").HasMaxLength(512);
            // Indexes
            modelBuilder.Entity<OmegaLocationTable>().HasIndex("IX_NAME",IndexOptions.Unique,e=>e.Property(x=>x.name));

            // Preferred engines of a location live in their own table, one row per engine name
            // with a required rank, linked to the location by mother_uuid.
            modelBuilder.Entity<OmegaLocationPreferEngineTable>()
                .ToTable("VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<OmegaLocationPreferEngineTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaLocationPreferEngineTable>().Property(c => c.mother_uuid).HasColumnName("MOTHER_UUID");            
            modelBuilder.Entity<OmegaLocationPreferEngineTable>().Property(c => c.engine).HasColumnName("ENGINE").HasMaxLength(256);            
            modelBuilder.Entity<OmegaLocationPreferEngineTable>().Property(c => c.rank).HasColumnName("RANK").IsRequired();
            // A preferred-engine row must have a parent location. mother_uuid is the foreign key,
            // and the location reaches its rows through omegalocationpreferengines. Because the
            // foreign key is named here, EF uses MOTHER_UUID and adds no key column of its own.
            modelBuilder.Entity<OmegaLocationPreferEngineTable>().HasRequired(s => s.parent).WithMany(s => s.omegalocationpreferengines).HasForeignKey(s=>s.mother_uuid);
            }
            // End - OmegaLocationTable

            // Start - OmegaContactTable
            {
            // Contacts, shaped like locations: record header, the ten LOCK_ columns from
            // record_lock, ROWVERSION, a unique name, folder path, access values and bundled.
            modelBuilder.Entity<OmegaContactTable>()
                .ToTable("VALNEVO_OMEGA_CONTACT")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").
                HasMaxLength(32);
                                    
            // The LOCK_ column names are the same as on the location table but live in
            // VALNEVO_OMEGA_CONTACT, so each table keeps its own lock state.
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_lock.status).HasColumnName("LOCK_STATUS");
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_lock.component).HasColumnName("LOCK_COMPONENT");
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_lock.user_type).HasColumnName("LOCK_USER_TYPE");
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_lock.user).HasColumnName("LOCK_USER").HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_lock.domain).HasColumnName("LOCK_DOMAIN").HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_lock.machine).HasColumnName("LOCK_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_lock.module).HasColumnName("LOCK_MODULE").HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_lock.process_id).HasColumnName("LOCK_PROCESS_ID");
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_lock.thread_id).HasColumnName("LOCK_THREAD_ID");
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.record_lock.lock_time_utc).HasColumnName("LOCK_TIME_UTC").HasColumnType("datetime");
            
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION"); // SQLite has no rowversion type: a plain column, as the table script makes it
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
            // Several properties here are PascalCase and do not share their column names.
            // ContactEmail maps to EMAIL and ContactPhone to PHONE, so a raw query for a contact's
            // e-mail must read EMAIL.
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.PointOfContact).HasColumnName("POINT_OF_CONTACT").HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.SecurityOfficer).HasColumnName("SECURITY_OFFICER").HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.SystemOwner).HasColumnName("SYSTEM_OWNER").HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.ContactEmail).HasColumnName("EMAIL").HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.ContactPhone).HasColumnName("PHONE").HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.RDP).HasColumnName("RDP").HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.SupportUrl).HasColumnName("SUPPORT_URL").HasMaxLength(256);
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.group_access).HasColumnName("GROUP_ACCESS");
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.other_access).HasColumnName("OTHER_ACCESS");
            // bundled is required here as on locations, while the two access values stay optional.
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.bundled).HasColumnName("BUNDLED").IsRequired();            
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.description).HasColumnName("DESCRIPTION").IsMaxLength();
            modelBuilder.Entity<OmegaContactTable>().Property(c => c.folderPath).HasColumnName("FOLDER_PATH").HasMaxLength(512);
            // Indexes
            modelBuilder.Entity<OmegaContactTable>().HasIndex("IX_NAME",IndexOptions.Unique,e=>e.Property(x=>x.name));
            }
            // End - OmegaContactTable

            modelBuilder.Entity<ClusterLockTable>()
                .ToTable("VALNEVO_OMEGA_CLUSTER")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<ClusterLockTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);            
            // Cluster locks in VALNEVO_OMEGA_CLUSTER, without record header or ROWVERSION. product
            // and lock_name are required and together form the index below, which is named IX_NAME
            // but covers both. For example, with product A, lock names x and y can each have a
            // row, but a second (A, x) breaks the declared uniqueness.
            modelBuilder.Entity<ClusterLockTable>().Property(c => c.product).HasColumnName("PRODUCT").HasMaxLength(256).IsRequired();
            modelBuilder.Entity<ClusterLockTable>().Property(c => c.lock_name).HasColumnName("LOCK_NAME").HasMaxLength(256).IsRequired();
            // lock_owner is unbounded text and lock_utc an optional datetime.
            modelBuilder.Entity<ClusterLockTable>().Property(c => c.lock_owner).HasColumnName("LOCK_OWNER").IsMaxLength();
            modelBuilder.Entity<ClusterLockTable>().Property(c => c.lock_utc).HasColumnName("LOCK_UTC").HasColumnType("datetime");
            // Indexes
            modelBuilder.Entity<ClusterLockTable>().HasIndex("IX_NAME",IndexOptions.Unique,e=>e.Property(x=>x.product),e=>e.Property(x=>x.lock_name));

            // Last-run records in VALNEVO_OMEGA_LAST_RUN, also without record header or
            // ROWVERSION.
            modelBuilder.Entity<OmegaLastRunTable>()
                .ToTable("VALNEVO_OMEGA_LAST_RUN")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<OmegaLastRunTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);            
            // name and task are required and declared unique as a pair by the index below, so a
            // name may have one row per task. last_runtime_utc is required as well.
            modelBuilder.Entity<OmegaLastRunTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
            modelBuilder.Entity<OmegaLastRunTable>().Property(c => c.task).HasColumnName("TASK").HasMaxLength(256).IsRequired();
            // engine and user are unbounded text, while assign_to is capped at 256.
            modelBuilder.Entity<OmegaLastRunTable>().Property(c => c.engine).HasColumnName("ENGINE").IsMaxLength();
            modelBuilder.Entity<OmegaLastRunTable>().Property(c => c.user).HasColumnName("USER").IsMaxLength();
            modelBuilder.Entity<OmegaLastRunTable>().Property(c => c.last_runtime_utc).HasColumnName("LAST_RUNTIME_UTC").HasColumnType("datetime").IsRequired();
            modelBuilder.Entity<OmegaLastRunTable>().Property(c => c.assign_to).HasColumnName("ASSIGN_TO").HasMaxLength(256);
            // Indexes
            modelBuilder.Entity<OmegaLastRunTable>().HasIndex("IX_NAME",IndexOptions.Unique,e=>e.Property(x=>x.name),e=>e.Property(x=>x.task));

            // User events in VALNEVO_OMEGA_USER_EVENT, with no record header or ROWVERSION. The
            // mapped columns match the PrepareUserEventTable script.
            modelBuilder.Entity<UserEventTable>()
                .ToTable("VALNEVO_OMEGA_USER_EVENT")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<UserEventTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            
            // Every column but event_time_utc is optional, as in the script, where all columns
            // except UUID and EVENT_TIME_UTC allow NULL.
            modelBuilder.Entity<UserEventTable>().Property(c => c.product).HasColumnName("PRODUCT").HasMaxLength(256);
            modelBuilder.Entity<UserEventTable>().Property(c => c.user).HasColumnName("USER").HasMaxLength(256);
            modelBuilder.Entity<UserEventTable>().Property(c => c.workstation).HasColumnName("WORKSTATION").HasMaxLength(256);
            modelBuilder.Entity<UserEventTable>().Property(c => c.severity).HasColumnName("SEVERITY");            
            modelBuilder.Entity<UserEventTable>().Property(c => c.source).HasColumnName("SOURCE").HasMaxLength(256);            
            modelBuilder.Entity<UserEventTable>().Property(c => c.entity).HasColumnName("ENTITY").HasMaxLength(256);
            // event_time_utc is required and is indexed without uniqueness by IX_EVENT_TIME_UTC
            // below, like the system event time.
            modelBuilder.Entity<UserEventTable>().Property(c => c.event_time_utc).HasColumnName("EVENT_TIME_UTC").HasColumnType("datetime").IsRequired();
            modelBuilder.Entity<UserEventTable>().Property(c => c.message).HasColumnName("MESSAGE").IsMaxLength();
            
            // Indexes
            modelBuilder.Entity<UserEventTable>().HasIndex("IX_EVENT_TIME_UTC", e=>e.Property(x=>x.event_time_utc));

            // Tags in VALNEVO_OMEGA_TAG, with the full record header and ROWVERSION. The column
            // list follows the PrepareOmegaTagTable script.
            modelBuilder.Entity<OmegaTagTable>()
                .ToTable("VALNEVO_OMEGA_TAG")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").
                HasMaxLength(32);
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION"); // SQLite has no rowversion type: a plain column, as the table script makes it
            
            // name is required and unique through IX_NAME. The three used_in flags are required
            // too, matching their bit NOT NULL columns.
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.used_in_node).HasColumnName("USED_IN_NODE").IsRequired();
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.used_in_port).HasColumnName("USED_IN_PORT").IsRequired();
            modelBuilder.Entity<OmegaTagTable>().Property(c => c.used_in_rule).HasColumnName("USED_IN_RULE").IsRequired();

            // Indexes
            modelBuilder.Entity<OmegaTagTable>().HasIndex("IX_NAME",IndexOptions.Unique,e=>e.Property(x=>x.name));


            // Configuration entries in DRAREVEL_CONFIGURATION, the one table here without the
            // VALNEVO_OMEGA_ prefix, with record header and ROWVERSION.
            modelBuilder.Entity<CommonConfigTable>()
                .ToTable("DRAREVEL_CONFIGURATION")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // The header mapping is written out in eight blocks: system event, GSO, user,
            // location, contact, tag, configuration and engine. A change to the header shape has
            // to be repeated in each of them.
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").
                HasMaxLength(256);
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").
                HasMaxLength(256);
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").
                HasMaxLength(32);
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION"); // SQLite has no rowversion type: a plain column, as the table script makes it
            
            // key_name is required, capped at 256 and declared unique by IX_NAME below, so each
            // key has one row. key_value is unbounded and key_type optional.
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.key_name).HasColumnName("KEY_NAME").HasMaxLength(256).IsRequired();
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.key_value).HasColumnName("KEY_VALUE").IsMaxLength();
            modelBuilder.Entity<CommonConfigTable>().Property(c => c.key_type).HasColumnName("KEY_TYPE");

            // Indexes
            modelBuilder.Entity<CommonConfigTable>().HasIndex("IX_NAME",IndexOptions.Unique,e=>e.Property(x=>x.key_name));

            // Engines. The entity type is OmegaMotorTable, but the table is VALNEVO_OMEGA_ENGINE,
            // the name PrepareOmegaMotorTable's script creates. The columns below match that
            // script one for one.
            modelBuilder.Entity<OmegaMotorTable>()
                .ToTable("VALNEVO_OMEGA_ENGINE")
                .HasKey(c => c.uuid);
            //EF: The properties on derived types need to be explicitly mapped. 
            //Consider using the 'Property' methods or the 'ComplexType' method.        
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.uuid).HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").
                HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").
                HasMaxLength(32);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION"); // SQLite has no rowversion type: a plain column, as the table script makes it
            
            // name is required and declared unique through IX_NAME, backed by the unique index on
            // NAME in the script. active and running are required bits.
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.active).HasColumnName("ACTIVE").IsRequired();
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.running).HasColumnName("RUNNING").IsRequired();
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.description).HasColumnName("DESCRIPTION").IsMaxLength();
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.cluster).HasColumnName("CLUSTER").HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.location).HasColumnName("LOCATION").HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.account).HasColumnName("ACCOUNT").HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.ip_address).HasColumnName("IP_ADDRESS").HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.fqdn).HasColumnName("FQDN").HasMaxLength(256);
            // heartbeat and stoptime are optional datetimes, matching HEARTBEAT and STOPTIME NULL
            // in the script.
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.heartbeat).HasColumnName("HEARTBEAT").HasColumnType("datetime");
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.stoptime).HasColumnName("STOPTIME").HasColumnType("datetime");
            // weight, port and status here, and use_dst and dr_backup_engine below, are required.
            // Like the other NOT NULL columns in the script they have no default, so each insert
            // must carry them.
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.weight).HasColumnName("WEIGHT").IsRequired();
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.port).HasColumnName("PORT").IsRequired();
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.status).HasColumnName("STATUS").IsRequired();
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.TZ).HasColumnName("TZ").HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.use_dst).HasColumnName("USE_DST").IsRequired();
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.dr_backup_engine).HasColumnName("DR_BACKUP_ENGINE").IsRequired();
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.display_version).HasColumnName("DISPLAY_VERSION").HasMaxLength(256);            
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.version).HasColumnName("VERSION").HasMaxLength(256);            
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.NETBIOS).HasColumnName("NETBIOS").HasMaxLength(256);
            // Paths get 512 characters and shares 256, the same split for the home, aam and aof
            // pairs.
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.home_path).HasColumnName("HOME_PATH").HasMaxLength(512);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.share).HasColumnName("SHARE").HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.aam_home_path).HasColumnName("AAM_HOME_PATH").HasMaxLength(512);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.aam_share).HasColumnName("AAM_SHARE").HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.aof_home_path).HasColumnName("AOF_HOME_PATH").HasMaxLength(512);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.aof_share).HasColumnName("AOF_SHARE").HasMaxLength(256);
            
            // os and cpu are capped at 256, core and memory are optional ints, and tz_bias is a
            // required int, all as the script declares them.
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.os).HasColumnName("OS").HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.cpu).HasColumnName("CPU").HasMaxLength(256);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.core).HasColumnName("CORE");
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.memory).HasColumnName("MEMORY");
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.tz_bias).HasColumnName("TZ_BIAS").IsRequired();
            
            // Three groups of four columns follow, for crt, key and pass: a 512-character path, an
            // optional size, an optional datetime and a checksum of up to 64 characters. All
            // twelve columns are nullable in the script.
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.crt_path).HasColumnName("CRT_PATH").HasMaxLength(512);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.crt_size).HasColumnName("CRT_SIZE");
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.crt_utc).HasColumnName("CRT_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.crt_checksum).HasColumnName("CRT_CHECKSUM").HasMaxLength(64);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.key_path).HasColumnName("KEY_PATH").HasMaxLength(512);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.key_size).HasColumnName("KEY_SIZE");
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.key_utc).HasColumnName("KEY_UTC").HasColumnType("datetime");
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.key_checksum).HasColumnName("KEY_CHECKSUM").HasMaxLength(64);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.pass_path).HasColumnName("PASS_PATH").HasMaxLength(512);
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.pass_size).HasColumnName("PASS_SIZE");
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.pass_utc).HasColumnName("PASS_UTC").HasColumnType("datetime");
            // pass_checksum is the last engine column. After the engine index,
            // PrepareAuditModelBuilder maps the audit table VALNEVO_OMEGA_AUDIT as the final step
            // of the model.
            modelBuilder.Entity<OmegaMotorTable>().Property(c => c.pass_checksum).HasColumnName("PASS_CHECKSUM").HasMaxLength(64);
            

            // Indexes
            modelBuilder.Entity<OmegaMotorTable>().HasIndex("IX_NAME",IndexOptions.Unique,e=>e.Property(x=>x.name));

            // AUDIT Table
            PrepareAuditModelBuilder(modelBuilder,"VALNEVO_OMEGA_AUDIT",false);

        }        
    }
}
