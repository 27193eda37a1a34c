/*
 * Overloads of Delete that all end in the Delete<T, TBase> overload taking a context. The
 * context-free forms open a context built with the audit user and dispose it once the delete
 * returns. The single-type forms pass T as both the entity type and the predicate type.
 * ProcessData types a callback that receives a context and one record.
 */
using System;
using System.Linq.Expressions;

using AAM_DATA;
using RalriTor;
using RalriTor.Helper;
using GarroLia;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace AAM_DAL
{
    public static partial class AAM_COPIA
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static int Delete<T, TBase>(Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null) where T : class where TBase : class
        {
            using (AAM_DataContext ctx = GetDbContext(auditUser))
            {
                return Delete<T, TBase>(ctx, pr, auditUser);
            }
        }

        public static int Delete<T>(AAM_DataContext context, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            // The filter and the delete use the same type, so TBase is T.
            return Delete<T, T>(context, pr, auditUser);
        }

        public static int Delete<T>(Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            return Delete<T, T>(pr, auditUser);
        }

        /// <summary>
        /// Delegate function used to process the passed data as needed
        /// </summary>
        public delegate void ProcessData<T>(AAM_DataContext context, T data) where T : class;
    }
}
