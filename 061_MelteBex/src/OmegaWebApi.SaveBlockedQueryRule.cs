/*
 * Saves a blocked-query rule by name, in the same way as the baseline rule saves. Each call opens
 * one audited context, looks the name up across all rule types, checks for a duplicate when insert
 * is true and checks the type of any match. It then either updates the SQL Server settings in
 * place or inserts a new record, and returns the rule's uuid.
 */
namespace MelteBex
{
    using System.Data.Common;
    using DrareVel;
    using RalriTor;
    using TellaVo;
    using TaltaDex;
    using PelvatraOmegaforSQLServer_DATA;
    using PelvatraOmegaforSQLServer_DATA.Models;
    using PelsaLio;
    using QuaveDex;

    public partial class OmegaWebApi
    {
        /// <summary>
        /// Stores the blocked query rule.
        /// </summary>
        /// <param name="rule">
        /// The rule.
        /// </param>
        /// <param name="insert">
        /// The insert.
        /// </param>
        /// <param name="auditUser">
        /// The audit user.
        /// </param>
        /// <returns>
        /// </returns>
        /// <exception cref="MyUserException"></exception>
        private global::System.Guid SaveBlockedQueryRule(OmegaSDKRuleBlockedQuery rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // check if id exists
            using (var ctx = PelvatraOmegaforSQLServer_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {
                // get existing record
                OmegaSDKRuleTable existing;
                try
                {
                    // Any rule type can match the name; lookup exceptions propagate unchanged.
                    existing = ctx.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert && existing != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (existing != null)
                {
                    // A name held by another rule type is rejected rather than converted.
                    if (!(existing is OmegaSDKRuleBlockedQueryTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // OK to update
                    if (PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRuleBlockedQueryTable, OmegaSDKRuleTable>(ctx, (context, rc) =>
                       {
                           // Base-rule values are applied, then the five blocked-query settings
                           // are overwritten; this rule type has no child rows to rebuild.
                           rc.AssignOmegaRuleBaseTable(rule);
                           rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                           rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                           rc.SQLTimeout = rule.SQLTimeout;
                           rc.SQLServerInstanceName = rule.SQLServerInstanceName;
                           rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                       }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                    {
                        // Raised when Update reports zero or fewer affected records.
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The uuid of the record found by name is returned unchanged.
                    return existing.uuid;
                }
                // OK to insert
                var newOmegaRule = new OmegaSDKRuleBlockedQueryTable { name = rule.name };
                // Insert path, reached whenever the name is unused, regardless of the insert flag;
                // base-rule values are applied after the name is set.
                newOmegaRule.AssignOmegaRuleBaseTable(rule);
                newOmegaRule.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                newOmegaRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                newOmegaRule.SQLTimeout = rule.SQLTimeout;
                newOmegaRule.SQLServerInstanceName = rule.SQLServerInstanceName;
                newOmegaRule.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                // A count of zero or less from Add is reported as an insert failure.
                if (PelvatraOmegaforSQLServer_COPIA.Add(ctx, newOmegaRule, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                return newOmegaRule.uuid;
            }
        }
    }
}
