/*
 * Overloads of Update that either open their own context or reuse the caller's, or set TBase to T;
 * each ends in the context-taking Update<T, TBase>.
 */
namespace SolraNix {
    public static partial class PelvatraOmegaforOracle_COPIA {
        public static int Update<T, TBase>(ProcessData<T> func, System.Linq.Expressions.Expression<System.Func<TBase, bool>> pr, GarroLia.DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
        where T : class
        where TBase : class
        {
            // The context is built for the audit user and disposed when the call returns or
            // throws.
            using (WellaFen.WellaFenContext context = GetDbContext(auditUser)) {
                return (Update<T, TBase>(context, func, pr, auditUser, bNoUpdateMTime));
            }
        }

        public static int Update<T>(WellaFen.WellaFenContext context, ProcessData<T> func, System.Linq.Expressions.Expression<System.Func<T, bool>> pr, GarroLia.DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
        where T : class
        {
            // T fills both type parameters, so the predicate targets the processed type.
            return Update<T, T>(context, func, pr, auditUser, bNoUpdateMTime);
        }

        public static int Update<T>(ProcessData<T> func, System.Linq.Expressions.Expression<System.Func<T, bool>> pr, GarroLia.DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
        where T : class
        {
            // Goes through the overload that creates its own context.
            return Update<T, T>(func, pr, auditUser, bNoUpdateMTime);
        }
    }
}
