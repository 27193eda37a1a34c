/*
 * Convenience overloads for deleting the rows that match a predicate. Each forwards to the
 * `Delete<T, TBase>` overload that takes a context. One opens a context tied to the audit user and
 * disposes it afterwards; the others reuse `T` as `TBase` when the predicate is typed on the row
 * class itself. Also declares `ProcessData`, a per-row callback that takes a context and a row.
 */
using System;
using System.Linq.Expressions;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Reflection;
using QuaroVia;
using DrareVel;
using RalriTor;
using CalleDex;
using GarroLia;
using log4net;

using QuaroViaContext = QuaroVia.QuaroViaContext;

namespace JalroRio
{
    public static partial class PelvatraAtlas_COPIA 
    {

        /// <summary>
        /// A single logger, named after `PelvatraAtlas_COPIA`, serves this whole partial class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        public static int Delete<T, TBase>(Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null)
    where T : class
    where TBase : class
        {
            using (QuaroViaContext context = GetDbContext(auditUser))
            {
                return (Delete<T, TBase>(context, pr, auditUser));
            }
        }
        public static int Delete<T>(QuaroViaContext context, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            return (Delete<T, T>(context, pr, auditUser));
        }
        public static int Delete<T>(Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            return (Delete<T, T>(pr, auditUser));
        }

        /// <summary>
        /// Table process delegate
        /// </summary>
        public delegate void ProcessData<T>(QuaroViaContext context, T data) where T : class;
    }
}
