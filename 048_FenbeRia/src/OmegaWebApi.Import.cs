/*
 * Handles rule import and tag upkeep. ReadImportZIP turns one metadata entry into the dictionary
 * form that the shared JSON reader takes. UpdateTag rewrites or clears one tag value across the
 * three tag columns of the rule table with parameterised SQL. ImportATRules hands an XML file to
 * RSCache.ReadXml and turns any exception into a logged false result.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Data.SqlClient;
using System.Data.Entity.Infrastructure;
using log4net;
using System.Reflection;
using System.Net.Mail;
using DrareVel;
using RalriTor;
using BrireVia;
using GarroLia;
using TellaVo;
using IxsaTo;
using WelriNia;
using PriveRa;
using Newtonsoft.Json;

namespace FenbeRia
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// One static logger named after the declaring class, shared by every instance and every
        /// part of this partial class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ImportSelection ReadImportZIP(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string workFolder, string subtype)
        {
            var listOfObjectsToImport = new Dictionary<string, OmegaXferDataInfo>();
            // With a row count of zero or less the dictionary stays empty. Otherwise the key is
            // the upper-cased meta_key: for example "rules" with 12 rows becomes entry "RULES",
            // which matches the upper-cased key passed to the reader below.
            if (rowCount > 0)
            {
                listOfObjectsToImport[meta_key.ToUpper()] = new OmegaXferDataInfo()
                {
                    SqlTableName = SqlTableName,
                    rowCount = rowCount,
                    lastModifyUTC = lastModifyUTC
                };
            }
            return OmegaXferDataJson.ReadImportZIP<OmegaRuleXferDataJson>(workFolder, subtype, listOfObjectsToImport, meta_key.ToUpper());
        }

        public void UpdateTag(string old_name, string new_name)
        {
            using (var autoDbContext = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext((DbAuditUser)null))
            {
                string query;
                // An empty or null new_name clears every tag column equal to old_name, and any
                // other value replaces it. For example, old_name "A" and new_name "B" turn each
                // tag_1, tag_2 or tag_3 holding "A" into "B". The arguments fill @p0 and @p1 in
                // order.
                if (string.IsNullOrEmpty(new_name))
                {
                    query = String.Format("update {0} set tag_1 = null where tag_1 = @p0", "VALNEVO_OMEGA_MICROSOFT365_RULE");
                    autoDbContext.Database.ExecuteSqlCommand(query, old_name);
                }
                else
                {
                    // Here new_name fills @p0 and old_name fills @p1, so the argument order must
                    // follow the placeholders in the text.
                    query = String.Format("update {0} set tag_1 = @p0 where tag_1 = @p1", "VALNEVO_OMEGA_MICROSOFT365_RULE");
                    autoDbContext.Database.ExecuteSqlCommand(query, new_name, old_name);
                }
                if (string.IsNullOrEmpty(new_name))
                {
                    query = String.Format("update {0} set tag_2 = null where tag_2 = @p0", "VALNEVO_OMEGA_MICROSOFT365_RULE");
                    autoDbContext.Database.ExecuteSqlCommand(query, old_name);
                }
                else
                {
                    query = String.Format("update {0} set tag_2 = @p0 where tag_2 = @p1", "VALNEVO_OMEGA_MICROSOFT365_RULE");
                    autoDbContext.Database.ExecuteSqlCommand(query, new_name, old_name);
                }
                if (string.IsNullOrEmpty(new_name))
                {
                    query = String.Format("update {0} set tag_3 = null where tag_3 = @p0", "VALNEVO_OMEGA_MICROSOFT365_RULE");
                    autoDbContext.Database.ExecuteSqlCommand(query, old_name);
                }
                else
                {
                    query = String.Format("update {0} set tag_3 = @p0 where tag_3 = @p1", "VALNEVO_OMEGA_MICROSOFT365_RULE");
                    autoDbContext.Database.ExecuteSqlCommand(query, new_name, old_name);
                }
            }
        }

        public bool ImportWindowsEventRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> names)
        {
            return true;
        }

        public bool ImportATRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> usedRuleNames, List<Guid> excludeUuids, List<string> explictObjects, List<string> implicitObjects, string suffix)
        {
            try
            {
                RSCache.ReadXml(xmlPath, suffix, null, null);
                return true;
            }
            catch (Exception ex)
            {
                // The failure is logged and reported as false rather than thrown, so callers have
                // to check the return value.
                log.ErrorFormat("*** FAILED *** Importing Pelvatra for Compliance Rules ({0})", ex.ExceptionSimpleToString());
                return false;
            }
        }
    }
}
