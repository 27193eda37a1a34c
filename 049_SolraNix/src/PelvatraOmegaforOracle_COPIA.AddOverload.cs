/*
 * Opens a context from GetDbContext for the optional audit user, passes data to the Add overload
 * that takes a context, and disposes the context when that call returns.
 */
using WellaFen;
using System;
using System.Transactions;
using System.Xml.Serialization;

namespace SolraNix
{
    public static partial class PelvatraOmegaforOracle_COPIA
    {
        public static Int32 Add<T>(T data, GarroLia.DbAuditUser auditUser = null)
        {
            using (var context = GetDbContext(auditUser))
            {
                return Add(context, data, auditUser);
            }
        }
    }
}
