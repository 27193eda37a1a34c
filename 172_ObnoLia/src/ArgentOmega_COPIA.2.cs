using ObnoLiaDataContext = TorsaTor.TorsaTorContext;
using ObnoLiaEntityContext = TorsaTor.ArgentOmega_EntityModel;
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq.Expressions;
using System.Data.Entity;

using DatosCs;

using System.Management;

using TelroVel;
using WelleRex;
using ElreRen;
using Ionic.Zip;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using log4net;

namespace ObnoLia
{
    public static partial class ArgentOmega_COPIA
    {
        public static ICollection<T> Query<T>(Expression<Func<T, bool>> pr = null)
            where T : class
        {
            using (var db = GetDbContext(null))
            {
                return Query<T>(db, pr);
            }
        }
	}
}
