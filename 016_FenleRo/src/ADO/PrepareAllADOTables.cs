/*
 * Defines SQL Server tables that hang off VALNEVO_CMDBX_ENTITY, with one PrepareSqlTables subclass
 * per table. Each subclass passes its connection string and table name to the base constructor and
 * reports a model type name through GetSchemaCheckObjectName. GetCreationScript returns the
 * table's DDL as an array: first a CREATE TABLE, then, for child-list tables, an index on
 * MOTHER_UUID. Two shapes recur. Child-list tables have their own UUID key plus a cascading
 * MOTHER_UUID foreign key. One-per-entity parameter tables use UUID as both the primary key and
 * the cascading foreign key. The SQL Server and Oracle instance tables reference their parameter
 * tables rather than the entity table, so those parameter tables must be created first.
 */
using System.Collections.Generic;
using System.Linq;
using QuaroVia.Models;
using FenleRo.Common;

namespace FenleRo.ADO
{
    /// <summary>
    /// Child-list table: many rows may share one MOTHER_UUID, each with its own UUID, so one entity
    /// can carry any number of licensed product vendors.
    /// </summary>
    public class PrepareEntityLicensedProductTable : PrepareSqlTables
    {
        /// <summary>
        /// Passes the connection string, a null second argument and the table name to the base. The
        /// name must match the table in the creation script below, which repeats it as a separate
        /// literal, so a rename has to change both.
        /// </summary>
        public PrepareEntityLicensedProductTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT")
        {
        }

        /// <summary>
        /// typeof(...).Name drops the namespace, so this returns "EntityLicensedProductTable".
        /// Renaming that model class changes the returned string without any compile error here.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityLicensedProductTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            // CREATE INDEX names the table, so it only succeeds after CREATE TABLE has run. The
            // foreign key also needs VALNEVO_CMDBX_ENTITY to exist already, and ON DELETE CASCADE
            // removes these rows when their entity row is deleted.
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYLICENSEDPRODUCT_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"
            , /* Query 0 */
@"
CREATE INDEX [MOTHER_UUID_EFF870DD-6591-4D95-A4A2-484E3D7C6511] ON [VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }

    /// <summary>
    /// Key/value child table. KEY is capped at 256 characters, while VALUE uses ntext and has no
    /// such cap. Nothing in the schema makes KEY unique per MOTHER_UUID, so one entity can hold
    /// duplicate keys.
    /// </summary>
    public class PrepareEntityExtendedPropertyTable : PrepareSqlTables
    {
        public PrepareEntityExtendedPropertyTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityExtendedPropertyTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Same two-statement order as the other child-list tables. The MOTHER_UUID index
            // serves reading all properties of one entity, which the UUID primary key cannot.
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,
	[KEY] [nvarchar](256) NULL,
	[VALUE] [ntext] NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYEXTENDEDPROPERTY_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"
            , /* Query 0 */
@"
CREATE INDEX [MOTHER_UUID_9C5B383F-E78F-4209-8EA6-D0645E13D727] ON [VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }

    /// <summary>
    /// Holds role names for an entity, one row per role, with NAME nullable and capped at 256
    /// characters.
    /// </summary>
    public class PrepareEntityRoleTable : PrepareSqlTables
    {
        public PrepareEntityRoleTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_ROLE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "EntityRoleTable", the unqualified model type name.
            return (typeof(EntityRoleTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_ROLE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYROLE_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"
            , /* Query 0 */
@"
CREATE INDEX [MOTHER_UUID_B659A2C6-DB1B-45C1-B4D4-F469C1176375] ON [VALNEVO_CMDBX_ENTITY_ROLE] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }

    /// <summary>
    /// Holds application names for an entity, one row per name; the layout matches the role table
    /// column for column apart from the table and constraint names.
    /// </summary>
    public class PrepareEntityApplicationTable : PrepareSqlTables
    {
        public PrepareEntityApplicationTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_APPLICATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityApplicationTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_APPLICATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYAPPLICATION_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"
            , /* Query 0 */
@"
CREATE INDEX [MOTHER_UUID_7A8D7B77-14D2-40F9-B781-00EF6B7A2F21] ON [VALNEVO_CMDBX_ENTITY_APPLICATION] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }

    /// <summary>
    /// Ordered child list: RANK is int NOT NULL with no default, so every insert must supply it.
    /// The schema does not stop two dependencies of one entity from sharing a rank.
    /// </summary>
    public class PrepareEntityDependencyTable : PrepareSqlTables
    {
        public PrepareEntityDependencyTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_DEPENDENCY")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityDependencyTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEPENDENCY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYDEPENDENCY_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"
            , /* Query 0 */
@"
CREATE INDEX [MOTHER_UUID_1C9B1E76-69DD-4F13-BA8F-C616A11A5205] ON [VALNEVO_CMDBX_ENTITY_DEPENDENCY] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }

    /// <summary>
    /// Unlike the nullable NAME columns elsewhere, ENGINE is NOT NULL, so every insert must give
    /// both ENGINE and RANK.
    /// </summary>
    public class PrepareEntityPreferredEngineTable : PrepareSqlTables
    {
        public PrepareEntityPreferredEngineTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityPreferredEngineTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ENGINE] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYPREFERREDENGINE_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"
            , /* Query 0 */
@"
CREATE INDEX [MOTHER_UUID_F4E5E720-2B0B-439B-A7A5-E7EC32263AB5] ON [VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }

    /// <summary>
    /// One-per-entity table: UUID is both the primary key and the foreign key to the entity. An
    /// entity therefore has at most one Azure row, keyed by the entity's own UUID; for entity X the
    /// row's UUID is X.
    /// </summary>
    public class PrepareEntityAzureTable : PrepareSqlTables
    {
        public PrepareEntityAzureTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_AZURE_PARAMS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityAzureTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            // No index statement follows because the only lookup column is UUID, already covered
            // by the primary-key index SQL Server builds. AZ_VPC is bit NOT NULL with no default,
            // so inserts must set it.
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_AZURE_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[AZ_VPC] [bit] NOT NULL,
	[AZ_SUBSCRIPTION] [nvarchar](256) NULL,
	[AZ_SUBSCRIPTION_NAME] [nvarchar](256) NULL,
	[AZ_RESOURCE_GROUP] [nvarchar](256) NULL,
	[AZ_AZ_LOCATION] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYAZURE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}).ToArray();
        }
    }

    /// <summary>
    /// One-per-entity SNMP parameters keyed by the entity UUID. SNMP_NOT_USE_DOT1DBASEBRIDGEPORT
    /// must always be supplied. SNMP_SUPPORT_RFC2233 is a nullable bit, so it can hold true, false
    /// or no value.
    /// </summary>
    public class PrepareEntitySnmpTable : PrepareSqlTables
    {
        public PrepareEntitySnmpTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_SNMP_PARAMS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntitySnmpTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_SNMP_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[SYSOBJECTID] [nvarchar](256) NULL,
	[HOSTING] [nvarchar](256) NULL,
	[SNMP_DEFAULT_CONTEXT_NAME] [nvarchar](256) NULL,
	[SNMP_ARP_TABLE_IP_OID] [nvarchar](256) NULL,
	[SNMP_ARP_TABLE_MAC_OID] [nvarchar](256) NULL,
	[SNMP_NOT_USE_DOT1DBASEBRIDGEPORT] [bit] NOT NULL,
	[SNMP_SUPPORT_RFC2233] [bit] NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYSNMP_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}).ToArray();
        }
    }

    /// <summary>
    /// VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE has a foreign key to this table, so this table must
    /// exist before that table's script runs. Deleting an entity cascades here, and from here on to
    /// its instance rows.
    /// </summary>
    public class PrepareEntitySQLTable : PrepareSqlTables
    {
        public PrepareEntitySQLTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntitySQLTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            // TRUST_SERVER_CERTIFICATE and ENCRYPT are NOT NULL bits without defaults. PORT is
            // nullable, so a missing port is stored as NULL, not zero.
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[PORT] [int] NULL,
	[DATABASE] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL,
	[SQL_IMPERSONATION] [nvarchar](256) NULL,
	[TRUST_SERVER_CERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYSQL_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}).ToArray();
        }
    }

    /// <summary>
    /// Second level of the cascade chain: rows belong to a SQL Server parameter row, not directly
    /// to an entity. That row's UUID equals the entity's, so deleting entity E removes E's
    /// parameter row and, through it, each instance row whose MOTHER_UUID is E.
    /// </summary>
    public class PrepareEntitySQLOtherInstanceTable : PrepareSqlTables
    {
        public PrepareEntitySQLOtherInstanceTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntitySQLOtherInstanceTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The columns match the parameter table's except SQL_IMPERSONATION, which this table
            // omits. The MOTHER_UUID index lets all extra instances of one server be read
            // together.
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[PORT] [int] NULL,
	[DATABASE] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL,
	[TRUST_SERVER_CERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYSQLOTHERINSTANCE_ENTITYSQL_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS] ([UUID])
	ON DELETE CASCADE
)
"
            , /* Query 0 */
@"
CREATE INDEX [MOTHER_UUID_DB7B5D22-1BBD-4DB8-B76F-5C4438D3621E] ON [VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }

    /// <summary>
    /// VERSION is int NOT NULL with no default, so a row cannot be written without one.
    /// EXCHANGE_CLUSTER_NODES uses ntext, so unlike the 256-character columns its length is not
    /// capped.
    /// </summary>
    public class PrepareEntityExchangeTable : PrepareSqlTables
    {
        public PrepareEntityExchangeTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityExchangeTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[VERSION] [int] NOT NULL,
	[CONNECTION_URI] [nvarchar](256) NULL,
	[EXCHANGE_AUTH] [int] NULL,
	[EXCHANGE_SSL] [bit] NULL,
	[EXCHANGE_CLUSTER_NODES] [ntext] NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYEXCHANGE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}).ToArray();
        }
    }

    /// <summary>
    /// One-per-entity Oracle parameters. This is also the foreign-key target of
    /// VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE, so it has to be created before that table.
    /// </summary>
    public class PrepareEntityOracleTable : PrepareSqlTables
    {
        public PrepareEntityOracleTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityOracleTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[PORT] [int] NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYORACLE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}).ToArray();
        }
    }

    /// <summary>
    /// Extra Oracle instances per entity. MOTHER_UUID references the Oracle parameter row, so an
    /// instance row can only be inserted once that entity's Oracle parameter row exists.
    /// </summary>
    public class PrepareEntityOracleOtherInstanceTable : PrepareSqlTables
    {
        public PrepareEntityOracleOtherInstanceTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityOracleOtherInstanceTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[PORT] [int] NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTATLAS_ENTITYORACLEOTHERINSTANCE_ENTITYORACLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS] ([UUID])
	ON DELETE CASCADE
)
"
            , /* Query 0 */
@"
CREATE INDEX [MOTHER_UUID_14531EF3-9C2A-4689-A785-1370FE8F2A37] ON [VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }

    /// <summary>
    /// One row per port of a device entity. IFINDEX is nullable text, not an int. Of its two bits,
    /// only IGNORE_FLAG is NOT NULL, so it is the one flag every insert must set.
    /// </summary>
    public class PrepareIpDevicePortTable : PrepareSqlTables
    {
        public PrepareIpDevicePortTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_DEVICE_PORT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(IpDevicePortTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The MOTHER_UUID index supports reading all ports of one device. Nothing in the
            // schema makes IFINDEX or PORT unique per device.
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_PORT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[IFINDEX] [nvarchar](256) NULL,
	[PORT] [nvarchar](256) NULL,
	[MAC_ADDRESS] [nvarchar](256) NULL,
	[IFDESC] [nvarchar](256) NULL,
	[IFNAME] [nvarchar](256) NULL,
	[IFALIAS] [nvarchar](256) NULL,
	[LINE_SPEED] [int] NULL,
	[VLAN] [nvarchar](256) NULL,
	[TYPE] [nvarchar](256) NULL,
	[TIER] [int] NULL,
	[TAG_1] [nvarchar](256) NULL,
	[TAG_2] [nvarchar](256) NULL,
	[TAG_3] [nvarchar](256) NULL,
	[IGNORE_FLAG] [bit] NOT NULL,
	[IS_WAN_PORT] [bit] NULL,
	[DESCRIPTION] [ntext] NULL,

	CONSTRAINT [FK_ARGENTATLAS_IPDEVICEPORT_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"
            , /* Query 0 */
@"
CREATE INDEX [MOTHER_UUID_8706A2CC-8774-4A73-A3D6-5EDEB2968803] ON [VALNEVO_CMDBX_ENTITY_DEVICE_PORT] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }

    /// <summary>
    /// Each row describes one neighbor seen from the mother device. LOCAL_IFINDEX is nvarchar, the
    /// same type as IFINDEX in the port table, but no foreign key links the two tables.
    /// </summary>
    public class PrepareIpDeviceNeighborTable : PrepareSqlTables
    {
        public PrepareIpDeviceNeighborTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(IpDeviceNeighborTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NEIGHBOR_SYSNAME] [nvarchar](256) NULL,
	[NEIGHBOR_MAC_ADDRESS] [nvarchar](256) NULL,
	[NEIGHBOR_IP_ADDRESS] [nvarchar](256) NULL,
	[NEIGHBOR_PORT_NAME] [nvarchar](256) NULL,
	[LOCAL_IFINDEX] [nvarchar](256) NULL,
	[NEIGHBOR_POLLING_METHOD] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTATLAS_IPDEVICENEIGHBOR_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"
            , /* Query 0 */
@"
CREATE INDEX [MOTHER_UUID_5A28DD39-8D75-4A45-9A9C-6BDFC05055A4] ON [VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR] ([MOTHER_UUID] ASC)
"}).ToArray();
        }
    }

    /// <summary>
    /// One-per-entity console settings keyed by the entity UUID. COMM_OPTION, LOGON_OPTION and
    /// SSH_TIMEOUT are int NOT NULL, while PORT and STEP_TIMEOUT are nullable. REQUIRE_ELEVATE and
    /// DISMISS_BANNER must always be given.
    /// </summary>
    public class PrepareIpDeviceConsoleTable : PrepareSqlTables
    {
        public PrepareIpDeviceConsoleTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(IpDeviceConsoleTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The SHOW_MAC_ADDRESS and SHOW_ARP text columns each come with two nullable int
            // companion columns. The schema puts no range check on them, so zero or negative
            // values are accepted.
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[IP_CONSOLE_COMM_OPTION] [int] NOT NULL,
	[IP_CONSOLE_PORT] [int] NULL,
	[IP_CONSOLE_LOGON_OPTION] [int] NOT NULL,
	[IP_CONSOLE_STEP_TIMEOUT] [int] NULL,
	[IP_CONSOLE_SSH_TIMEOUT] [int] NOT NULL,
	[IP_CONSOLE_PPK] [nvarchar](256) NULL,
	[IP_CONSOLE_PLINK_OTHER_PARAMETERS] [nvarchar](256) NULL,
	[IP_CONSOLE_LOGON_PROMPT] [nvarchar](256) NULL,
	[IP_CONSOLE_PASSWORD_PROMPT] [nvarchar](256) NULL,
	[IP_CONSOLE_REQUIRE_ELEVATE] [bit] NOT NULL,
	[IP_CONSOLE_ELEVATE_COMMAND] [nvarchar](256) NULL,
	[IP_CONSOLE_TERMINAL_COMMAND] [nvarchar](256) NULL,
	[IP_CONSOLE_ELEVATE_PASSWORD] [nvarchar](256) NULL,
	[IP_CONSOLE_DISMISS_BANNER] [bit] NOT NULL,
	[IP_CONSOLE_SHOW_MAC_ADDRESS] [nvarchar](256) NULL,
	[IP_CONSOLE_SHOW_MAC_ADDRESS_MAC_COLUMN] [int] NULL,
	[IP_CONSOLE_SHOW_MAC_ADDRESS_PORT_COLUMN] [int] NULL,
	[IP_CONSOLE_SHOW_ARP] [nvarchar](256) NULL,
	[IP_CONSOLE_SHOW_ARP_MAC_COLUMN] [int] NULL,
	[IP_CONSOLE_SHOW_ARP_IP_COLUMN] [int] NULL,
	[IP_CONSOLE_TERMINAL_PROMPT] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTATLAS_IPDEVICECONSOLE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}).ToArray();
        }
    }

    /// <summary>
    /// One-per-entity backup settings with three fixed command slots, suffixed _1 to _3. Each slot
    /// has its own command, timeout, ignore-line count, validator, skip flag and ignore pattern, so
    /// a fourth slot would need six more columns.
    /// </summary>
    public class PrepareIpDeviceBackupTable : PrepareSqlTables
    {
        public PrepareIpDeviceBackupTable(string connectionString) :
            base(
                connectionString,
                null,
                "VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(IpDeviceBackupTable)).Name;
        }

        protected override string[] GetCreationScript()
        {
            // In every slot, IGNORE_LINES and SKIP_BEFORE_VALIDATOR are NOT NULL without defaults.
            // Their values must be supplied for all three slots even when that slot's command is
            // NULL. The SCP paths use ntext and are not length-capped.
            return
            (new List<string>()
            {/* Creation Query */
@"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[IP_BACKUP_COMM_OPTION] [int] NOT NULL,
	[IP_BACKUP_SCP_SOURCE_PATH] [ntext] NULL,
	[IP_BACKUP_SCP_DESTINATION_PATH] [ntext] NULL,
	[IP_BACKUP_SCP_APPEND_DATETIME_SUFIX] [bit] NOT NULL,
	[IP_BACKUP_SCP_TEST_CHANGE] [bit] NOT NULL,
	[IP_BACKUP_KEEP_LAST_VERSIONS] [int] NULL,
	[IP_BACKUP_COMMAND_1] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_TIMEOUT_1] [int] NULL,
	[IP_BACKUP_IGNORE_LINES_1] [int] NOT NULL,
	[IP_BACKUP_VALIDATOR_1] [nvarchar](256) NULL,
	[IP_BACKUP_SKIP_BEFORE_VALIDATOR_1] [bit] NOT NULL,
	[IP_BACKUP_IGNORE_LINE_PATTERN_1] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_2] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_TIMEOUT_2] [int] NULL,
	[IP_BACKUP_IGNORE_LINES_2] [int] NOT NULL,
	[IP_BACKUP_VALIDATOR_2] [nvarchar](256) NULL,
	[IP_BACKUP_SKIP_BEFORE_VALIDATOR_2] [bit] NOT NULL,
	[IP_BACKUP_IGNORE_LINE_PATTERN_2] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_3] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_TIMEOUT_3] [int] NULL,
	[IP_BACKUP_IGNORE_LINES_3] [int] NOT NULL,
	[IP_BACKUP_VALIDATOR_3] [nvarchar](256) NULL,
	[IP_BACKUP_SKIP_BEFORE_VALIDATOR_3] [bit] NOT NULL,
	[IP_BACKUP_IGNORE_LINE_PATTERN_3] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTATLAS_IPDEVICEBACKUP_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}).ToArray();
        }
    }
}
