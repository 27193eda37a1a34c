/*
 * Reads and writes the product's rules, all of which live in one table as OmegaSDKRuleTable rows.
 * Rules builds the filtered query that Get, Query, Update and Delete share. Each of those either
 * takes the caller's context or opens its own through GetDbContext and disposes it when done. Add
 * and Update stamp the record header and MD5 checksum before saving. A predicate must be typed on
 * OmegaSDKRuleTable itself, and OfType<T> then narrows the result to the subtype wanted.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using DrareVel;
using GarroLia;
using RalriTor;
using GarteTra;

namespace LorriLix
{
    public static partial class PelvatraComplianceAutomator_COPIA
    {
        /// <summary>
        /// Callback for Update: it receives each matched entity together with the open context, and
        /// changes the entity in place before it is stamped and saved.
        /// </summary>
        public delegate void ProcessData<T>(GarteTraContext context, T data) where T : class;

        /// <summary>
        /// The rules that pr selects; every rule type of the product is a kind of OmegaSDKRuleTable, kept in one table.
        /// </summary>
        private static IQueryable<OmegaSDKRuleTable> Rules<T, TBase>(GarteTraContext context, Expression<Func<TBase, bool>> pr)
        {
            // An Expression<Func<...>> is a class and is not variant, so this cast succeeds only
            // when TBase is exactly OmegaSDKRuleTable. A predicate written on a derived rule type
            // gives null here and makes the check below throw.
            var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
            if (!typeof(OmegaSDKRuleTable).IsAssignableFrom(typeof(T)) || (pr != null && pr2 == null))
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            // A null predicate selects every rule of every type; narrowing to T is left to the
            // caller's OfType.
            return pr2 == null ? context.omegasdkrules : context.omegasdkrules.Where(pr2);
        }

        public static T Get<T>(GarteTraContext context, Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
        {
            // With T = OmegaSDKRuleTable this is the first match of any rule type.
            T rule = Rules<T, T>(context, pr).FirstOrDefault() as T;
            // Rules cannot be locked. A lock request throws only when a match exists; a miss
            // returns null either way.
            if (rule != null && requireLock)
                throw new MyUserException("Object does not support lock:{0}", typeof(T));
            return rule;
        }

        public static T Get<T>(Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
        {
            // Opens a context without an audit user and disposes it before returning, so the
            // returned entity is no longer tracked.
            using (var context = GetDbContext(null))
            {
                return Get<T>(context, pr, requireLock);
            }
        }

        public static ICollection<T> Query<T, TBase>(GarteTraContext context, Expression<Func<TBase, bool>> pr = null) where T : class
        {
            // OfType<T> lets T be a derived rule type while pr stays typed on OmegaSDKRuleTable
            // (TBase).
            return Rules<T, TBase>(context, pr).OfType<T>().ToList();
        }

        public static ICollection<T> Query<T, TBase>(Expression<Func<TBase, bool>> pr = null) where T : class
        {
            using (var context = GetDbContext(null))
            {
                return Query<T, TBase>(context, pr);
            }
        }

        /// <summary>
        /// Because pr is typed on T here, a non-null predicate works only when T is
        /// OmegaSDKRuleTable.
        /// </summary>
        public static ICollection<T> Query<T>(Expression<Func<T, bool>> pr = null) where T : class
        {
            return Query<T, T>(pr);
        }

        /// <summary>
        /// Inserts a new rule under a new uuid, its record header and checksum stamped.
        /// </summary>
        public static int Add<T>(this GarteTraContext context, T data, DbAuditUser auditUser = null)
        {
            var rule = data as OmegaSDKRuleTable;
            if (rule == null)
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            // Any uuid already on the object is replaced.
            rule.uuid = Guid.NewGuid();
            rule.record_header.Initialize(true, auditUser);
            // The checksum is computed after the uuid and header are set, so it sees their final
            // values.
            rule.record_header.md5_checksum = rule.calculateCheckSum();
            context.omegasdkrules.Add(rule);
            // SaveChanges returns the number of rows written; a duplicate NAME fails here on the
            // table's unique index.
            return context.SaveChanges();
        }

        /// <summary>
        /// Runs func on each rule of type T that pr selects, then stamps its record header and checksum and saves it.
        /// Returns the number of rows written.
        /// </summary>
        public static int Update<T, TBase>(this GarteTraContext context, ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : class
            where TBase : class
        {
            int iRows = 0;
            // All matches are read before the loop, so the saves inside it do not run while the
            // query is still open.
            foreach (var obj in Rules<T, TBase>(context, pr).OfType<T>().ToList())
            {
                // func runs before the header and checksum are stamped, so the checksum covers its
                // changes. The cast below cannot be null, because Rules throws unless T is a rule
                // type.
                func(context, obj);
                var rule = obj as OmegaSDKRuleTable;
                rule.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                rule.record_header.md5_checksum = rule.calculateCheckSum();
                // Saves once per rule: if a save fails partway, the rules before it stay written.
                iRows += context.SaveChanges();
            }
            return iRows;
        }

        public static int Update<T>(ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class
        {
            // The audit user goes to both the context and the header stamp.
            using (var context = GetDbContext(auditUser))
            {
                return Update<T, T>(context, func, pr, auditUser, bNoUpdateMTime);
            }
        }

        public static int Delete<T>(Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            using (var context = GetDbContext(auditUser))
            {
                // A null predicate marks every rule of type T for deletion.
                foreach (var t in Rules<T, T>(context, pr).OfType<T>().ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                // All deletions are sent in one SaveChanges; its row count is returned.
                return context.SaveChanges();
            }
        }
    }
}
