using PelsaLio;
using RalriTor;
using TaltaDex;
using PelvatraOmegaforSQLServer_DATA;
using System;
using System.Linq;
using DrareVel;

namespace MelteBex
{
    /// <summary>
    /// The API object project to be accessed by the client.
    /// All of the access control must be handled by the user account specified in the client configuration file.
    /// The API must behave discretely as the user defined, to assure that the user has no ability to change aspects
    /// of the API to escalate privilege and circumvent the security of the API.
    /// </summary>
    public partial class OmegaWebApi : MyMarshalByRefObject, TellaVo.OmegaWebApiInterface
    {
        public TellaVo.OmegaRuleBase GetByName(string name)
        {
            using (var context = PelvatraOmegaforSQLServer_COPIA.GetDbContext())
            {
                var rc = PelvatraOmegaforSQLServer_COPIA.Get<OmegaSDKRuleTable>(context, m => m.name == name, false);
                if (rc == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", name);
                }
                else
                {
                    return rc.TranslateDbObject();
                }
            }
        }


        /// <summary>
        /// Delete a rule
        /// </summary>
        /// <param name="name">The only key the client has to use to delete the item</param>
        /// <returns>True if deleted, false if not found.  Exception for other problems.</returns>
        public bool Delete(string name, TellaVo.OmegaDbAuditUser auditUser)
        {
            return PelvatraOmegaforSQLServer_COPIA.Delete<OmegaSDKRuleTable>(m => m.name == name, GetDbAuditUser(auditUser)) > 0;
        }

        /// <summary>
        /// Delete a number of rules
        /// </summary>
        /// <param name="names">An array of the key the client has to use to delete the item</param>
        /// <returns>True if any were deleted, false if none were found.</returns>
        public bool Delete(string[] names, TellaVo.OmegaDbAuditUser auditUser)
        {
            return PelvatraOmegaforSQLServer_COPIA.Delete<OmegaSDKRuleTable>(m => names.Contains(m.name), GetDbAuditUser(auditUser)) > 0;
        }

        /// <summary>
        /// This operation will rename an existing item.
        /// </summary>
        /// <param name="old_name">The old name.</param>
        /// <param name="new_name">The new name.</param>
        /// <returns>The Ident of the item.  An exception otherwise.</returns>
        public Guid Rename(string old_name, string new_name, TellaVo.OmegaDbAuditUser auditUser)
        {
            if (
                    PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRuleTable>((context, rc) => { rc.name = new_name; }, m => m.name == old_name, GetDbAuditUser(auditUser), false) <= 0
                )
            {
                throw new MyUserException("Could not find rule definition ({0})", old_name);
            }
            return PelvatraOmegaforSQLServer_COPIA.Get<OmegaSDKRuleTable>(m => m.name == new_name, false).uuid;
        }
    }
}
