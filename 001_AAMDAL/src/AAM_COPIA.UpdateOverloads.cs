/*
 * Overloads of Update that all reach the context-taking Update<T, TBase>, either by opening their
 * own data context or by using one type for both processed data and filtered entity.
 */
using System;

namespace AAM_DAL
{
    public static partial class AAM_COPIA
    {
        public static int Update<T, TBase>(ProcessData<T> func,
            System.Linq.Expressions.Expression<Func<TBase, bool>> pr, GarroLia.DbAuditUser auditUser=null, bool bNoUpdateMTime=false) where T : class where TBase : class//класс сущности БД для обработки
        {
            // The context is built with the audit user and disposed once the inner call returns.
            using (AAM_DATA.AAM_DataContext context = GetDbContext(auditUser))
            {
                return Update<T, TBase>(context, func, pr, auditUser, bNoUpdateMTime);
            }
        }

        public static int Update<T>(AAM_DATA.AAM_DataContext context, ProcessData<T> func,
            System.Linq.Expressions.Expression<Func<T, bool>> pr, GarroLia.DbAuditUser auditUser=null, bool bNoUpdateMTime=false) where T : class//класс сущности БД для обработки
        {
            // T serves as both the processed type and the entity type that pr filters.
            return Update<T, T>(context, func, pr, auditUser, bNoUpdateMTime);
        }

        public static int Update<T>(ProcessData<T> func,
                System.Linq.Expressions.Expression<Func<T, bool>> pr, GarroLia.DbAuditUser auditUser=null, bool bNoUpdateMTime=false) where T : class//класс сущности БД для обработки
        {
            // Routes through the first overload, so each call opens and disposes its own context.
            return Update<T, T>(func, pr, auditUser, bNoUpdateMTime);
        }
    }
}
