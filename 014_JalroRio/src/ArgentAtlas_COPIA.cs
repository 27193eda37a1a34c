using System;
using System.Linq.Expressions;

using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data.OleDb;

using QuaroVia;
using Newtonsoft.Json;

using log4net;
using GarroLia;

namespace JalroRio
{
    public static partial class PelvatraAtlas_COPIA
    {
        #region Metodos para UPDATE

        /// <summary>
        /// Permite actualizar una lista de registros Table<T> utilizando un delegado (metodo sacado de la query compilada)
        /// </summary>
        /// <param name="func">Delegado que contiene la query compilada</param>
        /// <param name="pr">Parámetros Lambda</param>
        /// <param name="auditUser">Objeto de auditoría. (Se le puede pasar un null)</param>
        /// <param name="bNoUpdateMTime">Indica si No se Actualiza el mTime de la tabla</param>
        /// <returns>Número de registros modificados</returns>
        public static int Update<T, TBase>(ProcessData<T> func, System.Linq.Expressions.Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class where TBase : class
        {
            using (QuaroVia.QuaroViaContext Context = GetDbContext(auditUser))
                return PelvatraAtlas_COPIA.Update<T, TBase>(Context, func, pr, auditUser, bNoUpdateMTime);
        }

        public static int Update<T>(QuaroViaContext context, ProcessData<T> func, Expression<Func<T, Boolean>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class
        {
            return Update<T, T>(context, func, pr, auditUser, bNoUpdateMTime);
        }

        public static int Update<T>(ProcessData<T> func, Expression<Func<T, Boolean>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class
        {
            return Update<T, T>(func, pr, auditUser, bNoUpdateMTime);
        }

        #endregion
    }
}
