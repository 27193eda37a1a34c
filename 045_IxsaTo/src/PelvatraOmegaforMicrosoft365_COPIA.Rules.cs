using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DrareVel;
using GarroLia;
using RalriTor;
using PriveRa;

namespace IxsaTo
{
    public static partial class PelvatraOmegaforMicrosoft365_COPIA
    {
        public delegate void ProcessData<T>(PriveRaContext context, T data) where T : class;

        /// <summary>
        /// The rules that pr selects; every rule type of the product is a kind of OmegaSDKRuleTable, kept in one table.
        /// </summary>
        private static IQueryable<OmegaSDKRuleTable> Rules<T, TBase>(PriveRaContext context, Expression<Func<TBase, bool>> pr)
        {
            var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
            if (!typeof(OmegaSDKRuleTable).IsAssignableFrom(typeof(T)) || (pr != null && pr2 == null))
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            return pr2 == null ? context.omegasdkrules : context.omegasdkrules.Where(pr2);
        }

        public static ICollection<T> Query<T, TBase>(PriveRaContext context, Expression<Func<TBase, bool>> pr = null) where T : class
        {
            return Rules<T, TBase>(context, pr).OfType<T>().ToList();
        }

        public static ICollection<T> Query<T, TBase>(Expression<Func<TBase, bool>> pr = null) where T : class
        {
            using (var context = GetDbContext(null))
            {
                return Query<T, TBase>(context, pr);
            }
        }

        public static ICollection<T> Query<T>(Expression<Func<T, bool>> pr = null) where T : class
        {
            return Query<T, T>(pr);
        }

        /// <summary>
        /// Inserts a new rule under a new uuid, its record header and checksum stamped.
        /// </summary>
        public static int Add<T>(this PriveRaContext context, T data, DbAuditUser auditUser = null)
        {
            var rule = data as OmegaSDKRuleTable;
            if (rule == null)
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            rule.uuid = Guid.NewGuid();
            rule.record_header.Initialize(true, auditUser);
            rule.record_header.md5_checksum = rule.calculateCheckSum();
            context.omegasdkrules.Add(rule);
            return context.SaveChanges();
        }

        /// <summary>
        /// Runs func on each rule of type T that pr selects, then stamps its record header and checksum and saves it.
        /// Returns the number of rows written.
        /// </summary>
        public static int Update<T, TBase>(this PriveRaContext context, ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : class
            where TBase : class
        {
            int iRows = 0;
            foreach (var obj in Rules<T, TBase>(context, pr).OfType<T>().ToList())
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
