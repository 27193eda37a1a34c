/*
 * Defines the entity record model and its child rows, and computes a checksum over the whole tree.
 * EntityTable owns six child collections and five single child records. Every child holds a parent
 * back-reference, and the collection rows also carry mother_uuid. EntityTable.calculateCheckSum
 * gathers one checksum string per child in a fixed section order and hands the list to the virtual
 * calculateCheckSumHelper. WindowServerTable and UnixServerTable override that helper to make the
 * call with their own type. EntitySQLTable and EntityOracleTable repeat the same pattern one level
 * down for their other-instance rows.
 */
using System;

using System.Collections.Generic;

using System.Linq;



using System.Linq;

using RalriTor;

using RalriTor.Helper;



namespace QuaroVia.Models

{
  /// <summary>
  /// Top-level entity record. The object itself is passed to Utilities.calculateCheckSum together
  /// with the checksums of every child reached through its navigation properties. Derived server
  /// types add fields and change only the final helper call.
  /// </summary>
  public class EntityTable : COPIA_Object

  {

    public Guid	uuid	{ get; set; }

    public string	name	{ get; set; }

    public string	entity_type	{ get; set; }

    public string	entity_subtype	{ get; set; }

    public bool ping_blocked { get; set; }

    public int monitor_level { get; set; }

    public bool ignore_flag { get; set; }

    public bool critical_flag { get; set; }

    public int sysinfo_cache_minutes { get; set; }

    public string	alias	{ get; set; }

    public string	domain	{ get; set; }

    public string	alternative_ipaddress	{ get; set; }

    public string	FQDN	{ get; set; }

    public string	serial_number	{ get; set; }

    public string	category	{ get; set; }

    public string	subcategory	{ get; set; }

    /// <summary>
    /// Nullable flags like this one keep a third, unset state that is distinct from false, so code
    /// reading them must handle null.
    /// </summary>
    public bool? bWS	{ get; set; }

    public string	Logon	{ get; set; }

    public string	Password	{ get; set; }

    public string	Auth	{ get; set; }

    public int Impersonation { get; set; }

    public bool? bDomainController	{ get; set; }

    public string	OS	{ get; set; }

    public string	service_pack	{ get; set; }

    public string	version	{ get; set; }

    public bool? b64Bit	{ get; set; }

    public string	cpu	{ get; set; }

    /// <summary>
    /// processor, core and memory are nullable, so a missing value stays null rather than becoming
    /// 0.
    /// </summary>
    public int? processor	{ get; set; }

    public int? core	{ get; set; }

    public int? memory	{ get; set; }

    /// <summary>
    /// Null when no time is recorded. The Utc suffix is the only hint of the time zone, and nothing
    /// in this model converts it.
    /// </summary>
    public DateTime? HardwareUtc	{ get; set; }

    public string	cluster	{ get; set; }

    public string	default_alert	{ get; set; }

    public string	default_email	{ get; set; }

    public string	default_sms	{ get; set; }

    public string	default_alert_executor	{ get; set; }

    public string	network_group	{ get; set; }

    /// <summary>
    /// The ten group slots are independent string properties, not a collection. Each is a separate
    /// field, and adding an eleventh means adding a property.
    /// </summary>
    public string	group_1	{ get; set; }

    public string	group_2	{ get; set; }

    public string	group_3	{ get; set; }

    public string	group_4	{ get; set; }

    public string	group_5	{ get; set; }

    public string	group_6	{ get; set; }

    public string	group_7	{ get; set; }

    public string	group_8	{ get; set; }

    public string	group_9	{ get; set; }

    public string	group_10	{ get; set; }

    public string	datastore	{ get; set; }

    public string	archive_repository	{ get; set; }

    /// <summary>
    /// tier and level are non-nullable ints, so an unset value reads as 0, unlike the nullable
    /// processor, core and memory.
    /// </summary>
    public int	tier	{ get; set; }

    public string	tag_1	{ get; set; }

    public string	tag_2	{ get; set; }

    public string	tag_3	{ get; set; }

    public int	level	{ get; set; }

    public string	location	{ get; set; }

    public string	contact	{ get; set; }

    public string	TZ	{ get; set; }

    public bool bNoDST { get; set; }

    public int TZ_QUERY_METHOD { get; set; }

    public string	AssociateEntity	{ get; set; }

    public int HostingEnv { get; set; }

    public string	internal_name	{ get; set; }

    public string	VMObjectId	{ get; set; }

    public string	Hosting	{ get; set; }

    /// <summary>
    /// Timeout and Retry are plain ints with no range check here, so 0 or a negative value is
    /// stored as given.
    /// </summary>
    public int Timeout { get; set; }

    public int Retry { get; set; }

    public int	FN1	{ get; set; }

    public int	FN2	{ get; set; }

    public int	FN3	{ get; set; }

    public string	FS1	{ get; set; }

    public string	FS2	{ get; set; }

    public string	FS3	{ get; set; }

    public string	OwnerAccounts	{ get; set; }

    public int SuspensionMode { get; set; }

    /// <summary>
    /// Both suspension bounds are nullable, so either one can be left null independently of the
    /// other.
    /// </summary>
    public DateTime? SuspendedStartUtc	{ get; set; }

    public DateTime? SuspendedUntilUtc	{ get; set; }

    public bool SuspensionCollectData { get; set; }

    public bool MaintenanceUseLocalTZ { get; set; }

    public bool MaintenaceCollectData { get; set; }

    /// <summary>
    /// Maintenance windows come in ten sets: this unsuffixed one plus _1 to _9, each with a start,
    /// end and calendar string. They are kept as text, and nothing in this model parses or
    /// validates them.
    /// </summary>
    public string	MaintenanceStart	{ get; set; }

    public string	MaintenanceEnd	{ get; set; }

    public string	MaintenanceCalendar	{ get; set; }

    public string	MaintenanceStart_1	{ get; set; }

    public string	MaintenanceEnd_1	{ get; set; }

    public string	MaintenanceCalendar_1	{ get; set; }

    public string	MaintenanceStart_2	{ get; set; }

    public string	MaintenanceEnd_2	{ get; set; }

    public string	MaintenanceCalendar_2	{ get; set; }

    public string	MaintenanceStart_3	{ get; set; }

    public string	MaintenanceEnd_3	{ get; set; }

    public string	MaintenanceCalendar_3	{ get; set; }

    public string	MaintenanceStart_4	{ get; set; }

    public string	MaintenanceEnd_4	{ get; set; }

    public string	MaintenanceCalendar_4	{ get; set; }

    public string	MaintenanceStart_5	{ get; set; }

    public string	MaintenanceEnd_5	{ get; set; }

    public string	MaintenanceCalendar_5	{ get; set; }

    public string	MaintenanceStart_6	{ get; set; }

    public string	MaintenanceEnd_6	{ get; set; }

    public string	MaintenanceCalendar_6	{ get; set; }

    public string	MaintenanceStart_7	{ get; set; }

    public string	MaintenanceEnd_7	{ get; set; }

    public string	MaintenanceCalendar_7	{ get; set; }

    public string	MaintenanceStart_8	{ get; set; }

    public string	MaintenanceEnd_8	{ get; set; }

    public string	MaintenanceCalendar_8	{ get; set; }

    public string	MaintenanceStart_9	{ get; set; }

    public string	MaintenanceEnd_9	{ get; set; }

    public string	MaintenanceCalendar_9	{ get; set; }

    public string description { get; set; }



    public string folderPath { get; set; }



    public byte[] RowVersion { get; set; }



    /// <summary>
    /// Child collections are virtual so Entity Framework can substitute lazy-loading proxies. A
    /// null collection and an empty one add the same thing to calculateCheckSum: nothing.
    /// </summary>
    public virtual ICollection<EntityLicensedProductTable> entitylicensedproducts { get; set; }

    public virtual ICollection<EntityExtendedPropertyTable> entityextendedpropertys { get; set; }

    public virtual ICollection<EntityRoleTable> entityroles { get; set; }

    public virtual ICollection<EntityApplicationTable> entityapplications { get; set; }

    public virtual ICollection<EntityDependencyTable> entitydependencys { get; set; }

    public virtual ICollection<EntityPreferredEngineTable> entitypreferredengines { get; set; }



    /// <summary>
    /// Single optional child records. When one is null it is simply left out of the checksum list.
    /// </summary>
    public virtual EntityAzureTable entityazure { get; set; }

    public virtual EntitySnmpTable entitysnmp { get; set; }

    public virtual EntitySQLTable entitysql { get; set; }

    public virtual EntityExchangeTable entityexchange { get; set; }

    public virtual EntityOracleTable entityoracle { get; set; }



    /// <summary>
    /// Builds the child checksum list in a fixed order: licensed products, extended properties,
    /// roles, applications, dependencies and preferred engines, then Azure, SNMP, SQL, Exchange and
    /// Oracle. It then passes the list to calculateCheckSumHelper. Within a collection the order is
    /// whatever its enumeration yields. Example: two roles and one SQL child with one other
    /// instance give a three-element list. It holds the two role sums, then the SQL sum, which
    /// already folds in the instance's sum.
    /// </summary>
    public string calculateCheckSum()
    {

      List<string> childCheckSums = new List<string>();

      // Each collection and single child is null-checked, so an unset one is skipped rather than
      // throwing a NullReferenceException.
      if (entitylicensedproducts != null)

      {

        foreach(EntityLicensedProductTable entitylicensedproducts_Item in entitylicensedproducts)
        {

          childCheckSums.Add(entitylicensedproducts_Item.calculateCheckSum());

        }

      }

      if (entityextendedpropertys != null)

      {

        foreach(EntityExtendedPropertyTable entityextendedpropertys_Item in entityextendedpropertys)
        {

          childCheckSums.Add(entityextendedpropertys_Item.calculateCheckSum());

        }

      }

      if (entityroles != null)

      {

        foreach(EntityRoleTable entityroles_Item in entityroles)
        {

          childCheckSums.Add(entityroles_Item.calculateCheckSum());

        }

      }

      if (entityapplications != null)

      {

        foreach(EntityApplicationTable entityapplications_Item in entityapplications)
        {

          childCheckSums.Add(entityapplications_Item.calculateCheckSum());

        }

      }

      if (entitydependencys != null)

      {

        foreach(EntityDependencyTable entitydependencys_Item in entitydependencys)
        {

          childCheckSums.Add(entitydependencys_Item.calculateCheckSum());

        }

      }

      if (entitypreferredengines != null)

      {

        foreach(EntityPreferredEngineTable entitypreferredengines_Item in entitypreferredengines)
        {

          childCheckSums.Add(entitypreferredengines_Item.calculateCheckSum());

        }

      }

      // Azure, SNMP and Exchange children are hashed through Utilities.calculateCheckSum directly.
      // Their own calculateCheckSum methods make the same call with the same type, so the result
      // matches.
      if (entityazure != null)

      {

        childCheckSums.Add(Utilities.calculateCheckSum(entityazure));

      }

      if (entitysnmp != null)

      {

        childCheckSums.Add(Utilities.calculateCheckSum(entitysnmp));

      }

      if (entitysql != null)

      {

        // SQL and Oracle go through their own calculateCheckSum, since those methods first collect
        // the sums of their other-instance rows and pass them along.
        childCheckSums.Add(entitysql.calculateCheckSum());

      }

      if (entityexchange != null)

      {

        childCheckSums.Add(Utilities.calculateCheckSum(entityexchange));

      }

      if (entityoracle != null)

      {

        childCheckSums.Add(entityoracle.calculateCheckSum());

      }

      // Dispatches through the virtual helper, so a derived type's override decides the final call
      // while reusing the same child list.
      return calculateCheckSumHelper(childCheckSums);

    }



    // Method calculateCheckSum can call this virtual method to calculate the hash CheckSum. This way, derived object types don't have to override calculateCheckSum, but only this method.

    protected virtual string calculateCheckSumHelper(List<string> childCheckSums)
    {

      // Here this has static type EntityTable, so compile-time resolution of
      // Utilities.calculateCheckSum uses EntityTable even for a derived instance. The overrides in
      // WindowServerTable and UnixServerTable make the same call with this typed as the derived
      // class.
      return Utilities.calculateCheckSum(this, childCheckSums);

    }



    /// <summary>
    /// Fixed answers that ignore field values: false here, and true from StandardHeaderSupported
    /// and LockSupported.
    /// </summary>
    public bool UseBigIntId()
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
    /// Header and lock start as fresh instances per object, so they are non-null unless a caller
    /// assigns null.
    /// </summary>
    public STHeader record_header { get; set; } = new STHeader();



    public STLock record_lock { get; set; } = new STLock();



    /// <summary>
    /// Returns a new one-element array holding "name", matching the name property. Because a new
    /// array is made on every call, callers may change it without affecting later calls.
    /// </summary>
    public string[] GetUniqueKeys()
    {

      List<string> key = new List<string>();

      key.Add("name");

      return key.ToArray();

    }

  }



  /// <summary>
  /// Row in EntityTable.entitylicensedproducts, linked both by the parent reference and by the
  /// mother_uuid value. Nothing in this class keeps the two in step. Its checksum covers only
  /// itself.
  /// </summary>
  public class EntityLicensedProductTable
  {

    public virtual EntityTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public Guid	mother_uuid	{ get; set; }

    public string	Vendor	{ get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }



  /// <summary>
  /// Key/Value pair tagged with a Vendor string. Nothing here enforces distinct keys, so duplicates
  /// each add their own checksum to the parent's list.
  /// </summary>
  public class EntityExtendedPropertyTable
  {

    public virtual EntityTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public Guid	mother_uuid	{ get; set; }

    public string	Vendor	{ get; set; }

    public string	Key	{ get; set; }

    public string	Value	{ get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }



  public class EntityRoleTable
  {

    public virtual EntityTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public Guid	mother_uuid	{ get; set; }

    public string	name	{ get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }



  public class EntityApplicationTable
  {

    public virtual EntityTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public Guid	mother_uuid	{ get; set; }

    public string	name	{ get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }



  /// <summary>
  /// rank is a plain int. EntityTable.calculateCheckSum does not sort by it, so list order follows
  /// the collection's enumeration, not rank.
  /// </summary>
  public class EntityDependencyTable
  {

    public virtual EntityTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public Guid	mother_uuid	{ get; set; }

    public string	name	{ get; set; }

    public int	rank	{ get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }



  /// <summary>
  /// Same shape as EntityDependencyTable, with engine in place of name. Its rank is likewise
  /// ignored by the parent's checksum loop.
  /// </summary>
  public class EntityPreferredEngineTable
  {

    public virtual EntityTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public Guid	mother_uuid	{ get; set; }

    public string	engine	{ get; set; }

    public int	rank	{ get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }



  /// <summary>
  /// One-to-one child: it has a uuid and a parent reference but no mother_uuid, unlike the
  /// collection rows.
  /// </summary>
  public class EntityAzureTable
  {

    public virtual EntityTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public bool vpc { get; set; }

    public string	subscription	{ get; set; }

    public string	subscription_name	{ get; set; }

    public string	resource_group	{ get; set; }

    public string	az_location	{ get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }



  public class EntitySnmpTable
  {

    public virtual EntityTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public string	SysObjectId	{ get; set; }

    public string	Hosting	{ get; set; }

    public string	DefaultContextName	{ get; set; }

    public string	ArpTableIPAddressOid	{ get; set; }

    public string	ArpTableMACAddressOid	{ get; set; }

    public bool bNotUseDOT1DBASEBRIDGEPORT { get; set; }

    public bool? bSupportRFC2233 { get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }



  /// <summary>
  /// SQL connection details for the entity. Its other-instance rows hang off
  /// entitysqlotherinstances and feed into its checksum.
  /// </summary>
  public class EntitySQLTable
  {

    public virtual EntityTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public string	instance	{ get; set; }

    public int?	port	{ get; set; }

    public string	database	{ get; set; }

    public string	Logon	{ get; set; }

    public string	Password	{ get; set; }

    public string	impersonation	{ get; set; }

    public bool TrustServerCertificate { get; set; }

    public bool Encrypt { get; set; }



    public virtual ICollection<EntitySQLOtherInstanceTable> entitysqlotherinstances { get; set; }



    /// <summary>
    /// Same pattern as EntityTable.calculateCheckSum one level down. Other-instance sums are
    /// collected in enumeration order, and a null collection adds none. The list then goes straight
    /// to Utilities, with no virtual helper in between. Example: two instances yield a two-element
    /// list.
    /// </summary>
    public string calculateCheckSum()
    {

      List<string> childCheckSums = new List<string>();

      if (entitysqlotherinstances != null)

      {

        foreach(EntitySQLOtherInstanceTable entitysqlotherinstances_Item in entitysqlotherinstances)
        {

          childCheckSums.Add(entitysqlotherinstances_Item.calculateCheckSum());

        }

      }

      return Utilities.calculateCheckSum(this, childCheckSums);

    }

  }



  /// <summary>
  /// Row under EntitySQLTable. Its parent is the SQL record, not the entity, and its checksum
  /// covers only itself.
  /// </summary>
  public class EntitySQLOtherInstanceTable
  {

    public virtual EntitySQLTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public Guid	mother_uuid	{ get; set; }

    public string	instance	{ get; set; }

    public int?	port	{ get; set; }

    public string	database	{ get; set; }

    public string	Logon	{ get; set; }

    public string	Password	{ get; set; }

    public bool TrustServerCertificate { get; set; }

    public bool Encrypt { get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }



  public class EntityExchangeTable
  {

    public virtual EntityTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public int	version	{ get; set; }

    public string	connection_uri	{ get; set; }

    public int?	exchange_auth	{ get; set; }

    public bool? exchange_ssl { get; set; }

    public string	exchange_cluster_nodes	{ get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }



  /// <summary>
  /// Oracle connection details, structured like EntitySQLTable with its own list of other-instance
  /// rows.
  /// </summary>
  public class EntityOracleTable
  {

    public virtual EntityTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public int?	port	{ get; set; }

    public string	service_name	{ get; set; }

    public string	Logon	{ get; set; }

    public string	Password	{ get; set; }



    public virtual ICollection<EntityOracleOtherInstanceTable> entityoracleotherinstances { get; set; }



    /// <summary>
    /// Collects other-instance sums the same way EntitySQLTable does. A null or empty collection
    /// gives an empty list.
    /// </summary>
    public string calculateCheckSum()
    {

      List<string> childCheckSums = new List<string>();

      if (entityoracleotherinstances != null)

      {

        foreach(EntityOracleOtherInstanceTable entityoracleotherinstances_Item in entityoracleotherinstances)
        {

          childCheckSums.Add(entityoracleotherinstances_Item.calculateCheckSum());

        }

      }

      return Utilities.calculateCheckSum(this, childCheckSums);

    }

  }



  public class EntityOracleOtherInstanceTable
  {

    public virtual EntityOracleTable parent { get; set; }



    public Guid	uuid	{ get; set; }

    public Guid	mother_uuid	{ get; set; }

    public int?	port	{ get; set; }

    public string	service_name	{ get; set; }

    public string	Logon	{ get; set; }

    public string	Password	{ get; set; }



    public string calculateCheckSum()
    {

      return Utilities.calculateCheckSum(this);

    }

  }



  /// <summary>
  /// Entity subtype with Windows-specific fields. It inherits every child collection and the whole
  /// checksum walk, and changes only the final helper call.
  /// </summary>
  public class WindowServerTable : EntityTable

  {

    public string NETBIOS { get; set; }

    public string OU { get; set; }

    public bool bPSHttps { get; set; }

    public int PSPort { get; set; }

    public bool? UseWMI { get; set; }

    public string RDPAuth { get; set; }

    public bool RDPAdminConsole { get; set; }

    public int? RDPPort { get; set; }

    public bool RDPUseMSTSC { get; set; }

    public string DrivesNotMonitored { get; set; }

    public int EventLogAPI { get; set; }

    public string FileAuditPaths { get; set; }

    public string ShareAuditPaths { get; set; }

    public bool CorrelateShareAuditEvent { get; set; }

    public bool? DedicatedProcess { get; set; }

    public int? KB5003635 { get; set; }

    public bool bVCenter { get; set; }



    /// <summary>
    /// Same call as the base helper, but this is typed as WindowServerTable, so compile-time
    /// resolution of Utilities.calculateCheckSum sees the derived type.
    /// </summary>
    protected override string calculateCheckSumHelper(List<string> childCheckSums)
    {

      return Utilities.calculateCheckSum(this, childCheckSums);

    }

  }



  /// <summary>
  /// Entity subtype with Unix connection fields. Like WindowServerTable, it reuses the inherited
  /// checksum walk.
  /// </summary>
  public class UnixServerTable : EntityTable

  {

    public int CommOption { get; set; }

    public int? Port { get; set; }

    public string UnixRuleEngine { get; set; }

    public string RelayHosts { get; set; }

    public bool bUseRelaySequential { get; set; }

    public int LogonOption { get; set; }

    public bool bUsePLink { get; set; }

    public int SSHTimeout { get; set; }

    public string PPK { get; set; }

    public string PlinkOtherParameters { get; set; }

    public string LogonPrompt { get; set; }

    public string PasswordPrompt { get; set; }

    public string ShellPrompt { get; set; }

    public string TerminalType { get; set; }

    public string ExtraAfterPassword { get; set; }

    public string InititalScript { get; set; }

    public string DirCommand { get; set; }

    public int? DirColumn { get; set; }

    public string ElevatePassword { get; set; }

    public bool RequireDismissBanner { get; set; }



    /// <summary>
    /// Same call as the base helper, with this typed as UnixServerTable for compile-time
    /// resolution.
    /// </summary>
    protected override string calculateCheckSumHelper(List<string> childCheckSums)
    {

      return Utilities.calculateCheckSum(this, childCheckSums);

    }

  }

}
