/*
 * Defines the Entity Framework context for these tables, with one DbSet property for each mapped
 * row type, from AAMRuntimeStatTable through the alert, event and other tables. It builds on
 * DbAuditDataContext, with DbAuditTableBase as its audit row type.
 */
using GarroLia;
using RalriTor;
using AAM_DATA.Models;
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace AAM_DATA
{
    // prepend table name with plural letter 's'
    public partial class AAM_DataContext : DbAuditDataContext<DbAuditTableBase>
    {
        /// <summary>
        /// Passes both arguments straight to the base context, which receives the connection string
        /// and the bLog flag. The constructor adds no setup of its own.
        /// </summary>
        public AAM_DataContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
        }

        /// <summary>
        /// Each DbSet property name is the lower-case entity name with an s added, so
        /// AAMRuntimeStatTable rows are reached through aamruntimestats.
        /// </summary>
        public DbSet<AAMRuntimeStatTable> aamruntimestats { get; set; }

        public DbSet<AlertTable> alerts { get; set; }

        public DbSet<EventConsoleTable> eventconsoles { get; set; }

        public DbSet<MacroAlertTable> macroalerts { get; set; }

        public DbSet<MacroEmailTable> macroemails { get; set; }

        public DbSet<MacroSMSTable> macrosmss { get; set; }

        public DbSet<MacroServiceTable> macroservices { get; set; }

        public DbSet<MapTable> maps { get; set; }

        public DbSet<ConfigTable> configs { get; set; }

        public DbSet<EventArchiveTable> eventarchives { get; set; }

        public DbSet<EventFiredTable> eventfireds { get; set; }

        public DbSet<KBTable> kbs { get; set; }

        public DbSet<MacroProgramTable> macroprograms { get; set; }

        public DbSet<MacroAccountTable> macroaccounts { get; set; }

        public DbSet<MacroUserTable> macrousers { get; set; }

        public DbSet<MacroEventIDTable> macroeventids { get; set; }

        public DbSet<EventOccurTable> eventoccurs { get; set; }

        /// <summary>
        /// Returns null, so this override supplies no DbSet for the audit row type.
        /// </summary>
        public override DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null;
        }
    }
}
