using System;
using System.Linq;
using System.Linq.Expressions;
using DrareVel;
using GarroLia;
using RalriTor;

namespace SolraNix
{
    public static partial class PelvatraOmegaforOracle_COPIA
    {
        /// <summary>
        /// Runs func on each rule of type T that pr selects, then stamps its record header and checksum and saves it.
        /// Returns the number of rows written.
        /// </summary>
        public static int Update<T, TBase>(this WellaFen.WellaFenContext context, ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : class
            where TBase : class
        {
            var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
            if (pr2 == null)
                throw new MyUserException("Object does not support update:{0}", typeof(TBase));
            int iRows = 0;
            foreach (var obj in context.omegasdkrules.Where(pr2).ToList().OfType<T>())
            {
                func(context, obj);
                var rule = obj as OmegaSDKRuleTable;
                rule.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                rule.record_header.md5_checksum = rule.calculateCheckSum();
                iRows += context.SaveChanges();
            }
            return iRows;
        }
    }
}
