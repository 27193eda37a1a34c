/*
 * Adds a Query overload that needs no caller-supplied context: it opens one from
 * GetDbContext(null), hands it to the context-taking Query and disposes it once that call returns.
 */
using System;
using System.Collections.Generic;
using WellaFen;
using WellaFenContext = WellaFen.WellaFenContext;
using FenroTro;
using GarroLia;
using log4net;
using System.Linq.Expressions;
using System.Security.AccessControl;
using System.Security.Principal;
using DrareVel;
using Newtonsoft.Json;
using DraleBex;
using DraraNor;

using uLong = System.UInt32;
using System.Data.Common;


namespace SolraNix
{
    public static partial class PelvatraOmegaforOracle_COPIA
    {
        #region Query base
        /// <summary>
        /// The filter pr defaults to null and is passed through unchanged.
        /// </summary>
        public static ICollection<T> Query<T, TBase>(Expression<Func<TBase, bool>> pr = null) where T : class
        {
            using (WellaFenContext dbm = GetDbContext(null))
            {
                return Query<T, TBase>(dbm, pr);
            }
        }
        #endregion
    }
}
