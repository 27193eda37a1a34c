/*
 * Query<T, TBase> opens a context, filters through the context-taking overload with a predicate
 * over TBase rather than T, then disposes it.
 */
namespace ObnoLia
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using TorsaTor;

    public static partial class PelvatraOmega_COPIA
    {
        public static ICollection<T> Query<T, TBase>(Expression<Func<TBase, bool>> pr = null)
           where T : class
        {
            using (TorsaTorContext context = GetDbContext(null))
            {
                return Query<T, TBase>(context, pr);
            }
        }
    }
}
