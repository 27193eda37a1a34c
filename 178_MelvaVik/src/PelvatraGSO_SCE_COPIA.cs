/*
 * Checks one named SQL table by mapping its name to a matching preparer object and returning that
 * object's test result. For each call, a fresh preparer is built from the connection string and
 * handed the progress callback. Names with no case are logged as errors and reported as false. The
 * class keeps no state of its own apart from the logger.
 */
using System.Reflection;
using RalriTor;
using RalriTor.SCE;
using MelvaVik.ADO;

namespace MelvaVik
{
    public class PelvatraGSO_SCE_COPIA : SCE_COPIA
    {
        /// <summary>
        /// The logger is named after the declaring type found by reflection, so its entries carry
        /// this class's name; only the unknown-table branch writes to it.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The progress callback only goes to the base constructor, and the switch below passes
        /// updateProgressMessage into every table test.
        /// </summary>
        public PelvatraGSO_SCE_COPIA(UpdateProgressMessage updateProgressMessage)
            : base(updateProgressMessage)
        {}

       /// <summary>
       /// Returns true or false as the selected preparer's TestSqlTable reports; this method adds
       /// no checks of its own.
       /// </summary>
       public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // The match is exact and case-sensitive, so "valnevo_omega_gso" finds no case and
            // falls through to the default branch.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_SYSTEM_EVENT":
                    // Preparers are built per call and never cached, so testing the same table
                    // twice builds two separate objects.
                    var systemEvent = new PrepareSystemEventTable(connectionString);
                    return systemEvent.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_GSO":
                    var gso = new PrepareOmegaGSOTable(connectionString);
                    return gso.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_USER":
                    var user = new PrepareOmegaUserTable(connectionString);
                    return user.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_SECURITY":
                    var security = new PrepareOmegaSecurityTable(connectionString);
                    return security.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_LOCK":
                    var tlock = new PrepareOmegaLockTable(connectionString);
                    return tlock.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_LOCATION":
                    var location = new PrepareOmegaLocationTable(connectionString);
                    return location.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE":
                    var preferEngine = new PrepareOmegaLocationPreferEngineTable(connectionString);
                    return preferEngine.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_CONTACT":
                    var contact = new PrepareOmegaContactTable(connectionString);
                    return contact.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_CLUSTER":
                    var cluster = new PrepareClusterLockTable(connectionString);
                    return cluster.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_LAST_RUN":
                    var lastRunTable = new PrepareOmegaLastRunTable(connectionString);
                    return lastRunTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_USER_EVENT":
                    var userEvent = new PrepareUserEventTable(connectionString);
                    return userEvent.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_TAG":
                    var tag = new PrepareOmegaTagTable(connectionString);
                    return tag.TestSqlTable(updateProgressMessage);
                case "DRAREVEL_CONFIGURATION":
                    var config = new PrepareCommonConfigTable(connectionString);
                    return config.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_ENGINE":
                    var motor = new PrepareOmegaMotorTable(connectionString);
                    return motor.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_AUDIT":
                    var audit = new PrepareOmegaAuditTable(connectionString);
                    return audit.TestSqlTable(updateProgressMessage);
                // A null or unlisted name lands here and gives false without throwing, since a
                // switch on a null string picks default.
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
               
            }
        }
    }
}
