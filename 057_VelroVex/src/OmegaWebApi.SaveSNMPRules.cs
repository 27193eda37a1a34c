/*
 * Saves four further rule kinds by name: SNMP, SNMP trap, device configuration and link
 * connectivity rules. The flow is the same insert-or-update sequence: open a context for the audit
 * user, look the rule up by name, and refuse a duplicate on insert or a row of another type. Then
 * pass a field-copying lambda and a name predicate to Update, or fill a new table object for Add.
 * The SNMP and trap rules also own child collections of sub-rule objects and trap variables, which
 * an update marks deleted and rebuilds from the request. A count of zero or less becomes a user
 * exception, and the row's uuid is returned.
 */
using DrareVel;
using BrireVia;
using RalriTor;
using TellaVo;
using GarraTo;
using SynoRa;
using SynoRa.Models;
using PelriMex;
using PeltaZo;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;

namespace VelroVex
{
  public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
  {
    /// <summary>
    /// Inserts or updates an SNMP rule together with its sub-rule object rows. Insert=true fails
    /// when the name exists. Insert=false with an unknown name creates the rule instead of failing.
    /// </summary>
    private Guid SaveSNMPRule(OmegaSDKRuleSNMP rule, bool insert, OmegaDbAuditUser auditUser)
    {
      // The using block disposes the single context shared by the lookup, Update and Add,
      // including on the exceptions thrown below.
      using (var context = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
      {
        OmegaSDKRuleTable existing;
        try
        {
          // The lookup returns the base rule type, and a null result means no rule has this name.
          existing = context.GetRuleByName(rule.name);
        }
        catch
        {
          throw;
        }
        // This duplicate check runs before the type check, so an insert clashing with any rule
        // kind reports a duplicate rather than a type mismatch.
        if (insert && existing != null)
          throw new MyUserException("Duplicated rule name '{0}'", rule.name);
        if (existing != null)
        {
          // Update existing rule
          if (!(existing is OmegaSDKRuleSNMPTable))
            throw new MyUserException("Rule type does not match existing record");
          // Update gets the context, a copying lambda, a name predicate and the audit user. Its
          // result must be positive, or the update is reported as failed.
          if (PelvatraOmegaforSNMP_COPIA.Update<OmegaSDKRuleSNMPTable, OmegaSDKRuleTable>(
              context,
              (ctx, rc) =>
              {
                // The base fields are copied first, followed by the SNMP columns for the table,
                // filter, object and instance settings, the calculation and scale, the comparisons
                // and the limits.
                rc.AssignOmegaRuleBaseTable(rule);
                rc.mib = rule.mib;
                rc.rule_option = rule.rule_option;
                rc.context_names = rule.context_names;
                rc.table_oid = rule.table_oid;
                rc.table_object_name = rule.table_object_name;
                rc.filter_oid = rule.filter_oid;
                rc.filter_object_name = rule.filter_object_name;
                rc.filter_oid_type = rule.filter_oid_type;
                rc.filter_text_compare = rule.filter_text_compare;
                rc.filter_text_value = rule.filter_text_value;
                rc.continue_checking = rule.continue_checking;
                rc.oid = rule.oid;
                rc.object_name = rule.object_name;
                rc.syntax = rule.syntax;
                rc.oid_type = rule.oid_type;
                rc.instance_oid = rule.instance_oid;
                rc.instance_object_name = rule.instance_object_name;
                rc.instance_value_regex = rule.instance_value_regex;
                rc.calculation = rule.calculation;
                rc.delta_interval = rule.delta_interval;
                rc.scale = rule.scale;
                rc.text_compare = rule.text_compare;
                rc.text_value = rule.text_value;
                rc.compare = rule.compare;
                rc.value_1 = rule.value_1;
                rc.value_2 = rule.value_2;
                rc.acceptable_operation = rule.acceptable_operation;
                rc.approaching_limit = rule.approaching_limit;
                rc.at_limit = rule.at_limit;
                rc.exceed_limit = rule.exceed_limit;
                rc.major_overload = rule.major_overload;
                rc.subrule_logic = rule.subrule_logic;
                rc.fire_individual = rule.fire_individual;
                rc.fina = rule.fina;
                rc.save_prd_only = rule.save_prd_only;
                // The current sub-rule rows are marked Deleted before the list is replaced, so the
                // old rows do not remain once changes are saved. ToList snapshots the collection
                // because changing entity states can modify it during the loop.
                if (rc.omegasdkruleoneobjects != null)
                {
                  foreach (var el in rc.omegasdkruleoneobjects.ToList())
                    context.Entry(el).State = System.Data.Entity.EntityState.Deleted;
                }
                // A null request list leaves the property null and an empty one leaves an empty
                // list. In both cases, all old rows are already marked for deletion.
                if (rule.omegasdkruleoneobjects == null)
                  rc.omegasdkruleoneobjects = null;
                else
                {
                  // Each request sub-rule becomes a new row carrying its rank, type, formula and
                  // comparison fields. Replacing 4 stored sub-rules with 2 requested ones
                  // therefore deletes 4 rows and adds 2.
                  rc.omegasdkruleoneobjects = new List<OmegaSDKRuleOneObjectTable>();
                  foreach (var s in rule.omegasdkruleoneobjects)
                  {
                    var item = new OmegaSDKRuleOneObjectTable();
                    item.rank = s.rank;
                    item.subrule_type = s.subrule_type;
                    item.formula = s.formula;
                    item.oid = s.oid;
                    item.object_name = s.object_name;
                    item.syntax = s.syntax;
                    item.oid_type = s.oid_type;
                    item.instance_oid = s.instance_oid;
                    item.instance_object_name = s.instance_object_name;
                    item.instance_value_regex = s.instance_value_regex;
                    item.calculation = s.calculation;
                    item.delta_interval = s.delta_interval;
                    item.scale = s.scale;
                    item.text_compare = s.text_compare;
                    item.text_value = s.text_value;
                    item.compare = s.compare;
                    item.value_1 = s.value_1;
                    item.value_2 = s.value_2;
                    item.var_name = s.var_name;
                    rc.omegasdkruleoneobjects.Add(item);
                  }
                }
              },
              t => t.name == rule.name,
              GetDbAuditUser(auditUser), false) <= 0)
            throw new MyUserException("Failed to update rule definition");
          // The stored row's uuid is returned, taken from the lookup rather than from Update.
          return existing.uuid;
        }
        // Insert path. The object initializer sets the name first, and the base fields and SNMP
        // columns follow in the same order as the update lambda.
        var newRule = new OmegaSDKRuleSNMPTable { name = rule.name };
        newRule.AssignOmegaRuleBaseTable(rule);
        newRule.mib = rule.mib;
        newRule.rule_option = rule.rule_option;
        newRule.context_names = rule.context_names;
        newRule.table_oid = rule.table_oid;
        newRule.table_object_name = rule.table_object_name;
        newRule.filter_oid = rule.filter_oid;
        newRule.filter_object_name = rule.filter_object_name;
        newRule.filter_oid_type = rule.filter_oid_type;
        newRule.filter_text_compare = rule.filter_text_compare;
        newRule.filter_text_value = rule.filter_text_value;
        newRule.continue_checking = rule.continue_checking;
        newRule.oid = rule.oid;
        newRule.object_name = rule.object_name;
        newRule.syntax = rule.syntax;
        newRule.oid_type = rule.oid_type;
        newRule.instance_oid = rule.instance_oid;
        newRule.instance_object_name = rule.instance_object_name;
        newRule.instance_value_regex = rule.instance_value_regex;
        newRule.calculation = rule.calculation;
        newRule.delta_interval = rule.delta_interval;
        newRule.scale = rule.scale;
        newRule.text_compare = rule.text_compare;
        newRule.text_value = rule.text_value;
        newRule.compare = rule.compare;
        newRule.value_1 = rule.value_1;
        newRule.value_2 = rule.value_2;
        newRule.acceptable_operation = rule.acceptable_operation;
        newRule.approaching_limit = rule.approaching_limit;
        newRule.at_limit = rule.at_limit;
        newRule.exceed_limit = rule.exceed_limit;
        newRule.major_overload = rule.major_overload;
        newRule.subrule_logic = rule.subrule_logic;
        newRule.fire_individual = rule.fire_individual;
        newRule.fina = rule.fina;
        newRule.save_prd_only = rule.save_prd_only;
        // The child rows are built as on the update path, and nothing needs deleting for a new
        // rule.
        if (rule.omegasdkruleoneobjects == null)
          newRule.omegasdkruleoneobjects = null;
        else
        {
          newRule.omegasdkruleoneobjects = new List<OmegaSDKRuleOneObjectTable>();
          foreach (var s in rule.omegasdkruleoneobjects)
          {
            var item = new OmegaSDKRuleOneObjectTable();
            item.rank = s.rank;
            item.subrule_type = s.subrule_type;
            item.formula = s.formula;
            item.oid = s.oid;
            item.object_name = s.object_name;
            item.syntax = s.syntax;
            item.oid_type = s.oid_type;
            item.instance_oid = s.instance_oid;
            item.instance_object_name = s.instance_object_name;
            item.instance_value_regex = s.instance_value_regex;
            item.calculation = s.calculation;
            item.delta_interval = s.delta_interval;
            item.scale = s.scale;
            item.text_compare = s.text_compare;
            item.text_value = s.text_value;
            item.compare = s.compare;
            item.value_1 = s.value_1;
            item.value_2 = s.value_2;
            item.var_name = s.var_name;
            newRule.omegasdkruleoneobjects.Add(item);
          }
        }
        // A count of zero or less from Add is reported as a failed insert.
        if (PelvatraOmegaforSNMP_COPIA.Add<OmegaSDKRuleSNMPTable>(context, newRule, GetDbAuditUser(auditUser)) <= 0)
          throw new MyUserException("Failed to insert new rule definition");
        // The new rule's uuid is read from the object after Add has run.
        return newRule.uuid;
      }
    }

    /// <summary>
    /// Inserts or updates an SNMP trap rule with its trap-variable rows. It uses the same name
    /// lookup, duplicate check and type check as the SNMP rule.
    /// </summary>
    private Guid SaveSNMPTrapRule(OmegaSDKRuleSNMPTrap rule, bool insert, OmegaDbAuditUser auditUser)
    {
      using (var context = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
      {
        OmegaSDKRuleTable existing;
        try
        {
          // A null result sends the call to the insert code after the if block.
          existing = context.GetRuleByName(rule.name);
        }
        catch
        {
          throw;
        }
        // An existing name is an error only when insert is requested.
        if (insert && existing != null)
          throw new MyUserException("Duplicated rule name '{0}'", rule.name);
        if (existing != null)
        {
          // Update existing rule
          if (!(existing is OmegaSDKRuleSNMPTrapTable))
            throw new MyUserException("Rule type does not match existing record");
          // The lambda copies the base fields, then the trap identity fields, the resolve
          // counterparts of the name, type and logic fields, and the message and format options.
          // The name predicate selects the row found above.
          if (PelvatraOmegaforSNMP_COPIA.Update<OmegaSDKRuleSNMPTrapTable, OmegaSDKRuleTable>(
              context,
              (ctx, rc) =>
              {
                rc.AssignOmegaRuleBaseTable(rule);
                rc.mib = rule.mib;
                rc.enterprise_oid = rule.enterprise_oid;
                rc.enterprise_id_name = rule.enterprise_id_name;
                rc.trap_name = rule.trap_name;
                rc.generic_type = rule.generic_type;
                rc.specific_type = rule.specific_type;
                rc.subrule_logic = rule.subrule_logic;
                rc.resolve_trap_name = rule.resolve_trap_name;
                rc.resolve_generic_type = rule.resolve_generic_type;
                rc.resolve_specific_type = rule.resolve_specific_type;
                rc.resolve_subrule_logic = rule.resolve_subrule_logic;
                rc.id_variable_name = rule.id_variable_name;
                rc.id_variable_oid = rule.id_variable_oid;
                rc.message_option = rule.message_option;
                rc.format_option = rule.format_option;
                rc.trap_variables = rule.trap_variables;
                rc.resolve_trap_variables = rule.resolve_trap_variables;
                // The old trap-variable rows are marked Deleted from a ToList snapshot, so the
                // loop is unaffected by state changes altering the collection.
                if (rc.omegasdkruleonetrapvars != null)
                {
                  foreach (var el in rc.omegasdkruleonetrapvars.ToList())
                    context.Entry(el).State = System.Data.Entity.EntityState.Deleted;
                }
                // A null request list leaves no trap variables, and the old rows are still
                // deleted.
                if (rule.omegasdkruleonetrapvars == null)
                  rc.omegasdkruleonetrapvars = null;
                else
                {
                  // Every request variable becomes a new row. Unlike the SNMP sub-rules, each trap
                  // variable also carries a resolve value, but it has no instance or calculation
                  // fields.
                  rc.omegasdkruleonetrapvars = new List<OmegaSDKRuleOneTrapVarTable>();
                  foreach (var s in rule.omegasdkruleonetrapvars)
                  {
                    var item = new OmegaSDKRuleOneTrapVarTable();
                    item.resolve = s.resolve;
                    item.rank = s.rank;
                    item.subrule_type = s.subrule_type;
                    item.formula = s.formula;
                    item.oid = s.oid;
                    item.object_name = s.object_name;
                    item.syntax = s.syntax;
                    item.oid_type = s.oid_type;
                    item.scale = s.scale;
                    item.text_compare = s.text_compare;
                    item.text_value = s.text_value;
                    item.compare = s.compare;
                    item.value_1 = s.value_1;
                    item.value_2 = s.value_2;
                    item.var_name = s.var_name;
                    rc.omegasdkruleonetrapvars.Add(item);
                  }
                }
              },
              t => t.name == rule.name,
              GetDbAuditUser(auditUser), false) <= 0)
            throw new MyUserException("Failed to update rule definition");
          // The uuid of the row located by the lookup is returned.
          return existing.uuid;
        }
        // The new trap rule is filled with the same field list as the update lambda.
        var newRule = new OmegaSDKRuleSNMPTrapTable { name = rule.name };
        newRule.AssignOmegaRuleBaseTable(rule);
        newRule.mib = rule.mib;
        newRule.enterprise_oid = rule.enterprise_oid;
        newRule.enterprise_id_name = rule.enterprise_id_name;
        newRule.trap_name = rule.trap_name;
        newRule.generic_type = rule.generic_type;
        newRule.specific_type = rule.specific_type;
        newRule.subrule_logic = rule.subrule_logic;
        newRule.resolve_trap_name = rule.resolve_trap_name;
        newRule.resolve_generic_type = rule.resolve_generic_type;
        newRule.resolve_specific_type = rule.resolve_specific_type;
        newRule.resolve_subrule_logic = rule.resolve_subrule_logic;
        newRule.id_variable_name = rule.id_variable_name;
        newRule.id_variable_oid = rule.id_variable_oid;
        newRule.message_option = rule.message_option;
        newRule.format_option = rule.format_option;
        newRule.trap_variables = rule.trap_variables;
        newRule.resolve_trap_variables = rule.resolve_trap_variables;
        // The trap-variable rows for the new rule are built the same way as on the update path.
        if (rule.omegasdkruleonetrapvars == null)
          newRule.omegasdkruleonetrapvars = null;
        else
        {
          newRule.omegasdkruleonetrapvars = new List<OmegaSDKRuleOneTrapVarTable>();
          foreach (var s in rule.omegasdkruleonetrapvars)
          {
            var item = new OmegaSDKRuleOneTrapVarTable();
            item.resolve = s.resolve;
            item.rank = s.rank;
            item.subrule_type = s.subrule_type;
            item.formula = s.formula;
            item.oid = s.oid;
            item.object_name = s.object_name;
            item.syntax = s.syntax;
            item.oid_type = s.oid_type;
            item.scale = s.scale;
            item.text_compare = s.text_compare;
            item.text_value = s.text_value;
            item.compare = s.compare;
            item.value_1 = s.value_1;
            item.value_2 = s.value_2;
            item.var_name = s.var_name;
            newRule.omegasdkruleonetrapvars.Add(item);
          }
        }
        // Add's count must be positive, or the insert is reported as failed.
        if (PelvatraOmegaforSNMP_COPIA.Add<OmegaSDKRuleSNMPTrapTable>(context, newRule, GetDbAuditUser(auditUser)) <= 0)
          throw new MyUserException("Failed to insert new rule definition");
        return newRule.uuid;
      }
    }
    /// <summary>
    /// Inserts or updates a device configuration rule, whose own fields are only backup_only,
    /// timeout and fina. It uses the same name-keyed lookup, duplicate check and type check as the
    /// other methods.
    /// </summary>
    private Guid SaveDeviceConfigurationRule(OmegaSDKRuleDeviceConfiguration rule, bool insert, OmegaDbAuditUser auditUser)
    {
      using (var context = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
      {
        OmegaSDKRuleTable existing;
        try
        {
          // The name lookup spans all rule kinds, and null means the name is free.
          existing = context.GetRuleByName(rule.name);
        }
        catch
        {
          throw;
        }
        // Insert with a taken name throws; update with a free name falls through to the insert
        // code.
        if (insert && existing != null)
          throw new MyUserException("Duplicated rule name '{0}'", rule.name);
        if (existing != null)
        {
          // Update existing rule
          if (!(existing is OmegaSDKRuleDeviceConfigurationTable))
            throw new MyUserException("Rule type does not match existing record");
          // The lambda copies the base fields and the three configuration fields onto the row
          // matched by name. A count of zero or less is reported as a failed update.
          if (PelvatraOmegaforSNMP_COPIA.Update<OmegaSDKRuleDeviceConfigurationTable, OmegaSDKRuleTable>(
              context,
              (ctx, rc) =>
              {
                rc.AssignOmegaRuleBaseTable(rule);
                rc.backup_only = rule.backup_only;
                rc.timeout = rule.timeout;
                rc.fina = rule.fina;
              },
              t => t.name == rule.name,
              GetDbAuditUser(auditUser), false) <= 0)
            throw new MyUserException("Failed to update rule definition");
          return existing.uuid;
        }
        // Insert path: the name comes from the initializer, and the remaining fields mirror the
        // update lambda.
        var newRule = new OmegaSDKRuleDeviceConfigurationTable { name = rule.name };
        newRule.AssignOmegaRuleBaseTable(rule);
        newRule.backup_only = rule.backup_only;
        newRule.timeout = rule.timeout;
        newRule.fina = rule.fina;
        // Add must report a positive count, or a user exception is thrown. The new uuid is
        // returned otherwise.
        if (PelvatraOmegaforSNMP_COPIA.Add<OmegaSDKRuleDeviceConfigurationTable>(context, newRule, GetDbAuditUser(auditUser)) <= 0)
          throw new MyUserException("Failed to insert new rule definition");
        return newRule.uuid;
      }
    }
    /// <summary>
    /// Inserts or updates a link connectivity rule, which adds the context names and two alert
    /// flags to the base fields. The flow matches the other methods in this file.
    /// </summary>
    private Guid SaveLINKConnectivityRule(OmegaSDKRuleLINKConnectivity rule, bool insert, OmegaDbAuditUser auditUser)
    {
      using (var context = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
      {
        OmegaSDKRuleTable existing;
        try
        {
          // A null result means no rule of any kind uses this name.
          existing = context.GetRuleByName(rule.name);
        }
        catch
        {
          throw;
        }
        // Only an insert request treats an existing name as a duplicate.
        if (insert && existing != null)
          throw new MyUserException("Duplicated rule name '{0}'", rule.name);
        if (existing != null)
        {
          // Update existing rule
          if (!(existing is OmegaSDKRuleLINKConnectivityTable))
            throw new MyUserException("Rule type does not match existing record");
          // The update lambda copies the base fields, then the context names, the alert flags and
          // fina, onto the row selected by name.
          if (PelvatraOmegaforSNMP_COPIA.Update<OmegaSDKRuleLINKConnectivityTable, OmegaSDKRuleTable>(
              context,
              (ctx, rc) =>
              {
                rc.AssignOmegaRuleBaseTable(rule);
                rc.context_names = rule.context_names;
                rc.alert_on_lose_neighbor = rule.alert_on_lose_neighbor;
                rc.alert_on_new_link = rule.alert_on_new_link;
                rc.fina = rule.fina;
              },
              t => t.name == rule.name,
              GetDbAuditUser(auditUser), false) <= 0)
            throw new MyUserException("Failed to update rule definition");
          // The existing row's uuid is returned after a successful update.
          return existing.uuid;
        }
        // The new link rule receives the same fields as the update lambda, with the name set
        // first.
        var newRule = new OmegaSDKRuleLINKConnectivityTable { name = rule.name };
        newRule.AssignOmegaRuleBaseTable(rule);
        newRule.context_names = rule.context_names;
        newRule.alert_on_lose_neighbor = rule.alert_on_lose_neighbor;
        newRule.alert_on_new_link = rule.alert_on_new_link;
        newRule.fina = rule.fina;
        // A count of zero or less from Add is reported as a failed insert, and the new uuid is
        // returned otherwise.
        if (PelvatraOmegaforSNMP_COPIA.Add<OmegaSDKRuleLINKConnectivityTable>(context, newRule, GetDbAuditUser(auditUser)) <= 0)
          throw new MyUserException("Failed to insert new rule definition");
        return newRule.uuid;
      }
    }
  }
}
