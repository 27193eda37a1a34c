/*
 * Query<T> opens a context with GetDbContext(null), runs the context-taking overload with the
 * optional filter, and disposes the context afterwards.
 */
using ObnoLiaDataContext = TorsaTor.TorsaTorContext;
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq.Expressions;
using System.Data.Entity;


using System.Management;

using TelroVel;
using WelleRex;
using ElreRen;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using log4net;

namespace ObnoLia
{
    public static partial class PelvatraOmega_COPIA
    {
        public static ICollection<T> Query<T>(Expression<Func<T, bool>> pr = null)
            where T : class
        {
            using (var db = GetDbContext(null))
            {
                // The context is disposed on return, so callers see only what the inner overload
                // already loaded.
                return Query<T>(db, pr);
            }
        }
	}
}
