/*
 * Declares the database context for these models, with one DbSet property per model type. The base
 * DbAuditDataContext is generic over OmegaAuditTable, and that base requires GetAuditEntities. The
 * context answers it with the same omegaaudits set that it lists beside the other tables.
 */
using System;
using ArgentGSO_DATA.Models;
using System.Data.Entity;
using GarroLia;

namespace ArgentGSO_DATA
{
    public class ArgentGSO_DataContext : DbAuditDataContext<OmegaAuditTable>
    {
        /// <summary>
        /// Does no work of its own: connectionString and bLog go unchanged to the base constructor.
        /// </summary>
        public ArgentGSO_DataContext(String connectionString, bool bLog)
            : base(connectionString, bLog)
        {

        }

        public DbSet<SystemEventTable> systemevents { get; set; }
        public DbSet<OmegaGSOTable> omegagsos { get; set; }
        public DbSet<OmegaUserTable> omegausers { get; set; }
        public DbSet<OmegaSecurityTable> omegasecuritys { get; set; }
        public DbSet<OmegaLockTable> omegalocks { get; set; }
        public DbSet<OmegaLocationTable> omegalocations { get; set; }
        public DbSet<OmegaContactTable> omegacontacts { get; set; }
        public DbSet<ClusterLockTable> clusterlocks { get; set; }
        public DbSet<OmegaLastRunTable> omegalastruns { get; set; }
        public DbSet<UserEventTable> userevents { get; set; }
        public DbSet<OmegaTagTable> omegatags { get; set; }
        public DbSet<CommonConfigTable> commonconfigs { get; set; }
        public DbSet<OmegaMotorTable> omegamotors { get; set; }
        public DbSet<OmegaAuditTable> omegaaudits { get; set; }


        //------------------------------------------------------------------
		// Required implementation of extended DbAuditDataContext
		//------------------------------------------------------------------		
		public override DbSet<OmegaAuditTable> GetAuditEntities()
		{
			// The return type must be a set of the type argument given to the base class, so only
			// a DbSet of OmegaAuditTable can be returned here.
			return omegaaudits;
		}

    }
}
