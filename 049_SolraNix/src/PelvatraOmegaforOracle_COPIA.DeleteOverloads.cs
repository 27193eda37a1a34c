using System;
using System.Data.Entity.Core;
using System.Data.SqlClient;
using WellaFen;
using WellaFenContext = WellaFen.WellaFenContext;
using System.Reflection;
using System.Data.Entity;
using log4net;
using GarroLia;
using System.Linq.Expressions;
using FenroTro;

namespace SolraNix
{
    public static partial class PelvatraOmegaforOracle_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);    // Serve a loggare le informazioni all'interno del Log File..

        /// <summary>
        /// Elimina la riga per figlio e padre passando il linq
        /// </summary>
        /// <typeparam name="T">Tipo o view che visualizza la tabella</typeparam>
        /// <typeparam name="TBase">Tabella da eliminare</typeparam>
        /// <param name="pr">Parametri chiave passati con LINQ</param>
        /// <param name="auditUser">Utente che ha lanciato l'azione di eliminazione</param>
        /// <returns>esito</returns>
        public static int Delete<T, TBase>(Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null) where T : class where TBase : class
        {
            using (WellaFenContext myDbContext = GetDbContext(auditUser))
            {
                return Delete<T, TBase>(myDbContext, pr, auditUser);
            }
        }

        public delegate void ProcessData<T>(WellaFenContext context, T data) where T : class;

        /// <summary>
        /// Elimina una riga da una tabella
        /// </summary>
        /// <typeparam name="T">Tipo o view che visualizza la tabella</typeparam>
        /// <param name="context">Contesto di accesso ai dati sul database</param>
        /// <param name="pr">Parametri chiave passati con LINQ</param>
        /// <param name="auditUser">Utente che ha lanciato l'azione di eliminazione</param>
        /// <returns></returns>
        public static int Delete<T>(WellaFenContext context, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            return Delete<T, T>(context, pr, auditUser);
        }

        /// <summary>
        /// Elimina la riga passando il linq
        /// </summary>
        /// <typeparam name="T">Tipo o view che visualizza la tabella</typeparam>
        /// <param name="pr">Parametri chiave passati con LINQ</param>
        /// <param name="auditUser">Utente che ha lanciato l'azione di eliminazione</param>
        /// <returns></returns>
        public static int Delete<T>(Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            return Delete<T, T>(pr, auditUser);
        }
    }
}
