/*
 * Entry points that delete rows matching a predicate. The overloads without a context open one
 * with GetDbContext(auditUser), pass it to the context-taking Delete<T, TBase>, and dispose it
 * when the using block ends, even on an exception. The single-type overloads pass T as both type
 * arguments. The return value is whatever that call reports.
 */
using System;
using System.Linq.Expressions;
using TorsaTor;
using TorsaTorContext = TorsaTor.TorsaTorContext;
using GarroLia;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using TelroVel;
using System.Data.SQLite;
using RalriTor;
using ElreRen;
using WelleRex;

using Newtonsoft.Json;
using DrareVel;

namespace ObnoLia
{
    public static partial class PelvatraOmega_COPIA
    {
        public delegate void ProcessData<T>(TorsaTorContext context, T data) where T : class;


        public static int Delete<T, TBase>(Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null) where T : class where TBase : class
        {
            int nRet = 0;

            using (TorsaTorContext db = GetDbContext(auditUser))
                nRet = Delete<T, TBase>(db, pr, auditUser);

            return nRet;
        }
        public static int Delete<T>(TorsaTorContext context, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            // Passing T as TBase means pr must be typed on T itself, which suits only branches
            // whose predicate type is T.
            return Delete<T, T>(context, pr, auditUser);
        }
        public static int Delete<T>(Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            return Delete<T, T>(pr, auditUser);
        }

    }
}
