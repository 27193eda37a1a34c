using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Entity;

using DrareVel;
using GarroLia;
using RalriTor;
using TellaVo;

using WellaFen;
using SolraNix;
using PelvatraOmegaforOracleMarshal;

namespace DrateVo
{
    /// <summary>
    /// Provides the WebAPI to OMEGAforOracle
    /// </summary>
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Retrieves an existing OmegaRule object, given it's rule name.
        /// </summary>
        /// <param name="name">The name of the OmegaRule.</param>
        /// <returns>An OmegaRuleBase object representing the OmegaRule.</returns>
        public OmegaRuleBase GetByName(string name)
        {
            // Get DbContext wrapping connection.
            using (WellaFenContext context = PelvatraOmegaforOracle_COPIA.GetDbContext())
            {
                // Get the DbObject
                OmegaSDKRuleTable dbObject = context.GetRuleByName(name);
                if (dbObject == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", name);
                }
                // Convert to a user object.
                OmegaRuleBase omegaObject = dbObject.TranslateDbObject();
                return (omegaObject);
            }
        }

        /// <summary>
        /// Delete the requested OmegaRule.
        /// </summary>
        /// <param name="name">The name of the OmegaRule to be deleted.</param>
        /// <returns>A boolean value. 'true' if successful, 'false' otherwise.</returns>
        public bool Delete(string name, OmegaDbAuditUser auditUser)
        {
            // Get DbContext wrapping connection.
            using (WellaFenContext context = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // Retreive the rule
                OmegaSDKRuleTable table = context.GetRuleByName(name);
                if (table == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", name);
                }

                // Delete the item
                context.Entry(table).State = EntityState.Deleted;
                context.SaveChanges();
                return (true);
            }
        }

        /// <summary>
        /// Delete the requested OmegaRule.
        /// </summary>
        /// <param name="names">The list of the names of the OmegaRules to be deleted.</param>
        /// <returns>A boolean value. 'true' if successful, 'false' otherwise.</returns>
        public bool Delete(string[] names, OmegaDbAuditUser auditUser)
        {
            // Get DbContext wrapping connection.
            using (WellaFenContext context = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                foreach (string name in names)
                {
                    // Retreive the rule
                    OmegaSDKRuleTable table = context.GetRuleByName(name);
                    if (table == null)
                    {
                        throw new MyUserException("Rule '{0}' does not exist", name);
                    }

                    // Delete the item
                    context.Entry(table).State = EntityState.Deleted;
                }
                context.SaveChanges();
                return (true);
            }
        }

        /// <summary>
        /// Rename the requested OmegaRule object.
        /// </summary>
        /// <param name="old_name">The current name of the OmegaRule.</param>
        /// <param name="new_name">The new name of the OmegaRule.</param>
        /// <returns>The UUID of the renamed object.</returns>
        public Guid Rename(string old_name, string new_name, OmegaDbAuditUser auditUser)
        {
            // Get DbContext wrapping connection.
            using (WellaFenContext context = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // Get the existing rule.
                OmegaSDKRuleTable dataObject = context.GetRuleByName(old_name);
                if (dataObject == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", old_name);
                }

                // Update
                dataObject.name = new_name;

                // Update the record_header, thus changing the revision_number
                dataObject.record_header.Initialize(false, GetDbAuditUser(auditUser), false);

                // Update the checksum
                dataObject.record_header.md5_checksum = dataObject.calculateCheckSum();

                // Submit it back to the database.
                context.SaveChanges();
                return (dataObject.uuid);
            }
        }

    }
}
