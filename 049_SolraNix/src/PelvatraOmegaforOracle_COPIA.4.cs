using System;
using System.Collections.Generic;
using WellaFen;
using WellaFen.Rows;
using WellaFenCommon.Rows;
using FenroTro;
using GarroLia;
using Language.NET;
using log4net;
using System.Linq.Expressions;
using System.Security.AccessControl;
using System.Security.Principal;
using DrareVel;
using Newtonsoft.Json;
using FenroTro.DB.Feedback;
using DraleBex;
using DraraNor;

using uLong = System.UInt32;
using System.Data.Common;
using WellaFenCommon;


namespace SolraNix
{
    public static partial class PelvatraOmegaforOracle_COPIA
    {
        #region Query base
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
