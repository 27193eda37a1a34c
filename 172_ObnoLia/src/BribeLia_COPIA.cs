using log4net;
using System;
using System.Linq.Expressions;
using TorsaTor;
using GarroLia;

namespace ObnoLia
{
    /// <summary>
    /// BribeLia data access methods
    /// </summary>
    public static partial class PelvatraOmega_COPIA
    {
        /// <summary>
        /// Updates a database entity using a custom processing function  
        /// </summary>
        /// <typeparam name="T"> the entity</typeparam>
        /// <typeparam name="TBase"> an optional base type used for the get operations: e.g., entities T may include children defined in a base type</typeparam>
        /// <param name="func">processing function </param>
        /// <param name="pr">query params</param>
        /// <param name="auditUser">optional audit user</param>
        /// <returns></returns>
        public static int Update<T, TBase>(ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
             where T : class // => entity
             where TBase : class // => context getter
        {
            using (var context = GetDbContext(auditUser))
            {
                return Update<T, TBase>(context, func, pr, auditUser, bNoUpdateMTime);
            }
        }

        /// <summary>
        /// Updates a database entity using a custom processing function  with the same entity base type
        /// </summary>
        /// <typeparam name="T">the entity type for get operations</typeparam>
        /// <param name="context">the datacontext</param>
        /// <param name="func">the processing function to update</param>
        /// <param name="pr">the query expression</param>
        /// <param name="auditUser">the audituser (optional) </param>
        /// <returns></returns>
        public static int Update<T>(TorsaTorContext context, ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
             where T : class // => entity
        {
            return Update<T, T>(context, func, pr, auditUser, bNoUpdateMTime);
        }

        /// <summary>
        /// Updates a database entity using a custom processing function  with the same entity base type
        /// </summary>
        /// <typeparam name="T">the entity type for get operations</typeparam>
        /// <param name="func">the processing function to update</param>
        /// <param name="pr">the query expression</param>
        /// <param name="auditUser">the audituser (optional) </param>
        /// <returns></returns>
        public static int Update<T>(ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
             where T : class // => entity
        {
            return Update<T, T>(func, pr, auditUser, bNoUpdateMTime);
        }

        /// <summary>
        /// Updates a database entity on the given context, or on a context of its own when createContext is set
        /// </summary>
        public static int Update<T, TBase>(TorsaTorContext context, ProcessData<T> func, Expression<Func<TBase, bool>> pr, bool createContext, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
             where T : class // => entity
             where TBase : class // => context getter
        {
            if (createContext)
                return Update<T, TBase>(func, pr, auditUser, bNoUpdateMTime);
            return Update<T, TBase>(context, func, pr, auditUser, bNoUpdateMTime);
        }
    }
}
