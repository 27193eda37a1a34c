/*
 * Answers whether a named table is ready on an SCE connection by handing the check to a preparer
 * class chosen by the table name. Every recognised name constructs its own preparer from the
 * connection string and returns that object's TestSqlTable result, passing the progress callback
 * the base class keeps. The regions only group the cases for reading and have no effect on
 * matching. An unrecognised name is logged and answered with false, so callers see it exactly like
 * a failed check.
 */
using RalriTor;
using AlbeLor.ADO;
using RalriTor.SCE;

namespace AlbeLor
{
    /// <summary>
    /// Adds no state beyond the logger; all per-call data arrives as arguments and the callback
    /// lives in the base class.
    /// </summary>
    public class WelvoTo_SCE_COPIA : SCE_COPIA
    {
        /// <summary>
        /// Static so one logger serves every instance; it is named after the declaring type found
        /// through reflection.
        /// </summary>
        private static readonly log4net.ILog log =
           log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Passes the callback to the base class, which exposes it as updateProgressMessage for
        /// each preparer call below.
        /// </summary>
        public WelvoTo_SCE_COPIA(UpdateProgressMessage updateProgressMessage)
            : base(updateProgressMessage)
        {
        }

        /// <summary>
        /// Holds no state between calls: each call builds one preparer, runs its check once and
        /// returns the result, so the same name may be tested repeatedly with different connection
        /// strings.
        /// </summary>
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // The name must match a case label exactly, including case; a lower-case or padded
            // name reaches the default branch.
            switch (sqlTable)
            {
                // Each case sits in its own braces so it can declare a local called prepare;
                // without them the repeated declarations would share the switch's single scope and
                // fail to compile.
                case "VALNEVO_MONITORING_GROUP":
                    {
                        PrepareMonitoringGroupTable prepare = new PrepareMonitoringGroupTable(connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_KNOWN_APPLICATION":
                    {
                        PrepareOmegaKnownApplicationTable prepare = new PrepareOmegaKnownApplicationTable(connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                #region Group
                // The three network group names are checked independently; testing the group table
                // does not test its preferred-engine or extended-property tables.
                case "VALNEVO_NETWORK_GROUP":
                    {
                        PrepareNetworkGroupTable prepare = new PrepareNetworkGroupTable(connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE":
                    {
                        PrepareNetworkGroupPreferredEngineTable prepare = new PrepareNetworkGroupPreferredEngineTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY":
                    {
                        PrepareNetworkGroupExtendedPropertyTable prepare = new PrepareNetworkGroupExtendedPropertyTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                #endregion

                // The entity table itself is matched outside the Entity region; moving a case
                // between regions changes nothing since the switch ignores regions.
                case "VALNEVO_CMDBX_ENTITY":
                    {
                        PrepareEntityTable prepare = new PrepareEntityTable(connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                #region Entity
                // Each entity sub-table has its own preparer class; adding one means adding a
                // braced case with its exact table name, and C# rejects two case labels with the
                // same string.
                case "VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT":
                    {
                        PrepareEntityLicensedProductTable prepare = new PrepareEntityLicensedProductTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY":
                    {
                        PrepareEntityExtendedPropertyTable prepare = new PrepareEntityExtendedPropertyTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_ROLE":
                    {
                        PrepareEntityRoleTable prepare = new PrepareEntityRoleTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_APPLICATION":
                    {
                        PrepareEntityApplicationTable prepare = new PrepareEntityApplicationTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_DEPENDENCY":
                    {
                        PrepareEntityDependencyTable prepare = new PrepareEntityDependencyTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE":
                    {
                        PrepareEntityPreferredEngineTable prepare = new PrepareEntityPreferredEngineTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                #endregion
                #region NetParams
                // The parameter tables are matched one by one like the others; the class names
                // here do not follow the table names word for word, so the label, not the class
                // name, decides which name is accepted.
                case "VALNEVO_CMDBX_ENTITY_AZURE_PARAMS":
                    {
                        PrepareEntityAzureTable prepare = new PrepareEntityAzureTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_SNMP_PARAMS":
                    {
                        PrepareEntitySnmpTable prepare = new PrepareEntitySnmpTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS":
                    {
                        PrepareEntitySQLTable prepare = new PrepareEntitySQLTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                // The instance table is a separate name from the SQL Server parameter table above
                // and gets its own preparer.
                case "VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE":
                    {
                        PrepareEntitySQLOtherInstanceTable prepare = new PrepareEntitySQLOtherInstanceTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS":
                    {
                        PrepareEntityExchangeTable prepare = new PrepareEntityExchangeTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS":
                    {
                        PrepareEntityOracleTable prepare = new PrepareEntityOracleTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                // Likewise the Oracle instance table is tested apart from the Oracle parameter
                // table.
                case "VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE":
                    {
                        PrepareEntityOracleOtherInstanceTable prepare = new PrepareEntityOracleOtherInstanceTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                #endregion

                #region NetDevice
                // The device cases map DEVICE_* table names to preparers named IpDevice*; as
                // elsewhere, only the exact label is matched.
                case "VALNEVO_CMDBX_ENTITY_DEVICE_PORT":
                    {
                        PrepareIpDevicePortTable prepare = new PrepareIpDevicePortTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR":
                    {
                        PrepareIpDeviceNeighborTable prepare = new PrepareIpDeviceNeighborTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE":
                    {
                        PrepareIpDeviceConsoleTable prepare = new PrepareIpDeviceConsoleTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP":
                    {
                        PrepareIpDeviceBackupTable prepare = new PrepareIpDeviceBackupTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                #endregion

                #region IntObject
                // The URL table name is singular while its preparer is named for URLs in the
                // plural; only the label string counts for matching.
                case "VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL":
                    {
                        PrepareInternetObjectUrlsTable prepare = new PrepareInternetObjectUrlsTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                // The object and object-rule tables are tested separately; a caller that needs
                // both must call this method once for each name.
                case "VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT":
                    {
                        PrepareEAPObjectTable prepare = new PrepareEAPObjectTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE":
                    {
                        PrepareEAPObjectRuleTable prepare = new PrepareEAPObjectRuleTable(
                            connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                #endregion

                // These last two tables sit outside any region but behave like every other case.
                case "VALNEVO_DEVICE_CONFIGURATION_BACKUP":
                    {
                        PrepareDeviceConfigurationTable prepare = new PrepareDeviceConfigurationTable(connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                case "VALNEVO_CREDENTIAL":
                    {
                        PrepareOmegaCredentialTable prepare = new PrepareOmegaCredentialTable(connectionString);
                        return prepare.TestSqlTable(this.updateProgressMessage);
                    }
                // Any other name, including null, lands here: a switch on a null string matches no
                // case label, so it is logged and false is returned rather than throwing.
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }
    }
}
