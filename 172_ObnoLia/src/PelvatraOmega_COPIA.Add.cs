/*
 * Opens a context for the audit user, passes it with the data to the context-taking Add overload,
 * returns that result, then disposes the context.
 */
using GarroLia;
using System.Linq.Expressions;
using System.Data.Entity;
using log4net;
using TorsaTor;

namespace ObnoLia
{
    public static partial class PelvatraOmega_COPIA
    {
        public static int Add<T>(T data, DbAuditUser auditUser = null)
        {
            using (TorsaTorContext db = GetDbContext(auditUser))
            {
                return Add<T>(db, data, auditUser);
            }
        }
    }
}
